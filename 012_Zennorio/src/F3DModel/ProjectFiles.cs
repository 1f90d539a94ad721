/*
 * Moves a project between a zip stream and a working directory on disk. ExtractFrom unpacks an
 * archive into ExtractedFilesDir, and the project file there is rewritten in place through
 * WriteProjectXml or WriteProjectFile. SaveTo then repacks the directory into an uncompressed zip
 * built in memory. The nested ZipFileBuilder scans the directory once and orders the entries so
 * the project files and recordings come first. The finished archive is checked by reading its
 * project XML back, and only a passing archive is copied to the stream the caller supplies.
 */
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Zip.Compression;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime;
using System.Xml.Linq;
using Zennorio.Log;

namespace Zennorio.F3DModel
{
    internal class ProjectFiles
    {
        public const string AndroidProjectFileName = "project.xml";
        private const string DesktopProjectFileName = "project.f3d";
        private const Deflater.CompressionLevel ProjectCompression = Deflater.CompressionLevel.NO_COMPRESSION;
        /// <summary>
        /// Selects which of the two project file names counts as this project's file, both for
        /// ProjectXmlFilePath and for the health check.
        /// </summary>
        private readonly bool hasAndroidContent;

        public ProjectFiles(string extractionDirPath, bool cleanDirNow, bool androidContent)
        {
            // Resolving to a full path here fixes a relative path against the current directory at
            // construction time.
            ExtractedFilesDir = Path.GetFullPath(extractionDirPath);
            hasAndroidContent = androidContent;
            // Passing false keeps the base directory and removes only its contents.
            if (cleanDirNow) CleanExtractionDir(false);
        }

        public String ExtractedFilesDir { get; }
        public String ProjectXmlFilePath => Path.Combine(ExtractedFilesDir, hasAndroidContent ? AndroidProjectFileName : DesktopProjectFileName);

        public void ExtractFrom(Stream zipStream, Boolean cleanExtractionDir)
        {
            // The directory is created first so that cleaning and extraction both have a folder to
            // work in.
            Directory.CreateDirectory(ExtractedFilesDir);
            if (cleanExtractionDir) CleanExtractionDir(false);
            UncompressToExctractionDir(zipStream);
        }

        /// <summary>
        /// Each file entry is written to a path under ExtractedFilesDir, and an existing file at
        /// that path is overwritten by File.Create.
        /// </summary>
        private void UncompressToExctractionDir(Stream inputStream)
        {
            using var zipFile = new ZipInputStream(inputStream);
            // Disposing the zip reader therefore also closes the stream the caller passed in.
            zipFile.IsStreamOwner = true;
            // Maps each entry name to a path under the extraction directory.
            var transform = new WindowsNameTransform(ExtractedFilesDir, false);
            ZipEntry entry;
            while ((entry = zipFile.GetNextEntry()) != null)
            {
                if (entry.IsDirectory) continue;
                if (!entry.IsFile) continue;

                var outputFilePath = transform.TransformFile(entry.Name);
                // Entries whose name maps to no path are skipped rather than written.
                if (string.IsNullOrEmpty(outputFilePath)) continue;


                // Parent folders are created per entry, because directory entries are skipped
                // above and may not be present at all.
                Directory.CreateDirectory(Path.GetDirectoryName(outputFilePath));
                using var writeFile = File.Create(outputFilePath);
                // Copies only the current entry's data, since the zip reader ends at the entry
                // boundary.
                zipFile.CopyTo(writeFile);
            }
        }

        /// <summary>
        /// The archive is built and checked in memory before getZipStream is invoked, so the
        /// destination is never opened when the check fails and false is returned.
        /// </summary>
        public bool SaveTo(Func<Stream> getZipStream)
        {
            if (getZipStream == null) throw new ArgumentNullException(nameof(getZipStream));

            using (var memory = new MemoryStream())
            {
                CreateZipIn(memory, true);
                // leaveOpen is true so that the memory stream survives being read back and can be
                // rewound and copied afterwards.
                var healthy = IsProjectFileHealthy(memory, true);
                if (!healthy) return false;

                memory.Position = 0;
                using var writeTo = getZipStream.Invoke();
                memory.CopyTo(writeTo);
            }

            // Runs after the memory stream is disposed so that its buffer can be reclaimed.
            BeginGCCollect();
            return true;
        }

