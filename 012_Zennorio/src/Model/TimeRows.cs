/*
 * Holds an ordered list of raw integer time rows and reports every change through RowsChanged,
 * which TimeRowInfos uses to keep its per-row data in step. Per-position long-sensor flags change
 * what the indexer returns: it hands out corrected copies, while the enumerator, GetRawRows and
 * ToNullableRows work on the stored rows. Add trims trailing -1 values from a row. NullableRow
 * converts a row into nullable doubles and blanks low values in blind rows.
 */
using Zennorio.ArborSonic3D.Utils.Notification;
using Zennorio.ArborSonic3D.Utils.Validation;
using System;
using System.Collections.Generic;

namespace Zennorio.Model
{
    public class TimeRows : IEnumerable<TimeRows.Row>
    {
        /// <summary>
        /// The indexer adds this to a long sensor's positive times, and to every positive time in a
        /// row where a long sensor holds the hit.
        /// </summary>
        public const int LongSensorLengthCorrection = -12;

        /// <summary>
        /// Null means no flags are set; otherwise there is one flag per sensor position, 32 in all.
        /// </summary>
        private bool[] isLongSensor;
        private readonly List<Row> rows;

        public TimeRows()
        {
            rows = new List<Row>();
        }

        public bool HasSensorLengthIndicators => isLongSensor != null;

        /// <summary>
        /// Raises Reset only when flags existed, since Reset makes listeners rebuild everything.
        /// </summary>
        public void ClearLongSensorIndicators()
        {
            if (isLongSensor != null)
            {
                isLongSensor = null;
                OnRowsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// With no flag array, every index reads as false.
        /// </summary>
        public bool GetIsLongSensor(int index)
        {
            return isLongSensor != null && isLongSensor[index];
        }

        public void SetIsLongSensor(int index, bool isLongSensor)
        {
            // Clearing a flag that is already clear, or clearing when no flags exist, does nothing
            // and raises no event.
            if (!isLongSensor)
            {
                if (this.isLongSensor != null && this.isLongSensor[index])
                {
                    this.isLongSensor[index] = false;

                    // If no bits are true, then just get rid of them.
                    int longSensorCount = 0;
                    for (int i = 0; i < this.isLongSensor.Length; i++)
                    {
                        if (this.isLongSensor[i]) longSensorCount++;
                    }
                    // Dropping the array once every flag is clear makes HasSensorLengthIndicators
                    // false again.
                    if (longSensorCount == 0)
                    {
                        this.isLongSensor = null;
                    }
                    OnRowsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }
            else
            {
                if (this.isLongSensor == null)
                {
                    // Allocated on first use; an index of 32 or more falls outside it.
                    this.isLongSensor = new bool[32];
                }

                if (this.isLongSensor[index] != isLongSensor)
                {
                    this.isLongSensor[index] = isLongSensor;
                    OnRowsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }
        }

        public int Count => rows.Count;
        public event NotifyCollectionChangedEventHandler RowsChanged;

        private void OnRowsChanged(NotifyCollectionChangedEventArgs e)
        {
            if (RowsChanged != null)
            {
                RowsChanged(this, e);
            }
        }

        public void Clear()
        {
            rows.Clear();
            OnRowsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// The row is trimmed first, with expectedSensorCount limiting how far the trim may reach;
        /// a row that trims to nothing is dropped without an event.
        /// </summary>
        public void Add(Row row, bool addToFront, int? expectedSensorCount)
        {
            if (row == null)
            {
                throw new ArgumentNullException(nameof(row));
            }
            Row row_to_add = row.TrimEnd(expectedSensorCount);
            if (row_to_add != null)
            {
                if (addToFront)
                {
                    rows.Insert(0, row_to_add);
                }
                else
                {
                    rows.Add(row_to_add);
                }
                OnRowsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, row_to_add, 0));
            }
        }

        public void RemoveAt(int index)
        {
            Ensure.IsNonNegative(index, nameof(index));
            Ensure.IsLessThan(index, nameof(index), rows.Count, nameof(rows.Count));

            // The event carries the removed row and its index and is raised after the list has
            // changed.
            Row t = rows[index];
            rows.RemoveAt(index);
            OnRowsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, t, index));
        }

        public void ReplaceAt(int index, Row newRow)
        {
            Ensure.IsNonNegative(index, nameof(index));
            Ensure.IsLessThan(index, nameof(index), rows.Count, nameof(rows.Count));
            if (newRow == null)
            {
                throw new ArgumentNullException(nameof(newRow));
            }

            Row t = rows[index];
            rows[index] = newRow;
            // On Replace, TimeRowInfos rebuilds all its row data.
            OnRowsChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, newRow, t, index));
        }

