/*
 * Parses a ZIP local file header and works on the entry data that follows it. ReadFrom fills in
 * the header and its size, which gives FirstCompressedByteOffset. The caller must then set
 * NextSignatureOffset, the end of the data, before RemoveDeflateBlockHeadersFromCompressedBytes
 * copies the data out with stored Deflate block headers dropped. TryGetEmbeddedZipSpan checks
 * whether the data is itself a ZIP archive and bounds it using known end-of-central-directory
 * offsets. Both scans move the stream position and do not restore it.
 */
using System;
using System.IO;
using System.Linq;

namespace Zennorio.ZipRecovery
{
    class LocalFileHeader
    {
        internal const uint Signature = 0x0403_4b50;

        /// <summary>
        /// Marks positions that are not yet known; real stream positions are never negative.
        /// </summary>
        const long UNKNOWN_POS = -1;

        internal static LocalFileHeader ReadFrom(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            LocalFileHeader header = new LocalFileHeader();
            header.FileOffset = stream.Position;
            if (StreamUtils.ReadUInt32(stream) != Signature)
                throw new FormatException("Invalid header signature!");
            header.MinExtractVersion = StreamUtils.ReadUInt16(stream);
            header.GeneralFlags = StreamUtils.ReadUInt16(stream);
            header.CompressionMethod = StreamUtils.ReadUInt16(stream);
            ushort fileTime = StreamUtils.ReadUInt16(stream);
            ushort fileDate = StreamUtils.ReadUInt16(stream);
            header.LastFileModification = MsDosDateTime.GetDateTime(fileDate, fileTime);
            header.UncompressedCRC32 = StreamUtils.ReadUInt32(stream);
            header.CompressedSize = StreamUtils.ReadUInt32(stream);
            header.UncompressedSize = StreamUtils.ReadUInt32(stream);
            // Bit 3 of the general flags means the CRC and sizes follow the data in a data
            // descriptor, and such entries are rejected. The check runs after the size fields are
            // read, so the stream has already moved 26 bytes.
            if ((header.GeneralFlags & 0x0008) != 0)
                throw new FormatException("Format not supported!");
            ushort fileNameLen = StreamUtils.ReadUInt16(stream);
            ushort extraFieldLen = StreamUtils.ReadUInt16(stream);
            byte[] fileNameBuffer = StreamUtils.ReadBytes(stream, fileNameLen);
            header.ZipFilePath = System.Text.Encoding.ASCII.GetString(fileNameBuffer);
            header.ExtraFieldBytes = StreamUtils.ReadBytes(stream, extraFieldLen);
            // The size is 30 fixed bytes plus the name and extra field lengths. A header at 0 with
            // an 8-byte name and no extra field gives 38, which is also FirstCompressedByteOffset.
            header.TotalSize = (uint)(stream.Position - header.FileOffset);
            return header;
        }

        internal long FileOffset { get; private set; }
        internal uint TotalSize { get; private set; }

        internal long FirstCompressedByteOffset
        {
            get { return FileOffset + TotalSize; }
        }

        /// <summary>
        /// Stays unset until a caller assigns it. Reading it before then throws, and negative
        /// values are refused.
        /// </summary>
        long _nextSignatureOffset = UNKNOWN_POS;
        internal long NextSignatureOffset
        {
            get
            {
                if (_nextSignatureOffset == UNKNOWN_POS)
                    throw new InvalidOperationException("Next signature offset not yet specified!");
                return _nextSignatureOffset;
            }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException();
                _nextSignatureOffset = value;
            }
        }

        internal ushort MinExtractVersion { get; private set; }
        internal ushort GeneralFlags { get; private set; }
        internal ushort CompressionMethod { get; private set; }
        internal DateTime LastFileModification { get; private set; }
        internal uint UncompressedCRC32 { get; private set; }
        internal uint CompressedSize { get; private set; }
        internal uint UncompressedSize { get; private set; }
        internal string ZipFilePath { get; private set; }
        internal byte[] ExtraFieldBytes { get; private set; }

