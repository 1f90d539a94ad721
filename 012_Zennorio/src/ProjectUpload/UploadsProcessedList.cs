using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Zennorio.ProjectUpload
{
    /// <summary>
    /// The queued files already taken by the receiver (uploads\processed.txt, one name a line), so a
    /// file whose deletion failed is not sent twice.
    /// </summary>
    internal static class UploadsProcessedList
    {
        private static readonly HashSet<string> processed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private static string FilePath
            => Path.Combine(Program.AppPaths.WritableDir, "uploads", "processed.txt");

        public static void Load()
        {
            lock (processed)
            {
                processed.Clear();
                if (File.Exists(FilePath))
                    processed.UnionWith(File.ReadAllLines(FilePath).Where(l => l.Length > 0));
            }
        }

        internal static bool Contains(string fileName)
        {
            lock (processed)
                return processed.Contains(fileName);
        }

        internal static void Add(string fileName)
        {
            lock (processed)
            {
                if (!processed.Add(fileName)) return;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.AppendAllLines(FilePath, new[] { fileName });
            }
        }
    }
}
