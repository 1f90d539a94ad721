/*
 * Picks, for each regular sensor, the readings of a layer that agree with one another and drops
 * the outliers. Each reading becomes a time row and goes through a state check that also gives the
 * index of the sensor it was hit on. The array-based SelectRows groups the OK rows by that index
 * and, in each group, finds the row closest on average to the others. It then keeps the rows
 * within the auto-filter limit of that row. The list overload turns the kept rows into double
 * arrays, with NaN for missing times.
 */
using Zennorio.Model;
using Zennorio.SerialPort.BrabeLor;
using Mechanical.Conditions;
using System;
using System.Linq;
using static Mechanical.Conditions.Ensure;

namespace Zennorio.F3DModel.Velocity
{
	internal static class AutoRowFilter
	{
		/// <summary>
		/// The kept rows of one start sensor; a missing time is NaN.
		/// </summary>
		internal sealed class Result
		{
			/// <summary>
			/// One array per kept row, in kept order, holding that row's times column by column.
			/// </summary>
			public System.Collections.Generic.List<double[]> RowsNear;
		}

		/// <summary>
		/// One result per regular sensor, from the rows of the regular (non-blind) sensors.
		/// </summary>
		public static System.Collections.Generic.List<Result> SelectRows(Layer layer, ProjectOptions projectOptions) =>
			SelectRows(layer, projectOptions, true)
				.Select(rows => new Result { RowsNear = rows.Select(r => r.Data.Select(t => t.HasValue ? (double)t.Value : double.NaN).ToArray()).ToList() })
				.ToList();

		public static TimeRow.Nullable[][] SelectRows(Layer layer, ProjectOptions projectOptions, bool useRegularSensors)
		{
			That(layer).NotNull();

			var readings = layer.Readings;

			if (readings.Count == 0)
				return new TimeRow.Nullable[0][];

			var timeRows = readings.Select(r => TimeRow.Nullable.From(TimeRow.Int32.From(r), 30)).ToArray();

			// The state check also reports, through hit_idx, which sensor the reading was hit on;
			// the tuple keeps that index next to the reading's state.
			var timeRowState = readings.Select(
				(r) => (state: TimeRowState.From(r, layer.SensorCount, projectOptions, out int hit_idx), hit_idx: hit_idx)).ToArray();

			var timeRowOK = timeRowState.Select(t => t.state.IsOK).ToArray();
			var sensorHitIndex = timeRowState.Select(t => t.hit_idx).ToArray();

			// timeRows, timeRowOK and sensorHitIndex all follow the readings' order, so one row
			// index addresses all three arrays.
			return SelectRows(layer.SensorCount, timeRows, timeRowOK, sensorHitIndex, projectOptions.AutoFilterLimit, useRegularSensors);
		}

		/// <summary>
		/// Returns the root of the summed squared differences over the valid columns, divided by
		/// their count plus one; for example, differences 3 and 4 give sqrt(25/3) ≈ 2.89. With no
		/// valid column the distance is 0, and rows of unequal length get double.MaxValue, so they
		/// never fall within a limit.
		/// </summary>
		static double Distance(TimeRow.Nullable row1, TimeRow.Nullable row2, bool[] validColumns)
		{
			const double sentinel = double.MaxValue;

			if (row1.Data.Length != row2.Data.Length)
				return sentinel;

			double sum = 0;
			int validCount = 0;

			for (int i = 0; i != row1.Data.Length; i++)
				if (validColumns[i])
				{
					double d = row1.Data[i].Value - row2.Data[i].Value;
					sum += d * d;
					validCount++;
				}

			return Math.Sqrt(sum / (validCount + 1));
		}

		public static TimeRow.Nullable[][] SelectRows(int regularSensorCount, TimeRow.Nullable[] timeRows, bool[] isTimeRowOK, int[] sensorHitIndex, double auto_filter_limit, bool useRegularSensors)
		{
			// Indexed by sensor; every slot gets filled, with an empty array when the sensor has
			// no usable rows.
			TimeRow.Nullable[][] rows = new TimeRow.Nullable[regularSensorCount][];

			for (int currentSensor = 0; currentSensor < regularSensorCount; currentSensor++)
			{
				TimeRow.Nullable[] currentSensorTimes =
					timeRows
						.Where((r, rowIndex) => useRegularSensors == !r.IsBlindRow && isTimeRowOK[rowIndex] && sensorHitIndex[rowIndex] == currentSensor)
						.ToArray();

				if (currentSensorTimes.Length == 0)
				{
					rows[currentSensor] = new TimeRow.Nullable[0];
					continue;
				}

				// Determine the set of valid columns. A column is valid when all
				// rows in currentSensorTimes have non-0, non-null time values for them
				bool[] validColumns = new bool[regularSensorCount];

				for (int col = 0; col < regularSensorCount; col++)
				{
					validColumns[col] = true;

					foreach (var row in currentSensorTimes)
						if (!row.Data[col].HasValue ||
							row.Data[col] == 0)
						{
							validColumns[col] = false;
							break;
						}
				}

				// Each row's summed distance to the other rows, divided by the full row count
				// including itself. The divisor is the same for every row, so it never changes
				// which row comes out smallest.
				double[] avgs = new double[currentSensorTimes.Length];

				for (int rowIndex = 0; rowIndex < currentSensorTimes.Length; rowIndex++)
				{
					avgs[rowIndex] = 0;
					for (int otherRowIndex = 0; otherRowIndex != currentSensorTimes.Length; otherRowIndex++)
						if (otherRowIndex != rowIndex)
							avgs[rowIndex] += Distance(currentSensorTimes[rowIndex], currentSensorTimes[otherRowIndex], validColumns);

					avgs[rowIndex] /= currentSensorTimes.Length;
				}

				double best_avg = avgs[0];
				TimeRow.Nullable best_time = currentSensorTimes[0];

				// The strict comparison keeps the earliest row when two averages tie.
				for (int rowIndex = 1; rowIndex < currentSensorTimes.Length; rowIndex++)
					if (best_avg > avgs[rowIndex])
					{
						best_avg = avgs[rowIndex];
						best_time = currentSensorTimes[rowIndex];
					}

				var result = new System.Collections.Generic.List<TimeRow.Nullable>();
				// The chosen row is at distance 0 from itself, so it stays whenever the limit is
				// not negative. If no column is valid, every distance is 0 and all rows stay.
				for (int row = 0; row < currentSensorTimes.Length; row++)
					if (Distance(currentSensorTimes[row], best_time, validColumns) <= auto_filter_limit)
						result.Add(currentSensorTimes[row]);

				rows[currentSensor] = result.ToArray();
			}

			return rows;
		}

	}
}
