namespace Zennorio.F3DModel.Evaluation.EN1991
{
    /// <summary>
    /// Heights count from zero at the base.
    /// </summary>
    public interface IAreaCalculator
    {
        double MinHeightInMeters { get; }
        double MaxHeightInMeters { get; }

        /// <summary>
        /// Calculates the area between and including the arugment heights.
        /// </summary>
        /// <param name="minHeight">zero-based height</param>
        /// <param name="maxHeight">zero-based height</param>
        double GetAreaBetween(double minHeight, double maxHeight, out double centerHeight);
    }
}
