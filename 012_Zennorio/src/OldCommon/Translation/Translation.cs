/*
 * Declares the older translation contract. Catalogs map keys to texts per language; a translator
 * holds the current language and finds catalogs by name; entries are updated with a Result and
 * their text.
 */
using System.Collections.Generic;
using System.Globalization;
using Zennorio.ArborSonic3D.Utils.Collections;
using System;

namespace Zennorio.OldCommon.Translation
{
    /// <summary>
    /// This ICatalog is separate from the one in Zennorio.Translation, which has different members.
    /// Importing both namespaces makes the name ambiguous.
    /// </summary>
    public interface ICatalog
    {
        string Name { get; }
        string[] AllKeys { get; }
        string GetText(string key);
        string GetTextWithFallback(string key, CultureInfo language);
        string GetTextWithoutFallback(string key, CultureInfo language);
        /// <summary>
        /// These overloads report the outcome as a Result and return the text through an out
        /// parameter instead of as the return value.
        /// </summary>
        Result GetText(string key, out string text);
        Result GetText(string key, CultureInfo language, out string text);
        ICollection<IEntry> Entries { get; }
        void Clear();
        void Add(IEntry entry);
        void Remove(IEntry entry);
        void UpdateAll();
    }

    public interface IEntry
    {
        string Key { get; }
        void Update(Result type, string text);
    }

    internal interface ITranslatable
    {
        void SetupTranslation(ITranslator translator);
        void TeardownTranslation();
    }

    public interface ITranslator
    {
        /// <summary>
        /// The available languages come as an observable read-only list, so changes to it can be
        /// followed.
        /// </summary>
        IObservableReadOnlyList<CultureInfo> Languages { get; }
        CultureInfo Language { get; set; }
        event EventHandler LanguageChanging;
        event EventHandler LanguageChanged;
        bool TryGetCatalog(string name, out ICatalog catalog);
        ICatalog GetCatalog(string name);
        bool ThrowOnFail { get; set; }
        /// <summary>
        /// fallback defaults to true, so a plain Get allows fallback text; the Result overload
        /// distinguishes FallbackToDefault from Translated.
        /// </summary>
        string Get(string catalog, string key, bool fallback = true);
        Result Get(string catalog, string key, out string translation, bool fallback = true);
    }

    public enum Result
    {
        Translated,
        FallbackToDefault,
        NotFound
    }
}
