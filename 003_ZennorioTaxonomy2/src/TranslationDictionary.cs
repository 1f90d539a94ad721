/*
 * Holds read-only translations looked up by ordinal key, where a key inside a catalog is the
 * catalog name, a dot and the key. When no translation exists, a lookup returns the key itself.
 * The nested Builder is how one gets filled: it adds entries through the wrapped dictionary.
 * WithFallback uses a Builder to lay this dictionary over another one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Zennorio.Taxonomy2 {
    public class TranslationDictionary : ReadOnlyDictionary<string, string> {
        public static readonly StringComparer KeyComparer = StringComparer.Ordinal;

        protected TranslationDictionary(IDictionary<string, string> translations)
            : base(translations ?? throw new ArgumentNullException(nameof(translations))) {
        }

        public static string Combine(string catalog, string key) {
            if (string.IsNullOrEmpty(catalog)) {
                throw new ArgumentException("Invalid catalog name!");
            }
            if (string.IsNullOrEmpty(key)) {
                throw new ArgumentException("Invalid key!");
            }

            // For example, catalog "menu" and key "open" give "menu.open".
            return catalog + "." + key;
        }

        public string this[string catalog, string key] {
            get {
                string actualKey = Combine(catalog, key);
                if (TryGetValue(actualKey, out string translation)) {
                    return translation;
                }
                // On a miss this returns the bare key, not the combined one.
                return key;
            }
        }

        public string this[string key] {
            get {
                if (string.IsNullOrEmpty(key)) {
                    throw new ArgumentException("Invalid key!");
                }

                if (TryGetValue(key, out string translation)) {
                    return translation;
                }
                return key;
            }
        }

        public TranslationDictionary WithFallback(TranslationDictionary fallbackTranslations) {
            if (fallbackTranslations == null) {
                throw new ArgumentNullException(nameof(fallbackTranslations));
            }

            var tBuilder = new Builder();
            // Entries of this dictionary go in first, so on a shared key they win over the
            // fallback.
            foreach (var p in this) {
                tBuilder.Add(p.Key, p.Value);
            }
            foreach (var f in fallbackTranslations) {
                if (!tBuilder.ContainsKey(f.Key)) {
                    tBuilder.Add(f.Key, f.Value);
                }
            }
            return tBuilder;
        }

        /// <summary>
        /// Builder is itself a TranslationDictionary, so a filled builder can be used or returned
        /// directly, as WithFallback does.
        /// </summary>
        public class Builder : TranslationDictionary {
            public Builder()
                : base(new Dictionary<string, string>(KeyComparer)) {
            }

            public void Add(string key, string translation) {
                if (string.IsNullOrEmpty(key)) {
                    throw new ArgumentException("Invalid key!");
                }
                // Translations that are empty or only whitespace are rejected, while keys only
                // need to be non-empty.
                if (string.IsNullOrWhiteSpace(translation)) {
                    throw new ArgumentException("Invalid translation!");
                }

                // A duplicate key makes Dictionary.Add throw rather than overwrite.
                Dictionary.Add(key, translation);
            }

            public void Add(string catalog, string key, string translation) {
                Add(Combine(catalog, key), translation);
            }
        }
    }
}
