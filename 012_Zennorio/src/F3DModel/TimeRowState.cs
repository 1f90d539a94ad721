/*
 * Turns one row of integer readings, one entry per sensor position, into a list of classified
 * errors, and renders those errors as text with lists of positions. From scans the row for the
 * marker values -1, -2 and 0, for small positive values up to the project's limit, and for a
 * length that differs from the sensor count. It reports the position of the single 0 through
 * indexOfHit. Each Error carries the affected positions plus a debug name and translation keys.
 * The TimeRowState constructor merges errors that share a debug name, and both types compare by
 * value but throw on GetHashCode.
 */
using Zennorio.SerialPort.BrabeLor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Zennorio.Translation3;

namespace Zennorio.F3DModel {
	internal class TimeRowState {
		public class Error : IEquatable<Error> {
			private const string Catalog = "Listening";
			/// <summary>
			/// Lists the positions past the expected length: expected 8 and actual 10 give [8, 9].
			/// A shorter row makes Enumerable.Range throw, so From calls this only for longer rows.
			/// </summary>
			public static Error TooLong(int expectedLength, int actualLength) {
				return new Error(Enumerable.Range(expectedLength, actualLength - expectedLength).ToArray(), "TooLong", Catalog, "TimeRowError_TooLong", false);
			}

			/// <summary>
			/// Mirror of TooLong for short rows: expected 8 and actual 6 give [6, 7]. With actual
			/// 0, every position from 0 to expected-1 is listed.
			/// </summary>
			public static Error MissingBlackBox(int expectedLength, int actualLength) {
				return new Error(Enumerable.Range(actualLength, expectedLength - actualLength).ToArray(), "MissingBlackBox", Catalog, "TimeRowError_MissingBlackBox", false);
			}

			public static Error MissingBlackBox(IList<int> indexes) {
				return new Error(indexes, "MissingBlackBox", Catalog, "TimeRowError_MissingBlackBox", false);
			}
			public static Error MissingSensor(IList<int> indexes) {
				return new Error(indexes, "MissingSensor", Catalog, "TimeRowError_MissingSensor", false);
			}
			public static Error TooManySensorHits(IList<int> indexes) {
				return new Error(indexes, "TooManySensorHits", Catalog, "TimeRowError_TooManySensorHits", false);
			}
			public static Error MeasurementTooLow(IList<int> indexes) {
				return new Error(indexes, "MeasurementTooLow", Catalog, "TimeRowError_MeasurementTooLow", false);
			}
			/// <summary>
			/// Only this factory sets addBlind, which makes one-based names print with an "L"
			/// prefix.
			/// </summary>
			public static Error WrongBlindSensorHit(int userBlindHitIndex) {
				return new Error(new[] { userBlindHitIndex }, "WrongBlindSensorHit", Catalog, "TimeRowError_WrongBlindSensorHit", true);
			}
			/// <summary>
			/// Null arguments are dropped, so passing two nulls gives an error with no positions.
			/// </summary>
			public static Error MissingOppositeBlindData(int? missingLeftOppositeIndex, int? missingRightOppositeIndex) {
				return new Error(new [] { missingLeftOppositeIndex, missingRightOppositeIndex }.Where( i => i.HasValue).Select(i => i.Value).ToArray(), "MissingOppositeBlindData", Catalog, "TimeRowError_MissingOppositeBlindData", false);
			}

			public static readonly Error NoSensorHit = new Error(null, "NoSensorHit", Catalog, "TimeRowError_NoSensorHit", false);
			public static readonly Error NotEnoughBlindData = new Error(null, "NotEnoughBlindData", Catalog, "TimeRowError_NotEnoughBlindData", false);

			private Error(IList<int> indexes, string debugName, string catalog, string key, bool addBlind) {
				if (String.IsNullOrEmpty(debugName)) {
					throw new ArgumentException("Invalid parameter: debugName!");
				}
				if (String.IsNullOrEmpty(catalog)) {
					throw new ArgumentException("Invalid parameter: catalog!");
				}
				if (String.IsNullOrEmpty(key)) {
					throw new ArgumentException("Invalid parameter: key!");
				}

				// A null or empty list shares EmptyIndexes. Otherwise the caller's list is wrapped
				// rather than copied, so any later change to it would show through.
				Indexes = indexes == null || indexes.Count == 0 ? EmptyIndexes : new ReadOnlyCollection<int>(indexes);
				AddBlindIndicator = addBlind;
				DebugName = debugName;
				TranslationCatalog = catalog;
				TranslationKey = key;
			}
			/// <summary>
			/// Keeps e1's name, translation keys and blind flag, and appends e2's positions without
			/// sorting or removing duplicates: [2] and [6, 7] give [2, 6, 7].
			/// </summary>
			internal static Error Merge(Error e1, Error e2) {
				return new Error(e1.Indexes.Concat(e2.Indexes).ToArray(), e1.DebugName, e1.TranslationCatalog, e1.TranslationKey, e1.AddBlindIndicator);
			}
			public ReadOnlyCollection<int> Indexes { get; }
			private bool AddBlindIndicator { get; }
			public string DebugName { get; }
			public string TranslationCatalog { get; }
			public string TranslationKey { get; }

