/*
 * Packs a working directory of project files into a ZIP archive and unpacks such archives back
 * into that directory. Extraction skips the marker entry that saving writes first. Saving scans
 * the directory through an optional blacklist/whitelist filter and orders entries as project.xml,
 * project.f3d, the recordings folder, then everything else. The archive is built in memory and
 * health-checked before anything is written to the target file. Callers edit the unpacked files in
 * between through the relative-path XML/JSON read and write helpers, all rooted at
 * ExtractedFilesDir.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Zennorio.Log;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Zennorio.ArborSonic3D.Utils.IO
{
    public class ProjectFiles2
    {
        /// <summary>
        /// Passed to ZipOutputStream.SetLevel when saving, so entries are written at deflate level
        /// zero.
        /// </summary>
        private const ICSharpCode.SharpZipLib.Zip.Compression.Deflater.CompressionLevel ProjectCompression =
            ICSharpCode.SharpZipLib.Zip.Compression.Deflater.CompressionLevel.NO_COMPRESSION;

        /// <summary>
        /// The path is made absolute once so every later path comparison and name transform works
        /// from the same root. Cleaning here keeps the base directory and removes only its
        /// contents.
        /// </summary>
        public ProjectFiles2(string extractionDirPath, bool cleanDirNow)
        {
            ExtractedFilesDir = Path.GetFullPath(extractionDirPath);

            if (cleanDirNow)
                CleanExtractionDir(false);
        }

        /// <summary>
        /// Name of the marker entry written first into every saved archive; extraction skips it by
        /// a case-insensitive compare, so it never lands on disk.
        /// </summary>
        private const string DummyFileName = "dummy.bin";

        /// <summary>
        /// Writes every file entry of the archive under ExtractedFilesDir, creating parent folders
        /// and overwriting existing files via File.Create. Because IsStreamOwner is true, disposing
        /// the ZIP reader also closes the input stream.
        /// </summary>
        private void UncompressToExctractionDir(Stream inputStream)
        {
            using (var zipIn = new ZipInputStream(inputStream)
            {
                IsStreamOwner = true
            })
            {
                var nameTransform = new WindowsNameTransform(ExtractedFilesDir, false);

                ZipEntry zipEntry;

                while ((zipEntry = zipIn.GetNextEntry()) != null)
                {
                    // Directory entries are skipped because folders are created on demand from
                    // each file's path.
                    if (zipEntry.IsDirectory ||
                        !zipEntry.IsFile ||
                        string.Equals(zipEntry.Name, DummyFileName, StringComparison.OrdinalIgnoreCase))
                        continue;

                    // Maps the entry name into a path under the extraction directory; an empty
                    // result means no file is written for that entry.
                    var extractFilePath = nameTransform.TransformFile(zipEntry.Name);

                    if (String.IsNullOrEmpty(extractFilePath)) continue;

                    var extractDirPath = Path.GetDirectoryName(extractFilePath);

                    Directory.CreateDirectory(extractDirPath);

                    using (var extractFileStream = File.Create(extractFilePath))
                        zipIn.CopyTo(extractFileStream);
                }
            }
        }

        /// <summary>
        /// Builds the archive for the current directory contents into outputStream, replacing
        /// whatever the stream held before.
        /// </summary>
        private void CreateZipIn(Stream outputStream, IScanFilter filter, bool leaveOpen)
        {
            if (!Directory.Exists(ExtractedFilesDir))
                throw new DirectoryNotFoundException(
                    "The extraction directory does not exist! (" + ExtractedFilesDir + ")");

            // Removes any "System Volume Information" folder first, because the scanner would
            // otherwise fail with UnauthorizedAccessException while compressing.
            DeleteSystemVolumeInformation(ExtractedFilesDir);
            
            outputStream.SetLength(0);

            var builder = ZipFileBuilder.Scan(ExtractedFilesDir, filter);

            // Order of the Add calls fixes entry order in the archive: these two root files come
            // first, then recordings, then the rest. AddFilePath ignores paths already added, so
            // AddRemainingFiles does not duplicate them. A file excluded by the filter was never
            // scanned and is therefore not added even when named here.
            builder.AddRootFile("project.xml");
            builder.AddRootFile("project.f3d");

            builder.AddRootDir("recordings");

            builder.AddRemainingFiles();

            builder.SaveTo(outputStream, leaveOpen);
        }
        
        /// <summary>
        /// Entries an archive must contain, each with the content check it must pass; only
        /// project.f3d is listed here, and it must parse as XML.
        /// </summary>
        private static readonly Tuple<string, HealthCheck>[] HealthyProjectChecks = {
            Tuple.Create("project.f3d", HealthCheck.Xml)
        };

        /// <summary>
        /// Rewinds the stream and walks the archive until every required entry has been found and
        /// checked. Required entries the filter would exclude are dropped from the requirement. It
        /// returns false on a failed check, a missing entry or any exception, including parse
        /// errors. If no checks remain after filtering, no entry can match and the result is false.
        /// </summary>
        private static bool IsProjectFileHealthy(Stream projectStream, IScanFilter filter, bool leaveOpen)
        {
            try
            {
                if (projectStream == null)
                    throw new ArgumentNullException(nameof(projectStream));

                projectStream.Position = 0;

                // With leaveOpen true the ZIP reader does not close the underlying stream, so
                // SaveTo can still copy the same MemoryStream afterwards.
                using (var zipIn = new ZipInputStream(projectStream)
                {
                    IsStreamOwner = !leaveOpen
                })
                {
                    var checkMap =
                        new Dictionary<string, HealthCheck>(StringComparer.OrdinalIgnoreCase);

                    foreach (var tupleCheck in HealthyProjectChecks)
                    {
                        var checkPath = tupleCheck.Item1;

                        if (filter == null || filter.IsMatch(checkPath))
                            checkMap.Add(checkPath, tupleCheck.Item2);
                    }

                    var matchCount = 0;

                    ZipEntry zipEntry;

                    while ((zipEntry = zipIn.GetNextEntry()) != null)
                    {
                        // Entry names are looked up case-insensitively, so "Project.F3D" also
                        // counts as the required project.f3d.
                        if (!checkMap.TryGetValue(zipEntry.Name, out var check))
                            continue;

                        if (check != HealthCheck.FileExists)
                        {
                            string entryStr;

                            // The reader is told to leave zipIn open so reading one entry does not
                            // end the walk over later entries; UTF-8 is the default with BOM
                            // detection on.
                            using (var reader = new StreamReader(zipIn, Encoding.UTF8, true, 1024, true))
                                entryStr = reader.ReadToEnd();

                            if (check == HealthCheck.Xml && !CheckXml(entryStr))
                                return false;

                            if (check == HealthCheck.Json && !CheckJson(entryStr))
                                return false;
                        }

                        matchCount += 1;

                        // Returns as soon as the last required entry passes, without reading the
                        // rest of the archive.
                        if (matchCount == checkMap.Count)
                            return true;
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                FLog.Error("Project file failed health check!", ex);
                return false;
            }
        }

        /// <summary>
        /// JObject.Parse throws on malformed text or a non-object root, and the caller turns that
        /// into false. A parsed object also needs at least one property, so "{}" fails.
        /// </summary>
        private static bool CheckJson(string str)
        {
            var json = JObject.Parse(str);

            var valid = (json?.Count ?? 0) != 0;

            return valid;
        }
        
        /// <summary>
        /// Malformed XML throws inside XDocument.Parse and is reported by the caller as unhealthy;
        /// a parsed document counts as valid when it has a root element.
        /// </summary>
        private static bool CheckXml(string str)
        {
            var xml = XDocument.Parse(str, LoadOptions.None);

            var valid = xml?.Root != null;

            return valid;
        }

        public string ExtractedFilesDir { get; }

        /// <summary>
        /// Unpacks the locked file into the extraction directory, creating the directory if needed
        /// and optionally emptying it first so stale files from an earlier project do not remain.
        /// The stream from SimulateOpen is closed by the extraction.
        /// </summary>
        public void ExtractFrom(FileLocker lockedFile, bool cleanExtractionDir)
        {
            if (lockedFile == null)
                throw new ArgumentNullException(nameof(lockedFile));

            Directory.CreateDirectory(ExtractedFilesDir);

            if (cleanExtractionDir)
                CleanExtractionDir(false);

            var archiveStream = lockedFile.SimulateOpen(true, SeekOrigin.Begin);

            UncompressToExctractionDir(archiveStream);
        }

        /// <summary>
        /// Saves the directory as an archive into the locked file and returns false when the built
        /// archive fails the health check. A filter is created only when at least one list has
        /// entries; otherwise every scanned file is included.
        /// </summary>
        public bool SaveTo(FileLocker lockedFile, string[] blacklist = null, string[] whitelist = null)
        {
            if (lockedFile == null)
                throw new ArgumentNullException(nameof(lockedFile));

            IScanFilter filter = null;

            if ((blacklist?.Length ?? 0) > 0 || (whitelist?.Length ?? 0) > 0)
                filter = new BlacklistWhitelistFilter(ExtractedFilesDir, blacklist, whitelist);

            using (var memStream = new MemoryStream())
            {
                // The archive is built entirely in memory so that a failed health check returns
                // before SimulateCreate is ever called on the target.
                CreateZipIn(memStream, filter, true);

                if (!IsProjectFileHealthy(memStream, filter, true))
                    return false;

                // The health check leaves the position wherever it stopped reading, so the stream
                // is rewound before copying the whole archive out.
                memStream.Position = 0;

                using (var fileStream = lockedFile.SimulateCreate())
                    memStream.CopyTo(fileStream);
            }

            // A large MemoryStream buffer can sit on the large object heap; CompactOnce makes the
            // next blocking full collection, forced just below, also compact that heap.
            System.Runtime.GCSettings.LargeObjectHeapCompactionMode = System.Runtime.GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();
            
            return true;
        }

        /// <summary>
        /// With deleteBaseDirectory false, top-level subfolders are deleted recursively first and
        /// then any files still left at any depth, including files inside folders whose deletion
        /// failed. All delete failures are ignored, so some files may remain.
        /// </summary>
        public void CleanExtractionDir(bool deleteBaseDirectory)
        {
            if (!Directory.Exists(ExtractedFilesDir))
                return;

            if (deleteBaseDirectory)
            {
                TryDeleteDir(ExtractedFilesDir, true);
                return;
            }

            var directories = Directory.GetDirectories(ExtractedFilesDir, "*", SearchOption.TopDirectoryOnly);

            foreach (var directory in directories)
                TryDeleteDir(directory, true);

            var files = Directory.GetFiles(ExtractedFilesDir, "*", SearchOption.AllDirectories);

            foreach (var file in files)
                TryDeleteFile(file, false);
        }
        
        /// <summary>
        /// Loaded once when the type is initialized; these bytes become the content of the marker
        /// entry in each saved archive.
        /// </summary>
        private static readonly byte[] DummyFileBytes = LoadEmbeddedDummyFile();

        private static byte[] LoadEmbeddedDummyFile()
        {
            using (var dummyStream = typeof(ProjectFiles2).Assembly
                .GetManifestResourceStream("Zennorio.ArborSonic3D.Utils.IO.f3dzip_dummy.bin"))
            using (var dummyReader = new BinaryReader(dummyStream))
                return dummyReader.ReadBytes((int)dummyStream.Length);
        }

        /// <summary>
        /// Searches every nesting level and compares folder names case-insensitively. A match
        /// nested inside an already deleted match is simply skipped, because TryDeleteDir checks
        /// existence first.
        /// </summary>
        private static void DeleteSystemVolumeInformation(string dirPath)
        {
            if (!Directory.Exists(dirPath))
                return;

            // This solves the problem of the UnauthorizedAccessException thrown by the
            // ICSharpCode.SharpZipLib.Core.FileSystemScanner.ProcessFile event call when compressing.
            // This is a well known Windows problem: https://stackoverflow.com/questions/63010514/

            var subDirs = Directory.GetDirectories(dirPath, "*", SearchOption.AllDirectories);

            foreach (var subDir in subDirs)
            {
                var dirInfo = Path.GetFileName(subDir);

                if (!string.Equals("System Volume Information", dirInfo, StringComparison.OrdinalIgnoreCase))
                    continue;

                TryDeleteDir(subDir, true);
            }
        }

        /// <summary>
        /// Best-effort delete: every exception is swallowed, so callers cannot tell whether the
        /// folder is gone.
        /// </summary>
        private static void TryDeleteDir(string directoryPath, bool recursive)
        {
            try
            {
                if (Directory.Exists(directoryPath))
                    Directory.Delete(directoryPath, recursive);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// With throwOnDeleteFail true, a missing file is skipped and any other failure propagates;
        /// with false, every failure is swallowed.
        /// </summary>
        private static void TryDeleteFile(string filePath, bool throwOnDeleteFail)
        {
            if (throwOnDeleteFail)
            {
                if (File.Exists(filePath))
                    File.Delete(filePath);

                return;
            }

            try
            {
                File.Delete(filePath);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Decides which scanned files go into the archive from lists of paths relative to the
        /// extraction directory, written with forward slashes. Items ending in "/" match whole
        /// folders by prefix, while other items must equal the file path; blacklist hits win over
        /// whitelist hits.
        /// </summary>
        private class BlacklistWhitelistFilter : IScanFilter
        {
            private readonly string extractionDirPath;
            private readonly string[] blacklist;
            private readonly string[] whitelist;

            internal BlacklistWhitelistFilter(string extractDirPath, string[] _blacklist, string[] _whitelist)
            {
                extractionDirPath = Path.GetFullPath(extractDirPath);
                blacklist = _blacklist;
                whitelist = _whitelist;
            }

            /// <summary>
            /// Both comparisons ignore case, and null or empty items are skipped. For example, item
            /// "recordings/" matches "recordings/take1.bin", while item "recordings" without the
            /// slash matches only a path equal to "recordings".
            /// </summary>
            private static bool IsInList(string[] list, string zipPath)
            {
                if (string.IsNullOrEmpty(zipPath))
                    return false;

                foreach (var item in list)
                {
                    if (string.IsNullOrEmpty(item))
                        continue;

                    // The item is a directory path
                    if (item.EndsWith("/") && zipPath.StartsWith(item, StringComparison.OrdinalIgnoreCase))
                        return true;

                    // The item is a file path
                    if (string.Equals(item, zipPath, StringComparison.OrdinalIgnoreCase))
                        return true;
                }

                return false;
            }

            /// <summary>
            /// Builds a relative path through Uri, which yields forward slashes and percent-escapes
            /// that are undone at the end. Without the trailing separator the last folder counts as
            /// a file: folder "C:\p" and file "C:\p\a.txt" would give "p/a.txt" instead of "a.txt".
            /// </summary>
            private static string GetRelativePath(string filespec, string folder)
            {
                Uri pathUri = new Uri(filespec);
                // A folder path must end in a path separator!
                if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    folder += Path.DirectorySeparatorChar;

                Uri folderUri = new Uri(folder);

                return Uri.UnescapeDataString(folderUri.MakeRelativeUri(pathUri).ToString());
            }

            /// <summary>
            /// Accepts either an absolute scanner path or a path relative to the extraction
            /// directory, because Path.Combine returns the second argument unchanged when it is
            /// absolute. Existing folders get a trailing "/" so folder list items can match them.
            /// </summary>
            private string ToRelativeZipPath(string path)
            {
                path = Path.GetFullPath(Path.Combine(extractionDirPath, path));

                var relZipPath = GetRelativePath(path, extractionDirPath);

                if (Directory.Exists(path))
                    relZipPath += "/";

                return relZipPath;
            }

            /// <summary>
            /// Example: blacklist ["recordings/"] rejects "recordings/a.bin" even if the whitelist
            /// lists it. A null or empty whitelist accepts everything not blacklisted, while a
            /// non-empty one accepts only listed paths.
            /// </summary>
            public bool IsMatch(string name)
            {
                var relZipPath = ToRelativeZipPath(name);

                var blackCount = blacklist?.Length ?? 0;
                var whiteCount = whitelist?.Length ?? 0;

                // First check the blacklist!
                if (blackCount > 0 && IsInList(blacklist, relZipPath))
                    return false;

                // Check the whitelist overrides
                return whiteCount <= 0 || IsInList(whitelist, relZipPath);
            }
        }

        /// <summary>
        /// Collects the files to archive in two lists. allEntries holds every file the scan
        /// accepted, and zipEntries holds the ordered subset chosen for writing. A file can be
        /// added only once and only if the scan saw it, so the filter's verdict always holds.
        /// </summary>
        private class ZipFileBuilder
        {
            private readonly struct EntrySource
            {
                internal EntrySource(string fullFilePath)
                {
                    FullFilePath = fullFilePath;
                }

                internal string FullFilePath { get; }

                /// <summary>
                /// The argument is normalized to a full path before a case-insensitive compare
                /// against the stored full path.
                /// </summary>
                internal bool HasFilePath(string str)
                {
                    return string.Equals(FullFilePath, Path.GetFullPath(str), StringComparison.OrdinalIgnoreCase);
                }

                /// <summary>
                /// Looks only at the immediate parent folder: "recordings\a.bin" matches
                /// "recordings", but "recordings\sub\a.bin" does not.
                /// </summary>
                internal bool HasLastDirName(string str)
                {
                    var lastDirName = Path.GetFileName(Path.GetDirectoryName(FullFilePath));
                    return string.Equals(lastDirName, str, StringComparison.OrdinalIgnoreCase);
                }

                public override string ToString()
                {
                    return Path.GetFileName(FullFilePath);
                }
            }

            private readonly string fullDirPath;

            private readonly List<EntrySource> allEntries = new List<EntrySource>();
            private readonly List<EntrySource> zipEntries = new List<EntrySource>();

            private ZipFileBuilder(string rootDirPath)
            {
                fullDirPath = Path.GetFullPath(rootDirPath);
            }

            /// <summary>
            /// Without a filter the scanner is built with null filters, so every file found by the
            /// recursive scan is recorded in discovery order.
            /// </summary>
            internal static ZipFileBuilder Scan(string dirPath, IScanFilter filter)
            {
                var result = new ZipFileBuilder(dirPath);

                FileSystemScanner scanner = filter != null
                    ? new FileSystemScanner(filter)
                    : new FileSystemScanner((string)null, (string)null);

                scanner.ProcessFile += (sender, e) =>
                {
                    if (!e.ContinueRunning)
                        return;

                    result.allEntries.Add(new EntrySource(e.Name));
                };

                scanner.Scan(result.fullDirPath, true);

                return result;
            }

            /// <summary>
            /// Linear search, so each add costs time proportional to the files already in the list.
            /// </summary>
            private static bool ContainsFilePath(List<EntrySource> list, string filePath)
            {
                foreach (var item in list)
                {
                    if (item.HasFilePath(filePath))
                        return true;
                }

                return false;
            }

            private static void StreamCopy(Stream sourceStream, Stream destinationStream, out long bytesCopied)
            {
                if (sourceStream == null)
                    throw new ArgumentNullException(nameof(sourceStream));

                if (destinationStream == null)
                    throw new ArgumentNullException(nameof(destinationStream));

                // A stream that can neither read nor write is treated as closed; a stream that is
                // open but unreadable or unwritable gets NotSupportedException instead.
                if (!sourceStream.CanRead && !sourceStream.CanWrite)
                    throw new ObjectDisposedException("Source stream is closed!");

                if (!destinationStream.CanRead && !destinationStream.CanWrite)
                    throw new ObjectDisposedException("Destination stream is closed!");

                if (!sourceStream.CanRead)
                    throw new NotSupportedException("Source stream not readable!");

                if (!destinationStream.CanWrite)
                    throw new NotSupportedException("Destination stream not writable!");

                bytesCopied = 0;

                // Copies in 81920-byte chunks and counts the bytes, because the caller needs the
                // total to set the entry size.
                var buffer = new byte[81920];
                int bytesRead;

                while ((bytesRead = sourceStream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    destinationStream.Write(buffer, 0, bytesRead);
                    bytesCopied += bytesRead;
                }
            }

            internal bool ContainsFilePath(string filePath)
            {
                return ContainsFilePath(zipEntries, filePath);
            }

            internal bool IsKnownFilePath(string filePath)
            {
                return ContainsFilePath(allEntries, filePath);
            }

            /// <summary>
            /// Returns false when the file no longer exists on disk, was already added, or was not
            /// seen by the filtered scan; only otherwise is it appended to the write order.
            /// </summary>
            internal bool AddFilePath(string filePath)
            {
                var fullPath = Path.GetFullPath(filePath);

                if (!File.Exists(fullPath) || ContainsFilePath(fullPath))
                    return false;

                if (!IsKnownFilePath(fullPath))
                    return false;

                zipEntries.Add(new EntrySource(fullPath));

                return true;
            }

            internal bool AddRootFile(string fileNameAndExt)
            {
                var fullPath = Path.Combine(fullDirPath, fileNameAndExt);

                return AddFilePath(fullPath);
            }

            /// <summary>
            /// Adds every file under the named folder at any depth; a missing folder adds nothing,
            /// and files rejected by AddFilePath are silently left out.
            /// </summary>
            internal void AddRootDir(string dirName)
            {
                var fullPath = Path.GetFullPath(Path.Combine(fullDirPath, dirName));

                if (!Directory.Exists(fullPath))
                    return;

                var dirFilePaths = Directory.GetFiles(fullPath, "*", SearchOption.AllDirectories);

                foreach (var filePath in dirFilePaths)
                    AddFilePath(filePath);
            }

            /// <summary>
            /// Appends, in scan order, every scanned file not yet added by the earlier root-file
            /// and root-folder calls.
            /// </summary>
            internal void AddRemainingFiles()
            {
                foreach (var f in allEntries)
                    AddFilePath(f.FullFilePath);
            }

            /// <summary>
            /// Writes the marker entry and then every chosen file. Disposing the ZipOutputStream
            /// finishes the archive, and with leaveOpen true the target stream stays open
            /// afterwards. Entry names are made relative to the root folder by the name transform.
            /// </summary>
            internal void SaveTo(Stream stream, bool leaveOpen)
            {
                using (var zipStream = new ZipOutputStream(stream))
                {
                    zipStream.SetLevel((int)ProjectCompression);

                    zipStream.IsStreamOwner = !leaveOpen;

                    var entryFactory = new ZipEntryFactory();
                    entryFactory.NameTransform = new ZipNameTransform(fullDirPath);

                    try
                    {
                        // A failure writing the marker entry is only logged, and saving goes on
                        // with the real files.
                        var entry = entryFactory.MakeFileEntry(DummyFileName, DummyFileName, false);

                        zipStream.PutNextEntry(entry);

                        using (var memStream = new MemoryStream(DummyFileBytes))
                            memStream.CopyTo(zipStream);

                        entry.Size = DummyFileBytes.Length;

                        zipStream.CloseEntry();
                    }
                    catch (Exception ex)
                    {
                        //There has been a problem saving the dummy file
                        FLog.Error("Failed to write (dummy) ZIP entry!", ex);
                    }

                    foreach (var entrySource in zipEntries)
                    {
                        try
                        {
                            // FileShare.ReadWrite lets a file be read even while another handle
                            // has it open for writing.
                            using (var fileStream = File.Open(entrySource.FullFilePath, FileMode.Open,
                                       FileAccess.Read, FileShare.ReadWrite))
                            {
                                var entry = entryFactory.MakeFileEntry(entrySource.FullFilePath);

                                zipStream.PutNextEntry(entry);

                                StreamCopy(fileStream, zipStream, out var bytesCopied);

                                // NOTE: For correct indexing of compressed files for random read access.
                                if (entrySource.HasLastDirName("recordings"))
                                    entry.Size = bytesCopied;

                                zipStream.CloseEntry();
                            }
                        }
                        catch (Exception ex)
                        {
                            //There has been a problem saving the file
                            FLog.Error("Failed to write ZIP entry! (" + entrySource.FullFilePath + ")", ex);
                            // Unlike the marker entry, a failure on a real file is rethrown, so
                            // SaveTo never produces an archive that silently lacks a file.
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// How a required archive entry is validated: FileExists needs only its presence, while Xml
        /// and Json also parse its text.
        /// </summary>
        private enum HealthCheck
        {
            FileExists,
            Xml,
            Json
        }

        /// <summary>
        /// Writes the element to a path relative to the extraction directory, creating folders and
        /// replacing any existing file. Rooted paths are rejected with ArgumentException.
        /// </summary>
        public bool WriteXmlTo(string filePath, XElement xml)
        {
            // Project files are always relative to the root directory
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentException("Invalid file path!");

            if (Path.IsPathRooted(filePath))
                throw new ArgumentException("Relative path expected! Path: " + filePath);

            var fullFilePath = Path.Combine(ExtractedFilesDir, filePath);
            var directory = Path.GetDirectoryName(fullFilePath);

            Directory.CreateDirectory(directory);

            // WriteThrough together with Flush(true) asks the OS to put the bytes on disk before
            // the method returns, not just into its cache.
            using (var fileStream = new FileStream(fullFilePath, FileMode.Create, FileAccess.Write, FileShare.Read,
                       4096, FileOptions.WriteThrough))
            {
                xml.Save(fileStream, SaveOptions.None);
                fileStream.Flush(true);
            }

            // Returns false and logs only when the file is absent after writing; write errors
            // themselves surface as exceptions.
            if (!File.Exists(fullFilePath))
            {
                string msg = "No XML file created at path: " + fullFilePath;
                FLog.Error(msg);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same path rules and on-disk flushing as WriteXmlTo, writing indented JSON with ISO 8601
        /// dates in UTC.
        /// </summary>
        public bool WriteJsonTo(string filePath, JObject json)
        {
            // Project files are always relative to the root directory
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentException("Invalid file path!");

            if (Path.IsPathRooted(filePath))
                throw new ArgumentException("Relative path expected! Path: " + filePath);

            var fullFilePath = Path.Combine(ExtractedFilesDir, filePath);
            var directory = Path.GetDirectoryName(fullFilePath);

            Directory.CreateDirectory(directory);

            using (var fileStream = new FileStream(fullFilePath, FileMode.Create, FileAccess.Write, FileShare.Read,
                       4096, FileOptions.WriteThrough))
            using (var streamWriter = new StreamWriter(fileStream))
            using (var jsonWriter = new JsonTextWriter(streamWriter))
            {
                jsonWriter.Formatting = Newtonsoft.Json.Formatting.Indented;
                jsonWriter.DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat;
                jsonWriter.DateTimeZoneHandling = Newtonsoft.Json.DateTimeZoneHandling.Utc;

                json.WriteTo(jsonWriter);
                // Flushing the JSON writer pushes text through the StreamWriter into fileStream;
                // only then can Flush(true) send it to disk.
                jsonWriter.Flush();

                fileStream.Flush(true);
            }

            if (!File.Exists(fullFilePath))
            {
                string msg = "No JSON file created at path: " + fullFilePath;
                FLog.Error(msg);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns null when the file does not exist; malformed JSON or a non-object root makes
        /// JObject.Load throw.
        /// </summary>
        public JObject ReadJsonFrom(string filePath)
        {
            // Project files are always relative to the root directory
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentException("Invalid file path!");

            if (Path.IsPathRooted(filePath))
                throw new ArgumentException("Relative path expected! Path: " + filePath);

            var fullFilePath = Path.Combine(ExtractedFilesDir, filePath);

            if (!File.Exists(fullFilePath))
                return null;

            using (var fileStream = new FileStream(fullFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var streamReader = new StreamReader(fileStream))
            using (var jsonReader = new JsonTextReader(streamReader))
            {
                // Make sure dates are read as strings
                jsonReader.DateParseHandling = Newtonsoft.Json.DateParseHandling.None;

                var json = JObject.Load(jsonReader);

                return json;
            }
        }
    }
}
