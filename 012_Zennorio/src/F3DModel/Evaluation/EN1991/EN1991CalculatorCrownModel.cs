/*
 * Computes the side-on area of a crown shaped as a rectangle, an upward-pointing triangle or an
 * ellipse, either in total or for a horizontal band between two absolute heights, along with the
 * height of that band's center. Width, height and crown bottom height must be set first. Their
 * setters reject non-finite and non-positive values, so a zero field means it was never set, and
 * the height and area members throw until all three are present. GetAreaBetween converts absolute
 * heights to crown-local ones, picks a slice formula by shape, and shifts the returned center
 * height back to absolute. TryGetTotalArea is that same call over the full crown.
 */
using System;
using Mechanical.Conditions;
using static Zennorio.F3DModel.Evaluation.StaticalAnalysis;

namespace Zennorio.F3DModel.Evaluation.EN1991
{
    internal class EN1991CalculatorCrownModel : IAreaCalculator, ICrownModel
    {
        private CalculatorCrownShape crownShape;
        private double width;
        private double height;
        private double crownBottomHeight;

        public CalculatorCrownShape CrownShape
        {
            get
            {
                return crownShape;
            }
            set
            {
                // Custom is refused because GetAreaBetween has no formula for it; numeric values
                // outside the enum are refused too.
                if (!Enum.IsDefined(typeof(CalculatorCrownShape), value) || value == CalculatorCrownShape.Custom)
                {
                    throw new ArgumentException().Store(nameof(value), value);
                }
                crownShape = value;
            }
        }

        public double WidthInMeters
        {
            get
            {
                return width;
            }
            set
            {
                ThrowIfInfinityNaNOrNonPositive(nameof(value), value);
                width = value;
            }
        }

        // height relative to crown bottom
        public double HeightInMeters
        {
            get
            {
                return height;
            }
            set
            {
                ThrowIfInfinityNaNOrNonPositive(nameof(value), value);
                height = value;
            }
        }

        public double CrownBottomHeightInMeters
        {
            get
            {
                return crownBottomHeight;
            }
            set
            {
                ThrowIfInfinityNaNOrNonPositive(nameof(value), value);
                crownBottomHeight = value;
            }
        }


        // calculation for value of an ellipse is taken from
        // http://www.wolframalpha.com/input/?i=a+%28-%282liegt%29+%2B+y%29+*+sqrt%281+-+%28%282%28-y%29%2Ba*cos%28theta_0%29%29%2Fa%29^2%29+%2B+a^2+*+arccos%28%282%28-y%29%2Ba*cos%28theta_0%29%29%2Fa%29+from+0+to+theta
        // https://en.wikipedia.org/wiki/Ellipse
        // assumption that the major axis faces upwards

        private static double AreaOfPartiallyFilledEllipticalTank(double ellipseWidth, double ellipseHeight, double fluidHeight)
        {
            // Returns the part of an ellipse with full vertical axis a and full horizontal axis b
            // that lies below height c, measured from its lowest point. With w = 1 - 2c/a, wh
            // equals sqrt(1 - w^2) and theta = acos(w), giving ab/4 * (theta - w*wh). Example a =
            // 2, b = 4: c = 0 gives w = 1, theta = 0, area 0; c = 1 gives w = 0, theta = pi/2,
            // area pi (half); c = 2 gives w = -1, theta = pi, area 2pi, the whole ellipse pi*ab/4.
            // A c outside 0..a makes Sqrt or Acos return NaN.
            var a = ellipseHeight;
            var b = ellipseWidth;
            var c = fluidHeight;
            var w = 1 - 2 * c / a;
            var h = c / a;
            var wh = Math.Sqrt(4 * h - 4 * h * h);
            var theta = Math.Acos(w);

            return a * b / 4 * (theta - w * wh); // this was derived
        }

        private static double AreaOfEllipseSlice(double ellipseWidth, double ellipseHeight, double sliceBottomHeight, double sliceTopHeight, out double sliceCenterHeight)
        {
            // The center height is the band's mid-height. The area is the fill below the upper cut
            // minus the fill below the lower cut.
            sliceCenterHeight = sliceBottomHeight + (sliceTopHeight - sliceBottomHeight) / 2;

            return AreaOfPartiallyFilledEllipticalTank(ellipseWidth, ellipseHeight, sliceTopHeight) - AreaOfPartiallyFilledEllipticalTank(ellipseWidth, ellipseHeight, sliceBottomHeight);
        }

        private static double AreaOfTriangle(double width, double height)
        {
            return 0.5 * width * height;
        }

