/*
 * Writes an EditableTranslator's contents to a directory as XML files. It produces one
 * languages.xml that lists every language name, plus one .lang file for each catalog and language
 * pair that has translations. SaveAll creates the directory if needed and deletes every existing
 * *.lang file first, so a pair that is now empty leaves no old file behind. It then calls
 * SaveLanguages once and SaveTranslations for each language and catalog. Both writers use the same
 * layout: a root "a" element with each entry as an "o" element, whose children carry their values
 * in "v" attributes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using Mechanical.Conditions;

namespace Zennorio.Translation {
  internal static class BrabeLorv5Format {
    public static void SaveAll(EditableTranslator translator, string directory) {
      Ensure.That(translator).NotNull();

      if (!Directory.Exists(directory)) {
        Directory.CreateDirectory(directory);
      }

      // Only *.lang files are removed here; languages.xml is not deleted, because SaveLanguages
      // overwrites it.
      foreach (String file in Directory.GetFiles(directory, "*.lang")) {
        File.Delete(file);
      }

      SaveLanguages(translator, directory);

      foreach (var language in translator.Languages) {
        foreach (var catalog in translator.Catalogs) {
          SaveTranslations(directory, catalog, language);
        }
      }
    }

    private static void SaveLanguages(EditableTranslator translator, string directory) {
      using (StreamWriter stream = new StreamWriter(Path.Combine(directory, "languages.xml"), false, Encoding.UTF8)) {
        using (XmlTextWriter writer = new XmlTextWriter(stream)) {
          stream.NewLine = "\r\n";

          writer.Formatting = Formatting.Indented;
          writer.WriteStartDocument();

          writer.WriteStartElement("a");
          writer.WriteAttributeString("t", "o");
          foreach (var language in translator.Languages) {
            writer.WriteStartElement("o");
            writer.WriteStartElement("Code");
            writer.WriteAttributeString("t", "s");
            writer.WriteAttributeString("v", language.Name);
            writer.WriteEndElement();
            // WriteFullEndElement writes an explicit closing tag even when the element has no
            // content, unlike WriteEndElement.
            writer.WriteFullEndElement();
          }
          writer.WriteFullEndElement();
        }
      }
    }

    private static void SaveTranslations(string directory, Catalog catalog, CultureInfo language) {
      // An empty dictionary writes no file. Since SaveAll has already deleted the old .lang files,
      // a catalog with nothing for this language ends up with no file on disk.
      Dictionary<string, string> translations = catalog.AddOrGetTranslations(language);
      if (translations.Count != 0) {
        // The file name is catalog name, dot, language name, then ".lang". For example, catalog
        // "Main" with language "de-DE" gives "Main.de-DE.lang".
        using (StreamWriter stream = new StreamWriter(Path.Combine(directory, catalog.Name + "." + language.Name + ".lang"), false, Encoding.UTF8)) {
          using (XmlTextWriter writer = new XmlTextWriter(stream)) {
            stream.NewLine = "\r\n";

            writer.Formatting = Formatting.Indented;
            writer.WriteStartDocument();

            writer.WriteStartElement("a");
            writer.WriteAttributeString("t", "o");
            List<KeyValuePair<string, string>> sortedTranslations = new List<KeyValuePair<string, string>>(translations.Count);
            sortedTranslations.AddRange(translations);
            // Sorting by Translator.KeyComparer fixes the key order in the file whatever order the
            // dictionary enumerates in, so saving the same data twice gives the same output.
            sortedTranslations.Sort((x, y) => { return Translator.KeyComparer.Compare(x.Key, y.Key); });

            foreach (var translation in sortedTranslations) {
              writer.WriteStartElement("o");
              writer.WriteStartElement("Key");
              writer.WriteAttributeString("t", "s");
              writer.WriteAttributeString("v", translation.Key);
              writer.WriteEndElement();
              writer.WriteStartElement("Text");
              writer.WriteAttributeString("t", "s");
              writer.WriteAttributeString("v", translation.Value);
              writer.WriteEndElement();
              writer.WriteFullEndElement();
            }
            writer.WriteFullEndElement();
          }
        }
      }
    }
  }
}
