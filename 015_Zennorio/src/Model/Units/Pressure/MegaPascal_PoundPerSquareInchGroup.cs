using System;
using System.Diagnostics.CodeAnalysis;
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Reflection;

namespace Zennorio.Model.Units.Pressure
{
    /// <summary>
    /// Measurement conversion group of pressure expressed in megapascals (MPa) and pound per square inch (psi).
    /// 
    /// <para>Notable constants:</para>
    /// <list type="bullet">
    /// <item>Megapascal to pascal: 1000000 (metric sim)</item>
    /// <item>Pascal to pound per square inch: 0.00014503774389728311820583850669418 (metric sim)</item>
    /// </list>
    /// </summary>
    [UnitTranslation("MegaPascal_or_PoundPerSquareInch")]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "By its nature this is an inheritance hierarchy.")]
    public struct MegaPascal_PoundPerSquareInchGroup : IUnitMagnitudeGroup
    {
        #region Constants for conversion

        /// <summary>
        /// The number of pascals that 1 megapascal is equal to.
        /// </summary>
        private const double c_dMegaPascalInPascals = 1000000d;

        /// <summary>
        /// The number of megapascals that 1 pascal is equal to.
        /// </summary>
        private const double c_dPascalInMegaPascals = 0.000001d;

        /// <summary>
        /// The number of pascals that 1 pound per square inch is equal to.
        /// </summary>
        private const double c_dPoundPerSquareInchInPascals = 6894.757d;

        /// <summary>
        /// The number of pounds per square inch that 1 pascal is equal to.
        /// </summary>
        private const double c_dPascalInPoundsPerSquareInch = 0.00014503774389728311820583850669418d;
        #endregion

        /// <summary>
        /// Default value for the group.
        /// </summary>
        public static readonly MegaPascal_PoundPerSquareInchGroup Default = new MegaPascal_PoundPerSquareInchGroup();

        #region IUnitMagnitudeGroup

        /// <summary>
        /// Convert the specifed SI magnitude to the specified <see cref="MeasurementSystem"/>.
        /// </summary>
        /// <param name="system"> System to convert to. </param>
        /// <param name="dSI"> SI magnitude.</param>
        /// <returns> The converted magnitude. </returns>
        public double ConvertToUnit(MeasurementSystem system, double dSI)
        {
            // The SI value is in pascals; Metric gives MPa and American gives psi.
            switch (system)
            {
                case MeasurementSystem.Metric:
                    {
                        // Example: 2,500,000 Pa × 0.000001 = 2.5 MPa.
                        return dSI * c_dPascalInMegaPascals;
                    }

                case MeasurementSystem.American:
                    {
                        // Example: 1,000,000 Pa × 0.000145037… ≈ 145.04 psi.
                        return dSI * c_dPascalInPoundsPerSquareInch;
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
                        // Example: 2.5 MPa × 1,000,000 = 2,500,000 Pa.
                        return dUnit * c_dMegaPascalInPascals;
                    }

                case MeasurementSystem.American:
                    {
                        // The factor 6894.757 is rounded, so psi to Pa to psi only round-trips to
                        // about seven significant digits.
                        return dUnit * c_dPoundPerSquareInchInPascals;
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
