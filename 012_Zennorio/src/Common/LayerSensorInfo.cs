/*
 * Sorts a layer's time rows into one list per sensor when constructed, then answers, per query,
 * how many rows each sensor has and whether enough of them are good. TimeRowState.From converts
 * each row and reports its sensor index. Rows with index -1 go to UnknownSensorTimeRowStates, and
 * rows whose index is at or above the layer's sensor count are dropped. The good-row threshold is
 * read from ProjectOptions.MinGoodRowCount on each query rather than stored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Zennorio.F3DModel;
using Zennorio.SerialPort.BrabeLor;

namespace Zennorio.Common
{
	internal class LayerSensorInfo
	{
		private readonly ProjectOptions projectOptions;
		/// <summary>
		/// There is one list per sensor, sized from layer.SensorCount; GetSensorState uses this
		/// array's length as the valid index range.
		/// </summary>
		private readonly List<TimeRowState>[] statesBySensor;

		public LayerSensorInfo(Layer layer, IList<F3DTimeRow> timeRows, ProjectOptions projOptions)
		{
			List<TimeRowState> unknownSensorStates = new List<TimeRowState>();
			
			projectOptions = projOptions ?? throw new ArgumentNullException(nameof(projOptions));
			statesBySensor = Enumerable.Range(0, layer.SensorCount)
					                   .Select(_ => new List<TimeRowState>()).ToArray();

			foreach (var timeRow in timeRows)
			{
				TimeRowState state = TimeRowState.From(timeRow, layer.SensorCount, projectOptions,  out int sensorIndex);

				if (sensorIndex == -1)
				{
					unknownSensorStates.Add(state);
				}
				else if(sensorIndex < layer.SensorCount)
				{
					statesBySensor[sensorIndex].Add(state);
				}
			}

			this.UnknownSensorTimeRowStates = new ReadOnlyCollection<TimeRowState>(unknownSensorStates);
		}

		public ReadOnlyCollection<TimeRowState> UnknownSensorTimeRowStates { get; }
		
		public readonly struct SensorInfo
		{
			internal SensorInfo(int numTotal, int numOK, bool hasEnough)
			{
				this.NumKnownTimeRows = numTotal;
				this.NumGoodTimeRows = numOK;
				this.HasEnoughGoodTimeRows = hasEnough;
			}
			
			public int NumKnownTimeRows { get; }
			public int NumGoodTimeRows { get; }
			/// <summary>
			/// This is never negative when built by GetSensorState, because the good count is taken
			/// from the same list as the total.
			/// </summary>
			public int NumBadTimeRows => this.NumKnownTimeRows - this.NumGoodTimeRows;
			public bool HasEnoughGoodTimeRows { get; }

			public override string ToString()
			{
				// For example, 5 known rows with 3 good and enough gives "5/3 (green)".
				return $"{this.NumKnownTimeRows}/{this.NumGoodTimeRows} ({(this.HasEnoughGoodTimeRows? "green": "red")})";
			}
		}

		public SensorInfo GetSensorState(int sensorIndex)
		{
			if (sensorIndex < 0 || 
			    statesBySensor.Length <= sensorIndex)
			{
				throw new ArgumentOutOfRangeException(message: $"Invalid sensor index: {sensorIndex}! (sensor count: {statesBySensor.Length})", innerException: null);
			}

			List<TimeRowState> states = statesBySensor[sensorIndex];
			int numOK = states.Count(rowState => rowState.IsOK);

			// Enough means at least MinGoodRowCount good rows; for example, a threshold of 3 with
			// exactly 3 OK rows gives true.
			return new SensorInfo(states.Count, numOK, projectOptions.MinGoodRowCount <= numOK);
		}
		
		public bool AllSensorHaveEnoughGoodTimeRows
		{
			get
			{
				int numSensors = statesBySensor.Length;
						
				// Recomputes every sensor's counts on each read. With zero sensors, All returns
				// true.
				return Enumerable.Range(0, numSensors).All(sensorIndex => this.GetSensorState(sensorIndex).HasEnoughGoodTimeRows);
			}
		}
	}
}
