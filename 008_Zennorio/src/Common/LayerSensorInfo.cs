/*
 * Summarizes how good each sensor's time rows are. Each sensor's list of row states is counted
 * into known and good totals. A sensor has enough when its good count reaches the project's
 * minimum, and the aggregate property applies that test to every sensor index.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Zennorio.F3DModel;
using Zennorio.SerialPort.BrabeLor;
using Mechanical.Conditions;
using Mechanical.Core;

namespace Zennorio.Common
{
    public class LayerSensorInfo
    {
        private readonly ProjectOptions projectOptions;
        private readonly List<TimeRowState>[] statesBySensor;

        public ReadOnlyCollection<TimeRowState> UnknownSensorTimeRowStates { get; }

        /// <summary>
        /// Indices outside 0 to count minus 1 throw. Example: 5 rows with 3 OK and a minimum of 3
        /// give 5 known, 3 good, enough.
        /// </summary>
        public SensorInfo GetSensorState(int sensorIndex)
        {
            if (sensorIndex < 0 || statesBySensor.Length <= sensorIndex)
            {
                throw new ArgumentOutOfRangeException(string.Format("Invalid sensor index: {0}! (sensor count: {1})", sensorIndex, statesBySensor.Length), innerException: null);
            }
            var localBuffer = statesBySensor[sensorIndex];
            var numOK = localBuffer.Count(rowState => rowState.IsOK);

            return new SensorInfo(localBuffer.Count, numOK, hasEnough: projectOptions.MinGoodRowCount <= numOK);
        }

        public bool AllSensorHaveEnoughGoodTimeRows
        {
            get
            {
                int sensorCount = statesBySensor.Length;

                // All stops at the first sensor that fails; with no sensors it returns true.
                return Enumerable.Range(0, sensorCount).All(sensorIndex => GetSensorState(sensorIndex).HasEnoughGoodTimeRows);
            }
        }

        public readonly struct SensorInfo
        {
            internal SensorInfo(int numTotal, int numOK, bool hasEnough)
            {
                NumKnownTimeRows = numTotal;
                NumGoodTimeRows = numOK;
                HasEnoughGoodTimeRows = hasEnough;
            }

            public int NumKnownTimeRows { get; }
            public int NumGoodTimeRows { get; }
            /// <summary>
            /// Computed from the two stored counts, so it always equals known minus good.
            /// </summary>
            public int NumBadTimeRows { get { return NumKnownTimeRows - NumGoodTimeRows; } }

            public bool HasEnoughGoodTimeRows { get; }

            public override string ToString()
            {
                // The known count comes first, e.g. "5/3 (green)".
                return string.Format("{0}/{1} ({2})", NumKnownTimeRows, NumGoodTimeRows, HasEnoughGoodTimeRows ? "green" : "red");
            }
        }
    }
}
