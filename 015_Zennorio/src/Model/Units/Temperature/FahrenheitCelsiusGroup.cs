using System;
using System.Diagnostics.CodeAnalysis;
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Reflection;

namespace Zennorio.Model.Units.Temperature
{
    /// <summary>
    /// Measurement conversion group of temperature expressed in degrees fahrenheit (°F) and degrees celsius (°C).
    /// 
    /// <para>Notable constants:</para>
    /// <list type="bullet">
    /// <item>Difference of scale (binary):  -273.15/-459.67</item>
    /// </list>
    /// </summary>
    [UnitTranslation("Fahrenheit_or_Celsius")]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "By its nature this is an inheritance hierarchy.")]
    public struct FahrenheitCelsiusGroup : IUnitMagnitudeGroup
    {
        /// <summary>
        /// Default value for the group.
        /// </summary>
        public static readonly FahrenheitCelsiusGroup Default = new FahrenheitCelsiusGroup();

        #region IUnitMagnitudeGroup

        /// <summary>
        /// Convert the specifed SI magnitude to the specified <see cref="MeasurementSystem"/>.
        /// </summary>
        /// <param name="system"> System to convert to. </param>
        /// <param name="dSI"> SI magnitude.</param>
        /// <returns> The converted magnitude. </returns>
        public double ConvertToUnit(MeasurementSystem system, double dSI)
        {

            // The SI value here is in kelvin; Metric gives °C and American gives °F.
            switch (system)
            {
                case MeasurementSystem.Metric:
                    {
                        // Example: 300 K − 273.15 = 26.85 °C.
                        return dSI - 273.15;
                    }

                case MeasurementSystem.American:
                    {
                        // Example: 300 K × 9 / 5 = 540, and 540 − 459.67 = 80.33 °F.
                        return ((dSI * 9.0d) / 5.0d) - 459.67;
                    }

                default:
                    {
                        throw new NotImplementedException(string.Format("Not implemented conversion: {0}/{1}.{2}", GetType().GetShortFriendlyName(), typeof(MeasurementSystem).Name, Enum.GetName(typeof(MeasurementSystem), system))).DecorateException();
                    }
            }
        }

        /// <summary>
        /// Convert the specifed value in the given <see cref="MeasurementSystem"/>
        /// to a SI magnitude.
        /// </summary>
        /// <param name="system"> System in which the value is expressed. </param>
        /// <param name="dUnit"> <see cref="MeasurementSystem"/> magnitude.</param>
        /// <returns> The SI magnitude. </returns>
        public double ConvertToSI(MeasurementSystem system, double dUnit)
        {
            switch (system)
            {
                case MeasurementSystem.Metric:
                    {
                        // Example: 0 °C + 273.15 = 273.15 K.
                        return dUnit + 273.15;

                    }

                case MeasurementSystem.American:
                    {
                        // The offset is added before scaling, so this undoes the conversion above:
                        // (32 + 459.67) × 5 / 9 = 273.15 K.
                        return ((dUnit + 459.67) * 5.0d) / 9.0d;
                    }

                default:
                    {
                        throw new NotImplementedException(string.Format("Not implemented conversion: {0}/{1}.{2}", GetType().GetShortFriendlyName(), typeof(MeasurementSystem).Name, Enum.GetName(typeof(MeasurementSystem), system))).DecorateException();
                    }
            }
        }

        #endregion
    }
}