        /// <summary>
        /// Copies the entry data up to the next signature or the end of its last stored block,
        /// dropping each stored-block header found at the expected place. When a chain breaks,
        /// output written since the last accepted header end is rolled back and reread as plain
        /// bytes.
        /// </summary>
        internal MemoryStream RemoveDeflateBlockHeadersFromCompressedBytes(Stream zipFileStream)
        {
            // lastDeflateHeaderOffset is where the latest accepted header began.
            // nextBlockHeaderPos is where the chain expects the next header, or UNKNOWN_POS while
            // scanning. lastBlockEndPos is where a block flagged as last ends.
            var memoryWriteStream = new MemoryStream();
            var buffer = new byte[4096];
            var lastDeflateHeaderOffset = UNKNOWN_POS;
            var nextBlockHeaderPos = UNKNOWN_POS;
            var lastBlockEndPos = UNKNOWN_POS;
            zipFileStream.Position = FirstCompressedByteOffset;
            while (zipFileStream.Position < NextSignatureOffset)
            {
                // While no chain is active, each position is tried as a header. On success its 5
                // bytes are consumed and not copied; on failure one byte is copied and the next
                // position is tried.
                if (nextBlockHeaderPos == UNKNOWN_POS)
                {
                    if (!TryReadDeflateBlockHeader_OrRestoreLastPos(zipFileStream, NextSignatureOffset, ref lastDeflateHeaderOffset, ref nextBlockHeaderPos, ref lastBlockEndPos))
                    {
                        var ch = zipFileStream.ReadByte();
                        if (ch == -1)
                            break;
                        memoryWriteStream.WriteByte((byte)ch);
                    }
                }
                else
                {
                    // Example: data starts at 100 and NextSignatureOffset is 120. A non-last
                    // header of length 10 at 100 sets the expected position to 115, and bytes 105
                    // to 114 are copied. At 115, a last header of length 0 sets both positions to
                    // 120, which ends the loop with 10 bytes of output.
                    if (nextBlockHeaderPos == zipFileStream.Position)
                    {
                        // Whatever follows the last block, e.g. a central directory cut off by
                        // the file end, is not entry data
                        if (lastBlockEndPos == nextBlockHeaderPos)
                            break;
                        if (!TryReadDeflateBlockHeader_OrRestoreLastPos(zipFileStream, NextSignatureOffset, ref lastDeflateHeaderOffset, ref nextBlockHeaderPos, ref lastBlockEndPos))
                        {
                            //reset deflate header (otherwise we would cut out only the first "blockheaderpos", but cut out all next deflate 
                            //block headers!)
                            nextBlockHeaderPos = UNKNOWN_POS;
                            // On a broken chain, the output is cut back to the end of the last
                            // accepted header and the input is rewound there. The block's bytes
                            // are then scanned again one at a time, so a header inside them can
                            // start a new chain. Example: a header at 100 ends at 105, so a
                            // failure at 115 removes 10 bytes and moves the input back to 105.
                            if (lastDeflateHeaderOffset != UNKNOWN_POS)
                            {
                                var lastBlockHeaderEndPos = lastDeflateHeaderOffset + DeflateStoredBlockHeader.TotalSize;
                                var numBytesToCutOut = (zipFileStream.Position - lastBlockHeaderEndPos);
                                memoryWriteStream.SetLength(memoryWriteStream.Length - numBytesToCutOut);
                                zipFileStream.Position = lastBlockHeaderEndPos;
                            }
                        }
                    }
                    else
                    {
                        // Copies at most one buffer and never goes past the next signature or the
                        // expected header, so the header check runs exactly at its position.
                        var numUntilNextSignature = (int)(NextSignatureOffset - zipFileStream.Position);
                        var numBytesToWrite = Math.Min(buffer.Length, numUntilNextSignature);
                        if (nextBlockHeaderPos != UNKNOWN_POS)
                        {
                            var numUntilNextBlockHeader = (int)(nextBlockHeaderPos - zipFileStream.Position);
                            numBytesToWrite = Math.Min(numBytesToWrite, numUntilNextBlockHeader);
                        }
                        var numReadBytes = zipFileStream.Read(buffer, 0, numBytesToWrite);
                        if (numReadBytes == 0)
                            break;
                        memoryWriteStream.Write(buffer, 0, numReadBytes);
                    }
                }
            }

            memoryWriteStream.Position = 0;
            return memoryWriteStream;
        }

