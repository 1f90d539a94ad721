/*
 * Packs a working directory into a ZIP project file and unpacks it again. To save, the directory
 * is scanned through an optional blacklist/whitelist filter. The nested builder writes a dummy
 * entry first, then project.xml, project.f3d, the recordings folder and every other scanned file,
 * all into memory. The bytes reach the locked file only if project.f3d in that archive parses as
 * XML with a root element. Extraction writes every file entry except the dummy back into
 * ExtractedFilesDir, where the XML and JSON helpers also read and write by relative path.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Zennorio.Log;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Zip.Compression;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Zennorio.ArborSonic3D.Utils.IO
{
    /// <summary>
    /// Owns one extraction directory, fixed at construction; every path the public methods take or
    /// produce is resolved against it.
    /// </summary>
    class ProjectFiles2
    {
        /************************************************************************************************************/
        private class BlacklistWhitelistFilter : IScanFilter
        {
            /// <summary>
            /// Held as a full path so the Uri-based relative path calculation below works from an
            /// absolute base.
            /// </summary>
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
            /// Matches a ZIP-style relative path against the list, ignoring case: either an exact
            /// match, or a prefix match for items ending in "/". For example, the item
            /// "recordings/" matches "recordings/a.wav", while "recordings" matches only that exact
            /// name. Null or empty items are skipped, and an empty path never matches.
            /// </summary>
            private static bool IsInList(string[] list, string zipPath)
            {
                if (string.IsNullOrEmpty(zipPath))
                {
                    return false;
                }

                foreach (var item in list)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        if (string.Equals(item, zipPath, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                        else if (item.EndsWith("/") && zipPath.StartsWith(item, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// Uri.MakeRelativeUri yields forward slashes, so the result is already in the ZIP form
            /// used by the lists, and UnescapeDataString turns escapes such as %20 back into
            /// spaces.
            /// </summary>
            private static string GetRelativePath(string filespec, string folder)
            {
                Uri pathUri = new Uri(filespec);
                // Folders must end in a slash
                if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    // Without the trailing separator the Uri treats the last folder as a file, and
                    // the relative path would start with that folder's name.
                    folder += Path.DirectorySeparatorChar;
                }
                Uri folderUri = new Uri(folder);
                return Uri.UnescapeDataString(folderUri.MakeRelativeUri(pathUri).ToString());
            }

            /// <summary>
            /// Path.Combine returns the second argument unchanged when it is rooted, so both full
            /// scanner paths and relative names such as "project.f3d" resolve under the extraction
            /// directory. For example, "C:\p\recordings" (an existing directory) with base "C:\p"
            /// gives "recordings/", so folder items can match.
            /// </summary>
            private string ToRelativeZipPath(string path)
            {
                path = Path.GetFullPath(Path.Combine(extractionDirPath, path));
                string rel = GetRelativePath(path, extractionDirPath);
                if (Directory.Exists(path))
                {
                    rel += "/";
                }

                return rel;
            }
            /// <summary>
            /// The blacklist wins: a path in both lists is rejected. A null or empty list is
            /// treated as absent, so with an empty whitelist everything not blacklisted passes.
            /// </summary>
            public bool IsMatch(string name)
            {
                string zipPath = ToRelativeZipPath(name);
                if ((blacklist?.Length ?? 0) > 0 && IsInList(blacklist, zipPath))
                {
                    return false;
                }
                if ((whitelist?.Length ?? 0) > 0 && !IsInList(whitelist, zipPath))
                {
                    return false;
                }

                return true;
            }

        }
        /************************************************************************************************************/
        private class ZipFileBuilder
        {
            /********************************************************************************************************/
            private readonly struct EntrySource
            {
                /// <summary>
                /// Wraps one file path; equality checks go through the helpers below rather than
                /// raw string comparison.
                /// </summary>
                internal EntrySource(string fullFilePath)
                {
                    FullFilePath = fullFilePath;
                }
                internal string FullFilePath { get; }
                /// <summary>
                /// Compares full paths ignoring case, normalising the argument first so relative or
                /// differently formatted paths still match.
                /// </summary>
                internal bool HasFilePath(string str)
                    => string.Equals(FullFilePath, Path.GetFullPath(str), StringComparison.OrdinalIgnoreCase);
                /// <summary>
                /// Tests the name of the file's immediate parent folder only; a file in
                /// recordings/sub/ does not match "recordings".
                /// </summary>
                internal bool HasLastDirName(string str)
                    => string.Equals(Path.GetFileName(Path.GetDirectoryName(FullFilePath)), str, StringComparison.OrdinalIgnoreCase);
                public override string ToString()
                    => Path.GetFileName(FullFilePath);
            }
            /********************************************************************************************************/
            private readonly string fullDirPath;
            /// <summary>
            /// Every file the scan accepted; it acts as the allow-list for AddFilePath, so
            /// filtered-out files can never be written.
            /// </summary>
            private readonly System.Collections.Generic.List<EntrySource> allEntries
                = new System.Collections.Generic.List<EntrySource>();
            /// <summary>
            /// The files to write, in the order they were added, which is the order of entries in
            /// the archive.
            /// </summary>
            private readonly System.Collections.Generic.List<EntrySource> zipEntries
                = new System.Collections.Generic.List<EntrySource>();
            /********************************************************************************************************/
            private ZipFileBuilder(string rootDirPath)
            {
                fullDirPath = Path.GetFullPath(rootDirPath);
            }
            /********************************************************************************************************/

            internal static ZipFileBuilder Scan(
                string dirPath,
                IScanFilter filter)
            {
                // The builder keeps the full root path, so scanned names and the ZIP name
                // transform share one base.
                ZipFileBuilder result = new ZipFileBuilder(dirPath);

                // With no filter, the scanner is built with null file and directory filters, so
                // all files are reported.
                FileSystemScanner scanner = filter == null
                    ? new FileSystemScanner((string)null, (string)null)
                    : new FileSystemScanner(filter);
                scanner.ProcessFile += (object sender, ScanEventArgs e)
                    => {
                        if (!e.ContinueRunning)
                        {
                            return;
                        }

                        result.allEntries.Add(new EntrySource(e.Name));
                    };
                // Scans recursively from the full root path, collecting each reported file into
                // allEntries through the handler above.
                scanner.Scan(result.fullDirPath, true);

                return result;
            }

            /********************************************************************************************************/
            private static bool ContainsFilePath(System.Collections.Generic.List<EntrySource> list, string filePath)
            {
                foreach (EntrySource x in list)
                {
                    if (x.HasFilePath(filePath))
                    {
                        return true;
                    }
                }

                return false;
            }
            /// <summary>
            /// Counts the bytes it copies so the caller can set an entry's final size; the
            /// 81920-byte buffer size matches Stream.CopyTo's default.
            /// </summary>
            private static void StreamCopy(Stream sourceStream, Stream destinationStream, out long bytesCopied)
            {
                if (sourceStream == null)
                    throw new ArgumentNullException("sourceStream");
                if (destinationStream == null)
                    throw new ArgumentNullException("destinationStream");

                // A stream that can neither read nor write is treated as disposed, before the
                // narrower read/write capability checks below.
                if (!sourceStream.CanRead && !sourceStream.CanWrite)
                    throw new ObjectDisposedException("Source stream is closed!");
                if (!destinationStream.CanRead && !destinationStream.CanWrite)
                    throw new ObjectDisposedException("Destination stream is closed!");

                if (!sourceStream.CanRead)
                    throw new NotSupportedException("Source stream not readable!");
                if (!destinationStream.CanWrite)
                    throw new NotSupportedException("Destination stream not writable!");

                bytesCopied = 0;
                byte[] buffer = new byte[81920];
                int count;
                while ((count = sourceStream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    destinationStream.Write(buffer, 0, count);
                    bytesCopied += count;
                }
            }
            /********************************************************************************************************/
            internal bool ContainsFilePath(string filePath) => ContainsFilePath(zipEntries, filePath);
            internal bool IsKnownFilePath(string filePath) => ContainsFilePath(allEntries, filePath);

            /// <summary>
            /// Returns false, without throwing, for a missing file, a file already queued, or a
            /// file the scan did not accept. This keeps repeated adds harmless: AddRemainingFiles
            /// can revisit files queued earlier without duplicating them.
            /// </summary>
            internal bool AddFilePath(string filePath)
            {
                filePath = Path.GetFullPath(filePath);
                if (!File.Exists(filePath))
                {
                    return false;
                }

                bool result = ContainsFilePath(filePath);
                if (result)
                {
                    return false;
                }

                if (!IsKnownFilePath(filePath))
                {
                    return false;
                }

                zipEntries.Add(new EntrySource(filePath));
                return true;
            }

            /// <summary>
            /// The filter still applies, so a blacklisted root file is silently not added.
            /// </summary>
            internal bool AddRootFile(string fileNameAndExt)
            {
                string filePath = Path.Combine(fullDirPath, fileNameAndExt);
                return AddFilePath(filePath);
            }
            internal void AddRootDir(string dirName)
            {
                string dirPath = Path.GetFullPath(Path.Combine(fullDirPath, dirName));
                if (!Directory.Exists(dirPath))
                {
                    return;
                }

                // Each file found is passed through AddFilePath, so only scanned, not-yet-queued
                // files are added.
                string[] filePaths = Directory.GetFiles(dirPath, "*", SearchOption.AllDirectories);
                foreach (string toAdd in filePaths)
                {
                    AddFilePath(toAdd);
                }
            }
            /// <summary>
            /// Queues every scanned file not already added; it must run last so the explicitly
            /// ordered files keep their earlier positions.
            /// </summary>
            internal void AddRemainingFiles()
            {
                foreach (EntrySource filePath in allEntries)
                {
                    AddFilePath(filePath.FullFilePath);
                }
            }
            /********************************************************************************************************/
            internal void SaveTo(Stream stream, bool leaveOpen)
            {
                // Disposing the ZIP stream finishes the archive, and it also closes the target
                // stream unless leaveOpen was true.
                using (ZipOutputStream zipStream = new ZipOutputStream(stream))
                {
                    zipStream.SetLevel((int) ProjectCompression); 
                    zipStream.IsStreamOwner = !leaveOpen;

                    ZipEntryFactory entryFactory = new ZipEntryFactory();
                    // Strips the root directory from each full path so entry names are relative,
                    // such as "recordings/a.wav".
                    entryFactory.NameTransform = new ZipNameTransform(fullDirPath);

                    try
                    {
                        // begin with the (extremely small) dummy file; because ZIP streams always write a (work in progress)
                        // header at that position every time, we have to make sure every run overwrites the bloody thing 
                        // (normally we'd have to update it correctly at the end, but if the project file gets corrupted, then NO!)
                        ZipEntry dummyZipEntry = entryFactory.MakeFileEntry(DummyFileName, DummyFileName, false);
                        zipStream.PutNextEntry(dummyZipEntry);
                        using (MemoryStream dummyStream = new MemoryStream(DummyFileBytes))
                        {
                            dummyStream.CopyTo(zipStream);
                        }
                        dummyZipEntry.Size = DummyFileBytes.Length; // try to update size 
                        zipStream.CloseEntry();
                    }
                    catch (Exception ex)
                    {
                        // A dummy-entry failure is only logged and writing continues with the real
                        // files.
                        FLog.Error("Failed to write (dummy) ZIP entry!", ex);
                    }

                    // add all other planned entries
                    foreach (EntrySource fileEntry in zipEntries)
                    {
                        try
                        {
                            // Share.ReadWrite because the file is locked by the app for exclusive write access
                            using (FileStream input = File.Open(
                                fileEntry.FullFilePath,
                                FileMode.Open,
                                FileAccess.Read,
                                FileShare.ReadWrite))
                            {
                                ZipEntry fileZipEntry = entryFactory.MakeFileEntry(fileEntry.FullFilePath);
                                zipStream.PutNextEntry(fileZipEntry);
                                StreamCopy(input, zipStream, out long newLength);
                                // Recordings are copied while they may still be growing, so their
                                // entry size is set from the bytes actually copied.
                                if (fileEntry.HasLastDirName("recordings"))
                                { 
                                    fileZipEntry.Size = newLength; // audio recordings may have changed
                                }
                                zipStream.CloseEntry();
                            }
                        }
                        catch (Exception ex)
                        {
                            FLog.Error($"Failed to write ZIP entry! ({fileEntry.FullFilePath})", ex);
                            // Rethrown so a save never completes with a real file missing from the
                            // archive.
                            throw;
                        }
                    }
                    
                }
            }
        }
        /************************************************************************************************************/
        private static readonly Tuple<string, HealthCheck>[] HealthyProjectChecks
            = { Tuple.Create("project.f3d", HealthCheck.Xml) };
        /// <summary>
        /// Entry written first by the builder and skipped on extraction, so it never appears in the
        /// extraction directory.
        /// </summary>
        private const string DummyFileName = "dummy.bin";
        /// <summary>
        /// Read once, when the type is first used, from the embedded resource.
        /// </summary>
        private static readonly byte[] DummyFileBytes = LoadEmbeddedDummyFile();
        /************************************************************************************************************/
        public ProjectFiles2(string extractionDirPath, bool cleanDirNow)
        {
            // Normalised to a full path so all later combinations and comparisons use the same
            // absolute base.
            ExtractedFilesDir = Path.GetFullPath(extractionDirPath);

            if (cleanDirNow)
            {
                // Passes false so the base directory itself survives and only its contents are
                // removed.
                CleanExtractionDir(false);
            }
        }
        /************************************************************************************************************/
        private void UncompressToExctractionDir(Stream inputStream)
        {
            using (ZipInputStream zipStream = new ZipInputStream(inputStream))
            {
                // The ZIP stream takes ownership and closes the input stream when it is disposed.
                zipStream.IsStreamOwner = true;
                // Maps entry names to file paths under the extraction directory.
                WindowsNameTransform nameTransform = new WindowsNameTransform(ExtractedFilesDir);
                ZipEntry targetEntry;
                while ((targetEntry = zipStream.GetNextEntry()) != null)
                {
                    // Only file entries are written; folders are created on demand from each
                    // file's path, and the dummy entry is dropped by name.
                    if (!targetEntry.IsDirectory && targetEntry.IsFile
                        && !string.Equals(targetEntry.Name, DummyFileName, StringComparison.OrdinalIgnoreCase))
                    {
                        string filePath = nameTransform.TransformFile(targetEntry.Name);
                        if (!string.IsNullOrEmpty(filePath))
                        {
                            string containingFolder = Path.GetDirectoryName(filePath);
                            // Creates any missing parent folders, because entries can arrive in
                            // any order.
                            Directory.CreateDirectory(containingFolder);
                            using (FileStream f = File.Create(filePath))
                            {
                                // Copies only the current entry's data, since the ZIP stream ends
                                // at the entry boundary. File.Create overwrites any existing file
                                // of the same name.
                                zipStream.CopyTo(f);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans first, then queues files in a fixed order, then writes. Because AddFilePath skips
        /// duplicates, the files named here keep their places at the front of the archive.
        /// </summary>
        private void CreateZipIn(Stream outputStream, IScanFilter filter, bool leaveOpen)
        {
            if (!Directory.Exists(ExtractedFilesDir))
            {
                throw new DirectoryNotFoundException(
                    "The extraction directory does not exist! (" + ExtractedFilesDir + ")");
            }

            // Removes these folders before the scan so they are never picked up as project
            // content.
            DeleteSystemVolumeInformation(ExtractedFilesDir);
            // Truncates the target so no old bytes remain after the new, possibly shorter,
            // archive.
            outputStream.SetLength(0);

            ZipFileBuilder zipBuilder = ZipFileBuilder.Scan(ExtractedFilesDir, filter);
            zipBuilder.AddRootFile("project.xml");
            zipBuilder.AddRootFile("project.f3d");
            zipBuilder.AddRootDir("recordings");
            zipBuilder.AddRemainingFiles();
            zipBuilder.SaveTo(outputStream, leaveOpen);
        }
        /************************************************************************************************************/
        private static bool IsProjectFileHealthy(Stream projectStream, IScanFilter filter, bool leaveOpen)
        {
            try
            {
                if (projectStream == null)
                {
                    throw new ArgumentNullException(nameof(projectStream));
                }

                // Rewinds, because the archive was just written into the same stream and its
                // position is at the end.
                projectStream.Position = 0;
                using (ZipInputStream zipStream = new ZipInputStream(projectStream))
                {
                    // With leaveOpen true, the stream survives disposal here so the caller can
                    // copy it afterwards.
                    zipStream.IsStreamOwner = !leaveOpen;

                    var toCheck = new System.Collections.Generic.Dictionary<string, HealthCheck>(
                            StringComparer.OrdinalIgnoreCase);

                    foreach (var item in HealthyProjectChecks)
                    {
                        string toCheckName = item.Item1;
                        // Each name is checked only if the save filter would include it.
                        if (filter == null || filter.IsMatch(toCheckName))
                        {
                            toCheck.Add(toCheckName, item.Item2);
                        }
                    }

                    int foundChecksCount = 0;
                    ZipEntry targetEntry;
                    while ((targetEntry = zipStream.GetNextEntry()) != null)
                    {
                        // Entry names are looked up ignoring case, in the same form as the builder
                        // writes them.
                        if (toCheck.TryGetValue(targetEntry.Name, out HealthCheck healthCheck))
                        {
                            if (healthCheck != HealthCheck.FileExists)
                            {
                                string fileContent;
                                // leaveOpen is true, so disposing the reader does not close the
                                // ZIP stream and the scan can move on to the next entry. UTF-8 is
                                // the default, but a byte-order mark overrides it.
                                using (StreamReader streamReader = new StreamReader(
                                        zipStream,
                                        System.Text.Encoding.UTF8,
                                        true,
                                        1024,
                                        true))
                                {
                                    fileContent = streamReader.ReadToEnd();
                                }

                                if (healthCheck == HealthCheck.Xml)
                                {
                                    bool hasRoot = CheckXml(fileContent);
                                    if (!hasRoot)
                                    {
                                        return false;
                                    }
                                }
                                else if (healthCheck == HealthCheck.Json)
                                {
                                    bool hasAny = CheckJson(fileContent);
                                    if (!hasAny)
                                    {
                                        return false;
                                    }
                                }
                            }

                            ++foundChecksCount;
                            // For example, with only project.f3d to check, the first successful
                            // parse makes the count 1, equal to toCheck.Count, and returns true.
                            if (foundChecksCount == toCheck.Count)
                            {
                                return true;
                            }
                        }
                    }

                    // Reached when the archive ends before every check has passed.
                    return false;
                }
            }
            catch (Exception ex)
            {
                FLog.Error("Project file failed health check!", ex);
                return false;
            }
        }
        /// <summary>
        /// Parse throws on malformed JSON or a non-object root; otherwise the result is true only
        /// when the object has at least one property.
        /// </summary>
        private static bool CheckJson(string str)
        {
            JObject jsonTree = JObject.Parse(str);
            bool hasAny = jsonTree?.Count > 0;
            return hasAny;
        }
        /// <summary>
        /// Parse throws on malformed XML, which the caller catches as unhealthy; a parsed document
        /// then counts as valid only if it has a root element.
        /// </summary>
        private static bool CheckXml(string str)
        {
            XDocument xmlTree = XDocument.Parse(str, LoadOptions.None);
            bool hasRoot = xmlTree?.Root != null;
            return hasRoot;
        }
        private static void DeleteSystemVolumeInformation(string dirPath)
        {
            if (!Directory.Exists(dirPath))
            {
                return;
            }

            // Delete the Windows OS garbage 
            string[] subdirs = Directory.GetDirectories(dirPath, "*", SearchOption.AllDirectories);
            foreach (string fullSubDir in subdirs)
            {
                string dirName = Path.GetFileName(fullSubDir);
                if (string.Equals("System Volume Information", dirName, StringComparison.OrdinalIgnoreCase))
                {
                    TryDeleteDir(fullSubDir, true);
                }
            }
        }
        /// <summary>
        /// Deletion failures are swallowed, so callers cannot tell whether the folder is gone.
        /// </summary>
        private static void TryDeleteDir(string directoryPath, bool recursive)
        {
            try
            {
                if (Directory.Exists(directoryPath))
                {
                    Directory.Delete(directoryPath, recursive);
                }
            }
            catch
            {
                //NOP - not critical
            }
        }
        /// <summary>
        /// With throwOnDeleteFail true, any delete exception reaches the caller; with false,
        /// failures are ignored.
        /// </summary>
        private static void TryDeleteFile(string filePath, bool throwOnDeleteFail)
        {
            if (throwOnDeleteFail)
            {
                // just for no-throw case: 
                // https://docs.microsoft.com/en-us/dotnet/api/system.io.file.delete#remarks
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            else
            {
                try
                {
                    File.Delete(filePath);
                }
                catch
                { //NOP - not critical
                }
            }
        }

        /************************************************************************************************************/
        
        public string ExtractedFilesDir { get; }

        /// <summary>
        /// Builds the whole archive in memory, so the locked file is left untouched when the health
        /// check fails. Returns false only for that failure; errors writing entries propagate as
        /// exceptions. A filter is created only when at least one list is non-empty.
        /// </summary>
        public bool SaveTo(FileLocker lockedFile,
                           string[] blacklist = null,
                           string[] whitelist = null)
        {
            if (lockedFile == null)
            {
                throw new ArgumentNullException(nameof(lockedFile));
            }

            IScanFilter fileFilter = null;
            if ((blacklist?.Length ?? 0) > 0 || (whitelist?.Length ?? 0) > 0)
            {
                fileFilter = new BlacklistWhitelistFilter(ExtractedFilesDir, blacklist, whitelist);
            }

            using (MemoryStream mem = new MemoryStream())
            {
                // leaveOpen keeps the memory stream usable for the health check and the copy after
                // the ZIP stream is disposed.
                CreateZipIn(mem, fileFilter, true);
                if (!IsProjectFileHealthy(mem, fileFilter, true))
                {
                    return false;
                }

                // Rewinds, because the health check left the position somewhere inside the
                // archive.
                mem.Position = 0;
                using (Stream f = lockedFile.SimulateCreate())
                {
                    mem.CopyTo(f);
                }
            }

            // A large archive buffer lands on the large object heap. CompactOnce makes the next
            // full collection compact that heap, and the setting resets itself afterwards.
            System.Runtime.GCSettings.LargeObjectHeapCompactionMode = System.Runtime.GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();
            return true;
        }

        /// <summary>
        /// Files already in the directory are kept unless cleanExtractionDir is true; entries with
        /// the same names overwrite them.
        /// </summary>
        public void ExtractFrom(FileLocker lockedFile, bool cleanExtractionDir)
        {
            if (lockedFile == null)
            {
                throw new ArgumentNullException(nameof(lockedFile));
            }

            // The directory is created first so extraction has a target even on first use.
            Directory.CreateDirectory(ExtractedFilesDir);
            if (cleanExtractionDir)
            {
                CleanExtractionDir(false);
            }

            using (Stream fileStream
                   = lockedFile.SimulateOpen(true, SeekOrigin.Begin))
            {
                UncompressToExctractionDir(fileStream);
            }
        }

        /// <summary>
        /// With deleteBaseDirectory false, the base folder stays. Each top-level subfolder is
        /// removed recursively, then any files still present at any depth, including those in
        /// subfolders that failed to delete. All failures are ignored.
        /// </summary>
        public void CleanExtractionDir(bool deleteBaseDirectory)
        {
            if (!Directory.Exists(ExtractedFilesDir))
            {
                return;
            }

            if (deleteBaseDirectory)
            {
                TryDeleteDir(ExtractedFilesDir, true);
                return;
            }

            foreach (string subDirPath in Directory.GetDirectories(ExtractedFilesDir, "*", SearchOption.TopDirectoryOnly))
            {
                TryDeleteDir(subDirPath, true);
            }

            foreach (string filePath in Directory.GetFiles(ExtractedFilesDir, "*", SearchOption.AllDirectories))
            {
                TryDeleteFile(filePath, false);
            }
        }

        /************************************************************************************************************/
        public bool WriteXmlTo(string filePath, XElement xml)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentException("Invalid file path!");
            }
            if (Path.IsPathRooted(filePath))
            {
                throw new ArgumentException("Relative path expected! Path: " + filePath);
            }

            string saveFilePath = Path.Combine(ExtractedFilesDir, filePath);
            string containingFolder = Path.GetDirectoryName(saveFilePath);
            Directory.CreateDirectory(containingFolder);

            using (FileStream destination = new FileStream(
                saveFilePath,
                FileMode.Create, 
                FileAccess.Write, 
                FileShare.Read, 
                4096, 
                FileOptions.WriteThrough))
            {
                xml.Save(destination, SaveOptions.None);
                destination.Flush(true);
            }

            bool savedSuccessfully = File.Exists(saveFilePath);
            if (!savedSuccessfully)
            {
                string errorMessage = "No XML file created at path: " + saveFilePath;
                FLog.Error(errorMessage);
            }

            return savedSuccessfully;
        }
        /************************************************************************************************************/
        public bool WriteJsonTo(string filePath, JObject json)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentException("Invalid file path!");
            }
            if (Path.IsPathRooted(filePath))
            {
                throw new ArgumentException("Relative path expected! Path: " + filePath);
            }

            string saveFilePath = Path.Combine(ExtractedFilesDir, filePath);
            string containingFolder = Path.GetDirectoryName(saveFilePath);
            Directory.CreateDirectory(containingFolder);

            using (FileStream destination = new FileStream(
                saveFilePath,
                FileMode.Create, 
                FileAccess.Write, 
                FileShare.Read,
                4096,
                FileOptions.WriteThrough))
            {
                using (StreamWriter sw = new StreamWriter(destination))
                using (JsonWriter jsonWriter = new JsonTextWriter(sw))
                {
                    jsonWriter.Formatting = Formatting.Indented;
                    jsonWriter.DateFormatHandling = DateFormatHandling.IsoDateFormat;
                    jsonWriter.DateTimeZoneHandling = DateTimeZoneHandling.Utc;

                    json.WriteTo(jsonWriter);
                    // Flushing the JSON writer also flushes the StreamWriter, so all text reaches
                    // the FileStream before Flush(true) commits it to disk.
                    jsonWriter.Flush();

                    destination.Flush(true);
                }
            }

            bool savedSuccessfully = File.Exists(saveFilePath);
            if (!savedSuccessfully)
            {
                FLog.Error("No JSON file created at path: " + saveFilePath);
            }

            return savedSuccessfully;
        }
        /************************************************************************************************************/
        public JObject ReadJsonFrom(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentException("Invalid file path!");
            }
            if (Path.IsPathRooted(filePath))
            {
                throw new ArgumentException("Relative path expected! Path: " + filePath);
            }

            string fullFilePath = Path.Combine(ExtractedFilesDir, filePath);
            if (!File.Exists(fullFilePath))
            {
                return null;
            }

            using (FileStream fileStream = new FileStream(
                fullFilePath,
                FileMode.Open, 
                FileAccess.Read, 
                FileShare.Read))
            {
                using (StreamReader sr = new StreamReader(fileStream))
                using (JsonTextReader jsonReader = new JsonTextReader(sr))
                {
                    // Keeps date-like strings as plain strings instead of converting them to
                    // DateTime values.
                    jsonReader.DateParseHandling = DateParseHandling.None;
                    JObject jo = JObject.Load(jsonReader);
                    return jo;
                }
            }
        }

        /************************************************************************************************************/
        private static byte[] LoadEmbeddedDummyFile()
        {
            using (Stream dummyStream
                   = typeof(ProjectFiles2).Assembly
                                          .GetManifestResourceStream("Zennorio.ArborSonic3D.Utils.IO.f3dzip_dummy.bin"))
            using (BinaryReader reader = new BinaryReader(dummyStream))
            {
                return reader.ReadBytes((int)dummyStream.Length);
            }
        }
        /************************************************************************************************************/
        private enum HealthCheck
        {
            /// <summary>
            /// Only requires the entry to exist; its content is not read.
            /// </summary>
            FileExists = 0,
            Xml = 1,
            Json = 2,
        }
        /************************************************************************************************************/
        private const Deflater.CompressionLevel ProjectCompression = Deflater.CompressionLevel.NO_COMPRESSION;
        /************************************************************************************************************/
    }
}
