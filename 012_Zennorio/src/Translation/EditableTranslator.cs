/*
 * Holds translation catalogs in memory by name, tracks a current language, and serves lookups and
 * edits, using the current language whenever none is passed. Setting CurrentLanguage to a
 * different language raises LanguageChanged through UI.Invoke. Languages is rebuilt from the
 * catalogs on every read. AddTranslations copies translated entries from another ITranslator into
 * this one. LanguageComparer, declared here as well, treats two cultures as equal when their LCIDs
 * match.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mechanical.Conditions;
using Mechanical.Core;
using Mechanical.MVVM;

namespace Zennorio.Translation {
  internal class EditableTranslator : ITranslator {
    private readonly Dictionary<string, Catalog> catalogs;
    /// <summary>
    /// Starts as Translator.EnglishLanguage and cannot become null, because the setter throws on
    /// null.
    /// </summary>
    private CultureInfo currentLanguage;

    public EditableTranslator() {
      catalogs = new Dictionary<string, Catalog>(Translator.CatalogNameComparer);
      currentLanguage = Translator.EnglishLanguage;
    }

    public CultureInfo CurrentLanguage {
      get { return currentLanguage; }
      set {
        if (value.NullReference()) {
          throw new ArgumentNullException().StoreFileLine();
        }

        // Assigning a language that LanguageComparer finds equal to the current one changes
        // nothing and raises no event.
        if (!Translator.LanguageComparer.Equals(currentLanguage, value)) {
          currentLanguage = value;

          // The handlers are copied to a local so that the null check and the invocation use the
          // same delegate.
          var handlers = LanguageChanged;
          if (handlers.NotNullReference()) {
            UI.Invoke(() => { handlers(this, EventArgs.Empty); });
          }
        }
      }
    }

    public event EventHandler LanguageChanged;

    IEnumerable<ICatalog> ITranslator.Catalogs { get { return Catalogs; } }

    /// <summary>
    /// Built on each access as the duplicate-free union of every catalog's languages, sorted by
    /// English name ignoring case, with English moved to the front if it is present. For example,
    /// German, English and French come out as English, French, German.
    /// </summary>
    public IEnumerable<CultureInfo> Languages {
      get {
        HashSet<CultureInfo> data = new HashSet<CultureInfo>(Translator.LanguageComparer);
        foreach (var catalog in Catalogs) {
          foreach (var language in catalog.Languages) {
            data.Add(language);
          }
        }

        List<CultureInfo> sortedLanguages = data.ToList();
        sortedLanguages.Sort((x, y) => { return String.Compare(x.EnglishName, y.EnglishName, StringComparison.InvariantCultureIgnoreCase); });

        int index = -1;
        for (int i = 0; i < sortedLanguages.Count; i++) {
          if (Translator.LanguageComparer.Equals(sortedLanguages[i], Translator.EnglishLanguage)) {
            index = i;
            break;
          }
        }

        if (index != -1) {
          sortedLanguages.RemoveAt(index);
          // Inserts Translator.EnglishLanguage itself rather than the removed instance, which only
          // matched it by LCID.
          sortedLanguages.Insert(0, Translator.EnglishLanguage);
        }

        return sortedLanguages;
      }
    }

    public TranslationResult Find(string catalog, string key, out string translation, CultureInfo language = null, bool checkEnglish = true) {
      if (language.NullReference()) {
        language = CurrentLanguage;
      }

      Catalog match;
      if (catalogs.TryGetValue(catalog, out match)) {
        return match.Find(key, out translation, language, checkEnglish);
      }

      // For an unknown catalog, translation receives a readable placeholder and the result is
      // None. For example, key "Title" in catalog "Main" for de-DE gives "Title not found (in
      // Main.de-DE)".
      translation = SafeString.InvariantFormat("{0} not found (in {1}.{2})", key, catalog, language.Name);
      return TranslationResult.None;
    }

    public string GetText(string catalog, string key, CultureInfo language = null, bool checkEnglish = true) {
      string text;
      // The result is dropped, so callers get whatever Find wrote, including the placeholder when
      // the catalog is missing.
      Find(catalog, key, out text, language, checkEnglish);
      return text;
    }

    public IEnumerable<Catalog> Catalogs { get { return catalogs.Values; } }

    /// <summary>
    /// Creates and registers a catalog on first use; later calls with a name equal under
    /// CatalogNameComparer return the same instance.
    /// </summary>
    public Catalog AddOrGetCatalog(string name) {
      Catalog result;

      if (!catalogs.TryGetValue(name, out result)) {
        result = new Catalog(name);
        catalogs.Add(name, result);
      }

      return result;
    }

    public void SetTranslation(string catalog, string key, string translation, CultureInfo language = null) {
      if (language.NullReference()) {
        language = CurrentLanguage;
      }

      AddOrGetCatalog(catalog).SetTranslation(key, translation, language);
    }

    /// <summary>
    /// With updateOnly set, every incoming catalog and key is checked first, and ArgumentException
    /// is thrown before anything is copied, so a rejected call leaves this translator unchanged.
    /// Next, for each incoming catalog, key and language (minus English when skipEnglish is set),
    /// only entries whose lookup with checkEnglish false reports Translated are copied.
    /// </summary>
    public void AddTranslations(ITranslator translator, bool skipEnglish, bool updateOnly) {
      Ensure.That(translator).NotNull();

      if (updateOnly) {
        foreach (var translatedCatalog in translator.Catalogs) {
          Catalog catalog = Catalogs.FirstOrDefault(c => Translator.CatalogNameComparer.Equals(c.Name, translatedCatalog.Name));
          if (catalog.NullReference()) {
            throw new ArgumentException("New catalog found among translations to be added, and adding is disabled!")
              .Store("catalogName", translatedCatalog.Name);
          }

          HashSet<string> translationKeys = new HashSet<string>(catalog.Keys, Translator.KeyComparer);
          foreach (var translationKey in translatedCatalog.Keys) {
            if (!translationKeys.Contains(translationKey)) {
              throw new ArgumentException("New key found among translations to be added, and adding is disabled!")
                .Store("catalogName", translatedCatalog.Name)
                .Store("translationKey", translationKey);
            }
          }
        }
      }

      // Source languages are collected once into a set keyed by LanguageComparer, so a language
      // listed twice is copied only once.
      HashSet<CultureInfo> datasetLanguages = new HashSet<CultureInfo>(translator.Languages, Translator.LanguageComparer);
      if (skipEnglish) {
        datasetLanguages.Remove(Translator.EnglishLanguage);
      }

      foreach (var catalog in translator.Catalogs) {
        foreach (var key in catalog.Keys) {
          foreach (var language in datasetLanguages) {
            string translation;
            if (catalog.Find(key, out translation, language, checkEnglish: false) == TranslationResult.Translated) {
              SetTranslation(catalog.Name, key, translation, language);
            }
          }
        }
      }
    }
  }

  internal class LanguageComparer : IEqualityComparer<CultureInfo> {
    internal static readonly LanguageComparer Default = new LanguageComparer();

    public bool Equals(CultureInfo x, CultureInfo y) {
      // Covers the same instance, and also both arguments being null.
      if (x == y) return true;

      if (x.NullReference()) {
        return false;
      }

      // Two distinct, non-null cultures are equal exactly when their LCIDs match.
      return x.LCID == y.LCID;
    }

    public int GetHashCode(CultureInfo obj) {
      if (obj.NullReference()) {
        return 0;
      }

      return obj.GetHashCode();
    }
  }
}