			public bool HasErrorIndex(int timeRowIndex) {
				for (var i = 0; i < Indexes.Count; i++) {
					if (Indexes[i] == timeRowIndex) {
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Without translations the debug name is used. With positions the text becomes
			/// "positions: text", so zero-based positions 3 and 4 printed as array indexes give "3,
			/// 4: MissingSensor".
			/// </summary>
			public string ToString(TranslationDictionary translations, bool printArrayIndex) {
				var text = translations == null ? DebugName : translations[TranslationCatalog, TranslationKey, true];
				if (Indexes.Count == 0) {
					return text;
				}
				return "" + PrintIndexes(printArrayIndex) + ": " + text;
			}
			public override string ToString() {
				return ToString(null, true);
			}
			public string GetSensorNamesString() {
				return PrintIndexes(false);
			}
			/// <summary>
			/// With printArrayIndex true, positions print zero-based as stored; with false they
			/// print one-based. Positions [0, 1, 2, 3, 5, 7, 8] with false split into runs [0..3],
			/// [5] and [7, 8], which print as "1..4, 6, 8, 9", because runs of one or two stay
			/// listed.
			/// </summary>
			private string PrintIndexes(bool printArrayIndex) {
				if (Indexes.Count == 0) {
					return string.Empty;
				}
				string Printer(int arrayIndex) {
					if (printArrayIndex) {
						return arrayIndex.ToString(CultureInfo.InvariantCulture);
					}
					var name = (arrayIndex + 1).ToString(CultureInfo.InvariantCulture);
					if (AddBlindIndicator) {
						return "L" + name;
					}
					return name;
				}
				string CollapseRange(int[] range) {
					if (range.Length <= 2) {
						return string.Join(", ", range.Select(Printer));
					}
					// "1..4"
					return Printer(range.First()) + ".." + 
						Printer(range.Last());
				}
				return string.Join(", ", GetConsecutiveIndexRanges().Select(CollapseRange));
			}
			/// <summary>
			/// Splits Indexes, in stored order, into maximal runs that rise by exactly one, trying
			/// the longest remaining count first. A count of one always qualifies, so First never
			/// throws, and unsorted input such as [3, 2] yields two runs.
			/// </summary>
			private IEnumerable<int[]> GetConsecutiveIndexRanges() {
				var numPrinted = 0;
				while (numPrinted < Indexes.Count) {
					var remaining = Indexes.Count - numPrinted;
					var startIndex = numPrinted;
					//find the longest consecutive sequence
					var count = Enumerable.Range(1, remaining)
						.Reverse()
						.First(c => IsConsecutive(Indexes, startIndex, c));
					yield return Indexes.Skip(startIndex).Take(count).ToArray();
					numPrinted += count;
				}
			}
			private static bool IsConsecutive(IReadOnlyList<int> list, int startIndex, int count) {
				if (count == 0) {
					return false;
				}
				return list.Skip(startIndex).Take(count).SequenceEqual(Enumerable.Range(list[startIndex], count));
			}

			/// <summary>
			/// Compares the debug name and the positions in order; translation keys and the blind
			/// flag are not compared. Error defines no == operator, so this == other is a reference
			/// check.
			/// </summary>
			public bool Equals(Error other) {
				if (this == other) {
					return true;
				}
				if (other == null) {
					return false;
				}
				if (!string.Equals(DebugName, other.DebugName, StringComparison.Ordinal)) {
					return false;
				}
				if (Indexes.Count != other.Indexes.Count) {
					return false;
				}
				for (var i = 0; i < Indexes.Count; i++) {
					if (Indexes[i] != other.Indexes[i]) {
						return false;
					}
				}
				return true;
			}
			public override bool Equals(object obj) {
				var error = obj as Error;
				return error != null && Equals(error);
			}
			/// <summary>
			/// An Error cannot be used as a dictionary key or in a hash set, since hashing throws.
			/// </summary>
			public override int GetHashCode() {
				throw new NotSupportedException();
			}
		}
		
		private static readonly ReadOnlyCollection<int> EmptyIndexes = new ReadOnlyCollection<int>(new int[0]);
		private static readonly ReadOnlyCollection<Error> EmptyErrors = new ReadOnlyCollection<Error>(new Error[0]);

		/// <summary>
		/// Shared instance with no errors, so IsOK is true and ToString gives "OK".
		/// </summary>
		public static readonly TimeRowState OK = new TimeRowState(null);

		public TimeRowState(IList<Error> errors) {
			if (errors == null || errors.Count == 0) {
				Errors = EmptyErrors;
				return;
			}
			// GroupBy keeps groups in order of first appearance, so each merged error sits where
			// the first error with that name was.
			Errors = new ReadOnlyCollection<Error>(errors.GroupBy(e => e.DebugName, StringComparer.Ordinal).Select(group => group.Aggregate(Error.Merge)).ToArray());
		}

		public bool IsOK => Errors.Count == 0;

		public ReadOnlyCollection<Error> Errors { get; }

		public bool HasErrorIndex(int timeRowIndex) {
			for (var i = 0; i < Errors.Count; i++) {
				if (Errors[i].HasErrorIndex(timeRowIndex)) {
					return true;
				}
			}
			return false;
		}

		public string ToString(TranslationDictionary translations, bool printArrayIndex) {
			if (IsOK) {
				return "OK";
			}
			return string.Join("; ", Errors.Select((Error e) => e.ToString(translations, printArrayIndex)));
		}

		public override string ToString() {
			return ToString(null, true);
		}
		
		public string ToDebugStringWithoutPositionInfo() {
			return string.Join(", ", Errors.Select(e => e.DebugName));
		}

		/// <summary>
		/// Order matters here, so the same errors in a different order compare unequal.
		/// </summary>
		public bool Equals(TimeRowState other) {
			if ((object)this == (object)other) {
				return true;
			}
			if ((object)other == null) {
				return false;
			}
			if (Errors.Count != other.Errors.Count) {
				return false;
			}
			for (var i = 0; i < Errors.Count; i++) {
				if (!Errors[i].Equals(other.Errors[i])) {
					return false;
				}
			}
			return true;
		}

		public override bool Equals(object obj) {
			var state = obj as TimeRowState;
			return (object)state != null && Equals(state);
		}

		public override int GetHashCode() {
			throw new NotSupportedException();
		}

		public static bool operator == (TimeRowState s1, TimeRowState s2) {
			if ((object)s1 == null) {
				return (object)s2 == null;
			}
			return s1.Equals(s2);
		}

		public static bool operator != (TimeRowState s1, TimeRowState s2) {
			return !(s1 == s2);
		}

		public static TimeRowState From(F3DTimeRow row, int sensorCount, ProjectOptions projectOptions, out int indexOfHit) {
			return From(row.ToArray(), sensorCount, projectOptions, out indexOfHit);
		}

		/// <summary>
		/// indexOfHit stays -1 unless the row has exactly one 0 and no too-low reading; other
		/// errors, such as missing positions, do not clear it.
		/// </summary>
		public static TimeRowState From(int[] timeRow, int sensorCount, ProjectOptions projectOptions, out int indexOfHit) {
			var errors = new List<Error>();
			indexOfHit = -1;
			// A null or empty row reports every position 0..sensorCount-1 as missing and skips all
			// other checks, so projectOptions is not read.
			if (timeRow == null || timeRow.Length == 0) {
				errors.Add(Error.MissingBlackBox(sensorCount, 0));
				return new TimeRowState(errors);
			}

			var missingBlackBoxIndexes = FindIndexesOf(timeRow, t => t == -1);
			if (missingBlackBoxIndexes.Count > 0) {
				errors.Add(Error.MissingBlackBox(missingBlackBoxIndexes));
			}
			var missingSensorIndexes = FindIndexesOf(timeRow, t => t == -2);
			if (missingSensorIndexes.Count > 0) {
				errors.Add(Error.MissingSensor(missingSensorIndexes));
			}
			// Together with the -1 entries this can add a second MissingBlackBox error, and the
			// constructor merges the two into one.
			if (timeRow.Length < sensorCount) {
				errors.Add(Error.MissingBlackBox(sensorCount, timeRow.Length));
			}
			if (timeRow.Length > sensorCount) {
				errors.Add(Error.TooLong(sensorCount, timeRow.Length));
			}

			var sensorHitIndexes = FindIndexesOf(timeRow, t => t == 0);
			if (sensorHitIndexes.Count == 0) {
				errors.Add(Error.NoSensorHit);
			}
			if (sensorHitIndexes.Count == 1) {
				indexOfHit = sensorHitIndexes[0];
			}
			if (sensorHitIndexes.Count >= 2) {
				errors.Add(Error.TooManySensorHits(sensorHitIndexes));
			}

			// With limit 10, sensorCount 4 and row [0, 5, 120, -1], position 0 is the hit, 5 is
			// too low and position 3 is -1. The result lists MissingBlackBox [3] then
			// MeasurementTooLow [1], and indexOfHit is reset from 0 to -1. A limit of 0 or below
			// flags no reading as too low.
			var invalidLimit = projectOptions.InvalidMeasurementLimit;
			var lowMeasurementIndexes = FindIndexesOf(timeRow, t => 0 < t && t <= invalidLimit);
			if (lowMeasurementIndexes.Count > 0) {
				errors.Add(Error.MeasurementTooLow(lowMeasurementIndexes));
				indexOfHit = -1;
			}

			return new TimeRowState(errors);
		}

		/// <summary>
		/// Returns the matching positions in ascending order; a null row gives an empty list.
		/// </summary>
		private static List<int> FindIndexesOf(int[] timeRow, Predicate<int> predicate) {
			if (predicate == null) {
				throw new ArgumentNullException("predicate");
			}
			var result = new List<int>();
			if (timeRow == null) {
				return result;
			}
			for (var i = 0; i < timeRow.Length; i++) {
				if (predicate(timeRow[i])) {
					result.Add(i);
				}
			}
			return result;
		}
	}
}
