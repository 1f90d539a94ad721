using System;
using System.Collections.Generic;
using System.Linq;
using Zennorio.F3DModel.Velocity;

namespace Zennorio.Model {
	public static class BlindSensors {
		/// <summary>
		/// Readings at or below this value are treated as no usable time.
		/// </summary>
		public const int BlindNullLimit = 30; //[µs]

		public static bool HasSensorHit(TimeRow.Int32 row) {
			bool HasTwoConsecutiveHits(int[] r) {
				for(int i = 0; i < r.Length; i++) {
					if(r[i] == 0 && r[Mod(i - 1, r.Length)] == 0)
						return true;
				}
				return false;
			}

			if((row?.Data?.Length ?? 0) == 0)
				return false;

			// Counts as hit when exactly one reading is zero, or when exactly two are and they are
			// adjacent, including the pair that wraps from last to first.
			return (row.FindIndexesOf(t => t == 0).Count() == 1) || ((row.FindIndexesOf(t => t == 0).Count() == 2) && HasTwoConsecutiveHits(row.Data));
		}

		public static bool HasEnoughUsableMeasurements(TimeRow.Int32 row, int expectedSensorCount) {
			if((row?.Data?.Length ?? 0) == 0)
				return false;
			var positiveCnt = row.Data.Count(v => IsPositiveTime(v, BlindNullLimit));
			// Integer division. For example, 15 expected sensors need at least 7 readings above
			// BlindNullLimit.
			return expectedSensorCount / 2 <= positiveCnt;
		}

		public static bool HasOppositeTimeData(TimeRow.Int32 row, int expectedSensorCount, out int? missingLeftOppositeIndex, out int? missingRightOppositeIndex) {
			missingLeftOppositeIndex = null;
			missingRightOppositeIndex = null;

			if((row?.Data?.Length ?? 0) == 0)
				return false;

			var data = row.Data;

			// Requires BlindHitIndex to be set. The struck position is taken as the point half a
			// step after that index, and its two regular neighbours and their opposites decide
			// which readings must exist.
			var ms_idx = SensorIndex.FromBlindSensor(row.BlindHitIndex.Value, expectedSensorCount, true);
			var left = ms_idx.ToPreviousRegularSensor(expectedSensorCount);
			var right = ms_idx.ToNextRegularSensor(expectedSensorCount);
			var o_left = left.ToOpposite(expectedSensorCount);
			var o_right = right.ToOpposite(expectedSensorCount);

			bool left_ok = IsValidIndex(data, o_left.ToTimeRowIndex()) && IsPositiveTime(data[o_left.ToTimeRowIndex()], BlindNullLimit);
			if(!left_ok)
				missingLeftOppositeIndex = o_left.ToTimeRowIndex();

			bool right_ok = IsValidIndex(data, o_right.ToTimeRowIndex()) && IsPositiveTime(data[o_right.ToTimeRowIndex()], BlindNullLimit);
			if(!right_ok)
				missingRightOppositeIndex = o_right.ToTimeRowIndex();

			return left_ok && right_ok;
		}

		private static bool IsBlindZero(int timeInMicroseconds, int blindNullLimit) =>
			0 <= timeInMicroseconds && !(blindNullLimit < timeInMicroseconds);
		private static bool IsPositiveTime(int timeInMicroseconds, int blindNullLimit) =>
			blindNullLimit < timeInMicroseconds;
		private static bool IsValidIndex(int[] array, int index) => 0 <= index && index < array?.Length;

		public static int GetExpectedBlindHitIndex(TimeRow.Int32 row, int expectedRegularSensorCount, int blindNullLimit) {
			if(row == null) throw new ArgumentNullException(nameof(row));
			if(!row.IsBlindRow) throw new ArgumentException("Not a blind row!");

			if((row?.Data?.Length ?? 0) == 0)
				return -1;

			// An odd length or a row with no zero gives -1, meaning no index could be determined.
			if(row.Data.Length % 2 != 0 || !row.Data.Contains(0))
				return -1;

			// indexOfFirstZero because possibility of 0 and 1, gets the first
			int indexOfFirstZero = Array.IndexOf(row.Data, 0);

			// Two adjacent zeros mean the strike lies between them, so the blind position after
			// the first zero is chosen.
			if(1 < row.Data.Length && row.Data[(indexOfFirstZero + 1) % row.Data.Length] == 0) { //two sensors are in the middle
				return SensorIndex.FromBlindSensor(indexOfFirstZero, expectedRegularSensorCount, true).ToTimeRowIndex();
			} else {
				// Near-zero readings become 0 so that noise within the limit does not decide the
				// side.
				var doctored = row.Data.Select(t => IsBlindZero(t, blindNullLimit) ? 0 : t).ToArray();
				//search in both direction
				for(int i = 1; i < doctored.Length / 2; i++) {
					int nextIdx = (indexOfFirstZero + i) % doctored.Length;
					int prevIdx = Mod(indexOfFirstZero - i, doctored.Length);

					//control boost on prevIdx
					if(doctored[prevIdx] < doctored[nextIdx])
						return SensorIndex.FromBlindSensor(indexOfFirstZero, expectedRegularSensorCount, false).ToTimeRowIndex();
					//control boost on nextIdx
					if(doctored[prevIdx] > doctored[nextIdx])
						return SensorIndex.FromBlindSensor(indexOfFirstZero, expectedRegularSensorCount, true).ToTimeRowIndex();
				}

				return -1;
			}
		}


