using System;
using System.Diagnostics.CodeAnalysis;
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Reflection;

namespace Zennorio.Model.Units.Mass
{
    /// <summary>
    /// Measurement conversion group of mass expressed in grams (g) and ouces (oz).
    /// 
    /// <para>Notable constants:</para>
    /// <list type="bullet">
    /// <item>Gram to international ounce: 0.035273961949580(41253)(Recurring) (micro sim)</item>
    /// </list>
    /// </summary>
    [UnitTranslation("Gram_or_Ounce")]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "By its nature this is an inheritance hierarchy.")]
    public struct GramOunceGroup : IUnitMagnitudeGroup
    {
        #region Constants for conversion

        /// <summary>
        /// The number of kilograms that 1 gram is equal to.
        /// </summary>
        private const double c_dGramInKilograms = 0.001;

        /// <summary>
        /// The number of grams that 1 kilogram is equal to.
        /// </summary>
        private const double c_dKilogramInGrams = 1000.0;

        /// <summary>
        /// The number of kilograms that 1 International ounce is equal to.
        /// </summary>
        private const double c_dInternationalOunceInKilograms = 0.028349523125d;

        /// <summary>
        /// The number of International ounces that 1 kilogram is equal to.
        /// </summary>
        private const double c_dKilogramInInternationalOunces = 35.273961949580414254901960784314d;
        #endregion

        /// <summary>
        /// Default value for the group.
        /// </summary>
        public static readonly GramOunceGroup Default = new GramOunceGroup();

        #region IUnitMagnitudeGroup

        /// <summary>
        /// Convert the specifed SI magnitude to the specified <see cref="MeasurementSystem"/>.
        /// </summary>
        /// <param name="system"> System to convert to. </param>
        /// <param name="dSI"> SI magnitude.</param>
        /// <returns> The converted magnitude. </returns>
        public double ConvertToUnit(MeasurementSystem system, double dSI)
        {
            // The SI value is in kilograms; Metric gives grams and American gives international
            // ounces.
            switch (system)
            {
                case MeasurementSystem.Metric:
                    {
                        // Example: 0.25 kg × 1000 = 250 g.
                        return dSI * c_dKilogramInGrams;
                    }

                case MeasurementSystem.American:
                    {
                        // Example: 1 kg × 35.27396… ≈ 35.274 oz.
                        return dSI * c_dKilogramInInternationalOunces;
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
                        // Example: 250 g × 0.001 = 0.25 kg.
                        return dUnit * c_dGramInKilograms;
                    }

                case MeasurementSystem.American:
                    {
                        // Example: 16 oz × 0.028349523125 = 0.45359237 kg, which is one pound.
                        return dUnit * c_dInternationalOunceInKilograms;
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