        // this works for x axis only symetrical shapes
        private static double AreaOfTriangleSlice(double triangleWidth, double triangleHeight, double sliceBottomHeight, double sliceTopHeight, out double sliceCenterHeight)
        {
            // Width shrinks linearly from triangleWidth at the base (height 0) to zero at the apex
            // (triangleHeight), so each cut's width is triangleWidth times the height remaining
            // above it over triangleHeight.
            var widthDelta = (triangleHeight - sliceBottomHeight);
            var widthDelta2 = (triangleHeight - sliceTopHeight);
            var triangleWidthAtBottom = triangleWidth * widthDelta / triangleHeight; 
            var triangleWidthAtTop = triangleWidth * widthDelta2 / triangleHeight; 

            var sliceHeight = sliceTopHeight - sliceBottomHeight;
            // This is the trapezoid centroid measured from the lower cut: h(a + 2b) / (3(a + b)),
            // with a the bottom width and b the top width. Example: width 4, height 4, slice 0..2
            // gives widths 4 and 2, so the centroid is 8 / 18 * 2 ≈ 0.889.
            sliceCenterHeight = (triangleWidthAtBottom + 2*triangleWidthAtTop) / (3 *(triangleWidthAtBottom + triangleWidthAtTop)) * sliceHeight + sliceBottomHeight;
            
            // The triangle above the lower cut minus the triangle above the upper cut leaves the
            // trapezoid; in the example, 0.5*4*4 - 0.5*2*2 = 6.
            return AreaOfTriangle(triangleWidthAtBottom, triangleHeight - sliceBottomHeight) - AreaOfTriangle(triangleWidthAtTop, triangleHeight - sliceTopHeight);
        }

        private static double AreaOfRectangleSlice(double rectangleWidth, double rectangleHeight, double sliceBottomHeight, double sliceTopHeight, out double sliceCenterHeight)
        {
            var deltaHeight = sliceTopHeight - sliceBottomHeight;
            // With constant width, the area is width times band height and the centroid is the
            // band's midpoint.
            sliceCenterHeight = sliceBottomHeight + deltaHeight / 2;

            return rectangleWidth * deltaHeight;
        }


        public double MinHeightInMeters
        {
            get
            {
                // Zero can only be the unset default, because the setter rejects non-positive
                // values.
                if (CrownBottomHeightInMeters == 0)
                {
                    throw new InvalidOperationException("Crown model not fully initialized").Store(nameof(crownBottomHeight), CrownBottomHeightInMeters);
                }

                return CrownBottomHeightInMeters;
            }
        }

        public double MaxHeightInMeters
        {
            get
            {
                if (CrownBottomHeightInMeters == 0)
                {
                    throw new InvalidOperationException("Crown model not fully initialized").Store(nameof(crownBottomHeight), CrownBottomHeightInMeters);
                }

                return CrownBottomHeightInMeters + HeightInMeters;
            }
        }

        public double GetAreaBetween(double minHeight, double maxHeight, out double centerHeight)
        {
            // All three dimensions must have been set; their setters never store zero.
            if (WidthInMeters == 0 || HeightInMeters == 0 || CrownBottomHeightInMeters == 0)
            {
                throw new InvalidOperationException("Crown model not fully initialized").Store("shape", CrownShape).Store(nameof(width), WidthInMeters).Store(nameof(height), HeightInMeters).Store(nameof(crownBottomHeight), CrownBottomHeightInMeters);
            }

            // Example: bottom 3, height 4, request 2..5 becomes -1..2, then 0..2 after clamping,
            // so only the part of the band inside the crown counts. A rectangle 2 wide then gives
            // area 4 and local center 1, which is returned as 4.
            minHeight -= MinHeightInMeters;
            maxHeight -= MinHeightInMeters;

            // normalize to 0..TriangleHeight coord system
            minHeight = Math.Max(0, minHeight);
            maxHeight = Math.Min(HeightInMeters, maxHeight);

            double area;
            switch (CrownShape)
            {
                case CalculatorCrownShape.Rectangle:
                    area = AreaOfRectangleSlice(WidthInMeters, HeightInMeters, minHeight, maxHeight, out centerHeight);
                    break;
                case CalculatorCrownShape.Triangle:
                    area = AreaOfTriangleSlice(WidthInMeters, HeightInMeters, minHeight, maxHeight, out centerHeight);
                    break;
                case CalculatorCrownShape.Ellipse:
                    area = AreaOfEllipseSlice(WidthInMeters, HeightInMeters, minHeight, maxHeight, out centerHeight);
                    break;
                // Reached only when crownShape holds a value the setter would refuse, such as
                // Custom.
                default:
                    throw new NotSupportedException().Store(nameof(crownShape), CrownShape);
            }

            // Shifts back to absolute height, so callers get the same reference as the heights
            // they passed in.
            centerHeight = centerHeight + MinHeightInMeters;

            return area;
        }

        public bool TryGetTotalArea(out double areaInSquareMeters)
        {
            double centerHeight;
            // Always reports success; an incomplete model throws from MinHeightInMeters or
            // GetAreaBetween instead of returning false.
            areaInSquareMeters = GetAreaBetween(MinHeightInMeters, MaxHeightInMeters, out centerHeight);
            return true;
        }
    }
}
