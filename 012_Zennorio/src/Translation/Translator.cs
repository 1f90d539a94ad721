/*
 * Shared defaults and rules for the translation code. EnglishLanguage is en-US, one DataStore
 * comparer serves for both keys and catalog names, and language equality uses
 * LanguageComparer.Default. A key or catalog name is valid exactly when DataStore.IsValidName
 * accepts it.
 */
using System.Collections.Generic;
using System.Globalization;
using Mechanical.DataStores;

namespace Zennorio.Translation {
  internal static class Translator {
    public static readonly CultureInfo EnglishLanguage = CultureInfo.GetCultureInfo("en-US");
    public static readonly DataStore.NameAndPathComparer KeyComparer = DataStore.Comparer;
    public static readonly IEqualityComparer<CultureInfo> LanguageComparer = Zennorio.Translation.LanguageComparer.Default;
    public static readonly DataStore.NameAndPathComparer CatalogNameComparer = DataStore.Comparer;

    public static bool IsValidKey(string key) {
      return DataStore.IsValidName(key);
    }

    public static bool IsValidCatalogName(string catalog) {
      return DataStore.IsValidName(catalog);
    }
  }
}
