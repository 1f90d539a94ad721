using System;
using System.Diagnostics.CodeAnalysis;
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Reflection;

namespace Zennorio.Model.Units.Mass
{
    /// <summary>
    /// Measurement conversion group of mass expressed in kilograms (Kg) and pounds (lb).
    /// 
    /// <para>Notable constants:</para>
    /// <list type="bullet">
    /// <item>International pound to kilogram: 0.45359237 (micro sim)</item>
    /// </list>
    /// </summary>
    [UnitTranslation("Kilogram_or_Pound")]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "By its nature this is an inheritance hierarchy.")]
    public struct KilogramPoundGroup : IUnitMagnitudeGroup
    {
        #region Constants for conversion

        /// <summary>
        /// The number of kilograms that 1 pound is equal to.
        /// </summary>
        private const double c_dInternationalPoundInKilograms = 0.45359237;

        /// <summary>
        /// The number of pounds that 1 kilogram is equal to.
        /// </summary>
        private const double c_dKilogramInInternationalPounds = 2.2046226218487756543209876543210d;
        #endregion

        /// <summary>
        /// Default value for the group.
        /// </summary>
        public static readonly KilogramPoundGroup Default = new KilogramPoundGroup();

        #region IUnitMagnitudeGroup

        /// <summary>
        /// Convert the specifed SI magnitude to the specified <see cref="MeasurementSystem"/>.
        /// </summary>
        /// <param name="system"> System to convert to. </param>
        /// <param name="dSI"> SI magnitude.</param>
        /// <returns> The converted magnitude. </returns>
        public double ConvertToUnit(MeasurementSystem system, double dSI)
        {
            // The SI value is in kilograms; Metric stays in kilograms and American gives pounds.
            switch (system)
            {
                case MeasurementSystem.Metric:
                    {
                        return dSI;
                    }

                case MeasurementSystem.American:
                    {
                        // Example: 10 kg × 2.20462… ≈ 22.046 lb.
                        return dSI * c_dKilogramInInternationalPounds;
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
                        return dUnit;
                    }

                case MeasurementSystem.American:
                    {
                        // Example: 10 lb × 0.45359237 = 4.5359237 kg.
                        return dUnit * c_dInternationalPoundInKilograms;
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
