/*
 * Builds, saves and optionally sends a crash or log report bundle for the desktop app, and keeps a
 * crash flag file and the user's contact email on disk. FromException or FromLogs creates an
 * instance, then fills it in a fixed order: current project and layer, XML logs, CSV logs plus the
 * in-memory log, recovery copies of open projects, and the settings file. Each step catches its
 * own failure and records it in the report, so one failing step does not stop the rest.
 * HandleAsync is the entry point for unhandled exceptions: it builds the report off the UI thread,
 * shows the dialog, then sends or saves the report. A shared semaphore lets only one handling run
 * at a time.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.XPath;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.Content;
using Zennorio.Controller;
using Zennorio.ErrorReport;
using Zennorio.Gui;
using Zennorio.Log;
using Zennorio.Utils;
using Zennorio.WinForms.Utils;
using Mechanical.Core;
using Mechanical.MVVM;
using ErrorReportForm = Zennorio.Gui.ErrorReportForm;

namespace Zennorio
{
    public class ArborSonic3DErrorReport
    {
        #region Static members

        private const string ErrorReportDirectoryName = "ErrorReport";

        /// <summary>
        /// Created with a count of one, so at most one HandleAsync call holds it at a time; later
        /// calls wait in WaitAsync until the current one releases it in its finally block.
        /// </summary>
        private static readonly SemaphoreSlim handleLock;

        static ArborSonic3DErrorReport()
        {
            handleLock = new SemaphoreSlim(1);
            // Set once for the whole process, so every report built after this type is first used
            // renders stack traces through EnhancedStackTrace instead of the plain exception text.
            ErrorReportBuilder.InfoBuilder.DemystifyStackTraceCallback = exception => new EnhancedStackTrace(exception).ToString();
        }

        public static string Print(Exception ex)
            => ErrorReportBuilder.Print(ex);

        private static string CrashIndicatorFilePath
            => Path.Combine(Program.AppPaths.WritableDir, "crashflag.txt");

        /// <summary>
        /// Returns true only when the flag file already existed. It returns false both after
        /// creating the file now and when creating it failed, so a caller can tell whether an
        /// earlier run left the flag behind.
        /// </summary>
        public static bool SaveCrashIndicatorFile()
        {
            try
            {
                if (File.Exists(CrashIndicatorFilePath)) return true;

                // Save
                File.WriteAllText(CrashIndicatorFilePath, string.Empty, Encoding.ASCII);
            }

            catch (Exception ex)
            {
                // The logging call is wrapped too, so a failing logger cannot turn a flag-file
                // problem into a new exception here.
                try { FLog.Error("Failed to create crash indicator file!", ex); }
                catch { }
            }

            return false;
        }

        /// <summary>
        /// Missing files are not an error; any delete failure is logged as a warning and swallowed.
        /// </summary>
        public static void DeleteCrashIndicatorFile()
        {
            try
            {
                if (!File.Exists(CrashIndicatorFilePath)) return;

                // Delete
                File.Delete(CrashIndicatorFilePath);
            }
            catch (Exception ex)
            {
                try { FLog.Warn("Unable to check for crash indicator file!", ex); }
                catch { }
                return;
            }
        }

        /// <summary>
        /// Both email sources resolve against OldCommon's default writable folder, while
        /// AddAppSettings reads AppSettings.xml from Program.AppPaths.WritableDir; these can be
        /// different files.
        /// </summary>
        private static string EmailFilePath
            => Path.Combine(OldCommon.AppPaths.DefaultWritableDir, "email.txt");

        private static string ArborSonic3D_DesktopSettingsFilePath
            => Path.Combine(OldCommon.AppPaths.DefaultWritableDir, "AppSettings.xml");

        protected static string TryLoadEmail()
        {
            // The plain text file wins; the settings XML is consulted only when the text file is
            // absent or unreadable, and an empty string is returned when neither yields a value.
            return LoadEmail_FromFile() ?? LoadEmail_FromSettings() ?? string.Empty;
        }

        protected static void TrySaveEmail(string email)
        {
            try
            {
                string emailFilePath = EmailFilePath;
                // Creates the folder first so the write works on a fresh install; a null email is
                // written as an empty file.
                Directory.CreateDirectory(Path.GetDirectoryName(emailFilePath));
                File.WriteAllText(emailFilePath, email?.Trim() ?? string.Empty);
            }
            catch (Exception ex)
            {
                FLog.Debug("Failed to save email to text file!", ex);
            }
        }

        protected static string LoadEmail_FromFile()
        {
            try
            {
                string emailFilePath = EmailFilePath;
                if (!File.Exists(emailFilePath)) return null;
                // An existing but blank file returns an empty string, not null, so the ?? chain in
                // TryLoadEmail stops here and the settings file is not consulted.
                return File.ReadAllText(emailFilePath).Trim();
            }
            catch (Exception ex)
            {
                FLog.Debug("Failed to load email from text file!", ex);
                return null;
            }
        }

        private static string LoadEmail_FromSettings()
        {
            try
            {
                string settingsFilePath = ArborSonic3D_DesktopSettingsFilePath;
                if (!File.Exists(settingsFilePath)) return null;

                var doc = XDocument.Load(settingsFilePath, LoadOptions.None);

                // Reads the v attribute of the EmailAddress element under the root o and
                // ContactInfo; any missing element or attribute yields null through the ?. chain.
                return doc.XPathSelectElement("/o/ContactInfo/EmailAddress")?.Attribute("v")?.Value?.Trim();
            }
            catch (Exception ex)
            {
                FLog.Debug("Failed to load email from settings file!", ex);
                return null;
            }
        }

        #endregion

        #region Construction

        private readonly IApplicationSettings appSettings;
        private readonly ErrorReportBuilder errorReportBuilder;

        /// <summary>
        /// Construction order matters: the builder must exist before TryGetAppLanguage, because
        /// that method records its own failure on errorReportBuilder.Info.
        /// </summary>
        private ArborSonic3DErrorReport(IApplicationSettings applicationSettings, Exception exception, bool? isFatalError)
        {
            // A missing app version falls back to new Version(), which is 0.0, so the builder
            // always receives a non-null version.
            errorReportBuilder = new ErrorReportBuilder("ArborSonic3D", Program.AppVersion ?? new Version(), "Desktop", Program.AppPaths.WritableDir);

            appSettings = applicationSettings ?? throw new ArgumentNullException(nameof(applicationSettings));
            BackupFileNames = new StringBuilder();

            errorReportBuilder.Info.AppLanguage = TryGetAppLanguage();
            errorReportBuilder.Info.Email = TryLoadEmail();

            errorReportBuilder.Info.Exception = exception;
            IsFatalError = isFatalError;

            // FromLogs passes null, so log-only reports carry no Fatal error entry, while
            // exception reports always record True or False.
            if (IsFatalError.HasValue)
                errorReportBuilder.Info.AddCustom("Other", "Fatal error", IsFatalError.Value.ToString());
        }

        /// <summary>
        /// Builds a report with no exception attached, holding only logs, projects and settings. It
        /// returns null when no IApplicationSettings is registered or the constructor throws; the
        /// Add steps catch their own errors.
        /// </summary>
        public static ArborSonic3DErrorReport FromLogs()
        {
            var appSettings = Program.Registry.TryGetOne<IApplicationSettings>();
            if (appSettings == null) return null;

            try
            {
                var result = new ArborSonic3DErrorReport(appSettings, null, null);
                result.LoadAppInfo();
                result.AddXmlLogFiles();
                result.AddCsvLogFiles();
                result.AddProjects();
                result.AddAppSettings();
                return result;
            }
            catch (Exception ex)
            {
                FLog.Error("Failed to create error report!", ex);
            }

            return null;
        }

        /// <summary>
        /// Same fill sequence as FromLogs, but attaches the exception and the fatal flag. A null
        /// exception throws at once instead of returning null.
        /// </summary>
        public static ArborSonic3DErrorReport FromException(Exception exception, bool isFatalError)
        {
            if (exception is null) throw new ArgumentNullException(nameof(exception));

            var appSettings = Program.Registry.TryGetOne<IApplicationSettings>();
            if (appSettings == null) return null;

            try
            {
                var result = new ArborSonic3DErrorReport(appSettings, exception, isFatalError);
                result.LoadAppInfo();
                result.AddXmlLogFiles();
                result.AddCsvLogFiles();
                result.AddProjects();
                result.AddAppSettings();
                return result;
            }
            catch (Exception ex)
            {
                FLog.Error("Failed to create error report!", ex);
            }

            return null;
        }

        public bool HasException => errorReportBuilder.Info.Exception != null;
        public bool? IsFatalError { get; }
        
        /// <summary>
        /// Forwards straight to the builder info, so setting it after saving has no effect on an
        /// already written report.
        /// </summary>
        public bool IsSilentReport 
        { 
            get => errorReportBuilder.Info.IsSilentReport; 
            set => errorReportBuilder.Info.IsSilentReport = value; 
        }

        /// <summary>
        /// Write-only; each non-empty value is added as another Application / GUI state custom
        /// entry, and null or empty values are ignored.
        /// </summary>
        public string GuiState
        {
            set
            {
                if (string.IsNullOrEmpty(value)) return;
                errorReportBuilder.Info.AddCustom("Application", "GUI state", value);
            }
        }

        #endregion
        #region Email

        public string EmailAddress
        {
            get => errorReportBuilder.Info.Email;

            set
            {
                // Null becomes an empty string and whitespace is trimmed, matching what
                // TrySaveEmail writes to disk.
                string email = value?.Trim() ?? string.Empty;
                errorReportBuilder.Info.Email = email;
            }
        }

        public void SaveContactInfo()
        {
            TrySaveEmail(EmailAddress);
        }

        #endregion
        #region Application info

        public string CurrentProjectName { get; private set; }
        public string CurrentLayerName { get; private set; }

        /// <summary>
        /// Both names are reset to empty first, so if the project lookup throws part way, the
        /// properties stay empty or partly filled and the failure is recorded in the report.
        /// </summary>
        private void LoadAppInfo()
        {
            CurrentProjectName = string.Empty;
            CurrentLayerName = string.Empty;

            try
            {
                var projects = ProjectContent.Instances;

                // Only the first selected project is used; with none selected, both names stay
                // empty and no custom entries are added.
                var currProject = projects.FirstOrDefault(p => p.IsSelected);

                if (currProject.NotNullReference())
                {
                    CurrentProjectName = currProject.ProjectName ?? string.Empty;

                    // A direct cast: a Tree entry of another type throws InvalidCastException,
                    // which the catch below records as an internal report error.
                    var tree = (TreeContent)currProject.Find("Tree");

                    var currLayer = tree.NullReference() 
                        ? null 
                        : tree.Layers.FirstOrDefault(l => l.IsSelected);

                    // The layer name is used only when a selected layer exists and its LayerName
                    // reports IsValid; otherwise an empty string, which suppresses the Current
                    // layer entry.
                    CurrentLayerName = currLayer.NotNullReference() && currLayer.LayerName.IsValid
                        ? currLayer.LayerName.Value
                        : string.Empty;
                }

                if (!string.IsNullOrEmpty(CurrentProjectName))
                    errorReportBuilder.Info.AddCustom("Application", "Current project", CurrentProjectName);

                if (!string.IsNullOrEmpty(CurrentLayerName))
                    errorReportBuilder.Info.AddCustom("Application", "Current layer", CurrentLayerName);
            }
            catch (Exception ex)
            {
                errorReportBuilder.Info.SetErrorReportInternalException(nameof(LoadAppInfo), ex);
            }
        }

        private CultureInfo TryGetAppLanguage()
        {
            try
            {
                return CsvTranslations.CurrentLanguage;
            }
            catch (Exception ex)
            {
                errorReportBuilder.Info.SetErrorReportInternalException(nameof(TryGetAppLanguage), ex);
                return null;
            }
        }

        private void AddXmlLogFiles()
        {
            try
            {
                string logFilesDir = Program.AppPaths.WritableDir;

                if (!Directory.Exists(logFilesDir)) return;

                // Only top-level files matching f3dlog_*.xml in the writable folder are taken, and
                // each keeps its file name under xmllogs/ in the report.
                string[] files = Directory.GetFiles(logFilesDir, "f3dlog_*.xml", SearchOption.TopDirectoryOnly);

                if (files == null || files.Length == 0) return;

                foreach (string filePath in files)
                {
                    string fileName = Path.GetFileName(filePath);

                    // Add
                    errorReportBuilder.AddFile(filePath, "xmllogs/" + fileName);
                }
            }
            catch (Exception ex)
            {
                errorReportBuilder.Info.SetErrorReportInternalException(nameof(AddXmlLogFiles), ex);

                try { FLog.Error("Failed to add XML log files to error report (or log report)!", ex); }
                catch { }
            }
        }

        private void AddCsvLogFiles()
        {
            try
            {
                string logFilesDir = FLog.DirPath;

                if (!Directory.Exists(logFilesDir)) return;

                // Every file in the log folder is included regardless of extension.
                string[] files = Directory.GetFiles(logFilesDir, "*", SearchOption.TopDirectoryOnly);

                if (files == null || files.Length == 0) return;

                foreach (string filePath in files)
                {
                    bool compressAsZst = filePath.EndsWith(".zst", StringComparison.OrdinalIgnoreCase); // *.zst files are already compressed with ZStandard
                    errorReportBuilder.AddFile(filePath, "csvlogs/" + Path.GetFileName(filePath), false, compressAsZst);
                }

                // Flush the memory log containing a snapshot of CSV since the last disk write as it may contain errors (otherwise undisked)!
                string memoryLog = FLog.FlushMemoryLogToString(true);
                // An empty flush adds no memory_log.csv entry.
                if (!string.IsNullOrEmpty(memoryLog))
                {
                    errorReportBuilder.AddTextFile("csvlogs/memory_log.csv", memoryLog);
                }
            }
            catch (Exception ex)
            {
                errorReportBuilder.Info.SetErrorReportInternalException(nameof(AddCsvLogFiles), ex);

                try { FLog.Error("Failed to add CSV log files to error report (or log report)!", ex); }
                catch { }
            }
        }

        #endregion

        #region Projects

        /// <summary>
        /// After AddProjects this holds the folder of the last recovery file written, or null when
        /// none was written; BackupFileNames lists those file names, one per line.
        /// </summary>
        public string BackupDirectoryPath { get; private set; }
        public StringBuilder BackupFileNames { get; }

        private void AddProjects()
        {
            try
            {
                BackupDirectoryPath = null;
                // Cleared before the loop so a repeated call does not append to names from an
                // earlier run.
                BackupFileNames.Clear();

                var projects = ProjectContent.Instances;

                foreach (var project in projects)
                    AddProject(project);
            }
            catch (Exception ex)
            {
                errorReportBuilder.Info.SetErrorReportInternalException(nameof(AddProjects), ex);
            }
        }

        /// <summary>
        /// The original project file is added only when creating or adding the recovery copy fails,
        /// because the success path returns at the return below. Each failure is recorded in the
        /// report and logged.
        /// </summary>
        private void AddProject(ProjectContent project)
        {
            try
            {
                CreateRecoveryFile(project, out string recoveryFilePath);

                // Add
                errorReportBuilder.AddFile(recoveryFilePath, "projects/" + Path.GetFileName(recoveryFilePath));

                BackupDirectoryPath = Path.GetDirectoryName(recoveryFilePath);

                // Inserts a line break before every name except the first, so the builder ends up
                // newline-separated with no trailing blank line.
                if (BackupFileNames.Length > 0) BackupFileNames.AppendLine();
                BackupFileNames.Append(Path.GetFileName(recoveryFilePath));
                return;
            }
            catch (Exception ex)
            {
                errorReportBuilder.Info.SetErrorReportInternalException(nameof(AddProject), ex);

                FLog.Error("Failed to create recovery file!", ex);
            }

            try
            {
                AddOriginalProjectFile(project);
            }
            catch (Exception ex)
            {
                errorReportBuilder.Info.SetErrorReportInternalException(nameof(AddProject), ex);

                FLog.Error("Failed to locate original project file!", ex);
            }
        }

        private static void CreateRecoveryFile(ProjectContent project, out string recoveryFilePath)
        {
            string origFileName;

            // File.Exists returns false for a null path, so a project with no physical file gets
            // Unnamed as its base name.
            string origFilePath = project.TryGetPhysicalFilePath();

            // If the original file was extracted then it's name may not be stored within the project.
            // This is not a problem in itself, we just try to set the most informative recovery file name.
            // If not using the original file name, we leave original file name unspecified.

            if (File.Exists(origFilePath))
                origFileName = Path.GetFileNameWithoutExtension(origFilePath);
            else
                origFileName = "Unnamed";

            // Recovery copies are written to the user's Documents folder, not the app's writable
            // folder.
            string documentsDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // Invariant culture keeps the stamp in the same fixed form on every locale; the dashes
            // and underscore keep colons out of the file name.
            string timeStamp = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture);

            // Try: "Backup_{0}_{1}.f3d..."
            recoveryFilePath = Path.Combine(documentsDir, "Backup_" + timeStamp + "_" + origFileName + ".f3d");
            // The counter starts at 2 and is appended with no separator. If
            // Backup_<stamp>_Plot.f3d exists, the loop tries Backup_<stamp>_Plot2.f3d, then Plot3,
            // and so on until a free name is found.
            int i = 2;
            while (File.Exists(recoveryFilePath))
            {
                // Enforce uniqueness
                recoveryFilePath = Path.Combine(documentsDir, string.Format("Backup_{0}_{1}{2}.f3d", timeStamp, origFileName, i));
                i++;
            }

            // Called before writing the copy, and any exception from it propagates to AddProject,
            // which falls back to the original file.
            ProjectController.SaveExtractedXmlFile(project);

            // Save
            using (var locker = FileLocker.Lock(recoveryFilePath, FileMode.Create))
                project.SaveTo(locker);
        }

        /// <summary>
        /// Returns false when the project has no file on disk; the result is not used by
        /// AddProject.
        /// </summary>
        private bool AddOriginalProjectFile(ProjectContent project)
        {
            string origFilePath = project.TryGetPhysicalFilePath();

            if (!File.Exists(origFilePath))
                return false;

            // Add
            errorReportBuilder.AddFile(origFilePath, "projects/" + Path.GetFileName(origFilePath));

            return true;
        }

        #endregion

        #region AppSettings

        private void AddAppSettings()
        {
            try
            {
                string appSettingsFilePath = Path.Combine(Program.AppPaths.WritableDir, "AppSettings.xml");
                // Only added when present; the file goes to the root of the report rather than
                // into a subfolder.
                if (!File.Exists(appSettingsFilePath)) return;

                // Add
                errorReportBuilder.AddFileToRoot(appSettingsFilePath);
            }
            catch (Exception ex)
            {
                errorReportBuilder.Info.SetErrorReportInternalException(nameof(AddAppSettings), ex);
            }
        }

        #endregion

        #region Send & show progress

        /// <summary>
        /// Returns false when the reports folder cannot be resolved. An exception returned by the
        /// directory helper is only logged, and its success flag is passed back unchanged.
        /// </summary>
        public async Task<bool> TrySaveAndSendAsync(CancellationToken cancellationToken, IProgress<int> progress = null)
        {
            try
            {
                string reportsDirPath = ErrorReportsDirPath;

                if (string.IsNullOrEmpty(reportsDirPath))
                    return false;

                var (success, exception) = await ErrorReportDirectory.TrySaveAndSendAsync(this.errorReportBuilder, reportsDirPath, cancellationToken, progress);
                if (exception != null) 
                    FLog.Error("ErrorReportDirectory.TrySaveAndSendAsync returned an exception!", exception);

                return success;
            }
            catch (Exception ex)
            {
                FLog.Error("Failed to send error report", ex);
                return false;
            }
        }

        public bool TrySave()
        {
            try
            {
                string reportsDirPath = ErrorReportsDirPath;

                if (string.IsNullOrEmpty(reportsDirPath)) 
                    return false;

                // The saved path is discarded; as in the async variant, a returned exception is
                // logged without changing the result.
                bool success = ErrorReportDirectory.TrySave(this.errorReportBuilder, reportsDirPath, out _, out var exception);
                if (exception != null) 
                    FLog.Error("ErrorReportDirectory.TrySave returned an exception!", exception);

                return success;
            }
            catch (Exception ex)
            {
                FLog.Error("Failed to save error report", ex);
                return false;
            }
        }

        /// <summary>
        /// Null when the app has no writable folder, otherwise &lt;WritableDir&gt;\ErrorReport.
        /// Both save methods treat null as a failure.
        /// </summary>
        public static string ErrorReportsDirPath
        {
            get
            {
                string wdir = Program.AppPaths.WritableDir;
                if (string.IsNullOrEmpty(wdir))
                    return null;

                return Path.Combine(wdir, ErrorReportDirectoryName);
            }
        }

        #endregion

        public static void BeginSendUnsentReports()
        {
            // The path can be null here; whatever the directory helper does with that is up to it.
            ErrorReportDirectory.BeginSendUnsentReports(ErrorReportsDirPath);
        }

        public static async Task HandleAsync(
            Exception exception, bool isFatalError, Form parentForm = null, bool terminateOnFatalError = false,
            Action<ArborSonic3DErrorReport> onReportCreated = null,
            [CallerFilePath] string file = "", [CallerMemberName] string member = "", [CallerLineNumber] int line = 0)
        {
            // Returns before the try, so a null exception never takes or releases the semaphore.
            if (exception == null) return;

            try
            {
                // We dont want to handle new exceptions until the current handling event has completed.
                await handleLock.WaitAsync();

                // Records the caller's file name, line and member on the exception's Data, so the
                // call site travels with the exception into the report.
                exception.Data.SafeAdd("HandleAsync_CallSite", string.Format("{0}:{1}; {2}", Path.GetFileName(file), line, member));
                FLog.Error("Unhandled exception", exception, file, member, line);

                // Hard to say what exactly could have happened to the app GUI since the exception was thrown.
                // To prevent unacceptable exceptions like "The handle is invalid.", construct everything in a background thread.
                ArborSonic3DErrorReport report = await Task.Run(() =>
                {
                    // Any failure while building, including one thrown by onReportCreated,
                    // collapses to a null report, which leads to the no-report branch below.
                    try
                    {
                        var r = ArborSonic3DErrorReport.FromException(exception, isFatalError);
                        onReportCreated?.Invoke(r);
                        return r;
                    }
                    catch { return null; }
                });

                if (report == null)
                {
                    // With no report, the app still exits on a fatal error when asked to, skipping
                    // the dialog entirely.
                    if (terminateOnFatalError && isFatalError)
                    {
                        FLog.Debug("Terminating application due to fatal error!");
                        MainForm.FatalErrorEncountered = true;
                        ErrorReportForm.ExitApp();
                    }
                    return;
                }

                // Show GUI to the user
                bool sendClicked = await UI.InvokeAsync(() => ErrorReportForm.ShowDialog(report, parentForm));

                // Store user's decision (didn't click send but closed the report form)
                report.errorReportBuilder.Info.UserClickedSend = sendClicked;

                // Set [GUI state]
                report.GuiState = sendClicked ? "email entry: send clicked" : "email entry: closed by user";

                // Save to file or send automatically
                await FLog.DisableFileLoggingWhileAsync(async () =>
                {
                    // When Send was clicked, a progress form runs the save and send; otherwise the
                    // report is only saved on a background thread. The file logging is turned off
                    // while either one runs.
                    if (sendClicked)
                    {
                        await SendFileForm.ShowAsync(async (cancellationToken, progress) =>
                        {
                            await report.TrySaveAndSendAsync(cancellationToken, progress);
                        }, parentForm);
                    }
                    else
                    {
                        await Task.Run(() =>
                        {
                            return report.TrySave();
                        });
                    }
                });

                // Uses the flag stored on the report; it always equals isFatalError because
                // FromException stores it as given.
                if (terminateOnFatalError)
                {
                    if (report.IsFatalError == true)
                    {
                        FLog.Debug("Terminating application due to fatal error!");
                        MainForm.FatalErrorEncountered = true;
                        ErrorReportForm.ExitApp();
                    }
                }
            }
            finally
            {
                // Runs on every path after the wait, including early returns and exceptions, so
                // the next queued handler can proceed.
                handleLock.Release();
            }
        }
        /// <summary>
        /// Places the file at the top level of the report; a repeated path is accepted unless
        /// throwIfAlreadyAdded is true.
        /// </summary>
        public void AddFile(string filePath, bool throwIfAlreadyAdded = false)
        {
            errorReportBuilder.AddFileToRoot(filePath, throwIfAlreadyAdded);
        }

        /// <summary>
        /// Adds in-memory text at the given path inside the report, under the same duplicate rule
        /// as AddFile.
        /// </summary>
        public void AddTextFile(string zipfilePath, string content, bool throwIfAlreadyAdded = false)
        {
            errorReportBuilder.AddTextFile(zipfilePath, content, throwIfAlreadyAdded);
        }

        /// <summary>
        /// Returns the builder's text summary, which includes the exception, email and custom
        /// entries set above.
        /// </summary>
        public override string ToString() => errorReportBuilder.Info.ToString();

    }
}