        /// <summary>
        /// Without flags the stored row itself is returned. With flags, every read builds a new
        /// corrected row, so edits to its Data are not stored.
        /// </summary>
        public Row this[int index]
        {
            get
            {
                if (isLongSensor == null)
                {
                    return rows[index];
                }
                else
                {
                    int[] raw = rows[index].Data;
                    int[] adjusted = new int[raw.Length];

                    bool containsZero = false;

                    for (int i = 0; i < raw.Length; i++)
                    {
                        if (isLongSensor[i])
                        {
                            // A zero on a long sensor stays zero and marks the row for the second
                            // pass; negative codes such as -1 are kept as they are.
                            if (raw[i] == 0)
                            {
                                containsZero = true;
                            }
                            else
                            {
                                adjusted[i] = raw[i] > 0 ? raw[i] + LongSensorLengthCorrection : raw[i];
                            }
                        }
                        else
                        {
                            adjusted[i] = raw[i];
                        }
                    }

                    // Example: with a flag at position 1, raw 100, 0, 200 gives 88, 0, 188; with
                    // no zero on the long sensor, raw 0, 150, 200 gives 0, 138, 200.
                    if (containsZero)
                    {
                        for (int i = 0; i < raw.Length; i++)
                        {
                            if (raw[i] > 0)
                            {
                                adjusted[i] += LongSensorLengthCorrection;
                            }
                        }
                    }

                    return new Row(adjusted, rows[index].BlindHitIndex);
                }
            }
        }

        /// <summary>
        /// Returns the internal list itself without corrections; changes made through it raise no
        /// RowsChanged.
        /// </summary>
        public IList<Row> GetRawRows()
        {
            return rows;
        }

        /// <summary>
        /// Converts the stored rows, so no long-sensor correction is applied.
        /// </summary>
        public NullableRow[] ToNullableRows(int blindNullLimit)
        {
            NullableRow[] result = new NullableRow[rows.Count];
            for (int i = 0; i < rows.Count; i++)
            {
                result[i] = NullableRow.From(rows[i], blindNullLimit);
            }
            return result;
        }

