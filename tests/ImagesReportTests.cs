/*
 * Tests that open a real project tab in a shown WinForms window and drive its images panel, report
 * panel and DOCX output, mostly through reflection on private fields and methods. The nested
 * Project type builds the window, a per-test temp folder and a timer that records and dismisses
 * any other form, then creates the ProjectController on the tab page. Each test adds photos or
 * changes content, pumps the message loop, and then checks the content objects, the panels' list
 * views, files on disk, or the generated Word document. The Images and Report panels share one
 * ProjectContent, so a change made through one should show up in the other after a pump. Settings
 * and translations come from the shared TestApp, so a test that changes a setting puts the default
 * back.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DocumentFormat.OpenXml.Packaging;
using Xunit;
using Zennorio.Content;
using Zennorio.Controller;
using Zennorio.OldCommon.Translation;
using Zennorio.Taxonomy2;

namespace Zennorio.Tests
{
    /// <summary>
    /// Project images and the DOCX report, as a new project's tab joins them: ProjectController
    /// builds the ImageContainerController and the ReportController over the same project.
    /// </summary>
    public class ImagesReportTests
    {
        /// <summary>
        /// A static constructor runs once, before the class is first used, so every test in the
        /// class already sees an entry assembly.
        /// </summary>
        static ImagesReportTests()
        {
            // The report generator finds the program's folder through the entry assembly, which
            // xunit's test domain lacks: the extractor of the same folder returns at once when
            // started without arguments and becomes it.
            if (Assembly.GetEntryAssembly() == null)
                AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ArborSonic3DExtractor.exe"));
        }

        /// <summary>A new project in a window, as MainForm opens one.</summary>
        private sealed class Project : IDisposable
        {
            public readonly Form Form = new Form { Size = new Size(1280, 900) };
            public readonly ProjectController Controller;
            /// <summary>
            /// Each Project gets its own folder, named with a GUID in "N" format (32 hex digits),
            /// so tests never share photo or report files.
            /// </summary>
            public readonly string Dir = Path.Combine(Path.GetTempPath(), "ImagesReportTests_" + Guid.NewGuid().ToString("N"));
            /// <summary>The captions of the message boxes shown meanwhile, each closed at once.</summary>
            public readonly System.Collections.Generic.List<string> MessageBoxes = new System.Collections.Generic.List<string>();
            /// <summary>Whether a question box is answered Yes instead of being closed.</summary>
            public bool AnswerYes;
            /// <summary>
            /// A Windows Forms timer ticks on the UI thread, and only while messages are pumped. A
            /// modal message box runs its own message loop, so the timer still fires while the box
            /// is waiting for an answer.
            /// </summary>
            private readonly System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 };

            /// <summary>
            /// The order matters: the folder must exist before Photo writes into it, and the form
            /// is shown before the controller is built so the page has a handle. The closer is
            /// started first, so any box raised while the controller is created is recorded and
            /// dismissed.
            /// </summary>
            public Project()
            {
                Directory.CreateDirectory(Dir);
                var tabs = new Zennorio.Gui.TabControl { Dock = DockStyle.Fill };
                var page = new Zennorio.Gui.TabPage();
                tabs.TabPages.Add(page);
                Form.Controls.Add(tabs);
                Form.Show();
                closer.Tick += (s, e) =>
                {
                    // Any open form other than the test window is treated as a message box. At
                    // most one is handled per tick, so several boxes take several 100 ms ticks to
                    // clear.
                    var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Form);
                    if (box != null)
                    {
                        MessageBoxes.Add(box.Text);
                        // Setting DialogResult on a modal form hides it and makes ShowDialog
                        // return Yes; Close would return Cancel instead.
                        if (AnswerYes)
                            box.DialogResult = DialogResult.Yes;
                        else
                            box.Close();
                    }
                };
                closer.Start();
                // The controller hosts its GUI on the single tab page; the pump afterwards lets
                // the work it queued finish before a test starts.
                Controller = ProjectController.New__UIThread(TestApp.Registry, page);
                Pump();
            }

            public ProjectContent Content => Controller.Content;
            /// <summary>
            /// These read the controller's private fields by name, so renaming a field breaks every
            /// test that uses these properties.
            /// </summary>
            public ImageContainerController ImagesController => (ImageContainerController)Field(Controller, "images_cnt");
            public ReportController ReportController => (ReportController)Field(Controller, "report_cnt");

            /// <summary>The project tab's panel list shows the given panel, as its button does.</summary>
            public void Show(Zennorio.Gui.PanelBase panel)
            {
                ((Zennorio.Gui.ProjectPanel)Field(Controller, "gui")).SelectPanel(panel);
                Pump();
            }

            /// <summary>The report panel's Generate, once the save dialog gave this file.</summary>
            public void GenerateReport(string file)
            {
                // This invokes the private handler as if the panel had raised its event, passing
                // the panel as the sender and the file as the chosen path, so no save dialog
                // appears.
                Call(ReportController, "GenerateReport", ReportController.Panel, new Zennorio.Gui.ReportPanel.GenerateReportEventArgs(file));
            }

            public TreeContent Tree => (TreeContent)Content.Find("Tree");
            public ImageContainerContent Images => (ImageContainerContent)Content.Find("ImageContainer");

            /// <summary>A JPEG of the given size, with an EXIF date and orientation tag.</summary>
            public string Photo(string name, int width, int height, int orientation)
            {
                // The file name without its extension is what the tests later expect as the image
                // title, for example "Trunk north".
                string path = Path.Combine(Dir, name + ".jpg");
                using (var bitmap = new Bitmap(width, height))
                using (var g = Graphics.FromImage(bitmap))
                using (var stream = new MemoryStream())
                {
                    g.Clear(System.Drawing.Color.Green);
                    // The red quarter in one corner makes the picture uneven, so a rotation
                    // changes what the pixels look like.
                    g.FillRectangle(Brushes.Red, 0, 0, width / 4, height / 4);
                    bitmap.Save(stream, ImageFormat.Jpeg);
                    // The stream is rewound because Save leaves its position at the end, and
                    // ExifLibrary reads from the current position.
                    stream.Position = 0;
                    var exif = ExifLibrary.ImageFile.FromStream(stream);
                    exif.Properties.Set(ExifLibrary.ExifTag.DateTime, new DateTime(2020, 5, 17, 10, 30, 0));
                    // EXIF orientation 1 means the image is upright; 6 means it must be turned 90°
                    // clockwise to display correctly.
                    exif.Properties.Set(ExifLibrary.ExifTag.Orientation, orientation);
                    using (var file = File.Create(path))
                        exif.Save(file);
                }
                return path;
            }

            public void Pump() => Ui.Pump(200);

            public void Dispose()
            {
                // The project is closed while the closer is still running, so any box shown during
                // the close is dismissed. The timer and the window are disposed only afterwards.
                Controller.CloseProject__UIThread();
                Pump();
                closer.Dispose();
                Form.Dispose();
            }
        }

        private static object Field(object target, string name)
        {
            // Only the runtime type's own instance fields are searched, not private fields
            // declared on a base class. If no field matches, GetField returns null and GetValue
            // throws NullReferenceException.
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        private static object Call(object target, string name, params object[] args)
        {
            try
            {
                // GetMethod throws AmbiguousMatchException if the name is overloaded. An exception
                // thrown inside the target arrives wrapped in TargetInvocationException and is
                // unwrapped below, so tests see the original exception type.
                return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        private static ListView ImageList(Control panel)
        {
            // Descendants walks in pre-order, so this returns the first ListView met in a
            // depth-first walk of the panel.
            return Descendants(panel).OfType<ListView>().First();
        }

        private static System.Collections.Generic.IEnumerable<Control> Descendants(Control control)
        {
            // Each child is yielded before its own children, and the walk recurses to any depth.
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (var grandChild in Descendants(child))
                    yield return grandChild;
            }
        }

        [Fact]
        public void ImportedPhotoIsShrunkToTheLimitTurnedUprightAndKeepsItsExif()
        {
            using (var p = new Project())
            {
                // Worked example: 4000x3000 is shrunk so its longer side is 1200, giving 1200x900.
                // Orientation 6 then turns it to 900x1200.
                string photo = p.Photo("Trunk north", 4000, 3000, 6);

                p.Images.AddImageFromFilePath(photo);
                p.Pump();

                var info = p.Images.Images.Single();
                Assert.Equal("Trunk north", info.Title);
                // The imported copy lives in the project's extracted-images folder, not at the
                // source path.
                Assert.Equal(p.Content.ExtractedImagesDirPath, Path.GetDirectoryName(info.FilePath));
                using (var image = Image.FromFile(info.FilePath))
                {
                    Assert.Equal(ImageFormat.Jpeg.Guid, image.RawFormat.Guid);
                    // 4000x3000 shrunk to 1200x900, then turned by the orientation tag 6
                    Assert.Equal(new Size(900, 1200), image.Size);
                }
                ExifLibrary.ExifProperty[] tags;
                using (var stream = File.OpenRead(info.FilePath))
                    tags = ImageContainerContent.LoadExifTagsFrom(stream, true);
                Assert.Equal("2020:05:17 10:30:00", tags.Single(t => t.Tag == ExifLibrary.ExifTag.DateTime).ToString());
                // The orientation tag is gone because the pixels are already turned; keeping it
                // would make viewers turn the image a second time.
                Assert.DoesNotContain(tags, t => t.Tag == ExifLibrary.ExifTag.Orientation);

                // The Images panel's list shows the same title as the content, without any extra
                // pump after the one above.
                Assert.Equal(new[] { "Trunk north" }, ImageList(p.ImagesController.Panel).Items.Cast<ListViewItem>().Select(i => i.Text));
            }
        }

        [Fact]
        public void ImportSizeLimitComesFromTheSettings()
        {
            using (var p = new Project())
            {
                // The limit is stored in the shared TestApp settings, so the finally block
                // restores the default for the tests that follow.
                ImageContainerContent.SetImageImportSizeLimitPx(TestApp.Settings, 1000);
                try
                {
                    // a JPEG without a resolution, which libgdiplus reads as 0 DPI
                    string crown = Path.Combine(p.Dir, "Crown.jpg");
                    using (var bitmap = new Bitmap(4000, 1600))
                        bitmap.Save(crown, ImageFormat.Jpeg);
                    p.Images.AddImageFromFilePath(crown);
                }
                finally
                {
                    ImageContainerContent.SetImageImportSizeLimitPx(TestApp.Settings, ImageContainerContent.DefaultImageImportSizeLimitPx);
                }
                // Worked example: with a limit of 1000, 4000x1600 is scaled by 1000/4000 = 0.25 to
                // give 1000x400.
                using (var image = Image.FromFile(p.Images.Images.Single().FilePath))
                    Assert.Equal(new Size(1000, 400), image.Size);
            }
        }

        /// <summary>The Images panel's editor control, as the user sees it.</summary>
        private static Zennorio.Gui.ImageContainerContentEditor ImagesEditor(Project p)
        {
            // Single fails the test unless the panel holds exactly one editor.
            return Descendants(p.ImagesController.Panel).OfType<Zennorio.Gui.ImageContainerContentEditor>().Single();
        }

        [Fact]
        public void ExportWritesTheImageWithTheProjectIdInItsExif()
        {
            using (var p = new Project())
            {
                var info = p.Images.AddImageFromFilePath(p.Photo("Trunk north", 800, 600, 1));
                // The subfolder is created first because the export writes straight to the target
                // path.
                string target = Path.Combine(p.Dir, "export", "Old oak - Trunk north.jpg");
                Directory.CreateDirectory(Path.GetDirectoryName(target));

                // the panel's Export once its save dialog gave the target
                typeof(Zennorio.Content.ImageContainerContentEditor).GetMethod("ExportSingleImage", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { info.FilePath, target });

                using (var image = Image.FromFile(target))
                    Assert.Equal(new Size(800, 600), image.Size);
                ExifLibrary.ExifProperty[] tags;
                using (var stream = File.OpenRead(target))
                    tags = ImageContainerContent.LoadExifTagsFrom(stream, true);
                // The exported copy carries the project id inside its UserComment tag, while the
                // size stays 800x600.
                Assert.Contains(p.Content.ProjectId, tags.Single(t => t.Tag == ExifLibrary.ExifTag.UserComment).ToString());
            }
        }

        [Fact]
        public void RemoveAfterYesDropsTheSelectedImageAndItsFile()
        {
            using (var p = new Project())
            {
                p.Images.AddImageFromFilePath(p.Photo("Trunk north", 800, 600, 1));
                p.Images.AddImageFromFilePath(p.Photo("Bark detail", 800, 600, 1));
                p.Tree.TreeSpecies.Value = LatestTaxonomy.GetOrWaitForDB().FindNodesMatching("Quercus robur", System.Globalization.CultureInfo.GetCultureInfo("en-US"), System.Globalization.CompareOptions.IgnoreCase).First().Node;
                Call(Field(p.Controller, "basics_cnt"), "OnSelectedTreeSpeciesChanged");
                p.Show(p.ImagesController.Panel);
                string removedFile = p.Images.Images[0].FilePath;
                var list = ImageList(p.ImagesController.Panel);
                // Only the first image, "Trunk north", is selected, so only it should be removed.
                list.Items[0].Selected = true;
                // With AnswerYes set, the closer answers the confirmation box Yes instead of
                // closing it.
                p.AnswerYes = true;

                p.Pump();

                // OnKeyDown is protected, so it is called through reflection to act like a Delete
                // key press on the list.
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { new KeyEventArgs(Keys.Delete) });
                p.Pump();

                // Exactly one box was shown: the removal confirmation, matched by its translated
                // title.
                Assert.Equal(new[] { TestApp.Translator.GetCatalog("ImageContainer").GetText("ImageRemove_Confirm_Title") }, p.MessageBoxes);
                Assert.Equal(new[] { "Bark detail" }, p.Images.Images.Select(i => i.Title));
                Assert.False(File.Exists(removedFile));
                Assert.Equal(new[] { "Bark detail" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
            }
        }

        [Fact]
        public void RenamedTitleReachesTheProjectAndTheReportList()
        {
            using (var p = new Project())
            {
                p.Images.AddImageFromFilePath(p.Photo("Trunk north", 800, 600, 1));
                p.Show(p.ImagesController.Panel);

                // the label edit the Change Title button starts, ended by the user with Return (Mono's editor gets its
                // newline); then the title emptied, which is refused
                var list = ImageList(p.ImagesController.Panel);
                // The first pass sets the title, ending with the newline that Return types. The
                // second pass empties the title, which is refused, so the item keeps "Stem from
                // the south".
                foreach (string typed in new[] { "Stem from the south\n", "\n" })
                {
                    list.Items[0].BeginEdit();
                    // The ListView's private item_control field holds the label editor while an
                    // edit is open; the one TextBox inside it is where text is typed.
                    var editor = (Control)typeof(ListView).GetField("item_control", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list);
                    var box = editor.Controls.OfType<TextBox>().Single();
                    box.Text = typed;
                    typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { new KeyEventArgs(Keys.Return) });
                }
                Assert.Equal("Stem from the south", list.Items[0].Text);
                // The report panel is shown only after the rename, and its list must already hold
                // the new title.
                p.Show(p.ReportController.Panel);

                Assert.Equal("Stem from the south", p.Images.Images.Single().Title);
                Assert.Equal("Stem from the south", ImageList(p.ReportController.Panel).Items[0].Text);
            }
        }

        [Fact]
        public void LargerPreviewRebuildsTheThumbnailsAtTheNextSize()
        {
            using (var p = new Project())
            {
                p.Images.AddImageFromFilePath(p.Photo("Trunk north", 800, 600, 1));
                p.Show(p.ImagesController.Panel);
                var list = ImageList(p.ImagesController.Panel);
                // Thumbnails start at 160 px; one click on the larger-preview button moves them to
                // 192 px.
                Assert.Equal(new Size(160, 160), list.LargeImageList.ImageSize);

                Descendants(ImagesEditor(p)).OfType<Button>().Single(b => b.Name == "LargerPreview_Button").PerformClick();

                Assert.Equal(new Size(192, 192), list.LargeImageList.ImageSize);
                // The rebuilt image list holds exactly one thumbnail, and the item still points to
                // it at index 0.
                Assert.Single(list.LargeImageList.Images.Cast<Image>());
                Assert.Equal(0, list.Items[0].ImageIndex);
            }
        }

        [Fact]
        public void KeysTheEvaluationAndReportTextsBuildAreInTheTranslations()
        {
            // keys built from enum and attribute names, read by the evaluation panel and the report
            var names = ((Zennorio.Model.TreeTiltDirection.BasicOptions[])Enum.GetValues(typeof(Zennorio.Model.TreeTiltDirection.BasicOptions)))
                .Select(o => Zennorio.Model.TreeTiltDirection.Translate(o, TestApp.Translator)).ToArray();
            Assert.Equal("North", names[0]);
            // The assertion treats a name containing "not found" as a key missing from the
            // translations.
            Assert.DoesNotContain(names, n => n.Contains("not found"));
            Assert.Equal("N·m", TestApp.Registry.GetPrefered<Zennorio.Model.Units.IUnitsService>().GetSymbol(Zennorio.Model.Units.Torque.NewtonMetre_InchPoundForceGroup.Default));
        }

        [Fact]
        public void ReportHoldsTheProjectSpeciesLayersHighestFirstAndTheCheckedImage()
        {
            using (var p = new Project())
            {
                p.Content.ProjectName = "Old oak at the gate";
                // chosen as the Basics panel's species search does it
                p.Tree.TreeSpecies.Value = LatestTaxonomy.GetOrWaitForDB().FindNodesMatching("Quercus robur", System.Globalization.CultureInfo.GetCultureInfo("en-US"), System.Globalization.CompareOptions.IgnoreCase).First().Node;
                Call(Field(p.Controller, "basics_cnt"), "OnSelectedTreeSpeciesChanged");
                // LayerAdd is a private static method that adds a new layer to the tree and
                // returns it. Its plane height is then set to 150, so it becomes the upper layer.
                var upper = (LayerContent)typeof(ProjectController).GetMethod("LayerAdd", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { TestApp.Registry, p.Tree });
                ((OuterExtSpatialContent)upper.Find("Spatial")).PlaneHeight.Value = 150;
                p.Images.AddImageFromFilePath(p.Photo("Trunk north", 800, 600, 1));
                p.Images.AddImageFromFilePath(p.Photo("Bark detail", 800, 600, 1));
                p.Show(p.ReportController.Panel);
                Assert.Empty(p.MessageBoxes);
                // Item 1 is "Bark detail". Checking it and pumping sets that image's AddToReport
                // flag.
                ImageList(p.ReportController.Panel).Items[1].Checked = true;
                p.Pump();
                Assert.True(p.Images.Images[1].AddToReport);

                string report = Path.Combine(p.Dir, "report.docx");
                p.GenerateReport(report);

                Assert.Empty(p.MessageBoxes);
                using (var doc = WordprocessingDocument.Open(report, false))
                {
                    string text = doc.MainDocumentPart.Document.Body.InnerText;
                    Assert.Contains("Old oak at the gate", text);
                    Assert.Contains("Quercus robur", text);
                    // The upper layer's name must appear earlier in the text than the other
                    // layer's. Single requires the tree to hold exactly two layers.
                    Assert.True(text.IndexOf(upper.LayerName.Value, StringComparison.Ordinal) < text.IndexOf(p.Tree.Layers.Single(l => l != upper).LayerName.Value, StringComparison.Ordinal));
                    Assert.Contains("Bark detail", text);
                    // The unchecked image is left out of the report entirely, and the one image
                    // part belongs to the checked image.
                    Assert.DoesNotContain("Trunk north", text);
                    Assert.Single(doc.MainDocumentPart.ImageParts);
                }
            }
        }

        [Fact]
        public void ReportTargetHeldOpenGivesTheWarningAndIsLeftAlone()
        {
            using (var p = new Project())
            {
                string report = Path.Combine(p.Dir, "report.docx");
                // The target already exists with known text, so the test can check afterwards that
                // the text is unchanged.
                File.WriteAllText(report, "open in Word");
                // held as Word holds an open document: others may read, not write
                using (new FileStream(report, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
                    p.GenerateReport(report);

                // Exactly one box, the translated Common Warning, is shown while the file is held
                // open.
                Assert.Equal(new[] { TestApp.Registry.GetPrefered<ITranslator>().Get("Common", "Warning", true) }, p.MessageBoxes);
                Assert.Equal("open in Word", File.ReadAllText(report));
            }
        }

        [Fact]
        public void ReportAfterAFailedOneIsWrittenWithoutError()
        {
            using (var p = new Project())
            {
                // a folder that is gone: the generator fails
                p.GenerateReport(Path.Combine(p.Dir, "gone", "report.docx"));
                string report = Path.Combine(p.Dir, "report.docx");
                p.GenerateReport(report);

                // Only the first call, into the missing folder, shows the generator error; the
                // second call adds no box and writes the file.
                Assert.Equal(new[] { TestApp.Registry.GetPrefered<ITranslator>().GetCatalog("ReportPanel").GetText("GeneratorError_Title") }, p.MessageBoxes);
                Assert.True(File.Exists(report));
            }
        }

        [Fact]
        public void ReportTablesDeclareAsManyGridColumnsAsTheirRowsHaveCells()
        {
            using (var p = new Project())
            {
                string report = Path.Combine(p.Dir, "report.docx");
                p.GenerateReport(report);

                Assert.Empty(p.MessageBoxes);
                using (var doc = WordprocessingDocument.Open(report, false))
                {
                    var tables = doc.MainDocumentPart.Document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.Table>().ToList();
                    Assert.NotEmpty(tables);
                    foreach (var table in tables)
                    {
                        int gridColumns = table.GetFirstChild<DocumentFormat.OpenXml.Wordprocessing.TableGrid>().Elements<DocumentFormat.OpenXml.Wordprocessing.GridColumn>().Count();
                        foreach (var row in table.Elements<DocumentFormat.OpenXml.Wordprocessing.TableRow>())
                            Assert.Equal(gridColumns, row.Elements<DocumentFormat.OpenXml.Wordprocessing.TableCell>().Sum(c => c.TableCellProperties?.GridSpan?.Val?.Value ?? 1));
                    }
                }
            }
        }
    }
}
