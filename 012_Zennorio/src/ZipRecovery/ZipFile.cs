namespace Zennorio.ZipRecovery
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    // ReSharper disable SuggestVarOrType_Elsewhere
    // ReSharper disable SuggestVarOrType_BuiltInTypes
    // ReSharper disable ConvertIfStatementToReturnStatement
    internal class ZipFile
    {
        /// <summary>
        /// Holds only the local headers outside nested ZIP entries. cdHeaders is never null (it is
        /// empty when none were found), while eocd may be null.
        /// </summary>
        private readonly LocalFileHeader[] lfHeaders;
        private readonly CentralDirectoryFileHeader[] cdHeaders;
        private readonly EndOfCentralDirectoryRecord eocd;

        private ZipFile(LocalFileHeader[] lfh, CentralDirectoryFileHeader[] cdh, EndOfCentralDirectoryRecord record)
        {
            this.lfHeaders = lfh ?? throw new System.ArgumentNullException(nameof(lfh));
            this.cdHeaders = cdh ?? new CentralDirectoryFileHeader[0];
            this.eocd = record;
        }

        /// <summary>
        /// Builds the archive from raw signature scans rather than from the central directory, so
        /// it still works when the directory is missing or truncated. Returns null when there is no
        /// local header signature. The stream position is left arbitrary.
        /// </summary>
        public static ZipFile Parse(System.IO.Stream zipFileStream, TextWriter log = null)
        {
            if (zipFileStream == null)
            {
                throw new System.ArgumentNullException(nameof(zipFileStream));
            }

            if (!zipFileStream.CanRead || !zipFileStream.CanSeek)
            {
                throw new System.ArgumentException("Invalid stream: does not support reading AND writing AND seeking!");
            }

            // find local file headers
            var initialLFHeaders = ParseLocalFileHeaders(zipFileStream, log);
            if (initialLFHeaders == null || initialLFHeaders.Length == 0)
            {
                return null;
            }

            // find end of central directory records
            EndOfCentralDirectoryRecord[] allEocd;
            // The EOCD records are parsed before filtering because TryGetEmbeddedZipSpan is given
            // them to locate nested archives.
            ParseEocd(zipFileStream, log, out allEocd);

            // filter local file headers (remove ones that form the file contents of embedded (nested) ZIP files)
            var lfHeadersWithoutEmbedded = new List<LocalFileHeader>();
            var embeddedZipFiles = StreamSpan.List.CreateNew();
            // Headers come in ascending offset order, so a nested ZIP span is registered before
            // any header that lies inside it is reached.
            foreach (var lfh in initialLFHeaders)
            {
                // ReSharper disable once AccessToModifiedClosure
                if (StreamSpan.List.Contains(embeddedZipFiles, lfh.FileOffset))
                {
                    // already know it's embedded - skip
                    continue;
                }

                // add embedded ZIP file spans, so we can ignore them later
                var embeddedZip = lfh.TryGetEmbeddedZipSpan(zipFileStream, allEocd);
                if (embeddedZip != null)
                {
                    embeddedZipFiles.Add(embeddedZip.Value);
                }

                lfHeadersWithoutEmbedded.Add(lfh);
            }

            // filter EOCD records (remove ones that belong to embedded (nested) ZIP files)
            allEocd = allEocd.Where(e => !StreamSpan.List.Contains(embeddedZipFiles, e.FileOffset)).ToArray();

            // set each local file header's "NextSignatureOffset" field 
            SetLFH_NextSignatureOffsets(zipFileStream, log, lfHeadersWithoutEmbedded.ToArray());

            // find and parse central directory records
            CentralDirectoryFileHeader[] allCdHeaders;
            EndOfCentralDirectoryRecord allEocdHeaders;
            ParseCentralDirectory(zipFileStream, log, embeddedZipFiles, allEocd, out allCdHeaders, out allEocdHeaders);
            // The list always has at least one entry, because the first header is checked against
            // an empty span list, so the .Last() calls below have a header to update. With neither
            // a CD nor an EOCD, the last header keeps the file length as its NextSignatureOffset.
            if ((allCdHeaders is null || allCdHeaders.Length == 0) && allEocdHeaders is null)
            {
                // We can still try to recover, even if the central directory does not exist!
                return new ZipFile(lfHeadersWithoutEmbedded.ToArray(), null, null);
            }

            // try to find first central directory header (in case there are others further in the zip file: ignore those!)
            if ((allCdHeaders is null ? 0 : allCdHeaders.Length) > 0)
            {
                // Set the last local file header's "NextSignatureOffset" field - this is different if no central directory headers were found 
                lfHeadersWithoutEmbedded.Last().NextSignatureOffset = FindFirstCentralDirectoryHeader(allCdHeaders).FileOffset;
            }
            else
            {
                // Set the last local file header's "NextSignatureOffset" field - this is different if no central directory headers were found 
                lfHeadersWithoutEmbedded.Last().NextSignatureOffset = allEocdHeaders.FileOffset;
            }

            return new ZipFile(lfHeadersWithoutEmbedded.ToArray(), allCdHeaders, allEocdHeaders);
        }

        /// <summary>
        /// Returns the start of the last contiguous run of headers, because the index moves at
        /// every gap. Example: with headers at 100 (size 50), 150 (size 50) and 300, index 2 is
        /// returned because 300 != 200. It is index 0 when all headers are adjacent.
        /// </summary>
        private static CentralDirectoryFileHeader FindFirstCentralDirectoryHeader(CentralDirectoryFileHeader[] cdHeaders)
        {
            if (cdHeaders == null || cdHeaders.Length == 0)
            {
                return null;
            }

            var firstCdHeader = 0;
            for (int i = 1; i < cdHeaders.Length; i++)
            {
                var thisHeader = cdHeaders[i];
                var prevHeader = cdHeaders[i - 1];
                if (thisHeader.FileOffset - (prevHeader.FileOffset + prevHeader.TotalSize) == 0)
                {
                    continue;
                }

                firstCdHeader = i;
            }

            return cdHeaders[firstCdHeader];
        }

        /// <summary>
        /// Inspects the first local header that has data. Stored gives true and any method other
        /// than deflate gives false. Deflate gives true only if the data begins with a stored
        /// (uncompressed) deflate block header. Moves the stream position.
        /// </summary>
        public bool FirstFileIsUncompressed(Stream zipFileStream)
        {
            // find local file headers
            int lfhIndex = 0;
            for (; lfhIndex < lfHeaders.Length; lfhIndex++)
            {
                var lfh = lfHeaders[lfhIndex];

                if (lfh.CompressedSize == 0)
                {
                    continue;
                }

                if (lfh.CompressionMethod == CompressionMethod.None)
                {
                    return true;
                }

                if (lfh.CompressionMethod != CompressionMethod.Deflate)
                {
                    return false;
                }

                var endOffset = lfh.NextSignatureOffset;
                var startOffset = lfh.FirstCompressedByteOffset;

                // A stored block header needs 5 bytes (1 type byte plus LEN and NLEN), so shorter
                // entries are skipped. The uint cast makes a negative distance wrap to a large
                // value, so only gaps of 0–4 bytes are skipped.
                if ((uint)(endOffset - startOffset) < DeflateStoredBlockHeader.TotalSize)
                {
                    continue;
                }

                zipFileStream.Position = startOffset;
                return DeflateStoredBlockHeader.TryReadFrom(zipFileStream) != null;
            }

            return false;
        }

        /// <summary>
        /// One header is read per signature match, including matches inside nested ZIPs or inside
        /// file data. Parse filters these later.
        /// </summary>
        private static LocalFileHeader[] ParseLocalFileHeaders(Stream file, TextWriter log)
        {
            log?.WriteLine("Local file headers:");

            // find all PK\x03\x04 signatures
            var allSignatures = StreamUtils.FindSignatures(file, LocalFileHeader.Signature);
            log?.WriteLine($"  Count: {allSignatures.Length}");

            if (allSignatures.Length == 0)
            {
                return new LocalFileHeader[0];
            }

            // parse headers
            var lfHeaders = new List<LocalFileHeader>();
            foreach (var sig in allSignatures)
            {
                file.Position = sig;
                LocalFileHeader lfh = LocalFileHeader.ReadFrom(file);
                lfHeaders.Add(lfh);
            }

            return lfHeaders.ToArray();
        }

        /// <summary>
        /// Requires at least one header. Each header's NextSignatureOffset becomes the next
        /// header's offset, and the last one gets the file length until Parse overwrites it. The
        /// position check is only logged and never changes the offsets.
        /// </summary>
        private static void SetLFH_NextSignatureOffsets(Stream file, TextWriter log, LocalFileHeader[] lfHeaders)
        {
            // Validate local file header positions
            var validFilePositions = lfHeaders[0].FileOffset == 0;
            for (int i = 0; i < lfHeaders.Length - 1; i++)
            {
                var thisSig = lfHeaders[i];
                var nextSig = lfHeaders[i + 1];

                // make sure the next signature offset is after the current signature

                var nextOffset = thisSig.FirstCompressedByteOffset + thisSig.CompressedSize;
                if (nextOffset != nextSig.FileOffset)
                {
                    validFilePositions = false;
                }
            }
            log?.WriteLine($"  File positions seem correct: {validFilePositions}");

            // Set the "NextSignatureOffset" field
            for (int i = 0; i < lfHeaders.Length - 1; i++)
            {
                var thisSig = lfHeaders[i];
                var nextSig = lfHeaders[i + 1];
                thisSig.NextSignatureOffset = nextSig.FileOffset;
            }
            lfHeaders[lfHeaders.Length - 1].NextSignatureOffset = file.Length;
        }

        /// <summary>
        /// Skips CD signatures that fall inside nested ZIP spans and takes the last EOCD in the
        /// file. The consistency checks here are only logged.
        /// </summary>
        private static void ParseCentralDirectory(
            Stream file,
            TextWriter log,
            List<StreamSpan> embeddedZipFiles,
            EndOfCentralDirectoryRecord[] allEocd,
            out CentralDirectoryFileHeader[] headers,
            out EndOfCentralDirectoryRecord eocd)
        {
            log?.WriteLine("Central directory file headers:");

            // find all PK\x01\x02 signatures
            var allSignatures = StreamUtils.FindSignatures(file, CentralDirectoryFileHeader.Signature);
            log?.WriteLine($"  Count: {allSignatures.Length}");

            if (allSignatures.Length == 0)
            {
                // We can still try to recover, even if the central directory does not exist!
                headers = null;
                eocd = null;
                return;
            }

            // parse headers (ignore ones that belong to any embedded (nested) ZIP files)
            var cdHeaders = new List<CentralDirectoryFileHeader>();
            foreach (var centralDirFileHeaderFileOffset in allSignatures)
            {
                if (StreamSpan.List.Contains(embeddedZipFiles, centralDirFileHeaderFileOffset))
                {
                    continue;
                }

                file.Position = centralDirFileHeaderFileOffset;
                try
                {
                    CentralDirectoryFileHeader cdh = CentralDirectoryFileHeader.ReadFrom(file);
                    cdHeaders.Add(cdh);
                }
                catch (EndOfStreamException)
                {
                    // The file ends inside this header: the central directory was cut off here
                    break;
                }
            }

            headers = cdHeaders.ToArray();

            // We use the last EOCD in the file. A central directory that was cut off has none left,
            // which the calling function (Parse) allows
            eocd = allEocd.LastOrDefault();
            if (eocd == null)
            {
                return;
            }
            log?.WriteLine($"  EOCD at file end: {file.Length == eocd.FileOffset + eocd.TotalSize}");

            // Validate central directory headers
            log?.WriteLine($"  Central directory count matches: {(cdHeaders.Count == eocd.TotalCentralDirectoryCount)}");
            // The EOCD's recorded directory size must equal the summed TotalSize of the headers
            // that were found.
            log?.WriteLine($"  Central directory size matches: {(eocd.CentralDirectorySize == (ulong)cdHeaders.Sum(h => h.TotalSize))}");

            var validFilePositions = true;
            for (int i = 0; i < cdHeaders.Count; i++)
            {
                var thisHeader = cdHeaders[i];
                var thisHeaderEndOffset = thisHeader.FileOffset + thisHeader.TotalSize;
                // The last header must end exactly where the EOCD starts.
                var nextHeaderStartOffset = i + 1 < cdHeaders.Count ? cdHeaders[i + 1].FileOffset : eocd.FileOffset;
                if (thisHeaderEndOffset != nextHeaderStartOffset)
                {
                    validFilePositions = false;
                }
            }
            log?.WriteLine($"  Central directory file positions seem correct: {validFilePositions}");
        }

        /// <summary>
        /// Every PK\x05\x06 match is parsed, including ones inside nested ZIPs. The result is an
        /// empty array when there are none.
        /// </summary>
        private static void ParseEocd(Stream file, TextWriter log, out EndOfCentralDirectoryRecord[] allEocd)
        {
            log?.WriteLine("End of central directory records:");

            // find all PK\x05\x06 signatures
            var allSignatures = StreamUtils.FindSignatures(file, EndOfCentralDirectoryRecord.Signature);
            log?.WriteLine($"  Count: {allSignatures.Length}");

            if (allSignatures.Length == 0)
            {
                allEocd = new EndOfCentralDirectoryRecord[]{};
                return;
            }

            // parse records
            var eocdHeaders = new List<EndOfCentralDirectoryRecord>();
            foreach (var eocdFileOffset in allSignatures)
            {
                file.Position = eocdFileOffset;
                EndOfCentralDirectoryRecord cdh = EndOfCentralDirectoryRecord.ReadFrom(file);
                eocdHeaders.Add(cdh);
            }

            allEocd = eocdHeaders.ToArray();
        }

        /// <returns>Keys are the file paths inside the ZIP file</returns>
        public IEnumerable<KeyValuePair<string, MemoryStream>> RecoverFilesFromLocalFileHeaders(Stream zipFileStream)
        {
            // Duplicate paths are grouped case-insensitively. The newest copy keeps its name and
            // every older copy gets a "_yyyy-MM-ddTHH-mm-ss" suffix. Project files are collected
            // separately so they can be emitted first.
            var projectFileHeaders = new List<KeyValuePair<string, LocalFileHeader>>();
            var regularFileHeaders = new List<KeyValuePair<string, LocalFileHeader>>();

            foreach (var g in lfHeaders.GroupBy(lfh => lfh.ZipFilePath, StringComparer.OrdinalIgnoreCase))
            {
                // Is it a project file?
                var isProjectFile = string.Equals(g.Key, "project.f3d", StringComparison.OrdinalIgnoreCase) ||
                                    string.Equals(g.Key, "project.xml", StringComparison.OrdinalIgnoreCase);

                // We're going to drop the duplicate files, and keep "the latest version" of each file.
                // Let's sort chronologically.
                var skipped = false;
                // OrderBy is stable, so after Reverse the newest comes first and equal timestamps
                // come out in reverse file order.
                foreach (var h in g.OrderBy(header => header.LastFileModification).Reverse())
                {
                    string filePath = !skipped ? h.ZipFilePath : AppendSuffix(h.ZipFilePath, h.LastFileModification);
                    skipped = true;
                    (isProjectFile ? projectFileHeaders : regularFileHeaders).Add(new KeyValuePair<string, LocalFileHeader>(filePath, h));
                }
            }

            // We are returning the "project file" header entries first so that when extracting a ZIP file,
            // extractors are more likely to treat it as the main archive file (for example, if the tool/API only 
            // extracts the single "main/largest" file out of the ZIP archive)
            foreach (var kvp in projectFileHeaders.Concat(regularFileHeaders))
            {
                // Streams are produced lazily as the caller enumerates. Each one reads from
                // zipFileStream and moves its position, and the caller owns and disposes each
                // MemoryStream.
                yield return new KeyValuePair<string, MemoryStream>(
                    kvp.Key,
                    kvp.Value.RemoveDeflateBlockHeadersFromCompressedBytes(zipFileStream));
            }
        }

        private static string AppendSuffix(string zipFilePath, DateTime timestamp)
        {
            // The "s" format contains colons, which Windows file names cannot hold, so 13:45:10
            // becomes 13-45-10.
            return AppendSuffix(zipFilePath, "_" + timestamp.ToString("s", CultureInfo.InvariantCulture).Replace(':', '-'));
        }

        private static string AppendSuffix(string zipFilePath, string suffix)
        {
            var extension = Path.GetExtension(zipFilePath);
            if (string.IsNullOrEmpty(extension))
            {
                return zipFilePath + suffix;
            }

            // Inserts the suffix before the extension, so "data.xml" with "_X" becomes
            // "data_X.xml". Replace changes every occurrence of the extension text in the path.
            return zipFilePath.Replace(extension, suffix + extension);
        }

        /// <summary>
        /// Returns the first project entry in file order, not the newest. Returns null when there
        /// is none.
        /// </summary>
        public MemoryStream TryRecoverProjectFile(Stream zipFileStream)
        {
            foreach (var h in lfHeaders)
            {
                if (string.Equals(h.ZipFilePath, "project.f3d", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(h.ZipFilePath, "project.xml", StringComparison.OrdinalIgnoreCase))
                {
                    return h.RemoveDeflateBlockHeadersFromCompressedBytes(zipFileStream);
                }
            }

            return null;
        }
    }
    // ReSharper restore SuggestVarOrType_Elsewhere
    // ReSharper restore SuggestVarOrType_BuiltInTypes
    // ReSharper restore ConvertIfStatementToReturnStatement
}
