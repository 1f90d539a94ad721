using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Zennorio.Updater2;

namespace Zennorio.Gps
{
    /// <summary>
    /// Map tile cache managing.
    /// </summary>
    public class MapTileCache
    {
        /// <summary>
        /// The recommended max tile age. <br/>
        /// <b>When a new app version is relased, it can happen, that some tiles (eg. satelitte tiles from BING aren't loaded well at all or only for a few seconds)</b> <br/>
        /// To prevent caching those tiles for a long time, we are setting a very long max tile age timeout. <br/>
        /// </summary>
        public static readonly TimeSpan DefaultMaxTileAge = TimeSpan.FromDays(182.5);
        
        /// <summary>
        /// Minimum free space on the system drive. Allowed only, if we know, that there is more space than this minimum free space.
        /// We must keep at least 2 GB of free disk space.
        /// </summary>
        /// <value>2 GB</value>
        private const long MinFreeSpaceInBytes = 2L * 1024 * 1024 * 1024;

        /// <summary>
        /// 500 MB total directory size limit
        /// </summary>
        public const long DefaultTotalSizeLimit = 500L * 1024 * 1024;

        /// <summary>
        /// Known OSM blocked images
        /// </summary>
        private static readonly (int FileSize, string MD5)[] OsmBlockedImages = new [] 
        {
            (7001, "8bdf69a0629aa01b0d259d06f845dfe8"),
            (6987, "c069a15b2cc2d6b6f527ad09eb93c61a"),
        };

        /// <summary>
        /// New instance of <see cref="MapTileCache"/>
        /// </summary>
        /// <param name="writableDirectoryPath">Directory for storing map tiles. Be sure, that the directory is writable and deletable !
        /// Unless this requirement is false, the map tile caching wont work.
        /// Right now, the app directory is used for that.
        /// </param>
        public MapTileCache(string writableDirectoryPath)
        {
            // All cleanup and scanning work only inside this subfolder, never in the rest of the
            // given directory.
            DirectoryPath = Path.Combine(writableDirectoryPath, "mapTileCache");
        }

        /// <summary>
        /// Root path of map tile cache.
        /// </summary>
        public string DirectoryPath { get; }

        /// <summary>
        /// <b>The implementation is expected on C:\ disk !</b> <br/>
        /// 
        /// Returns true, if AvailableFreeSpace is greater than <see cref="MinFreeSpaceInBytes"/>
        /// </summary>
        /// <returns></returns>
        public bool HasEnoughFreeSpace()
        {
            // The drive comes from the full path, e.g. "C:\App\mapTileCache" gives "C". On Windows a
            // path without ":\" throws FormatException.
            var driveName = GetDriveName(DirectoryPath);
            
            var systemDriveInfo = new DriveInfo(driveName);
            var freeSpace = systemDriveInfo.AvailableFreeSpace;
            // The threshold is 2 GiB, 2,147,483,648 bytes. Exactly that much free space counts as
            // enough.
            return freeSpace >= MinFreeSpaceInBytes;
        }

        private static string GetDriveName(string path)
        {
            path = Path.GetFullPath(path);
            var separator = path.IndexOf(":\\", StringComparison.Ordinal);
            if (separator == -1)
            {
                // Off Windows a path has no drive letter; its root ("/") names the drive.
                if (Path.DirectorySeparatorChar == '/')
                    return Path.GetPathRoot(path);
                throw new FormatException("Drive name not found!");
            }
            return path.Substring(0, separator);
        }

        /// <summary>
        /// Delete all invalid map tile cache files:
        /// 1. files that exceeds <paramref name="maxTileAge"/>
        /// 2. files that exceeds <paramref name="totalSizeLimitInBytes"/> - not for one file, for the whole cache directory !
        /// 
        /// Delete all empty directories.
        /// </summary>
        /// <param name="totalSizeLimitInBytes"></param>
        /// <param name="maxTileAge"></param>
        public void Cleanup(long? totalSizeLimitInBytes = null, TimeSpan? maxTileAge = null)
        {
            // A null limit skips its step, and a negative limit is rejected. A size limit of 0
            // deletes every file that can be deleted.
            if (totalSizeLimitInBytes != null && totalSizeLimitInBytes < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(totalSizeLimitInBytes));
            }
            if (maxTileAge != null && maxTileAge < TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException(nameof(maxTileAge));
            }

            // Nothing to do
            if (!Directory.Exists(DirectoryPath))
            {
                return;
            }

            // Get all map cache files
            // Is neccessary to read this dir list only once, because map cache directory can contains a million of files !
            var files = Directory.GetFiles(DirectoryPath, "*", SearchOption.AllDirectories)
                .Select(filePath => new FileInfo(filePath))
                .ToList();

            // Remove old tiles
            if (maxTileAge != null)
            {
                // Age cleanup runs first and removes its entries from the shared list, so the size
                // pass never counts files already gone.
                DeleteOldFiles(files, maxTileAge.Value);
            }

            // Delete files if necessary
            if (totalSizeLimitInBytes != null)
            {
                ReduceTotalSize(files, totalSizeLimitInBytes.Value);
            }

            // Remove empty directories from Cache
            if (maxTileAge != null || totalSizeLimitInBytes != null)
            {
                // Empty folders are swept only when a deletion step actually ran.
                RecursivelyDeleteEmptyDirectories(DirectoryPath);
            }
        }

