/*
 * Holds one process-wide set of embedded CSV translations behind static members. LoadEmbeddedCsv
 * must run first: it builds the AssemblyTranslations instance once and registers a callback that
 * turns language switches into the LanguageChanged event. The language, dictionary and lookup
 * members all read that shared instance, so they dereference null before loading. Fields are
 * accessed through Interlocked so every thread sees one instance and flag.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Threading;

using Zennorio.Translation3;

namespace Zennorio.ArborSonic3D.Utils
{
    static class CsvTranslations
    {
        private static AssemblyTranslations _assemblyTranslations;
        /// <summary>
        /// Zero means not loaded and any other value means loaded; it is an int because Interlocked
        /// has no bool overload.
        /// </summary>
        private static int _areTranslationsLoaded;

        private static AssemblyTranslations AssemblyTranslations
        {
            // Comparing with null and storing null only when the field is already null leaves it
            // unchanged, giving an atomic, fenced read.
            get => Interlocked.CompareExchange(ref _assemblyTranslations, null, null);
            set => Interlocked.Exchange(ref _assemblyTranslations, value ?? throw new ArgumentNullException(nameof(value)));
        }

        public static bool AreTranslationsLoaded => Interlocked.CompareExchange(ref _areTranslationsLoaded, 0, 0) != 0;

        private static void MarkTranslationsLoaded(out bool wasAlreadyLoaded)
        {
            // Exchange sets the flag and returns the old value in one step, so when several
            // threads race only the first one sees 0 and loads.
            int currentValue = Interlocked.Exchange(ref _areTranslationsLoaded, 1);
            wasAlreadyLoaded = (currentValue != 0);
        }

        public static event Action LanguageChanged;

        private static void LanguageChangedCallback(TranslationDictionary newTranslations)
        {
            // The new dictionary is not passed on; handlers read CurrentTranslations instead.
            LanguageChanged?.Invoke();
        }
        
        public static void LoadEmbeddedCsv(string embeddedResourceName, Assembly embeddedResourceAssembly)
        {
            // The flag is set before loading, so AreTranslationsLoaded is true once loading starts
            // and later calls return at once, whatever resource name they pass.
            MarkTranslationsLoaded(out bool wasAlreadyLoaded);
            if(wasAlreadyLoaded)
            {
                return;
            }

            AssemblyTranslations = AssemblyTranslations.FromEmbeddedTranslations(
                embeddedResourceAssembly ?? throw new ArgumentNullException(nameof(embeddedResourceAssembly)),
                embeddedResourceName,
                LanguageChangedCallback);
        }
        
        /// <summary>
        /// Sets / gets the current language.
        /// </summary>
        public static CultureInfo CurrentLanguage
        {
            get => AssemblyTranslations.CurrentAssemblyLanguage;
            set => AssemblyTranslations.SetAppLanguage(value ?? throw new ArgumentNullException(nameof(value)));
        }

        public static CultureInfo[] SupportedLanguages => AssemblyTranslations.AllEmbeddedTranslations.SupportedLanguages;
        public static CultureInfo EnglishLanguage => TranslationDictList.EnglishLanguage;

        public static TranslationDictionary CurrentTranslations => AssemblyTranslations.CurrentAssemblyTranslations;
        public static StringComparer CatKeyComparer => TranslationDictionary.CategoryKeyComparer;

        public static bool TryGetTranslationForLanguage(CultureInfo language, string catalog, string key, out string translation, bool checkFallbackTranslation)
        {
            TranslationDictionary dict;

            CultureInfo currentLanguage = CurrentLanguage;
            // A null language means the current one; the current dictionary is reused only when
            // LCIDs match and fallback is requested, e.g. a null language with
            // checkFallbackTranslation false still goes to GetDict.
            if ((language ?? currentLanguage).LCID == currentLanguage.LCID & checkFallbackTranslation)
            {
                dict = CurrentTranslations;
            }
            else
            {
                dict = AssemblyTranslations.AllEmbeddedTranslations.GetDict(language ?? currentLanguage, checkFallbackTranslation);
            }

            return dict.TryGet(catalog, key, out translation);
        }

        public static string Get(string cat, string key)
        {
            if(CurrentTranslations.TryGet(cat, key, out string translationResult))
            {
                return translationResult;
            }
            else
            {
                // A missing catalog or key yields null rather than an exception.
                return null;
            }
        }
    }
}
