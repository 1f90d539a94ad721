// Stand-in for the desktop's file opener (the Windows shell opening a folder or an .xlsx through
// Process.Start(path)), which Mono lacks: there Process.Start(path) throws Win32Exception. Compiled into
// ArborSonic3DExtractor only off Windows, where this class in the program's own namespace is taken before
// System.Diagnostics.Process. The path goes to the file that EXTRACTOR_OPEN_LOG names ("open <path>", one a
// line) when it is set, else to xdg-open; without xdg-open nothing is opened.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace ArborSonic3DExtractor
{
	static class Process
	{
		public static void Start(string fileName)
		{
			string log = Environment.GetEnvironmentVariable("EXTRACTOR_OPEN_LOG");
			if(!string.IsNullOrEmpty(log)) { File.AppendAllText(log, "open " + fileName + "\n"); return; }
			try { System.Diagnostics.Process.Start(new ProcessStartInfo("xdg-open", "\"" + fileName + "\"") { UseShellExecute = false })?.Dispose(); }
			catch(Win32Exception) { }
		}
	}
}
