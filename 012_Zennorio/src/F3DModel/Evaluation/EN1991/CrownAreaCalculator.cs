/*
 * Declares calculators that report an optional crown bottom height and the area between two
 * heights, returning the slice's center height through an out parameter.
 */
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO.Settings;

namespace Zennorio.F3DModel.Evaluation.EN1991
{
    internal interface ICrownBottomCalculator
    {
        double? CrownBottomHeightInMeters { get; }
    }

    public interface IAreaCalculator
    {
        double MinHeightInMeters { get; }
        double MaxHeightInMeters { get; }
        double GetAreaBetween(double minHeight, double maxHeight, out double centerHeight);
    }
}
