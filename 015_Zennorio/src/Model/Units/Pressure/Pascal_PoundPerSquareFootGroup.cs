using System;
using System.Diagnostics.CodeAnalysis;
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Reflection;

namespace Zennorio.Model.Units.Pressure
{
    /// <summary>
    /// Measurement conversion group of pressure expressed in pascals (Pa) and pound per square foot (psf).
    /// 
    /// <para>Notable constants:</para>
    /// <list type="bullet">
    /// <item>Pound per square foot to pascal: 47.88026</item>
    /// <item>Pascal to pound per square foot: 0.02088543378837124</item>
    /// </list>
    /// </summary>
    [UnitTranslation("Pascal_or_PoundPerSquareFoot")]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "By its nature this is an inheritance hierarchy.")]
    public struct Pascal_PoundPerSquareFootGroup : IUnitMagnitudeGroup
    {
        #region Constants for conversion

        /// <summary>
        /// The number of pascals that 1 pound per square foot is equal to.
        /// </summary>
        private const double c_dPoundPerSquareFootInPascals = 47.88026d;

        /// <summary>
        /// The number of pounds per square foot that 1 pascal is equal to.
        /// </summary>
        private const double c_dPascalInPoundsPerSquareFoot = 0.02088543378837124d;
        #endregion

        /// <summary>
        /// Default value for the group.
        /// </summary>
        public static readonly Pascal_PoundPerSquareFootGroup Default = new Pascal_PoundPerSquareFootGroup();

        #region IUnitMagnitudeGroup

        /// <summary>
        /// Convert the specifed SI magnitude to the specified <see cref="MeasurementSystem"/>.
        /// </summary>
        /// <param name="system"> System to convert to. </param>
        /// <param name="dSI"> SI magnitude.</param>
        /// <returns> The converted magnitude. </returns>
        public double ConvertToUnit(MeasurementSystem system, double dSI)
        {
            // Metric here is pascals, the SI unit itself, so that branch passes the value through.
            switch (system)
            {
                case MeasurementSystem.Metric:
                    {
                        return dSI;
                    }

                case MeasurementSystem.American:
                    {
                        // Example: 1000 Pa × 0.020885… ≈ 20.885 psf.
                        return dSI * c_dPascalInPoundsPerSquareFoot;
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
                        // Example: 10 psf × 47.88026 = 478.8026 Pa.
                        return dUnit * c_dPoundPerSquareFootInPascals;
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
