/*
 * Holds one record of raw per-sensor times, either as integers or as nullable doubles. Int32 rows
 * are built from an F3DTimeRow through From, can lose trailing -1 entries through TrimEnd and can
 * be searched with FindIndexesOf. Nullable.From turns an Int32 row into a Nullable row, nulling
 * small times in blind rows and keeping a link to the source row. The Equals overloads compare
 * Nullable rows, arrays of rows and jagged arrays of rows by value. Both row kinds check the
 * optional blind hit index against the row length when built.
 */
using Zennorio.SerialPort.BrabeLor;
using JetBrains.Annotations;
using Mechanical.Collections.ReadOnlyList;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Zennorio.Model
{
    /// <summary>
    /// A record of the raw times for each sensor. May have a blind hit.
    /// </summary>
    public static class TimeRow
    {
        /// <summary>
        /// A time row, without nullable types.
        /// </summary>
        public class Int32
        {
            /// <summary>
            /// The array is kept by reference, not copied, so later writes by the caller show
            /// through Data.
            /// </summary>
            public Int32([NotNull] int[] rawTimes, int? blindHitIndex)
            {
                if (rawTimes == null || rawTimes.Length == 0)
                {
                    throw new ArgumentException("Invalid time row!");
                }

                if (blindHitIndex.HasValue)
                {
                    if (blindHitIndex.Value < 0 || blindHitIndex.Value >= rawTimes.Length)
                    {
                        throw new ArgumentOutOfRangeException("blindHitIndex");
                    }
                }

                BlindHitIndex = blindHitIndex;
                Data = rawTimes;
            }

            /// <summary>
            /// Check for blind row hit.
            /// </summary>
            public bool IsBlindRow { [DebuggerStepThrough] get => BlindHitIndex.HasValue; }

            /// <summary>
            /// The first index of the blind sensor hit
            /// </summary>
            public int? BlindHitIndex { get; }

            [NotNull]
            public int[] Data { get; }

            /// <summary>
            /// Truncates the array to some length bigger by 1 than the last non-negative hit. If last hit is even in length, the function will choose a bigger index that is odd in length.
            /// </summary>
            /// <param name="expectedSensorCount">The trailing -1 entries are not trimmed below the index expectedSensorCount - 1.</param>
            public Int32 TrimEnd(int? expectedSensorCount)
            {
                // Adds 1 only to even indices: 2 becomes 3 and 3 stays 3, so the kept length i + 1
                // is even.
                int IncrementIfEven(int i)
                {
                    return i + (i + 1) % 2;
                }

                int list_last_negative_entry;
                int i;


                // Entries below index expectedSensorCount - 1 are never scanned, so they stay even
                // when they are -1. Only entries exactly equal to -1 are cut; any other negative
                // value stops the scan.
                list_last_negative_entry = (expectedSensorCount - 1) ?? 0;

                for (i = Data.Length - 1; i >= list_last_negative_entry && Data[i] == -1; i--) { }

                // Also reached when expectedSensorCount exceeds the length, because the loop then
                // never runs.
                if (i == Data.Length - 1)
                {
                    return this; // no trimming needed
                }

                // Happens only when the limit is 0 and every entry is -1.
                if (i < 0)
                {
                    return null; // can't be trimmed
                }


                // A blind hit beyond the last kept entry extends the cut, so the blind index
                // passed to the new row still lies inside it.
                if (IsBlindRow)
                {
                    if (this.BlindHitIndex.Value > i) // increasingness
                    {
                        i = this.BlindHitIndex.Value;
                    }
                }

                // Example with no count: [5, 7, 9, -1, -1, -1] stops at i = 2, which becomes 3 and
                // gives [5, 7, 9, -1]. With expectedSensorCount 6 the scan stops at i = 4, which
                // becomes 5, so a new row holding all six entries is returned instead of this one.
                i = IncrementIfEven(i); // Last index should be an odd sensor, since we operate in pairs by pairs;
                int[] new_times = new int[i + 1];
                Array.Copy(this.Data, new_times, i + 1);
                return new Int32(new_times, this.BlindHitIndex);
            }

            /// <summary>
            /// Returns the indices of matching entries in ascending order, or an empty list when
            /// none match.
            /// </summary>
            public List<int> FindIndexesOf(Predicate<int> predicate)
            {
                if (predicate == null)
                {
                    throw new ArgumentNullException(nameof(predicate));
                }

                List<int> ret = new List<int>();

                if (Data == null)
                {
                    return ret;
                }

                for (int i = 0; i < Data.Length; i++)
                {
                    if (predicate(Data[i]))
                    {
                        ret.Add(i);
                    }
                }

                return ret;
            }

            /// <summary>
            /// Copies Count entries through the row's indexer and uses LudwigHitIndex as the blind
            /// hit index; a row with Count 0 makes the constructor throw ArgumentException.
            /// </summary>
            [ContractAnnotation("row : null => null")]
            public static Int32 From(F3DTimeRow row)
            {
                if (row == null)
                {
                    return null;
                }
                return new Int32(
                    Enumerable.Range(0, row.Count).Select(i => row[i]).ToArray(),
                    row.LudwigHitIndex
                );
            }
        }

        /// <summary>
        /// A list of raw times for each sensor. May have a blind hit.
        /// </summary>
        public class Nullable
        {
            /// <summary>
            /// Same checks as Int32; sourceRow is not checked and may be null.
            /// </summary>
            public Nullable(double?[] rawTimes, int? blindHitIndex, Int32 sourceRow)
            {
                if (rawTimes == null || rawTimes.Length == 0)
                {
                    throw new ArgumentException("Invalid time row!");
                }

                if (blindHitIndex.HasValue)
                {
                    if (blindHitIndex.Value < 0 || blindHitIndex.Value >= rawTimes.Length)
                    {
                        throw new ArgumentOutOfRangeException("blindHitIndex");
                    }
                }

                BlindHitIndex = blindHitIndex;
                Data = rawTimes;
                SourceTimeRow = sourceRow;
            }

            public bool IsBlindRow
            {
                [DebuggerStepThrough]
                get => BlindHitIndex.HasValue;
            }
            /// <summary>
            /// The first index of the blind sensor hit
            /// </summary>
            public int? BlindHitIndex { get; }

            public double?[] Data { get; }
            public Int32 SourceTimeRow { get; }


            /// <summary>
            /// row must not be null. Example with blindNullLimit 50: a blind row [120, 30, 50]
            /// becomes [120, null, null], while a non-blind row with the same data stays [120, 30,
            /// 50].
            /// </summary>
            public static Nullable From(Int32 row, int blindNullLimit)
            {
                // in a blind row, set all times not larger than blindNullLimit to null; other rows are copied as they are
                double?[] ret = new double?[row.Data.Length];
                for (int i = 0; i < ret.Length; i++)
                {

                    if (row.IsBlindRow)
                    {
                        ret[i] = row.Data[i] > blindNullLimit ? (double?)row.Data[i] : null;
                    }
                    else
                    {
                        ret[i] = (double)row.Data[i];
                    }
                }

                return new Nullable(ret, row.BlindHitIndex, row);
            }

      

            #region Equals

            /// <summary>
            /// True if values are equivalent, false otherwise. Never throws.
            /// </summary>
            [ContractAnnotation("x : null, y : null => true; x : notnull, y : null => false; x : null, y : notnull => false;")]
            public static bool Equals(Nullable x, Nullable y)
            {
                // Compares the blind index and times only; SourceTimeRow is ignored. Lifted == on
                // int? counts two missing blind indices as equal.
                if (ReferenceEquals(x, y))
                {
                    return true;
                }

                if (x == null || y == null)
                {
                    return false;
                }

                if (!(x.BlindHitIndex == y.BlindHitIndex &&
                    Equals(x.Data, y.Data)))
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Lifted == per element: two nulls at one position match, a null and a value do not,
            /// and NaN never matches itself.
            /// </summary>
            static bool Equals(double?[] x, double?[] y)
            {
                if (ReferenceEquals(x, y))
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

                if (x.Length > 0)
                {
                    for (int i = 0; i < x.Length; i++)
                    {
                        if (!(x[i] == y[i]))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }

            /// <summary>
            /// Each pair goes through the Nullable overload, so null entries at the same position
            /// match and order matters.
            /// </summary>
            public static bool Equals(Nullable[] x, Nullable[] y)
            {
                if (ReferenceEquals(x, y))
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

                if (x.Length > 0)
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
            /// Compares row arrays pairwise through the Nullable[] overload; two empty outer arrays
            /// are equal.
            /// </summary>
            public static bool Equals(Nullable[][] x, Nullable[][] y)
            {
                if (ReferenceEquals(x, y))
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

                if (x.Length > 0)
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

            #endregion
        }
    }
}
