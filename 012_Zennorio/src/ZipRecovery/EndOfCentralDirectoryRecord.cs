/*
 * Parses a ZIP end of central directory record at the current stream position. It keeps where the
 * record starts and how long it is, and that end offset later serves as a candidate end of an
 * archive. The stream is left just after the comment.
 */
using System;
using System.IO;
using System.Text;

namespace Zennorio.ZipRecovery
{
    class EndOfCentralDirectoryRecord
    {
        internal const uint Signature = 0x06054b50;

        internal static EndOfCentralDirectoryRecord ReadFrom(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            var header = new EndOfCentralDirectoryRecord();
            header.FileOffset = stream.Position;
            // A wrong signature throws FormatException with four bytes already consumed.
            if (StreamUtils.ReadUInt32(stream) != Signature)
                throw new FormatException("Invalid header signature!");
            header.NumberOfThisDisk = StreamUtils.ReadUInt16(stream);
            header.CentralDirectoryStartDisk = StreamUtils.ReadUInt16(stream);
            header.CentralDirectoryCountOfThisDisk = StreamUtils.ReadUInt16(stream);
            header.TotalCentralDirectoryCount = StreamUtils.ReadUInt16(stream);
            header.CentralDirectorySize = StreamUtils.ReadUInt32(stream);
            header.CentralDirectory_RelativeOffset = StreamUtils.ReadUInt32(stream);
            var commentLength = StreamUtils.ReadUInt16(stream);
            var commentBytes = StreamUtils.ReadBytes(stream, commentLength);
            header.Comment = Encoding.ASCII.GetString(commentBytes);
            // The size is 22 fixed bytes plus the comment length, so 22 with no comment.
            header.TotalSize = (uint)(stream.Position - header.FileOffset);
            return header;
        }

        internal long FileOffset { get; private set; }
        internal uint TotalSize { get; private set; }

        internal ushort NumberOfThisDisk { get; private set; }
        internal ushort CentralDirectoryStartDisk { get; private set; }
        internal ushort CentralDirectoryCountOfThisDisk { get; private set; }
        internal ushort TotalCentralDirectoryCount { get; private set; }
        internal uint CentralDirectorySize { get; private set; }
        internal uint CentralDirectory_RelativeOffset { get; private set; }
        internal string Comment { get; private set; }
    }
}
