/*
 * Describes the validation outcome of a row as a read-only list of errors, where an empty list
 * means the row is valid. Errors are created through the static members of the nested Error type.
 * Each error carries a debug name, a translation catalog and key, and the row indexes it concerns.
 * The RowState constructor merges errors that share a debug name, so each name appears once. Text
 * output either uses the debug names or looks up translated text through an ITranslator, and lists
 * affected indexes as compact ranges.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

using Zennorio.OldCommon.Translation;

namespace Zennorio.Model
{
    class RowState : IEquatable<RowState>
    {
        private static readonly ReadOnlyCollection<int> EmptyIndexes = new ReadOnlyCollection<int>(new int[0]);
        private static readonly ReadOnlyCollection<Error> EmptyErrors = new ReadOnlyCollection<Error>(new Error[0]);

        /// <summary>
        /// This is the shared valid state; constructing from null or from an empty list gives an
        /// equal instance.
        /// </summary>
        public static readonly RowState OK = new RowState(null);

        public RowState(IList<Error> errors)
        {
            if (errors == null || errors.Count == 0)
            {
                Errors = EmptyErrors;
            }
            else
            {
                // Errors are grouped by ordinal debug name in order of first appearance, and each
                // group folds through Error.Merge. For example, two MissingSensor errors with
                // indexes [1] and [4, 5] become one error with [1, 4, 5].
                Errors = new ReadOnlyCollection<Error>(
                    errors.GroupBy(e => e.DebugName, StringComparer.Ordinal)
                        .Select(group => group.Aggregate(Error.Merge))
                        .ToArray());
            }
        }

        public bool IsOK
        {
            get { return Errors.Count == 0; }
        }

        public ReadOnlyCollection<Error> Errors
        {
            get;
            private set;
        }

        /// <summary>
        /// Asks each error in turn and returns true as soon as one lists the index.
        /// </summary>
        public bool HasErrorIndex (int timeRowIndex)
        {
            for (int i = 0; i < this.Errors.Count; i++)
            {
                if (this.Errors [i].HasErrorIndex (timeRowIndex))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// With a null translator the debug names are used. Errors are joined with "; ", and a
        /// valid row prints "OK" either way.
        /// </summary>
        public string ToString(ITranslator translator, bool printArrayIndex)
        {
            return IsOK
                ? "OK"
                : string.Join("; ", Errors.Select(e => e.ToString(translator, printArrayIndex)).ToArray());
        }

        public override string ToString()
        {
            return ToString(null, true);
        }

        /// <summary>
        /// The comparison is order-sensitive: the same errors in a different order compare unequal,
        /// since errors are matched position by position.
        /// </summary>
        public bool Equals(RowState other)
        {
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (ReferenceEquals(other, null))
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
            RowState other = obj as RowState;
            return !ReferenceEquals(other, null) && Equals(other);
        }

        /// <summary>
        /// Both RowState and Error throw here, so adding either to a hashed collection such as
        /// Dictionary or HashSet throws.
        /// </summary>
        public override int GetHashCode()
        {
            throw new NotSupportedException();
        }

        public static bool operator ==(RowState s1, RowState s2)
        {
            // A null left operand is equal only to null; otherwise Equals handles a null right
            // operand.
            return ReferenceEquals(s1, null) ? ReferenceEquals(s2, null) : s1.Equals(s2);
        }

        public static bool operator !=(RowState s1, RowState s2)
        {
            return !(s1 == s2);
        }

        public class Error : IEquatable<Error>
        {
            private const string Catalog = "RowBasedTimeContentEditor";

            /// <summary>
            /// Errors without indexes are shared single instances.
            /// </summary>
            public static readonly Error TooLong = new Error(null, "TooLong", Catalog, "TimeRowError_TooLong", false);
            public static readonly Error NoSensorHit = new Error(null, "NoSensorHit", Catalog, "TimeRowError_NoSensorHit", false);
            public static readonly Error NotEnoughBlindData = new Error(null, "NotEnoughBlindData", Catalog, "TimeRowError_NotEnoughBlindData", false);

            public static Error MissingBlackBox(int expectedLength, int actualLength)
            {
                // Marks every index from actualLength up to expectedLength - 1; e.g. expected 10
                // and actual 7 give [7, 8, 9]. If expectedLength is below actualLength, the count
                // is negative and Enumerable.Range throws.
                return new Error(Enumerable.Range(actualLength, expectedLength - actualLength).ToArray(), "MissingBlackBox", Catalog,
                                 "TimeRowError_MissingBlackBox", false);
            }

            public static Error MissingBlackBox(IList<int> indexes)
            {
                return new Error(indexes, "MissingBlackBox", Catalog, "TimeRowError_MissingBlackBox", false);
            }
 
            public static Error MissingSensor(IList<int> indexes)
            {
                return new Error(indexes, "MissingSensor", Catalog, "TimeRowError_MissingSensor", false);
            }

            public static Error TooManySensorHits(IList<int> indexes)
            {
                return new Error(indexes, "TooManySensorHits", Catalog, "TimeRowError_TooManySensorHits", false);
            }

            public static Error MeasurementTooLow(IList<int> indexes)
            {
                return new Error(indexes, "MeasurementTooLow", Catalog, "TimeRowError_MeasurementTooLow", false);
            }

            public static Error WrongBlindSensorHit (int userBlindHitIndex)
            {
                // This is the only error built with the blind flag, so its indexes print with an
                // "L" prefix in one-based output.
                return new Error (new[] { userBlindHitIndex }, "WrongBlindSensorHit", Catalog, "TimeRowError_WrongBlindSensorHit", true);
            }

            public static Error MissingOppositeBlindData (
                int? missingLeftOppositeIndex, 
                int? missingRightOppositeIndex)
            {
                // Only the sides that have a value are kept, so passing two nulls gives an error
                // with no indexes.
                return new Error(
                    new[] { missingLeftOppositeIndex, missingRightOppositeIndex }
                        .Where(i => i.HasValue)
                        .Select(i => i.Value)
                        .ToArray(),
                    "MissingOppositeBlindData", 
                    Catalog, 
                    "TimeRowError_MissingOppositeBlindData", 
                    false);
            }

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

                // The given list is wrapped rather than copied, so later changes to the caller's
                // list show through. Null or empty becomes the shared empty list.
                this.Indexes = (indexes == null || indexes.Count == 0)
                                   ? EmptyIndexes
                                   : new ReadOnlyCollection<int>(indexes);
                this.AddBlindIndicator = addBlind;
                this.DebugName = debugName;
                this.TranslationCatalog = catalog;
                this.TranslationKey = key;
            }

            internal static Error Merge(Error e1, Error e2)
            {
                // Keeps the first error's name, translation and blind flag, and appends the second
                // error's indexes without sorting or removing duplicates.
                return new Error(e1.Indexes.Concat(e2.Indexes).ToArray(), e1.DebugName, e1.TranslationCatalog, e1.TranslationKey, e1.AddBlindIndicator);
            }

            public ReadOnlyCollection<int> Indexes
            {
                get;
                private set;
            }

            private bool AddBlindIndicator
            {
                get;
                set;
            }

            public string DebugName
            {
                get;
                private set;
            }

            public string TranslationCatalog
            {
                get;
                private set;
            }
            
            public string TranslationKey
            {
                get;
                private set;
            }
            
            public bool HasErrorIndex (int timeRowIndex)
            {
                for (int i = 0; i < this.Indexes.Count; i++)
                {
                    if (this.Indexes [i] == timeRowIndex)
                    {
                        return true;
                    }
                }
                return false;
            }

            public string ToString(ITranslator translator, bool printArrayIndex)
            {
                // If the translator has no such catalog, the null-conditional call yields null
                // text.
                string text = translator == null
                                  ? DebugName
                                  : translator.GetCatalog(TranslationCatalog)
                                              ?.GetTextWithFallback(TranslationKey, translator.Language);

                // For example, with no translator and printArrayIndex false, a MissingSensor error
                // with indexes [1, 2, 3, 6] prints "2..4, 7: MissingSensor".
                return Indexes.Count == 0
                           ? text
                           : (PrintIndexes(printArrayIndex) + ": " + text);
            }

            public override string ToString()
            {
                return ToString(null, true);
            }

            private string PrintIndexes(bool printArrayIndex)
            {
                return Indexes.Count == 0
                    ? string.Empty
                    : string.Join(
                        ", ",
                        GetConsecutiveIndexRanges().Select(
                            range => PrintConsecutiveIndexes(range, printArrayIndex)).ToArray());
            }

            /// <summary>
            /// Splits Indexes, in stored order, into maximal runs of ascending consecutive values
            /// by trying the longest remaining slice first. A single index always qualifies, so
            /// First never fails. E.g. [3, 4, 5, 9, 10, 2] gives [3, 4, 5], [9, 10] and [2].
            /// </summary>
            private IEnumerable<int[]> GetConsecutiveIndexRanges()
            {
                int numPrinted = 0;
                while (numPrinted < Indexes.Count)
                {
                    int remaining = Indexes.Count - numPrinted;
                    int startIndex = numPrinted;
                    int count = Enumerable.Range(1, remaining).Reverse().First(c => IsConsecutive(Indexes, startIndex, c));

                    yield return Indexes.Skip(startIndex).Take(count).ToArray();

                    numPrinted += count;
                }
            }

            private static bool IsConsecutive(IReadOnlyList<int> list, int startIndex, int count)
            {
                if (count == 0)
                {
                    return false;
                }
                // A slice is consecutive when it matches the range that starts at its first value;
                // e.g. [9, 10] equals Range(9, 2).
                return list.Skip(startIndex).Take(count).SequenceEqual(Enumerable.Range(list[startIndex], count));
            }

            private string PrintConsecutiveIndexes(int[] range, bool printArrayIndex)
            {
                // Runs of three or more collapse to "first..last"; shorter runs are listed, so [9,
                // 10] prints "9, 10".
                if (range.Length > 2)
                {
                    return string.Join("..", new [] { PrintIndex(range.First(), printArrayIndex), PrintIndex(range.Last(), printArrayIndex) });
                }
                else
                {
                    return string.Join(", ", range.Select(v => PrintIndex(v, printArrayIndex)).ToArray());
                }
            }

            /// <summary>
            /// When printArrayIndex is true, the zero-based stored index is printed. Otherwise the
            /// index is shown one-based, with an "L" prefix for blind errors.
            /// </summary>
            private string PrintIndex(int arrayIndex, bool printArrayIndex)
            {
                if (printArrayIndex)
                {
                    return arrayIndex.ToString(CultureInfo.InvariantCulture);
                }

                string val = (arrayIndex + 1).ToString(CultureInfo.InvariantCulture);
                return AddBlindIndicator ? ("L" + val) : val;
            }

            /// <summary>
            /// Only the debug name and the ordered indexes take part in the comparison; the
            /// catalog, key and blind flag are ignored.
            /// </summary>
            public bool Equals(Error other)
            {
                if (ReferenceEquals(this, other))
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
                Error other = obj as Error;
                return other != null && Equals(other);
            }

            public override int GetHashCode()
            {
                throw new NotSupportedException();
            }
        }
    }
}