		private static double?[] GetFromToValues(OrderedDictionary<SensorIndex, TimeRow.Nullable[]> timedict, SensorIndex from, SensorIndex to) {
			var result = new List<double?>();

			// Returns an empty array for an unknown key or for a blind target. Rows too short for
			// the target column are skipped.
			if(from.IsValid && to.IsValid && to.IsRegularSensor && timedict.TryGetValue(from, out TimeRow.Nullable[] timetable) && timetable != null && timetable.Length > 0) {
				foreach(var trow in timetable) {
					var idx = to.ToTimeRowIndex();
					if(idx < trow.Data.Length)
						result.Add(trow.Data[idx]);
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// Averages one column over all rows of a sensor's table. It returns null when fewer than
		/// minValues non-null readings exist.
		/// </summary>
		private static double? GetAvgTime(OrderedDictionary<SensorIndex, TimeRow.Nullable[]> timedict, in SensorIndex from, in SensorIndex to, int minValues = 1) {
			var values = GetFromToValues(timedict, from, to).Where(v => v.HasValue).ToArray();
			if(values.Length >= minValues)
				return values.Select(i => (double)i.Value).Average();

			return null;
		}

		/// <summary>
		/// Missing inputs are dropped instead of propagating null. The result is null only when
		/// both inputs are null.
		/// </summary>
		private static double? Mean(double? x, double? y) {
			if(!x.HasValue) {
				if(!y.HasValue)
					return null;
				return y.Value;
			} else if(!y.HasValue)
				return x;
			else
				return (x + y) / 2;
		}

		private static double GetBlindIndexDT(SensorIndex blind_idx, int regularSensorCount, OrderedDictionary<SensorIndex, TimeRow.Nullable[]> regulardata_dict, OrderedDictionary<SensorIndex, TimeRow.Nullable[]> blinddata_dict, IReadOnlyList<OuterExtSensorLayout.Value<Vector2D>> sensors) {
			SensorIndex left_idx = blind_idx.ToPreviousRegularSensor(regularSensorCount), right_idx = blind_idx.ToNextRegularSensor(regularSensorCount);

			SensorIndex o_left_idx = left_idx.ToOpposite(regularSensorCount),
						o_right_idx = right_idx.ToOpposite(regularSensorCount);

			//data for offsets.
			var blind_pos = sensors.Where(lv => lv.Kind == OuterExtSensorLayout.RawDataKind.BlindSensor).ElementAt(blind_idx.ToTimeRowIndex()).Val;
			var left_pos = sensors.Where(lv => lv.Kind == OuterExtSensorLayout.RawDataKind.RegularSensor).ElementAt(left_idx.ToTimeRowIndex()).Val;
			var right_pos = sensors.Where(lv => lv.Kind == OuterExtSensorLayout.RawDataKind.RegularSensor).ElementAt(right_idx.ToTimeRowIndex()).Val;
			var o_left_pos = sensors.Where(lv => lv.Kind == OuterExtSensorLayout.RawDataKind.RegularSensor).ElementAt(o_left_idx.ToTimeRowIndex()).Val;
			var o_right_pos = sensors.Where(lv => lv.Kind == OuterExtSensorLayout.RawDataKind.RegularSensor).ElementAt(o_right_idx.ToTimeRowIndex()).Val;

			var speedDt = CalculateSpeedBasedDt(regulardata_dict, blinddata_dict, blind_idx, left_idx, right_idx, o_left_idx, o_right_idx, blind_pos, left_pos, right_pos, o_left_pos, o_right_pos);
			var classicDt = CalculateDt_FromClosestNeighbor(regulardata_dict, blinddata_dict, left_idx, right_idx, blind_pos, left_pos, right_pos);

			// Fallback order: first the speed-based offset, then the closest-neighbour estimate,
			// then no correction.
			return speedDt ?? classicDt ?? 0.0;
		}

		private static double? CalculateClassicDt(OrderedDictionary<SensorIndex, TimeRow.Nullable[]> regulardata_dict, OrderedDictionary<SensorIndex, TimeRow.Nullable[]> blinddata_dict, in SensorIndex blind_idx, in SensorIndex left_idx, in SensorIndex right_idx, in SensorIndex o_left_idx, in SensorIndex o_right_idx) {
			double? classicDt, classicDt_Left, classicDt_Right;

			var data_from_Left = GetAvgTime(regulardata_dict, left_idx, o_right_idx, 1);
			var data_from_Right = GetAvgTime(regulardata_dict, right_idx, o_right_idx, 1);
			var data_from_Blind = GetAvgTime(blinddata_dict, blind_idx, o_right_idx, 1);
			classicDt_Left = NegativeToNull(data_from_Left - data_from_Blind);
			classicDt_Right = NegativeToNull(data_from_Right - data_from_Blind);
			if(classicDt_Left == null)
				classicDt = classicDt_Right;
			else if(classicDt_Right == null)
				classicDt = classicDt_Left;
			else
				classicDt = Mean(classicDt_Left, classicDt_Right);

			data_from_Left = GetAvgTime(regulardata_dict, left_idx, o_left_idx, 1);
			data_from_Right = GetAvgTime(regulardata_dict, right_idx, o_left_idx, 1);
			data_from_Blind = GetAvgTime(blinddata_dict, blind_idx, o_left_idx, 1);
			classicDt_Left = NegativeToNull(data_from_Left - data_from_Blind);
			classicDt_Right = NegativeToNull(data_from_Right - data_from_Blind);
			return Mean(Mean(classicDt_Left, classicDt_Right), classicDt);
		}

		private static double? CalculateSpeedBasedDt(OrderedDictionary<SensorIndex, TimeRow.Nullable[]> regulardata_dict, OrderedDictionary<SensorIndex, TimeRow.Nullable[]> blinddata_dict, in SensorIndex blind_idx,
			in SensorIndex left_idx, in SensorIndex right_idx, in SensorIndex o_left_idx, in SensorIndex o_right_idx,
			in Vector2D blind_pos, in Vector2D left_pos, in Vector2D right_pos, in Vector2D o_left_pos, in Vector2D o_right_pos) {
			double? dt_Left, dt_Right;

			var data_from_Left = GetAvgTime(regulardata_dict, left_idx, o_right_idx, 1);
			var data_from_Right = GetAvgTime(regulardata_dict, right_idx, o_right_idx, 1);
			var data_from_Blind = GetAvgTime(blinddata_dict, blind_idx, o_right_idx, 1);
			var speed_from_left = ToSpeed(data_from_Left, (left_pos - o_right_pos).Length);
			var speed_from_right = ToSpeed(data_from_Right, (right_pos - o_right_pos).Length);
			// The weights are crossed: the left speed is weighted by the blind-to-right distance.
			// This gives the closer neighbour more weight. For example, with a left distance of 1
			// and a right distance of 3, the left speed gets 3/4. ToTime then turns the blended
			// speed back into an expected travel time to the opposite sensor.
			var speed_from_blind = ToTime(WeightedMean(speed_from_left, speed_from_right, (right_pos - blind_pos).Length, (left_pos - blind_pos).Length),
				(blind_pos - o_right_pos).Length);
			// The offset is expected time minus measured blind time. A negative difference is
			// discarded rather than used.
			dt_Left = NegativeToNull(speed_from_blind - data_from_Blind);

			data_from_Left = GetAvgTime(regulardata_dict, left_idx, o_left_idx, 1);
			data_from_Right = GetAvgTime(regulardata_dict, right_idx, o_left_idx, 1);
			data_from_Blind = GetAvgTime(blinddata_dict, blind_idx, o_left_idx, 1);
			speed_from_left = ToSpeed(data_from_Left, (left_pos - o_left_pos).Length);
			speed_from_right = ToSpeed(data_from_Right, (right_pos - o_left_pos).Length);
			speed_from_blind = ToTime(WeightedMean(speed_from_left, speed_from_right, (right_pos - blind_pos).Length, (left_pos - blind_pos).Length),
				(blind_pos - o_left_pos).Length);
			dt_Right = NegativeToNull(speed_from_blind - data_from_Blind);

			return Mean(dt_Left, dt_Right);
		}

		private static double? CalculateClassicDt_FromNeighbors(OrderedDictionary<SensorIndex, TimeRow.Nullable[]> regulardata_dict, OrderedDictionary<SensorIndex, TimeRow.Nullable[]> blinddata_dict, in SensorIndex left_idx, in SensorIndex right_idx) {
			var speed_from_left = GetAvgTime(regulardata_dict, left_idx, right_idx, 1);
			var speed_from_right = GetAvgTime(regulardata_dict, right_idx, left_idx, 1);
			return Mean(speed_from_left, speed_from_right);
		}

		private static double? CalculateDt_FromClosestNeighbor(OrderedDictionary<SensorIndex, TimeRow.Nullable[]> regulardata_dict, OrderedDictionary<SensorIndex, TimeRow.Nullable[]> blinddata_dict, in SensorIndex left_idx, in SensorIndex right_idx, in Vector2D blind_pos, in Vector2D left_pos, in Vector2D right_pos) {
			var neighbors_avg = CalculateClassicDt_FromNeighbors(regulardata_dict, blinddata_dict, left_idx, right_idx);

			if(neighbors_avg == null)
				return null;

			// make the classic dt based on the closest neighbour. This result will be between the speed and classic dt
			double leftXrightDistance = (left_pos - right_pos).Length;
			double leftXblindDistance = (left_pos - blind_pos).Length;
			double blindXrightDistance = (right_pos - blind_pos).Length;
			double closestNeighborDistance = leftXblindDistance < blindXrightDistance ? leftXblindDistance : blindXrightDistance;
			// Scales the mean neighbour-to-neighbour time by the closest neighbour's share of the
			// gap, then doubles it. For example, a gap of 10, a closest distance of 4 and an
			// average of 100 give 80.
			return closestNeighborDistance * (double)neighbors_avg / leftXrightDistance * 2.0;
		}

		private static double? ToSpeed(double? time, double distance) {
			if(time == null)
				return null;

			return distance / (double)time;
		}

		private static double? ToTime(double? speed, double distance) {
			if(speed == null)
				return null;

			return distance / (double)speed;
		}

		private static double? WeightedMean(double? num1, double? num2, double weight1, double weight2) {
			if(num1 == null)
				return num2;
			if(num2 == null)
				return num1;

			double weightSum = weight1 + weight2;
			double alpha = weight1 / weightSum;
			double beta = weight2 / weightSum;
			return ((double)num1 * alpha) + ((double)num2 * beta);
		}

		private static double? NegativeToNull(double? value) {
			return value == null || value < 0 ? null : value;
		}


		/// <summary>
		/// Builds new rows. The input table is not modified. Null readings stay null and all others
		/// are shifted by dt.
		/// </summary>
		private static TimeRow.Nullable[] FixupBlindData(TimeRow.Nullable[] blinddata_table, double dt) {
			double? fixup(double? v) => v != null ? v + dt : null;

			var res = new TimeRow.Nullable[blinddata_table.Length];

			for(int r = 0; r < blinddata_table.Length; r++) {
				var row = blinddata_table[r];
				var row2 = (double?[])row.Data.Clone();
				for(int c = 0; c < row.Data.Length; c++) {
					row2[c] = fixup(row.Data[c]);
				}
				res[r] = new TimeRow.Nullable(row2, row.BlindHitIndex, row.SourceTimeRow);
			}

			return res;
		}

		private static OrderedDictionary<SensorIndex, TimeRow.Nullable[]> ApplyDTCorrectionToBlindRows(
			TimeRow.Nullable[][] regularTimeRows,
			TimeRow.Nullable[][] blindTimeRows,
			int regularSensorCount, IReadOnlyList<OuterExtSensorLayout.Value<Vector2D>> sensors,
			bool noDtCorrection = false) {
			var regularDict = OrderedDictionary.From(regularTimeRows, regularSensorCount);
			var blindDict = OrderedDictionary.From(blindTimeRows, regularSensorCount);
			var fixedBlindDict = new OrderedDictionary<SensorIndex, TimeRow.Nullable[]>();

			foreach(var blind_idx in blindDict.Keys) {
				if(!blind_idx.IsValid)
					continue;

				var dT = GetBlindIndexDT(blind_idx, regularSensorCount, regularDict, blindDict, sensors);
				if(noDtCorrection)
					dT = 0; //double check to surely apply no correction

				fixedBlindDict.Add(blind_idx, FixupBlindData(blindDict[blind_idx], dT));
			}

			// Merge throws on a duplicate key. Regular keys are whole numbers and blind keys end
			// in .5, so the two sets cannot collide.
			return OrderedDictionary.Merge(regularDict, fixedBlindDict);
		}

		public static TimeRow.Nullable[][] GetCorrectedTimeRows(TimeRow.Nullable[][] regulardata_dict, TimeRow.Nullable[][] blinddata_dict, int regularSensorCount, IReadOnlyList<OuterExtSensorLayout.Value<Vector2D>> sensors, bool noDtCorrection = false) {
			// Both tables must have exactly one entry per regular sensor. Null or empty entries
			// are still skipped later.
			if(regulardata_dict.Length != regularSensorCount || blinddata_dict.Length != regularSensorCount)
				throw new ArgumentException("Invalid sensor count!");

			// Sorting by key interleaves the output as regular 0, blind 0.5, regular 1, and so on.
			return ApplyDTCorrectionToBlindRows(regulardata_dict, blinddata_dict, regularSensorCount, sensors, noDtCorrection)
				.OrderBy(pair => pair.Key)
				.Select(pair => pair.Value)
				.ToArray();
		}

		private static double? Mean(IEnumerable<double?> enumerable) {
			var notNul = enumerable.Where(d => d != null);
			if(notNul.Count() > 0)
				return notNul.Average();
			else
				return null;
		}

		private static (double[], double?) GetNeighbouringAvg(double?[][] timematrix, int origin_ridx, int origin_cidx, (int, int)[] neighbour_offsets, float timeCorrection) {
			var rowLen = timematrix.Length;
			// Offsets wrap around the ring in both directions. This relies on the matrix being
			// square, since the row count is used for both axes.
			var values = neighbour_offsets.Select(o => timematrix[Mod(o.Item1 + origin_ridx, rowLen)][Mod(o.Item2 + origin_cidx, rowLen)]).ToArray();
			values = values.Where(v => v.HasValue).ToArray();
			// A zero here stands for a reference sensor's own entry. It is replaced by
			// timeCorrection so the average is not pulled toward zero.
			values = values.Select(v => (v.HasValue && v.Value == 0) ? timeCorrection : v).ToArray(); //If value is in reference sensor influence the comptuation with time correction
			if(values.Length != 0)
				return (values.Select(v => v.Value).ToArray(), Mean(values));
			else
				return (values.Select(v => v.Value).ToArray(), null);
		}

		private static double? ImputeNeighbouringAvg(double?[][] timematrix, int origin_ridx, int origin_cidx, float timeCorrection) {
			// Diagonal entries are always zero. Values already present are kept unchanged.
			if(origin_cidx == origin_ridx)
				return 0.0;
			if(timematrix[origin_ridx][origin_cidx].HasValue)
				return timematrix[origin_ridx][origin_cidx].Value;

			// method 1: only horizontal and vertical and choose 'from' sensor if there are two results
			var neighbour_offsets1 = new (int, int)[] { (1, 0), (-1, 0) };
			var (data, result_value) = GetNeighbouringAvg(timematrix, origin_ridx, origin_cidx, neighbour_offsets1, timeCorrection);
			if(result_value != null && data.Length == neighbour_offsets1.Length)
				return result_value.Value;

			// method 2: only diagonal and choose 'from' sensor if there are two results
			var neighbour_offsets2 = new (int, int)[] { (-1, -1), (1, 1) };
			(data, result_value) = GetNeighbouringAvg(timematrix, origin_ridx, origin_cidx, neighbour_offsets2, timeCorrection);
			if(result_value != null && data.Length == neighbour_offsets2.Length)
				return result_value.Value;

			// method 3: all four direct neighbours (neighbour_offsets1 and the column neighbours)
			var neighbour_offsets = neighbour_offsets1.Concat(new[] { (0, -1), (0, 1) }).ToArray();
			(_, result_value) = GetNeighbouringAvg(timematrix, origin_ridx, origin_cidx, neighbour_offsets, timeCorrection);
			if(result_value != null)
				return result_value.Value;

			throw new Exception("Time matrix value could not be determined!");
		}

		public static double?[][] GetTimeMatrix(TimeRow.Nullable[][] regulardata_dict, TimeRow.Nullable[][] blinddata_dict, int regularSensorCount, float timeCorrection, IReadOnlyList<OuterExtSensorLayout.Value<Vector2D>> sensors) {
			var initialArray1 = Enumerable.Range(0, regularSensorCount * 2).Select(_ => new double?[regularSensorCount * 2]).ToArray();
			var fixedDict = ApplyDTCorrectionToBlindRows(regulardata_dict, blinddata_dict, regularSensorCount, sensors);
			var keys = fixedDict.Keys.ToList();
			keys.Sort();

			foreach(var from_index in keys) {
				for(int to_index = 0; to_index < regularSensorCount; to_index++) {
					// Regular targets land only on even columns. Odd columns and rows without data
					// stay null here and are filled by imputation below.
					int i = from_index.ToDoubleSensorCountInteger(), j = to_index * 2;
					initialArray1[i][j] = GetAvgTime(fixedDict, from_index, SensorIndex.FromRegularSensor(to_index));
					// A sensor's time to itself is defined as zero, whatever the averaged rows
					// contain.
					if(i == j) initialArray1[i][j] = 0;
				}
			}
			var timematrix = Enumerable.Range(0, regularSensorCount * 2).Select(_ => new double?[regularSensorCount * 2]).ToArray();

			// impute every element from its neighbours
			foreach(var ridx in Enumerable.Range(0, regularSensorCount * 2)) {
				foreach(var cidx in Enumerable.Range(0, regularSensorCount * 2)) {
					// Imputation reads only initialArray1, never the matrix being filled, so the
					// result does not depend on the visiting order.
					timematrix[ridx][cidx] = ImputeNeighbouringAvg(initialArray1, ridx, cidx, timeCorrection);
				}
			}

			return timematrix;

		}

		private static int Mod(int a, int b) {
			if(b <= 0)
				throw new ArgumentOutOfRangeException(nameof(b));
			var res = a % b;
			// The result is always in [0, b). For example, Mod(-1, 16) is 15, whereas -1 % 16 is
			// -1.
			return res >= 0 ? res : res + b;
		}

		/// <summary>
		/// Represents an index of a sensor. It can be used to
		/// address blind and regular sensors.
		/// Regular sensors are in [0.0f, 1.0f, 2.0f, ...] and blind ones in [0.5f, 1.5f, 2.5f, ...].
		/// In case of a regular sensor the regular sensor array can be indexed with the integer part.
		/// In case of a blind sensor the regular sensor array can not be indexed directly,
		/// since the number of blind sensor array and the number of regular sensor array is different.
		/// The closest regular sensor to the right neighboring (respectively left for negative time)
		/// blind sensor can be retrieved by rounding down the index.
		/// </summary>
		private struct SensorIndex : IEquatable<SensorIndex>, IComparable<SensorIndex> {
			/// <summary>
			/// Whether current instance is a valid index or not.
			/// </summary>
			public bool IsValid => !float.IsNaN(index);
			/// <summary>
			/// Whether current instance represents a regular sensor or not.
			/// </summary>
			public bool IsRegularSensor => (index - Math.Truncate(index)) < 0.0001;
			/// <summary>
			/// A constant invalid index.
			/// </summary>
			public static readonly SensorIndex Invalid = new SensorIndex(float.NaN);
			/// <summary>
			/// The float value of the index. Should not be accessed outside of SensorIndex.
			/// </summary>
			private readonly float index;

			private SensorIndex(float i) {
				// Only NaN, reserved for Invalid, or finite non-negative values are accepted.
				if(float.IsNaN(i) || (!float.IsInfinity(i) && i >= 0.0f)) {
					index = i;
				} else {
					throw new ArgumentException();
				}
			}

			/// <summary>
			/// Creates a SensorIndex from the index of a regular sensor.
			/// The future index can easily calculated as index of the regular sensor.
			/// </summary>
			/// <param name="index">Integer value to use. Cast to (float).</param>
			/// <returns>A SensorIndex with the given value; throws if the given integer was negative.</returns>
			public static SensorIndex FromRegularSensor(int index) => new SensorIndex(index); // Further cast is done by implicit cast; there is also check to make sure not to pass negative indexes

			/// <summary>
			/// Creates a SensorIndex with a fractional part to represent a non integer, non negative value
			/// positioned directly "in front" or "behind" the given integer.
			/// </summary>
			/// <param name="index">Index of the regular sensor to start from.</param>
			/// <param name="after">If true, the index will be x.5 instead of (x - 1).5.</param>
			/// <returns>A SensorIndex in the respective position.</returns>
			public static SensorIndex FromBlindSensor(int index, int regularSensorCount, bool after) {
				float f = index + (after ? 0.5f : -0.5f);
				// A blind position before sensor 0 would be -0.5, which the constructor rejects,
				// so it wraps to the last gap. For example, with 128 sensors it becomes 127.5.
				if(index == 0 && !after)
					f += regularSensorCount;    // fix for indexses: (127, 128.5f, 0.5f, 1)
				return new SensorIndex(f);
			}

			/// <summary>
			/// Gets the index of the regular sensor "in front".
			/// If this sensor index IsRegularSensor then this method returns the preceding
			/// regular sensor, otherwise calculates the low integer value as the result.
			/// </summary>
			/// <returns>A SensorIndex in the described position.</returns>
			/// <exception cref="InvalidOperationException"></exception>
			public SensorIndex ToPreviousRegularSensor(int sensorCount) {
				if(sensorCount < 0) throw new ArgumentOutOfRangeException(nameof(sensorCount));
				if(!IsValid) throw new InvalidOperationException();

				if(IsRegularSensor)
					return SensorIndex.FromRegularSensor(Mod((int)index - 1, sensorCount));
				else
					return SensorIndex.FromRegularSensor((int)Math.Floor(index));
			}

			/// <summary>
			/// Gets the index of the regular sensor "behind".
			/// If this sensor index IsRegularSensor then this method returns the following
			/// regular sensor, otherwise calculates the high integer value as the result.
			/// </summary>
			/// <returns>A SensorIndex in the described position.</returns>
			/// <exception cref="InvalidOperationException"></exception>
			public SensorIndex ToNextRegularSensor(int sensorCount) {
				if(sensorCount < 0) throw new ArgumentOutOfRangeException(nameof(sensorCount));
				if(!IsValid) throw new InvalidOperationException();

				if(IsRegularSensor)
					return SensorIndex.FromRegularSensor(((int)index + 1) % sensorCount);
				else
					return SensorIndex.FromRegularSensor((int)Math.Ceiling(index) % sensorCount);
			}

			/// <summary>
			/// Calculated the opposite value, being sensorCount / 2 away from the current one.
			/// </summary>
			/// <returns>A SensorIndex in the described position.</returns>
			/// <exception cref="InvalidOperationException"></exception>
			public SensorIndex ToOpposite(int sensorCount) {
				if(sensorCount < 0) throw new ArgumentOutOfRangeException(nameof(sensorCount));
				if(!IsValid) throw new InvalidOperationException();

				// Adds half the ring and wraps. For example, with 16 sensors, 3.5 becomes 11.5 and
				// 12 becomes 4. Blind positions stay blind because the fraction is kept.
				return new SensorIndex((index + (sensorCount / 2.0f)) % sensorCount);
			}

			/// <summary>
			/// Casts this sensor index to float. The later described cast to int, the resulting
			/// int twice of this. Prepared to use as ToInteger, called "Double Sensor Count Integer".
			/// </summary>
			public float ToSingle() => index;
			/// <summary>
			/// Maps the interleaved ring onto whole numbers. Regular sensor 3 becomes 6 and blind
			/// position 3.5 becomes 7, so a matrix of twice the sensor count holds both kinds.
			/// </summary>
			public int ToDoubleSensorCountInteger() => (int)(Math.Round(index * 2));

			/// <summary>
			/// Returns the base integer of this index, which is used to index timeRows/matrix array
			/// with the regular sensor array.
			/// </summary>
			public int ToTimeRowIndex() {
				if(!IsValid) return -1;
				if(IsRegularSensor) return (int)index;
				else return (int)Math.Floor(index);
			}

			// Boilerplate

			public bool Equals(SensorIndex other) => IsValid == other.IsValid && index == other.index;

			public override bool Equals(object other) {
				if(!(other is SensorIndex)) {
					return false;
				}
				return Equals((SensorIndex)other);
			}

			public override int GetHashCode() {
				// Invalid indexes hash to 0 so that all of them match Equals.
				if(!IsValid) return 0;
				return index.GetHashCode();
			}

			/// <summary>
			/// float.CompareTo places NaN before every number, so invalid indexes sort first.
			/// </summary>
			public int CompareTo(SensorIndex other) => index.CompareTo(other.index);

			public override string ToString() => index.ToString();
		}

		/// <summary>
		/// A simple dictionary which guaranties the enumeration in the order of the keys.
		/// This dictionary can be indexed with any IEqualityComparer and also supports iteration.
		/// This feature is required in the algorithm to calculate
		/// time differences from neighbouring sensors.
		/// </summary>
		private class OrderedDictionary<TKey, TValue> : IDictionary<TKey, TValue> {
			private readonly List<KeyValuePair<TKey, TValue>> list;
			private readonly IEqualityComparer<TKey> keyComparer;

			public OrderedDictionary(IEqualityComparer<TKey> comparer = null) {
				list = new List<KeyValuePair<TKey, TValue>>();
				keyComparer = comparer ?? EqualityComparer<TKey>.Default;
			}

			private int IndexOf(TKey key) {
				for(int i = 0; i < list.Count; i++) {
					if(keyComparer.Equals(key, list[i].Key))
						return i;
				}
				return -1;
			}

			public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() {
				return list.GetEnumerator();
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
				return GetEnumerator();
			}

			public int Count => list.Count;

			bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly => false;

			void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> pair) {
				Add(pair.Key, pair.Value);
			}

			public void Clear() {
				list.Clear();
			}

			bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> pair) {
				int idx = IndexOf(pair.Key);
				return idx != -1 && EqualityComparer<TValue>.Default.Equals(pair.Value, list[idx].Value);
			}

			void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) {
				for(int i = 0; i < list.Count; i++) {
					array[arrayIndex + i] = list[i];
				}
			}

			bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> pair) {
				int idx = IndexOf(pair.Key);
				if(idx != -1 && EqualityComparer<TValue>.Default.Equals(pair.Value, list[idx].Value)) {
					list.RemoveAt(idx);
					return true;
				} else {
					return false;
				}
			}

