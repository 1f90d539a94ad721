using System;
using System.IO;
using System.Linq;

namespace Zennorio.Utils
{
    /// <summary>
    /// Size of a folder with all its subfolders, free disk space, and a size limit for a folder.
    /// </summary>
    public static class DirectorySize
    {
        public enum FileAgeSource
        {
            LastWrite
        }

        /// <summary>
        /// 0 for a folder that does not exist.
        /// </summary>
        public static long GetDirSizeBytes(string dirPath)
        {
            if (!Directory.Exists(dirPath))
                return 0;
            return new DirectoryInfo(dirPath).EnumerateFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
        }

        /// <summary>
        /// Free space for the current user on the volume that holds the path.
        /// </summary>
        public static long GetFreeSpaceBytes(string path)
        {
            string root = Path.GetPathRoot(Path.GetFullPath(path));
            return new DriveInfo(root).AvailableFreeSpace;
        }

        /// <summary>
        /// Deletes files of the folder (and its subfolders), the oldest first, until it holds at
        /// most maxSizeMB. Without removeOldest the newest file is kept even when it alone is over
        /// the quota. A file that cannot be deleted is skipped.
        /// </summary>
        public static void EnforceQuota(string dirPath, int maxSizeMB, bool removeOldest, FileAgeSource fileAgeSource)
        {
            if (!Directory.Exists(dirPath))
                return;

            long maxBytes = maxSizeMB * 1048576L;
            FileInfo[] files = new DirectoryInfo(dirPath).GetFiles("*", SearchOption.AllDirectories);
            long size = files.Sum(f => f.Length);
            if (size <= maxBytes)
                return;

            Func<FileInfo, DateTime> age = f => f.LastWriteTimeUtc;
            var ordered = files.OrderBy(age).Take(removeOldest ? files.Length : files.Length - 1);
            foreach (FileInfo file in ordered)
            {
                if (size <= maxBytes)
                    break;
                try
                {
                    long length = file.Length;
                    file.Delete();
                    size -= length;
                }
                catch (Exception ex)
                {
                    ZennorioUtils.RaiseSilentErrorLog("Failed to delete file to enforce quota: " + file.FullName, ex);
                }
            }
        }
    }
}
