/*
 * Holds one named set of translations, grouped by language and then by key. The language and key
 * lookups use Translator's comparers. Find resolves a key in the requested language, then
 * optionally in English, and otherwise returns a "not found" text instead of null. SetTranslation
 * and AddOrGetTranslations fill the store, and Keys and Languages report what it contains.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Mechanical.Core;
using static Mechanical.Conditions.ConditionsExtensions;

namespace Zennorio.Translation
{
    internal class Catalog : ICatalog
    {
        private readonly string name;
        private readonly Dictionary<CultureInfo, Dictionary<string, string>> translations; // Language => Key => Translation

        public Catalog(string name)
        {
            if(!Translator.IsValidCatalogName(name))
                throw new ArgumentException("Invalid catalog name!").Store("name", name);

            this.name = name;
            this.translations = new Dictionary<CultureInfo, Dictionary<string, string>>(Translator.LanguageComparer);
        }

        public string Name => this.name;

        public IEnumerable<string> Keys
        {
            get
            {
                // Collects keys from every language and removes duplicates with the key comparer.
                // A key present in only one language is still listed.
                var keys = new HashSet<string>(Translator.KeyComparer);

                foreach (var language in this.translations)
                    foreach (var keyValue in language.Value)
                        keys.Add(keyValue.Key);
                
                return keys;
            }
        }

        public IEnumerable<CultureInfo> Languages => this.translations.Keys;

        /// <summary>
        /// Looks in the requested language first, then in English when checkEnglish is set. The
        /// result says which of the two matched, and TranslationResult.None means neither did.
        /// </summary>
        public TranslationResult Find(string key, out string translation, CultureInfo language, bool checkEnglish = true)
        {
            if (language.NullReference())
                throw new ArgumentNullException(nameof(language)).StoreFileLine();

            if (this.translations.TryGetValue(language, out var translationDictionary) && translationDictionary.TryGetValue(key, out translation))
                return TranslationResult.Translated;

            if (checkEnglish && this.translations.TryGetValue(Translator.EnglishLanguage, out translationDictionary) && translationDictionary.TryGetValue(key, out translation))
                return TranslationResult.English;

            // When nothing is found, translation holds a readable "not found" text with the key,
            // catalog and language, so GetText always returns some string.
            translation = SafeString.InvariantFormat("{0} not found (in {1}.{2})", key, this.Name, language.Name);
            return TranslationResult.None;
        }

        public string GetText(string key, CultureInfo language, bool checkEnglish = true)
        {
            this.Find(key, out var translation, language, checkEnglish);
            return translation;
        }

        public void Clear()
        {
            this.translations.Clear();
        }

        /// <summary>
        /// Returns the stored dictionary for the language and creates an empty one if it is
        /// missing. Changes made through it show up in Find and Keys, and an empty dictionary still
        /// counts in Languages.
        /// </summary>
        public Dictionary<string, string> AddOrGetTranslations(CultureInfo language)
        {
            if (language.NullReference())
                throw new ArgumentNullException(nameof(language)).StoreFileLine();

            if (!this.translations.TryGetValue(language, out var translationDictionary))
            {
                translationDictionary = new Dictionary<string, string>(Translator.KeyComparer);
                this.translations.Add(language, translationDictionary);
            }

            return translationDictionary;
        }

        public void SetTranslation(string key, string translation, CultureInfo language)
        {
            if (language.NullReference())
                throw new ArgumentNullException(nameof(language)).StoreFileLine();

            if (!Translator.IsValidKey(key))
                throw new ArgumentException("Invalid translation key!").Store("key", key);

            if (translation.NullReference())
                throw new ArgumentNullException(nameof(translation)).StoreFileLine();

            // An existing translation for the same key and language is overwritten.
            var translations = this.AddOrGetTranslations(language);
            translations[key] = translation;
        }

        /// <summary>
        /// Drops a language and all its keys. It returns true only if the language existed and had
        /// at least one entry, so removing an empty or unknown language returns false.
        /// </summary>
        public bool RemoveLanguage(CultureInfo language)
        {
            if (this.translations.TryGetValue(language, out var translationDictionary))
            {
                this.translations.Remove(language);
                return translationDictionary.Count > 0;
            }
            else
                return false;
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
