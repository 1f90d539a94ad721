/*
 * Replaces each character that the platform forbids in file names or paths with a substitute, '_'
 * by default.
 */
using System.Collections.Generic;
using System.IO;

namespace Zennorio.ArborSonic3D.Utils.IO
{
    /// <summary>
    /// Path helper that creates file names with invalid file name and path characters replaced.
    /// </summary>
    internal static class ZennorioPath
    {
        private static IList<char> InvalidChars;

        public static string SanitizeFileName(string filename)
        {
            return SanitizeFileName(filename, '_');
        }

        public static string SanitizeFileName(string filename, char substitution)
        {
            // The list is built on first use; path characters also in the file-name set are added
            // once.
            if (InvalidChars == null)
            {
                InvalidChars = new List<char>(Path.GetInvalidFileNameChars());
                foreach (char c in Path.GetInvalidPathChars())
                {
                    if (!InvalidChars.Contains(c))
                        InvalidChars.Add(c);
                }
            }
            // Each forbidden character is replaced everywhere, so on Windows "a:b?.txt" becomes
            // "a_b_.txt".
            for (int ii = 0; ii < InvalidChars.Count; ii++)
                filename = filename.Replace(InvalidChars[ii], substitution);
            return filename;
        }
    }
}
