using Zennorio.Starter.Properties;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Zennorio.Starter
{
    static class Program
    {
        /// <summary>
        /// Name of the main executable that is usually started by this program.
        /// </summary>
        private const string MainExecutableFileName = "BrabeLor.exe";

        /// <summary>
        /// For making a restarting process of the program.
        /// </summary>
        private const string RestartEnvironmentVariable = "ZENNORIO_RESTART";

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            try {
                // Start the main executable from the directory of this program.
                var processStartInfo = new ProcessStartInfo();
                // The main executable is resolved next to this launcher, not next to the current
                // directory.
                var myDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                processStartInfo.FileName = Path.Combine(myDirectory, MainExecutableFileName);
                // The caller's working directory is kept, so relative paths in the passed
                // arguments still resolve.
                processStartInfo.WorkingDirectory = Environment.CurrentDirectory;
                // Each argument is wrapped in quotes and inner quotes are escaped. Example: a b"c
                // becomes "a b\"c". A trailing backslash in an argument is not doubled.
                processStartInfo.Arguments = string.Join(" ", Environment.GetCommandLineArgs().Skip<string>(1)
                    .Select<string, string>(arg => "\"" + arg.Replace("\"", "\\\"") + "\"").ToArray());

                // Must run before starting the new instance. Otherwise the force-kill would match
                // and end the freshly started process too.
                WaitIfRestarting();

                try {
                    Process.Start(processStartInfo);
                } catch (Win32Exception) {
                    // Ignore possible invalid executable path.
                }
            } catch (Exception exception) {
                var exceptionText = exception.ToString();
                // The clipboard can be held by another process, so setting it is retried up to 10
                // times. The message box is shown either way.
                for (int i = 0; i < 10; i++) {
                    try {
                        // Copy text to clipboard.
                        Clipboard.SetText(exceptionText);
                        break;
                    } catch {
                    }
                }
                MessageBox.Show(exceptionText, "Unhandled exception!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// If program is being restarted, wait until other instance has closed.
        /// </summary>
        private static void WaitIfRestarting()
        {
            try {
                if (!IsRestarting) {
                    // Nothing to wait for, we are probably being started for the first time.
                    return;
                }

                // Poll every 500 ms. After 10 seconds of the old instance still running, stop
                // waiting and kill it instead.
                bool forceWaitForkill = false;
                var startTime = DateTime.UtcNow;
                while (true) {
                    // See if executable is still running.
                    bool isRunning = ProcessFinder.IsFileNameRunning(MainExecutableFileName);
                    if (!isRunning) {
                        // No longer running, nice!
                        break;
                    }
                    // Example: with a scan taking little time, about 20 polls happen before the
                    // deadline.
                    if (DateTime.UtcNow - startTime >= TimeSpan.FromSeconds(10)) {
                        forceWaitForkill = true;
                        break;
                    }
                    System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(500));
                }
                if (forceWaitForkill) {
                    // Force kill executable which is still running after some time of waiting.
                    ProcessFinder.KillFileNameRunning(MainExecutableFileName);
                }
            } catch (Exception) {
                // Ignore any errors here to make this as error-proof as possible.
            }
        }

        /// <summary>
        /// See whether <see cref="RestartEnvironmentVariable"/> enabled.
        /// </summary>
        /// <exception cref="FormatException"></exception>
        private static bool IsRestarting {
            get {
                string restartVariable;
                try {
                    restartVariable = Environment.GetEnvironmentVariable(RestartEnvironmentVariable, EnvironmentVariableTarget.Process);
                } catch {
                    restartVariable = null;
                }
                // Unset means a normal start. Only the exact integer 1 means a restart; any other
                // integer also counts as not restarting.
                if (restartVariable == null) {
                    // Not restarting.
                    return false;
                }
                int numeric;
                if (!int.TryParse(restartVariable, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out numeric)) {
                    throw new FormatException("Environment variable had invalid format! (" + RestartEnvironmentVariable + "=" + restartVariable + ")");
                }
                return (numeric == 1);
            }
        }
    }
}
