/*
 * Parses one ZIP central directory file header at the stream's current position into a read-only
 * record. ReadFrom reads the fixed fields in on-disk order, then the variable-length name, extra
 * field and comment, whose lengths come from the fixed part. It leaves the stream just past the
 * record and records where the record began and how many bytes it spans.
 */
using System;
using System.IO;
using System.Text;

namespace Zennorio.ZipRecovery
{
    class CentralDirectoryFileHeader
    {
        internal const uint Signature = 0x0201_4b50;

        internal static CentralDirectoryFileHeader ReadFrom(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            var header = new CentralDirectoryFileHeader();
            header.FileOffset = stream.Position;
            // A mismatch throws FormatException after four bytes have been consumed; the position
            // is not reset.
            if (StreamUtils.ReadUInt32(stream) != Signature)
                throw new FormatException("Invalid header signature!");
            header.VersionMadeBy = StreamUtils.ReadUInt16(stream);
            header.MinExtractVersion = StreamUtils.ReadUInt16(stream);
            header.GeneralFlags = StreamUtils.ReadUInt16(stream);
            header.CompressionMethod = StreamUtils.ReadUInt16(stream);
            var fileTime = StreamUtils.ReadUInt16(stream);
            var fileDate = StreamUtils.ReadUInt16(stream);
            // An MS-DOS date or time with out-of-range fields makes this throw, and the exception
            // propagates out of ReadFrom.
            header.LastFileModification = MsDosDateTime.GetDateTime(fileDate, fileTime);
            header.UncompressedCRC32 = StreamUtils.ReadUInt32(stream);
            header.CompressedSize = StreamUtils.ReadUInt32(stream);
            header.UncompressedSize = StreamUtils.ReadUInt32(stream);
            var fileNameLength = StreamUtils.ReadUInt16(stream);
            var extraFieldLength = StreamUtils.ReadUInt16(stream);
            var fileCommentLength = StreamUtils.ReadUInt16(stream);
            header.FileStartDiskNumber = StreamUtils.ReadUInt16(stream);
            header.InternalFileAttributes = StreamUtils.ReadUInt16(stream);
            header.ExternalFileAttributes = StreamUtils.ReadUInt32(stream);
            // Kept as stored in the record; no offset adjustment is made here.
            header.LocalFileHeader_RelativeOffset = StreamUtils.ReadUInt32(stream);
            var fileNameBytes = StreamUtils.ReadBytes(stream, fileNameLength);
            // Name and comment are decoded as ASCII, so bytes above 0x7F become '?'.
            header.ZipFilePath = Encoding.ASCII.GetString(fileNameBytes);
            header.ExtraFieldBytes = StreamUtils.ReadBytes(stream, extraFieldLength);
            var fileCommentBytes = StreamUtils.ReadBytes(stream, fileCommentLength);
            header.FileComment = Encoding.ASCII.GetString(fileCommentBytes);
            // The size is 46 fixed bytes plus the three variable lengths. For example, a 10-byte
            // name with no extra field and no comment gives 56.
            header.TotalSize = (uint)(stream.Position - header.FileOffset);
            return header;
        }

        internal long FileOffset { get; private set; }
        internal uint TotalSize { get; private set; }

        internal ushort VersionMadeBy { get; private set; }
        internal ushort MinExtractVersion { get; private set; }
        internal ushort GeneralFlags { get; private set; }
        internal ushort CompressionMethod { get; private set; }
        internal DateTime LastFileModification { get; private set; }
        internal uint UncompressedCRC32 { get; private set; }
        internal uint CompressedSize { get; private set; }
        internal uint UncompressedSize { get; private set; }
        internal ushort FileStartDiskNumber { get; private set; }
        internal ushort InternalFileAttributes { get; private set; }
        internal uint ExternalFileAttributes { get; private set; }
        internal uint LocalFileHeader_RelativeOffset { get; private set; }
        internal string ZipFilePath { get; private set; }
        internal byte[] ExtraFieldBytes { get; private set; }
        internal string FileComment { get; private set; }
    }
}
