using System;
using System.Diagnostics.CodeAnalysis;
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Reflection;

namespace Zennorio.Model.Units.Area
{
    /// <summary>
    /// Measurement conversion group of area expressed in square metres (Sm) and square feet (Sft).
    /// 
    /// <para>Notable constants:</para>
    /// <list type="bullet">
    /// <item>Metre squared to square foot: 10.7639104167097254024691358024691 (micro sim)</item>
    /// <item>Foot squared to square metre: 0.09290304 (micro sim)</item>
    /// </list>
    /// </summary>
    [UnitTranslation("SquareMetre_or_SquareFoot")]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "By its nature this is an inheritance hierarchy.")]
    public struct SquareMetre_SquareFootGroup : IUnitMagnitudeGroup
    {
        #region Constants for conversion

        /// <summary>
        /// The number of square metres that 1 square foot is equal to.
        /// </summary>
        private const double c_dSquareFeetInSquareMetres = 0.09290304;

        /// <summary>
        /// The number of square feet that 1 square metre is equal to.
        /// </summary>
        private const double c_dSquareMetreInSquareFeet = 10.763910416709722d;

        #endregion

        /// <summary>
        /// Default value for the group.
        /// </summary>
        public static readonly SquareMetre_SquareFootGroup Default = new SquareMetre_SquareFootGroup();
        #region IUnitMagnitudeGroup

        /// <summary>
        /// Convert the specifed SI magnitude to the specified <see cref="MeasurementSystem"/>.
        /// </summary>
        /// <param name="system"> System to convert to. </param>
        /// <param name="dSI"> SI magnitude.</param>
        /// <returns> The converted magnitude. </returns>
        public double ConvertToUnit(MeasurementSystem system, double dSI)
        {
            // The SI value is in square metres; American gives square feet.
            switch (system)
            {
                case MeasurementSystem.Metric:
                    {
                        return dSI;
                    }

                case MeasurementSystem.American:
                    {
                        // Example: 10 m² × 10.7639 ≈ 107.64 ft².
                        return dSI * c_dSquareMetreInSquareFeet;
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
                        // The factor is 0.3048 squared; for example 100 ft² × 0.09290304 =
                        // 9.290304 m².
                        return dUnit * c_dSquareFeetInSquareMetres;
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
