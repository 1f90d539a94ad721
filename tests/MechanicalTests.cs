using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Mechanical.Conditions;
using Mechanical.FileFormats;
using Mechanical.IO;
using Xunit;

namespace Zennorio.Tests
{
    public class MechanicalTests
    {
        // A failing condition names the value and shows it, and stores it on the exception.
        [Fact]
        public void FailingConditionCarriesStoredNameAndValue()
        {
            var ex = Assert.ThrowsAny<ArgumentException>(() => Ensure.That("map_resolution", 1).InRange(2, 8192));
            Assert.Contains("map_resolution", ex.Message);
            Assert.Contains("= 1", ex.Message);
            Assert.Equal("1", ex.Data["map_resolution"]);

            var stored = new ArgumentException().Store("sliceMinHeight", 2.5);
            Assert.Equal("2.5", stored.Data["sliceMinHeight"]);
        }

        // The translations CSV (Catalog, Key, one column per language) is written and read back,
        // with commas, quotes, line breaks and blank cells.
        [Fact]
        public void TranslationsCsvRoundTrip()
        {
            var english = CultureInfo.GetCultureInfo("en-US");
            var german = CultureInfo.GetCultureInfo("de-DE");
            var translator = new Zennorio.Translation.EditableTranslator();
            translator.SetTranslation("Common", "Error", "Error, \"bad\"\r\nline two", english);
            translator.SetTranslation("Common", "Error", "Fehler", german);
            translator.SetTranslation("Common", "Warning", " Warning ", english);

            var stream = new MemoryStream();
            Zennorio.Translation.CsvFileFormat.SaveTo(stream, CsvFormat.International, translator);
            stream.Position = 0;
            var loaded = Zennorio.Translation.CsvFileFormat.LoadFrom(new StreamReader(stream, Encoding.UTF8).ToTextReader(), CsvFormat.International);

            Assert.Equal("Error, \"bad\"\r\nline two", loaded.GetText("Common", "Error", english));
            Assert.Equal("Fehler", loaded.GetText("Common", "Error", german));
            Assert.Equal(" Warning ", loaded.GetText("Common", "Warning", english));
            Assert.NotEqual(Zennorio.Translation.TranslationResult.Translated, loaded.Find("Common", "Warning", out _, german, false));
        }

        private enum Channel16 : ushort { Left = 1, Right = 2 }
        [Flags] private enum Mark8 : byte { A = 1, C = 3 }

        // The enum helpers take numeric text of a declared value, give no name for an undeclared
        // value, and count a declared value valid though no single flag covers its bit 2.
        [Fact]
        public void EnumHelpersTakeNumericTextAndUndeclaredValues()
        {
            Assert.Equal(Channel16.Right, Zennorio.ArborSonic3D.Utils.EnumHelperU16<Channel16>.Parse("2"));
            Assert.Equal(Channel16.Left, Zennorio.ArborSonic3D.Utils.EnumHelperU16<Channel16>.Parse("1", false));
            Assert.Null(Zennorio.ArborSonic3D.Utils.EnumHelperU16<Channel16>.GetName((Channel16)3));
            Assert.True(Zennorio.ArborSonic3D.Utils.EnumHelperU8<Mark8>.IsValid(3));
        }

        // Closing the main form is cancelled and turned into an event queue shutdown; the queue
        // delivers the shutdown event to the form's handler, which then closes the form.
        [Fact]
        public void ClosingFormGoesThroughEventQueue()
        {
            bool closed = false, cancelledFirst = false;
            Exception failure = null;
            var thread = new Thread(() => {
                try {
                    Zennorio.Common.Bootstrap.WinFormsExceptionSource.Initialize();
                    using (var form = new Form()) {
                        form.Show();
                        Assert.True(Zennorio.Common.ZennorioApp.InitializeForm(form));
                        form.FormClosed += (s, e) => closed = true;
                        form.Close();
                        cancelledFirst = !closed && form.Visible;
                        for (int i = 0; i < 1000 && !closed; i++) {
                            Application.DoEvents();
                            Thread.Sleep(10);
                        }
                    }
                } catch (Exception ex) {
                    failure = ex;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();

            Assert.Null(failure);
            Assert.True(cancelledFirst);
            Assert.True(closed);
        }
    }
}
