using System;
using System.IO;
using Xunit;
using Zennorio.OldCommon;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;

// The program keeps process-wide state (the translator, the UI-thread handler, settings): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zennorio.Tests
{
    // What Program.Main sets up once per process: the paths and the translator in one registry. The first translator
    // registered in a process loads the translations and follows the language, so the tests share this one.
    static class TestApp
    {
        static readonly Lazy<Registry> registry = new Lazy<Registry>(() =>
        {
            var r = new Registry();
            string dir = Path.Combine(Path.GetTempPath(), "zennorio_tests");
            r.RegisterAndPrefer<IApplicationPaths>(new AppPaths(typeof(Translator).Assembly.Location, ref dir, (m, e) => { }, true));
            Translator.EmbeddedFileAssembly = typeof(Translator).Assembly;
            r.RegisterAndPrefer<ITranslator>(new Translator());
            return r;
        });

        public static Registry Registry => registry.Value;

        public static Translator Translator => (Translator)Registry.GetOne<ITranslator>();
    }
}
