/*
 * Compares strings by the rules of one culture and its CompareOptions, so it can serve as the key
 * comparer of a dictionary or set, and it also finds one string inside another under the same
 * rules.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Zennorio.Taxonomy2 {
    public class LanguageComparer : IEqualityComparer<string> {
        private readonly CultureInfo language;
        private readonly CompareOptions options;

        public LanguageComparer(CultureInfo language, CompareOptions options) {
            this.language = language ?? throw new ArgumentNullException(nameof(language));
            this.options = options;
        }

        public bool Equals(string x, string y) {
            return Equals(x, y, language, options);
        }

        public int GetHashCode(string str)
        {
            // Hashes with the same culture and options that Equals uses, so strings that count as
            // equal also share a hash code.
            return language.CompareInfo.GetHashCode(str, options);
        }

        public int IndexOf(string source, string part) {
            // A null on either side counts as not found, so Contains then returns false.
            if (source == null || part == null) {
                return -1;
            }
            else {
                return language.CompareInfo.IndexOf(source, part, options);
            }
        }

        public bool Contains(string source, string part) {
            return IndexOf(source, part) != -1;
        }

        public static bool Equals(string s1, string s2, CultureInfo language, CompareOptions options) {
            if (language == null) {
                throw new ArgumentNullException(nameof(language));
            }
            else {
                return 0 == language.CompareInfo.Compare(s1, s2, options);
            }
        }
    }
}
