/*
 * Holds a crown area and a center height that are entered directly rather than derived from
 * dimensions; both setters accept only finite positive values.
 */
using static Zennorio.F3DModel.Evaluation.StaticalAnalysis;

namespace Zennorio.F3DModel.Evaluation.Uniform
{
    internal class ManualCrownModel : ICrownModel
    {
        private double area;
        private double centerHeight;

        public double CrownAreaInSquareMeters
        {
            get
            {
                return area;
            }
            set
            {
                ThrowIfInfinityNaNOrNonPositive(nameof(area), value);
                area = value;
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

        /// <summary>
        /// Always returns true, even when the area was never set and is still 0;
        /// UniformWindModel.SetCrownModel then fails in its area setter.
        /// </summary>
        public bool TryGetTotalArea(out double areaInSquareMeters)
        {
            areaInSquareMeters = CrownAreaInSquareMeters;
            return true;
        }
    }
}
