// Stand-in for the Windows process list by program name, which Mono lacks: there every other managed program is
// named after the runtime ("mono-sgen"), so a second copy cannot find the first by its own name. Compiled into the
// main program only off Windows, where this class nested in Program is taken before System.Diagnostics.Process.
// A program's name is that of the first .exe on its command line (mono [options] path/Name.exe ...), else the
// runtime's name for the process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Zennorio
{
    static partial class Program
    {
        sealed class Process
        {
            readonly System.Diagnostics.Process process;

            Process(System.Diagnostics.Process process, string processName)
            {
                this.process = process;
                ProcessName = processName;
            }

            public int Id => process.Id;

            public string ProcessName { get; }

            public IntPtr MainWindowHandle => process.MainWindowHandle;

            public static Process GetCurrentProcess()
            {
                var current = System.Diagnostics.Process.GetCurrentProcess();
                return new Process(current, ProgramName(current));
            }

            public static Process[] GetProcessesByName(string processName)
            {
                var found = new List<Process>();
                foreach (var process in System.Diagnostics.Process.GetProcesses())
                {
                    if (string.Equals(ProgramName(process), processName, StringComparison.OrdinalIgnoreCase))
                        found.Add(new Process(process, processName));
                }
                return found.ToArray();
            }

            public static System.Diagnostics.Process Start(string fileName) => System.Diagnostics.Process.Start(fileName);

            static string ProgramName(System.Diagnostics.Process process)
            {
                try
                {
                    string exe = File.ReadAllText("/proc/" + process.Id + "/cmdline").Split('\0')
                        .FirstOrDefault(arg => arg.EndsWith(".exe", StringComparison.OrdinalIgnoreCase));
                    return exe != null ? Path.GetFileNameWithoutExtension(exe) : process.ProcessName;
                }
                catch (Exception) // the process has ended meanwhile
                {
                    return null;
                }
            }
        }
    }
}
