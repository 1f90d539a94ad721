/*
 * Builds crash reports for the extractor from an exception plus context gathered from disk: the
 * app version from a text file beside the assembly, the UI language, the user's email and any
 * existing files named on the command line. ArborSonic3DExtractorErrorReport is the only way to
 * create a report, and callers must handle a null result. The static members that load
 * translations and the email are used on their own, with no report instance. A report is written
 * into the app-data ErrorReport folder by TrySave or TrySaveAndSendAsync.
 */
using Zennorio.ErrorReport;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.XPath;
using Version=System.Version;
using System.Threading;
using System.Threading.Tasks;

namespace ArborSonic3DExtractor
{
	public class ArborSonic3DExtractorErrorReport : CommandLineErrorReportBase
	{
		private ArborSonic3DExtractorErrorReport(Exception exception, bool sendClicked) : base("ArborSonic3DExtractor", exception, sendClicked) { }
		/// <summary>
		/// Returns null instead of throwing when building the report fails, so callers must check
		/// the result. A null exception still throws ArgumentNullException.
		/// </summary>
		public static ArborSonic3DExtractorErrorReport FromException(Exception exception, bool sendClicked)
		{
			if(exception == null) { throw new ArgumentNullException(nameof(exception)); }
			try { return new ArborSonic3DExtractorErrorReport(exception, sendClicked); }
			catch(Exception ex2) { Log.Error("Failed to create error report!", ex2); return null; }
		}
	}

	public class CommandLineErrorReportBase
	{
		protected readonly ErrorReportBuilder errorReportBuilder;

		/// <summary>
		/// Runs once per process, before the first report is built, and sets a shared callback that
		/// renders stack traces as the text of an EnhancedStackTrace.
		/// </summary>
		static CommandLineErrorReportBase()
		{
			ErrorReportBuilder.InfoBuilder.DemystifyStackTraceCallback = exception => new EnhancedStackTrace(exception).ToString();
		}
		/// <summary>
		/// The builder is assigned first because TryGetCurrentLanguage records its own failures on
		/// errorReportBuilder.Info. If AppVersion.txt is missing or unreadable, the version falls
		/// back to 1.0.
		/// </summary>
		protected CommandLineErrorReportBase(string appName, Exception exception, bool sendClicked)
		{
			errorReportBuilder = new ErrorReportBuilder(appName, (LoadMainAppVersion() ?? Version.Parse("1.0")), "Desktop", ArborSonic3DAppDataDirPath, preferAnonymity: false);
			errorReportBuilder.Info.AppLanguage = TryGetCurrentLanguage();
			errorReportBuilder.Info.Email = TryLoadEmail();
			errorReportBuilder.Info.Exception = exception;
			errorReportBuilder.Info.UserClickedSend = sendClicked;
			errorReportBuilder.Info.AddCustom("Application", "GUI state", (sendClicked ? "email entry: send clicked" : "email entry: closed by user"));
			AddParameterFiles();
		}

		public static string LoadEmailAddress() { return TryLoadEmail(); }
		public static void SaveEmailAddress(string email) { TrySaveEmail(email); }

		#region #-R-# TryGetCurrentLanguage ...
		/// <summary>
		/// When the language lookup throws, the exception is stored on the report as an internal
		/// exception and the language is left null, so the report is still built.
		/// </summary>
		private System.Globalization.CultureInfo TryGetCurrentLanguage()
		{
			try
			{
#pragma warning disable CS0618 // Type or member is obsolete
				return Zennorio.ArborSonic3D.Utils.CsvTranslations.CurrentLanguage;
#pragma warning restore CS0618 // Type or member is obsolete
			}
			catch(Exception ex)
			{
				errorReportBuilder.Info.SetErrorReportInternalException("TryGetCurrentLanguage", ex);
				return null;
			}
		}
		#endregion #-R-# ... TryGetCurrentLanguage

