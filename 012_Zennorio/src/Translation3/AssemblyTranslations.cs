using System;
using System.IO;
using System.Reflection;

namespace Zennorio.Translation3 {
	/// <summary>
	/// Represents the translations of a particular assembly, for a specific language.
	/// It can be loaded at runtime, retrieved, and used to set the value of individual labels (properties) in controls.
	/// </summary>
	internal class AssemblyTranslations {
		private readonly Action<TranslationDictionary> languageChanged;
		private readonly object syncLock = new object();
		private TranslationDictionary _currentAssemblyTranslations;

		/// <summary>
		/// Loads and supports assembly translations. 
		/// The onLanguageChanged action is performed when language is changed.
		/// If no onLanguageChanged is provided, changing language doesn't do anything (refreshing the UI dictionary is still required, though).
		/// </summary>
		public AssemblyTranslations(TranslationDictList assemblyTranslations, Action<TranslationDictionary> onLanguageChanged = null) {
			// The callback is stored before SetAppLanguage runs, so it is invoked once during
			// construction with the English embedded set.
			this.AllEmbeddedTranslations = assemblyTranslations ?? throw new ArgumentNullException(nameof(assemblyTranslations));
			this.languageChanged = onLanguageChanged;
			SetAppLanguage(null);
		}

		/// <summary>
		/// Loads and supports assembly translations, embedded in this assembly. 
		/// The onLanguageChanged action is performed when language is changed.
		/// If no onLanguageChanged is provided, changing language doesn't do anything (refreshing the UI dictionary is still required, though).
		/// </summary>
		/// <param name="name">Name of the embedded resource stream providing the translations</param>
		public static AssemblyTranslations FromEmbeddedTranslations(string name, Action<TranslationDictionary> onLanguageChanged = null) {
			// This is the assembly holding this class, not the caller's. Other assemblies must use
			// the overload that takes an Assembly.
			Assembly assembly = Assembly.GetExecutingAssembly();
			return FromEmbeddedTranslations(assembly, name, onLanguageChanged: onLanguageChanged);
		}

		/// <summary>
		/// Loads and supports assembly translations, embedded in the given assembly. 
		/// The onLanguageChanged action is performed when language is changed.
		/// If no onLanguageChanged is provided, changing language doesn't do anything (refreshing the UI dictionary is still required, though).
		/// </summary>
		/// <param name="assembly">to look for the name</param>
		/// <param name="name">Name of the embedded resource stream providing the translations</param>
		public static AssemblyTranslations FromEmbeddedTranslations(Assembly assembly, string name, Action<TranslationDictionary> onLanguageChanged = null) {
			if (assembly is null) {
				throw new ArgumentNullException(nameof(assembly));
			}

			// The stream is disposed on return, so LoadFromCSV must finish reading before then.
			using (Stream stream = assembly.GetManifestResourceStream(name)) {
				return new AssemblyTranslations(TranslationDictList.LoadFromCSV(stream), onLanguageChanged: onLanguageChanged);
			}
		}

		/// <summary>
		/// The complete set of embedded translations 
		/// This is immutable, and does not change with language.
		/// </summary>
		public TranslationDictList AllEmbeddedTranslations { get; }

		/// <summary>
		/// The translations of this assembly, for current language & app translations
		/// It is thread-safe, and can be accessed by multiple threads at the same time.
		/// </summary>
		public TranslationDictionary CurrentAssemblyTranslations {
			get {
				lock (this.syncLock) {
					return this._currentAssemblyTranslations;
				}
			}
			private set {
				lock (this.syncLock) {
					this._currentAssemblyTranslations = value ?? throw new ArgumentNullException(nameof(value));
				}
			}
		}

		/// <summary>
		/// The current language, thread-safe access
		/// </summary>
		public System.Globalization.CultureInfo CurrentAssemblyLanguage => CurrentAssemblyTranslations.Language;

		/// <summary>
		/// Sets the language, then calls the languageChanged action with the new translations, merged with the app translations. 
		/// </summary>
		public void SetAppLanguage(System.Globalization.CultureInfo currentLanguage) {
			// A language on its own becomes an empty app dictionary. The result is then the
			// embedded set for the closest supported language, labelled with the requested
			// language.
			this.SetAppTranslations(currentLanguage == null ? null
				: new TranslationDictionary(currentLanguage));
		}

		/// <summary>
		/// Sets the app translations, then calls the languageChanged action with the new target language & new translations, merged with the app translations. 
		/// </summary>
		public void SetAppTranslations(TranslationDictionary currentAppTranslations) {
			// The callback runs inside the lock, so other threads reading
			// CurrentAssemblyTranslations wait until it returns. It must not wait on such a
			// thread.
			lock (this.syncLock) {
				TranslationDictionary mergedTranslations = MergeAppAndEmbeddedTranslations(currentAppTranslations, this.AllEmbeddedTranslations);
				this.CurrentAssemblyTranslations = mergedTranslations;
				this.languageChanged?.Invoke(mergedTranslations);
			}
		}

		private static TranslationDictionary MergeAppAndEmbeddedTranslations(TranslationDictionary currentAppTranslations, TranslationDictList allEmbeddedTranslations) {
			if (currentAppTranslations == null) {
				// With no app translations, the closest embedded match to English is used, and a
				// missing set does not throw here.
				var language = allEmbeddedTranslations.GetClosestSupportedLanguage(TranslationDictList.EnglishLanguage);
				return allEmbeddedTranslations.GetDict(language, throwIfMissing: false);
			} else {
				var language = allEmbeddedTranslations.GetClosestSupportedLanguage(currentAppTranslations.Language);
				// Here a missing embedded set throws. App entries win, embedded ones only fill
				// keys the app lacks, and the result keeps the app language.
				var assemblyTranslationDict = allEmbeddedTranslations.GetDict(language, throwIfMissing: true);
				return currentAppTranslations.WithFallback(assemblyTranslationDict);
			}
		}

	}
}
