/*
 * Models the 5-byte header of an uncompressed (stored) Deflate block: one flag byte, then LEN and
 * its ones' complement NLEN. TryReadFrom accepts a header only when the first byte is exactly 0
 * (stored) or 1 (stored and last) and LEN equals ~NLEN. WriteTo emits the same layout.
 */
using System;
using System.IO;

namespace Zennorio.ZipRecovery
{
    /// <summary>
    /// Documentation:
    /// * http://tools.ietf.org/html/rfc1951#page-7
    /// </summary>
    readonly struct DeflateStoredBlockHeader
    {
        internal const uint TotalSize = 5;

        internal DeflateStoredBlockHeader(long fileOffset, byte firstByte, ushort blockLength)
        {
            FileOffset = fileOffset;
            FirstByte = firstByte;
            BlockLength = blockLength;
        }

        /// <summary>
        /// FirstByte stays 0, so the header counts as a stored, non-last block; -1 means no file
        /// offset.
        /// </summary>
        internal static DeflateStoredBlockHeader FromLength(ushort blockLength)
        {
            return new DeflateStoredBlockHeader(-1, default, blockLength);
        }

        internal static DeflateStoredBlockHeader LastHeader
        {
            get { return new DeflateStoredBlockHeader(-1, 1, 0); }
        }

        internal long FileOffset { get; }

        byte FirstByte { get; }

        internal bool IsLastBlock
        {
            get { return _IsLastBlock(FirstByte); }
        }

        internal bool IsStoredBlock
        {
            get { return _IsStoredBlock(FirstByte); }
        }

        internal ushort BlockLength { get; }

        static bool _IsLastBlock(byte firstByte)
        {
            return firstByte == 1;
        }

        static bool _IsStoredBlock(byte firstByte)
        {
            return firstByte == 0;
        }

        public override string ToString()
        {
            return string.Format("file offset: {0}; length: {1}; {2}",
                FileOffset, BlockLength, IsLastBlock ? "last" :
                IsStoredBlock ? "stored" :
                "?");
        }

        /// <summary>
        /// Returns null at end of stream, for any other first byte, or when LEN and NLEN do not
        /// match, and does not rewind in any of these cases; callers restore the position
        /// themselves. Example: LEN 0x0010 needs NLEN 0xFFEF.
        /// </summary>
        internal static DeflateStoredBlockHeader? TryReadFrom(Stream stream)
        {
            var headerOffset = stream.Position;
            var firstByte = stream.ReadByte();
            if (firstByte == -1)
                return default;
            var _firstByte = (byte)firstByte;
            if (!_IsStoredBlock(_firstByte) && !_IsLastBlock(_firstByte))
                return default;

            var blockLength = StreamUtils.ReadUInt16(stream);
            var blockLengthComplement = StreamUtils.ReadUInt16(stream);

            if (blockLength != (ushort)~blockLengthComplement)
                return default;
            return new DeflateStoredBlockHeader(headerOffset, _firstByte, blockLength);
        }

        internal void WriteTo(Stream stream)
        {
            var firstByte = IsLastBlock ? 1 : 0;
            stream.WriteByte((byte)firstByte);
            // BitConverter uses machine byte order, which is little-endian on common platforms and
            // matches Deflate's LEN order there. The same two bytes are then inverted in place to
            // write NLEN.
            var lenBytes = BitConverter.GetBytes(BlockLength);
            stream.Write(lenBytes, 0, lenBytes.Length);
            lenBytes[0] = (byte)~lenBytes[0];
            lenBytes[1] = (byte)~lenBytes[1];
            stream.Write(lenBytes, 0, lenBytes.Length);
        }
    }
}
