/*
 * Reports a total area in square meters through a try-style boolean result.
 */
using JetBrains.Annotations;
using Mechanical.Math;
using Mechanical.Numbers;

namespace Zennorio.F3DModel.Evaluation
{
    public interface ICrownModel 
    {
        bool TryGetTotalArea(out double areaInSquareMeters);
    }
}
