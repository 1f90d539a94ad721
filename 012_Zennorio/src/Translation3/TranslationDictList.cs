using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Mechanical.FileFormats;
using Mechanical.IO;

namespace Zennorio.Translation3 {
	/// <summary>
	/// The embedded translations of an assembly: one TranslationDictionary per language column of a
	/// CSV file whose columns are Catalog, Key and then one language name each (e.g. "en-US").
	/// A blank cell falls back to the English text of its row. Immutable once loaded.
	/// </summary>
	internal class TranslationDictList {
		private const string CatalogColumnHeader = "Catalog";
		private const string KeyColumnHeader = "Key";

		public static readonly CultureInfo EnglishLanguage = CultureInfo.GetCultureInfo("en-US");

		private readonly Dictionary<CultureInfo, TranslationDictionary> dicts;

		private TranslationDictList(CultureInfo[] languages, Dictionary<CultureInfo, TranslationDictionary> dicts) {
			this.SupportedLanguages = languages;
			this.dicts = dicts;
		}

		/// <summary>
		/// The language columns, in the order of the file.
		/// </summary>
		public CultureInfo[] SupportedLanguages { get; }

		/// <summary>
		/// The supported language with the same name, else one of the same two-letter language
		/// ("de-AT" gives "de-DE"), else English, else the first column. Null only without columns.
		/// </summary>
		public CultureInfo GetClosestSupportedLanguage(CultureInfo language) {
			if (language != null) {
				var sameLanguage = this.SupportedLanguages.FirstOrDefault(l => LanguageComparer.Default.Equals(l, language))
					?? this.SupportedLanguages.FirstOrDefault(l => string.Equals(l.TwoLetterISOLanguageName, language.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase));
				if (sameLanguage != null) {
					return sameLanguage;
				}
			}

			return this.SupportedLanguages.FirstOrDefault(l => LanguageComparer.Default.Equals(l, EnglishLanguage))
				?? this.SupportedLanguages.FirstOrDefault();
		}

		/// <summary>
		/// The translations of a supported language (matched by name). For another language this
		/// throws if throwIfMissing is set, and otherwise returns an empty dictionary.
		/// </summary>
		public TranslationDictionary GetDict(CultureInfo language, bool throwIfMissing) {
			if (this.dicts.TryGetValue(language, out TranslationDictionary dict)) {
				return dict;
			}

			if (throwIfMissing) {
				throw new KeyNotFoundException("Language not supported: " + language?.Name);
			}

			return new TranslationDictionary(language);
		}

		/// <summary>
		/// Reads the whole CSV file (UTF-8, comma separated). The header names are checked ignoring
		/// case; an unknown culture name, or a category and key given twice, fails the load.
		/// </summary>
		public static TranslationDictList LoadFromCSV(Stream stream) {
			if (stream == null) {
				throw new ArgumentNullException(nameof(stream));
			}

			using (var csvReader = new CsvReader(new StreamReader(stream, Encoding.UTF8).ToTextReader(), CsvFormat.International)) {
				if (!csvReader.Read()
					|| csvReader.Record.Count < 3
					|| !string.Equals(csvReader.Record[0].ToString(), CatalogColumnHeader, StringComparison.OrdinalIgnoreCase)
					|| !string.Equals(csvReader.Record[1].ToString(), KeyColumnHeader, StringComparison.OrdinalIgnoreCase)) {
					throw new FormatException("The catalog, key or language column headers could not be found!");
				}

				var languages = new CultureInfo[csvReader.Record.Count - 2];
				var ownDicts = new TranslationDictionary[languages.Length];
				for (int i = 0; i < languages.Length; i++) {
					languages[i] = CultureInfo.GetCultureInfo(csvReader.Record[i + 2].ToString());
					ownDicts[i] = new TranslationDictionary(languages[i]);
				}

				while (csvReader.Read()) {
					var category = csvReader.Record[0].ToString();
					var key = csvReader.Record[1].ToString();

					// Rows may be shorter than the header; the missing cells count as blank.
					for (int i = 0; i < languages.Length && i + 2 < csvReader.Record.Count; i++) {
						if (!csvReader.Record[i + 2].NullOrWhiteSpace) {
							ownDicts[i].Add(category, key, csvReader.Record[i + 2].ToString());
						}
					}
				}

				var english = ownDicts.FirstOrDefault(d => LanguageComparer.Default.Equals(d.Language, EnglishLanguage));
				var dicts = new Dictionary<CultureInfo, TranslationDictionary>(LanguageComparer.Default);
				foreach (var dict in ownDicts) {
					dicts.Add(dict.Language, english == null || dict == english ? dict : dict.WithFallback(english));
				}

				return new TranslationDictList(languages, dicts);
			}
		}
	}
}
