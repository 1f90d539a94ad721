/*
 * Holds one immutable wind-load slice of a tree: its band bottom and top, the centre height of the
 * loaded area, the force on it, and whether it belongs to the trunk or the crown.
 */
using Mechanical.Conditions;

namespace Zennorio.F3DModel.Evaluation.EN1991
{
    public struct TreeSliceForce
    {
        internal TreeSliceForce(double bottomHeightInMeters, double topHeightInMeters, double centerHeightInMeters, double forceInNewtons, bool isTrunkSlice)
        {
            // Bottom may be zero, but top, centre and force must be finite and strictly positive,
            // so every slice built here carries a positive force. default(TreeSliceForce) skips
            // these checks and is all zeros.
            StaticalAnalysis.ThrowIfInfinityNaNOrNegative(nameof(bottomHeightInMeters), bottomHeightInMeters);
            StaticalAnalysis.ThrowIfInfinityNaNOrNonPositive(nameof(topHeightInMeters), topHeightInMeters);
            StaticalAnalysis.ThrowIfInfinityNaNOrNonPositive(nameof(centerHeightInMeters), centerHeightInMeters);
            StaticalAnalysis.ThrowIfInfinityNaNOrNonPositive(nameof(forceInNewtons), forceInNewtons);

            this.bottomHeightInMeters = bottomHeightInMeters;
            this.topHeightInMeters = topHeightInMeters;
            this.centerHeightInMeters = centerHeightInMeters;
            this.forceInNewtons = forceInNewtons;
            this.isTrunkSlice = isTrunkSlice;
        }

        private readonly double bottomHeightInMeters;
        private readonly double topHeightInMeters;
        private readonly double centerHeightInMeters;
        private readonly double forceInNewtons;
        private readonly bool isTrunkSlice;
        public double BottomHeightInMeters => bottomHeightInMeters;
        public double TopHeightInMeters => topHeightInMeters;
        public double CenterHeightInMeters => centerHeightInMeters;
        public double ForceInNewtons => forceInNewtons;
        public bool IsTrunkSlice => isTrunkSlice;
    }
}
