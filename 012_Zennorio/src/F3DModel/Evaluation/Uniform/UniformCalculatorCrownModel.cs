/*
 * Estimates a crown's total area as width times height times a fill factor, the share of the
 * bounding rectangle that the shape covers. Setting CrownShape resets the factor to that shape's
 * default, so a custom factor must be set after choosing Custom, and the CustomFactor setter
 * refuses any other shape. The center height is stored separately and is read by the wind model's
 * SetCrownModel.
 */
using System;
using Mechanical.Conditions;
using static Zennorio.F3DModel.Evaluation.StaticalAnalysis;

namespace Zennorio.F3DModel.Evaluation.Uniform
{
    internal class UniformCalculatorCrownModel : ICrownModel
    {
        private CalculatorCrownShape crownShape;
        private double width;
        private double height;
        /// <summary>
        /// Starts at the ellipse factor whatever value crownShape begins with.
        /// </summary>
        private double customFactor = GetCustomFactor(CalculatorCrownShape.Ellipse);
        private double centerHeight;

        public CalculatorCrownShape CrownShape
        {
            get
            {
                return crownShape;
            }
            set
            {
                if (!Enum.IsDefined(typeof(CalculatorCrownShape), value))
                {
                    throw new ArgumentException().Store(nameof(value), value);
                }

                crownShape = value;
                customFactor = GetCustomFactor(CrownShape);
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

        public double CustomFactor
        {
            get
            {
                return customFactor;
            }
            set
            {
                ThrowIfInfinityNaNOrNonPositive(nameof(value), value);

                if (value > 1)
                {
                    throw new ArgumentOutOfRangeException().Store(nameof(value), value);
                }

                // Writes are taken only while the shape is Custom, and a later CrownShape
                // assignment overwrites this value with the shape's default.
                if (CrownShape != CalculatorCrownShape.Custom)
                {
                    throw new InvalidOperationException().Store(nameof(crownShape), CrownShape);
                }

                customFactor = value;
            }
        }

        public double CrownCenterHeightInMeters
        {
            get
            {
                return centerHeight;
            }
            set
            {
                ThrowIfInfinityNaNOrNonPositive(nameof(centerHeight), value);
                centerHeight = value;
            }
        }

        public static double GetCustomFactor(CalculatorCrownShape crownChape)
        {
            switch (crownChape)
            {
                case CalculatorCrownShape.Ellipse:
                    // pi/4 is an ellipse's area over that of its bounding rectangle; a triangle
                    // with the rectangle's base and height covers half.
                    return Math.PI/4;
                case CalculatorCrownShape.Triangle:
                    return 0.5;
                case CalculatorCrownShape.Rectangle:
                    return 1;
                case CalculatorCrownShape.Custom:
                    return 0.79;
                default:
                    throw new NotSupportedException().Store(nameof(crownChape), crownChape);
            }
        }

        public bool TryGetTotalArea(out double areaInSquareMeters)
        {
            // Zero means a dimension was never set, since the setters refuse it, so the caller
            // gets false and NaN. Example: width 4, height 6 and Ellipse give 24 * pi/4 ≈ 18.85.
            if (WidthInMeters == 0 || HeightInMeters == 0)
            {
                areaInSquareMeters = double.NaN;
                return false;
            }

            areaInSquareMeters = WidthInMeters * HeightInMeters * CustomFactor;
            return true;
        }
    }
}
