/*
 * Checks the starter end to end from a fresh temporary folder. The test copies the starter
 * assembly there as ZennorioStarter.exe, next to a shell script named BrabeLor.exe. It runs the
 * starter under mono from a subfolder with two arguments that need quoting, then compares what the
 * script recorded with the expected lines.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Zennorio.Tests
{
    public class StarterTests
    {
        // The starter starts BrabeLor.exe from its own folder with the caller's arguments and working directory.
        [Fact]
        public void StartsMainProgramFromOwnFolderWithQuotedArguments()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "starter_" + Path.GetRandomFileName())).FullName;
            var cwd = Directory.CreateDirectory(Path.Combine(dir, "cwd")).FullName;
            var starter = typeof(Zennorio.Starter.ProcessFinder).Assembly.Location;
            File.Copy(starter, Path.Combine(dir, "ZennorioStarter.exe"));
            var record = Path.Combine(dir, "record.txt");
            var fake = Path.Combine(dir, "BrabeLor.exe");
            // The script writes its working directory, then each argument in brackets, one per
            // line, so an argument split at its space or a lost quote shows up as a different set
            // of lines.
            File.WriteAllText(fake, "#!/bin/sh\npwd > '" + record + "'\nfor a in \"$@\"; do echo \"[$a]\" >> '" + record + "'; done\n");
            Process.Start("chmod", "+x '" + fake + "'").WaitForExit();

            var psi = new ProcessStartInfo("mono") { UseShellExecute = false, WorkingDirectory = cwd };
            // The second argument holds a space and the third an escaped quote, so mono's command
            // line reads "a\"b" and the starter receives a"b.
            psi.Arguments = "\"" + Path.Combine(dir, "ZennorioStarter.exe") + "\" \"my project.f3d\" \"a\\\"b\"";
            using (var p = Process.Start(psi)) {
                Assert.True(p.WaitForExit(60000));
                Assert.Equal(0, p.ExitCode);
            }
            // The starter may exit before the script it launched has run, so the test polls for
            // the record up to 100 times at 100 ms. It then waits 300 ms more so the script can
            // finish appending.
            for (int i = 0; i < 100 && !File.Exists(record); i++) System.Threading.Thread.Sleep(100);
            System.Threading.Thread.Sleep(300);
            var lines = File.ReadAllLines(record);
            Assert.Equal(new[] { cwd, "[my project.f3d]", "[a\"b]" }, lines);
        }
    }
}
