using System.IO;
using System.Threading;

namespace Zennorio.Taxonomy2 {
    /// <summary>
    /// Holds the taxonomy database of the process, read once from the embedded resource.
    /// </summary>
    public static class LatestTaxonomy {
        public const string EmbeddedResourceName = "Zennorio.Taxonomy2.taxonomy.xml";

        private static readonly ManualResetEvent loaded = new ManualResetEvent(false);
        private static TaxonomyDatabase _database;

        /// <summary>
        /// Null until LoadEmbedded has finished.
        /// </summary>
        public static TaxonomyDatabase Database => Interlocked.CompareExchange(ref _database, null, null);

        /// <summary>
        /// Reads the embedded database; later calls keep the database already loaded.
        /// </summary>
        public static void LoadEmbedded() {
            if (Database != null) {
                return;
            }

            using (Stream stream = typeof(LatestTaxonomy).Assembly.GetManifestResourceStream(EmbeddedResourceName)) {
                Interlocked.CompareExchange(ref _database, TaxonomyDatabase.LoadFromXml(stream), null);
            }
            loaded.Set();
        }

        /// <summary>
        /// Blocks until LoadEmbedded has finished, then returns the database.
        /// </summary>
        public static TaxonomyDatabase GetOrWaitForDB() {
            loaded.WaitOne();
            return Database;
        }
    }
}
