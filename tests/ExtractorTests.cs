/*
 * Runs the extractor executable under Mono as a separate process in a fresh temp folder and checks
 * what it leaves behind. The tests cover registry keys written to the folder's file-based
 * registry, images pulled out of a zip project, and an Excel workbook of time rows. Each test gets
 * its own folder through the dir field, and Run points the registry, the open log and the data
 * folder into it. The open log records what the extractor asks the desktop to open, as "open
 * <path>" lines.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using OfficeOpenXml;
using Xunit;

namespace Zennorio.Tests
{
    // ArborSonic3DExtractor (002) run as its own exe: the registry is Mono's file registry in a temp folder
    // (MONO_REGISTRY_PATH), and the desktop's file opener is its stand-in (EXTRACTOR_OPEN_LOG).
    public class ExtractorTests
    {
        /// <summary>
        /// xUnit runs each test on a new instance, so each test gets its own folder and no test
        /// sees another's registry or files.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "extractor_" + Guid.NewGuid().ToString("N"))).FullName;

        string Registry => Path.Combine(dir, "registry");
        string OpenLog => Path.Combine(dir, "open.log");

        void Run(params string[] args)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ArborSonic3DExtractor.exe");
            // Every argument is quoted, so paths with spaces reach the extractor whole. Relative
            // file names resolve against dir, the working directory.
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
                { UseShellExecute = false, WorkingDirectory = dir };
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Registry;
            psi.EnvironmentVariables["EXTRACTOR_OPEN_LOG"] = OpenLog;
            psi.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(dir, "appdata");
            using (var p = Process.Start(psi)) {
                // Waits a minute, then kills the process, so a hung run fails the test instead of
                // blocking it. The exited assert comes before ExitCode, which needs an exited
                // process.
                bool exited = p.WaitForExit(60000);
                if (!exited) p.Kill();
                Assert.True(exited, "the extractor did not exit (a message box?)");
                Assert.Equal(0, p.ExitCode);
            }
        }

        /// <summary>
        /// Each registry key is a folder holding values.xml. Cutting Registry.Length + 13
        /// characters removes the registry path plus "/ClassesRoot/" (1 + 11 + 1), leaving keys
        /// like ".f3d" or "brabelorprojectfile/shell/extract_images". Ordinal order puts the dotted
        /// extension keys first.
        /// </summary>
        string[] RegistryKeys() => Directory.GetFiles(Path.Combine(Registry, "ClassesRoot"), "values.xml", SearchOption.AllDirectories)
            .Select(f => Path.GetDirectoryName(f).Substring(Registry.Length + 13)).OrderBy(k => k, StringComparer.Ordinal).ToArray();

        /// <summary>
        /// Returns the raw XML, so quotes in the values appear as &amp;quot;, as the install test
        /// expects.
        /// </summary>
        string RegistryValues(string key) => File.ReadAllText(Path.Combine(Registry, "ClassesRoot", key, "values.xml"));

        [Fact]
        public void InstallAddsTheVerbsAndUninstallRemovesThem()
        {
            Run("--install");
            Assert.Equal(new[] { ".f3d", ".f3dx",
                    "brabelorandroidprojectfile/shell/extract_images", "brabelorandroidprojectfile/shell/extract_images/command",
                    "brabelorprojectfile/shell/export_timerows", "brabelorprojectfile/shell/export_timerows/command",
                    "brabelorprojectfile/shell/extract_images", "brabelorprojectfile/shell/extract_images/command" },
                RegistryKeys());
            Assert.Contains("BrabeLorAndroidProjectFile", RegistryValues(".f3dx"));
            Assert.Contains("Export time rows to Excel", RegistryValues("brabelorprojectfile/shell/export_timerows"));
            Assert.Contains("ArborSonic3DExtractor.exe&quot; --timeRows &quot;%1&quot;", RegistryValues("brabelorprojectfile/shell/export_timerows/command"));

            // Uninstall removes only the verbs; the extension keys and their file-type values
            // stay.
            Run("--uninstall");
            Assert.Equal(new[] { ".f3d", ".f3dx" }, RegistryKeys());
            Assert.Contains("BrabeLorProjectFile", RegistryValues(".f3d"));
        }

        [Fact]
        public void ImagesExtractsOnlyTheFilesDirectlyInTheImageFolders()
        {
            // Each entry's content is its own name, so a file's text shows which entry it came
            // from.
            using (var zip = new ZipOutputStream(File.Create(Path.Combine(dir, "tree1.f3dx"))))
                foreach (var name in new[] { "images/a.jpg", "images/sub/deep.jpg", "project_Images/b.png", "other/c.jpg" }) {
                    zip.PutNextEntry(new ZipEntry(name));
                    var bytes = System.Text.Encoding.UTF8.GetBytes(name);
                    zip.Write(bytes, 0, bytes.Length);
                }

            // The nested images/sub/deep.jpg and other/c.jpg must be skipped. The kept files get
            // the archive's name as a prefix and go in a tree1 folder beside the archive.
            Run("--images", "tree1.f3dx");
            var folder = Path.Combine(dir, "tree1");
            Assert.Equal(new[] { "tree1_a.jpg", "tree1_b.png" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n).ToArray());
            Assert.Equal("project_Images/b.png", File.ReadAllText(Path.Combine(folder, "tree1_b.png")));
            Assert.Equal("open " + folder + "\n", File.ReadAllText(OpenLog));
        }

        [Fact]
        public void TimeRowsWritesOneSheetPerLayerHighestFirst()
        {
            // Builds a minimal layer element: its name, the spatial child's plane centre Z, and
            // the time rows as r rows of c cells.
            string Layer(string name, string z, string rows) =>
                "<o><Data><LayerName t=\"s\" v=\"" + name + "\" /></Data><Children>" +
                "<o><Type t=\"s\" v=\"Zennorio.Content.OuterExtSpatialContentType\" /><Data><Plane_Center><Z t=\"d\" v=\"" + z + "\" /></Plane_Center></Data></o>" +
                "<o><Type t=\"s\" v=\"Zennorio.Content.RowBasedTimeContentType\" /><Data><TimeRows>" + rows + "</TimeRows></Data></o></Children></o>";
            File.WriteAllText(Path.Combine(dir, "tree2.f3d"), "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<o><Children>" +
                Layer("Layer 50cm", "0.5", "<r><c v=\"0\" /><c v=\"99\" /></r>") +
                Layer("Layer 100cm", "1.0", "<r><c v=\"b3\" /><c v=\"0\" /><c v=\"120\" /></r><r><c v=\"10\" /><c v=\"0\" /></r>") +
                "</Children></o>");

            // The 0.5 layer is written before the 1.0 layer, so the sheet order checked below has
            // to come from sorting by Z, highest first.
            Run("--timeRows", "tree2.f3d");
            var xlsx = Path.Combine(dir, "tree2.xlsx");
            using (var excel = new ExcelPackage(new FileInfo(xlsx))) {
                var sheets = excel.Workbook.Worksheets;
                Assert.Equal(new[] { "Layer 100cm", "Layer 50cm" }, sheets.Select(s => s.Name).ToArray());
                // Reads the cells of the 1.0 layer's sheet. Row 1 holds 1 and 2 over the value
                // columns, row 2 holds the first time row with its first cell in column A, and row
                // 3 holds the second. Numbers are read as double and cast to int for the
                // comparison.
                Assert.Equal(new object[] { null, 1, 2, "L3", 0, 120, null, 10, 0 },
                    new[] { "A1", "B1", "C1", "A2", "B2", "C2", "A3", "B3", "C3" }.Select(a => sheets[1].Cells[a].Value is double d ? (object)(int)d : sheets[1].Cells[a].Value).ToArray());
            }
            // The workbook, written beside the project file, is the one handed to the desktop
            // opener.
            Assert.Equal("open " + xlsx + "\n", File.ReadAllText(OpenLog));
        }
    }
}
