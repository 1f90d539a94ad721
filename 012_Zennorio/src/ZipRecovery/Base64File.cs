/*
 * Checks whether a seekable stream holds only base64 text, and decodes such a stream into another
 * stream. Both methods rewind the input to position 0 themselves, so the caller's position does
 * not matter and is not restored. This lets the check and then the decode run one after the other
 * on the same stream.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Zennorio.ZipRecovery
{
    static class Base64File
    {
        /// <exception cref="System.NotSupportedException"/>
        public static bool IsBase64CharsOnly(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            if (!stream.CanRead)
                throw new ArgumentException("Stream is not readable!");
            if (!stream.CanSeek)
                throw new ArgumentException("Stream is not seekable!");

            // Reads the whole stream in 4096-byte chunks and returns false at the first byte
            // outside the allowed set; an empty stream returns true. A read that returns 0 before
            // Length bytes have been seen throws EndOfStreamException.
            stream.Position = 0;

            var buffer = new byte[4096];
            for (uint n = 0; n < stream.Length;)
            {
                var readBytes = stream.Read(buffer, 0, buffer.Length);
                if (readBytes == 0)
                    throw new EndOfStreamException("Unexpected end of stream!");
                for (int i = 0; i < readBytes; i++)
                {
                    var ch = buffer[i];
                    if (!IsBase64Char(ch))
                        return false;
                }
                n += (uint)readBytes;
            }
            return true;
        }

        /// <summary>
        /// Accepts the base64 alphabet, the '=' padding, CR and LF. Spaces, tabs and any other byte
        /// make the stream count as not base64.
        /// </summary>
        private static bool IsBase64Char(byte ch)
        {
            if ('A' <= ch && ch <= 'Z')
                return true;
            if ('a' <= ch && ch <= 'z')
                return true;
            if ('0' <= ch && ch <= '9')
                return true;
            if (ch == '+' || ch == '/' || ch == '=')
                return true;

            if (ch == '\r' || ch == '\n')
                return true; //allow new lines

            return false;
        }

        public static bool TryDecodeBase64(Stream base64InputStream, Stream decodedOutputStream, System.IO.StringWriter logWriter)
        {
            if (base64InputStream == null)
                throw new ArgumentNullException(nameof(base64InputStream));
            if (!base64InputStream.CanRead)
                throw new ArgumentException(@"""base64InputStream"" is not readable!");
            if (!base64InputStream.CanSeek)
                throw new ArgumentException(@"""base64InputStream"" is not seekable!");
            if (decodedOutputStream == null)
                throw new ArgumentNullException(nameof(decodedOutputStream));
            if (!decodedOutputStream.CanWrite)
                throw new ArgumentException(@"""decodedOutputStream"" is not writable!");
            if (logWriter == null)
                throw new ArgumentNullException(nameof(logWriter));

            try
            {
                base64InputStream.Position = 0;
                // FromBase64Transform in IgnoreWhiteSpaces mode skips whitespace in the input.
                // leaveOpen keeps base64InputStream usable after the CryptoStream is disposed.
                using (var cryptoStream = new CryptoStream(base64InputStream, new FromBase64Transform(FromBase64TransformMode.IgnoreWhiteSpaces), CryptoStreamMode.Read, leaveOpen: true))
                {
                    cryptoStream.CopyTo(decodedOutputStream);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any decode or I/O error is logged with its full exception text and reported as
                // false. Bytes decoded before the failure may already be in decodedOutputStream.
                logWriter.WriteLine("Failed to decode base64 stream!");
                logWriter.WriteLine(ex.ToString().Trim());
                return false;
            }
        }

    }
}
