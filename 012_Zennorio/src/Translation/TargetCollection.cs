/*
 * List of translation targets tied to one ITranslator. On each LanguageChanged, every target is
 * looked up again in the translator's current language and handed the result. Adding a null or an
 * already-stored target throws. Disposal, whether explicit or through the finalizer, unsubscribes
 * from LanguageChanged and runs its hooks at most once, under a lock.
 */
using System;
using Mechanical.Conditions;
using Mechanical.Core;

namespace Zennorio.Translation {
  internal class TargetCollection : Mechanical.Collections.List.Wrapper<ITranslationTarget>, IDisposableObject {
    private readonly ITranslator translator;
    private bool isDisposed;
    private readonly object disposeLock = new object();

    public TargetCollection(ITranslator translator) {
      Ensure.That(translator).NotNull();

      this.translator = translator;
      // While subscribed, the translator holds a reference to this collection through the event
      // until Dispose removes it.
      this.translator.LanguageChanged += OnLanguageChanged;
    }

    public bool IsDisposed { get { return isDisposed; } }

    ~TargetCollection() {
      Dispose(false);
    }

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void OnDisposing(bool disposing) { }
    protected virtual void OnDispose(bool disposing) {
      translator.LanguageChanged -= OnLanguageChanged;
    }

    private void Dispose(bool disposing) {
      // The outer check skips the lock once disposed; the inner check stops two threads that both
      // passed the outer one from running the hooks twice.
      if (!isDisposed) {
        lock (disposeLock) {
          if (!isDisposed) {
            OnDisposing(disposing);
            OnDispose(disposing);
            isDisposed = true;
          }
        }
      }
    }

    private void OnLanguageChanged(object sender, EventArgs e) {
      UpdateTargets();
    }

    protected override void OnAdding(int index, ITranslationTarget item) {
      if (item.NullReference()) {
        throw new ArgumentNullException("item").StoreFileLine();
      }
      // Contains uses the item's equality, so the same target instance cannot be registered twice.
      if (Contains(item)) {
        throw new ArgumentException("Item already stored!")
          .Store("item", item);
      }

      base.OnAdding(index, item);
    }

    /// <summary>
    /// Adding a target does not fetch its text; it only receives one on the next LanguageChanged or
    /// an explicit call here. Find is called without a language, so the translator's current
    /// language and default English check apply.
    /// </summary>
    public void UpdateTargets() {
      foreach (var target in this) {
        string translation;
        TranslationResult result = translator.Find(target.Catalog, target.Key, out translation);
        target.OnTranslationChanged(result, translation);
      }
    }
  }
}
