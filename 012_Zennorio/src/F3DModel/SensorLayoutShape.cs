/*
 * Lists sensor layout shapes; Circle has value 0 and is the default.
 */
namespace Zennorio.F3DModel
{
    internal enum SensorLayoutShape
    {
        Circle,
        Ellipse,
        Irregular,
        Irregular3
    }
}