		#region #-R-# LoadMainAppVersion ...
		/// <summary>
		/// Reads AppVersion.txt from the folder of this assembly. For example, "2.5.1" parses to
		/// that version. A missing file, a malformed value or any IO error returns null.
		/// </summary>
		private static Version LoadMainAppVersion()
		{
			try
			{
				string path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(CommandLineErrorReportBase).Assembly.Location), "AppVersion.txt");
				if(!System.IO.File.Exists(path)) { return null; }
				return Version.Parse(System.IO.File.ReadAllText(path));
			}
			catch { return null; }
		}
		#endregion #-R-# ... LoadMainAppVersion

		#region #-R-# LoadLanguage ...
		/// <summary>
		/// Finds the language by running a regex over the raw settings text rather than parsing the
		/// XML. For example, Language t="s" v="de-DE" /&gt; yields "de-DE". No file, no match or an
		/// unknown culture name all return English.
		/// </summary>
		private static System.Globalization.CultureInfo LoadLanguageFromSettings()
		{
			System.Globalization.CultureInfo defaultLanguage = Zennorio.ArborSonic3D.Utils.CsvTranslations.EnglishLanguage;
			try
			{
				string path = ArborSonic3DSettingsFilePath;
				if(!System.IO.File.Exists(path)) { return defaultLanguage; }
				string settingsFileText = System.IO.File.ReadAllText(path);
				Match match = Regex.Match(settingsFileText, @"Language\s+t=""s""\s+v=""([^""]*)""\s*/>", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
				if(!match.Success) { return defaultLanguage; }
				return CultureInfo.GetCultureInfo(match.Groups[1].Value);
			}
			catch { return defaultLanguage; }
		}
		#endregion #-R-# ... LoadLanguage

		#region #-R-# LoadTranslations ...
		/// <summary>Also loads the app's user language preference.</summary>
		public static void InitializeTranslation()
		{
			// The embedded CSV must be loaded before the language is set. Main calls this before
			// any CsvTranslations.Get lookup.
			Zennorio.ArborSonic3D.Utils.CsvTranslations.LoadEmbeddedCsv("ArborSonic3DExtractor.translations.csv", typeof(CommandLineErrorReportBase).Assembly);
#pragma warning disable CS0618 // Type or member is obsolete
			Zennorio.ArborSonic3D.Utils.CsvTranslations.CurrentLanguage = LoadLanguageFromSettings();
#pragma warning restore CS0618 // Type or member is obsolete
		}
		#endregion #-R-# ... LoadTranslations

		/// <summary>
		/// Attaches every command-line argument after the executable path that names an existing
		/// file, so switches such as --images are left out. Any failure is ignored so that building
		/// the report goes on.
		/// </summary>
		private void AddParameterFiles()
		{
			try
			{
				foreach(string file in Environment.GetCommandLineArgs().Skip(1))
				{
					string filePath = Zennorio.ArborSonic3D.Utils.IO.LongPath.FromFullPath(file);
					if(System.IO.File.Exists(filePath)) { AddFile(filePath); }
				}
			}
			catch { }
		}

		#region #-R-# App creator data ...
		protected static string ArborSonic3DAppDataDirPath { get { return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Zennorio ArborSonic3D"); } }
		/// <summary>
		/// Prefers AppSettings.xml in the app-data folder. Otherwise it returns the path beside the
		/// assembly even if that file does not exist, so callers check existence themselves.
		/// </summary>
		protected static string ArborSonic3DSettingsFilePath
		{
			get
			{
				string path = System.IO.Path.Combine(ArborSonic3DAppDataDirPath, "AppSettings.xml");
				if(System.IO.File.Exists(path)) { return path; }
				string appPath = typeof(CommandLineErrorReportBase).Assembly.Location;
				string appDir = System.IO.Path.GetDirectoryName(appPath);
				return System.IO.Path.Combine(appDir, "AppSettings.xml");
			}
		}
		public static string ErrorReportsDirPath { get { return System.IO.Path.Combine(ArborSonic3DAppDataDirPath, "ErrorReport"); } }
		private static string EmailFilePath { get { return System.IO.Path.Combine(ArborSonic3DAppDataDirPath, "email.txt"); } }
		/// <summary>
		/// Unlike ArborSonic3DSettingsFilePath, this has no fallback beside the assembly and is
		/// used only for reading the email.
		/// </summary>
		private static string ArborSonic3D_DesktopSettingsFilePath { get { return System.IO.Path.Combine(ArborSonic3DAppDataDirPath, "AppSettings.xml"); } }
		protected static string TryLoadEmail()
		{
			// Tries email.txt first, then the settings file. It never returns null: when both give
			// nothing, it returns an empty string.
			return (LoadEmail_FromFile() ?? LoadEmail_FromSettings() ?? string.Empty);
		}
		protected static void TrySaveEmail(string email)
		{
			try
			{
				string path = EmailFilePath;
				string dir = System.IO.Path.GetDirectoryName(path);
				System.IO.Directory.CreateDirectory(dir);
				// Creates the folder first, then writes the trimmed address. A null email is
				// written as an empty file.
				System.IO.File.WriteAllText(path, (email?.Trim() ?? string.Empty));
			}
			catch(Exception ex) { Log.Debug("Failed to save email to text file!", ex); }
		}
		protected static string LoadEmail_FromFile()
		{
			try
			{
				string path = EmailFilePath;
				if(!System.IO.File.Exists(path)) { return null; }
				return System.IO.File.ReadAllText(path).Trim();
			}
			catch(Exception ex) { Log.Debug("Failed to load email from text file!", ex); return null; }
		}
		private static string LoadEmail_FromSettings()
		{
			try
			{
				string path = ArborSonic3D_DesktopSettingsFilePath;
				if(!System.IO.File.Exists(path)) { return null; }
				XDocument doc = XDocument.Load(path, LoadOptions.None);
				// The null-conditional chain returns null when the element or its v attribute is
				// missing, so the caller falls through to the empty default.
				return
					doc
					.XPathSelectElement("/o/ContactInfo/EmailAddress")
					?.Attribute("v")?.Value?.Trim()
					;
			}
			catch(Exception ex) { Log.Debug("Failed to load email from settings file!", ex); return null; }
		}
		#endregion #-R-# ... App creator data

		public void AddFile(string filePath, bool throwIfAlreadyAdded = false)
		{
			errorReportBuilder.AddFileToRoot(filePath, throwIfAlreadyAdded);
		}

		public bool HasException { get { return errorReportBuilder.Info.Exception != null; } }
		public override string ToString()
		{
			return errorReportBuilder.Info.ToString();
		}

		/// <summary>
		/// Returns false when the path is empty or anything throws. A cancellation also surfaces as
		/// a caught exception and gives false. An exception that the library returns is logged even
		/// when it reports success.
		/// </summary>
		public async Task<bool> TrySaveAndSendAsync(CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress = null)
		{
			try
			{
				string dirPath = ErrorReportsDirPath;
				if(string.IsNullOrEmpty(dirPath)) { return false; }
				(bool success, Exception exception) = await ErrorReportDirectory.TrySaveAndSendAsync(errorReportBuilder, dirPath, cancellationToken, progress);
				if(exception != null) { Log.Error($"{nameof(ErrorReportDirectory)}.{nameof(ErrorReportDirectory.TrySaveAndSendAsync)} returned an exception!", exception); }
				return success;
			}
			catch(Exception ex) { Log.Error("Failed to send error report", ex); return false; }
		}

		public bool TrySave()
		{
			try
			{
				string dirPath = ErrorReportsDirPath;
				if(string.IsNullOrEmpty(dirPath)) { return false; }
				// The path of the saved report is not used; only the success flag and any returned
				// exception matter here.
				bool success = ErrorReportDirectory.TrySave(errorReportBuilder, dirPath, out string reportPath, out Exception exception);
				if(exception != null) { Log.Error($"{nameof(ErrorReportDirectory)}.{nameof(ErrorReportDirectory.TrySave)} returned an exception!", exception); }
				return success;
			}
			catch(Exception ex) { Log.Error("Failed to save error report", ex); return false; }
		}

		public static void BeginSendUnsentReports()
		{
			ErrorReportDirectory.BeginSendUnsentReports(ErrorReportsDirPath);
		}
	}
}
