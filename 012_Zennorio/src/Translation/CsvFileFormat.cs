/*
 * Reads and writes all catalogs of an EditableTranslator as one CSV table. The first two columns
 * are the catalog name and the key, followed by one column per language named by its culture name.
 * Saving writes rows sorted by catalog and then by key, leaving cells empty where a language has
 * no translation of its own. Loading parses the header into cultures, skips blank cells, and
 * builds a new translator whose current language is English when an English column exists.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

using Mechanical.Core;
using Mechanical.Collections;
using Mechanical.Conditions;
using Mechanical.FileFormats;
using Mechanical.IO;
using System.Text;

namespace Zennorio.Translation
{
    internal static class CsvFileFormat
    {
        private const string CatalogColumnHeader = "Catalog";
        private const string KeyColumnHeader = "Key";

        /// <summary>
        /// With allowEnglishInFirstColumn, the first language column falls back to English. All
        /// other columns hold only translations made for that exact language.
        /// </summary>
        private static void SaveTo(Stream fileStream, CsvFormat csvFormat, EditableTranslator translator, CultureInfo[] languages, bool allowEnglishInFirstColumn)
        {
            Ensure.That(fileStream).NotNull();
            Ensure.That(csvFormat).NotNull();
            Ensure.That(translator).NotNull();
            Ensure.That(languages).NotNullEmptyOrSparse();

            using (var writer = new CsvWriter(fileStream.ToTextWriter(Encoding.UTF8, csvFormat.NewLine), csvFormat))
            {
                // Write column names
                writer.Write(CatalogColumnHeader);
                writer.Write(KeyColumnHeader);

                // The culture's ToString gives its name, which LoadFrom turns back into a
                // CultureInfo.
                foreach (var language in languages)
                    writer.Write(language.ToString());

                writer.WriteLine();

                // Write translations
                var catalogs = translator.Catalogs.ToList();
                // Sorting catalogs and keys with Translator's comparers keeps the row order stable
                // from one save to the next.
                catalogs.Sort((x, y) => Translator.CatalogNameComparer.Compare(x.Name, y.Name));

                foreach (var catalog in catalogs)
                {
                    var keys = catalog.Keys.ToList();
                    keys.Sort((x, y) => Translator.KeyComparer.Compare(x, y));

                    foreach (var key in keys)
                    {
                        string translation;

                        writer.Write(catalog.Name);
                        writer.Write(key);

                        for (int i = 0; i < languages.Length; i++)
                        {
                            // For example, when saving from German to French, a key that has only
                            // an English "Save" gets "Save" in the German column and an empty
                            // French cell.
                            if ((i == 0 && allowEnglishInFirstColumn))
                            {
                                if (catalog.Find(key, out translation, languages[i], true) != TranslationResult.None)
                                    writer.Write(translation);
                                else
                                    writer.Write();
                            }
                            else
                            {
                                if (catalog.Find(key, out translation, languages[i], false) == TranslationResult.Translated)
                                    writer.Write(translation);
                                else
                                    writer.Write();
                            }
                        }

                        writer.WriteLine();
                    }
                }
            }
        }

        /// <summary>
        /// Save all catalogs and all languages.
        /// </summary>
        public static void SaveTo(Stream fileStream, CsvFormat csvFormat, EditableTranslator translator)
        {
            Ensure.That(translator).NotNull();

            var languages = translator.Languages.ToArray();
            SaveTo(fileStream, csvFormat, translator, languages, false);
        }

        /// <summary>
        /// Save given catalogs and given languages.
        /// </summary>
        public static void SaveTo(Stream fileStream, CsvFormat csvFormat, EditableTranslator translator, CultureInfo fromLanguage, CultureInfo toLanguage)
        {
            // The source language column is filled from English where it lacks its own text, so
            // the translation target column has something to translate from.
            var languages = new[] { fromLanguage, toLanguage };
            SaveTo(fileStream, csvFormat, translator, languages, true);
        }

        public static EditableTranslator LoadFrom(ITextReader textReader, CsvFormat csvFormat)
        {
            using (var csvReader = new CsvReader(textReader, csvFormat))
            {
                // Read and parse column names
                csvReader.Read();

                // At least a catalog column, a key column and one language column are required.
                // The first two headers are compared ordinally, ignoring case.
                if (csvReader.Record.Count < 3)
                    throw new FormatException("Invalid number of columns!").Store("columnHeaders", csvReader.Record);

                if (!csvReader.Record[0].Equals(CsvFileFormat.CatalogColumnHeader, CompareOptions.OrdinalIgnoreCase)
                    || !csvReader.Record[1].Equals(CsvFileFormat.KeyColumnHeader, CompareOptions.OrdinalIgnoreCase))
                    throw new FormatException("The catalog or key column headers could not be found!").Store("columnHeaders", csvReader.Record);

                var languages = new CultureInfo[csvReader.Record.Count - 2];

                for (int i = 0; i < languages.Length; i++)
                {
                    var languageName = csvReader.Record[i + 2].ToString();
                    try
                    {
                        // An unknown culture name makes GetCultureInfo throw. The name is attached
                        // to the exception before it is rethrown.
                        languages[i] = CultureInfo.GetCultureInfo(languageName);
                    }
                    catch (Exception ex)
                    {
                        ex.Store("languageName", languageName);
                        throw;
                    }
                }

                var newTranslator = new EditableTranslator();
                // The current language becomes English if any column is English, and otherwise the
                // first column's language.
                var firstIsEnglish = languages.FirstOrDefault(l => Translator.LanguageComparer.Equals(l, Translator.EnglishLanguage)).NotNullReference();
                newTranslator.CurrentLanguage = firstIsEnglish ? Translator.EnglishLanguage : languages[0];

                // Read and parse translations
                while (csvReader.Read())
                {
                    var catalog = csvReader.Record[0].ToString();
                    var key = csvReader.Record[1].ToString();

                    for (int i = 0; i < languages.Length; i++)
                    {
                        // Empty or whitespace-only cells are skipped, so they add no translation.
                        if(!csvReader.Record[i + 2].NullOrWhiteSpace)
                        {
                            var translation = csvReader.Record[i + 2].ToString();
                            newTranslator.SetTranslation(catalog, key, translation, languages[i]);
                        }
                    }
                }

                // Every column's language is registered on the first catalog, so that catalog
                // lists every language even if its column had no values.
                languages.ToList().ForEach(l => newTranslator.Catalogs.First().AddOrGetTranslations(l));

                return newTranslator;
            }
        }
    }
}
