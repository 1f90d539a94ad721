/*
 * Starts the desktop application: it sets up paths, file logging, the version record, settings and
 * translations, then either runs the full startup or hands off to an instance that is already
 * running. On the full path a splash screen is shown while updates are checked, the disclaimer is
 * shown, and services, content types, editors and view resources are registered in the shared
 * Registry; after that the main form runs. Any exception thrown during startup ends in the outer
 * catch, which writes an error.txt file before handing the exception on. Version changes trigger
 * migrations that use the previous version number, and command-line arguments can survive an
 * installer restart through a file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.Content;
using Zennorio.ErrorReport;
using Zennorio.F3DModel;
using Zennorio.Gps;
using Zennorio.Gui;
using Zennorio.Log;
using Zennorio.Model.Units;
using Zennorio.OldCommon;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;
using Zennorio.ProjectUpload;
using Zennorio.Report;
using Zennorio.Sound;
using Zennorio.Taxonomy2;
using Zennorio.TimeRowReaders;
using Zennorio.Updater;
using Zennorio.Updater2;
using Zennorio.Updater2.Gui;
using Zennorio.Utils;
using Zennorio.View;
using Zennorio.View.Gui;
using Zennorio.View.PlatformBinding;

using Mechanical.Bootstrap;
using Mechanical.Core;

using Newtonsoft.Json;

using TheCodeKing.Net.Messaging;
using Zennorio.Gui;
using Zennorio.Common.Bootstrap;
using Zennorio.Common;
using Application = System.Windows.Forms.Application;

namespace Zennorio
{
    static partial class Program
    {

        /// <summary>
        /// Main fills these static properties during startup so that code outside the registry can
        /// reach them.
        /// </summary>
        public static IApplicationPaths AppPaths { get; private set; }

        public static Version AppVersion { get; private set; }

        public static IRegistry Registry { get; private set; }

        public static IApplicationSettings AppSettings { get; private set; }

        public static Translator Translator { get; private set; }

        public static Taxonomy2.RecentTreeSpeciesList RecentTreeSpeciesList { get; private set; }

        /// <summary>
        /// The static constructor runs before Main, so no log file can be created before the log
        /// directory has been chosen.
        /// </summary>
        static Program()
        {
            FLog.AllowCreatingLogFiles = false; // SetupFileLogging() will allow it after setup
        }

        [STAThread]
        static void Main()
        {
            // Declared outside the try so the catch block can hand the chosen directory to
            // SimpleExceptionSaving; while it is still null, errors go to the default writable
            // directory.
            string writableDir = null;

            try
            {
                ZennorioApp.InitializeSafeMode();
                WinFormsExceptionSource.Initialize();

                FLog.Debug("Application started");

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                try
                {
                    // PrelinkAll resolves the shcore.dll import up front, so where that DLL or
                    // entry point is missing the call throws here and is ignored, and startup
                    // continues without setting DPI awareness.
                    Marshal.PrelinkAll(typeof(SetProcessDpiAwarenessPInvoke));
                    SetProcessDpiAwarenessPInvoke.SetProcessDpiAwareness(0);
                }
                catch { }

                List<string> appArgs;
                // Arguments saved just before an update installer was started (see the
                // SetupDownloadedAndStarted case) take priority over the arguments of the current
                // process.
                if (!CmdLine.TryLoadCommandLineArgs(CmdLineArgsLostDueToUpdateInstall_FilePath, out appArgs, false))
                {

                    appArgs = CmdLine.ToList();

                }

                using (var mutex = OSMutex.Application(TimeSpan.Zero))
                {

                    // The option values are taken out of appArgs before the argument count is
                    // checked in the second-instance branch.
                    writableDir = CmdLine.RemoveOptionValue(appArgs, "-writableDir");

                    string updaterMetadataUrl = CmdLine.RemoveOptionValue(appArgs, "-updaterMetadataUrl");

                    var registry = new Registry();
                    Registry = registry;
                    // writableDir is passed by ref, so its value after this call is the one that
                    // is logged and later used for error saving.
                    var appPaths = new AppPaths(Application.ExecutablePath, ref writableDir, (msg, ex) => FLog.Warn(msg, ex), false);
                    AppPaths = appPaths;
                    registry.RegisterAndPrefer<IApplicationPaths>(AppPaths);
                    FLog.Debug("App paths determined.");
                    if (!string.IsNullOrEmpty(writableDir))
                    {
                        FLog.Debug("Writable directory specified as: \"" + writableDir + "\"");
                    }
                    else
                    {
                        FLog.Debug("Writable directory is application directory.");
                    }

                    // Log files can only be written from here on, because SetupFileLogging is what
                    // turns on AllowCreatingLogFiles.
                    SetupFileLogging();

                    // must be after SetupFileLogging()
                    Version appVersion, oldVersion;
                    GetAppVersions(out appVersion, out oldVersion);
                    AppVersion = appVersion;
                    ProjectContent.AppVersion = appVersion;
                    FLog.Debug("App. Version: " + AppVersion);

                    // trying to delete obsolete hell
                    foreach (string dirToDelete in new[] { "UnsentErrors", "ApplicationUpdates", "Updater" })
                    {
                        try
                        {
                            string filePath = Path.Combine(appPaths.WritableDir, dirToDelete);
                            System.IO.Directory.Delete(filePath, true);
                        }
                        catch { } // no file
                    }

                    AppCore.Register(new ErrorReportExceptionSink(), false);

                    // default app settings
                    string defaultAppSettingsFilePath = Path.Combine(appPaths.WritableDir, "AppSettings.xml");
                    // On first run, the settings file shipped in the application directory is
                    // copied into the writable directory; resetting its attributes to Normal
                    // removes a read-only flag the copy may carry, so that the settings can be
                    // saved later.
                    if (!File.Exists(defaultAppSettingsFilePath))
                    {
                        File.Copy(Path.Combine(appPaths.AppRootDir, "AppSettings.xml"), defaultAppSettingsFilePath, true);
                        File.SetAttributes(defaultAppSettingsFilePath, FileAttributes.Normal);
                    }
                    var settings = new AppSettings(defaultAppSettingsFilePath);
                    registry.RegisterAndPrefer<IApplicationSettings>(settings);
                    AppSettings = settings;

                    FLog.Debug("AppSettings.xml loaded.");

                    // A first run has a null oldVersion, which also counts as a change, so
                    // OnVersionChanged receives null as the previous version.
                    if (AppVersion != oldVersion)
                    {
                        FLog.Debug("Running version change handler...");
                        OnVersionChanged(oldVersion, appVersion, appPaths, settings);
                    }

                    if (settings.SoftwareRenderOnly)
                    {
                        Mesa.LoadDLL();
                    }

                    // The assembly is set before the Translator is constructed.
                    Translator.EmbeddedFileAssembly = typeof(Program).Assembly;
                    Translator = new Translator();
                    registry.RegisterAndPrefer<ITranslator>(Translator);

                    // The stored language code defaults to en-US; if no matching language is
                    // found, English is used.
                    CultureInfo lastUsedLanguage = Translator.FindLanguageByCode(settings.ReadString("/Gui/Language", "en-US"));
                    if (lastUsedLanguage == null)
                    {
                        Translator.Language = CsvTranslations.EnglishLanguage;
                        FLog.Warn(SafeString.InvariantFormat("Last used language not found, using the first one ({0}) instead.", Translator.Language.Name));
                    }
                    else
                    {
                        Translator.Language = lastUsedLanguage;
                        FLog.Debug(SafeString.InvariantFormat("Translator loaded. (language: {0})", Translator.Language.Name));
                    }

                    // Only this branch runs the full startup; the else branch looks for another
                    // process with the same name.
                    if (mutex.IsInCriticalSection)
                    {
                        ProjectContent.DeleteAllExtractionDirs(registry);
                        var splashScreen = new SplashScreen(Translator);
                        splashScreen.Show();
                        FLog.Debug("SplashScreen shown.");
                        splashScreen.SetSectionName("Translations");
                        Translator.GetCatalog("Common"); // prefetch
                        FLog.Debug("Prefetched translation catalogs.");
                        splashScreen.SetSectionName("Updates...");

                        string defaultWritableDir = OldCommon.AppPaths.DefaultWritableDir;
                        Dictionary<string, string> clientInfoDict = LatestAppInstaller.MetadataFileUrl.GetClientInfoDict(AppVersion, defaultWritableDir);
                        // The software-render setting is added to the client info that goes to the
                        // update metadata request, as the lowercase text true or false.
                        clientInfoDict.Add("mesa", settings.SoftwareRenderOnly.ToString().ToLowerInvariant());
                        string metadataFileUrl = LatestAppInstaller.MetadataFileUrl.GetArborSonic3D(clientInfoDict);
                        // The metadata URL override comes first from the -updaterMetadataUrl
                        // option, then from the settings value, and otherwise is an empty string.
                        var latest = LatestAppInstaller.DownloadLatestInfo(metadataFileUrl, clientInfoDict, UpdaterIntegration.Default, defaultWritableDir, updaterMetadataUrl ?? settings.ReadString("/Services/UpdaterMetadataUrl", string.Empty));

                        // If no update info was downloaded, latest is null and this flag is false.
                        bool offerDowngradeForInvalidStoreVersions = latest?.OfferDowngrade(AppVersion) ?? false;
                        if (latest != null)
                        {
                            if (latest.Version == AppVersion)
                            {
                                FLog.Debug(string.Format("No new update found. (version: {0})", AppVersion));
                            }
                            else
                            {
                                // A lower online version is offered only when OfferDowngrade
                                // allows it; for example, online 5.3.170 against a local 5.3.172
                                // is shown only if the flag is true.
                                bool offerDowngrade = latest.Version < AppVersion && offerDowngradeForInvalidStoreVersions;
                                if (latest.Version > AppVersion || offerDowngrade)
                                {
                                    Changelog changelog;
                                    Changelog.TryDownloadFrom(metadataFileUrl: settings.ReadString("/Services/ChangelogUrl", "https://updates.example/arborsonic3d/changelog.csv"),
                                        updaterIntegration: UpdaterIntegration.Default,
                                        result: out changelog);

                                    // If the changelog download fails, changelog is whatever
                                    // TryDownloadFrom left in it, and it is still passed to the
                                    // downloader form.
                                    var result = UpdaterForm.ShowUpdateDownloader(
                                        latest,
                                        Path.Combine(AppPaths.WritableDir, "download"),
                                        UpdaterIntegration.Default,
                                        changelog,
                                        AppVersion,
                                        defaultWritableDir,
                                        restartApp: null,
                                        noPassiveMode: false);
                                    switch (result)
                                    {
                                        case UpdateResult.Error:
                                            // no logging, already done in UpdaterForm
                                            break;
                                        case UpdateResult.UserCancelled:
                                            FLog.Debug("The user cancelled the update process.");
                                            break;
                                        case UpdateResult.SetupDownloadedAndStarted:
                                            FLog.Debug("A new installer was downloaded and started. Exiting...");
                                            // The arguments are saved before returning so that the
                                            // next start can restore them at the top of Main; the
                                            // finally block still calls Application.Exit.
                                            CmdLine.TrySaveToFile(CmdLineArgsLostDueToUpdateInstall_FilePath);
                                            return;
                                        default:
                                            // Any result not handled here is thrown, so it ends in
                                            // the outer catch and produces error.txt.
                                            throw new NotImplementedException(string.Format("Unknown update result: {0}!", result));
                                    }
                                }
                                else
                                {
                                    FLog.Debug(string.Format("Update skipped (current version: {0}; online version: {1}; offer downgrade: {2})", AppVersion, latest?.Version, offerDowngradeForInvalidStoreVersions));
                                }
                            }
                        }

                        // The disclaimer is skipped when the environment variables checked by
                        // HasZennorioEnvironmentVariables are present; if the user cancels it,
                        // Main returns without opening the main form.
                        if (!UploadQueue.HasZennorioEnvironmentVariables())
                        {
                            var disclaimerForm = new DisclaimerForm();
                            disclaimerForm.SetupTranslation(Translator, settings);
                            if (disclaimerForm.ShowDialog() == DialogResult.Cancel)
                            {
                                FLog.Debug("Disclaimer not accepted.");
                                return;
                            }
                        }

                        splashScreen.SetSectionName("Measurement Units");
                        UnitsService unitsService = new UnitsService();
                        // The stored measurement system name is parsed, with Metric used when
                        // nothing is stored.
                        unitsService.MeasurementSystem = EnumHelper<MeasurementSystem>.Parse(settings.ReadString("/Gui/MeasurementSystem", MeasurementSystem.Metric.ToString()));
                        registry.RegisterAndPrefer<IUnitsService>(unitsService);
                        FLog.Debug("UnitsService added.");

                        FLog.Debug("Loading latest taxonomy database...");
                        splashScreen.SetSectionName("Taxonomy");
                        LatestTaxonomy.LoadEmbedded();
                        FLog.Debug("Finished loading taxonomy database.");



                        var recentList = new RecentTreeSpeciesList();
                        string error;
                        // A failure to load the species list is only logged, and startup goes on
                        // with whatever recentList contains.
                        RecentTreeSpeciesListHelper.Load(settings, LatestTaxonomy.Database, recentList, out error);
                        if (!string.IsNullOrEmpty(error))
                        {
                            FLog.Warn("Failed to load tree species! (" + error + ")");
                        }
                        // Every change to the list writes it back into the settings; the settings
                        // file itself is flushed after the main form closes.
                        recentList.ListChanged += (s, e) => RecentTreeSpeciesListHelper.Save(settings, recentList);
                        RecentTreeSpeciesList = recentList;
                        FLog.Debug("Tree species loaded.");

                        splashScreen.SetSectionName("Content Types");
                        // When a type argument is given, the instance is registered under that
                        // base type, for example OuterExtSpatialContentType as SpatialContentType.
                        registry.RegisterAndPrefer(new DummyContentType());
                        registry.RegisterAndPrefer(new GeneralContentType());
                        registry.RegisterAndPrefer(new ProjectContentType());
                        registry.RegisterAndPrefer(new TreeContentType());
                        registry.RegisterAndPrefer(new LayerContentType());
                        registry.RegisterAndPrefer<SpatialContentType>(new OuterExtSpatialContentType());
                        registry.RegisterAndPrefer<TimeContentType>(new RowBasedTimeContentType());
                        registry.RegisterAndPrefer(new VelocityGraphContentType());
                        registry.RegisterAndPrefer(new ReferenceVelocityContentType());
                        registry.RegisterAndPrefer(new CracksContentType());
                        registry.RegisterAndPrefer<VelocityMapContentType>(new StdVelocityMapContentType());
                        registry.RegisterAndPrefer(new CrownContentType());
                        registry.RegisterAndPrefer(new StaticalContentType());
                        registry.RegisterAndPrefer(new AreaMapContentType());
                        registry.RegisterAndPrefer(new WeightAboveLayerContentType());
                        registry.RegisterAndPrefer(new StressContentType());
                        registry.RegisterAndPrefer(new ImageContainerContentType(settings));
                        FLog.Debug("Content types added.");

                        splashScreen.SetSectionName("Content Editors");
                        // UnknownContentEditor is the editor factory for the general Content type.
                        registry.RegisterAndPrefer<IObjectProvider<IDataEditor<Content.Content>>>(new SimpleFactory<IDataEditor<Content.Content>, UnknownContentEditor>());
                        registry.RegisterAndPrefer<IObjectProvider<IDataEditor<TimeContent>>>(new GeneralTimeContentEditorFactory());
                        {
                            var imageContainerContentEditorFactory = new ImageContainerContentEditorFactory();
                            registry.RegisterAndPrefer<IObjectProvider<IDataEditor<ImageContainerContent>>>(imageContainerContentEditorFactory);
                            // The same factory instance is also preferred as the image container
                            // editor provider, so both lookups return one object.
                            registry.Prefer<IImageContainerContentEditorProvider>(imageContainerContentEditorFactory);


                        }
                        FLog.Debug("Content editors added.");

                        splashScreen.SetSectionName("Time Readers");
                        registry.RegisterAndPrefer<ITimeRowReader>(new SerialPortTimeRowReader());
                        // This overwrites the stored last-used time reader with the serial port
                        // reader's full type name on every start.
                        settings.Write("/LastUsedData/RowBasedTimeContent/TimeReader", "Zennorio.TimeRowReaders.SerialPortTimeRowReader");
                        FLog.Debug("Time row readers added.");

                        splashScreen.SetSectionName("Sound");
                        registry.RegisterAndPrefer<ISoundService>(new SoundService());
                        FLog.Debug("SoundService added.");

                        StageTimerRenderPanel.SetupTranslation(Translator, settings);

                        FontRegistry fontRegistry = new FontRegistry(false);
                        fontRegistry.RegisterFontDirectory(Path.Combine(AppPaths.AppRootDir, "Fonts"));
                        registry.RegisterAndPrefer<IFontRegistry>(fontRegistry);

                        SimpleColorSchemeList colorSchemeList = new SimpleColorSchemeList();
                        colorSchemeList.AddColorSchemesFormDir(Path.Combine(AppPaths.AppRootDir, "ColorSchemes"), "*.colorscheme");
                        registry.RegisterAndPrefer<IColorSchemeList>(colorSchemeList);
                        FLog.Debug("View services added.");

                        registry.RegisterAndPrefer<IReportService>(new ReportService());

                        // If loading the processed-uploads list or starting the upload task fails,
                        // the error is logged and startup continues.
                        try
                        {
                            UploadsProcessedList.Load();
                            UploadTask.Start();
                        }
                        catch (Exception ex)
                        {
                            FLog.Error("Failed to start queue!", ex);
                        }

                        {
                            Exception hadToIgnore;
                            // A failure here is logged together with the exception that was
                            // returned, but it does not stop startup.
                            bool fixWin11Bt = ZennorioUtils.TrySetWin11BluetoothDiscoveryModeToAdvanced(out hadToIgnore);
                            if (!fixWin11Bt)
                            {
                                FLog.Error("Failed to set Bluetooth discovery mode!", hadToIgnore);
                            }
                        }

                        Exception exceptionOnWin7TlsFixFailed;
                        if (!ZennorioUtils.TryApplyWin7TlsFix(out exceptionOnWin7TlsFixFailed))
                        {
                            FLog.Warn("Failed to apply Win7 TLS fix.", exceptionOnWin7TlsFixFailed);
                        }
                        DebugAppSettings.Initialize(AppSettings);

                        splashScreen.SetSectionName("Main Form");
                        // The splash screen is closed before Application.Run, which blocks until
                        // the main form closes.
                        splashScreen.Close();
                        FLog.Debug("Opening Main Form...");
                        Application.Run(new MainForm(registry, settings));
                        // The settings changed during the run (the recent species, ...) are kept
                        // for the next start.
                        settings.FlushToFile();
                    }
                    else
                    {
                        bool popUpWindow = false;
                        Process currentProcess = Process.GetCurrentProcess();
                        string currentProcessName = currentProcess.ProcessName;
                        foreach (var process in Process.GetProcessesByName(currentProcessName))
                        {
                            if (process.Id != currentProcess.Id) // other process wit the same name was found
                            {
                                popUpWindow = true;
                                // The other window is brought forward even when there are no files
                                // to forward.
                                Win32.SetForegroundWindow(process.MainWindowHandle);
                                // Entries from index 1 onward are sent one at a time on the
                                // fileopen channel, so the running instance receives each file
                                // name.
                                CmdLine.RemoveArgumentsHandledInMain(appArgs);
                                if (appArgs.Count > 1) // when started with a file name
                                {
                                    var broadCast = XDBroadcast.CreateBroadcast(XDTransportMode.WindowsMessaging);
                                    for (int i = 1; i < appArgs.Count; ++i)
                                    {
                                        broadCast.SendToChannel("fileopen", appArgs[i]);
                                    }
                                }
                                break;
                            }
                        }


                        if (popUpWindow)
                        {
                            FLog.Debug("Other program instance found and brought to foreground.");
                        }
                        else
                        {
                            // Reached when no other process with this name is found, so nothing is
                            // forwarded and this process exits.
                            FLog.Warn(SafeString.DebugFormat("Didn't find the other instance for process name {0}", currentProcess.ProcessName));
                        }

                    }
                }
            }
            catch (Exception exception)
            {
                // The file is saved first so that a record exists even if HandleException fails;
                // the finally block runs after early returns as well.
                SimpleExceptionSaving(exception, writableDir);
                AppCore.HandleException(exception);
            }
            finally
            {
                Application.Exit();
            }
        }

        /// <summary>
        /// Overwrites error.txt with a UTC round-trip timestamp followed by the exception text,
        /// then opens the file with its associated program; every failure is swallowed so that this
        /// error path cannot throw in turn.
        /// </summary>
        private static void SimpleExceptionSaving(Exception exception, string writableDir)
        {
            try
            {
                if (exception == null)
                    return;

                string content = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture) + Environment.NewLine + exception;
                string dirPath;
                if (string.IsNullOrEmpty(writableDir))
                    dirPath = OldCommon.AppPaths.DefaultWritableDir; // very early in the bootstrap
                else
                    dirPath = writableDir;

                if (!System.IO.Directory.Exists(dirPath))
                    System.IO.Directory.CreateDirectory(dirPath);

                string filePath = Path.Combine(dirPath, "error.txt");
                System.IO.File.WriteAllText(filePath, content);
                Process.Start(filePath);
            }
            catch
            {
                // nothing to do
            }
        }

        /// <summary>
        /// Reads the installed version from AppVersion.txt in the application directory and the
        /// previous version from LastAppVersion.txt in the writable directory; a missing or
        /// unparsable current version throws into Main's catch, while a bad previous version
        /// becomes null.
        /// </summary>
        private static void GetAppVersions(out Version currentVersion, out Version oldVersion)
        {
            string currentVersionFilePath = Path.Combine(AppPaths.AppRootDir, "AppVersion.txt");

            // current version
            currentVersion = Version.Parse(File.ReadAllText(currentVersionFilePath)?.Trim());

            // get old version, and copy new one
            string lastAppVersionFilePath = Path.Combine(AppPaths.WritableDir, "LastAppVersion.txt");
            try
            {
                oldVersion = Version.Parse(File.ReadAllText(lastAppVersionFilePath)?.Trim());
            }
            catch
            {
                oldVersion = null;
            }

            try
            {
                // Copying only when the version differs makes the current version the old version
                // on the next start; for example, a fresh install reads null, copies 5.3.172, and
                // the next start reads 5.3.172 as unchanged.
                if (oldVersion != currentVersion)
                    File.Copy(currentVersionFilePath, lastAppVersionFilePath, true);
            }
            catch
            { } // do not hang onto read-only files after an update...
        }
        /// <summary>
        /// Data files are copied on every version change; each following block depends on the
        /// previous version, so an upgrade from 5.3.150 skips the first block but runs the second
        /// and third.
        /// </summary>
        private static void OnVersionChanged(Version lastVersion, Version currentVersion, AppPaths appPaths, AppSettings settings)
        {
            appPaths.CopyDataFilesFromAppDirToWritableDir((msg, ex) => FLog.Warn(msg, ex));

            // Fresh installs, with a null lastVersion, also run this block; a stored value of 0 is
            // replaced with 3, and the settings are flushed even when nothing changed.
            if (lastVersion == null || lastVersion <= new Version(5, 3, 127))
            {
                if (0 == settings.ReadInt32("/LastUsedData/RowBasedTimeContent/MinGoodRowCount", 3))
                {
                    // the earlier default 0 caused issues with old TreeRing files (opened when this getter was called first time)
                    settings.Write("/LastUsedData/RowBasedTimeContent/MinGoodRowCount", 3);
                }
                settings.FlushToFile();
            }

            // Skipped on fresh installs; the sensor defaults are rewritten only when
            // TryMigrateNormalOrLong reports a migration, and any exception is logged rather than
            // stopping startup.
            if (lastVersion != null && lastVersion <= new Version(5, 3, 164))
            {
                try
                {
                    ProjectOptions savedOptions = ProjectOptions.LoadFromOptionsAdvancedDefaults(settings);
                    SensorParameters migratedSensors;
                    if (savedOptions.Sensors.TryMigrateNormalOrLong(out migratedSensors))
                    {
                        var migratedOptions = new ProjectOptions(migratedSensors, savedOptions.AutoFilterLimit, savedOptions.MinGoodRowCount, savedOptions.RelTimeErrorThreshold);
                        migratedOptions.SaveToOptionsAdvancedDefaults(settings);
                        settings.FlushToFile();
                    }
                }
                catch (Exception ex)
                {
                    FLog.Error("Exception during T0 migration to new defaults (v165+).", ex);
                }
            }

            // Runs only on upgrades from 5.3.171 or earlier; a failure is logged and startup
            // continues.
            if (lastVersion != null && lastVersion <= new Version(5, 3, 171))
            {
                try { EditGpsForm.TileCache.DeleteBlockedImagesFromTileCache(); }
                catch (Exception ex) { FLog.Error("Failed to delete blocked images from tile cache!", ex); }
            }
        }

        /// <summary>
        /// Uses the default writable directory rather than -writableDir, because Main reads this
        /// file before that option is parsed.
        /// </summary>
        internal static string CmdLineArgsLostDueToUpdateInstall_FilePath
        {
            get { return Path.Combine(OldCommon.AppPaths.DefaultWritableDir, "lost_cmdline_args_due_to_update.txt"); }
        }

        /// <summary>
        /// Absolute path of the csvlogs folder inside the writable directory.
        /// </summary>
        private static string FLogDirPath
        {
            get { return Path.GetFullPath(Path.Combine(AppPaths.WritableDir, "csvlogs")); }
        }

        /// <summary>
        /// Sets the log directory, file prefix, exception formatter and new-file handler, and
        /// compresses existing CSV logs before file creation is allowed, so the first file opened
        /// already uses this setup.
        /// </summary>
        private static void SetupFileLogging()
        {
            FLog.DirPath = FLogDirPath;
            FLog.FileNamePrefix = "as3dlog_";
            FLog.ExceptionFormatter = ex => ErrorReportBuilder.Print(ex);
            FLog.LogFileOpened += (filePath, timestamp) =>
            {
                // The format is " K" rather than "K" because a single-character string would be
                // read as a standard format specifier; the leading space makes it a custom format,
                // and Trim then removes that space, leaving an offset such as +02:00.
                string utcOffset = DateTime.Now.ToString(" K", CultureInfo.InvariantCulture).Trim();
                FLog.Debug(string.Format("New log file created. App version: {0}. UTC offset: {1}", AppVersion, utcOffset));
            };
            FLog.CompressCsvFiles();
            FLog.AllowCreatingLogFiles = true;

            // Errors reported silently by ZennorioUtils are written to the debug log together with
            // their source location.
            ZennorioUtils.SilentErrorLog += t => FLog.Debug("[" + t.Member + "] " + t.Message, t.Exception, t.FilePath, t.MemberName, t.Line);
        }
    }

}
