using System;
using System.Collections.Generic;

namespace Zennorio.SerialPort.BrabeLor
{
    //*************************************************************************
    /// <summary>
    /// The times of one measurement, one value per sensor in microseconds (-1 where no time came),
    /// with the measurement's index in its layer (-1 until the layer gives it one).
    /// </summary>
    public class F3DTimeRow
    {
        readonly int[] times;

        //---------------------------------------------------------------------
        public F3DTimeRow(IList<int> readings, int sensorCount, int measurementIndex)
        {
            if (readings == null)
            {
                throw new ArgumentNullException(nameof(readings));
            }

            if (sensorCount < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(sensorCount), sensorCount, "Invalid sensor count!");
            }

            // The row holds exactly sensorCount values: sensors with no reading get -1.
            this.times = new int[sensorCount];
            for (var i = 0; i < sensorCount; i++)
            {
                this.times[i] = (i < readings.Count) ? readings[i] : -1;
            }

            this.MeasurementIndex = measurementIndex;
        }

        //---------------------------------------------------------------------
        public F3DTimeRow(IList<F3DRawData> readings, int sensorCount, int measurementIndex)
            : this(ToTimes(readings), sensorCount, measurementIndex)
        {
        }

        //---------------------------------------------------------------------
        public F3DTimeRow(F3DTimeRow timeRow, int measurementIndex)
        {
            if (timeRow == null)
            {
                throw new ArgumentNullException(nameof(timeRow));
            }

            this.times = (int[])timeRow.times.Clone();
            this.LudwigHitIndex = timeRow.LudwigHitIndex;
            this.MeasurementIndex = measurementIndex;
        }

        //---------------------------------------------------------------------
        static IList<int> ToTimes(IList<F3DRawData> readings)
        {
            if (readings == null)
            {
                throw new ArgumentNullException(nameof(readings));
            }

            // Each reading holds the times of its box's two channels (1-based channel ids).
            var result = new List<int>();
            foreach (var reading in readings)
            {
                if (reading.IsXmlOrMetadataLine)
                {
                    continue;
                }

                Set(reading.ID1, reading.RawMicroseconds1);
                Set(reading.ID2, reading.RawMicroseconds2);
            }

            return result;

            void Set(int channelId, int value)
            {
                while (result.Count < channelId)
                {
                    result.Add(-1);
                }

                result[channelId - 1] = value;
            }
        }

        //---------------------------------------------------------------------
        public int MeasurementIndex { get; }

        /// <summary>
        /// The index of the blind hit of this row, null when the row has none.
        /// </summary>
        public int? LudwigHitIndex { get; }

        public int Count => this.times.Length;

        public int this[int sensorIndex] => this.times[sensorIndex];

        public int[] ToArray() => (int[])this.times.Clone();

        //---------------------------------------------------------------------
        public override string ToString() =>
            string.Format(System.Globalization.CultureInfo.InvariantCulture, "#{0}: {1}", this.MeasurementIndex, string.Join(" ", this.times));
    }
}
