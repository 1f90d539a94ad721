using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Zennorio.ArborSonic3D.Utils.IO;

namespace Zennorio.ArborSonic3D.Utils
{
    /// <summary>
    /// Detects Fusion 360 design archives by their zip layout and launches the locally installed
    /// modeler on them.
    /// </summary>
    static class AutodeskFusion360
    {
        public const string CustomInternalMimeType = "application/x.autodesk.fusion360";

        public static bool IsMatchingZipEntry(ZipArchiveEntry entry)
        {
            if (entry == null)
                return false;

            // An entry matches only when its top-level folder is one of the two signature names; a
            // file at the archive root has no folder and never matches.
            var rootDirName = GetRootDirName(entry.FullName);
            if (string.Equals(rootDirName, "FusionAssetName", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(rootDirName, "FusionAssetName[Active]", StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        }

        /// <summary>
        /// Walks up the directory chain and returns the outermost folder, e.g. "A/B/c.txt" gives
        /// "A". Returns null when the path has no folder part.
        /// </summary>
        private static string GetRootDirName(string fullFilePath)
        {
            var dirName = System.IO.Path.GetDirectoryName(fullFilePath);
            if (string.IsNullOrEmpty(dirName))
                return null;
            string last = null;
            while (!string.IsNullOrEmpty(dirName))
            {
                last = dirName;
                dirName = System.IO.Path.GetDirectoryName(dirName);
            }

            return last;
        }

        /// <summary>
        ///     Examines the specified <paramref name="file" /> to determine if it's a Fusion 360 file or not. This function only
        ///     checks to see if the filename ends with ".f3d" (case-insensitive), and then examines the zip file to look for some
        ///     signature entry names inside of it.
        /// </summary>
        /// <param name="file">The file to examine.</param>
        /// <returns>True if the file appears to be a Fusion 360 file, otherwise false.</returns>
        public static bool IsFusionFileFormat(FileLocker file)
        {
            if (file == null)
                throw new ArgumentNullException("file");

            // First look for filename ending with f3d
            if (!file.FullPath.EndsWith(".f3d", StringComparison.OrdinalIgnoreCase))
                return false;

            // Now look for required zip entries; a file that is no zip is no Fusion 360 file
            try
            {
                using (var stream = file.SimulateOpen(true, SeekOrigin.Begin))
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Read))
                {
                    // One matching entry is enough; the scan stops at the first hit.
                    foreach (var entry in zip.Entries)
                    {
                        if (IsMatchingZipEntry(entry))
                            return true;
                    }

                    return false;
                }
            }
            catch (InvalidDataException)
            {
                return false;
            }
        }

        public static bool OpenUsingFusion360(string filePath)
        {
            // Looks for the modeler under the per-user local application data folder, in
            // "Autodesk\webdeploy\production".
            var fusion360BaseDirPath = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Autodesk", "webdeploy",
                "production");

            if (!Directory.Exists(fusion360BaseDirPath))
                return false;

            string fusion360ExeFilePath = null;
            // Each install sits in its own subfolder, so only one level is searched and the first
            // folder holding Fusion360.exe wins; folder order is whatever the file system returns.
            var directories = Directory.GetDirectories(fusion360BaseDirPath, "*", SearchOption.TopDirectoryOnly);
            foreach (var dir in directories)
            {
                var files = Directory.GetFiles(dir, "*", SearchOption.TopDirectoryOnly);
                fusion360ExeFilePath = files.FirstOrDefault(path =>
                    string.Equals(System.IO.Path.GetFileName(path), "Fusion360.exe", StringComparison.OrdinalIgnoreCase));
                if (!string.IsNullOrEmpty(fusion360ExeFilePath))
                    break;
            }

            if (string.IsNullOrEmpty(fusion360ExeFilePath))
                return false;

            // The path is wrapped in quotes so paths with spaces reach the modeler as one
            // argument.
            Process.Start(fusion360ExeFilePath, "\"" + filePath + "\"");
            return true;
        }
    }
}
