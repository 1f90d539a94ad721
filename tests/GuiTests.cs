using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Zennorio.Tests
{
    public class GuiTests
    {
        // Program.Main runs through the splash, registry and content types to the main window, which opens
        // a new project; nothing on the way ends in error.txt or an error report.
        [Fact]
        public void ProgramStartsToMainWindowWithNewProject()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "gui_" + Path.GetRandomFileName())).FullName;
            var projects = Path.Combine(dir, "projects");
            var psi = new ProcessStartInfo("mono", "\"" + new System.Uri(typeof(Program).Assembly.CodeBase).LocalPath + "\" -writableDir \"" + dir + "\"") { UseShellExecute = false };
            // the code's own variable that skips the disclaimer
            psi.EnvironmentVariables[ProjectUpload.UploadId.CreatorIdEnvironmentVariable] = "gui-test";
            using (var p = Process.Start(psi)) {
                try {
                    // MainForm.OnShown writes the crash flag, then the new project gets its extraction folder.
                    for (int i = 0; i < 900 && !p.HasExited
                        && !(File.Exists(Path.Combine(dir, "crashflag.txt")) && Directory.Exists(projects) && Directory.GetDirectories(projects).Any()); i++)
                        Thread.Sleep(100);
                    Thread.Sleep(2000);
                    Assert.False(p.HasExited);
                    Assert.True(Directory.GetDirectories(projects).Any());
                    Assert.False(File.Exists(Path.Combine(dir, "error.txt")));
                    Assert.False(Directory.Exists(Path.Combine(dir, "ErrorReport")) && Directory.EnumerateFileSystemEntries(Path.Combine(dir, "ErrorReport")).Any());
                }
                finally {
                    if (!p.HasExited)
                        p.Kill();
                }
            }
        }
    }
}
