using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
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
        static readonly CultureInfo English = CultureInfo.GetCultureInfo("en-US");
        static readonly CultureInfo German = CultureInfo.GetCultureInfo("de-DE");

        static readonly object shared = new object();

        [Fact]
        public void CatalogEntryInEnglishAndGermanWithFallbacks()
        {
            var translator = TestApp.Translator;
            lock (shared)
            {
                try
                {
                    translator.Language = English;
                    Assert.Equal("Cancel", translator.Get("Common", "Cancel"));

                    translator.Language = German;
                    Assert.Equal("Abbrechen", translator.Get("Common", "Cancel"));
                    // no German text: the English one
                    Assert.Equal("Invalid layer heights", translator.Get("ProjectController", "InvalidLayerHeights_Title"));
                    // unknown key: null from Get, a not-found text from the catalog
                    Assert.Null(translator.Get("Common", "NoSuchKey"));
                    Assert.Equal(Result.NotFound, translator.GetCatalog("Common").GetText("NoSuchKey", out string text));
                    Assert.Equal("Key \"NoSuchKey\" not found.", text);
                }
                finally
                {
                    translator.Language = English;
                }
            }
        }

        [Fact]
        public void LanguageChangeRelabelsEntryGroupControl()
        {
            var translator = TestApp.Translator;
            lock (shared)
            {
                translator.Language = English;
                using (var button = new Button { Name = "Cancel", Text = "designer text" })
                {
                    var entries = new EntryGroup(translator.GetCatalog("Common"));
                    try
                    {
                        entries.Add(new ControlEntry(button));
                        Assert.Equal("Cancel", button.Text);

                        translator.Language = German;
                        Assert.Equal("Abbrechen", button.Text);
                    }
                    finally
                    {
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

            var german = db.FindNodesMatching("stiel", German, CompareOptions.IgnoreCase).ToList();
            Assert.Equal(new[] { "Quercus robur" }, german.Select(r => r.Node.FirstLatin));
            Assert.Equal("Stieleiche", german[0].GetDisplayString(German, true, true));
            // the English common name is not searched in German, the Latin name is (ignoring the space)
            Assert.Empty(db.FindNodesMatching("pedunculate", German, CompareOptions.IgnoreCase));
            var english = db.FindNodesMatching("pedunculate", English, CompareOptions.IgnoreCase).Single();
            Assert.Equal("Pedunculate oak, English oak", english.GetDisplayString(English, true, true));
            Assert.Equal(4, db.FindNodesMatching("QUERCUSROB", German, CompareOptions.IgnoreCase).Single().Node.Id);
        }

        [Fact]
        public void RecentSpeciesListIsSavedToAndLoadedFromSettings()
        {
            LatestTaxonomy.LoadEmbedded();
            var db = LatestTaxonomy.Database;
            var settings = new AppSettings(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml"));
            new Registry().Register(settings);

            // as Program.Main wires it: every change is saved
            var recent = new RecentTreeSpeciesList();
            recent.ListChanged += (s, e) => RecentTreeSpeciesListHelper.Save(settings, recent);
            recent.Push(db.FindNodeByLegacyName("Fagus sylvatica"));
            recent.Push(db.FindNode(4));
            recent.Push(db.FindNode(7));
            Assert.Equal("7,4", settings.ReadString("/LastUsedData/TreeContent/RecentTreeSpeciesIds", string.Empty));

            settings.Write("/LastUsedData/TreeContent/RecentTreeSpeciesIds", "4,999,x,7");
            var loaded = new RecentTreeSpeciesList();
            RecentTreeSpeciesListHelper.Load(settings, db, loaded, out string failed);
            Assert.Equal(new[] { 4, 7 }, loaded.Select(n => n.Id));
            Assert.Equal("999,x", failed);
        }
    }
}
