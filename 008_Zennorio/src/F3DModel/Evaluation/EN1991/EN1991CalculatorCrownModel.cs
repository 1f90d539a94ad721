/*
 * Computes the wind-exposed area of a rectangular, triangular or elliptical crown outline between
 * two heights, along with the center height of that slice. The outline's base sits at
 * CrownBottomHeightInMeters, and it spans HeightInMeters upward and WidthInMeters across. All
 * three values must be set before any area or height query, because their fields start at zero and
 * the setters reject zero. GetAreaBetween shifts the requested heights into crown-relative
 * coordinates, clamps them to the outline, dispatches to the shape's slice formula and shifts the
 * center back. TryGetTotalArea queries the full span.
 */
using Mechanical.Conditions;
using Mechanical.Core;
using System;

namespace Zennorio.F3DModel.Evaluation.EN1991 {
	public class EN1991CalculatorCrownModel : IAreaCalculator, ICrownModel {
		CalculatorCrownShape crownShape;
		double width;
		double height;
		/// <summary>
		/// For this field and the two above it, zero means the value was never set, because the
		/// setters reject non-positive values; the getters and GetAreaBetween test for that zero.
		/// </summary>
		double crownBottomHeight;

		public CalculatorCrownShape CrownShape {
			get => crownShape;
			set {
				// Custom crown shape factor is not allowed for EN1991 as this scientific method is not valid for other cases
				if(!Enum.IsDefined(typeof(CalculatorCrownShape), value) || value == CalculatorCrownShape.Custom) {
					throw new ArgumentException().Store(nameof(value), value);
				}
				crownShape = value;
			}
		}

		public double WidthInMeters {
			get => width;
			set {
				StaticalAnalysis.ThrowIfInfinityNaNOrNonPositive(nameof(value), value);
				width = value;
			}
		}

		public double HeightInMeters {
			get => height;
			set {
				StaticalAnalysis.ThrowIfInfinityNaNOrNonPositive(nameof(value), value);
				height = value;
			}
		}

		public double CrownBottomHeightInMeters {
			get => crownBottomHeight;
			set {
				StaticalAnalysis.ThrowIfInfinityNaNOrNonPositive(nameof(value), value);
				crownBottomHeight = value;
			}
		}

		// The same shape factors can be calculated by theory using the EN1991 method
		// for partially filled tanks using the following functions.

		static double AreaOfPartiallyFilledEllipticalTank(double ellipseWidth, double ellipseHeight, double fluidHeight) {
			double a = ellipseHeight;
			double b = ellipseWidth;
			double x = fluidHeight;
			double delta = 1 - 2 * x / a;
			double d = x / a;
			double e = Math.Sqrt(4 * d - 4 * d * d);
			// With delta = 1 - 2x/a, e equals sqrt(1 - delta²), so this is the circular-segment
			// formula scaled to the ellipse. For a = 2 and b = 4, x = 0 gives 0, x = 1 gives π,
			// and x = 2 gives the full 2π (πab/4).
			double areaOfPartiallyFilledTank = a * b / 4 * (Math.Acos(delta) - delta * e);
			return areaOfPartiallyFilledTank;
		}

		static double AreaOfEllipseSlice(double ellipseWidth, double ellipseHeight, double sliceBottomHeight, double sliceTopHeight, out double sliceCenterHeight) {
			// The center is the slice's midpoint, not its area centroid.
			sliceCenterHeight = sliceBottomHeight + (sliceTopHeight - sliceBottomHeight) / 2;
			// Area below the top minus area below the bottom; both heights must lie between 0 and
			// the ellipse height, which GetAreaBetween ensures by clamping.
			double areaDifferenece = AreaOfPartiallyFilledEllipticalTank(ellipseWidth, ellipseHeight, sliceTopHeight)
				- AreaOfPartiallyFilledEllipticalTank(ellipseWidth, ellipseHeight, sliceBottomHeight);
			return areaDifferenece;
		}

		static double AreaOfTriangle(double width, double height) {
			return 0.5 * width * height;
		}