        private void CreateZipIn(Stream outputStream, bool leaveOpen)
        {
            DeleteSystemVolumeInformation(ExtractedFilesDir);
            // Truncates the output so no earlier bytes remain behind the new archive.
            outputStream.SetLength(0L);

            // Every file that exists at this moment is recorded, and files created later are never
            // added.
            var builder = ZipFileBuilder.Scan(ExtractedFilesDir, null);

            // Entries are added in priority order, and duplicates are dropped. If project.xml
            // exists it becomes the first entry, the desktop project file follows, then everything
            // under recordings, then all other scanned files.
            builder.AddRootFile(AndroidProjectFileName);
            builder.AddRootFile(DesktopProjectFileName);

            builder.AddRootDir("recordings");
            
            builder.AddRemainingFiles();

            builder.SaveTo(outputStream, leaveOpen);
        }

        /// <summary>
        /// A stream counts as healthy only if it has an entry named like this project's file
        /// (case-insensitive) and that entry parses as XML with a root element. Parse and read
        /// errors are logged and reported as false.
        /// </summary>
        private bool IsProjectFileHealthy(Stream projectStream, bool leaveOpen)
        {
            try
            {
                projectStream.Position = 0;
                using var reader = new ZipInputStream(projectStream);

                // With leaveOpen true, disposing the reader leaves the underlying stream open.
                reader.IsStreamOwner = !leaveOpen;
                var currentProjFile = hasAndroidContent ? AndroidProjectFileName : DesktopProjectFileName;

                ZipEntry entry;
                while ((entry = reader.GetNextEntry()) != null)
                {
                    if (!string.Equals(entry.Name, currentProjFile, StringComparison.OrdinalIgnoreCase)) continue;

                    var xmlDoc = XDocument.Load(reader, LoadOptions.None);
                    return xmlDoc?.Root != null;
                }
                return false;
            }
            catch (Exception exc)
            {
                FLog.Error("Project file failed health check!", exc);
                return false;
            }
        }

        private static void DeleteSystemVolumeInformation(string dirPath)
        {
            // The whole tree is searched, so folders with this name are removed at any depth
            // before the directory is zipped.
            var sysInfoDirPaths = Directory.GetDirectories(dirPath, "*", SearchOption.AllDirectories);
            foreach (var subDirPath in sysInfoDirPaths)
            {
                var subDirName = Path.GetFileName(subDirPath);
                if (!string.Equals("System Volume Information", subDirName,
                    StringComparison.OrdinalIgnoreCase)) continue;

                TryDeleteDir(subDirPath, true);
            }
        }

        private static void TryDeleteDir(string directoryPath, bool recursive)
        {
            try
            {
                // The existence check also covers folders that were already removed together with
                // a parent folder in the same loop.
                if (Directory.Exists(directoryPath)) Directory.Delete(directoryPath, recursive);
            }
            catch { /* ignored */ }
        }

        private static void TryDeleteFile(string filePath, bool throwOnDeleteFail)
        {
            // With throwOnDeleteFail true, errors from File.Delete reach the caller, and a missing
            // file is skipped without error.
            if (throwOnDeleteFail)
            {
                if (File.Exists(filePath)) File.Delete(filePath);
            }
            else
            {
                //NB: Swallow the exc.
                try
                {
                    File.Delete(filePath);
                }
                catch { /* ignored */ }
            }
        }

        public static void BeginGCCollect()
        {
            try
            {
                // Asks the next full collection to also compact the large object heap, where large
                // buffers such as the in-memory archive are placed.
                GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
            }
            catch { /* ignored */ }
            GC.Collect();
        }

