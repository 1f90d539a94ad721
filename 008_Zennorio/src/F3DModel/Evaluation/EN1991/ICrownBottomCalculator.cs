/*
 * Exposes a crown bottom height in meters as a nullable value.
 */
using MathNet.Numerics.RootFinding;

namespace Zennorio.F3DModel.Evaluation.EN1991
{
    public interface ICrownBottomCalculator
    {
        double? CrownBottomHeightInMeters{ get; }
    }
}
