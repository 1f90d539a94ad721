/*
 * Serves translations from the static CsvTranslations store as a registrable service. On
 * registration it needs IApplicationPaths. Only the first Translator in the process loads the
 * embedded CSV, sets English, and applies it to WinForms. Every instance subscribes to language
 * changes and fills its language and catalog lists from the store. The language setter raises
 * LanguageChanging before switching. The store's callback refreshes catalogs, raises
 * LanguageChanged, and reapplies the language to WinForms. Lookups confirm the catalog and key,
 * then ask the store for an exact translation and then for one with default fallback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Collections;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.OldCommon.Module;
using Zennorio.Translation3;
using Zennorio.WinForms.Utils;
using IApplicationPaths = Zennorio.OldCommon.IApplicationPaths;

namespace Zennorio.OldCommon.Translation
{
    class Translator : ServiceBase, ITranslator
    {
        /// <summary>
        /// Static and read only by the first Translator's load, so it must be set before that first
        /// registration.
        /// </summary>
        public static Assembly EmbeddedFileAssembly = null;

        private IApplicationPaths             app_path   = null;
        private ObservableList<CultureInfo>   languages  = null;
        private readonly List<Catalog>        catalogs   = null;

        public Translator()
        {
            languages = new ObservableList<CultureInfo>();
            catalogs = new List<Catalog>();
        }

        public override void OnRegister(IRegistry registry)
        {
            base.OnRegister(registry);
            // Runs before this service is stored in the registry. GetOne throws
            // KeyNotFoundException when no IApplicationPaths is registered.
            app_path = Registry.GetOne<IApplicationPaths>();
            LoadTranslation3();
        }
        public override void OnUnregister()
        {
            // The store's event is static, so without this unsubscription it would keep calling
            // this instance after unregistration.
            CsvTranslations.LanguageChanged -= this.OnLanguageChanged;
            base.OnUnregister();
        }

        public bool ThrowOnFail { get; set; }

        public IObservableReadOnlyList<CultureInfo> Languages
        {
            get { return languages; }
        }
        public CultureInfo FindLanguageByCode(string code)
        {
            // Exact, case-sensitive match on the culture name, so "en" does not find "en-US".
            foreach(CultureInfo lang in languages)
                if(lang.Name == code)
                    return lang;
            return null;
        }

        public CultureInfo Language
        {
            get { return CsvTranslations.CurrentLanguage; }
            set
            {
                Ensure.IsNotNull(value, "value");

                // Cultures with the same LCID count as unchanged: no event is raised and the store
                // is left alone.
                if(Language.LCID != value.LCID)
                {
                    if(LanguageChanging != null)
                        LanguageChanging(this, EventArgs.Empty);
                    // LanguageChanged is raised from OnLanguageChanged, which is subscribed to the
                    // store's event, not from this setter.
                    CsvTranslations.CurrentLanguage = value;
                }
            }
        }
        public event EventHandler LanguageChanging;
        public event EventHandler LanguageChanged;

        public bool TryGetCatalog(string name, out ICatalog catalog)
        {
            foreach(Catalog cat in catalogs)
            {
                // Catalog names are compared with the store's comparer, the same one used for
                // keys.
                if(CsvTranslations.CatKeyComparer.Equals(cat.Name, name))
                {
                    catalog = cat;
                    return true;
                }
            }
            catalog = null;
            return false;
        }
        public ICatalog GetCatalog(string name)
        {
            ICatalog catalog;
            if(TryGetCatalog(name, out catalog))
                return catalog;

            // Unknown names get a new Catalog, which is added to the list so later calls reuse it.
            Catalog cat = new Catalog(this, name);
            catalogs.Add(cat);
            return cat;
        }

        private Result FromTranslation2(CultureInfo language, string catalogName, string key, out string translation)
        {
            ICatalog catalog;
            // Any KeyNotFoundException raised while getting the catalog becomes NotFound, or a
            // decorated exception when ThrowOnFail is set.
            try
            {
                catalog = GetCatalog(catalogName);
            }
            catch(KeyNotFoundException)
            {
                translation = "Catalog \"" + catalogName + "\" not found.";
                if(ThrowOnFail)
                    throw CallInfo.DecorateException(new KeyNotFoundException(translation));
                return Result.NotFound;
            }

            int i;
            var allKeys = catalog.AllKeys;
            // Linear search: the loop ends with i equal to the key count only when no key matched.
            for(i = 0; i < allKeys.Length; ++i)
                if(CsvTranslations.CatKeyComparer.Equals(allKeys[i], key))
                    break;
            if(i == allKeys.Length)
            {
                translation = "Key \"" + key + "\" not found.";
                if(ThrowOnFail)
                    throw CallInfo.DecorateException(new KeyNotFoundException(translation));
                return Result.NotFound;
            }

            // The call with false maps to Translated and the call with true maps to
            // FallbackToDefault. When neither yields a translation, the result is NotFound.
            if(CsvTranslations.TryGetTranslationForLanguage(language, catalogName, key, out translation, false))
                return Result.Translated;
            if(CsvTranslations.TryGetTranslationForLanguage(language, catalogName, key, out translation, true))
                return Result.FallbackToDefault;
            return Result.NotFound;
        }
        internal Result Lookup(string catalog_name, string key, out string text)
        {
            return FromTranslation2(Language, catalog_name, key, out text);
        }
        internal Result Lookup(string catalog_name, CultureInfo language, bool allow_fallback, string key, out string text)
        {
            var res = FromTranslation2(language, catalog_name, key, out text);
            if(res == Result.Translated)
                return res;

            // When fallback is not allowed, a fallback-only hit becomes NotFound. For catalog
            // "Main", language "de-DE" and key "Title", the text becomes "Main.de-DE.Title not
            // found.".
            if(!allow_fallback && res == Result.FallbackToDefault)
            {
                text = catalog_name + "." + language.Name + "." + key + " not found.";
                if(ThrowOnFail)
                    throw CallInfo.DecorateException(new KeyNotFoundException(text));
                return Result.NotFound;
            }

            return res;
        }

        public string Get(string catalog, string key, bool fallback = true)
        {
            string text;
            // Gives null for NotFound. Otherwise it returns the text, which may come from the
            // default fallback when fallback is true.
            if(Get(catalog, key, out text, fallback) == Result.NotFound)
                return null;
            return text;
        }
        public Result Get(string catalog, string key, out string translation, bool fallback = true)
        {
            // Passes a null language to the store. When fallback is off, a fallback hit becomes
            // NotFound with a null translation.
            Result ret = FromTranslation2(null, catalog, key, out translation);
            if(!fallback && ret == Result.FallbackToDefault)
            {
                ret = Result.NotFound;
                translation = null;
            }

            return ret;
        }

        private static void Set_HasLoadedCsvTranslations_ToTrue(out bool oldValue)
        {
            // Atomically stores 1 and returns the earlier value. The first caller gets 0, so
            // oldValue is false, and every later caller gets true.
            int intOldValue = Interlocked.Exchange(ref _hasLoadedCsvTranslations, 1);
            oldValue = intOldValue != 0;
        }
        /// <summary>
        /// Static, so the embedded CSV is loaded once per process no matter how many Translators
        /// are registered.
        /// </summary>
        static int _hasLoadedCsvTranslations = 0;

        private void LoadTranslation3()
        {
            bool hasLoadedCsvTranslations;
            Set_HasLoadedCsvTranslations_ToTrue(out hasLoadedCsvTranslations);

            if(!hasLoadedCsvTranslations)
            {
                CsvTranslations.LoadEmbeddedCsv("Zennorio.translations.csv", EmbeddedFileAssembly);
                // Subscribing before CurrentLanguage is set lets this instance react if the store
                // raises its event for that set. Later instances only subscribe.
                CsvTranslations.LanguageChanged += this.OnLanguageChanged;
                CsvTranslations.CurrentLanguage = CsvTranslations.EnglishLanguage;
                WinFormsUtils.Translations.SetAppLanguage(CsvTranslations.CurrentLanguage);
            }
            else
                CsvTranslations.LanguageChanged += this.OnLanguageChanged;

            foreach(var language in CsvTranslations.SupportedLanguages)
                languages.Add(language);
            // Adds one Catalog for the category of each key in the store's current translations.
            foreach(var catName in CsvTranslations.CurrentTranslations.Keys.Select(pair => pair.Category))
                catalogs.Add(new Catalog(this, catName));
        }

        private void OnLanguageChanged()
        {
            // Catalogs are refreshed before LanguageChanged is raised, so handlers see text in the
            // new language.
            foreach(var catalog in catalogs)
                catalog.UpdateAll();
            if(LanguageChanged != null)
                LanguageChanged(this, EventArgs.Empty);
            WinFormsUtils.Translations.SetAppLanguage(CsvTranslations.CurrentLanguage);
        }
    }
}
