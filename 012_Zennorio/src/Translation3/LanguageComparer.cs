/*
 * Treats two cultures as equal when their Name strings match exactly, ordinally; two nulls are
 * equal, and a null never equals a culture.
 */
using System;
using System.Collections.Generic;

namespace Zennorio.Translation3 {
	internal class LanguageComparer : IEqualityComparer<System.Globalization.CultureInfo> {
		public static readonly LanguageComparer Default = new LanguageComparer();

		public bool Equals(System.Globalization.CultureInfo x, System.Globalization.CultureInfo y) {
			// The comparison is case-sensitive, so "en-US" and "en-us" would count as different.
			return string.Equals(x?.Name, y?.Name, StringComparison.Ordinal);
		}

		public int GetHashCode(System.Globalization.CultureInfo lang) {
			return StringComparer.Ordinal.GetHashCode(lang?.Name);
		}

	}
}
