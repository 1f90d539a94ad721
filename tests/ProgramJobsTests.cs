/*
 * These tests drive the program's options dialog, the language and units switch, error reports,
 * the crash flag and the background upload on a UI thread of their own. Every test first takes the
 * shared App, which Fresh resets to a start's state. OnUiThread runs a test body inside a shown
 * window and rethrows on the test thread whatever failed there. AnswerDialog must be armed before
 * the call that shows a modal dialog, because ShowDialog blocks; its timer then answers the dialog
 * from inside the modal loop. Receiver stands in for the report and upload server, recording each
 * POST it gets.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO;
using Zennorio.Content;
using Zennorio.Controller;
using Zennorio.Gui;
using Zennorio.Model.Units;
using Zennorio.OldCommon;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;
using Zennorio.ProjectUpload;
using Zennorio.TimeRowReaders;
using Zennorio.WinForms.Utils;
using ErrorReportForm = Zennorio.Gui.ErrorReportForm;

namespace Zennorio.Tests
{
    /// <summary>
    /// The program-wide jobs: the options dialog, the language and units switch, the error report
    /// and the background project upload, driven through the program's own forms and classes on a
    /// UI thread as the main window drives them; dialogs are answered as a user would.
    /// </summary>
    public class ProgramJobsTests
    {
        /// <summary>
        /// The program as Program.Main sets it up (TestApp), reset to a start's state by Fresh.
        /// </summary>
        private sealed class App
        {
            public Registry Registry => TestApp.Registry;
            public AppSettings Settings => TestApp.Settings;
            public Translator Translator => TestApp.Translator;
            /// <summary>
            /// Cast to the concrete UnitsService; this throws InvalidCastException if the registry
            /// holds some other IUnitsService.
            /// </summary>
            public UnitsService Units => (UnitsService)Registry.GetOne<IUnitsService>();
            public string WritableDir => TestApp.Paths.WritableDir;

            /// <summary>
            /// Reloaded reads this file, as the next start of the program would.
            /// </summary>
            public string SettingsPath => Path.Combine(WritableDir, "AppSettings.xml");

            /// <summary>Program's state as a start leaves it, without the reports and uploads of earlier tests.</summary>
            public App Fresh()
            {
                // Each step undoes a change that an earlier test can leave on the process-wide
                // state. Deleting ErrorReport and uploads lets Assert.Single and the file counts
                // see only the current test's files.
                ProjectContent.AppVersion = new Version(5, 3, 172);
                Translator.Language = CsvTranslations.EnglishLanguage;
                Units.MeasurementSystem = MeasurementSystem.Metric;
                DebugAppSettings.Initialize(Settings);
                foreach (string dir in new[] { "ErrorReport", "uploads" })
                    if (Directory.Exists(Path.Combine(WritableDir, dir)))
                        Directory.Delete(Path.Combine(WritableDir, dir), true);
                return this;
            }
        }

        /// <summary>
        /// Lazy builds the App on first use only, so every test gets the same instance.
        /// </summary>
        private static readonly Lazy<App> shared = new Lazy<App>(() => new App());

        private static App StartedApp() => shared.Value.Fresh();

        #region Options dialog

        [Fact]
        public void OptionsDialogRefusesTooSmallRecoverySizeAndOkWritesAppSettings()
        {
            var app = StartedApp();
            OnUiThread(host =>
            {
                AnswerDialog<ApplicationOptionsForm>(form =>
                {
                    Assert.DoesNotContain("Debug_TabPage", TabNames(form));
                    Assert.EndsWith(" MB", Find<Label>(form, "FreeSpaceValue_Label").Text);
                    var recoverySize = Find<ZennorioNumericUpDown>(form, "MaxRecoverySize_NumericUpDown");
                    // Text below the allowed minimum leaves Value null; the box refuses it rather
                    // than clamping it.
                    recoverySize.Text = "9";
                    Assert.Null(recoverySize.Value);
                    recoverySize.Text = "600";
                    Find<Button>(form, "Ok_Button").PerformClick();
                });
                // ShowDialog blocks in its modal loop, and the timer armed above answers the form
                // from inside that loop.
                Assert.Equal(DialogResult.OK, ApplicationOptionsForm.ShowDialog(host, app.Registry, false));

                // the debug tab where the settings file enables it; Cancel keeps the file as it is
                app.Settings.Write("/LastUsedData/AppOptionsWindow/IsDebugTabEnabled", true);
                app.Settings.Write("/LastUsedData/AppOptionsWindow/UnlockVelocityLimits", false);
                AnswerDialog<ApplicationOptionsForm>(form =>
                {
                    Assert.Contains("Debug_TabPage", TabNames(form));
                    Find<ZennorioNumericUpDown>(form, "MaxRecoverySize_NumericUpDown").Text = "700";
                    Find<Button>(form, "Cancel_Button").PerformClick();
                });
                // Cancel discards the 700, so the file still holds the 600 that OK wrote, as
                // checked after the thread ends.
                Assert.Equal(DialogResult.Cancel, ApplicationOptionsForm.ShowDialog(host, app.Registry, false));
                return Task.CompletedTask;
            });

            // Fresh does not reset this flag, and the first check of this test expects the debug
            // tab hidden, so it is switched back here.
            app.Settings.Write("/LastUsedData/AppOptionsWindow/IsDebugTabEnabled", false);
            Assert.Equal(600, Reloaded(app).ReadInt32("/ProjectRecovery/MaxDirSizeMB", 0));
            // The property rejects the same 9 MB that the dialog refused.
            Assert.Throws<ArgumentOutOfRangeException>(() => ProjectController.AutoSaveDirectoryMaxSizeMB = 9);
        }

        [Fact]
        public void LanguageAndUnitsChosenInOptionsRelabelTheOpenWindowAtOnceAndSurviveARestart()
        {
            var app = StartedApp();
            OnUiThread(host =>
            {
                // The entry relabels the button from the Common catalog as soon as it is added, so
                // the designer text is gone before the dialog opens.
                var cancel = new Button { Name = "Cancel", Text = "designer text" };
                // 0.254 m shows as 25.4 cm with one decimal; after the switch to Imperial it is
                // 0.254 / 0.0254 = 10 in.
                var height = new MeasurementUnitLabel { UnitsService = app.Units, UnitGroup = Model.Units.Length.CentimetreInchGroup.Default, DecimalPlaces = 1, ValueInSI = 0.254 };
                host.Controls.Add(cancel);
                host.Controls.Add(height);
                var entries = new EntryGroup(app.Translator.GetCatalog("Common"));
                entries.Add(new ControlEntry(cancel));
                Assert.Equal("Cancel", cancel.Text);
                Assert.Equal("25.4 cm", ShownText(height));

                AnswerDialog<ApplicationOptionsForm>(form =>
                {
                    var units = Find<ComboBox>(form, "Units_ComboBox");
                    Assert.Equal(new[] { "Metric", "Imperial" }, units.Items.Cast<string>());
                    // This relies on the combo listing languages in the same order as
                    // Translator.Languages.
                    Find<ComboBox>(form, "Language_ComboBox").SelectedIndex = app.Translator.Languages.IndexOf(app.Translator.FindLanguageByCode("hu-HU"));
                    // Index 1 is "Imperial", which the settings store as
                    // MeasurementSystem.American, as checked below.
                    units.SelectedIndex = 1;
                    Find<Button>(form, "Ok_Button").PerformClick();
                });
                ApplicationOptionsForm.ShowDialog(host, app.Registry, false);

                // The button takes the Hungarian text at once, with no restart, through the entry
                // group.
                Assert.Equal("Mégse", cancel.Text);
                Assert.Equal("10 in", ShownText(height));
                Assert.Equal("ft²", app.Units.GetSymbol(Model.Units.Area.SquareMetre_SquareFootGroup.Default));
                Assert.Equal("m/s", app.Units.GetSymbol(Model.Units.Velocity.MpsOnlyGroup.Default)); // shown unconverted
                // The group is cleared before the body returns, and the host window closes after
                // that.
                entries.Clear();
                return Task.CompletedTask;
            });

            // the next start reads them back as Program.Main does
            var settings = Reloaded(app);
            // The file keeps the language code; "en-US" is only the fallback when the key is
            // missing.
            Assert.Equal("hu-HU", app.Translator.FindLanguageByCode(settings.ReadString("/Gui/Language", "en-US")).Name);
            Assert.Equal(MeasurementSystem.American, EnumHelper<MeasurementSystem>.Parse(settings.ReadString("/Gui/MeasurementSystem", "Metric")));
        }

        /// <summary>
        /// Gathers the non-empty Label texts of the children and grandchildren, each child before
        /// its own children. For the unit label that gives the value and then the symbol, "25.4
        /// cm".
        /// </summary>
        private static string ShownText(Control control)
            => string.Join(" ", control.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>().Prepend(c)).OfType<Label>().Select(l => l.Text).Where(t => t.Length > 0));

        /// <summary>
        /// Pages are compared by name, so a hidden tab is one that is absent from TabPages.
        /// </summary>
        private static string[] TabNames(Form form)
            => Find<System.Windows.Forms.TabControl>(form, "Category_TabControl").TabPages.Cast<System.Windows.Forms.TabPage>().Select(p => p.Name).ToArray();

        #endregion

        #region Error report

        [Fact]
        public void ExceptionInAJobShowsTheErrorFormThenTheReportWithTheTypedEmailIsSavedAndSent()
        {
            var app = StartedApp();
            using (var receiver = new Receiver())
            {
                // Reports go to the local receiver, and the setting is flushed so it is also on
                // disk.
                app.Settings.Write("/Services/ErrorReportUrl", receiver.Url + "errorreport");
                app.Settings.FlushToFile();
                bool formShown = false;
                OnUiThread(async host =>
                {
                    AnswerDialog<ErrorReportForm>(form =>
                    {
                        formShown = true;
                        Find<TextBox>(form, "Email_TextBox").Text = "user@example.org";
                        Find<Button>(form, "Send_Button").PerformClick();
                    });
                    await ArborSonic3DErrorReport.HandleAsync(new IOException("Saving failed: the file is locked"), false, host);
                });

                Assert.True(formShown);
                // Fresh deleted ErrorReport, so this zip is the report of this error alone.
                string report = Assert.Single(Directory.GetFiles(Path.Combine(app.WritableDir, "ErrorReport"), "*.zip"));
                using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(report))
                using (var reader = new StreamReader(zip.GetInputStream(zip.GetEntry("info.txt"))))
                {
                    string info = reader.ReadToEnd();
                    Assert.Contains("Saving failed: the file is locked", info);
                    Assert.Contains("user@example.org", info);
                }
                var post = Assert.Single(receiver.Requests);
                Assert.Equal("/errorreport", post.Path);
                // The POST body is the saved zip, byte for byte.
                Assert.Equal(File.ReadAllBytes(report), post.Body);
            }
        }

        [Fact]
        public void SecondExceptionWhileTheErrorFormIsOpenIsShownAfterTheFirst()
        {
            var app = StartedApp();
            int shown = 0;
            OnUiThread(async host =>
            {
                Task second = null;
                AnswerDialog<ErrorReportForm>(first =>
                {
                    shown++;
                    // a second error on the UI thread while the first form is open
                    second = ArborSonic3DErrorReport.HandleAsync(new IOException("Second failure"), false, host);
                    // AnswerDialog's timer has already disposed itself, so a second timer waits
                    // for a visible report form other than the first.
                    var timer = new System.Windows.Forms.Timer { Interval = 100 };
                    timer.Tick += (s, e) =>
                    {
                        var form = Application.OpenForms.OfType<ErrorReportForm>().FirstOrDefault(f => f != first && f.Visible);
                        if (form == null)
                            return;
                        timer.Dispose();
                        shown++;
                        form.DialogResult = DialogResult.Cancel;
                    };
                    timer.Start();
                    // Closing the first form lets the second error's form appear. Two zip files
                    // show that each error saves a report even when its form is cancelled.
                    first.DialogResult = DialogResult.Cancel;
                });
                await ArborSonic3DErrorReport.HandleAsync(new IOException("First failure"), false, host);
                await second;
            });

            Assert.Equal(2, shown);
            Assert.Equal(2, Directory.GetFiles(Path.Combine(app.WritableDir, "ErrorReport"), "*.zip").Length);
        }

        [Fact]
        public void CrashFlagOfARunThatDidNotEndNormallyIsFoundAtTheNextStart()
        {
            StartedApp();
            // From these results, SaveCrashIndicatorFile returns whether a flag was already there:
            // false for a fresh write, true when an earlier run left one.
            Assert.False(ArborSonic3DErrorReport.SaveCrashIndicatorFile());
            // the run ends without deleting it (fatal error): the next start finds it
            Assert.True(ArborSonic3DErrorReport.SaveCrashIndicatorFile());
            // Deleting the flag is what a normal end of a run does, so the next save finds none.
            ArborSonic3DErrorReport.DeleteCrashIndicatorFile();
            Assert.False(ArborSonic3DErrorReport.SaveCrashIndicatorFile());
        }

        #endregion

        #region Background upload

        [Fact]
        public void SavedProjectIsQueuedSentToTheUploadReceiverAndRecordedAsProcessed()
        {
            var app = StartedApp();
            using (var receiver = new Receiver())
            {
                // The upload URL comes from this environment variable and points at the local
                // receiver here.
                Environment.SetEnvironmentVariable(UploadQueue.UploadUrlEnvironmentVariable, receiver.Url + "upload");
                try
                {
                    // Saving puts a copy in the queue, named with the project id and an
                    // underscore.
                    string saved = SaveNewProject(app, "0123456789abcdef0123456789abcdef");
                    string queued = Assert.Single(Directory.GetFiles(UploadQueue.QueueDirPath, "*.f3d"));
                    Assert.StartsWith("0123456789abcdef0123456789abcdef_", Path.GetFileName(queued));

                    UploadsProcessedList.Load();
                    // The receiver records a request before it answers 200, so once UploadQueued
                    // returns the request is already in Requests.
                    UploadTask.UploadQueued();

                    var post = Assert.Single(receiver.Requests);
                    Assert.Equal("/upload", post.Path);
                    Assert.Equal("0123456789abcdef0123456789abcdef", post.ProjectId);
                    Assert.Equal(File.ReadAllBytes(saved), post.Body);
                    // A successful upload empties the queue and records the file name in
                    // processed.txt.
                    Assert.Empty(Directory.GetFiles(UploadQueue.QueueDirPath));
                    Assert.Equal(new[] { Path.GetFileName(queued) }, File.ReadAllLines(Path.Combine(app.WritableDir, "uploads", "processed.txt")));
                }
                finally
                {
                    // The variable is cleared for the other tests; with no URL set, saving queues
                    // nothing, as the next test shows.
                    Environment.SetEnvironmentVariable(UploadQueue.UploadUrlEnvironmentVariable, null);
                }
            }
        }

        [Fact]
        public void UploadWaitsInTheQueueWhileTheReceiverIsDownAndNothingIsQueuedWithoutAReceiver()
        {
            var app = StartedApp();
            // FreePort stops its listener before returning, so nothing listens on this port and
            // the connection fails.
            Environment.SetEnvironmentVariable(UploadQueue.UploadUrlEnvironmentVariable, "http://127.0.0.1:" + FreePort() + "/upload");
            try
            {
                SaveNewProject(app, "fedcba9876543210fedcba9876543210");
                UploadsProcessedList.Load();
                // On failure the file stays queued and is not recorded as processed.
                Assert.ThrowsAny<WebException>(() => UploadTask.UploadQueued());
                Assert.Single(Directory.GetFiles(UploadQueue.QueueDirPath, "*.f3d"));
                Assert.False(File.Exists(Path.Combine(app.WritableDir, "uploads", "processed.txt")));
            }
            finally
            {
                Environment.SetEnvironmentVariable(UploadQueue.UploadUrlEnvironmentVariable, null);
            }

            SaveNewProject(app, "00112233445566778899aabbccddeeff");
            // The one file found is the one queued while the URL was set; this save added nothing.
            Assert.Single(Directory.GetFiles(UploadQueue.QueueDirPath, "*.f3d"));
        }

        private static string SaveNewProject(App app, string projectId)
        {
            // Each project gets a new extraction folder, and it is disposed once it has been saved
            // under the file lock.
            var project = app.Registry.GetOne<ProjectContentType>().CreateNew(ProjectContent.CreateNewExtractionDirPath(app.Registry));
            // The result of TrySetProjectId is not checked; the upload tests check the id later
            // through the queued file name and the header.
            project.TrySetProjectId(projectId);
            string path = Path.Combine(app.WritableDir, projectId + ".f3d");
            using (project)
            using (var file = FileLocker.Lock(path, FileMode.Create))
                ProjectController.SaveProjectContent__Locked(file, project, isAutoSave: false);
            return path;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Runs <paramref name="body"/> in a shown window on its own UI thread, as the main window
        /// runs the jobs, and rethrows what failed there.
        /// </summary>
        private static void OnUiThread(Func<Form, Task> body)
        {
            Exception failure = null;
            var thread = new Thread(() =>
            {
                // With AutoInstall off, WinForms does not replace the context set in Shown, not
                // even when a modal loop starts. The finally restores the old value for other
                // threads' tests.
                bool autoInstall = WindowsFormsSynchronizationContext.AutoInstall;
                WindowsFormsSynchronizationContext.AutoInstall = false; // nor in the modal loops
                try
                {
                    using (var host = new Form { Width = 800, Height = 600 })
                    {
                        // The body starts on Shown, so the host has a handle for BeginInvoke and a
                        // visible owner for its dialogs.
                        host.Shown += async (s, e) =>
                        {
                            // Mono posts to the thread that first made a WinForms context, which
                            // may be another test's: continuations come back to this window instead
                            SynchronizationContext.SetSynchronizationContext(new WindowContext(host));
                            try { await body(host); }
                            catch (Exception ex) { failure = failure ?? ex; }
                            finally { host.Close(); }
                        };
                        // Unhandled UI-thread exceptions are collected here instead of showing the
                        // WinForms error dialog. Only the first failure is kept.
                        Application.ThreadException += (s, e) => failure = failure ?? e.Exception;
                        Application.Run(host);
                    }
                }
                catch (Exception ex)
                {
                    failure = failure ?? ex;
                }
                finally
                {
                    WindowsFormsSynchronizationContext.AutoInstall = autoInstall;
                }
                // A failed check inside a dialog answer ranks above the later failure it causes in
                // the body. The static is cleared so it does not leak into the next test.
                failure = dialogFailure ?? failure;
                dialogFailure = null;
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // If the window never closes, the test fails after two minutes instead of hanging.
            Assert.True(thread.Join(TimeSpan.FromMinutes(2)), "the window did not close");
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        /// <summary>
        /// Written by AnswerDialog's timer and read at the end of OnUiThread, both on the same UI
        /// thread.
        /// </summary>
        private static Exception dialogFailure;

        /// <summary>
        /// Post queues the continuation on the window's message loop through BeginInvoke; Send runs
        /// it there through Invoke and waits.
        /// </summary>
        private sealed class WindowContext : SynchronizationContext
        {
            private readonly Control window;

            public WindowContext(Control window) => this.window = window;

            public override void Post(SendOrPostCallback d, object state) => window.BeginInvoke(d, state);

            public override void Send(SendOrPostCallback d, object state) => window.Invoke(d, state);
        }

        /// <summary>
        /// Answers the next modal dialog of type T once it is shown; a failed check cancels it.
        /// </summary>
        private static void AnswerDialog<T>(Action<T> answer) where T : Form
        {
            // A WinForms timer ticks on this thread's message loop, including the modal loop of
            // ShowDialog, so it can find the dialog after that call has blocked.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // The first visible form of type T is answered; forms that are hidden or already
                // closing are skipped.
                var form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null)
                    return;
                // The timer is disposed before the answer runs, so each call answers exactly one
                // dialog.
                timer.Dispose();
                try { answer(form); }
                catch (Exception ex)
                {
                    dialogFailure = dialogFailure ?? ex;
                    // Cancelling closes the modal form, so ShowDialog returns and the failure
                    // surfaces instead of a hang.
                    form.DialogResult = DialogResult.Cancel;
                }
            };
            timer.Start();
        }

        /// <summary>AppSettings.xml read anew, as at the next start.</summary>
        private static AppSettings Reloaded(App app)
        {
            // A new AppSettings on the same file, registered in a fresh Registry, sees only what
            // was flushed to disk.
            var settings = new AppSettings(app.SettingsPath);
            new Registry().Register(settings);
            return settings;
        }

        /// <summary>
        /// The search goes into nested controls; Single throws if the name matches none or several.
        /// </summary>
        private static T Find<T>(Control parent, string name) where T : Control
            => (T)parent.Controls.Find(name, true).Single();

        private static int FreePort()
        {
            // Port 0 lets the system pick a free port, and the listener is stopped so that the
            // caller can use it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>The local receiver, as stubs/servers/local_services.py takes reports and uploads.</summary>
        private sealed class Receiver : IDisposable
        {
            public sealed class Request
            {
                public string Path, ProjectId;
                public byte[] Body;
            }

            private readonly HttpListener listener = new HttpListener();
            public readonly ConcurrentQueue<Request> Requests = new ConcurrentQueue<Request>();
            /// <summary>
            /// Field initializers run before the constructor body, so Url is ready when the prefix
            /// is added.
            /// </summary>
            public readonly string Url = "http://127.0.0.1:" + FreePort() + "/";

            public Receiver()
            {
                listener.Prefixes.Add(Url);
                listener.Start();
                // This is a background thread, so it does not keep the test process alive.
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            var context = listener.GetContext();
                            var body = new MemoryStream();
                            context.Request.InputStream.CopyTo(body);
                            // The upload's project id comes from the X-Project-Id header; it is
                            // null for error reports.
                            Requests.Enqueue(new Request { Path = context.Request.Url.AbsolutePath, ProjectId = context.Request.Headers["X-Project-Id"], Body = body.ToArray() });
                            context.Response.StatusCode = 200;
                            context.Response.Close();
                        }
                    }
                    catch { } // closed
                }) { IsBackground = true }.Start();
            }

            /// <summary>
            /// Closing the listener makes the blocked GetContext throw, and the empty catch then
            /// ends the receiving thread.
            /// </summary>
            public void Dispose() => listener.Close();
        }

        #endregion
    }
}
