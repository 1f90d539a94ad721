/*
 * Translation target that stores the latest translated text in its own Text property and raises
 * TextChanged when a new one arrives, for code that listens to it rather than to another object's
 * property. Catalog and key are checked against the Translator rules before anything is stored.
 */
using System;
using Mechanical.Conditions;
using Mechanical.Core;

namespace Zennorio.Translation {
  internal class NotifierTarget : ITranslationTarget {
    public NotifierTarget(string catalog, string key) {
      if (!Translator.IsValidCatalogName(catalog)) {
        throw new ArgumentException("Invalid catalog name!").Store("catalog", catalog);
      }
      if (!Translator.IsValidKey(key)) {
        throw new ArgumentException("Invalid translation key!").Store("key", key);
      }

      Catalog = catalog;
      Key = key;

      // Text is empty until the first OnTranslationChanged with a result other than None.
      Text = string.Empty;
    }

    public string Text { get; private set; }
    public event EventHandler TextChanged;

    public string Catalog { get; private set; }

    public string Key { get; private set; }

    public void OnTranslationChanged(TranslationResult result, string translation) {
      // A None result leaves Text unchanged and raises no event; every other result replaces Text
      // and notifies.
      if (result != TranslationResult.None) {
        Text = translation;

        var handlers = TextChanged;
        if (handlers.NotNullReference()) {
          handlers(this, EventArgs.Empty);
        }
      }
    }
  }
}