        public IEnumerator<Row> GetEnumerator()
        {
            foreach (Row r in rows)
            {
                yield return r;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public class Row
        {
            /// <summary>
            /// Rejects null or empty times and any blind hit index outside the array.
            /// </summary>
            public Row(int[] rawTimes, int? blindHitIndex)
            {
                if (rawTimes == null || rawTimes.Length == 0)
                {
                    throw new ArgumentException("Invalid time row!");
                }
                if (blindHitIndex.HasValue)
                {
                    if (blindHitIndex.Value < 0 || blindHitIndex.Value >= rawTimes.Length)
                    {
                        throw new ArgumentOutOfRangeException(nameof(blindHitIndex));
                    }
                }
                this.BlindHitIndex = blindHitIndex;
                this.Data = rawTimes;
            }

            public bool IsBlindRow => BlindHitIndex != null;
            public int? BlindHitIndex { get; }
            public int[] Data { get; }

            /// <summary>
            /// Drops trailing -1 values but never goes below expectedSensorCount, which counts as 0
            /// when null, and always keeps the blind hit position. Returns the same instance when
            /// nothing was trimmed, null when the scan ran past index 0, and otherwise a copy whose
            /// length is rounded up to even. Example: 5, 0, 7, -1, -1, -1 with no count stops at
            /// index 2, rounds to 3 and returns 5, 0, 7, -1.
            /// </summary>
            internal Row TrimEnd(int? expectedSensorCount)
            {
                int firstTrailingNegativeIndex = expectedSensorCount.GetValueOrDefault();
                int i;
                for (i = Data.Length - 1; i >= firstTrailingNegativeIndex && Data[i] == -1; i--) ;

                if (i == Data.Length - 1)
                {
                    return this;
                }

                if (i < 0)
                {
                    return null;
                }

                if (IsBlindRow && BlindHitIndex.Value > i)
                {
                    i = BlindHitIndex.Value;
                }
                i = IncrementIfEven(i);

                int[] raw = new int[i + 1];
                Array.Copy(Data, raw, i + 1);
                return new Row(raw, BlindHitIndex);
            }

            /// <summary>
            /// Rounds an index up to odd so that the length i + 1 is even: 2 becomes 3, and 3 stays
            /// 3.
            /// </summary>
            private int IncrementIfEven(int i)
            {
                return i + ((i + 1) % 2);
            }

            /// <summary>
            /// Returns matching indices in ascending order; throws on a null predicate.
            /// </summary>
            internal List<int> FindIndexesOf(Predicate<int> predicate)
            {
                if (predicate == null)
                {
                    throw new ArgumentNullException(nameof(predicate));
                }
                List<int> results = new List<int>();
                if (Data != null)
                {
                    for (int i = 0; i < Data.Length; i++)
                    {
                        if (predicate(Data[i]))
                        {
                            results.Add(i);
                        }
                    }
                }
                return results;
            }
        }

        public class NullableRow
        {
            public NullableRow(double?[] rawTimes, int? blindHitIndex)
            {
                if (rawTimes == null || rawTimes.Length == 0)
                {
                    throw new ArgumentException("Invalid time row!");
                }
                if (blindHitIndex.HasValue)
                {
                    if (blindHitIndex.Value < 0 || blindHitIndex.Value >= rawTimes.Length)
                    {
                        throw new ArgumentOutOfRangeException(nameof(blindHitIndex));
                    }
                }
                this.BlindHitIndex = blindHitIndex;
                this.Data = rawTimes;
            }

            /// <summary>
            /// Blind rows turn every value at or below blindNullLimit into null, which with a
            /// non-negative limit also covers 0, -1 and -2; regular rows are copied unchanged.
            /// Example: a limit of 30 turns 25, 31, -1 into null, 31, null.
            /// </summary>
            public static NullableRow From(Row row, int blindNullLimit)
            {
                double?[] rawTimes = new double?[row.Data.Length];
                for (int i = 0; i < rawTimes.Length; i++)
                {
                    if (row.IsBlindRow)
                    {
                        rawTimes[i] = row.Data[i] > blindNullLimit ? row.Data[i] : (double?)null;
                    }
                    else
                    {
                        rawTimes[i] = row.Data[i];
                    }
                }
                return new NullableRow(rawTimes, row.BlindHitIndex);
            }

            public bool IsBlindRow => BlindHitIndex != null;
            public int? BlindHitIndex { get; }
            public double?[] Data { get; }

            /// <summary>
            /// Checks reference equality first, then compares the blind hit index and the data
            /// element by element.
            /// </summary>
            public static bool Equals(NullableRow x, NullableRow y)
            {
                if (x == y)
                {
                    return true;
                }
                if (x == null || y == null)
                {
                    return false;
                }
                if (x.BlindHitIndex == y.BlindHitIndex && Equals(x.Data, y.Data))
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Uses lifted comparison on each element: null equals null, but NaN never equals NaN,
            /// so two distinct arrays holding NaN at the same position compare unequal.
            /// </summary>
            private static bool Equals(double?[] x, double?[] y)
            {
                if (x == y)
                {
                    return true;
                }
                if (x == null || y == null)
                {
                    return false;
                }
                if (x.Length != y.Length)
                {
                    return false;
                }
                if (x.Length != 0)
                {
                    for (int i = 0; i < x.Length; i++)
                    {
                        if (x[i] != y[i])
                        {
                            return false;
                        }
                    }
                }
                return true;
            }

            public static bool Equals(NullableRow[] x, NullableRow[] y)
            {
                if (x == y)
                {
                    return true;
                }
                if (x == null || y == null)
                {
                    return false;
                }
                if (x.Length != y.Length)
                {
                    return false;
                }
                if (x.Length != 0)
                {
                    for (int i = 0; i < x.Length; i++)
                    {
                        if (!Equals(x[i], y[i]))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }

            /// <summary>
            /// Compares jagged arrays set by set through the overloads above.
            /// </summary>
            public static bool Equals(NullableRow[][] x, NullableRow[][] y)
            {
                if (x == y)
                {
                    return true;
                }
                if (x == null || y == null)
                {
                    return false;
                }
                if (x.Length != y.Length)
                {
                    return false;
                }
                if (x.Length != 0)
                {
                    for (int i = 0; i < x.Length; i++)
                    {
                        if (!Equals(x[i], y[i]))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }

    }
}
