/*
 * Checks whether a project file reads as a ZIP archive and, if not, writes a repaired copy whose
 * name carries the "repaired_" prefix. RecoverProject tries two independent ZIP readers on the raw
 * bytes, then on a Base64-decoded copy, and only when both still fail falls back to ZipFile.Parse,
 * which salvages entries from local file headers. Both ways of writing output go through
 * CreateRecoveryFile, which removes a partly written file on error. RecoverAndOpen wraps
 * RecoverProject and launches either the original or the repaired path, computed with the same
 * GetRecoveredFilePath rule.
 */
namespace Zennorio.ZipRecovery
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using ICSharpCode.SharpZipLib.Zip;

    internal static class ZipRecovery
    {
        /// <summary>
        /// Shared by GetRecoveredFilePath and IsRecoveredFilePath, so changing it changes which
        /// files count as already repaired.
        /// </summary>
        private const string RecoveredFileNamePrefix = "repaired_";

        /// <summary>
        /// For a given file path, get the file path of the recovered (repaired) file path.
        /// For example, for the path "C:\Users\Bob\Documents\My File.f3d", this method will return "C:\Users\Bob\Documents\repaired_My File.f3d".
        /// If the path is in "%appdata%", the recovered file is placed in the user's Documents folder.
        /// </summary>
        public static string GetRecoveredFilePath(string filePath, out bool wasInAppData)
        {
            // For files under the per-user AppData tree or common application data, the repaired
            // copy goes to the Personal (Documents) folder instead of beside the source.
            wasInAppData = IsInAppData(filePath);
            var dirPath = wasInAppData ? 
                Environment.GetFolderPath(Environment.SpecialFolder.Personal) :
                Path.GetDirectoryName(filePath);

            // For a bare file name GetDirectoryName returns an empty string, so the result is just
            // the prefixed name, relative to the current directory.
            var fileName = RecoveredFileNamePrefix + Path.GetFileName(filePath);
            return Path.Combine(dirPath, fileName);
        }

        /// <summary>
        /// If a file path was returned by GetRecoveredFilePath, this returns true.
        /// </summary>
        public static bool IsRecoveredFilePath(string filePath)
        {
            // Only the file name is tested, case-insensitively, so "C:\x\REPAIRED_a.f3d" matches
            // while "C:\repaired_dir\a.f3d" does not.
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }
            var fileName = Path.GetFileName(filePath);
            return fileName.StartsWith(RecoveredFileNamePrefix, StringComparison.OrdinalIgnoreCase);
        }

        public static void RecoverAndOpen(string projectFilePath)
        {
            var recoveryResult = RecoverProject(projectFilePath, out var log);
            if (recoveryResult == Result.RecoveryError)
            {
                throw new Exception("Recovery failed!");
            }

            // RecoverProject writes nothing for a healthy file, so it opens in place; otherwise
            // the path is recomputed with the rule RecoverProject used, pointing at the file just
            // written.
            if (recoveryResult == Result.HealthyZip)
            {
                System.Diagnostics.Process.Start(projectFilePath);
            }
            else
            {
                var recoveredFilePath = GetRecoveredFilePath(projectFilePath, out _);
                System.Diagnostics.Process.Start(recoveredFilePath);
            }
        }

        // ReSharper disable InconsistentNaming
        public enum Result
        {
            /// <summary>
            /// HealthyZip and RecoveryError are returned before any recovery file is created or the
            /// source is deleted; only RecoverySuccess means a repaired file exists.
            /// </summary>
            HealthyZip     = 0,
            RecoverySuccess = 1,
            RecoveryError = 2
        }
        // ReSharper restore InconsistentNaming

        public static Result RecoverProject(string filePath, out string log)
        {
            var fullPath = Path.GetFullPath(filePath);

            // Get the recoverable file name before we proceed (need to know if it's in the app data folder or not)
            string recoveryFilePath = GetRecoveredFilePath(filePath, out var wasInAppData);

            // ReSharper disable once ConvertToUsingDeclaration
            var logWriter = new StringWriter();
            // The try/finally assigns the out parameter log on every exit, including early returns
            // and exceptions.
            try
            {
                // ReSharper disable once ConvertToUsingDeclaration
                using (var rawFileStream = new FileStream(Zennorio.ArborSonic3D.Utils.IO.LongPath.FromFullPath(fullPath), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // Both readers must succeed: ZipInputStream walks local headers in order while
                    // ZipArchive reads the central directory, so damage to either structure fails
                    // this check.
                    if (IsSharpZipLibParseable(rawFileStream) && IsSystemIoCompressionParseable(rawFileStream))
                    {
                        // OK
                        return Result.HealthyZip;
                    }

                    // When the content is not Base64 this is the same FileStream, so the inner
                    // using disposes it and the outer using repeats a Dispose call, which Stream
                    // allows.
                    using (var decodedFileStream = DecodeIfBase64(rawFileStream, logWriter))
                    {
                        if (IsSharpZipLibParseable(decodedFileStream) && IsSystemIoCompressionParseable(decodedFileStream))
                        {
                            // The Base64 decoded version is parseable
                            CreateRecoveryFileFromStream(recoveryFilePath, decodedFileStream);
                        }
                        else
                        {
                            // Null here means no local file header signature was found anywhere in
                            // the stream.
                            var zipFile = ZipFile.Parse(decodedFileStream, logWriter); // Works even if the central directory is missing 
                            if (zipFile == null)
                            {
                                // No local file headers / file does not look like a corrupted ZIP file
                                return Result.RecoveryError;
                            }

                            // only recover "No compression" ZIP files
                            if (!zipFile.FirstFileIsUncompressed(decodedFileStream))
                            {
                                // Recovery continues only if the first non-empty entry is stored,
                                // or deflated with data starting in a readable stored-block
                                // header; otherwise nothing is written.
                                return Result.RecoveryError;
                            }

                            // Verify that the (likely) main/first file looks like a valid project.f3d file.
                            // Bail out if it isn't.
                            if (!IsHealthyProjectFile(zipFile.TryRecoverProjectFile(decodedFileStream)))
                            {
                                // The project entry only has to parse as XML; IsHealthyProjectFile
                                // disposes the recovered stream.
                                return Result.RecoveryError;
                            }

                            // The new archive holds the salvaged entries plus the whole damaged
                            // input, so nothing from the source is lost even if salvage is
                            // partial.
                            CreateRecoveryFile_FromCorruptZip(recoveryFilePath, decodedFileStream, zipFile);
                        }
                    }
                }

                // Success, so perform cleanup

                // Delete the (repaired) source file
                if (!wasInAppData)
                {
                    try
                    {
                        // Runs on both success paths, after the using blocks have closed the
                        // source; the file goes to the recycle bin, and any failure is ignored so
                        // the repair is still reported.
                        Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(
                            fullPath,
                            Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs,
                            Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                    }
                    catch
                    {
                    }
                }

                return Result.RecoverySuccess;
            }
            finally
            {
                try
                {
                    // An error here only nulls log, so the finally block never replaces the
                    // method's own result or exception.
                    log = logWriter.ToString();
                }
                catch
                {
                    log = null;
                }
            }
        }
        
        private static bool IsInAppData(string path)
        {
            // The parent of ApplicationData covers the whole AppData tree, for example
            // ...\AppData\Roaming gives ...\AppData, so Local folders count too.
            return IsInSubdir(path, Path.GetFullPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".."))) ||
                   IsInSubdir(path, Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
        }

        private static bool IsInSubdir(string path, string baseDirPath)
        {
            var fullPath = Path.GetFullPath(path);

            var fullBaseDir = Path.GetFullPath(baseDirPath);
            // A trailing separator stops sibling folders matching by prefix: "C:\Data" becomes
            // "C:\Data\", so "C:\DataOther\f.f3d" is not inside it.
            if (fullBaseDir.Last() != '\\')
            {
                fullBaseDir = fullBaseDir + '\\';
            }

            return fullPath.StartsWith(fullBaseDir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// If the input stream holds only Base64 characters and can be decoded, returns a new memory stream
        /// with the decoded content; otherwise returns the input stream itself.
        /// The caller should use the result in a using clause.
        /// </summary>
        private static Stream DecodeIfBase64(Stream inputStream, StringWriter logWriter)
        {
            // Declared outside the try so the catch can dispose a stream created before the
            // failure.
            MemoryStream ms = null;
            try
            {
                // Base64 only uses A-Z, a-z, 0-9, +, /, and =
                if (!Base64File.IsBase64CharsOnly(inputStream))
                {
                    // It's a "normal" ZIP file that can be anywhere in the original file
                    return inputStream;
                }

                ms = new MemoryStream();
                // On a failed decode the partly filled memory stream is dropped and the raw bytes
                // are used instead.
                if (!Base64File.TryDecodeBase64(inputStream, ms, logWriter))
                {
                    ms.Dispose();
                    return inputStream;
                }

                // reset the position to the beggining of the file
                ms.Position = 0;
                return ms;
            }
            catch
            {
                // Only the memory stream is disposed; the input stream stays with the caller.
                ms?.Dispose();
                throw;
            }
        }

        private static void CreateRecoveryFile_FromCorruptZip(
            string recoveryFilePath,
            Stream corruptZipStream,
            ZipFile corruptZipFile)
        {
            CreateRecoveryFile(recoveryFilePath, recoveryStream =>
            {
                // The whole damaged input is stored under this fixed name with the recovery file's
                // extension, e.g. "repaired_My File.f3d" gives "corrupt_source.f3d".
                var corruptSourceFileName = "corrupt_source" + Path.GetExtension(recoveryFilePath);
                RebuildZip(corruptZipFile, corruptZipStream, recoveryStream, corruptSourceFileName);
            });
        }

        private static void CreateRecoveryFileFromStream(string recoveryFilePath, Stream decodedStream)
        {
            CreateRecoveryFile(recoveryFilePath, recoveryStream =>
            {
                // Rewound because the parse checks left the decoded stream at an arbitrary
                // position; it is copied unchanged.
                decodedStream.Position = 0;
                decodedStream.CopyTo(recoveryStream);
            });
        }

        private static void CreateRecoveryFile(string recoveryFilePath, Action<Stream> action)
        {
            // Stays null if LongPath.FromFullPath throws, and File.Exists(null) then returns
            // false.
            string recoveryFilePathWithPrefix = null;
            try
            {
                recoveryFilePathWithPrefix = ArborSonic3D.Utils.IO.LongPath.FromFullPath(recoveryFilePath);
                // FileMode.Create overwrites a file left by an earlier recovery.
                using (var recoveryFile = new FileStream(recoveryFilePathWithPrefix, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
                {
                    action.Invoke(recoveryFile);
                }
            }
            catch
            {
                // deleting later than the "using" block ^^ ensures that the "using" block has cleaned up any locks (Dispose method calls)
                try
                {
                    if (File.Exists(recoveryFilePathWithPrefix))
                    {
                        File.Delete(recoveryFilePathWithPrefix);
                    }
                }
                catch
                {
                }
                // The original exception is rethrown after cleanup; a failed delete is ignored so
                // it cannot hide that exception.
                throw;
            }
        }
        
        private static bool IsHealthyProjectFile(MemoryStream ms)
        {
            if (ms == null)
            {
                return false;
            }

            try
            {
                // The stream is disposed whether loading succeeds or throws, so callers must not
                // reuse it.
                using (ms)
                {
                    XDocument.Load(ms);
                }

                return true;
            }
            catch
            {
            }

            return false;
        }

        private static string TryReadString(MemoryStream ms)
        {
            // Reads from the start whatever the current position; the BinaryReader disposes the
            // memory stream when it closes.
            ms.Position = 0;
            byte[] readBytes;
            using (BinaryReader reader = new BinaryReader(ms))
            {
                readBytes = reader.ReadBytes((int)ms.Length);
            }
            // Zero bytes become '@' before UTF-8 decoding, e.g. bytes 0x41 0x00 0x42 give "A@B".
            readBytes = readBytes.Select(b => b == 0 ? (byte)'@' : b).ToArray();
            var str = System.Text.Encoding.UTF8.GetString(readBytes);
            return str;
        }

        // ReSharper disable once SuggestBaseTypeForParameter
        private static void RebuildZip(ZipFile corruptZipFile,
            Stream corruptZipStream,
            Stream destinationStream,
            string corruptSourceFileName)
        {
            using (var stream = new ZipOutputStream(destinationStream))
            {
                // Level 0 stores entries uncompressed.
                stream.SetLevel(0); // no compression
                // The FileStream is not owned, so disposing the ZipOutputStream finishes the
                // archive but leaves the file for CreateRecoveryFile to close.
                stream.IsStreamOwner = false;

                // Copy the files, if possible, from the corrupted zip file
                foreach (var kvp in corruptZipFile.RecoverFilesFromLocalFileHeaders(corruptZipStream))
                {
                    // The corrupt source file is added separately below
                    if (string.Equals(kvp.Key, corruptSourceFileName, StringComparison.OrdinalIgnoreCase))
                    {
                        // A salvaged entry with the reserved name would clash with the final
                        // entry, so it is skipped and its stream released.
                        kvp.Value.Dispose();
                        continue;
                    }
                    
                    // Names come from RecoverFilesFromLocalFileHeaders, which lists project files
                    // first and gives older duplicates a timestamp suffix.
                    var zipEntry = new ZipEntry(kvp.Key);
                    stream.PutNextEntry(zipEntry);

                    using (var embeddedStream = kvp.Value)
                    {
                        embeddedStream.CopyTo(stream);
                    }

                    stream.CloseEntry();
                }

                var embeddingZip = new ZipEntry(corruptSourceFileName);
                {
                    stream.PutNextEntry(embeddingZip);

                    // Rewound because the salvage reads moved it.
                    corruptZipStream.Position = 0;
                    corruptZipStream.CopyTo(stream);

                    stream.CloseEntry();
                }
            }
        }
        
        private static bool IsSharpZipLibParseable(Stream fileStream)
        {
            ZipInputStream s = null;
            try
            {
                // Each check rewinds first because the other may already have read the stream.
                fileStream.Position = 0;
                s = new ZipInputStream(fileStream);
                // Keeps the caller's stream open after disposal, so the same stream can be checked
                // again or decoded.
                s.IsStreamOwner = false;
                while (true)
                {
                    var entry = s.GetNextEntry();
                    if (entry == null)
                    {
                        break;
                    }

                    if (entry.IsDirectory)
                    {
                        continue;
                    }

                    if (!entry.IsFile)
                    {
                        continue;
                    }

                    // Reading each entry fully makes the library decompress it, so damaged data
                    // raises an exception, which the catch turns into false.
                    ReadStreamToEnd(s);
                }

                return true;
            }
            catch
            {
            }
            finally
            {
                s?.Dispose();
            }

            return false;
        }

        private static bool IsSystemIoCompressionParseable(Stream fileStream)
        {
            System.IO.Compression.ZipArchive zipArchive = null;
            try
            {
                fileStream.Position = 0;

                // leaveOpen keeps the caller's stream usable after the archive is disposed in
                // finally.
                zipArchive = new System.IO.Compression.ZipArchive(fileStream, System.IO.Compression.ZipArchiveMode.Read, leaveOpen: true);
                foreach (var e in zipArchive.Entries)
                {
                    // Names ending in "/" are directory entries; a null name is skipped too.
                    if (e.FullName?.EndsWith("/", StringComparison.Ordinal) ?? true)
                    {
                        continue;
                    }

                    using (var s = e.Open())
                    {
                        ReadStreamToEnd(s);
                    }
                }

                return true;
            }
            catch
            {
            }
            finally
            {
                zipArchive?.Dispose();
            }

            return false;
        }

        private static void ReadStreamToEnd(Stream stream)
        {
            // Drains and discards the data; callers only care whether reading throws.
            var buffer = new byte[8192];
            while (stream.Read(buffer, 0, buffer.Length) != 0)
            {
            }
        }
    }
}
