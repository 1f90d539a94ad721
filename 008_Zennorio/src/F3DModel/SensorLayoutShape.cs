using Zennorio.SerialPort.BrabeLor;
using JetBrains.Annotations;
using Mechanical.Numbers;

namespace Zennorio.F3DModel
{
    /// <summary>
    /// How the sensors are placed around the trunk.
    /// </summary>
    public enum SensorLayoutShape
    {
        Circle,
        Ellipse,
        /// <summary>
        /// Pentagonal chord layout where all sides have different lengths
        /// </summary>
        Irregular,
        /// <summary>
        /// Pentagonal chord layout where the angles between the sides are the same but the length of the sides are different
        /// </summary>
        Irregular3,
        Optocaliper
    }
}