			public TValue this[TKey key] {
				get => TryGetValue(key, out TValue value) ? value : throw new KeyNotFoundException($"Key not found! ({key})");
				set {
					var pair = new KeyValuePair<TKey, TValue>(key, value);
					int idx = IndexOf(key);
					if(idx == -1) {
						list.Add(pair);
					} else {
						list[idx] = pair;
					}
				}
			}

			/// <summary>
			/// Returns a snapshot copy, so the dictionary may be changed while these keys are
			/// iterated.
			/// </summary>
			public ICollection<TKey> Keys => list.Select(pair => pair.Key).ToArray();

			public ICollection<TValue> Values => list.Select(pair => pair.Value).ToArray();

			public void Add(TKey key, TValue value) {
				if(ContainsKey(key))
					throw new ArgumentException($"Key already in use! ({key})");
				list.Add(new KeyValuePair<TKey, TValue>(key, value));
			}

			public bool ContainsKey(TKey key) {
				return IndexOf(key) != -1;
			}

			public bool Remove(TKey key) {
				int idx = IndexOf(key);
				if(idx != -1) {
					list.RemoveAt(idx);
					return true;
				} else {
					return false;
				}
			}

			public bool TryGetValue(TKey key, out TValue value) {
				int idx = IndexOf(key);
				if(idx != -1) {
					value = list[idx].Value;
					return true;
				}
				value = default(TValue);
				return false;
			}
		}

