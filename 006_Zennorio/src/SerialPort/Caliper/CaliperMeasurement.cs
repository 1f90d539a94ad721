/*
 * Holds one caliper reading: a length in millimeters and an optional, non-negative battery voltage
 * in millivolts.
 */
using static System.FormattableString;

namespace Zennorio.SerialPort.Caliper
{
    /// <summary>
    /// Length in millimeters and battery level in millivolts.
    /// </summary>
    public struct CaliperMeasurement
    {
        public CaliperMeasurement(int lengthInMM, int? batteryInMV)
        {
            // Only a battery value that is present and negative is rejected; null means no battery
            // reading.
            if (batteryInMV.HasValue && batteryInMV.Value < 0) throw new System.ArgumentOutOfRangeException(nameof(batteryInMV), "Battery may not be negative!");

            this.LengthInMillimeters = lengthInMM;
            this.BatteryInMillivolts = batteryInMV;
        }

        public int LengthInMillimeters { get; }

        public int? BatteryInMillivolts { get; }

        /// <summary>
        /// Formats with the invariant culture, for example "125 mm, 2950 mV", or "125 mm" when
        /// there is no battery value.
        /// </summary>
        public override string ToString()
        {
            if (this.BatteryInMillivolts != null)
            {
                return Invariant($"{this.LengthInMillimeters} mm, {this.BatteryInMillivolts} mV");
            }
            else
            {
                return Invariant($"{this.LengthInMillimeters} mm");
            }
        }
    }
}
