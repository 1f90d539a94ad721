using System;
using System.Diagnostics.CodeAnalysis;
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Reflection;

namespace Zennorio.Model.Units.Angle
{
    /// <summary>
    /// Measurement conversion group for degrees angle expressed in degrees °.
    /// </summary>
    [UnitTranslation("Degrees")]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "By its nature this is an inheritance hierarchy.")]
    public struct StrictlyDegreesGroup : IUnitMagnitudeGroup
    {
        /// <summary>
        /// Default value for the group.
        /// </summary>
        public static readonly StrictlyDegreesGroup Default = new StrictlyDegreesGroup();

        #region IUnitMagnitudeGroup

        /// <summary>
        /// Convert the specifed SI magnitude to the specified <see cref="MeasurementSystem"/>.
        /// </summary>
        /// <param name="system"> System to convert to. </param>
        /// <param name="dSI"> SI magnitude.</param>
        /// <returns> The converted magnitude. </returns>
        public double ConvertToUnit(MeasurementSystem system, double dSI)
        {
            // Both systems show degrees, so the value is returned unscaled.
            switch (system)
            {
                case MeasurementSystem.Metric:
                case MeasurementSystem.American:
                    {
                        return dSI;
                    }

                // Only a system outside Metric and American reaches this branch and throws.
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
                case MeasurementSystem.American:
                    {
                        // Unchanged for both known systems, matching ConvertToUnit.
                        return dUnit;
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