        /// <summary>
        /// When deleteBaseDirectory is false, the top-level folders are removed recursively and
        /// then every file still found at any depth is deleted. Failures are ignored in both
        /// passes, so some items may remain afterwards.
        /// </summary>
        public void CleanExtractionDir(bool deleteBaseDirectory)
        {
            if (!Directory.Exists(ExtractedFilesDir)) return;

            if (deleteBaseDirectory)
            {
                TryDeleteDir(ExtractedFilesDir, true);
                return;
            }

            var subDirPaths = Directory.GetDirectories(ExtractedFilesDir, "*", SearchOption.TopDirectoryOnly);
            foreach (var subDirPath in subDirPaths) TryDeleteDir(subDirPath, true);

            var filePaths = Directory.GetFiles(ExtractedFilesDir, "*", SearchOption.AllDirectories);
            foreach (var filePath in filePaths) TryDeleteFile(filePath, false);
        }

        public Boolean WriteProjectXml(XElement projectXml, String filePath = null)
            => WriteProjectFile(stream => XElementHelper.SaveRoot(stream, projectXml), filePath);

        /// <summary>
        /// Writes through a caller-supplied callback to filePath, or to ProjectXmlFilePath when
        /// filePath is null or empty. FileMode.Create truncates an existing file. WriteThrough
        /// together with Flush(true) pushes the data to disk before the file is checked.
        /// </summary>
        public Boolean WriteProjectFile(Action<Stream> writeFile, String filePath = null)
        {
            if (String.IsNullOrEmpty(filePath))
                filePath = ProjectXmlFilePath;

            using (var writer = new FileStream(filePath, FileMode.Create, FileAccess.Write, 
                   FileShare.Read, 4096, FileOptions.WriteThrough))
            {
                writeFile(writer);
                writer.Flush(true);
            }

            if (!File.Exists(filePath))
            {
                FLog.Error("No project file created at filePath == " + filePath);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Collects zip entries in two lists. allEntries holds every file the scan found, and
        /// zipEntries is the ordered, duplicate-free subset that is written.
        /// </summary>
        private class ZipFileBuilder
        {
            private readonly struct EntrySource
            {
                internal EntrySource(String fullFilePath) => FullFilePath = fullFilePath;

                internal String FullFilePath { get; }

                /// <summary>
                /// Both sides are compared as full paths, ignoring case.
                /// </summary>
                internal Boolean HasFilePath(String str)
                    => String.Equals(FullFilePath, Path.GetFullPath(str), StringComparison.OrdinalIgnoreCase);

                /// <summary>
                /// Compares the name of the file's immediate parent folder, so for
                /// root/images/a.png the name compared is "images".
                /// </summary>
                internal Boolean HasLastDirName(String str)
                    => String.Equals(Path.GetFileName(Path.GetDirectoryName(FullFilePath)), str, StringComparison.OrdinalIgnoreCase);
            }

            private readonly String fullDirPath;
            private readonly List<EntrySource> allEntries = new List<EntrySource>();
            private readonly List<EntrySource> zipEntries = new List<EntrySource>();

            private ZipFileBuilder(String rootDirPath)
                => fullDirPath = Path.GetFullPath(rootDirPath);

            internal static ZipFileBuilder Scan(String dirPath, IScanFilter filter)
            {
                var builder = new ZipFileBuilder(dirPath);
                // Passing null filters scans every file.
                var scanner = filter == null
                    ? new FileSystemScanner((String)null, (String)null)
                    : new FileSystemScanner(filter, filter);

                scanner.ProcessFile += (sender, e) =>
                {
                    if (!e.ContinueRunning) return;
                    builder.allEntries.Add(new EntrySource(e.Name));
                };
                // The second argument makes the scan recurse into subdirectories.
                scanner.Scan(builder.fullDirPath, true);
                return builder;
            }

            /// <summary>
            /// A linear search, so each add scans the whole list once.
            /// </summary>
            private static Boolean ContainsFilePath(List<EntrySource> list, String filePath)
            {
                foreach (var item in list)
                    if (item.HasFilePath(filePath)) return true;
                return false;
            }

            internal Boolean ContainsFilePath(String filePath)
                => ContainsFilePath(zipEntries, filePath);

            internal Boolean IsKnownFilePath(String filePath)
                => ContainsFilePath(allEntries, filePath);

            /// <summary>
            /// A path is added only if the file exists, has not been added yet and was found by the
            /// initial scan. It returns false otherwise, which is how the ordered calls in
            /// CreateZipIn skip repeated files.
            /// </summary>
            internal Boolean AddFilePath(String filePath)
            {
                var fullPath = Path.GetFullPath(filePath);
                if (!File.Exists(fullPath)) return false;
                if (ContainsFilePath(fullPath)) return false;
                if (!IsKnownFilePath(fullPath)) return false;

                zipEntries.Add(new EntrySource(fullPath));
                return true;
            }

            internal Boolean AddRootFile(String fileNameAndExt)
            {
                var joinedPath = Path.Combine(fullDirPath, fileNameAndExt);
                return AddFilePath(joinedPath);
            }

            internal void AddRootDir(String dirName)
            {
                var joinedPath = Path.Combine(fullDirPath, dirName);
                var fullPath = Path.GetFullPath(joinedPath);
                if (!Directory.Exists(fullPath)) return;

                var filePaths = Directory.GetFiles(fullPath, "*", SearchOption.AllDirectories);
                foreach (var item in filePaths) AddFilePath(item);
            }

            internal void AddRemainingFiles()
            {
                // Files already placed by the earlier calls are skipped by AddFilePath, so this
                // appends only the remainder in scan order.
                foreach (var entry in allEntries) AddFilePath(entry.FullFilePath);
            }

            internal void SaveTo(Stream stream, Boolean leaveOpen)
            {
                using (var zipFile = new ZipOutputStream(stream))
                {
                    zipFile.SetLevel((Int32)Deflater.CompressionLevel.NO_COMPRESSION);
                    // With leaveOpen true, disposing the zip writer finishes the archive but
                    // leaves the target stream open.
                    zipFile.IsStreamOwner = !leaveOpen;
                    var factory = new ZipEntryFactory();
                    // Entry names become paths relative to the scanned root, so a root file is
                    // named plainly, for example project.xml.
                    factory.NameTransform = new ZipNameTransform(fullDirPath);

                    foreach (var zipEntry in zipEntries)
                    {
                        try
                        {
                            // FileShare.ReadWrite lets the file be read while another handle still
                            // has it open for writing.
                            using var readFile = File.Open(zipEntry.FullFilePath, FileMode.Open, FileAccess.Read,
                                                           FileShare.ReadWrite);
                            var entry = factory.MakeFileEntry(zipEntry.FullFilePath, false);
                            if (zipEntry.HasLastDirName("images"))
                                entry.CompressionMethod = CompressionMethod.Stored;

                            zipFile.PutNextEntry(entry);
                            StreamCopy(readFile, zipFile, out var _);
                            zipFile.CloseEntry();
                        }
                        catch (Exception exc)
                        {
                            FLog.Error("Failed to write ZIP entry! (" + zipEntry.FullFilePath + ")", exc);
                            // A failed entry is logged with its path and the exception is
                            // rethrown, so the whole save fails.
                            throw;
                        }
                    }
                }
            }

            private static void StreamCopy(Stream sourceStream, Stream destinationStream, out Int64 bytesCopied)
            {
                if (sourceStream == null) throw new ArgumentNullException(nameof(sourceStream));
                if (destinationStream == null) throw new ArgumentNullException(nameof(destinationStream));
                // A stream that can neither read nor write is treated as disposed.
                if (!(sourceStream.CanRead || sourceStream.CanWrite)) throw new ObjectDisposedException("Source stream is closed!");
                if (!(destinationStream.CanRead || destinationStream.CanWrite)) throw new ObjectDisposedException("Destination stream is closed!");
                if (!sourceStream.CanRead) throw new NotSupportedException("Source stream not readable!");
                if (!destinationStream.CanWrite) throw new NotSupportedException("Destination stream not writable!");

                bytesCopied = 0L;
                const Int32 bufferLength = 81920;
                var buffer = new Byte[bufferLength];
                Int32 read;
                while ((read = sourceStream.Read(buffer, 0, bufferLength)) != 0)
                {
                    destinationStream.Write(buffer, 0, read);
                    bytesCopied += read;
                }
            }
        }
    }
}
