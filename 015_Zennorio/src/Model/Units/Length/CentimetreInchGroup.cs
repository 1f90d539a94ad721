using System;
using System.Diagnostics.CodeAnalysis;
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Reflection;

namespace Zennorio.Model.Units.Length
{
    /// <summary>
    /// Measurement conversion group of length expressed in centimetres(cm) and inches(In).
    /// 
    /// <para>Notable constants:</para>
    /// <list type="bullet">
    /// <item>Centimetre to metre: 0.01 (micro sim)</item>
    /// <item>Metre to international inches: 39.370078740157480314960629921260 (micro sim)</item>
    /// <item>International inch to metres: 0.0254 (micro sim)</item>
    /// </list>
    /// </summary>
    [UnitTranslation("Centimetre_or_Inch")]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "By its nature this is an inheritance hierarchy.")]
    public struct CentimetreInchGroup : IUnitMagnitudeGroup
    {
        #region Constants for conversion

        /// <summary>
        /// The number of metres that 1 centimetre is equal to.
        /// </summary>
        private const double c_dCentimetreInMetres = 0.01;

        /// <summary>
        /// The number of centimetres that 1 metre is equal to.
        /// </summary>
        private const double c_dMetreInCentimetres = 100.0;

        /// <summary>
        /// The number of metres that 1 International inch is equal to.
        /// </summary>
        private const double c_dInternationalInchInMetres = 0.0254;

        /// <summary>
        /// The number of International inches that 1 metre is equal to.
        /// </summary>
        private const double c_dMetreInInternationalInches = 39.370078740157480314960629921260d;
        #endregion

        /// <summary>
        /// Default value for the group.
        /// </summary>
        public static readonly CentimetreInchGroup Default = new CentimetreInchGroup();
        #region IUnitMagnitudeGroup

        /// <summary>
        /// Convert the specifed SI magnitude to the specified <see cref="MeasurementSystem"/>.
        /// </summary>
        /// <param name="system"> System to convert to. </param>
        /// <param name="dSI"> SI magnitude.</param>
        /// <returns> The converted magnitude. </returns>
        public double ConvertToUnit(MeasurementSystem system, double dSI)
        {
            // The SI value is in metres; Metric gives centimetres and American gives inches.
            switch (system)
            {
                case MeasurementSystem.Metric:
                    {
                        // Example: 0.5 m × 100 = 50 cm.
                        return dSI * c_dMetreInCentimetres;
                    }

                case MeasurementSystem.American:
                    {
                        // Example: 1 m × 39.3700787… ≈ 39.37 in.
                        return dSI * c_dMetreInInternationalInches;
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
                        // Example: 50 cm × 0.01 = 0.5 m.
                        return dUnit * c_dCentimetreInMetres;
                    }

                case MeasurementSystem.American:
                    {
                        // Example: 12 in × 0.0254 = 0.3048 m.
                        return dUnit * c_dInternationalInchInMetres;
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
    /// Measurement conversion group of length expressed in metres(m) and feet(Ft).
    /// 
    /// <para>Notable constants:</para>
    /// <list type="bullet">
    /// <item>International foot to metre: 0.3048 (micro sim)</item>
    /// <item>Metre to international foot: 3.2808398950131234688524590163934 (micro sim)</item>
    /// </list>
    /// </summary>
    [UnitTranslation("Metre_or_Foot")]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "By its nature this is an inheritance hierarchy.")]
    public struct MetreFootGroup : IUnitMagnitudeGroup
    {
        #region Constants for conversion

        /// <summary>
        /// The number of metres that 1 international foot is equal to.
        /// </summary>
        private const double c_dInternationalFootInMetres = 0.3048;

        /// <summary>
        /// The number of international feet that 1 metre is equal to.
        /// </summary>
        private const double c_dMetreInInternationalFeet = 3.2808398950131230769230769230769d;
        #endregion

        /// <summary>
        /// Default value for the group.
        /// </summary>
        public static readonly MetreFootGroup Default = new MetreFootGroup();

        #region IUnitMagnitudeGroup

        /// <summary>
        /// Convert the specifed SI magnitude to the specified <see cref="MeasurementSystem"/>.
        /// </summary>
        /// <param name="system"> System to convert to. </param>
        /// <param name="dSI"> SI magnitude.</param>
        /// <returns> The converted magnitude. </returns>
        public double ConvertToUnit(MeasurementSystem system, double dSI)
        {
            // Metric stays in metres; only American scales to feet.
            switch (system)
            {
                case MeasurementSystem.Metric:
                    {
                        return dSI;
                    }

                case MeasurementSystem.American:
                    {
                        // Example: 100 m × 3.28084… ≈ 328.08 ft.
                        return dSI * c_dMetreInInternationalFeet;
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
                        // Example: 10 ft × 0.3048 = 3.048 m.
                        return dUnit * c_dInternationalFootInMetres;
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
