/*
 * Low-level stream helpers for the ZIP recovery code: a chunked scan that returns every byte
 * offset where a 32-bit signature occurs, plus exact-length readers for bytes and
 * BitConverter-decoded integers. FindSignatures rewinds the stream to 0 and leaves it at an
 * arbitrary position, so callers set Position before reading a header. Read throws
 * EndOfStreamException on a short stream, which ZipFile.ParseCentralDirectory treats as a cut-off
 * central directory, while FillBuffer just returns fewer bytes.
 */
namespace Zennorio.ZipRecovery
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    internal static class StreamUtils
    {
        internal static long[] FindSignatures(Stream stream, uint signature)
        {
            var buffer = new byte[1024 * 16];
            var locations = new List<long>();
            // BitConverter gives the signature bytes in machine order, which on little-endian
            // hardware matches ZIP's on-disk order; for example, 0xDDCCBBAA is searched as AA BB
            // CC DD.
            var sigBytes = BitConverter.GetBytes(signature);

            stream.Position = 0;

            var totalFileOffset = 0L;
            while (true)
            {
                long bufferStartFileOffset = totalFileOffset;

                // try to fill the buffer with the file contents
                int count = FillBuffer(stream, buffer);
                if (count == 0)
                {
                    // reached the end of the file
                    break;
                }

                // iterate through the buffer, find signatures
                totalFileOffset += count;
                FindSignatures(bufferStartFileOffset, buffer, count, sigBytes, locations);

                if (stream.Position >= stream.Length)
                {
                    // reached the end of the file
                    break;
                }

                // move the stream back, because the buffer could contain "half signature" at the end  
                stream.Position -= sigBytes.Length - 1;
                // Except at end of stream, the next chunk restarts three bytes back, so a
                // signature split across chunks is still found and none is counted twice: a full
                // 16384-byte chunk at offset 0 tests starts 0..16380, and the next chunk begins at
                // 16381.
                totalFileOffset -= sigBytes.Length - 1;
            }

            return locations.ToArray();
        }

        private static void FindSignatures(long startOffset, byte[] array, int count, byte[] signature, List<long> results)
        {
            // A chunk shorter than the signature gives a negative maxIndex and no matches.
            var maxIndex = count - signature.Length;   // the last offset we can check
            for (int i = 0; i <= maxIndex; i++)
            {
                if (IsSignature(array, i, signature))
                {
                    results.Add(startOffset + i);
                }
            }
        }

        private static bool IsSignature(byte[] array, int offset, byte[] signature)
        {
            for (int i = 0; i < signature.Length; i++)
            {
                if (array[offset + i] != signature[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Consumes up to four bytes from the current position whether or not they match; end of
        /// stream gives false.
        /// </summary>
        public static bool IsAtSignature(Stream stream, uint signature)
        {
            var sigBytes = BitConverter.GetBytes(signature);
            for (int i = 0; i < 4; i++)
            {
                int readByte = stream.ReadByte();
                if (readByte == -1)
                {
                    return false;
                }

                if (sigBytes[i] != readByte)
                {
                    return false;
                }
            }

            return true;
        }

        internal static uint ReadUInt32(Stream stream)
        {
            return BitConverter.ToUInt32(ReadBytes(stream, 4), 0);
        }

        internal static ushort ReadUInt16(Stream stream)
        {
            return BitConverter.ToUInt16(ReadBytes(stream, 2), 0);
        }

        internal static byte[] ReadBytes(Stream stream, int count)
        {
            var buffer = new byte[count];
            Read(stream, buffer);
            return buffer;
        }

        /// <summary>
        /// Reads exactly expectedCount bytes, or the whole buffer when it is -1, looping because
        /// Stream.Read may return fewer bytes than asked.
        /// </summary>
        internal static void Read(Stream stream, byte[] buffer, int expectedCount = -1)
        {
            if (expectedCount == -1)
            {
                expectedCount = buffer.Length;
            }

            int count = 0;
            while (count < expectedCount)
            {
                int read = stream.Read(buffer, count, expectedCount - count);
                if (read == 0)
                {
                    throw new EndOfStreamException();
                }

                count += read;
            }
        }

        /// <summary>
        /// Unlike Read, a short result is not an error: a count below the buffer length means end
        /// of stream was reached, and 0 means nothing was left.
        /// </summary>
        internal static int FillBuffer(Stream stream, byte[] buffer)
        {
            int count = 0;
            while (count < buffer.Length)
            {
                var read = stream.Read(buffer, count, buffer.Length - count);
                if (read == 0)
                {
                    // no more data
                    break;
                }

                count += read;
            }
            return count;
        }
    }
}
