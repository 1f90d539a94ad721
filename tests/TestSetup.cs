/*
 * Builds the shared program state once per test process and gives the tests typed ways to reach
 * it. The registry is created lazily on the first access to Registry or any shortcut. Each
 * shortcut casts the preferred service back to its concrete class. Start fills the registry and
 * also writes the same objects into Program's public static properties by reflection. OnStaThread
 * runs UI code on a single-threaded-apartment thread and rethrows its exception on the test
 * thread. The assembly attribute keeps tests sequential because all of them share this state.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Xunit;
using Zennorio.Content;
using Zennorio.Gui;
using Zennorio.Model.Units;
using Zennorio.OldCommon;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;
using Zennorio.Report;
using Zennorio.Sound;
using Zennorio.Taxonomy2;
using Zennorio.TimeRowReaders;
using Zennorio.View;
using Zennorio.View.PlatformBinding;

// The program keeps process-wide state (the translator, the UI-thread handler, settings): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zennorio.Tests
{
    /// <summary>
    /// What Program.Main sets up before the main window, done once per process as there: the paths with a fresh
    /// writable folder (the data files copied from the program folder), the settings, the one translator (the first
    /// one registered loads the translations and follows the language), the taxonomy, and the registry with the
    /// content types, editors, reader, sounds, fonts, colour schemes and the report service.
    /// </summary>
    static class TestApp
    {
        /// <summary>
        /// One folder per process, named with a fresh GUID, so separate runs never share writable
        /// data.
        /// </summary>
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "zennorio_tests_" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Lazy in its default thread-safe mode runs Start at most once, even if several threads
        /// touch Registry first. If Start throws, Lazy caches that exception and every later access
        /// rethrows it.
        /// </summary>
        static readonly Lazy<Registry> registry = new Lazy<Registry>(Start);

        public static Registry Registry => registry.Value;

        /// <summary>
        /// The cast throws InvalidCastException if the preferred ITranslator is not a Translator;
        /// the same holds for the Settings and Paths shortcuts.
        /// </summary>
        public static Translator Translator => (Translator)Registry.GetOne<ITranslator>();

        public static AppSettings Settings => (AppSettings)Registry.GetOne<IApplicationSettings>();

        public static AppPaths Paths => (AppPaths)Registry.GetOne<IApplicationPaths>();

        /// <summary>Switches the program's language to each code in turn, as Options does.</summary>
        public static void SwitchLanguage(params string[] codes)
        {
            // Each code goes through the Language setter in turn, so its side effects run once per
            // switch. For example, SwitchLanguage("hu-HU", "en-US") sets Hungarian and then
            // English.
            foreach (var code in codes)
                Translator.Language = Translator.FindLanguageByCode(code);
        }

        static Registry Start()
        {
            var r = new Registry();
            string appRootDir = AppDomain.CurrentDomain.BaseDirectory;
            string writableDir = Path.Combine(Dir, "writable");
            // writableDir is passed by ref, so AppPaths may replace it, and the settings path
            // below is built from whatever value it leaves. The error callback discards every
            // message.
            var paths = new AppPaths(Path.Combine(appRootDir, "BrabeLor.exe"), ref writableDir, (m, e) => { }, false);
            r.RegisterAndPrefer<IApplicationPaths>(paths);
            string settingsPath = Path.Combine(writableDir, "AppSettings.xml");
            // The shipped AppSettings.xml is copied only when the writable copy is missing, so a
            // file already there is kept.
            if (!File.Exists(settingsPath))
                File.Copy(Path.Combine(appRootDir, "AppSettings.xml"), settingsPath);
            var settings = new AppSettings(settingsPath);
            r.RegisterAndPrefer<IApplicationSettings>(settings);
            // Set before the Translator is constructed, so the assembly holding the embedded files
            // is known when the translator is created.
            Translator.EmbeddedFileAssembly = typeof(Translator).Assembly;
            var translator = new Translator();
            r.RegisterAndPrefer<ITranslator>(translator);
            LatestTaxonomy.LoadEmbedded();
            // Program's static properties receive the same instances the registry holds, so code
            // reading Program and code asking the registry get one object.
            SetProgram("AppPaths", paths);
            SetProgram("Registry", r);
            SetProgram("AppSettings", settings);
            SetProgram("Translator", translator);
            SetProgram("RecentTreeSpeciesList", new RecentTreeSpeciesList());
            ProjectContent.AppVersion = new Version(5, 3, 200);

            r.RegisterAndPrefer<IUnitsService>(new UnitsService());
            r.RegisterAndPrefer(new DummyContentType());
            r.RegisterAndPrefer(new GeneralContentType());
            r.RegisterAndPrefer(new ProjectContentType());
            r.RegisterAndPrefer(new TreeContentType());
            r.RegisterAndPrefer(new LayerContentType());
            // Registered under the abstract base type so that lookups by SpatialContentType get
            // this subclass; the time and velocity map registrations below work the same way.
            r.RegisterAndPrefer<SpatialContentType>(new OuterExtSpatialContentType());
            r.RegisterAndPrefer<TimeContentType>(new RowBasedTimeContentType());
            r.RegisterAndPrefer(new VelocityGraphContentType());
            r.RegisterAndPrefer(new ReferenceVelocityContentType());
            r.RegisterAndPrefer(new CracksContentType());
            r.RegisterAndPrefer<VelocityMapContentType>(new StdVelocityMapContentType());
            r.RegisterAndPrefer(new CrownContentType());
            r.RegisterAndPrefer(new StaticalContentType());
            r.RegisterAndPrefer(new AreaMapContentType());
            r.RegisterAndPrefer(new WeightAboveLayerContentType());
            r.RegisterAndPrefer(new StressContentType());
            r.RegisterAndPrefer(new ImageContainerContentType(settings));
            // Editor providers are keyed by the content type they edit; plain Content gets
            // UnknownContentEditor instances from this factory.
            r.RegisterAndPrefer<IObjectProvider<IDataEditor<Content.Content>>>(new SimpleFactory<IDataEditor<Content.Content>, UnknownContentEditor>());
            r.RegisterAndPrefer<IObjectProvider<IDataEditor<TimeContent>>>(new GeneralTimeContentEditorFactory());
            var imageEditors = new ImageContainerContentEditorFactory();
            r.RegisterAndPrefer<IObjectProvider<IDataEditor<ImageContainerContent>>>(imageEditors);
            // The same factory instance is also preferred as IImageContainerContentEditorProvider,
            // so both lookups reach one object.
            r.Prefer<IImageContainerContentEditorProvider>(imageEditors);
            r.RegisterAndPrefer<ITimeRowReader>(new SerialPortTimeRowReader());
            // Points the last-used time reader setting at the serial-port reader registered just
            // above.
            settings.Write("/LastUsedData/RowBasedTimeContent/TimeReader", "Zennorio.TimeRowReaders.SerialPortTimeRowReader");
            r.RegisterAndPrefer<ISoundService>(new SoundService());
            Zennorio.View.Gui.StageTimerRenderPanel.SetupTranslation(translator, settings);
            // Reuses FontRegistry.Instance when one exists, otherwise creates a new registry.
            var fonts = FontRegistry.Instance ?? new FontRegistry(false);
            fonts.RegisterFontDirectory(Path.Combine(appRootDir, "Fonts"));
            r.RegisterAndPrefer<IFontRegistry>(fonts);
            var colorSchemes = new SimpleColorSchemeList();
            colorSchemes.AddColorSchemesFormDir(Path.Combine(appRootDir, "ColorSchemes"), "*.colorscheme");
            r.RegisterAndPrefer<IColorSchemeList>(colorSchemes);
            r.RegisterAndPrefer<IReportService>(new ReportService());
            DebugAppSettings.Initialize(settings);
            return r;
        }

        /// <summary>
        /// Runs the body on a thread of its own with the apartment of the program's UI thread; its failure (or a hang) fails here.
        /// </summary>
        public static void OnStaThread(Action body)
        {
            // Written by the worker thread and read here only after Join has returned true, and
            // Join makes that write visible.
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    body();
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
            });
            // The apartment state must be set before Start, otherwise it throws. STA is what
            // Windows Forms controls require.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // If the body runs longer than three minutes, the assertion fails and the thread is
            // left running.
            Assert.True(thread.Join(TimeSpan.FromMinutes(3)), "the UI thread hangs");
            // Capture rethrows the original exception with its stack trace intact, instead of
            // wrapping it.
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        static void SetProgram(string property, object value)
        {
            // GetProperty returns null for a name that is not a public static property of Program,
            // so such a name fails here with a NullReferenceException.
            typeof(Program).GetProperty(property, BindingFlags.Static | BindingFlags.Public).SetValue(null, value);
        }
    }
}
