/*
 * A command-line helper for project files with the .f3d and .f3dx extensions. Main dispatches on
 * exactly one or two arguments: it registers or removes Explorer context-menu verbs that call this
 * executable again, copies images out of the project's zip archive, or exports the layers' time
 * rows to an .xlsx file beside the project. A project can be a zip holding project.f3d or a plain
 * XML file, and IsXmlFile tells the two apart by its first characters. Any unhandled failure shows
 * a translated error box and, unless it was an OS file error, an error-report window whose report
 * is saved to disk.
 */
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace ArborSonic3DExtractor
{
	class Program
	{
		private const string ImagesDir1Name = "images";
		private const string ImagesDir2Name = "project_Images";
		private const string F3dFileExtension = ".f3d";
		private const string F3dProgID = "BrabeLorProjectFile";
		private const string F3dxFileExtension = ".f3dx";
		private const string F3dxProgID = "BrabeLorAndroidProjectFile";

		static void Main(string[] args)
		{
			try
			{
				// Zero or more than two arguments end the program silently. Arguments that match
				// no branch below also do nothing.
				if(args == null || args.Length == 0) { return; }
				if(args.Length > 2) { return; }
				CommandLineErrorReportBase.InitializeTranslation();
				if(args.Length == 1 && string.Equals(args[0], "--install", StringComparison.OrdinalIgnoreCase)) { InstallShellCommands(); }
				else if(args.Length == 1 && string.Equals(args[0], "--uninstall", StringComparison.OrdinalIgnoreCase)) { UninstallShellCommands(); }
				else if(args.Length == 2 && string.Equals(args[0], "--images", StringComparison.OrdinalIgnoreCase)) { ExtractImages(parameter: args[1]); }
				else if(args.Length == 2 && string.Equals(args[0], "--timeRows", StringComparison.OrdinalIgnoreCase)) { ExportTimeRows(parameter: args[1]); }
			}
			catch(Exception ex)
			{
				string additionalErrorText = string.Empty;
				// For an OS file error, such as a locked file, its message is appended to the box
				// and the error-report window is skipped. The window opens only when no such
				// exception came back.
				if(FileLocker.FileStreamCtorException.IsOSError(ex, out Exception iOException))
				{
					additionalErrorText = Environment.NewLine + Environment.NewLine + iOException.Message;
				}
				System.Windows.Forms.MessageBox.Show(
					CsvTranslations.Get("ArborSonic3DExtractor", "SendingErrorReport") + additionalErrorText,
					CsvTranslations.Get("Common", "Error"),
					System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				if(iOException == null) { ShowErrorReportWindow(exception: ex); }
			}
		}

		/// <summary>
		/// Runs the form as its own message loop and treats a DialogResult of OK as the user
		/// clicking send. The report is only saved, not sent. Exceptions here are swallowed, so the
		/// program ends without a second error.
		/// </summary>
		private static void ShowErrorReportWindow(Exception exception)
		{
			try
			{
				System.Windows.Forms.Application.EnableVisualStyles();
				bool sendClicked;
				using(ErrorReportForm form = new ErrorReportForm())
				{
					System.Windows.Forms.Application.Run(form);
					sendClicked = (form.DialogResult == System.Windows.Forms.DialogResult.OK);
				}
				ArborSonic3DExtractorErrorReport.FromException(exception, sendClicked).TrySave();
			}
			catch { }
		}

		private static string ExtractorExecutablePath { get { return System.Reflection.Assembly.GetExecutingAssembly().Location; } }
		private static string MainAppExecutablePath
		{
			get
			{
				return Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "BrabeLor_Application.exe");
			}
		}
		/// <summary>
		/// Each access builds a new Command and looks up its caption again. Only Verb is used when
		/// uninstalling.
		/// </summary>
		private static ShellExtension.Command ExtractImagesCommand => new ShellExtension.Command(
			"extract_images",
			CsvTranslations.Get("ArborSonic3DExtractor", "ShellCommand_ExtractImages"),
			ToCommandString(ExtractorExecutablePath, "--images"),
			ToIconString(MainAppExecutablePath));
		private static ShellExtension.Command ExportTimeRowsCommand => new ShellExtension.Command(
			"export_timerows",
			CsvTranslations.Get("ArborSonic3DExtractor", "ShellCommand_ExportTimeRows"),
			ToCommandString(ExtractorExecutablePath, "--timeRows"),
			ToIconString(MainAppExecutablePath));
		private static string ToCommandString(string executablePath, string _switch)
		{
			// For example, with the path C:\x\e.exe and "--images" this gives "C:\x\e.exe"
			// --images "%1", where the shell puts the clicked file's path in place of %1.
			return "\"" + executablePath + "\" " + _switch + " \"%1\"";
		}
		private static string ToIconString(string executablePath)
		{
			// The ",0" suffix selects the first icon resource of the main application's
			// executable.
			return "\"" + MainAppExecutablePath + "\",0";
		}
		private static void InstallShellCommands()
		{
			// .f3d files get both verbs, while .f3dx files get only image extraction, which
			// matches what ExportTimeRows accepts.
			ShellExtension.Add(F3dFileExtension, F3dProgID, new ShellExtension.Command[] { ExtractImagesCommand, ExportTimeRowsCommand });
			ShellExtension.Add(F3dxFileExtension, F3dxProgID, new ShellExtension.Command[] { ExtractImagesCommand });
		}
		private static void UninstallShellCommands()
		{
			ShellExtension.Remove(F3dProgID, ExtractImagesCommand.Verb);
			ShellExtension.Remove(F3dProgID, ExportTimeRowsCommand.Verb);
			ShellExtension.Remove(F3dxProgID, ExtractImagesCommand.Verb);
		}
		private static void ExtractImages(string parameter)
		{
			string filePath = Path.GetFullPath(parameter);
			// && binds tighter than ||, so a .f3d file must not be plain XML, while any .f3dx file
			// is taken as a zip.
			if(string.Equals(F3dFileExtension, Path.GetExtension(filePath), StringComparison.OrdinalIgnoreCase) && !IsXmlFile(filePath) ||
				string.Equals(F3dxFileExtension, Path.GetExtension(filePath), StringComparison.OrdinalIgnoreCase))
			{
				// For example, C:\p\site.f3d extracts into the folder C:\p\site.
				string destinationDirectory = Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath));
				ExtractImages(filePath, destinationDirectory);
			}
		}
		/// <summary>
		/// The destination folder is created only when a matching entry is found, so a project
		/// without images leaves no empty folder. Each file gets the project name as a prefix, so
		/// images/photo.jpg from site.f3d becomes site_photo.jpg. A successful run opens the
		/// folder, and a run with no images shows an information box.
		/// </summary>
		private static void ExtractImages(string sourceFile, string destinationDirectory)
		{
			bool anyExtracted = false;
			using(FileStream fs = new FileStream(LongPath.FromFullPath(sourceFile), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				using(ZipArchive zip = new ZipArchive(fs, ZipArchiveMode.Read))
				{
					string namePrefix = Path.GetFileNameWithoutExtension(sourceFile);
					foreach(ZipArchiveEntry entry in zip.Entries)
					{
						if(IsDirectChildOfImagesDirectory(entry))
						{
							string destination = LongPath.FromFullPath(destinationDirectory);
							Directory.CreateDirectory(destination);
							string destinationFilePath = Path.Combine(destination, namePrefix + "_" + entry.Name);
							Extract(entry, destinationFilePath);
							anyExtracted = true;
						}
					}
				}
			}
			if(anyExtracted) { Process.Start(destinationDirectory); }
			else
			{
				System.Windows.Forms.MessageBox.Show(
					CsvTranslations.Get("ArborSonic3DExtractor", "NoImagesFound"),
					CsvTranslations.Get("Common", "Information"),
					System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
			}
		}
		/// <summary>
		/// Accepts only files lying directly in images or project_Images, compared
		/// case-insensitively. An entry such as images/a.png passes, a nested images/sub/a.png has
		/// a longer folder path and fails, and a folder entry such as images/ has no file name and
		/// fails.
		/// </summary>
		private static bool IsDirectChildOfImagesDirectory(ZipArchiveEntry entry)
		{
			string directoryPath = Path.GetDirectoryName(entry.FullName);
			if(string.IsNullOrEmpty(Path.GetFileName(entry.FullName))) { return false; }
			return
				string.Equals(directoryPath, ImagesDir1Name, StringComparison.OrdinalIgnoreCase) ||
				string.Equals(directoryPath, ImagesDir2Name, StringComparison.OrdinalIgnoreCase);
		}
		private static void Extract(ZipArchiveEntry entry, string filePath)
		{
			// FileMode.Create overwrites an earlier extraction of the same name.
			using(FileStream fileStream = new FileStream(LongPath.FromFullPath(filePath), FileMode.Create, FileAccess.Write, FileShare.Read))
			{
				using(Stream entryStream = entry.Open())
				{
					entryStream.CopyTo(fileStream);
				}
			}
		}

		/// <summary>
		/// Only .f3d is accepted. A plain-XML project is read directly, and a zipped one is read
		/// from its project.f3d entry. Both opens share ReadWrite access, so IsXmlFile can read the
		/// file while it is open here. The local Export swallows every exception, so a malformed
		/// project ends without any message.
		/// </summary>
		private static void ExportTimeRows(string parameter)
		{
			string filePath = Path.GetFullPath(parameter);
			if(!string.Equals(Path.GetExtension(filePath), F3dFileExtension, StringComparison.OrdinalIgnoreCase)) { return; }
			string path = LongPath.FromFullPath(filePath);
			void Export(Stream stream)
			{
				try { ExportTimeRows(path, stream); } catch { }
			}
			using(FileStream zipFileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				if(IsXmlFile(path))
				{
					Export(zipFileStream);
					return;
				}
				else
				{
					using(ZipArchive zip = new ZipArchive(zipFileStream, ZipArchiveMode.Read))
					{
						ZipArchiveEntry entry = zip.GetEntry("project.f3d");
						if(entry != null) { Export(entry.Open()); }
					}
				}
			}
		}
		/// <summary>
		/// Takes ownership of the stream and disposes it. Each layer is an o element whose Data
		/// holds a LayerName. Its elevation is the Plane_Center Z of its spatial child, or 0 when
		/// absent. A missing layer list, a missing name or missing time content throws
		/// FormatException. A layer with no time rows is left out of the export.
		/// </summary>
		private static void ExportTimeRows(string projectFilePath, Stream projectXmlStream)
		{
			using(projectXmlStream)
			{
				XDocument projectXmlDoc = XDocument.Load(projectXmlStream);
				// For each layer
				XElement[] layers = projectXmlDoc.XPathSelectElements("//o[child::Data[child::LayerName]]")?.ToArray();
				if((layers?.Length ?? 0) == 0) { throw new FormatException("Layers not found!"); }
				List<Tuple<string, double, List<TimeRowHelper>>> timeRowsInLayers = new List<Tuple<string, double, List<TimeRowHelper>>>();
				foreach(XElement layer in layers)
				{
					// Layer name
					string name = layer.XPathSelectElement("Data/LayerName")?.Attribute("v")?.Value;
					if(string.IsNullOrEmpty(name)) { throw new FormatException("Layer name not found!"); }
					// Layer elevation
					XElement elevationGroup = layer.XPathSelectElement("Children/o[child::Type[@t='s' and @v='Zennorio.Content.OuterExtSpatialContentType']]/Data");
					XElement elevationElement = elevationGroup?.XPathSelectElement("Plane_Center/Z[@t='d']");
					double elevation = 0;
					if(elevationElement != null) { elevation = double.Parse(elevationElement.Attribute("v").Value, NumberStyles.Float, CultureInfo.InvariantCulture); }
					// Time rows
					XElement timeContent = layer.XPathSelectElement("Children/o[child::Type[@v='Zennorio.Content.RowBasedTimeContentType']]");
					if(timeContent == null) { throw new FormatException("Time content not found!"); }
					XElement[] timeRows = timeContent.XPathSelectElements("Data/TimeRows/*")?.ToArray();
					if(timeRows != null && timeRows.Length > 0)
					{
						List<TimeRowHelper> rows = new List<TimeRowHelper>();
						foreach(XElement timeRowElement in timeRows)
						{
							TimeRowHelper row = new TimeRowHelper();
							// Each child element of a time row is one cell, taken from its v
							// attribute.
							foreach(XElement item in timeRowElement.Elements()) { string cell = item.Attribute("v")?.Value; row.Add(cell); }
							rows.Add(row);
						}
						timeRowsInLayers.Add(Tuple.Create(name, elevation, rows));
					}
				}
				ExportTimeRows(projectFilePath, timeRowsInLayers);
			}
		}
		/// <summary>
		/// Collects one time row as integer measurements, with an optional label in its first cell.
		/// </summary>
		private class TimeRowHelper
		{
			internal int SensorCount { get { return row.Count; } }
			internal bool IsLudwig { get { return !string.IsNullOrEmpty(LudwigText); } }
			internal string LudwigText { get; set; }
			internal int[] GetMeasurements()
			{
				return row.ToArray();
			}
			/// <summary>
			/// Only the first cell may be a label; every other cell, and a first cell that is not a
			/// label, must parse as an integer. A null or text cell throws FormatException.
			/// SensorCount therefore counts only the numeric cells.
			/// </summary>
			internal void Add(string text)
			{
				if(nothingAddedYet)
				{
					nothingAddedYet = false;
					if(IsLudwigLine(text, out int ludwigId))
					{
						LudwigText = "L" + ludwigId.ToString(CultureInfo.InvariantCulture);
						return;
					}
				}
				if(int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int time))
				{
					row.Add(time);
					return;
				}
				throw new FormatException("Could not parse measurement time! (" + text + ")");
			}
			/// <summary>
			/// The cell is trimmed and upper-cased, and every B becomes L. It is then L followed by
			/// digits only, since NumberStyles.None allows no sign or spaces. For example, " b12"
			/// becomes L12 with id 12, while "L-3" and "LB2" fail.
			/// </summary>
			private static bool IsLudwigLine(string cell, out int ludwigSensorId)
			{
				ludwigSensorId = -1;
				if(string.IsNullOrWhiteSpace(cell)) { return false; }
				string upper = cell.Trim().ToUpperInvariant().Replace('B', 'L');
				if(upper[0] == 'L' && int.TryParse(upper.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out int id))
				{
					ludwigSensorId = id;
					return true;
				}
				return false;
			}

			private readonly List<int> row = new List<int>();
			private bool nothingAddedYet = true;
		}
		/// <summary>
		/// Writes one worksheet per layer, ordered from highest to lowest elevation, into an .xlsx
		/// file beside the project. When saving fails, a warning box asks the user to close the
		/// file and nothing is opened. On success, the workbook is opened with its associated
		/// program.
		/// </summary>
		private static void ExportTimeRows(string projectFilePath, List<Tuple<string, double, List<TimeRowHelper>>> layers)
		{
			string savePath = Path.Combine(Path.GetDirectoryName(projectFilePath), Path.GetFileNameWithoutExtension(projectFilePath) + ".xlsx");
			using(ExcelPackage excel = new ExcelPackage())
			{
				foreach(Tuple<string, double, List<TimeRowHelper>> tuple in layers.OrderBy(tuple => tuple.Item2).Reverse().ToArray())
				{
					string name = tuple.Item1;
					List<TimeRowHelper> rows = tuple.Item3;
					if(rows.Count == 0) { continue; }
					ExcelWorksheet worksheet = excel.Workbook.Worksheets.Add(name);
					void WriteCell(int _row, int _col, object _value)
					{
						// The zero-based indexes are shifted because worksheet cells start at 1.
						worksheet.Cells[_row + 1, _col + 1].Value = _value;
					}
					// When any row has a label, column A is kept for labels and the sensor columns
					// start at B. For example, rows "L3,5,7" and "4,6,8" give headers 1 to 3 in
					// B1:D1, then A2=L3, B2=5, C2=7, and B3=4, C3=6, D3=8.
					bool anyLudwig = rows.Any(r => r.IsLudwig);
					int maxSensorId = rows.Max(r => r.SensorCount);
					int colCount = 0;
					if(anyLudwig) { colCount++; }
					// Headers
					for(int h = 1; h <= maxSensorId; h++)
					{
						WriteCell(0, colCount, h);
						colCount++;
					}
					// Contents
					int rowIndex = 1;
					foreach(TimeRowHelper row in rows)
					{
						// A row with no measurements, including a row that holds only a label, is
						// skipped and takes up no sheet row.
						if(row.SensorCount == 0) { continue; }
						colCount = 0;
						if(anyLudwig)
						{
							if(row.IsLudwig) { WriteCell(rowIndex, colCount, row.LudwigText); }
							colCount++;
						}
						foreach(int value in row.GetMeasurements())
						{
							WriteCell(rowIndex, colCount, value);
							colCount++;
						}
						rowIndex++;
					}
				}
				try
				{
					excel.SaveAs(new FileInfo(savePath));
				}
				catch
				{
					System.Windows.Forms.MessageBox.Show(
						CsvTranslations.Get("ArborSonic3DExtractor", "CloseFile"),
						CsvTranslations.Get("Common", "Warning"),
						System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
					return;
				}
			}
			Process.Start(savePath);
		}

		/// <summary>
		/// A missing file throws FileNotFoundException, because the check runs outside the try.
		/// Otherwise the file counts as XML only if its first six characters are exactly "&lt;?xml
		/// " in lower case. Checking stops at the first mismatch, and read errors return false.
		/// </summary>
		private static bool IsXmlFile(string filePath)
		{
			string path = LongPath.FromFullPath(filePath);
			if(!File.Exists(path)) { throw new FileNotFoundException(); }
			try
			{
				using(FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				using(System.IO.StreamReader streamReader = new System.IO.StreamReader(fs))
				{
					bool NextCharEquals(char ch)
					{
						int read = streamReader.Read();
						if(read == -1) { return false; }
						return (char)read == ch;
					}
					return NextCharEquals('<') && NextCharEquals('?') && NextCharEquals('x') && NextCharEquals('m') && NextCharEquals('l') && NextCharEquals(' ');
				}
			}
			catch { return false; }
		}
	}
}
