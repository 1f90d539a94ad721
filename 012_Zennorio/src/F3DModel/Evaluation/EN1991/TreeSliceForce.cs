/*
 * Immutable record of the wind force on one height slice of a trunk or crown. Its constructor
 * rejects non-finite values and requires positive top, centre and force. The bottom may be zero,
 * since the lowest slice starts at the ground. Because of these checks, any sum of slice forces is
 * positive, which the wind model's resultant-height division and moment sum rely on.
 */
using Mechanical.Conditions;

namespace Zennorio.F3DModel.Evaluation.EN1991
{
    internal struct TreeSliceForce
    {
        private readonly double bottomHeightInMeters;

        private readonly double topHeightInMeters;

        private readonly double centerHeightInMeters;

        private readonly double forceInNewtons;

        private readonly bool isTrunkSlice;

        /// <summary>
        /// The checks run before any field is assigned. The order of bottom, centre and top is not
        /// checked against each other.
        /// </summary>
        internal TreeSliceForce(
            double bottomHeightInMeters, double topHeightInMeters, double centerHeightInMeters,
            double forceInNewtons, bool isTrunkSlice)
        {
            bottomHeightInMeters
                .ThrowIfInfinityNaNOrNegative(nameof(bottomHeightInMeters));
            topHeightInMeters
                .ThrowIfInfinityNaNOrNonPositive(nameof(topHeightInMeters));
            centerHeightInMeters
                .ThrowIfInfinityNaNOrNonPositive(nameof(centerHeightInMeters));
            forceInNewtons
                .ThrowIfInfinityNaNOrNonPositive(nameof(forceInNewtons));

            this.bottomHeightInMeters = bottomHeightInMeters;
            this.topHeightInMeters = topHeightInMeters;
            this.centerHeightInMeters = centerHeightInMeters;
            this.forceInNewtons = forceInNewtons;
            this.isTrunkSlice = isTrunkSlice;
        }

        public double BottomHeightInMeters => this.bottomHeightInMeters;

        public double TopHeightInMeters => this.topHeightInMeters;

        public double CenterHeightInMeters => this.centerHeightInMeters;

        public double ForceInNewtons => this.forceInNewtons;

        /// <summary>
        /// True for trunk slices, which use a drag factor of 1.0, and false for crown slices.
        /// </summary>
        public bool IsTrunkSlice => this.isTrunkSlice;
    }
}
