using System;
using System.Diagnostics.CodeAnalysis;
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Reflection;

namespace Zennorio.Model.Units.Velocity
{
    /// <summary>
    /// Measurement conversion group of velocity expressed in metres per second only(Ms-1).
    /// This group simply converts from 1 unit into another 1 unit, it doesn't change the 
    /// magnitude.
    /// </summary>
    [UnitTranslation("Mps")]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "By its nature this is an inheritance hierarchy.")]
    public struct MpsOnlyGroup : IUnitMagnitudeGroup
    {
        /// <summary>
        /// Default value for the group.
        /// </summary>
        public static readonly MpsOnlyGroup Default = new MpsOnlyGroup();

        #region IUnitMagnitudeGroup

        /// <summary>
        /// Convert the specifed SI magnitude to the specified <see cref="MeasurementSystem"/>.
        /// </summary>
        /// <param name="system"> System to convert to. </param>
        /// <param name="dSI"> SI magnitude.</param>
        /// <returns> The converted magnitude. </returns>
        public double ConvertToUnit(MeasurementSystem system, double dSI)
        {
            // Identity for every system, including values outside Metric and American, so this
            // group never throws.
            return dSI;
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
            // This is the exact inverse of ConvertToUnit, so a round trip returns the input
            // unchanged.
            return dUnit;
        }

        #endregion
    }

    /// <summary>
    /// Measurement conversion group of velocity expressed in kilometres per hour(Kmph) and miles per hour(Mph).
    /// 
    /// <para>Notable constants:</para>
    /// <list type="bullet">
    /// <item>Metre per second (Ms-1) to kilometre per hour (Kmph): 3.6</item>
    /// <item>Metre per second (Ms-1) to miles per hour (Mph): 2.2369362920544(0254)(Recurring) </item>
    /// </list>
    /// </summary>
    [UnitTranslation("Kmph_or_Mph")]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "By its nature this is an inheritance hierarchy.")]
    public struct KmphMphGroup : IUnitMagnitudeGroup
    {
        #region Constants for conversion
        /// <summary>
        /// The number of metres per seconds that 1 kilometre per hour is equal to.
        /// </summary>
        private const double c_dKilometrePerHourInMetresPerSecond = 0.2777777777777778;

        /// <summary>
        /// The number of kilometres per hour that 1 metre per second is equal to.
        /// </summary>
        private const double c_dMetrePerSecondInKilometresPerHour = 3.6;

        /// <summary>
        /// The number of metres per second that 1 mile per hour is equal to.
        /// </summary>
        private const double c_dMilePerHourInMetresPerSecond = 0.44704;

        /// <summary>
        /// The number of miles per hour that 1 metre per second is equal to.
        /// </summary>
        private const double c_dMetrePerSecondInMilesPerHour = 2.2369362920544025;
        #endregion

        /// <summary>
        /// Default value for the group.
        /// </summary>
        public static readonly KmphMphGroup Default = new KmphMphGroup();

        #region IUnitMagnitudeGroup

        /// <summary>
        /// Convert the specifed SI magnitude to the specified <see cref="MeasurementSystem"/>.
        /// </summary>
        /// <param name="system"> System to convert to. </param>
        /// <param name="dSI"> SI magnitude.</param>
        /// <returns> The converted magnitude. </returns>
        public double ConvertToUnit(MeasurementSystem system, double dSI)
        {
            // SI speed is in metres per second; the Metric result is in km/h and the American
            // result in mph.
            switch (system)
            {
                case MeasurementSystem.Metric:
                    {
                        // Example: 10 m/s × 3.6 = 36 km/h.
                        return dSI * c_dMetrePerSecondInKilometresPerHour;
                    }

                case MeasurementSystem.American:
                    {
                        // Example: 10 m/s × 2.2369362920544025 ≈ 22.369 mph.
                        return dSI * c_dMetrePerSecondInMilesPerHour;
                    }

                default:
                    {
                        // Any system other than Metric or American is reported through the shared
                        // decorated NotImplementedException.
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
                        // The factor is 1/3.6, so 36 km/h gives 10 m/s.
                        return dUnit * c_dKilometrePerHourInMetresPerSecond;
                    }

                case MeasurementSystem.American:
                    {
                        // 0.44704 is the exact reciprocal of 2.2369362920544025, so 22.369 mph
                        // gives about 10 m/s.
                        return dUnit * c_dMilePerHourInMetresPerSecond;
                    }

                default:
                    {
                        throw new NotImplementedException(string.Format("Not implemented conversion: {0}/{1}.{2}", GetType().GetShortFriendlyName(), typeof(MeasurementSystem).Name, Enum.GetName(typeof(MeasurementSystem), system))).DecorateException();
                    }
            }
        }

        #endregion
    }

    /// <summary>
    /// Measurement conversion group of velocity expressed in metres per second (Mps or m/s)
    /// and miles per hour (Mph).
    /// 
    /// <para>Notable constants:</para>
    /// <list type="bullet">
    /// <item>Metre per second (Ms-1) to miles per hour (Mph): 2.2369362920544(0254)(Recurring) </item>
    /// </list>
    /// </summary>
    [UnitTranslation("Mps_or_Mph")]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "By its nature this is an inheritance hierarchy.")]
    public struct MpsMphGroup : IUnitMagnitudeGroup
    {
        #region Constants for conversion

        /// <summary>
        /// The number of metres per seconds that 1 mile per hour is equal to.
        /// </summary>
        private const double c_dMilePerHourInMetresPerSecond = 0.44704;

        /// <summary>
        /// The number of miles per hour that 1 metre per second is equal to.
        /// </summary>
        private const double c_dMetrePerSecondInMilesPerHour = 2.2369362920544025;
        #endregion

        /// <summary>
        /// Default value for the group.
        /// </summary>
        public static readonly MpsMphGroup Default = new MpsMphGroup();
        #region IUnitMagnitudeGroup

        /// <summary>
        /// Convert the specifed SI magnitude to the specified <see cref="MeasurementSystem"/>.
        /// </summary>
        /// <param name="system"> System to convert to. </param>
        /// <param name="dSI"> SI magnitude.</param>
        /// <returns> The converted magnitude. </returns>
        public double ConvertToUnit(MeasurementSystem system, double dSI)
        {
            // Metric stays in m/s, so only the American branch scales the value.
            switch (system)
            {
                case MeasurementSystem.Metric:
                    {
                        return dSI;
                    }

                case MeasurementSystem.American:
                    {
                        // Example: 5 m/s × 2.2369362920544025 ≈ 11.185 mph.
                        return dSI * c_dMetrePerSecondInMilesPerHour;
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
                        // Example: 60 mph × 0.44704 = 26.8224 m/s.
                        return dUnit * c_dMilePerHourInMetresPerSecond;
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
