/*
 * Decides where the program reads from and writes to: the folder holding the executable, and a
 * writable data folder that defaults to one under local application data. When the constructor has
 * to create the writable folder, it seeds it with the settings file and tree-property files from
 * the executable's folder. An existing destination is overwritten only if its content hash is in a
 * known-files list, so a user's edited copy is kept.
 */
using System;
using System.IO;
using static Zennorio.ArborSonic3D.Utils.Validation.Ensure;
using Zennorio.OldCommon;
using Zennorio.OldCommon.Module;
using Zennorio.ArborSonic3D.Utils;

namespace Zennorio.OldCommon
{
    public class AppPaths : ServiceBase, IApplicationPaths
    {
        /// <summary>
        /// With the default, the folder sits under the user's local application data, for example a
        /// "Zennorio ArborSonic3D" folder there.
        /// </summary>
        public static readonly string DefaultWritableDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppDataDirectoryName);
        private const string AppDataDirectoryName = "Zennorio ArborSonic3D";

        public string AppRootDir { get; private set; }
        public string AppExecutable { get; private set; }
        public string WritableDir { get; private set; }

        /// <summary>
        /// writableDir is passed by ref so a caller that gave null or empty gets back the default
        /// path actually used.
        /// </summary>
        public AppPaths(string app_executable, ref string writableDir, Action<string, Exception> logWarn, bool disableCopyDataFiles = false)
        {
            AppExecutable = app_executable;
            AppRootDir = Path.GetDirectoryName(AppExecutable);

            if (String.IsNullOrEmpty(writableDir))
                writableDir = DefaultWritableDir;

            WritableDir = writableDir;

            // Files are seeded only when the folder is newly created; an existing folder, even an
            // empty one, gets nothing copied.
            if (!Directory.Exists(writableDir))
            {
                Directory.CreateDirectory(writableDir);
                if (!disableCopyDataFiles)
                    CopyDataFilesFromAppDirToWritableDir(logWarn);
            }
        }

        public enum AppDataFileConflictOption
        {
            PreserveDestinationFileIfItExists,
            UpdateKnownFilesOnly
        }

        public void CopyDataFilesFromAppDirToWritableDir(Action<string, Exception> logWarn)
        {
            string dataDirectory = Path.GetDirectoryName(typeof(AppPaths).Assembly.Location);
            // The hash list is read from beside this assembly, not necessarily from AppRootDir; if
            // it is absent the list is empty and no existing destination counts as replaceable.
            KnownFilesList knownFiles = KnownFilesList.LoadFrom(Path.Combine(dataDirectory, "knownFiles.txt"));

            bool CopySingleFile(string fileName, bool preserveDestination)
            {
                try
                {
                    string sourcePath = Path.Combine(AppRootDir, fileName);
                    string destinationPath = Path.Combine(WritableDir, fileName);

                    // An absent source counts as success and nothing is copied.
                    if (!File.Exists(sourcePath))
                        return true;

                    // Copies when the destination is absent, or when overwriting is allowed and
                    // the destination's hash is in the list, meaning its content matches a known
                    // file. With preserveDestination true an existing file is never overwritten.
                    if (!File.Exists(destinationPath) || (!preserveDestination && knownFiles.IsKnownFilePath(destinationPath)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(destinationPath));
                        File.Copy(sourcePath, destinationPath, true);
                        // File.Copy carries the source attributes over, so a read-only installed
                        // file would otherwise stay read-only in the writable folder.
                        RemoveReadOnlyAttribute(destinationPath);
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    logWarn?.Invoke("Failed to copy file: " + fileName + "!", ex);
                    return false;
                }
            }

            CopySingleFile("AppSettings.xml", true);

            if (Directory.Exists(Path.Combine(AppRootDir, "TreeProperties")))
            {
                // Only files directly inside TreeProperties are copied; subfolders are not walked.
                foreach (var file in Directory.GetFiles(Path.Combine(AppRootDir, "TreeProperties")))
                    CopySingleFile(Path.Combine("TreeProperties", Path.GetFileName(file)), false);
            }
        }

        private static void RemoveReadOnlyAttribute(string filePath)
        {
            FileAttributes attributes = File.GetAttributes(filePath);
            
            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                attributes = attributes & ~FileAttributes.ReadOnly;
                File.SetAttributes(filePath, attributes);
            }
        }
    }
}
