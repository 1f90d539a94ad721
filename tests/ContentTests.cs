/*
 * Integration tests that drive creating, opening, saving, autosaving, repairing and closing
 * projects through ProjectController inside a real shown WinForms window on an STA thread. Each
 * test runs through OnUiThread, which builds a Host: a form holding the main tab control, plus a
 * timer that answers every modal dialog with Host.Answer and records its caption. Helpers write
 * fixtures into fresh folders under TestApp.Dir: blank JPEGs, one-entry zips, saved .f3d projects
 * and .f3dx Android exports. Tests then open them in tabs, pump messages until an effect appears,
 * and assert on the content tree, images, dialog captions and tab pages. Disposing the Host closes
 * any remaining tab, answering No to its prompts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO;
using Zennorio.Content;
using Zennorio.Controller;
using Zennorio.F3DModel;
using Zennorio.Gui;
using Zennorio.Model.Units;
using Zennorio.OldCommon;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;
using Zennorio.Report;
using Zennorio.Sound;
using Zennorio.Taxonomy2;
using Zennorio.TimeRowReaders;
using Zennorio.View;
using Zennorio.View.PlatformBinding;
using TabControl = Zennorio.Gui.TabControl;
using TabPage = Zennorio.Gui.TabPage;

namespace Zennorio.Tests
{
    /// <summary>
    /// The project file jobs, driven through ProjectController as the main window drives it: one
    /// tab per project in a shown window, dialogs answered as a user would.
    /// </summary>
    public class ContentTests
    {
        /// <summary>
        /// A shown window with the tab control of the main window. Modal dialogs that open are
        /// answered with <see cref="Answer"/> and their captions recorded.
        /// </summary>
        private sealed class Host : IDisposable
        {
            /// <summary>
            /// The form has a fixed 1280×800 size, so the panel bounds asserted in the shared-file
            /// test are measured inside a real, laid-out page.
            /// </summary>
            public readonly Form Form = new Form { Size = new Size(1280, 800) };
            public readonly TabControl Tabs = new TabControl { Dock = DockStyle.Fill };
            public readonly List<string> DialogCaptions = new List<string>();
            /// <summary>
            /// Whatever is set here is given to every modal dialog until it is changed again; Close
            /// overwrites it per call, and Dispose sets No.
            /// </summary>
            public DialogResult Answer = DialogResult.Cancel;
            /// <summary>
            /// A WinForms timer ticks only while messages are pumped, either by Pump or by the
            /// message loop a modal dialog runs inside ShowDialog. That is how a dialog gets
            /// answered while the test's own call is still blocked.
            /// </summary>
            private readonly System.Windows.Forms.Timer dialogAnswerer = new System.Windows.Forms.Timer { Interval = 100 };

            public Host()
            {
                Form.Controls.Add(Tabs);
                Form.Show();
                dialogAnswerer.Tick += (s, e) =>
                {
                    // The list is copied with ToArray because answering a dialog closes it and
                    // changes Application.OpenForms during the loop. The host form and non-modal
                    // forms are left alone.
                    foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f != Form && f.Modal).ToArray())
                    {
                        DialogCaptions.Add(dialog.Text);
                        // Setting DialogResult on a modal form ends its ShowDialog with that
                        // value. The caption was logged first, so tests can tell which dialog was
                        // answered.
                        dialog.DialogResult = Answer;
                    }
                };
                dialogAnswerer.Start();
            }

            public IRegistry Registry => TestApp.Registry;

            /// <summary>
            /// As MainForm.AddProject: the page goes into the tab control, is selected and told so.
            /// </summary>
            private ProjectController Add(TabPage page, ProjectController controller)
            {
                // The page is added, then selected, then told it was added, in the same order as
                // the main window. The 200 ms pump with a never-true condition always runs its
                // full time, so work the page posts has run before the controller is returned.
                Tabs.TabPages.Add(page);
                Tabs.SelectedTab = page;
                page.RaiseAddedToTabControl();
                Pump(() => false, 200);
                return controller;
            }

            public ProjectController New()
            {
                var page = new TabPage();
                return Add(page, ProjectController.New__UIThread(Registry, page));
            }

            /// <summary>
            /// As MainForm.OpenProject: the file is locked, then handed to the controller; a failure
            /// releases the lock and reaches the caller.
            /// </summary>
            public ProjectController Open(string path)
            {
                var page = new TabPage();
                // The file is locked before the controller exists. On success the lock is handed
                // to the controller; only on failure is it released here.
                FileLocker file = FileLocker.Lock(path, FileMode.Open);
                try
                {
                    return Add(page, ProjectController.Open__UIThread(Registry, page, file));
                }
                catch
                {
                    // The page was never added to the tab control, so it is disposed here together
                    // with the lock before the exception is rethrown.
                    page.Dispose();
                    file.Dispose();
                    throw;
                }
            }

            public bool Close(ProjectController project, DialogResult answer)
            {
                // Answer is set before the close, so any unsaved-changes prompt or Save As dialog
                // the close raises gets this value.
                Answer = answer;
                project.page.Close(false, out bool allowFormClose);
                Pump(() => false, 200);
                // allowFormClose reports what the close decided. The tests expect false when the
                // tab stayed open and true once it was discarded.
                return allowFormClose;
            }

            /// <summary>
            /// DoEvents runs every 20 ms until the condition holds or the time runs out. A timeout
            /// does not throw, so callers assert on the result afterwards. The default is 20
            /// seconds.
            /// </summary>
            public void Pump(Func<bool> until, int milliseconds = 20000)
            {
                var end = DateTime.UtcNow.AddMilliseconds(milliseconds);
                while (!until() && DateTime.UtcNow < end)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
            }

            public void Dispose()
            {
                // Pages are copied first because closing one removes it from TabPages. Each close
                // is answered No, so an unsaved change never keeps a tab open.
                foreach (TabPage page in Tabs.TabPages.Cast<TabPage>().ToArray())
                {
                    Answer = DialogResult.No;
                    page.Close(true, out _);
                }
                // Posted work from the closes runs here while the timer still exists, before the
                // timer and form are disposed.
                Pump(() => false, 300);
                dialogAnswerer.Dispose();
                Form.Dispose();
            }
        }

        private static void OnUiThread(Action<Host> body)
        {
            // The body runs on an STA thread provided by TestApp. The using block disposes the
            // Host even when an assertion inside the body throws.
            TestApp.OnStaThread(() =>
            {
                using (var host = new Host())
                    body(host);
            });
        }

        private static string NewPath(string fileName)
        {
            // Each call gets a new GUID folder, so fixtures never collide. The file name is kept
            // as given because tests depend on it, for example the "tree" tab title or the sibling
            // "old_Images" folder.
            string dir = Path.Combine(TestApp.Dir, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, fileName);
        }

        private static void WriteJpeg(string path)
        {
            using (var bmp = new Bitmap(40, 30))
                bmp.Save(path, ImageFormat.Jpeg);
        }

        private static void WriteZip(string path, string entryName)
        {
            // Writes a zip with one entry of a single byte. Only the entry name matters to the
            // tests that use it.
            using (var zip = new ZipOutputStream(File.Create(path)))
            {
                zip.PutNextEntry(new ZipEntry(entryName));
                zip.Write(new byte[] { 1 }, 0, 1);
            }
        }

        /// <summary>
        /// The hard casts throw if the content found under that name has another type, so a changed
        /// content layout fails loudly.
        /// </summary>
        private static TreeContent Tree(ProjectController project) => (TreeContent)project.Content.Find("Tree");

        private static OuterExtSpatialContent Spatial(LayerContent layer) => (OuterExtSpatialContent)layer.SpatialContent.Value;

        private static RowBasedTimeContent Time(LayerContent layer) => (RowBasedTimeContent)layer.TimeContent.Value;

        private static ImageContainerContent Images(ProjectController project) => (ImageContainerContent)project.Content.Find("ImageContainer");

        /// <summary>
        /// A new project with a named layer at 130 cm, one time row and one image (unless told
        /// not to), saved as the save button does it.
        /// </summary>
        private static string SaveEditedProject(Host host, string fileName, bool image = true)
        {
            var project = host.New();
            var layer = Tree(project).Layers[0];
            layer.LayerName.Value = "Bottom";
            Spatial(layer).PlaneHeight.Value = 130;
            // Adds one time row with one value per sensor, starting at 100. With 8 sensors the row
            // is 100 to 107.
            Time(layer).TimeRows.Value.Add(new Zennorio.Model.TimeRows.Row(Enumerable.Range(0, Time(layer).SensorLayout.Value.FullSensorCount).Select(i => 100 + i).ToArray(), null), true, null);
            string jpeg = NewPath("photo.jpg");
            WriteJpeg(jpeg);
            if (image)
                Images(project).AddImageFromFilePath(jpeg);
            string path = NewPath(fileName);
            // The lock is made with FileMode.Create and passed to the same locked save the save
            // button uses. The using block releases it once the content is written.
            using (var file = FileLocker.Lock(path, FileMode.Create))
                ProjectController.SaveProjectContent__Locked(file, project.Content, isAutoSave: false);
            // The tab is discarded with No, so only the file on disk stays for the caller to open.
            host.Close(project, DialogResult.No);
            return path;
        }

        /// <summary>
        /// An Android export: project.xml with one layer of 8 sensors at 1.5 m and one reading, a
        /// photo in images/ and a JSON recording; the species ID if one is given.
        /// </summary>
        private static string WriteF3dx(string path, int? speciesId = null)
        {
            string sourceDir = NewPath("android");
            Directory.CreateDirectory(sourceDir);
            var android = Project.CreateNew(new ProjectFiles(sourceDir, false, true));
            var layer = android.AddLayer("Top", 8, Zennorio.Common.Application.DefaultValues);
            layer.HeightInMeters = 1.5;
            // One reading of eight values, matching the layer's 8 sensors.
            layer.AddReading(new Zennorio.SerialPort.BrabeLor.F3DBlock(new[] { 0, 120, 130, 140, 150, 160, 170, 180 }, 8, -1));
            var xml = android.SaveToXElement();
            if (speciesId != null)
                xml.Element("Project").Add(new XElement("TreeSpecies", new XElement("ID", speciesId)));
            xml.Save(Path.Combine(sourceDir, "project.xml"));
            Directory.CreateDirectory(Path.Combine(sourceDir, "images"));
            WriteJpeg(Path.Combine(sourceDir, "images", "tree.jpg"));
            Directory.CreateDirectory(Path.Combine(sourceDir, "recordings"));
            File.WriteAllText(Path.Combine(sourceDir, "recordings", "01.json"),
                "[{\"version\":1},{\"timestamp\":\"00:00:01.0000000\",\"data\":\"IN 01 01234 01250\\r\\n\"}]");
            // FastZip packs the whole folder recursively (the null is the file filter), so
            // project.xml, images/ and recordings/ all end up in the .f3dx.
            new FastZip().CreateZip(path, sourceDir, true, null);
            return path;
        }

        [Fact]
        public void NewProjectOpensOnBasicsWithOneLayerAndAnEditMarksTheTitle()
        {
            OnUiThread(host =>
            {
                var project = host.New();

                // a language switch there and back, as Options makes it, changes nothing
                TestApp.SwitchLanguage("hu-HU", "en-US");
                // The fixed 300 ms pump lets the work posted by the language switch run before the
                // title and panel are checked.
                host.Pump(() => false, 300);
                Assert.Equal("New project", project.page.Text);
                Assert.IsType<BasicsPanel>(((ProjectPanel)project.page.Controls[0]).SelectedPanel);
                var layer = Assert.Single(Tree(project).Layers);

                layer.LayerName.Value = "Bottom";
                // The " *" marker appears only after posted work has run, so the test pumps until
                // the title ends with it.
                host.Pump(() => project.page.Text.EndsWith(" *"));

                Assert.Equal("New project *", project.page.Text);
            });
        }

        [Fact]
        public void SavedF3dOpensBackTheSameAndIsOfferedAsRecentFile()
        {
            OnUiThread(host =>
            {
                string path = SaveEditedProject(host, "tree.f3d");

                using (var zip = new ZipFile(path))
                {
                    // The saved .f3d must be a zip whose first entry is dummy.bin and which
                    // contains project.f3d.
                    Assert.Equal("dummy.bin", zip[0].Name);
                    Assert.NotNull(zip.GetEntry("project.f3d"));
                }
                var project = host.Open(path);

                // The tab title is the file name without its extension.
                Assert.Equal("tree", project.page.Text);
                var layer = Assert.Single(Tree(project).Layers);
                Assert.Equal("Bottom", layer.LayerName.Value);
                Assert.Equal(130, Spatial(layer).PlaneHeight.Value);
                Assert.Equal(1, Time(layer).TimeRows.Value.Count);
                Assert.Single(Images(project).Images);
                Assert.Equal(Path.GetFullPath(path), RecentProjectFiles.ReadFromSettings()[0]);
            });
        }

        [Fact]
        public void OldPlainXmlF3dOpensWithItsImagesFolder()
        {
            OnUiThread(host =>
            {
                var source = host.New();
                Tree(source).Layers[0].LayerName.Value = "Old";
                string jpeg = NewPath("bark.jpg");
                WriteJpeg(jpeg);
                string image = Images(source).AddImageFromFilePath(jpeg).FilePath;
                // Writes the content as plain XML to ExtractedF3dFilePath. That file is copied as
                // old.f3d, and the image goes into an "old_Images" folder named after it, forming
                // the older single-file layout.
                ProjectController.SaveExtractedXmlFile(source.Content);
                string path = NewPath("old.f3d");
                File.Copy(source.Content.ExtractedF3dFilePath, path);
                Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(path), "old_Images"));
                File.Copy(image, Path.Combine(Path.GetDirectoryName(path), "old_Images", Path.GetFileName(image)));

                var project = host.Open(path);

                Assert.Equal("Old", Assert.Single(Tree(project).Layers).LayerName.Value);
                Assert.Equal(Path.GetFileName(image), Path.GetFileName(Assert.Single(Images(project).Images).FilePath));
            });
        }

        [Fact]
        public void ImportedF3dxOpensAndCtrlSSavesAnF3dBesideIt()
        {
            OnUiThread(host =>
            {
                string f3dx = WriteF3dx(NewPath("phone.f3dx"));

                var imported = host.Open(f3dx);

                var layer = Assert.Single(Tree(imported).Layers);
                Assert.Equal("Top", layer.LayerName.Value);
                Assert.Equal(150, Spatial(layer).PlaneHeight.Value, 6);
                Assert.Equal(1, Time(layer).TimeRows.Value.Count);
                Assert.Single(Images(imported).Images);
                // Importing keeps a copy of the export as source.f3dx and its recordings in the
                // extraction folder.
                Assert.True(File.Exists(Path.Combine(imported.Content.ExtractionDirectoryPath, "source.f3dx")));
                Assert.NotEmpty(Directory.GetFiles(Path.Combine(imported.Content.ExtractionDirectoryPath, "recordings")));

                // Calls the Ctrl+S handler directly. For an import, the save target is an .f3d
                // with the same base name beside the .f3dx, as f3d below assumes.
                imported.page.SaveKeysPressed(imported.page, EventArgs.Empty);
                string f3d = Path.ChangeExtension(f3dx, ".f3d");
                // Pumps until the save has set F3dFile, then closes the tab so the new file can be
                // opened in a fresh one.
                host.Pump(() => imported.Content.F3dFile != null);
                host.Close(imported, DialogResult.No);

                var reopened = host.Open(f3d);
                var reopenedLayer = Assert.Single(Tree(reopened).Layers);
                Assert.Equal("Top", reopenedLayer.LayerName.Value);
                Assert.Equal(1, Time(reopenedLayer).TimeRows.Value.Count);
                Assert.Single(Images(reopened).Images);
            });
        }

        [Fact]
        public void SavingOntoAFileAnotherTabHoldsWarns()
        {
            OnUiThread(host =>
            {
                // shared.f3d is saved, then held open by a tab. The export below has the same base
                // name, so its Ctrl+S target is that held file.
                string f3d = SaveEditedProject(host, "shared.f3d");
                host.Open(f3d);
                var imported = host.Open(WriteF3dx(Path.ChangeExtension(f3d, ".f3dx"), speciesId: 4)); // Quercus robur
                host.DialogCaptions.Clear();

                imported.page.SaveKeysPressed(imported.page, EventArgs.Empty);
                // Pumps until the timer has recorded a dialog. Cancel, the default Answer, closes
                // it.
                host.Pump(() => host.DialogCaptions.Count > 0);

                Assert.Equal("File in use", host.DialogCaptions[0]);
                // F3dFile is still null, so the refused save left the imported tab without a file.
                Assert.Null(imported.Content.F3dFile);

                // a panel of this second tab fills the page below the panel buttons
                var panels = Ui.Field<ProjectPanel>(imported, "gui");
                // Ui.Field reads the controller's private fields "gui" and "spatial_cnt" so the
                // test can switch panels as a button click would.
                panels.SelectPanel(Ui.Field<SpatialController>(imported, "spatial_cnt").Panel);
                Assert.Equal(new Rectangle(0, 32, panels.Width, panels.Height - 32), panels.SelectedPanel.Bounds);
            });
        }

        [Fact]
        public void ClosingWithUnsavedChangesAsksAndCancelKeepsTheTab()
        {
            OnUiThread(host =>
            {
                var project = host.New();
                Tree(project).Layers[0].LayerName.Value = "Changed";
                host.Pump(() => project.page.Text.EndsWith(" *"));

                // Cancel on the unsaved-changes prompt returns false, and the page stays in the
                // host's tab control.
                Assert.False(host.Close(project, DialogResult.Cancel));
                Assert.Equal("Close modified project", Assert.Single(host.DialogCaptions));
                Assert.Same(host.Tabs, project.page.Parent);

                // Yes, then the Save As dialog left without OK: the tab and the program stay open
                Assert.False(host.Close(project, DialogResult.Yes));
                // The timer answers the Save As dialog with the same Yes, which is not OK, so
                // nothing is saved and the close is refused.
                Assert.Equal("Save Project", host.DialogCaptions.Last());
                Assert.Same(host.Tabs, project.page.Parent);

                // No discards the changes: the close is allowed and the tab is removed.
                Assert.True(host.Close(project, DialogResult.No));
                Assert.Empty(host.Tabs.TabPages);
            });
        }

        [Fact]
        public void AutoSaveWritesARecoveryCopyWithinTheQuota()
        {
            // The settings and the static interval are shared by all tests, so they are captured
            // here and restored in the finally block.
            var settings = TestApp.Settings;
            var interval = ProjectController.AutoSaveInterval;
            try
            {
                OnUiThread(host =>
                {
                    string recovery = ProjectController.AutoSaveDirectoryPath;
                    // An 11 MB file with a last-write time in 2000, against a 10 MB quota, puts
                    // the recovery folder over its limit. The test expects the next autosave to
                    // delete this oldest file.
                    string old = Path.Combine(recovery, "2000-01-01_00-00-00_old.f3d");
                    File.WriteAllBytes(old, new byte[11 * 1024 * 1024]);
                    File.SetLastWriteTimeUtc(old, new DateTime(2000, 1, 1));
                    settings.Write("/ProjectRecovery/MaxDirSizeMB", 10);
                    var before = Directory.GetFiles(recovery);
                    // A one-second interval makes an autosave fire inside the pump after the edit.
                    ProjectController.AutoSaveInterval = TimeSpan.FromSeconds(1);
                    var project = host.New();

                    Tree(project).Layers[0].LayerName.Value = "Changed";
                    // Waits for both effects: a new file in the recovery folder and the old one
                    // gone.
                    host.Pump(() => Directory.GetFiles(recovery).Except(before).Any() && !File.Exists(old));

                    string copy = Assert.Single(Directory.GetFiles(recovery).Except(before));
                    Assert.EndsWith(".f3d", copy);
                    Assert.False(File.Exists(old));
                });
            }
            finally
            {
                ProjectController.AutoSaveInterval = interval;
                // The quota is written back as 512 MB, not as the value read before the test.
                settings.Write("/ProjectRecovery/MaxDirSizeMB", 512);
            }
        }

        [Fact]
        public void DamagedZipIsRepairedAndTheRepairedCopyOpens()
        {
            OnUiThread(host =>
            {
                // Cut off inside the last entry, so the central directory is lost; half-way through
                // the central directory, with every entry whole; and, with project.f3d the last
                // entry, 20 bytes into the central directory, inside its first header.
                string path = SaveEditedProject(host, "damaged.f3d");
                string cutDirectory = NewPath("cutdirectory.f3d");
                File.Copy(path, cutDirectory);
                var cuts = new[] { path, cutDirectory, SaveEditedProject(host, "cutheader.f3d", image: false) };
                for (int i = 0; i < cuts.Length; i++)
                    using (var file = File.Open(cuts[i], FileMode.Open))
                    {
                        // The last 22 bytes are read as the zip end-of-central-directory record,
                        // which assumes the archive has no comment. Offset 12 holds the central
                        // directory's size and offset 16 its start.
                        var eocd = new byte[22];
                        file.Seek(-22, SeekOrigin.End);
                        file.Read(eocd, 0, 22);
                        // The new length is the central directory start plus, per file, -10, half
                        // the directory size, or 20. For a start of 5000 and a size of 300 that
                        // gives 4990, 5150 and 5020 bytes.
                        file.SetLength(BitConverter.ToUInt32(eocd, 16) + new[] { -10L, BitConverter.ToUInt32(eocd, 12) / 2, 20 }[i]);
                    }

                foreach (string damaged in cuts)
                {
                    // Each damaged file must fail to open with ZipException. RecoverProject must
                    // report success, and the copy at GetRecoveredFilePath must open with the
                    // saved "Bottom" layer.
                    Assert.Throws<ProjectController.ZipException>(() => host.Open(damaged));
                    Assert.Equal(ZipRecovery.ZipRecovery.Result.RecoverySuccess, ZipRecovery.ZipRecovery.RecoverProject(damaged, out _));
                    var repaired = host.Open(ZipRecovery.ZipRecovery.GetRecoveredFilePath(damaged, out _));

                    Assert.Equal("Bottom", Assert.Single(Tree(repaired).Layers).LayerName.Value);
                }
            });
        }

        [Fact]
        public void FilesThatAreNoProjectAreRejectedAndForeignOnesNamed()
        {
            OnUiThread(host =>
            {
                string text = NewPath("notes.f3d");
                File.WriteAllText(text, "not a zip");
                // Text that is no zip fails as ZipException, while the two zips below open as zips
                // but fail with FormatException.
                Assert.Throws<ProjectController.ZipException>(() => host.Open(text));

                string emptyZip = NewPath("empty.f3d");
                WriteZip(emptyZip, "other.txt");
                Assert.IsType<FormatException>(Record.Exception(() => host.Open(emptyZip)));

                string docx = NewPath("letter.f3d");
                WriteZip(docx, "word/document.xml");
                Assert.IsType<FormatException>(Record.Exception(() => host.Open(docx)));
                using (var file = FileLocker.Lock(docx, FileMode.Open))
                {
                    // The detector names the foreign format from the zip's content; a
                    // word/document.xml entry is reported as .docx.
                    Assert.True(FileFormatDetector.TryDetectForeignFormat(file, out string extension, out _));
                    Assert.Equal(".docx", extension);
                }

                // A failed load leaves the file locked for the caller, which asks it what it is
                string xml = NewPath("list.f3d");
                File.WriteAllText(xml, "<?xml version=\"1.0\"?><list/>");
                foreach (string path in new[] { xml, WriteF3dx(NewPath("unknown.f3dx"), speciesId: 999999) })
                    using (var file = FileLocker.Lock(path, FileMode.Open))
                    {
                        // Both loads fail: plain XML without a project, and an export whose
                        // species ID is 999999. The test then uses the same lock for the Fusion
                        // check, which must answer false.
                        Assert.NotNull(Record.Exception(() => ProjectController.Open__UIThread(host.Registry, new TabPage(), file)));
                        Assert.False(AutodeskFusion360.IsFusionFileFormat(file));
                    }
                // Open__UIThread was called directly, not through Host.Add, so none of the failed
                // loads added a tab.
                Assert.Empty(host.Tabs.TabPages);
            });
        }
    }
}
