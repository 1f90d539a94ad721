/*
 * Lists the supported systems; Metric has value 0 and is therefore the default.
 */
using Zennorio.ArborSonic3D.Utils;

namespace Zennorio.Model.Units
{
    public enum MeasurementSystem
    {
        Metric,
        American
    }
}
