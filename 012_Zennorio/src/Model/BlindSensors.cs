/*
 * Turns per-sensor time rows from a ring of regular sensors, with blind sensors set between
 * neighbouring regular ones, into corrected combined timing data. Regular rows are keyed by
 * integer SensorIndex positions and blind rows by half-integer positions (r + 0.5), and both are
 * held in a list-backed OrderedDictionary that keeps insertion order. For each blind position a
 * time offset is estimated from regular neighbour-to-opposite timings and the sensor layout
 * positions; it is added to every blind value before the blind rows are merged with the regular
 * ones. GetCorrectedTimeRows returns the merged rows sorted by position, and GetTimeMatrix spreads
 * them over a 2N×2N matrix whose gaps are then filled from neighbouring cells. Separate public
 * checks test single rows for a usable hit and estimate on which side of the hit sensor a blind
 * hit lies.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zennorio.Model
{
    using LayoutVector = OuterExtSensorPositions.LayoutValue<Zennorio.Model.Math.Vector2D>;

    /// <summary>
    /// Holds no static fields, so every result depends only on the arguments passed to each call.
    /// </summary>
    internal static class BlindSensors
    {
        /// <summary>
        /// Represents an index of either a regular or a blind sensor.
        /// Sensor indexing is relative to the position of the blind sensor on the ring.
        /// The integer part of the index represents regular sensor indices between regular sensors.
        /// The fractional part of the index represents either 0.5 or -0.5 to denote if it's before (-0.5) or after (0.5) the sensor.
        /// </summary>
        private struct SensorIndex : IEquatable<SensorIndex>, IComparable<SensorIndex>
        {
            /// <summary>
            /// NaN marks an invalid index: IsValid is false, ToTimeRowIndex returns -1, and
            /// ToPreviousRegularSensor, ToNextRegularSensor and ToOpposite throw
            /// InvalidOperationException.
            /// </summary>
            public static readonly SensorIndex Invalid = new SensorIndex(float.NaN);

            /// <summary>
            /// Whole values are regular sensors and x.5 values are blind sensors between x and x +
            /// 1; the constructor keeps the value non-negative, so wrapping arithmetic must add the
            /// ring size instead of going below zero.
            /// </summary>
            private readonly float index;

            /// <summary>
            /// Only NaN or a finite value of zero or more is accepted; negative or infinite values
            /// throw ArgumentException.
            /// </summary>
            private SensorIndex(float i)
            {
                if (!(float.IsNaN(i) || (!float.IsInfinity(i) && i >= 0)))
                    throw new ArgumentException();

                this.index = i;
            }

            public static SensorIndex FromRegularSensor(int index) => new SensorIndex(index);
            /// <summary>
            /// With 8 regular sensors, blind index 2 after gives 2.5 and blind index 3 before gives
            /// 2.5 as well; blind index 0 before would be -0.5, so it wraps to 7.5, the gap between
            /// the last and first regular sensor.
            /// </summary>
            public static SensorIndex FromBlindSensor(int index, int regularSensorCount, bool after)
            {
                var i = index + (after ? 0.5f : -0.5f);
                if (index == 0 && !after)
                    i += regularSensorCount;
                return new SensorIndex(i);
            }

            public bool IsValid => !float.IsNaN(this.index);
            /// <summary>
            /// A fractional part below 0.0001 counts as regular, which absorbs float error; callers
            /// check IsValid first, because NaN fails this test.
            /// </summary>
            public bool IsRegularSensor => (this.index - System.Math.Truncate(this.index)) < 0.0001;

            public float ToSingle() => this.index;
            /// <summary>
            /// Maps a position onto the doubled grid used by the time matrix: regular 3 becomes 6,
            /// blind 2.5 becomes 5 and blind 7.5 becomes 15, so regular sensors land on even slots
            /// and blind sensors on odd slots.
            /// </summary>
            public int ToDoubleSensorCountInteger() => (int)System.Math.Round(this.index * 2);
            /// <summary>
            /// Blind positions are floored, so blind 2.5 maps to row 2; its row index is the
            /// regular sensor it follows.
            /// </summary>
            public int ToTimeRowIndex()
            {
                if (!IsValid)
                    return -1;

                if (IsRegularSensor)
                    return (int)this.index;

                return (int)System.Math.Floor(this.index);
            }

            /// <summary>
            /// A regular index steps back one place with wrap-around (0 becomes sensorCount - 1
            /// through Mod); a blind index such as 2.5 floors to regular 2, the sensor on its left.
            /// </summary>
            public SensorIndex ToPreviousRegularSensor(int sensorCount)
            {
                if (sensorCount < 0)
                    throw new ArgumentOutOfRangeException(nameof(sensorCount));

                if (!IsValid)
                    throw new InvalidOperationException();

                if (IsRegularSensor)
                    return FromRegularSensor(Mod((int)this.index - 1, sensorCount));

                return FromRegularSensor((int)System.Math.Floor(this.index));
            }
            /// <summary>
            /// A regular index steps forward with wrap; a blind index rounds up, so with 8 sensors
            /// 2.5 gives 3 and 7.5 gives 8 % 8 = 0.
            /// </summary>
            public SensorIndex ToNextRegularSensor(int sensorCount)
            {
                if (sensorCount < 0)
                    throw new ArgumentOutOfRangeException(nameof(sensorCount));

                if (!IsValid)
                    throw new InvalidOperationException();

                if (IsRegularSensor)
                    return FromRegularSensor(((int)this.index + 1) % sensorCount);

                return FromRegularSensor((int)System.Math.Ceiling(this.index) % sensorCount);
            }
            /// <summary>
            /// Adds half the ring and wraps: with 8 sensors regular 2 gives 6, regular 6 gives 10 %
            /// 8 = 2, and blind 2.5 gives 6.5; with an odd count the half step is fractional, so a
            /// regular index turns into a half-integer.
            /// </summary>
            public SensorIndex ToOpposite(int sensorCount)
            {
                if (sensorCount < 0)
                    throw new ArgumentOutOfRangeException(nameof(sensorCount));

                if (!IsValid)
                    throw new InvalidOperationException();

                return new SensorIndex((this.index + sensorCount / 2f) % sensorCount);
            }

            public bool Equals(SensorIndex other) => IsValid == other.IsValid && this.index == other.index;
            public override bool Equals(object other) => other is SensorIndex idx ? Equals(idx) : false;
            /// <summary>
            /// Invalid indices all hash to 0, so they share one hash bucket.
            /// </summary>
            public override int GetHashCode() => IsValid ? this.index.GetHashCode() : 0;
            /// <summary>
            /// float.CompareTo orders NaN before every number, so sorting puts invalid indices
            /// first; among valid ones, regular r sorts directly before blind r + 0.5.
            /// </summary>
            public int CompareTo(SensorIndex other) => this.index.CompareTo(other.index);
            public override string ToString() => this.index.ToString();
        }

        /// <summary>
        /// An ordered dictionary, so we can retain the order of enumeration.
        /// When copying or removing elements, this should be preferred over using a List<KeyValuePair<K, V>>.
        /// </summary>
        private class OrderedDictionary<TKey, TValue> : IDictionary<TKey, TValue>, ICollection<KeyValuePair<TKey, TValue>>, IEnumerable<KeyValuePair<TKey, TValue>>, System.Collections.IEnumerable
        {
            /// <summary>
            /// Pairs stay in insertion order. Every lookup is a linear scan, so each key operation
            /// costs time proportional to the number of entries.
            /// </summary>
            private readonly List<KeyValuePair<TKey, TValue>> list;
            private readonly IEqualityComparer<TKey> keyComparer;

            public OrderedDictionary(IEqualityComparer<TKey> comparer = null)
            {
                this.list = new List<KeyValuePair<TKey, TValue>>();
                // Without a comparer, keys are compared with the default equality for TKey, which
                // for SensorIndex is its own Equals.
                this.keyComparer = comparer ?? EqualityComparer<TKey>.Default;
            }

            /// <summary>
            /// Returns the position of the first pair whose key matches, or -1; the public members
            /// that take a key go through this scan.
            /// </summary>
            private int IndexOf(TKey key)
            {
                for (int i = 0; i < this.list.Count; i++)
                {
                    if (this.keyComparer.Equals(key, this.list[i].Key))
                    {
                        return i;
                    }
                }

                return -1;
            }

            public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => this.list.GetEnumerator();

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

            public int Count => this.list.Count;

            bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly => false;

            void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> pair) => this.Add(pair.Key, pair.Value);

            public void Clear() => this.list.Clear();

            bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> pair)
            {
                int index = IndexOf(pair.Key);
                if (index == -1) return false;

                // Values are compared with the default comparer for TValue, and for arrays that
                // means reference equality.
                return EqualityComparer<TValue>.Default.Equals(pair.Value, this.list[index].Value);
            }

            void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
            {
                for (int i = 0; i < this.list.Count; i++)
                {
                    // The target array is not checked beforehand, so too little room past
                    // arrayIndex surfaces as the array indexer's IndexOutOfRangeException.
                    array[arrayIndex + i] = this.list[i];
                }
            }

            bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> pair)
            {
                int index = IndexOf(pair.Key);
                if (index == -1 || !EqualityComparer<TValue>.Default.Equals(pair.Value, this.list[index].Value))
                    return false;

                this.list.RemoveAt(index);
                return true;
            }

            public TValue this[TKey key]
            {
                get
                {
                    if (TryGetValue(key, out TValue value))
                    {
                        return value;
                    }
                    throw new KeyNotFoundException($"Key not found! ({key})");
                }
                // An existing key is overwritten in place, so its enumeration position is kept; a
                // new key is appended at the end.
                set
                {
                    var item = new KeyValuePair<TKey, TValue>(key, value);

                    int index = IndexOf(key);
                    if (index == -1)
                    {
                        this.list.Add(item);
                    }
                    else
                    {
                        this.list[index] = item;
                    }
                }
            }

            /// <summary>
            /// Keys and Values build fresh arrays on every call, so looping over them is unaffected
            /// by later changes to the dictionary.
            /// </summary>
            public ICollection<TKey> Keys => this.list.Select(pair => pair.Key).ToArray();
            public ICollection<TValue> Values => this.list.Select(pair => pair.Value).ToArray();

            /// <summary>
            /// Unlike the indexer setter, Add rejects a key already present with ArgumentException
            /// instead of replacing it.
            /// </summary>
            public void Add(TKey key, TValue value)
            {
                if (ContainsKey(key))
                    throw new ArgumentException($"Key already in use! ({key})");

                this.list.Add(new KeyValuePair<TKey, TValue>(key, value));
            }

            public bool ContainsKey(TKey key) => IndexOf(key) != -1;
            public bool Remove(TKey key)
            {
                int index = IndexOf(key);
                if (index == -1) return false;

                this.list.RemoveAt(index);
                return true;
            }

            public bool TryGetValue(TKey key, out TValue value)
            {
                int index = IndexOf(key);
                if (index == -1)
                {
                    value = default;
                    return false;
                }

                value = this.list[index].Value;
                return true;
            }
        }

        /// <summary>
        /// Helper methods for creating and handling sensor dictionaries.
        /// </summary>
        private static class OrderedDictionary
        {
            /// <summary>
            /// Row slot i of the input becomes key i for regular data or i + 0.5 for blind data;
            /// null or empty slots are skipped, so the dictionary can hold fewer entries than the
            /// array has slots.
            /// </summary>
            internal static OrderedDictionary<SensorIndex, TimeRows.NullableRow[]> From(TimeRows.NullableRow[][] timeRows, int regularSensorCount)
            {
                var dict = new OrderedDictionary<SensorIndex, TimeRows.NullableRow[]>();
                for (int rowIdx = 0; rowIdx < timeRows.Length; rowIdx++)
                {
                    var timeRow = timeRows[rowIdx];
                    if (timeRow == null || timeRow.Length == 0)
                        continue;

                    // Only the first row of a slot decides whether the slot is blind. Blind input
                    // whose first row lacks IsBlindRow gets integer keys that clash with the
                    // regular keys later in Merge.
                    var idx = timeRow[0].IsBlindRow ? SensorIndex.FromBlindSensor(rowIdx, regularSensorCount, after: true) : SensorIndex.FromRegularSensor(rowIdx);
                    dict.Add(idx, timeRow);
                }
                return dict;
            }

            /// <summary>
            /// Folds keys back to row slots through ToTimeRowIndex, so regular 2 and blind 2.5 both
            /// target slot 2 and the later one in enumeration order wins; an empty dictionary makes
            /// Max throw InvalidOperationException.
            /// </summary>
            internal static TimeRows.NullableRow[][] ToTimeRows(OrderedDictionary<SensorIndex, TimeRows.NullableRow[]> dict)
            {
                var timeRows = new TimeRows.NullableRow[dict.Keys.Select(s => s.ToTimeRowIndex()).Max() + 1][];
                foreach (var kvp in dict)
                {
                    var sensorIdx = kvp.Key;
                    if (!sensorIdx.IsValid)
                        continue;

                    timeRows[sensorIdx.ToTimeRowIndex()] = kvp.Value;
                }
                return timeRows;
            }

            /// <summary>
            /// Copies d1 and then d2, preserving both orders; a key present in both throws
            /// ArgumentException through Add.
            /// </summary>
            internal static OrderedDictionary<SensorIndex, TimeRows.NullableRow[]> Merge(OrderedDictionary<SensorIndex, TimeRows.NullableRow[]> d1, OrderedDictionary<SensorIndex, TimeRows.NullableRow[]> d2)
            {
                var merged = new OrderedDictionary<SensorIndex, TimeRows.NullableRow[]>();
                foreach (var kvp in d1)
                    merged.Add(kvp.Key, kvp.Value);
                foreach (var kvp in d2)
                    merged.Add(kvp.Key, kvp.Value);
                return merged;
            }

            /// <summary>
            /// Converts every Row to a NullableRow through NullableRow.From with the same
            /// blindNullLimit and keeps each key and its order.
            /// </summary>
            internal static OrderedDictionary<SensorIndex, TimeRows.NullableRow[]> ToNullableRows(OrderedDictionary<SensorIndex, TimeRows.Row[]> dict, int blindNullLimit)
            {
                var nullableDict = new OrderedDictionary<SensorIndex, TimeRows.NullableRow[]>();
                foreach (var kvp in dict)
                    nullableDict.Add(kvp.Key, kvp.Value.Select(r => TimeRows.NullableRow.From(r, blindNullLimit)).ToArray());

                return nullableDict;
            }
        }

        /// <summary>
        /// A row counts as hit when it has exactly one zero, or exactly two zeros that sit next to
        /// each other on the ring; three or more zeros never qualify.
        /// </summary>
        public static bool HasSensorHit(TimeRows.Row row)
        {
            if ((row?.Data?.Length ?? 0) == 0)
                return false;

            // Pairs each slot with the one before it through Mod, so the last and first slots are
            // neighbours: [0, 5, 7, 0] passes because slot 0 and slot 3 both read zero.
            bool HasTwoConsecutiveHits(int[] r)
            {
                for (int d = 0; d < r.Length; d++)
                    if (r[d] == 0 && r[Mod(d - 1, r.Length)] == 0)
                        return true;
                return false;
            }

            const int HitValue = 0;
            int reqNumOfHits = row.FindIndexesOf(v => v == HitValue).Count();
            bool hasValidSensorHit =
                (reqNumOfHits == 1) ||
                (reqNumOfHits == 2 && HasTwoConsecutiveHits(row.Data));

            return hasValidSensorHit;
        }

        /// <summary>
        /// Requires at least half the expected count, with integer division, of values above 30: 8
        /// expected sensors need 4 such values and 7 need 3.
        /// </summary>
        public static bool HasEnoughUsableMeasurements(TimeRows.Row row, int expectedSensorCount)
        {
            if ((row?.Data?.Length ?? 0) == 0)
                return false;

            int numUsableMeasurements = row.Data.Count(v => IsPositiveTime(v, 30));
            return (expectedSensorCount / 2) <= numUsableMeasurements;
        }

        /// <summary>
        /// Takes the blind hit at BlindHitIndex as h + 0.5 and checks that the sensors opposite
        /// both its neighbours hold times above 30; each failing side reports its opposite row
        /// index through the matching out parameter.
        /// </summary>
        public static bool HasOppositeTimeData(TimeRows.Row row, int expectedSensorCount, out int? missingLeftOppositeIndex, out int? missingRightOppositeIndex)
        {
            missingLeftOppositeIndex = null;
            missingRightOppositeIndex = null;

            if ((row?.Data?.Length ?? 0) == 0)
                return false;

            var timeRowData = row.Data;
            // With 8 sensors and BlindHitIndex 2: blind 2.5, left 2, right 3, and their opposites
            // 6 and 7, the slots whose values are tested.
            var blindSensorIdx = SensorIndex.FromBlindSensor(row.BlindHitIndex.Value, expectedSensorCount, true);
            var leftSensorIdx = blindSensorIdx.ToPreviousRegularSensor(expectedSensorCount);
            var rightSensorIdx = blindSensorIdx.ToNextRegularSensor(expectedSensorCount);
            var oppositeLeftSensorIdx = leftSensorIdx.ToOpposite(expectedSensorCount);
            var oppositeRightSensorIdx = rightSensorIdx.ToOpposite(expectedSensorCount);

            // The bounds check comes first, and && stops there, so a short data array yields false
            // instead of throwing.
            var hasValTimeOppositeL =
                IsValidIndex(timeRowData, oppositeLeftSensorIdx.ToTimeRowIndex()) &&
                IsPositiveTime(timeRowData[oppositeLeftSensorIdx.ToTimeRowIndex()], 30);
            if (!hasValTimeOppositeL)
                missingLeftOppositeIndex = oppositeLeftSensorIdx.ToTimeRowIndex();

            var hasValTimeOppositeR =
                IsValidIndex(timeRowData, oppositeRightSensorIdx.ToTimeRowIndex()) &&
                IsPositiveTime(timeRowData[oppositeRightSensorIdx.ToTimeRowIndex()], 30);
            if (!hasValTimeOppositeR)
                missingRightOppositeIndex = oppositeRightSensorIdx.ToTimeRowIndex();

            return hasValTimeOppositeL && hasValTimeOppositeR;
        }

        /// <summary>
        /// A row passes only with no -1 entries, a valid hit pattern, exactly expectedSensorCount
        /// values, both opposite times present, and enough usable measurements.
        /// </summary>
        private static bool IsValidTimeRow(TimeRows.Row row, int expectedSensorCount)
        {
            if ((row?.Data?.Length ?? 0) == 0)
                return false;

            const int MissedHitValue = -1;
            var hasNoMissedHit = Array.IndexOf(row.Data, MissedHitValue) == -1;
            var hasValidSensorHit = HasSensorHit(row);
            var hasMinSensorsDetected = row.Data.Length == expectedSensorCount;

            // The first three conditions are already evaluated; && only calls the opposite-data
            // and measurement checks once those hold, so BlindHitIndex is not read for rows that
            // fail earlier.
            return hasNoMissedHit && hasValidSensorHit && hasMinSensorsDetected
                && HasOppositeTimeData(row, expectedSensorCount, out _, out _)
                && HasEnoughUsableMeasurements(row, expectedSensorCount);
        }

        /// <summary>
        /// A time from 0 up to blindNullLimit, inclusive, counts as a zero reading; negative values
        /// never do.
        /// </summary>
        private static bool IsBlindZero(int timeInMicroseconds, int blindNullLimit) => 0 <= timeInMicroseconds && timeInMicroseconds <= blindNullLimit;

        /// <summary>
        /// Strictly greater than the limit, so a value equal to blindNullLimit is a blind zero and
        /// not a positive time.
        /// </summary>
        private static bool IsPositiveTime(int timeInMicroseconds, int blindNullLimit) => blindNullLimit < timeInMicroseconds;

        /// <summary>
        /// With a null array the comparison against a null length is false, so the method returns
        /// false instead of throwing.
        /// </summary>
        private static bool IsValidIndex(int[] array, int index) => 0 <= index && index < array?.Length;

        /// <summary>
        /// Returns the expected index of the blind hit. It may or may not match the measured index.
        /// </summary>
        public static int GetExpectedBlindHitIndex(TimeRows.Row row, int expectedRegularSensorCount, int blindNullLimit)
        {
            // Rejects a null or non-blind row; empty data, an odd length or no zero returns -1.
            // Otherwise the result is a row index: the hit index itself for a hit after it, or the
            // index before it, wrapping to expectedRegularSensorCount - 1 for index 0.
            if (row == null)
                throw new ArgumentNullException(nameof(row));
            if (!row.IsBlindRow)
                throw new ArgumentException("Not a blind row!");

            if ((row.Data?.Length ?? 0) == 0)
                return -1;

            // In most cases, we're dealing with sensor data that contains 
            // one and only one sensor hit (represented with 0 in the sensor data).
            if (row.Data.Length % 2 != 0 || !row.Data.Contains(0))
                return -1;

            // Only the first zero is used as the hit; later zeros are considered only by the
            // adjacent-zero check below.
            var hitIdx = Array.IndexOf(row.Data, 0);

            // Because the length is even and non-zero, it is at least 2 here. A zero right after
            // the hit means the blind hit follows it, and flooring h + 0.5 returns h.
            if (row.Data.Length > 1 && row.Data[(hitIdx + 1) % row.Data.Length] == 0)
                return SensorIndex.FromBlindSensor(hitIdx, expectedRegularSensorCount, after: true).ToTimeRowIndex();

            // Times within blindNullLimit are flattened to 0 so that small readings compare as
            // equal to the hit during the walk.
            var data = row.Data.Select(t => IsBlindZero(t, blindNullLimit) ? 0 : t).ToArray();

            // Begin the reverse walk along the ring.
            // In this walk, we want to determine from the list of sensor times 
            // if the hit should've been on the right (idx+1) or left (idx-1) sensor instead of the received one.
            for (int offset = 1; offset < data.Length / 2; offset++)
            {
                // The walk compares slots at equal distance on each side, nearest first. With
                // length 8 and hit 3, offset 1 compares slot 2 with slot 4; if slot 2 reads 40 and
                // slot 4 reads 90, the left is smaller and 2 is returned. The first unequal pair
                // decides.
                int rightIdx = (hitIdx + offset) % data.Length;
                int leftIdx = Mod(hitIdx - offset, data.Length);

                // If Rev(n) < Rev(n+1), the hit occured somewhere between the previous (left) and current (woked 'hit') sensors.
                if (data[leftIdx] < data[rightIdx])
                    return SensorIndex.FromBlindSensor(hitIdx, expectedRegularSensorCount, after: false).ToTimeRowIndex();

                // If Rev(n) > Rev(n+1), the hit occured somewhere after the current (woked 'hit') sensor.
                if (data[leftIdx] > data[rightIdx])
                    return SensorIndex.FromBlindSensor(hitIdx, expectedRegularSensorCount, after: true).ToTimeRowIndex();
            }

            // Reached when every compared pair is equal, or when the length is 2, since offset 1 <
            // 2 / 2 is false and the loop never runs.
            return -1;
        }

        /// <summary>
        /// Gets all 'to' values of a 'from' node in its timedict table.
        /// Excludes missing values, returning an empty array if none are found.
        /// </summary>
        private static double?[] GetFromToValues(OrderedDictionary<SensorIndex, TimeRows.NullableRow[]> timedict, SensorIndex from, SensorIndex to)
        {
            // Collects the column of `to` from every row stored under `from`, nulls included, and
            // GetAvgTime drops those nulls. An invalid or blind `to`, or a missing key, gives an
            // empty array, and rows too short for the column are skipped.
            var values = new List<double?>();
            if (from.IsValid && to.IsValid && to.IsRegularSensor)
            {
                if (timedict.TryGetValue(from, out TimeRows.NullableRow[] timeRows) && timeRows != null && timeRows.Length > 0)
                {
                    foreach (var timeRow in timeRows)
                    {
                        int index = to.ToTimeRowIndex();
                        if (index < timeRow.Data.Length)
                            values.Add(timeRow.Data[index]);
                    }
                }
            }

            return values.ToArray();
        }

        /// <summary>
        /// Gets the arithmetic mean of all values of 'from' jumping to 'to' in the timedict table.
        /// Returns null if fewer than minValues non-null values are found.
        /// </summary>
        private static double? GetAvgTime(OrderedDictionary<SensorIndex, TimeRows.NullableRow[]> timedict, in SensorIndex from, in SensorIndex to, int minValues = 1)
        {
            // For the values [10, null, 20] the null is dropped and the result is 15; fewer than
            // minValues non-null values gives null.
            var values = GetFromToValues(timedict, from, to).Where(v => v != null).ToArray();
            if (values.Length >= minValues)
                return values.Select(i => (double)i).Average();

            return null;
        }

        /// <summary>
        /// Returns null when both x and y are null.
        /// Returns x or y if only one of them is included, otherwise returns the arithmetic mean of x and y.
        /// </summary>
        private static double? Mean(double? x, double? y)
        {
            // Mean(4, null) is 4, and Mean(4, 6) is 5.
            if (x == null)
                return y == null ? null : y;
            if (y == null)
                return x;

            return (x + y) / 2;
        }

        /// <summary>
        /// Works out the offset added to one blind position, using the regular sensors on each side
        /// of it and the sensors opposite those two.
        /// </summary>
        private static double GetBlindIndexDT(SensorIndex blind_idx, int regularSensorCount, OrderedDictionary<SensorIndex, TimeRows.NullableRow[]> regulardata_dict, OrderedDictionary<SensorIndex, TimeRows.NullableRow[]> blinddata_dict, IList<LayoutVector> sensors)
        {
            // Neighbour and opposite indices use the same ring arithmetic as SensorIndex, so with
            // 8 sensors blind 7.5 gets neighbours 7 and 0.
            var left_idx = blind_idx.ToPreviousRegularSensor(regularSensorCount);
            var right_idx = blind_idx.ToNextRegularSensor(regularSensorCount);
            var o_left_idx = left_idx.ToOpposite(regularSensorCount);
            var o_right_idx = right_idx.ToOpposite(regularSensorCount);

            // closest blind sensor idx
            Zennorio.Model.Math.Vector2D pos_bs = sensors.Where(lv => lv.Kind == OuterExtSensorPositions.RawDataKind.BlindSensor).ElementAt(blind_idx.ToTimeRowIndex()).Value;
            // closest regular sensor idx
            Zennorio.Model.Math.Vector2D prev_pos_rs = sensors.Where(lv => lv.Kind == OuterExtSensorPositions.RawDataKind.RegularSensor).ElementAt(left_idx.ToTimeRowIndex()).Value;
            // The position of sensor n is taken as the n-th layout entry of that kind, so a blind
            // index uses the blind entries and a regular index the regular ones; too few entries
            // make ElementAt throw ArgumentOutOfRangeException.
            Zennorio.Model.Math.Vector2D next_pos_rs = sensors.Where(lv => lv.Kind == OuterExtSensorPositions.RawDataKind.RegularSensor).ElementAt(right_idx.ToTimeRowIndex()).Value;
            // opposite regular sensor idx
            Zennorio.Model.Math.Vector2D prev_opp_pos_rs = sensors.Where(lv => lv.Kind == OuterExtSensorPositions.RawDataKind.RegularSensor).ElementAt(o_left_idx.ToTimeRowIndex()).Value;
            Zennorio.Model.Math.Vector2D next_opp_pos_rs = sensors.Where(lv => lv.Kind == OuterExtSensorPositions.RawDataKind.RegularSensor).ElementAt(o_right_idx.ToTimeRowIndex()).Value;

            double? speedBasedDt = CalculateSpeedBasedDt(
                    regulardata_dict, blinddata_dict,
                    in blind_idx, in left_idx, in right_idx, in o_left_idx, in o_right_idx,
                    in pos_bs, in prev_pos_rs, in next_pos_rs, in prev_opp_pos_rs, in next_opp_pos_rs);

            double? neighborBasedDt = CalculateDt_FromClosestNeighbor(
                    regulardata_dict, blinddata_dict,
                    in left_idx, in right_idx,
                    in pos_bs, in prev_pos_rs, in next_pos_rs);

            // The speed-based estimate is preferred, the closest-neighbour estimate is used when
            // it is null, and 0 when both are null, so the blind data is then left unshifted.
            return speedBasedDt ?? neighborBasedDt ?? 0.0;
        }
        /// <summary>
        /// For each opposite sensor, compares the average time from both regular neighbours to it
        /// with the blind sensor's average time to it, then averages both sides through the
        /// null-tolerant Mean.
        /// </summary>
        private static double? CalculateClassicDt(OrderedDictionary<SensorIndex, TimeRows.NullableRow[]> regulardata_dict, OrderedDictionary<SensorIndex, TimeRows.NullableRow[]> blinddata_dict, in SensorIndex blind_idx, in SensorIndex left_idx, in SensorIndex right_idx, in SensorIndex o_left_idx, in SensorIndex o_right_idx)
        {
            double? dt = null;

            // Simple d[t] calculation
            {
                var left_o_right_avg = GetAvgTime(regulardata_dict, in left_idx, in o_right_idx);
                var right_o_right_avg = GetAvgTime(regulardata_dict, in right_idx, in o_right_idx);
                var bs_o_right_avg = GetAvgTime(blinddata_dict, in blind_idx, in o_right_idx);
                // A lifted subtraction is null when either operand is null, and a negative gap
                // becomes null: 50 - 42 gives 8, while 40 - 42 gives null and drops out of the
                // Mean.
                var dt_left = NegativeToNull(left_o_right_avg - bs_o_right_avg);
                var dt_right = NegativeToNull(right_o_right_avg - bs_o_right_avg);
                dt = Mean(dt_left, dt_right);
            }

            {
                var left_o_left_avg = GetAvgTime(regulardata_dict, in left_idx, in o_left_idx);
                var right_o_left_avg = GetAvgTime(regulardata_dict, in right_idx, in o_left_idx);
                var bs_o_left_avg = GetAvgTime(blinddata_dict, in blind_idx, in o_left_idx);
                var dt_left = NegativeToNull(left_o_left_avg - bs_o_left_avg);
                var dt_right = NegativeToNull(right_o_left_avg - bs_o_left_avg);
                var dt_2 = Mean(dt_left, dt_right);

                dt = Mean(dt_2, dt);
            }

            return dt;
        }
        /// <summary>
        /// Estimates the speed to each opposite sensor from the two neighbours' times and
        /// distances, predicts how long the blind sensor should take over its own distance, and
        /// keeps the non-negative gap to its measured average.
        /// </summary>
        private static double? CalculateSpeedBasedDt(OrderedDictionary<SensorIndex, TimeRows.NullableRow[]> regulardata_dict, OrderedDictionary<SensorIndex, TimeRows.NullableRow[]> blinddata_dict, in SensorIndex blind_idx, in SensorIndex left_idx, in SensorIndex right_idx, in SensorIndex o_left_idx, in SensorIndex o_right_idx, in Zennorio.Model.Math.Vector2D blind_pos, in Zennorio.Model.Math.Vector2D left_pos, in Zennorio.Model.Math.Vector2D right_pos, in Zennorio.Model.Math.Vector2D o_left_pos, in Zennorio.Model.Math.Vector2D o_right_pos)
        {
            double? dt = null;

            // Distance based d[t] calculation
            {
                var left_o_right_avg = GetAvgTime(regulardata_dict, in left_idx, in o_right_idx);
                var right_o_right_avg = GetAvgTime(regulardata_dict, in right_idx, in o_right_idx);
                var bs_o_right_avg = GetAvgTime(blinddata_dict, in blind_idx, in o_right_idx);
                // Speed is distance divided by the averaged time, and a missing time gives a null
                // speed.
                var speed_left = ToSpeed(left_o_right_avg, (left_pos - o_right_pos).Length);
                var speed_right = ToSpeed(right_o_right_avg, (right_pos - o_right_pos).Length);
                // Weights are crossed, so the nearer neighbour counts more: blind 1 from left and
                // 3 from right gives the left speed 3/4 of the weight and the right speed 1/4.
                var speed = WeightedMean(speed_left, speed_right, (right_pos - blind_pos).Length, (left_pos - blind_pos).Length);
                // Predicted time is the blind-to-opposite distance divided by the blended speed;
                // the measured blind average is then subtracted from it.
                var time = ToTime(speed, (blind_pos - o_right_pos).Length);
                var dt_left = NegativeToNull(time - bs_o_right_avg);
                dt = dt_left;
            }

            {
                var left_o_left_avg = GetAvgTime(regulardata_dict, in left_idx, in o_left_idx);
                var right_o_left_avg = GetAvgTime(regulardata_dict, in right_idx, in o_left_idx);
                var bs_o_left_avg = GetAvgTime(blinddata_dict, in blind_idx, in o_left_idx);
                var speed_left = ToSpeed(left_o_left_avg, (left_pos - o_left_pos).Length);
                var speed_right = ToSpeed(right_o_left_avg, (right_pos - o_left_pos).Length);
                var speed = WeightedMean(speed_left, speed_right, (right_pos - blind_pos).Length, (left_pos - blind_pos).Length);
                var time = ToTime(speed, (blind_pos - o_left_pos).Length);
                var dt_left = NegativeToNull(time - bs_o_left_avg);

                // Second side's gap, averaged with the first through the null-tolerant Mean, so
                // one missing side leaves the other as the result.
                dt = Mean(dt_left, dt);
            }

            return dt;
        }
        private static double? CalculateClassicDt_FromNeighbors(OrderedDictionary<SensorIndex, TimeRows.NullableRow[]> regulardata_dict, OrderedDictionary<SensorIndex, TimeRows.NullableRow[]> blinddata_dict, in SensorIndex left_idx, in SensorIndex right_idx)
        {
            // Averages the time in each direction between the two regular neighbours and combines
            // them with the null-tolerant Mean.
            var left_right_avg = GetAvgTime(regulardata_dict, in left_idx, in right_idx);
            var right_left_avg = GetAvgTime(regulardata_dict, in right_idx, in left_idx);
            return Mean(left_right_avg, right_left_avg);
        }
        /// <summary>
        /// Scales the neighbour-to-neighbour time by the blind sensor's distance to its nearer
        /// neighbour, taken as a fraction of the neighbour spacing and doubled.
        /// </summary>
        private static double? CalculateDt_FromClosestNeighbor(OrderedDictionary<SensorIndex, TimeRows.NullableRow[]> regulardata_dict, OrderedDictionary<SensorIndex, TimeRows.NullableRow[]> blinddata_dict, in SensorIndex left_idx, in SensorIndex right_idx, in Zennorio.Model.Math.Vector2D blind_pos, in Zennorio.Model.Math.Vector2D left_pos, in Zennorio.Model.Math.Vector2D right_pos)
        {
            var avg = CalculateClassicDt_FromNeighbors(regulardata_dict, blinddata_dict, in left_idx, in right_idx);
            if (avg == null) return null;
            var sensor_dist = (left_pos - right_pos).Length;
            var blind_dist = (left_pos - blind_pos).Length;
            var o_blind_dist = (right_pos - blind_pos).Length;
            // Neighbours 10 apart with an average of 40: a blind sensor 5 from each gives 5 * 40 /
            // 10 * 2 = 40, and one 2 from the left gives 16.
            return System.Math.Min(blind_dist, o_blind_dist) * avg.Value / sensor_dist * 2;
        }

        private static double? ToSpeed(double? time, double distance)
        {
            if (time == null) return null;
            return distance / time.Value;
        }

        private static double? ToTime(double? speed, double distance)
        {
            if (speed == null) return null;
            return distance / speed.Value;
        }

        /// <summary>
        /// If one value is null the other is returned unchanged, and both null gives null;
        /// otherwise each weight is divided by their sum so they add up to 1.
        /// </summary>
        private static double? WeightedMean(double? num1, double? num2, double weight1, double weight2)
        {
            if (num1 == null) return num2;
            if (num2 == null) return num1;
            var weightSum = weight1 + weight2;
            var norm1 = weight1 / weightSum;
            var norm2 = weight2 / weightSum;
            return num1.Value * norm1 + num2.Value * norm2;
        }

        /// <summary>
        /// Passes null through and turns any negative value into null, so negative offsets are
        /// dropped rather than applied.
        /// </summary>
        private static double? NegativeToNull(double? value)
        {
            if (value == null) return null;
            if (value.Value < 0) return null;
            return value;
        }

        /// <summary>
        /// Returns new rows with dt added to every non-null value and the same BlindHitIndex; null
        /// values stay null, and the input rows are left untouched.
        /// </summary>
        private static TimeRows.NullableRow[] FixupBlindData(TimeRows.NullableRow[] blinddata_table, double dt)
        {
            double? fixup(double? v) => v == null ? null : v + dt;

            var result = new TimeRows.NullableRow[blinddata_table.Length];
            for (int i = 0; i < blinddata_table.Length; i++)
            {
                var origRow = blinddata_table[i];
                // The clone only supplies a new array of the right size; every element is
                // overwritten by the loop that follows.
                var newRow = (double?[])origRow.Data.Clone();
                for (int j = 0; j < origRow.Data.Length; j++)
                    newRow[j] = fixup(origRow.Data[j]);
                result[i] = new TimeRows.NullableRow(newRow, origRow.BlindHitIndex);
            }
            return result;
        }

        /// <summary>
        /// Regular and blind arrays are keyed separately, each blind key gets its offset applied,
        /// and the result holds regular entries first, then corrected blind entries, in that order.
        /// </summary>
        private static OrderedDictionary<SensorIndex, TimeRows.NullableRow[]> ApplyDTCorrectionToBlindRows(
            TimeRows.NullableRow[][] regularTimeRows,
            TimeRows.NullableRow[][] blindTimeRows,
            int regularSensorCount,
            IList<LayoutVector> sensors,
            bool noDtCorrection = false)
        {
            var regulardata_dict = OrderedDictionary.From(regularTimeRows, regularSensorCount);
            var blinddata_dict = OrderedDictionary.From(blindTimeRows, regularSensorCount);

            var fixedBlindDataDict = new OrderedDictionary<SensorIndex, TimeRows.NullableRow[]>();
            // Keys is a snapshot, and only fixedBlindDataDict is written inside the loop; every
            // key from the blind input is processed, whatever its kind.
            foreach (var blind_idx in blinddata_dict.Keys)
            {
                if (!blind_idx.IsValid)
                    continue;
                // The offset is computed even when correction is off and then zeroed, so position
                // lookups still run and can still throw.
                var dt = GetBlindIndexDT(blind_idx, regularSensorCount, regulardata_dict, blinddata_dict, sensors);
                if (noDtCorrection)
                    dt = 0;
                fixedBlindDataDict.Add(blind_idx, FixupBlindData(blinddata_dict[blind_idx], dt));
            }

            // Regular keys are integers and blind keys half-integers, so they differ as long as
            // each input slot is flagged correctly.
            var mergedDict = OrderedDictionary.Merge(regulardata_dict, fixedBlindDataDict);
            return mergedDict;
        }

        public static TimeRows.NullableRow[][] GetCorrectedTimeRows(
            TimeRows.NullableRow[][] regulardata_dict,
            TimeRows.NullableRow[][] blinddata_dict,
            int regularSensorCount,
            IList<LayoutVector> sensors,
            bool noDtCorrection = false)
        {
            // Each input must have exactly regularSensorCount slots; any other length throws
            // before processing starts.
            if (regulardata_dict.Length != regularSensorCount || blinddata_dict.Length != regularSensorCount)
                throw new ArgumentException("Invalid sensor count!");

            var dict = ApplyDTCorrectionToBlindRows(regulardata_dict, blinddata_dict, regularSensorCount, sensors, noDtCorrection);

            // Sorting by SensorIndex interleaves the rows as 0, 0.5, 1, 1.5, and so on; slots that
            // were null or empty are absent, so the result can be shorter than 2 *
            // regularSensorCount.
            var correctedRows = dict
                .OrderBy(pair => pair.Key)
                .Select(pair => pair.Value)
                .ToArray();

            return correctedRows;
        }


        ////////////////////////////////////////////////////
        /// TIME MATRIX
        ////////////////////////////////////////////////////

        #region Time matrix

        /// <summary>
        /// Calculates the mean, ignoring all nulls, and returning null when no non-null values are found.
        /// </summary>
        private static double? Mean(IEnumerable<double?> enumerable)
        {
            // Average on nullable doubles already skips nulls; the explicit empty check returns
            // null where there is nothing to average.
            var nonNull = enumerable.Where(d => d != null);
            if (nonNull.Count() <= 0)
                return null;

            return nonNull.Average();
        }

        /// <summary>
        /// Gets the arithmetic mean of all values on the indicated offsets.
        /// </summary>
        private static (double[] values, double? avg) GetNeighbouringAvg(double?[][] timematrix, int origin_ridx, int origin_cidx, ValueTuple<int, int>[] neighbour_offsets, float timeCorrection)
        {
            // The matrix is square, so its row count also wraps the column offsets.
            var rowLen = timematrix.Length;

            // Offsets are (row, column) pairs wrapped with Mod, so row -1 of row 0 reads the last
            // row.
            var values = neighbour_offsets.Select(o => timematrix[Mod(o.Item1 + origin_ridx, rowLen)][Mod(o.Item2 + origin_cidx, rowLen)]).ToArray();
            // Nulls are removed and then zeros are swapped for timeCorrection: neighbours [null,
            // 0, 30] with timeCorrection 5 become [5, 30], giving an average of 17.5.
            values = values.Where(v => v != null).ToArray();
            // This is to fix the timematrix, replacing values at time 0 with the time correction.
            // It's possible this isn't the 100% right way of doing it. Proceed with caution.
            values = values.Select(v => v != null && v.Value == 0 ? (double?)timeCorrection : v).ToArray();
            if (values.Length == 0)
                return (values.Select(v => v.Value).ToArray(), null);
            else
                return (values.Select(v => v.Value).ToArray(), Mean(values));
        }

        /// <summary>
        /// Returns the 'missing' value (cidx, ridx) of the timematrix, based on the values around it.
        /// This function is not designed to handle sequences of gaps.
        /// </summary>
        private static double? ImputeNeighbouringAvg(double?[][] timematrix, int origin_ridx, int origin_cidx, float timeCorrection)
        {
            // The diagonal is always 0 and existing values are kept. A gap is filled, in order,
            // from both vertical neighbours, from both diagonal neighbours, or from any of its
            // four direct neighbours; if none of these has a value, it throws.
            if (origin_cidx == origin_ridx)
            {
                return 0;
            }

            if (timematrix[origin_ridx][origin_cidx] != null)
            {
                return timematrix[origin_ridx][origin_cidx];
            }

            {
                // This step needs both vertical neighbours non-null; one value alone is not enough
                // here.
                var neighbouringPointsOffsets = new[] { (1, 0), (-1, 0) };
                var (values, avg) = GetNeighbouringAvg(timematrix, origin_ridx, origin_cidx, neighbouringPointsOffsets, timeCorrection);
                if (avg != null && values.Length == neighbouringPointsOffsets.Length)
                    return avg;
            }

            {
                // Odd columns are never filled directly, so their vertical neighbours are null
                // too, and this step usually fills them: cell (3,5) takes the mean of (2,4) and
                // (4,6).
                var neighbouringPointsOffsets = new[] { (-1, -1), (1, 1) };
                var (values, avg) = GetNeighbouringAvg(timematrix, origin_ridx, origin_cidx, neighbouringPointsOffsets, timeCorrection);
                if (avg != null && values.Length == neighbouringPointsOffsets.Length)
                    return avg;
            }

            {
                // The last step accepts whatever subset of the four direct neighbours exists, even
                // a single value.
                var neighbouringPointsOffsets = new[] { (1, 0), (-1, 0), (0, -1), (0, 1) };
                var (_, avg) = GetNeighbouringAvg(timematrix, origin_ridx, origin_cidx, neighbouringPointsOffsets, timeCorrection);
                if (avg != null)
                    return avg;
            }

            throw new Exception("Time matrix value could not be determined!");
        }

        public static double?[][] GetTimeMatrix(
            TimeRows.NullableRow[][] regulardata_dict,
            TimeRows.NullableRow[][] blinddata_dict,
            int regularSensorCount,
            float timeCorrection,
            IList<LayoutVector> sensors)
        {
            // Rows and columns use doubled positions: regular sensor r sits at 2r and blind r +
            // 0.5 at 2r + 1.
            var timematrix = Enumerable.Range(0, (regularSensorCount * 2)).Select(_ => new double?[regularSensorCount * 2]).ToArray();

            var correctedData = ApplyDTCorrectionToBlindRows(regulardata_dict, blinddata_dict, regularSensorCount, sensors);

            // Despite the name, this list holds the regular keys as well as the blind ones, all in
            // SensorIndex order.
            var blindSensorIndices = correctedData.Keys.ToList();
            blindSensorIndices.Sort();
            foreach (var blind_idx in blindSensorIndices)
            {
                for (int ridx = 0; ridx < regularSensorCount; ridx++)
                {
                    var cidx = ridx * 2;
                    // Only even columns, the regular targets, are filled: blind 2.5 writes row 5,
                    // columns 0, 2, 4, and so on; with no non-null times a cell stays null.
                    timematrix[blind_idx.ToDoubleSensorCountInteger()][cidx] = GetAvgTime(correctedData, in blind_idx, SensorIndex.FromRegularSensor(ridx));
                    // The cell whose row is the sensor's own slot is forced to 0, so a regular
                    // sensor's time to itself is zero.
                    if (blind_idx.ToDoubleSensorCountInteger() == cidx)
                        timematrix[blind_idx.ToDoubleSensorCountInteger()][cidx] = 0;
                }
            }

            // Imputed values go to a separate matrix, so every gap is filled only from originally
            // measured cells and never from earlier imputations.
            double?[][] cleanup_matrix = Enumerable.Range(0, (regularSensorCount * 2)).Select(_ => new double?[regularSensorCount * 2]).ToArray();
            foreach (var origin_ridx in Enumerable.Range(0, (regularSensorCount * 2)))
            {
                foreach (var origin_cidx in Enumerable.Range(0, (regularSensorCount * 2)))
                {
                    cleanup_matrix[origin_ridx][origin_cidx] = ImputeNeighbouringAvg(timematrix, origin_ridx, origin_cidx, timeCorrection);
                }
            }

            return cleanup_matrix;
        }
        #endregion

        #region Math, utils
        /// <summary>
        /// Since the % operator returns negative values 
        /// for negative numbers, we're implementing a
        /// proper mathematical modulo.
        /// </summary>
        private static int Mod(int a, int b)
        {
            // Result always lies in [0, b): Mod(-1, 8) is 7, while -1 % 8 is -1; b of zero or less
            // throws.
            if (b <= 0)
                throw new ArgumentOutOfRangeException(nameof(b));

            var ret = a % b;
            if (ret < 0) // In case a is negative, or b is negative, and ret ends up negative
                ret += b;
            return ret;
        }
        #endregion

        #region Python utils
        /// <summary>
        /// Groups only consecutive items with equal keys, so keys [a, a, b, a] give (a, 2 items),
        /// (b, 1 item), (a, 1 item); equal keys that are not adjacent form separate groups.
        /// </summary>
        private static IEnumerable<(TKey, TValue[])> PythonGroupBy<TKey, TValue>(this IList<TValue> list, Func<TValue, TKey> getKey, IEqualityComparer<TKey> keyComparer = null)
        {
            if (list == null)
                throw new ArgumentNullException(nameof(list));

            // As an iterator, the argument checks run only when enumeration starts; an empty list
            // ends before getKey is checked, so a null getKey is not reported then.
            if (list.Count == 0)
                yield break;

            if (getKey == null)
                throw new ArgumentNullException(nameof(getKey));

            if (keyComparer == null)
                keyComparer = EqualityComparer<TKey>.Default;

            TKey group = getKey(list[0]);
            var groupValues = new List<TValue>();
            for (int i = 0; i < list.Count; i++)
            {
                var key = getKey(list[i]);
                // A key change emits the finished group and starts a new one; the final group is
                // emitted after the loop.
                if (!keyComparer.Equals(key, group))
                {
                    yield return (group, groupValues.ToArray());
                    group = key;
                    groupValues.Clear();
                }
                groupValues.Add(list[i]);
            }
            yield return (group, groupValues.ToArray());
        }

        #endregion
    }
}
