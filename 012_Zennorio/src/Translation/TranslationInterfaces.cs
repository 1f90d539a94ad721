/*
 * Declares the newer translation contract. Catalogs find keys per language; a translator holds the
 * current language and searches catalogs; translation targets name a catalog and key and receive
 * the result and text through OnTranslationChanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Zennorio.Translation
{
    internal interface ICatalog
    {
        string Name { get; }
        IEnumerable<string> Keys { get; }
        IEnumerable<CultureInfo> Languages { get; }
        /// <summary>
        /// checkEnglish defaults to true; TranslationResult tells whether the text came in the
        /// requested language, came as English, or was not found.
        /// </summary>
        TranslationResult Find(string key, out string translation, CultureInfo language, bool checkEnglish = true);
        string GetText(string key, CultureInfo language, bool checkEnglish = true);
    }

    internal interface ITranslatable
    {
        void InitializeTranslations(ITranslator translator);
        void ReleaseTranslations();
    }

    internal interface ITranslationTarget
    {
        string Catalog { get; }
        string Key { get; }
        void OnTranslationChanged(TranslationResult result, string translation);
    }

    internal interface ITranslator
    {
        CultureInfo CurrentLanguage { get; set; }
        event EventHandler LanguageChanged;
        IEnumerable<ICatalog> Catalogs { get; }
        IEnumerable<CultureInfo> Languages { get; }
        /// <summary>
        /// Takes the catalog by name and follows the same out-parameter and result pattern as
        /// ICatalog.Find.
        /// </summary>
        TranslationResult Find(string catalog, string key, out string translation, CultureInfo language = null, bool checkEnglish = true);
        string GetText(string catalog, string key, CultureInfo language = null, bool checkEnglish = true);
    }

    internal enum TranslationResult
    {
        Translated,
        English,
        None
    }
}
