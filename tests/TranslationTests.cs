/*
 * Tests here that change the translator's language do so under one lock and reset it to English
 * afterwards, so the next test starts from a known language. The catalog test reads
 * translations.csv itself. It takes the first row as the header of language names and each later
 * row as catalog, key and texts, and checks every offered language against the en-US column. The
 * taxonomy tests use the embedded database, and the recent-list test uses its own settings file in
 * the temp folder.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Mechanical.FileFormats;
using Mechanical.IO;
using Xunit;
using Zennorio.OldCommon;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;
using Zennorio.Taxonomy2;

namespace Zennorio.Tests
{
    // The translator over the embedded translations.csv, the taxonomy search and the recent species list.
    public class TranslationTests
    {
        /// <summary>
        /// GetCultureInfo returns cached read-only cultures, so these fields can be shared by all
        /// tests.
        /// </summary>
        static readonly CultureInfo English = CultureInfo.GetCultureInfo("en-US");
        static readonly CultureInfo German = CultureInfo.GetCultureInfo("de-DE");
        static readonly CultureInfo Hungarian = CultureInfo.GetCultureInfo("hu-HU");

        /// <summary>
        /// The language is process-wide state, and this lock keeps the tests that set it from
        /// interleaving.
        /// </summary>
        static readonly object shared = new object();

        // The texts that callers format, with the number of values they pass.
        static readonly (string Catalog, string Key, int Values)[] FormattedTexts = {
            ("EvaluationPanel", "SafetyFactor_Label", 1), ("ProjectController", "CloseModifiedProject_Question", 1),
            ("VelocityPanel", "MinLineVelocityWarning_Label", 1), ("EvaluationPanel", "ImageEditorExport_Name", 1),
            ("ProjectController", "NewLayer_Name", 1), ("ImageContainer", "ImageImport_Failed_MsgText", 1),
            ("ImageContainer", "ImageExport_Failed_MsgText", 1), ("ImageContainer", "ImageOverwrite_Confirm_Text", 1),
            ("ImageContainer", "ImageRemove_Confirm_Text", 1), ("RowBasedTimeContentEditor", "RemoveAllRows_Message", 1),
            ("RowBasedTimeContentEditor", "RemoveSelectedRows_Message", 1), ("AppMainForm", "ForeignFileFormat_Message", 3),
            ("AppMainForm", "ZipRecovery_Question", 1), ("AppMainForm", "ZipRecovery_Failed", 1), ("AppMainForm", "OpenError_Message", 2) };

        [Fact]
        public void CatalogEntryInEveryOfferedLanguageWithFallbacks()
        {
            var translator = TestApp.Translator;
            lock (shared)
            {
                try
                {
                    translator.Language = English;
                    Assert.Equal("Cancel", translator.Get("Common", "Cancel"));

                    translator.Language = Hungarian;
                    Assert.Equal("Mégse", translator.Get("Common", "Cancel"));

                    // every language offered has its own text for each English one, with the same placeholders
                    var rows = new System.Collections.Generic.List<string[]>();
                    // The resource name is the root namespace plus the file name. If the resource
                    // is missing, the stream is null and StreamReader throws.
                    using (var stream = typeof(Translator).Assembly.GetManifestResourceStream("Zennorio.translations.csv"))
                    using (var csv = new CsvReader(new StreamReader(stream, Encoding.UTF8).ToTextReader(), CsvFormat.International))
                        while (csv.Read())
                            rows.Add(Enumerable.Range(0, csv.Record.Count).Select(i => csv.Record[i].ToString()).ToArray());
                    // rows[0] is the header of column names, so Array.IndexOf finds each
                    // language's column by its Name, for example hu-HU.
                    foreach (var row in rows.Skip(1))
                        foreach (var language in translator.Languages)
                        {
                            // ElementAtOrDefault turns a missing column (IndexOf gives -1) or a
                            // short row into null. The next assertion then reports the gap with
                            // the catalog and key from columns 0 and 1.
                            string own = row.ElementAtOrDefault(Array.IndexOf(rows[0], language.Name));
                            Assert.False(string.IsNullOrWhiteSpace(own), language.Name + " lacks " + row[0] + "." + row[1]);
                            // Compares sorted distinct placeholder sets: order and repeats may
                            // differ, but if English has {0} and {1}, so must every translation.
                            Assert.Equal(Placeholders(row[Array.IndexOf(rows[0], "en-US")]), Placeholders(own));
                        }
                    // the formatted texts show every value their callers pass
                    foreach (var language in translator.Languages)
                    {
                        translator.Language = language;
                        foreach (var (catalog, key, values) in FormattedTexts)
                        {
                            // Each value is a distinct marker such as <value0>. The check fails if
                            // a translation drops a placeholder, and string.Format throws if a
                            // translation uses an index beyond the values passed.
                            var args = Enumerable.Range(0, values).Select(i => (object)("<value" + i + ">")).ToArray();
                            string shown = string.Format(translator.Get(catalog, key), args);
                            Assert.All(args, a => Assert.Contains((string)a, shown));
                        }
                    }

                    // a language not offered: the English text
                    translator.Language = German;
                    Assert.Equal("Invalid layer heights", translator.Get("ProjectController", "InvalidLayerHeights_Title"));
                    // unknown key: null from Get, a not-found text from the catalog
                    Assert.Null(translator.Get("Common", "NoSuchKey"));
                    Assert.Equal(Result.NotFound, translator.GetCatalog("Common").GetText("NoSuchKey", out string text));
                    Assert.Equal("Key \"NoSuchKey\" not found.", text);
                }
                finally
                {
                    // Restores English even when an assertion fails, so later tests start from the
                    // known language.
                    translator.Language = English;
                }
            }
        }

        /// <summary>
        /// Turns a text such as "{1} of {0}, {1}" into [{0}, {1}]. Both sides are sorted the same
        /// way, so {10} sorting before {2} does not matter.
        /// </summary>
        static string[] Placeholders(string text) => Regex.Matches(text, @"\{\d+\}").Cast<Match>().Select(m => m.Value).Distinct().OrderBy(p => p).ToArray();

        [Fact]
        public void LanguageChangeRelabelsEntryGroupControl()
        {
            var translator = TestApp.Translator;
            lock (shared)
            {
                translator.Language = English;
                // The control's Name, Cancel, is the key looked up in the Common catalog, and the
                // designer text is expected to be replaced.
                using (var button = new Button { Name = "Cancel", Text = "designer text" })
                {
                    var entries = new EntryGroup(translator.GetCatalog("Common"));
                    try
                    {
                        // Adding the entry sets the text from the current language at once, and
                        // the group relabels the button on each later language change.
                        entries.Add(new ControlEntry(button));
                        Assert.Equal("Cancel", button.Text);

                        translator.Language = Hungarian;
                        Assert.Equal("Mégse", button.Text);
                    }
                    finally
                    {
                        // Clearing first detaches the button before the language is reset and the
                        // button is disposed.
                        entries.Clear();
                        translator.Language = English;
                    }
                }
            }
        }

        [Fact]
        public void SpeciesSearchByPartOfNameInCurrentLanguage()
        {
            LatestTaxonomy.LoadEmbedded();
            var db = LatestTaxonomy.GetOrWaitForDB();

            // The search "stiel" matches inside the German common name Stieleiche with case
            // ignored, and only Quercus robur has such a name.
            var german = db.FindNodesMatching("stiel", German, CompareOptions.IgnoreCase).ToList();
            Assert.Equal(new[] { "Quercus robur" }, german.Select(r => r.Node.FirstLatin));
            Assert.Equal("Stieleiche", german[0].GetDisplayString(German, true, true));
            // the English common name is not searched in German, the Latin name is (ignoring the space)
            Assert.Empty(db.FindNodesMatching("pedunculate", German, CompareOptions.IgnoreCase));
            var english = db.FindNodesMatching("pedunculate", English, CompareOptions.IgnoreCase).Single();
            Assert.Equal("Pedunculate oak, English oak", english.GetDisplayString(English, true, true));
            // "QUERCUSROB" matches "Quercus robur" with case and the space ignored. Id 4 is also
            // the node the recent-list test pushes.
            Assert.Equal(4, db.FindNodesMatching("QUERCUSROB", German, CompareOptions.IgnoreCase).Single().Node.Id);
        }

        [Fact]
        public void RecentSpeciesListIsSavedToAndLoadedFromSettings()
        {
            LatestTaxonomy.LoadEmbedded();
            var db = LatestTaxonomy.Database;
            // Uses a fresh settings file per run, registered in a new Registry rather than
            // TestApp's, so the shared settings stay untouched.
            var settings = new AppSettings(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml"));
            new Registry().Register(settings);

            // as Program.Main wires it: every change is saved
            var recent = new RecentTreeSpeciesList();
            recent.ListChanged += (s, e) => RecentTreeSpeciesListHelper.Save(settings, recent);
            // Three pushes; the asserted saved value lists the last two pushed ids, most recent
            // first.
            recent.Push(db.FindNodeByLegacyName("Fagus sylvatica"));
            recent.Push(db.FindNode(4));
            recent.Push(db.FindNode(7));
            Assert.Equal("7,4", settings.ReadString("/LastUsedData/TreeContent/RecentTreeSpeciesIds", string.Empty));

            // Load keeps the ids that parse and exist (4 and 7) in their order. It reports the
            // others, 999 and x, joined by commas in failed.
            settings.Write("/LastUsedData/TreeContent/RecentTreeSpeciesIds", "4,999,x,7");
            var loaded = new RecentTreeSpeciesList();
            RecentTreeSpeciesListHelper.Load(settings, db, loaded, out string failed);
            Assert.Equal(new[] { 4, 7 }, loaded.Select(n => n.Id));
            Assert.Equal("999,x", failed);
        }
    }
}
