/*
 * Estimates a crown's total silhouette area as width times height times a fill factor that depends
 * on the outline shape. It also stores a crown center height, which UniformWindModel reads
 * directly. Setting CrownShape resets the factor to that shape's preset, so a custom factor must
 * be assigned after switching to Custom, and any later shape change overwrites it.
 */
using Mechanical.Conditions;
using Mechanical.Core;
using System;

namespace Zennorio.F3DModel.Evaluation.Uniform {
	public class UniformCalculatorCrownModel : ICrownModel {
		CalculatorCrownShape crownShape;
		double width;
		double height;
		double centerHeight;

		public CalculatorCrownShape CrownShape {
			get => crownShape;
			set {
				if(!Enum.IsDefined(typeof(CalculatorCrownShape), value)) {
					throw new ArgumentException().Store(nameof(value), value);
				}
				crownShape = value;
				// This runs on every assignment, including re-assigning Custom, so it replaces any
				// custom factor with the 0.79 preset.
				customFactor = GetCustomFactor(CrownShape);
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

		public double CustomFactor {
			get => customFactor;
			set {
				StaticalAnalysis.ThrowIfInfinityNaNOrNonPositive(nameof(value), value);
				if(value > 1) {
					throw new ArgumentOutOfRangeException().Store(nameof(value), value);
				}
				// This check enforces the call order: set CrownShape to Custom first, then the
				// factor.
				if(CrownShape != CalculatorCrownShape.Custom) {
					throw new InvalidOperationException().Store(nameof(crownShape), CrownShape);
				}
				customFactor = value;
			}
		}

		/// <summary>
		/// The field initializer matches the ellipse preset, so the area is defined before any
		/// shape is chosen.
		/// </summary>
		double customFactor = GetCustomFactor(CalculatorCrownShape.Ellipse);

		public double CrownCenterHeightInMeters {
			get => centerHeight;
			set {
				StaticalAnalysis.ThrowIfInfinityNaNOrNonPositive(nameof(centerHeight), value);
				centerHeight = value;
			}
		}

		public static double GetCustomFactor(CalculatorCrownShape crownChape) {
			switch(crownChape) {
				case CalculatorCrownShape.Ellipse:
					// Ratio of an ellipse's area to its bounding rectangle; a 4 × 2 crown gives
					// about 6.28 m².
					return Math.PI / 4;
				case CalculatorCrownShape.Triangle:
					return 0.5;
				case CalculatorCrownShape.Rectangle:
					return 1;
				case CalculatorCrownShape.Custom:
					return 0.79;
			}
			throw new NotSupportedException().Store(nameof(crownChape), crownChape);
		}

		public bool TryGetTotalArea(out double areaInSquareMeters) {
			// Zero means never set, because the setters reject non-positive values; the caller
			// then receives false and NaN.
			if(WidthInMeters == 0 || HeightInMeters == 0) {
				areaInSquareMeters = double.NaN;
				return false;
			}
			areaInSquareMeters = WidthInMeters * HeightInMeters * CustomFactor;
			return true;
		}
	}
}
