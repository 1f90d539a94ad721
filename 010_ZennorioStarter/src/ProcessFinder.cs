using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Zennorio.Starter
{
    /// <summary>
    /// Yields each process paired with the module name of its main module, not a full path.
    /// Processes whose main module can't be read are skipped.
    /// </summary>
    public static class ProcessFinder
    {
        /// <summary>
        /// Get all currently running processes' names and their respective executable filenames.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, Process>> GetFileNamesRunning()
        {
            // Go through each running process.
            foreach (var process in Process.GetProcesses()) {
                // Try to get filename from process.
                // This can sometimes fail with Win32Exception or
                // because process has died.
                string executableFileName = null;
                try {
                    // Reading MainModule of another process can throw for 64-bit or elevated
                    // processes, or if the process exits in between. Any such process is skipped
                    // rather than failing the whole scan.
                    executableFileName = process.MainModule.ModuleName;
                } catch (System.ComponentModel.Win32Exception) {
                    // Don't handle.
                    continue;
                } catch (System.Exception) {
                    // Don't handle.
                    continue;
                }
                // Return process name and filename.
                if (!string.IsNullOrEmpty(executableFileName)) {
                    yield return new KeyValuePair<string, Process>(executableFileName, process);
                }
            }
        }

        /// <summary>
        /// Check whether there currently is a process running with the given executable filename.
        /// <para />
        /// E.g. "notepad.exe"
        /// </summary>
        public static bool IsFileNameRunning(string executableNameAndExtension)
        {
            // ToArray runs the full scan before matching, so every process is inspected even after
            // an early match.
            foreach (var fileName in GetFileNamesRunning().Select(pair => pair.Key).ToArray()) {
                // Filename must not be empty.
                // Check whether file path ends with the executable filename in question.
                // Ignore case.
                if (!string.IsNullOrEmpty(fileName) && fileName.EndsWith(executableNameAndExtension, System.StringComparison.OrdinalIgnoreCase)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Kill processes that are currently running with the given executable filename.
        /// <para />
        /// E.g. "notepad.exe"
        /// </summary>
        public static void KillFileNameRunning(string executableNameAndExtension)
        {
            foreach (var fileNameAndProcess in GetFileNamesRunning().ToArray()) {
                // The match is by suffix, so a process whose name only ends with the given name
                // also matches.
                if (!string.IsNullOrEmpty(fileNameAndProcess.Key) && fileNameAndProcess.Key.EndsWith(executableNameAndExtension, System.StringComparison.OrdinalIgnoreCase)) {
                    try {
                        // Kill can throw if the process already exited or access is denied. One
                        // failure must not stop the other matches from being killed.
                        fileNameAndProcess.Value.Kill();
                    } catch {
                        // Do nothing.
                    }
                }
            }
        }
    }
}
