/*
 * Manages the flat folder named "images" inside the project's extracted-files directory,
 * addressing its files by bare name. Each operation that changes the folder calls
 * project.MarkAsChanged; reads do not. Listing also cleans up: GetFileNames deletes zero-length
 * files every time it runs, and Contains calls it. The add and move methods create the directory
 * when needed, and a missing directory reads as empty.
 */
namespace Zennorio.F3DModel
{
    using System;
    using System.IO;
    using System.Linq;
    using Mechanical.Conditions;

    public class ImageContainer
    {
        private const string ImagesDirectoryName = "images";
        private readonly Project project;

        internal ImageContainer(Project proj)
        {
            project = proj ?? throw new ArgumentNullException("proj");
        }

        /// <summary>
        /// Throws instead of returning false when the file is gone between listing and this check.
        /// </summary>
        private bool IsFileEmpty(string filePath)
        {
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException("File does not exist! (" + filePath + ")");
            }

            var creationInfo = new FileInfo(filePath);
            return creationInfo.Length == 0;
        }

        /// <summary>
        /// Recomputed on each use from project.Files, so it follows the project's current extracted
        /// directory.
        /// </summary>
        private string ImagesDirPath => Path.Combine(project.Files.ExtractedFilesDir, ImagesDirectoryName);

        public string[] GetFileNames()
        {
            string[] filePaths;

            // A missing folder yields an empty list, so Directory.GetFiles is not called on a path
            // that does not exist.
            if (!Directory.Exists(ImagesDirPath))
            {
                filePaths = new string[0];
            }
            else
            {
                filePaths = Directory.GetFiles(ImagesDirPath, "*", SearchOption.TopDirectoryOnly);
            }

            // ToArray is needed here: a lazy query would test the deleted paths again during
            // Except below, and IsFileEmpty would then throw.
            var filesForDeletion = filePaths.Where(path => IsFileEmpty(path)).ToArray();
            foreach (var f in filesForDeletion)
            {
                File.Delete(f);
            }

            // Deleted empty files are left out of the result.
            return filePaths.Except(filesForDeletion).Select(path => Path.GetFileName(path)).ToArray();
        }

        /// <summary>
        /// Matches bare names with case-insensitive ordinal comparison. Each call rescans the
        /// folder, so it can delete empty files as well.
        /// </summary>
        public bool Contains(string fileName)
        {
            foreach (var f in GetFileNames())
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(f, fileName))
                {
                    return true;
                }
            }

            return false;
        }

        public string GetFullPath(string fileName)
        {
            return Path.Combine(ImagesDirPath, fileName);
        }

        /// <summary>
        /// Opens the file read-only and lets others read it at the same time. The caller owns the
        /// stream and must dispose it; a missing file throws.
        /// </summary>
        public Stream GetFile(string fileName)
        {
            return File.Open(GetFullPath(fileName), FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public Stream AddFileStream(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException("Invalid file name!").Store(nameof(fileName), fileName);
            }

            Directory.CreateDirectory(ImagesDirPath);
            // FileMode.Create truncates an existing file of that name. The project is marked
            // changed before the caller has written any bytes.
            var ret = File.Open(GetFullPath(fileName), FileMode.Create, FileAccess.Write, FileShare.Read);
            project.MarkAsChanged();
            return ret;
        }

        public void AddFilePath(string sourcefilePath, string destinationFileName)
        {
            if (!File.Exists(sourcefilePath))
            {
                throw new FileNotFoundException("Could not find file: " + sourcefilePath + "!");
            }

            if (string.IsNullOrEmpty(destinationFileName))
            {
                throw new ArgumentException("Invalid destination file name!").Store(nameof(destinationFileName), destinationFileName);
            }

            Directory.CreateDirectory(ImagesDirPath);
            var destPath = GetFullPath(destinationFileName);
            // Overwrite is on, so an existing image with that name is replaced; the source file
            // stays where it is.
            File.Copy(sourcefilePath, destPath, true);
            project.MarkAsChanged();
        }

        public void MoveFilePath(string sourcefilePath, string destinationFileName)
        {
            if (!File.Exists(sourcefilePath))
            {
                throw new FileNotFoundException("Could not find file: " + sourcefilePath + "!");
            }

            if (string.IsNullOrEmpty(destinationFileName))
            {
                throw new ArgumentException("Invalid destination file name!").Store(nameof(destinationFileName), destinationFileName);
            }

            Directory.CreateDirectory(ImagesDirPath);
            var destPath = GetFullPath(destinationFileName);
            // File.Move does not overwrite by default, so an existing target is deleted first to
            // replace it.
            if (File.Exists(destPath))
            {
                File.Delete(destPath);
            }

            File.Move(sourcefilePath, destPath);
            project.MarkAsChanged();
        }

        public void DeleteFile(string fileName)
        {
            var fullPath = GetFullPath(fileName);
            // A missing file is ignored and does not mark the project changed.
            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
                project.MarkAsChanged();
            }
        }
    }
}
