using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Zennorio.Translation3 {
	/// <summary>
	/// A key-value collection of translations for a specific language.
	/// It is created once when loading the localized labels.
	/// An eventual merge creates a new dictionary, with data from both sources (the original data is not lost)
	/// </summary>
	internal class TranslationDictionary : ReadOnlyDictionary<TranslationDictionary.CategoryKeyPair, string> {
		/// <summary>
		/// Category and key match case-sensitively, so "Save" and "save" are different entries.
		/// Writes go through the wrapped Dictionary, so the instance is read-only only to outside
		/// callers.
		/// </summary>
		public static readonly StringComparer CategoryKeyComparer = StringComparer.Ordinal;

		public readonly struct CategoryKeyPair : IEquatable<CategoryKeyPair> {
			public CategoryKeyPair(string category, string key) {
				// An empty category is stored as null, so "" and null name the same entry.
				if (String.IsNullOrEmpty(category)) {
					this.Category = null;
				} else {
					this.Category = category;
				}

				// The key must be non-empty; every lookup and Add throws ArgumentException
				// otherwise.
				if (String.IsNullOrEmpty(key)) {
					throw new ArgumentException("Invalid key!");
				}

				this.Key = key;
			}

			public string Category { get; }
			public string Key { get; }

			public override string ToString() {
				return Category + "." + Key;
			}

			public bool Equals(CategoryKeyPair other) {
				return CategoryKeyComparer.Equals(this.Category, other.Category)
					&& CategoryKeyComparer.Equals(this.Key, other.Key);
			}
			public override bool Equals(object obj) {
				if (obj is CategoryKeyPair pair) {
					return this.Equals(pair);
				}
				return false;
			}
			/// <summary>
			/// With no category only the key is hashed. Equal pairs still hash alike because an
			/// empty category is normalised to null.
			/// </summary>
			public override int GetHashCode() {
				if (this.Category is null) {
					return CategoryKeyComparer.GetHashCode(Key);
				} else {
					return CategoryKeyComparer.GetHashCode(this.Category)
						^ CategoryKeyComparer.GetHashCode(this.Key);
				}
			}

			public static bool operator ==(CategoryKeyPair p1, CategoryKeyPair p2) => p1.Equals(p2);
			public static bool operator !=(CategoryKeyPair p1, CategoryKeyPair p2) => !(p1 == p2);

		}

		public TranslationDictionary(CultureInfo language) : base(new Dictionary<CategoryKeyPair, string>()) {
			this.Language = language ?? throw new ArgumentNullException(nameof(language));
		}

		/// <summary>
		/// The target language of the translations
		/// </summary>
		public CultureInfo Language { get; }

		/// <summary>
		/// Attempts to find the given key in the given category. 
		/// </summary>
		public bool TryGet(string category, string key, out string translation) {
			CategoryKeyPair findPair = new CategoryKeyPair(category, key);
			return this.TryGetValue(findPair, out translation);
		}

		/// <inheritdoc cref="TryGet(string, string, out string)"/>
		public bool TryGet(string key, out string translation) {
			return TryGet(null, key, out translation);
		}

		/// <summary>
		/// Checks whether a translation exists for the given category and key.
		/// </summary>
		public bool ContainsKey(string category, string key) {
			return TryGet(category, key, out string translation);
		}

		/// <inheritdoc cref="ContainsKey(string, string)"/>
		public bool ContainsKey(string key) {
			return TryGet(null, key, out string translation);
		}

		/// <summary>
		/// Returns the translation for the given category and key
		/// If it is not found, returns category.key if returnCatKeyIfMissing parameter is true,
		/// or null (the default string value) if the parameter is false
		/// </summary>
		public string this[string category, string key, bool returnCatKeyIfMissing = true] {
			get {
				CategoryKeyPair findPair = new CategoryKeyPair(category, key);
				if (this.TryGetValue(findPair, out string translation)) {
					return translation;
				} else {
					// A missing entry comes back as "category.key", for example "Menu.Save", or
					// ".Save" when there is no category.
					return returnCatKeyIfMissing ? findPair.ToString() : null;
				}
			}
		}

		/// <inheritdoc cref="this[string, string, bool]"/>
		public string this[string key, bool returnKeyIfMissing = true] {
			get {
				return this[null, key, returnKeyIfMissing];
			}
		}

		/// <summary>
		/// Adds a new translation to this dictionary.
		/// This method is used while reading the text file.
		/// </summary>
		public void Add(string category, string key, string translation) {
			// Null, empty or whitespace-only texts are refused, and a repeated category and key
			// makes Dictionary.Add throw.
			if (string.IsNullOrWhiteSpace(translation)) {
				throw new ArgumentException("Invalid translation!");
			}

			CategoryKeyPair categoryKeyPair = new CategoryKeyPair(category, key);
			this.Dictionary.Add(categoryKeyPair, translation);
		}

		/// <inheritdoc cref="Add(string, string, string)"/>
		public void Add(string key, string translation) {
			this.Add(null, key, translation);
		}

		/// <summary>
		/// Merges this set of translations, together with another set of translations (possibly a set of fallback translations).
		/// This method does not change this instance, but creates a new dictionary.
		/// </summary>
		public TranslationDictionary WithFallback(TranslationDictionary fallbackTranslations) {
			if (fallbackTranslations == null) {
				throw new ArgumentNullException(nameof(fallbackTranslations));
			}

			// The copy carries this dictionary's language, not the fallback's.
			TranslationDictionary dictionary = new TranslationDictionary(this.Language);

			foreach (var pair in this) {
				dictionary.Dictionary.Add(pair.Key, pair.Value);
			}

			// Entries of this instance win; the fallback only fills keys missing here.
			foreach (var pair in fallbackTranslations) {
				if (!dictionary.ContainsKey(pair.Key)) {
					dictionary.Dictionary.Add(pair.Key, pair.Value);
				}
			}

			return dictionary;
		}

		/// <summary>
		/// Sets the Text parameter of the given control to the translation of the given translationKey
		/// The translationKey is the given one, or (if not specified) the control name
		/// If no translation found, the control text is set to category.translationKey
		/// </summary>
		public void Set(Control control, string category = null, string key = null, string suffix = null) {
			if (control is null) {
				throw new ArgumentNullException(nameof(control));
			}

			// The control name is used when no key is given.
			string translationKey = key ?? control.Name
				?? throw new ArgumentException("Unable to determine translation key!");

			// The suffix is appended even to the missing-entry text, so "Menu.Save" plus ":" gives
			// "Menu.Save:". A null suffix adds nothing.
			string text = this[category, translationKey, true] + suffix;
			control.Text = text;
		}

		/// <inheritdoc cref="Set(Control, string, string, string)"/>
		public void Set(ToolStripItem control, string category = null, string key = null, string suffix = null) {
			if (control is null) {
				throw new ArgumentNullException(nameof(control));
			}

			string translationKey = key ?? control.Name
				?? throw new ArgumentException("Unable to determine translation key!");

			// As for controls, the suffix also follows a missing-entry text.
			string text = this[category, translationKey, true] + suffix;
			control.Text = text;
		}
	}
}
