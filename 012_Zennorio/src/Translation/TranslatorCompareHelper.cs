/*
 * Compares strings using the culture of a translator's current language, with CompareOptions fixed
 * at construction. The constructor stores the current CompareInfo immediately and then subscribes,
 * so each LanguageChanged swaps in the new language's CompareInfo. Compare and Equals always use
 * the last one stored.
 */
using System;
using System.Globalization;
using System.Threading;
using Mechanical.Conditions;

namespace Zennorio.Translation {
  internal class TranslatorCompareHelper {
    private readonly ITranslator translator;
    private readonly CompareOptions options;

    private CompareInfo compareInfo;

    public TranslatorCompareHelper(ITranslator translator, bool ignoreCase)
      : this(translator, ignoreCase ? CompareOptions.IgnoreCase : CompareOptions.None) { }

    public TranslatorCompareHelper(ITranslator translator, CompareOptions options) {
      Ensure.That(translator).NotNull();

      this.translator = translator;
      this.options = options;

      OnLanguageChanged(this.translator, EventArgs.Empty);
      this.translator.LanguageChanged += OnLanguageChanged;
    }

    private void OnLanguageChanged(object sender, EventArgs e) {
      // Interlocked.Exchange replaces the reference atomically, so a concurrent Compare sees
      // either the old CompareInfo or the new one.
      Interlocked.Exchange(ref compareInfo, translator.CurrentLanguage.CompareInfo);
    }

    public int Compare(string x, string y) {
      return compareInfo.Compare(x, y, options);
    }

    public bool Equals(string x, string y) {
      // Equality means Compare returns 0; with ignoreCase set, for example, "abc" and "ABC" are
      // equal.
      return Compare(x, y) == 0;
    }
  }
}