        /// <summary>
        /// Delete old files from the list.
        /// </summary>
        private static void DeleteOldFiles(List<FileInfo> files, TimeSpan maxAge)
        {
            if (files.Count == 0)
            {
                return;
            }

            // One timestamp for the whole pass, so every file is judged against the same moment.
            DateTime nowUtc = DateTime.UtcNow;

            int i = 0;
            while (i < files.Count)
            {
                var file = files[i];
                // A write time in the future clamps to age zero, so such a file is never removed
                // for age.
                TimeSpan age = Max(TimeSpan.Zero, nowUtc - file.LastWriteTimeUtc);

                // This is a strict comparison: a file exactly maxAge old is kept.
                if (age > maxAge)
                {
                    // The index is not advanced after RemoveAt, so the next element is examined.
                    // The entry leaves the list even if the delete fails.
                    files.RemoveAt(i);
                    Delete(file);
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// Delete the oldest files from the list, if the total size is larger than allowed.
        /// </summary>
        /// <param name="maxSizeInBytes"></param>
        private static void ReduceTotalSize(List<FileInfo> files, long maxSizeInBytes)
        {
            if (files.Count == 0)
            {
                return;
            }

            long currentTotalSize = files.Sum(f => f.Length);
            if (currentTotalSize <= maxSizeInBytes)
            {
                return;
            }

            // sort by LastWriteTimeUtc descending
            files.Sort((f1, f2) => f2.LastWriteTimeUtc.CompareTo(f1.LastWriteTimeUtc));

            // The list is sorted newest first, so its tail is the oldest file. For example, 600 MB
            // against a 500 MB limit deletes the oldest files until the total is at most 500 MB. A
            // failed delete drops the entry without lowering the total, and the loop ends once the
            // list is empty.
            while (currentTotalSize > maxSizeInBytes && files.Count > 0)
            {
                FileInfo lastFile = files[files.Count - 1];
                files.RemoveAt(files.Count - 1);

                long length = lastFile.Length;
                if (Delete(lastFile))
                {
                    currentTotalSize -= length;
                }
            }
        }

        private static void RecursivelyDeleteEmptyDirectories(string directoryPath)
        {
            if (!Directory.Exists(directoryPath))
            {
                return;
            }

            // Can be extremely slow, because cache directory can contains a million of tiles.
            string[] dirPaths = Directory.GetDirectories(directoryPath, "*", SearchOption.TopDirectoryOnly);

            foreach (var path in dirPaths)
            {
                // Children are handled before the parent, so a folder emptied by removing its
                // subfolders is removed too. This includes the cache root itself.
                RecursivelyDeleteEmptyDirectories(path);
            }

            if (IsDirectoryEmpty(directoryPath))
            {
                DeleteEmptyDirectory(directoryPath);
            }
        }

        private static bool IsDirectoryEmpty(string directoryPath)
        {
            var files = Directory.GetFileSystemEntries(directoryPath, "*", SearchOption.TopDirectoryOnly);
            return files.Length == 0;
        }

        private static TimeSpan Max(TimeSpan ts1, TimeSpan ts2)
        {
            return new TimeSpan(Math.Max(ts1.Ticks, ts2.Ticks));
        }

        /// <summary>
        /// Delete file.
        /// </summary>
        /// <returns>True, if was deleted, false - when not (for example locked by another application)
        /// </returns>
        private static bool Delete(FileInfo file)
        {
            try
            {
                // A read-only file would make Delete throw, so the attribute is cleared first.
                if (file.IsReadOnly)
                {
                    file.Attributes -= FileAttributes.ReadOnly;
                }

                file.Delete();
                return true;
            }
            catch { }

            // Any failure, such as a file locked by another process, is reported as false instead
            // of thrown.
            return false;
        }
        
        private static void DeleteEmptyDirectory(string dirPath)
        {
            try
            {
                // The delete is non-recursive: if an entry appeared after the emptiness check, it
                // throws and the folder stays.
                Directory.Delete(dirPath, false);
            }
            catch { }
        }

        /// <summary>
        /// Delete known blocked images from cache
        /// </summary>
        internal void DeleteBlockedImagesFromTileCache()
        {
            if (!Directory.Exists(DirectoryPath))
            {
                return;
            }

            bool anyDeleted = false;

            // Can be extremely slow, because cache directory can contains a million of image files !
            FileInfo[] images = Directory.GetFiles(DirectoryPath, "*.png", SearchOption.AllDirectories)
                .Select(filePath => new FileInfo(filePath))
                .ToArray();

            foreach (var image in images)
            {
                // Only .png files are examined.
                if (IsBlockedImageFile(image))
                {
                    image.Delete();
                    anyDeleted = true;
                }
            }

            if (anyDeleted)
            {
                RecursivelyDeleteEmptyDirectories(DirectoryPath);
            }
        }

        private static bool IsBlockedImageFile(FileInfo info)
        {
            // The size is checked first, so the MD5 is computed only for files whose length equals
            // a listed one. The first size match decides the result.
            long imageFileSize = info?.Length ?? 0;
            foreach (var (fileSize, md5) in OsmBlockedImages)
            {
                if (imageFileSize == fileSize)
                {
                    // same size, check md5
                    string imageMd5 = LatestAppInstaller.CalculateMD5(info.FullName);
                    return string.Equals(imageMd5, md5, StringComparison.Ordinal);
                }
            }
            return false;
        }
    }
}