        /// <summary>
        /// Tries a header at the current position and updates the three positions on success; on
        /// failure it restores the position and returns false. No header is tried if its 5 bytes
        /// would pass nextSignatureOffset. If a non-last block leaves no room for another header,
        /// the chain ends and scanning resumes byte by byte. Example: a header at 100 with length
        /// 14 and the signature at 120 gives 119; 124 &gt; 120, so no chain.
        /// </summary>
        private static bool TryReadDeflateBlockHeader_OrRestoreLastPos(Stream zipFileStream, long nextSignatureOffset, ref long lastHeaderOffset, ref long nextBlockHeaderPos, ref long lastBlockEndPos)
        {
            var prevPos = zipFileStream.Position;
            //do not try to read deflate block that would exceed next signature
            if ((prevPos + DeflateStoredBlockHeader.TotalSize) <= nextSignatureOffset)
            {
                var deflateBlockHeaderMaybe = DeflateStoredBlockHeader.TryReadFrom(zipFileStream);
                if (deflateBlockHeaderMaybe != null)
                {
                    lastHeaderOffset = prevPos;
                    nextBlockHeaderPos = prevPos + DeflateStoredBlockHeader.TotalSize + deflateBlockHeaderMaybe.Value.BlockLength;
                    if (deflateBlockHeaderMaybe.Value.IsLastBlock)
                        lastBlockEndPos = nextBlockHeaderPos;
                    //avoid reading next block header that would exceed next signature
                    else if (nextBlockHeaderPos + DeflateStoredBlockHeader.TotalSize > nextSignatureOffset)
                        nextBlockHeaderPos = UNKNOWN_POS;
                    return true;
                }
            }
            zipFileStream.Position = prevPos;
            return false;
        }

        /// <summary>
        /// Returns a span only when the entry data starts with a local file header signature,
        /// possibly behind stored block headers, and an end offset within the compressed size is
        /// found. Otherwise returns null.
        /// </summary>
        public StreamSpan? TryGetEmbeddedZipSpan(Stream zipFileStream, EndOfCentralDirectoryRecord[] allEocd)
        {
            if (!IsEmbeddedZipFile(zipFileStream))
                return default;
            //multi-part ZIPs are emdeded as a whole (= usually there is one local file header)
            var fullZipSpan = GetEmbeddedZipRangeFromEOCD(zipFileStream, allEocd);
            if (fullZipSpan != null)
                return fullZipSpan;

            return default;
        }

        /// <summary>
        /// Skips a run of back-to-back 5-byte stored block headers at the start of the data (only
        /// the headers, not the block contents), then checks for a local file header signature
        /// there. Reaching the end of the stream while reading counts as not embedded.
        /// </summary>
        private bool IsEmbeddedZipFile(Stream zipFileStream)
        {
            try
            {
                zipFileStream.Position = FirstCompressedByteOffset;
                while (true)
                {
                    var prevPos = zipFileStream.Position;
                    if (DeflateStoredBlockHeader.TryReadFrom(zipFileStream) == null)
                    {
                        zipFileStream.Position = prevPos;
                        break;
                    }
                }
                return StreamUtils.IsAtSignature(zipFileStream, Signature);
            }
            catch (EndOfStreamException)
            {
                return false;
            }
        }

        /// <summary>
        /// The candidates are each EOCD end offset plus the stream length, tried in reverse: the
        /// stream length first, then the records from last to first. The first candidate within
        /// [data start, data start + CompressedSize] ends the span, and a null allEocd counts as
        /// empty. Example: data at 200, CompressedSize 1000, length 5000, records ending at 1150
        /// and 4990 give a span at 200 of size 950.
        /// </summary>
        private StreamSpan? GetEmbeddedZipRangeFromEOCD(Stream zipFileStream, EndOfCentralDirectoryRecord[] allEocd)
        {
            var contentStartPos = FirstCompressedByteOffset;
            var expectedEndPos = contentStartPos + CompressedSize; //not exact
            var streamLength = zipFileStream.Length;
            var lastTrailingPos = (from endPos in ((allEocd ?? new EndOfCentralDirectoryRecord[0]).Select(eocd => eocd.FileOffset + eocd.TotalSize)).Concat(new[] { streamLength }).Reverse()
                                   where contentStartPos <= endPos && endPos <= expectedEndPos
                                   select (long?)endPos).FirstOrDefault();
            if (lastTrailingPos == null)
                return default;

            return new StreamSpan(contentStartPos, (uint)(lastTrailingPos - contentStartPos));
        }
    }
}
