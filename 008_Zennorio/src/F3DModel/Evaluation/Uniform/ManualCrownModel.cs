/*
 * Crown model whose area and center height are set by hand; both setters reject NaN, infinities,
 * zero and negatives before storing, and reading the total area always succeeds.
 */
namespace Zennorio.F3DModel.Evaluation.Uniform
{
    public class ManualCrownModel : ICrownModel
    {
        private double area;
        private double centerHeight;

        public double CrownAreaInSquareMeters
        {
            get { return this.area; }
            set
            {
                StaticalAnalysis.ThrowIfInfinityNaNOrNonPositive("area", value);
                this.area = value;
            }
        }

        public double CrownCenterHeightInMeters
        {
            get { return this.centerHeight; }
            set
            {
                StaticalAnalysis.ThrowIfInfinityNaNOrNonPositive("centerHeight", value);
                this.centerHeight = value;
            }
        }

        /// <summary>
        /// Always reports success, returning 0 if the area was never set, since the field then
        /// keeps its default.
        /// </summary>
        public bool TryGetTotalArea(out double areaInSquareMeters)
        {
            areaInSquareMeters = this.CrownAreaInSquareMeters;
            return true;
        }
    }
}