		static double AreaOfTriangleSlice(double triangleWidth, double triangleHeight, double sliceBottomHeight, double sliceTopHeight, out double sliceCenterHeight) {
			// The apex is at the top, so the width shrinks linearly from triangleWidth at height 0
			// to zero at triangleHeight.
			double widthAtBottom = triangleWidth * (triangleHeight - sliceBottomHeight) / triangleHeight;
			double widthAtTop = triangleWidth * (triangleHeight - sliceTopHeight) / triangleHeight;
			double height = sliceTopHeight - sliceBottomHeight;
			// Trapezoid centroid measured from the wider bottom edge; for example, a bottom width
			// of 4, a top width of 2 and a height of 1 give (4 + 4) / (3 · 6) ≈ 0.444 above the
			// slice bottom.
			sliceCenterHeight = sliceBottomHeight + (widthAtBottom + 2 * widthAtTop) / (3 * (widthAtBottom + widthAtTop)) * height;
			// The difference of the two similar triangles above each cut equals the trapezoid's
			// area.
			return AreaOfTriangle(widthAtBottom, triangleHeight - sliceBottomHeight) - AreaOfTriangle(widthAtTop, triangleHeight - sliceTopHeight);
		}

		static double AreaOfRectangleSlice(double rectangleWidth, double rectangleHeight, double sliceBottomHeight, double sliceTopHeight, out double sliceCenterHeight) {
			double height = sliceTopHeight - sliceBottomHeight;
			sliceCenterHeight = sliceBottomHeight + height / 2;
			return rectangleWidth * height;
		}

		public double MinHeightInMeters {
			get {
				// Zero can only mean the value was never set, because the setter rejects
				// non-positive values.
				if(CrownBottomHeightInMeters == 0) {
					throw new InvalidOperationException("Crown model not fully initialized").Store(nameof(crownBottomHeight), CrownBottomHeightInMeters);
				}
				return CrownBottomHeightInMeters;
			}
		}

		public double MaxHeightInMeters {
			get {
				if(CrownBottomHeightInMeters == 0) {
					throw new InvalidOperationException("Crown model not fully initialized").Store(nameof(crownBottomHeight), CrownBottomHeightInMeters);
				}
				return CrownBottomHeightInMeters + HeightInMeters;
			}
		}

		public double GetAreaBetween(double minHeight, double maxHeight, out double centerHeight) {
			// Check for correct setup
			if(WidthInMeters == 0 || HeightInMeters == 0 || CrownBottomHeightInMeters == 0) {
				throw new InvalidOperationException("Crown model not fully initialized")
					.Store("shape", CrownShape)
					.Store(nameof(width), WidthInMeters)
					.Store(nameof(height), HeightInMeters)
					.Store(nameof(crownBottomHeight), CrownBottomHeightInMeters);
			}

			// We start the crown to be in the position 0 relative height
			minHeight -= MinHeightInMeters;
			// Example: with a bottom of 2 and a height of 4, a request from 1 to 3 becomes -1 to 1
			// and then clamps to 0 to 1. A rectangle of width 3 gives area 3 and center 0.5, which
			// is returned as 2.5.
			maxHeight -= MinHeightInMeters;

			// Map the point to have an area inside the crown
			minHeight = Math.Min(HeightInMeters, Math.Max(0, minHeight));
			// Clamping keeps the slice formulas within their valid range; a range fully outside
			// the crown collapses to an empty slice with zero area.
			maxHeight = Math.Max(0, Math.Min(HeightInMeters, maxHeight));

			double areaInSquareMeters;

			// Calculate the area of the part
			switch(CrownShape) {
				case CalculatorCrownShape.Rectangle:
					areaInSquareMeters = AreaOfRectangleSlice(WidthInMeters, HeightInMeters, minHeight, maxHeight, out centerHeight);
					break;
				case CalculatorCrownShape.Triangle:
					areaInSquareMeters = AreaOfTriangleSlice(WidthInMeters, HeightInMeters, minHeight, maxHeight, out centerHeight);
					break;
				case CalculatorCrownShape.Ellipse:
					areaInSquareMeters = AreaOfEllipseSlice(WidthInMeters, HeightInMeters, minHeight, maxHeight, out centerHeight);
					break;
				default:
					throw new NotSupportedException().Store(nameof(crownShape), CrownShape);
			}

			// Map back to absolute height coordinate
			centerHeight = centerHeight + MinHeightInMeters;

			return areaInSquareMeters;
		}

		public bool TryGetTotalArea(out double areaInSquareMeters) {
			double notUsedCenterHeight;
			// The method returns true whenever no exception is thrown; an uninitialized model
			// throws from MinHeightInMeters instead of returning false.
			areaInSquareMeters = GetAreaBetween(MinHeightInMeters, MaxHeightInMeters, out notUsedCenterHeight);
			return true;
		}
	}
}