		private static class OrderedDictionary {
			internal static OrderedDictionary<SensorIndex, TimeRow.Nullable[]> From(TimeRow.Nullable[][] timeRows, int regularSensorCount) {
				var dict = new OrderedDictionary<SensorIndex, TimeRow.Nullable[]>();
				for(int i = 0; i < timeRows.Length; i++) {
					var row = timeRows[i];
					if(row == null || row.Length == 0)
						continue;

					// Whether the whole table is keyed as blind or regular depends only on its
					// first row.
					var key = row[0].IsBlindRow ? SensorIndex.FromBlindSensor(i, regularSensorCount, true) : SensorIndex.FromRegularSensor(i);
					dict.Add(key, row);
				}
				return dict;
			}

			internal static TimeRow.Nullable[][] ToTimeRows(OrderedDictionary<SensorIndex, TimeRow.Nullable[]> dict) {
				var res = new TimeRow.Nullable[dict.Keys.Select(s => s.ToTimeRowIndex()).Max() + 1][];
				foreach(var kv in dict) {
					var key = kv.Key;
					if(!key.IsValid)
						continue;

					// A blind key floors onto the same slot as its left regular sensor, so it
					// overwrites any entry already there.
					res[key.ToTimeRowIndex()] = kv.Value;
				}
				return res;
			}

			internal static OrderedDictionary<SensorIndex, TimeRow.Nullable[]> Merge(OrderedDictionary<SensorIndex, TimeRow.Nullable[]> d1, OrderedDictionary<SensorIndex, TimeRow.Nullable[]> d2) {
				var res = new OrderedDictionary<SensorIndex, TimeRow.Nullable[]>();
				foreach(var pair in d1)
					res.Add(pair.Key, pair.Value);
				foreach(var pair in d2)
					res.Add(pair.Key, pair.Value);
				return res;
			}

			internal static OrderedDictionary<SensorIndex, TimeRow.Nullable[]> ToNullableRows(OrderedDictionary<SensorIndex, TimeRow.Int32[]> dict, int blindNullLimit) {
				var res = new OrderedDictionary<SensorIndex, TimeRow.Nullable[]>();
				foreach(var kv in dict) {
					res.Add(kv.Key, kv.Value.Select(r => TimeRow.Nullable.From(r, blindNullLimit)).ToArray());
				}
				return res;
			}
		}
	}
}
