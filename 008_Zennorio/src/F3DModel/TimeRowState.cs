/*
 * Checks one row of sensor time values and records each problem found as an Error that names the
 * affected row indexes. From is the entry point. It scans the row for marker values, length
 * mismatches and hit cells, takes one of two paths depending on whether a ludwig hit index is
 * given, and returns the hit index through an out parameter. The TimeRowState constructor merges
 * errors that share a DebugName, so several checks can report the same kind of problem. Error
 * renders either its debug name or a translated message, prefixed by its indexes compressed into
 * ranges.
 */
using Zennorio.Model;
using Zennorio.SerialPort.BrabeLor;
using Zennorio.Translation3;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Zennorio.F3DModel
{
    public class TimeRowState
    {
        private const int WarnOnWrongBlindIntervalDeg = 30;
        /// <summary>
        /// These empty collections are shared by every state without errors and every error without
        /// indexes.
        /// </summary>
        private static readonly ReadOnlyCollection<int> EmptyIndexes = new ReadOnlyCollection<int>(new int[0]);
        private static readonly ReadOnlyCollection<Error> EmptyErrors = new ReadOnlyCollection<Error>(new Error[0]);
        /// <summary>
        /// A state with no errors, for which IsOK is true.
        /// </summary>
        public static readonly TimeRowState OK = new TimeRowState(null);

        /// <summary>
        /// Groups errors by DebugName with ordinal comparison, keeping the order in which each name
        /// first appears, and folds each group with Error.Merge. For example, MissingBlackBox([2])
        /// and MissingBlackBox(expected 5, actual 3) become one MissingBlackBox with indexes 2, 3,
        /// 4.
        /// </summary>
        public TimeRowState(IList<Error> errors)
        {
            if (errors == null || errors.Count == 0)
            {
                Errors = EmptyErrors;
            }
            else
            {
                Errors = new ReadOnlyCollection<Error>(
                    list: errors.GroupBy(e => e.DebugName, StringComparer.Ordinal).Select(group => group.Aggregate(Error.Merge)).ToArray()
                    );
            }
        }

        public bool IsOK => Errors.Count == 0;
        public ReadOnlyCollection<Error> Errors { get; }

        /// <summary>
        /// True when any error lists the given row index.
        /// </summary>
        public bool HasErrorIndex(int timeRowIndex)
        {
            for (int i = 0; i < Errors.Count; i++)
            {
                if (Errors[i].HasErrorIndex(timeRowIndex))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// With translations null, each error shows its DebugName; the errors are joined with "; ".
        /// </summary>
        public string ToString(TranslationDictionary translations, bool printArrayIndex)
        {
            if (IsOK)
            {
                return "OK";
            }
            else
            {
                return string.Join("; ", Errors.Select(e => e.ToString(translations, printArrayIndex)));
            }
        }

        public override string ToString()
        {
            return ToString(null, true);
        }

        /// <summary>
        /// Lists only the kinds of error, for example "MissingBlackBox, NoSensorHit", without any
        /// indexes.
        /// </summary>
        public string ToDebugStringWithoutPositionInfo()
        {
            return string.Join(", ", Errors.Select(e => e.DebugName));
        }

        /// <summary>
        /// One kind of problem plus the row indexes it affects. The constructor is private, so
        /// instances come only from the static members and Merge.
        /// </summary>
        public class Error : IEquatable<Error>
        {
            private const string Catalog = "Listening";
            /// <summary>
            /// These errors carry no indexes and are shared as single instances.
            /// </summary>
            public static readonly Error NoSensorHit = new Error(null, "NoSensorHit", Catalog, "TimeRowError_NoSensorHit", addBlind: false);
            public static readonly Error NotEnoughBlindData = new Error(null, "NotEnoughBlindData", Catalog, "TimeRowError_NotEnoughBlindData", addBlind: false);

            /// <summary>
            /// Flags every index past the expected length: expected 8 and actual 10 gives indexes 8
            /// and 9.
            /// </summary>
            public static Error TooLong(int expectedLength, int actualLength)
            {
                return new Error(
                    indexes: Enumerable.Range(expectedLength, actualLength - expectedLength).ToArray(),
                    debugName: nameof(TooLong), catalog: Catalog, key: "TimeRowError_TooLong", addBlind: false);
            }

            /// <summary>
            /// Flags the indexes the row lacks: expected 8 and actual 6 gives 6 and 7, and with
            /// actual 0 every expected index is listed.
            /// </summary>
            public static Error MissingBlackBox(int expectedLength, int actualLength)
            {
                return new Error(
                    indexes: Enumerable.Range(actualLength, expectedLength - actualLength).ToArray(),
                    debugName: nameof(MissingBlackBox), catalog: Catalog, key: "TimeRowError_MissingBlackBox", addBlind: false);
            }

            public static Error MissingBlackBox(IList<int> indexes)
            {
                return new Error(
                    indexes: indexes,
                    debugName: nameof(MissingBlackBox), catalog: Catalog, key: "TimeRowError_MissingBlackBox", addBlind: false);
            }

            public static Error MissingSensor(IList<int> indexes)
            {
                return new Error(indexes, debugName: nameof(MissingSensor), catalog: Catalog, key: "TimeRowError_MissingSensor", addBlind: false);
            }

            public static Error TooManySensorHits(IList<int> indexes)
            {
                return new Error(indexes, debugName: nameof(TooManySensorHits), catalog: Catalog, key: "TimeRowError_TooManySensorHits", addBlind: false);
            }

            public static Error MeasurementTooLow(IList<int> indexes)
            {
                return new Error(indexes, debugName: nameof(MeasurementTooLow), catalog: Catalog, key: "TimeRowError_MeasurementTooLow", addBlind: false);
            }

            /// <summary>
            /// The only error built with the blind flag, so its index prints with an L prefix in
            /// one-based output.
            /// </summary>
            public static Error WrongBlindSensorHit(int userBlindHitIndex)
            {
                return new Error(new[] { userBlindHitIndex }, debugName: nameof(WrongBlindSensorHit), catalog: Catalog, key: "TimeRowError_WrongBlindSensorHit", addBlind: true);
            }

            /// <summary>
            /// Keeps only the sides that have a value. If both are null, the error carries no
            /// indexes and prints only its message.
            /// </summary>
            public static Error MissingOppositeBlindData(int? missingLeftOppositeIndex, int? missingRightOppositeIndex)
            {
                return new Error(indexes: new int?[] { missingLeftOppositeIndex, missingRightOppositeIndex }.Where(i => i.HasValue).Select(i => i.Value).ToArray(), debugName: nameof(MissingOppositeBlindData), catalog: Catalog, key: "TimeRowError_MissingOppositeBlindData", addBlind: false);
            }

            /// <summary>
            /// Rejects a null or empty debug name, catalog or key; a null or empty index list
            /// becomes the shared empty collection.
            /// </summary>
            private Error(IList<int> indexes, string debugName, string catalog, string key, bool addBlind)
            {

                if (string.IsNullOrEmpty(debugName))
                {
                    throw new ArgumentException("Invalid parameter: debugName!");
                }

                if (string.IsNullOrEmpty(catalog))
                {
                    throw new ArgumentException("Invalid parameter: catalog!");
                }

                if (string.IsNullOrEmpty(key))
                {
                    throw new ArgumentException("Invalid parameter: key!");
                }

                Indexes = indexes == null || indexes.Count == 0 ? EmptyIndexes : new ReadOnlyCollection<int>(indexes);

                AddBlindIndicator = addBlind;
                DebugName = debugName;
                TranslationCatalog = catalog;
                TranslationKey = key;
            }

            /// <summary>
            /// Concatenates the indexes in argument order and keeps the first error's name,
            /// translation data and blind flag. The constructor's grouping passes it only errors
            /// with the same DebugName.
            /// </summary>
            internal static Error Merge(Error e1, Error e2)
            {
                return new Error(e1.Indexes.Concat(e2.Indexes).ToArray(), debugName: e1.DebugName, catalog: e1.TranslationCatalog, key: e1.TranslationKey, addBlind: e1.AddBlindIndicator);
            }

            public ReadOnlyCollection<int> Indexes { get; }
            private bool AddBlindIndicator { get; }
            public string DebugName { get; }
            public string TranslationCatalog { get; }
            public string TranslationKey { get; }

            public bool HasErrorIndex(int timeRowIndex)
            {
                for (int i = 0; i < Indexes.Count; i++)
                {
                    if (Indexes[i] == timeRowIndex)
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Any indexes come before the message, for example "1..4, 8: message".
            /// </summary>
            public string ToString(TranslationDictionary translations, bool printArrayIndex)
            {
                string message;
                if (translations == null)
                {
                    message = DebugName;
                }
                else
                {
                    message = translations[TranslationCatalog, TranslationKey, true];
                }

                if (Indexes.Count == 0)
                {
                    return message;
                }

                return PrintIndexes(printArrayIndex) + ": " + message;
            }

            public override string ToString()
            {
                return ToString(null, true);
            }

            /// <summary>
            /// Uses one-based numbering, with the L prefix for blind errors.
            /// </summary>
            public string GetSensorNamesString()
            {
                return PrintIndexes(false);
            }

            private string PrintIndexes(bool printArrayIndex)
            {
                if (Indexes.Count == 0)
                {
                    return string.Empty;
                }
                return string.Join(", ", GetConsecutiveIndexRanges().Select(range => PrintRange(range)));

                // With printArrayIndex true, the raw zero-based index is printed. Otherwise it
                // prints index + 1, so index 0 shows as 1, or as L1 for a blind error.
                string PrintArrayIndex(int arrayIndex)
                {
                    if (printArrayIndex)
                    {
                        return arrayIndex.ToString(CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        string index = (arrayIndex + 1).ToString(CultureInfo.InvariantCulture);
                        if (AddBlindIndicator)
                        {
                            return "L" + index;
                        }
                        else
                        {
                            return index;
                        }
                    }
                }

                // Runs of one or two values print each index; longer runs collapse to first..last.
                string PrintRange(int[] range)
                {
                    if (range.Length <= 2)
                    {
                        return string.Join(", ", range.Select(v => PrintArrayIndex(v)));
                    }
                    else
                    {
                        return PrintArrayIndex(range.First()) + ".." + PrintArrayIndex(range.Last());
                    }
                }
            }

            /// <summary>
            /// From the current position, takes the longest run in which each value is the previous
            /// one plus one. Indexes 0, 1, 2, 3, 7, 9, 10 give the runs [0..3], [7] and [9, 10],
            /// printed one-based as "1..4, 8, 10, 11". Indexes are not sorted first, so 3, 2 gives
            /// two runs.
            /// </summary>
            private IEnumerable<int[]> GetConsecutiveIndexRanges()
            {
                int numPrinted = 0;
                while (numPrinted < Indexes.Count)
                {
                    int remainingElements = Indexes.Count - numPrinted;
                    int startIndex = numPrinted;
                    // Tries counts from the longest remaining down to 1; a count of 1 is always
                    // consecutive, so First always finds a match.
                    int count = Enumerable.Range(1, remainingElements).Reverse()
                        .First(c => IsConsecutive(Indexes, startIndex: startIndex, c));

                    yield return Indexes.Skip(startIndex).Take(count).ToArray();

                    numPrinted += count;
                }
            }

            /// <summary>
            /// Compares the slice with the ascending sequence that starts at the slice's first
            /// value.
            /// </summary>
            private static bool IsConsecutive(IReadOnlyList<int> list, int startIndex, int count)
            {
                if (count == 0)
                {
                    return false;
                }
                return list.Skip(startIndex).Take(count).SequenceEqual(Enumerable.Range(list[startIndex], count));
            }

            /// <summary>
            /// Compares only DebugName and the Indexes in order; translation data and the blind
            /// flag are ignored. Error has no == overload, so the first two checks compare
            /// references.
            /// </summary>
            public bool Equals(Error other)
            {
                if (this == other)
                {
                    return true;
                }
                if (other == null)
                {
                    return false;
                }
                if (!string.Equals(DebugName, other.DebugName, StringComparison.Ordinal))
                {
                    return false;
                }
                if (Indexes.Count != other.Indexes.Count)
                {
                    return false;
                }
                for (int i = 0; i < Indexes.Count; i++)
                {
                    if (Indexes[i] != other.Indexes[i])
                    {
                        return false;
                    }
                }
                return true;
            }

            public override bool Equals(object obj)
            {
                return obj is Error e && Equals(e);
            }

            public override int GetHashCode()
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Two states are equal when they hold equal errors in the same order.
        /// </summary>
        public bool Equals(TimeRowState other)
        {
            if ((object)this == (object)other)
            {
                return true;
            }
            if (other is null)
            {
                return false;
            }
            if (Errors.Count != other.Errors.Count)
            {
                return false;
            }
            for (int i = 0; i < Errors.Count; i++)
            {
                if (!Errors[i].Equals(other.Errors[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override bool Equals(object obj)
        {
            return obj is TimeRowState s && Equals(s);
        }

        public override int GetHashCode()
        {
            throw new NotSupportedException();
        }

        public static bool operator ==(TimeRowState s1, TimeRowState s2)
        {
            if (s1 is null)
            {
                return s2 is null;
            }
            else
            {
                return s1.Equals(s2);
            }
        }

        public static bool operator !=(TimeRowState s1, TimeRowState s2)
        {
            return !(s1 == s2);
        }

        /// <summary>
        /// Converts the row to an array and passes its LudwigHitIndex along.
        /// </summary>
        public static TimeRowState From(F3DTimeRow row, int regularSensorCount, ProjectOptions projectOptions, out int indexOfHit)
        {
            return From(row.ToArray(), regularSensorCount, row.LudwigHitIndex, projectOptions, out indexOfHit);
        }

        /// <summary>
        /// indexOfHit stays -1 unless a usable hit is found. Without ludwigHitIndex, cell values
        /// act as markers: -1 is MissingBlackBox, -2 is MissingSensor, 0 is the hit, and any value
        /// above 0 up to InvalidMeasurementLimit is MeasurementTooLow.
        /// </summary>
        public static TimeRowState From(int[] timeRow, int regularSensorCount, int? ludwigHitIndex, ProjectOptions projectOptions, out int indexOfHit)
        {
            var errors = new List<Error>();
            indexOfHit = -1;

            // A null or empty row reports every expected index as missing and skips all the other
            // checks.
            if (timeRow == null || timeRow.Length == 0)
            {
                errors.Add(Error.MissingBlackBox(regularSensorCount, 0));
                return new TimeRowState(errors);
            }

            // The marker and length checks run on both paths. MissingBlackBox can be added twice
            // here, and the constructor merges the two.
            var missingBlackBoxIndexes = FindIndexesOf(timeRow, t => t == -1);
            if (missingBlackBoxIndexes.Count > 0)
            {
                errors.Add(Error.MissingBlackBox(missingBlackBoxIndexes));
            }

            var missingSensorIndexes = FindIndexesOf(timeRow, t => t == -2);
            if (missingSensorIndexes.Count > 0)
            {
                errors.Add(Error.MissingSensor(missingSensorIndexes));
            }

            if (timeRow.Length < regularSensorCount)
            {
                errors.Add(Error.MissingBlackBox(expectedLength: regularSensorCount, actualLength: timeRow.Length));
            }

            if (timeRow.Length > regularSensorCount)
            {
                errors.Add(Error.TooLong(regularSensorCount, timeRow.Length));
            }

            // Without ludwigHitIndex, exactly one zero cell counts as the hit; no zero cell or
            // several zero cells is an error.
            if (ludwigHitIndex == null)
            {
                var hitIndexes = FindIndexesOf(timeRow, t => t == 0);
                if (hitIndexes.Count == 0)
                {
                    errors.Add(Error.NoSensorHit);
                }
                if (hitIndexes.Count == 1)
                {
                    // This is set even when other errors exist; only a too-low measurement clears
                    // it again.
                    indexOfHit = hitIndexes[0];
                }
                if (hitIndexes.Count >= 2)
                {
                    errors.Add(Error.TooManySensorHits(hitIndexes));
                }

                var limit = projectOptions.InvalidMeasurementLimit;
                // With a limit of 5, values 1 to 5 are too low and 6 passes; the zero hit cell and
                // negative markers are never counted here.
                var invalidMeasurementIndexes = FindIndexesOf(timeRow, t => t > 0 && t <= limit);
                if (invalidMeasurementIndexes.Count > 0)
                {
                    errors.Add(Error.MeasurementTooLow(invalidMeasurementIndexes));
                    // Don't use such a row
                    indexOfHit = -1;
                }
            }
            else
            {
                // With ludwigHitIndex, BlindSensors checks the hit and its plausibility on a
                // TimeRow.Int32 built from the same values.
                var displayableTimeRow = new Zennorio.Model.TimeRow.Int32(timeRow, ludwigHitIndex);
                var hasHit = BlindSensors.HasSensorHit(displayableTimeRow);
                if (!hasHit)
                {
                    errors.Add(Error.NoSensorHit);
                }

                bool wrongUserBlindHit = false;
                if (hasHit)
                {
                    var userBlindHitIndex = displayableTimeRow.BlindHitIndex.Value;

                    var predictedHitIndex = BlindSensors.GetExpectedBlindHitIndex(displayableTimeRow, regularSensorCount, WarnOnWrongBlindIntervalDeg);

                    // The user's hit is accepted when it equals the predicted index or is next to
                    // it, wrapping around the sensor count. With 8 sensors and a prediction of 7,
                    // user 0 or 6 passes, while 5 is flagged.
                    wrongUserBlindHit = userBlindHitIndex != predictedHitIndex
                        && userBlindHitIndex != (predictedHitIndex + 1) % regularSensorCount
                        && predictedHitIndex != (userBlindHitIndex + 1) % regularSensorCount;

                    if (wrongUserBlindHit)
                    {
                        errors.Add(Error.WrongBlindSensorHit(userBlindHitIndex));
                    }
                }

                // Opposite data is checked only around a hit that was accepted.
                if (hasHit && !wrongUserBlindHit)
                {
                    if (!BlindSensors.HasOppositeTimeData(displayableTimeRow, regularSensorCount, out int? missingLeftOppositeIndex, out int? missingRightOppositeIndex))
                    {
                        errors.Add(Error.MissingOppositeBlindData(missingLeftOppositeIndex, missingRightOppositeIndex));
                    }
                }

                // This check runs even when no hit was found.
                if (!BlindSensors.HasEnoughUsableMeasurements(displayableTimeRow, regularSensorCount))
                {
                    errors.Add(Error.NotEnoughBlindData);
                }

                // An empty list means NoSensorHit was not added, so a hit exists and BlindHitIndex
                // becomes the result.
                if (errors.Count == 0)
                {
                    var blindHitIndex = displayableTimeRow.BlindHitIndex.Value;
                    indexOfHit = blindHitIndex;
                }
            }

            return new TimeRowState(errors);
        }

        /// <summary>
        /// Returns matching positions in ascending order. A null row gives an empty list, and a
        /// null predicate throws.
        /// </summary>
        private static List<int> FindIndexesOf(int[] timeRow, Predicate<int> predicate)
        {
            if (predicate == null)
            {
                throw new ArgumentNullException(nameof(predicate));
            }

            List<int> indexes = new List<int>();

            if (timeRow == null)
            {
                return indexes;
            }

            for (int i = 0; i < timeRow.Length; i++)
            {
                if (predicate(timeRow[i]))
                {
                    indexes.Add(i);
                }
            }

            return indexes;
        }
    }
}
