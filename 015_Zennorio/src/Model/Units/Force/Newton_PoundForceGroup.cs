using System;
using System.Diagnostics.CodeAnalysis;
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Reflection;

namespace Zennorio.Model.Units.Force
{
    /// <summary>
    /// Measurement conversion group of force expressed in newtons (N) and pounds force (lbf).
    /// 
    /// <para>Notable constants:</para>
    /// <list type="bullet">
    /// <item>Pound force to newton: 4.448 221 615 260 5 (micro sim)</item>
    /// <item>Newton to Pound force: 0.22480894309971052520998900291186d (micro sim)</item>
    /// </list>
    /// </summary>
    [UnitTranslation("Newton_or_PoundForce")]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "By its nature this is an inheritance hierarchy.")]
    public struct Newton_PoundForceGroup : IUnitMagnitudeGroup
    {
        #region Constants for conversion

        /// <summary>
        /// The number of newtons that 1 pound force is equal to.
        /// </summary>
        private const double c_dPoundForceInNewton = 4.4482216152605;

        /// <summary>
        /// The number of Pounds force that 1 newton is equal to.
        /// </summary>
        private const double c_dNewtonInPoundForce = 0.22480894309971052520998900291186d;
        #endregion

        /// <summary>
        /// Default value for the group.
        /// </summary>
        public static readonly Newton_PoundForceGroup Default = new Newton_PoundForceGroup();

        #region IUnitMagnitudeGroup

        /// <summary>
        /// Convert the specifed SI magnitude to the specified <see cref="MeasurementSystem"/>.
        /// </summary>
        /// <param name="system"> System to convert to. </param>
        /// <param name="dSI"> SI magnitude.</param>
        /// <returns> The converted magnitude. </returns>
        public double ConvertToUnit(MeasurementSystem system, double dSI)
        {
            // The SI value is in newtons; Metric passes it through and American gives
            // pounds-force.
            switch (system)
            {
                case MeasurementSystem.Metric:
                    {
                        return dSI;
                    }

                case MeasurementSystem.American:
                    {
                        // Example: 100 N × 0.224809 ≈ 22.48 lbf.
                        return dSI * c_dNewtonInPoundForce;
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
                        // Example: 10 lbf × 4.4482216152605 ≈ 44.482 N.
                        return dUnit * c_dPoundForceInNewton;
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
