/*
 * Guesses a file's real format from its content. It reads the first few bytes and compares them
 * with a table of header patterns, taking the first match in table order. A compound-file header
 * leads to a search of the last 1024 bytes for UTF-16 stream names that tell a .doc from a .xls. A
 * zip header leads to a scan of the archive entries for a .docx, .xlsx or .f3d layout. The stream
 * overload needs a readable, seekable stream; the FileLocker overload opens one, and both log
 * errors and report false instead of throwing them.
 */
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO;
using Zennorio.Log;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Zennorio
{
    internal static class FileFormatDetector
    {
        const string OldMsFormatName = "Compound File Binary Format";

        /// <summary>
        /// Pairs a byte pattern with an extension and a MIME type; a null element in the pattern
        /// matches any byte.
        /// </summary>
        class ByteHeader
        {
            internal ByteHeader(byte?[] bytes, int offset, string extension, string mime)
            {
                Header = bytes;
                HeaderOffset = offset;
                Extension = extension;
                MimeType = mime;
            }

            internal ByteHeader(byte?[] bytes, string extension, string mime)
                : this(bytes, 0, extension, mime) { }

            internal byte?[] Header { get; set; }
            internal int HeaderOffset { get; set; }
            internal string Extension { get; set; }
            internal string MimeType { get; set; }
            /// <summary>
            /// For example, an 8-byte pattern at offset 0 needs 8 bytes.
            /// </summary>
            internal int NumBytesRequired { get => HeaderOffset + Header.Length; }

            internal bool IsMatchingHeader(byte[] fileHeader)
            {
                if (fileHeader == null)
                    throw new ArgumentNullException(nameof(fileHeader));

                // A file shorter than the pattern can never match, for example a 3-byte file
                // against an 8-byte pattern.
                if (fileHeader.Length < NumBytesRequired)
                    return false;

                for (int i = 0; i < Header.Length; i++)
                {
                    byte? headerValue = Header[i];

                    if (!headerValue.HasValue)
                        continue;

                    byte bytevalue = fileHeader[i];

                    if (headerValue.Value != bytevalue)
                        return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Table order decides which pattern is tried first, and the first match ends the search.
        /// </summary>
        static readonly ByteHeader[] KnownByteHeaders =
        {
            new ByteHeader(
                new byte?[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 },
                OldMsFormatName, OldMsFormatName
            ),

            new ByteHeader(
                new byte?[] { 0xFF, 0xD8, 0xFF },
                ".jpg", "image/jpeg"
            ),

            new ByteHeader(
                new byte?[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A },
                ".png", "image/png"
            ),

            new ByteHeader(
                new byte?[] { 0x42, 0x4D },
                ".bmp", "image/bmp"
            ),

            new ByteHeader(
                new byte?[] { 0x50, 0x4B, 0x03, 0x04 },
                ".zip", "application/x-compressed"
            )
        };

        static readonly int numBytesToRead;

        static readonly byte[] oldMsWordBytes, oldMsExcelBytes;

        static FileFormatDetector()
        {
            // The longest patterns in the table have 8 bytes at offset 0, so 8 bytes are read from
            // each file.
            numBytesToRead = KnownByteHeaders.Max(header => header.NumBytesRequired);
            // The name bytes are built once and shared by every detection.
            GenerateOldMsOfficeBytes(out oldMsWordBytes, out oldMsExcelBytes);
        }

        /// <summary>
        /// Reads until count bytes are in or the stream ends, because one Read call may return
        /// fewer bytes than asked; at an early end it returns only the bytes read, for example 2 of
        /// 8.
        /// </summary>
        static byte[] LoadBytesFrom(Stream stream, int offset, int count)
        {
            byte[] bytes = new byte[count];

            int totalBytesRead = 0;
            stream.Position = offset;
            while (totalBytesRead < count)
            {
                int numBytesToRead = count - totalBytesRead;
                int bytesRead = stream.Read(bytes, totalBytesRead, numBytesToRead);

                if (bytesRead == 0)
                {
                    return bytes.Take(totalBytesRead).ToArray();
                }

                totalBytesRead += bytesRead;
            }

            return bytes;
        }

        internal static bool TryDetectForeignFormat(FileLocker lockedFile, out string fileExtension, out string mimeType)
        {
            if (lockedFile == null)
                throw new ArgumentNullException(nameof(lockedFile));

            try
            {
                // The stream is opened read-only and disposed after detection; exceptions from
                // opening are logged here.
                using (Stream stream = lockedFile.SimulateOpen(readOnly: true, SeekOrigin.Begin))
                    return TryDetectForeignFormat(stream, out fileExtension, out mimeType);
            }
            catch (Exception ex) { FLog.Error("Failed to detect file format!", ex); }

            fileExtension = null;
            mimeType = null;
            return false;
        }

        internal static bool TryDetectForeignFormat(Stream stream, out string fileExtension, out string mimeType)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            if (!stream.CanRead)
                throw new ArgumentException("Stream is not readable!");
            if (!stream.CanSeek)
                throw new ArgumentException("Stream is not seekable!");

            try
            {
                // The stream is rewound so the header is read from the start even if the caller
                // left the position elsewhere.
                stream.Position = 0;
                byte[] fileHeader = LoadBytesFrom(stream, offset: 0, numBytesToRead);

                foreach (ByteHeader header in KnownByteHeaders)
                {
                    if (header.IsMatchingHeader(fileHeader))
                    {
                        bool isZipHeader = string.Equals(header.Extension, ".zip", StringComparison.Ordinal);
                        bool isOldMsOfficeDocument = string.Equals(header.MimeType, OldMsFormatName, StringComparison.Ordinal);

                        // For a compound file, the result comes only from the name search, and the
                        // header's own extension is never returned.
                        if (isOldMsOfficeDocument)
                            return TryDetectOldMsOfficeFormat(stream, out fileExtension, out mimeType);

                        // For a zip file, a recognised entry layout gives the specific format.
                        if (isZipHeader && TryDetectZipFormat(stream, out fileExtension, out mimeType))
                            return true;

                        fileExtension = header.Extension;
                        mimeType = header.MimeType;
                        // Any other zip leaves ".zip" in the out values but returns false, while
                        // all other matched headers return true.
                        return !isZipHeader;
                    }
                }
            }
            catch (Exception ex) { FLog.Error("Failed to detect file format!", ex); }

            fileExtension = null;
            mimeType = null;
            return false;
        }

        /// <summary>
        /// The first entry that fits decides the result, so entry order matters if an archive holds
        /// both word/ and xl/ paths.
        /// </summary>
        static bool TryDetectZipFormat(Stream stream, out string fileExtension, out string mimeType)
        {
            // leaveOpen keeps the caller's stream usable after the archive is disposed.
            using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Read, leaveOpen: true))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    if (entry.FullName.StartsWith("word/"))
                    {
                        fileExtension = ".docx";
                        mimeType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                        return true;
                    }
                    if (entry.FullName.StartsWith("xl/"))
                    {
                        fileExtension = ".xlsx"; 
                        mimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                        return true;
                    }
                    if (AutodeskFusion360.IsMatchingZipEntry(entry))
                    {
                        fileExtension = ".f3d";
                        mimeType = "application/x.autodesk.fusion360";
                        return true;
                    }
                }
            }
            fileExtension = null;
            mimeType = null;
            return false;
        }
    
        static void GenerateOldMsOfficeBytes(out byte[] word, out byte[] excel)
        {
            // Little-endian UTF-16 without a byte order mark turns each character into two bytes,
            // so "Workbook" becomes 16 bytes.
            UnicodeEncoding uniEnc = new UnicodeEncoding(bigEndian: false, byteOrderMark: false);
            word = uniEnc.GetBytes("WordDocument");
            excel = uniEnc.GetBytes("Workbook");
        }

        static bool TryDetectOldMsOfficeFormat(Stream stream, out string fileExtension, out string mimeType)
        {
            // Word is checked first, so a file that contains both names is reported as .doc.
            if (ContainsByteString(stream, oldMsWordBytes))
            {
                fileExtension = ".doc";
                mimeType = "application/msword";
                return true;
            }

            if (ContainsByteString(stream, oldMsExcelBytes))
            {
                fileExtension = ".xls";
                mimeType = "application/excel";
                return true;
            }

            fileExtension = null;
            mimeType = null;
            return false;
        }

        static bool ContainsByteString(Stream stream, byte[] bytesToFind)
        {
            const int numBytes = 1024;
            // Only the tail is searched: a 5000-byte file is read from offset 3976, and a 300-byte
            // file is read whole from offset 0.
            byte[] buffer = LoadBytesFrom(stream, Math.Max(0, (int)(stream.Length - numBytes)), numBytes);
            for (int i = 0; i < buffer.Length; i++)
            {
                if (IsByteStringAt(buffer, i, bytesToFind))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false when the pattern would run past the buffer end, so a match must lie fully
        /// inside the loaded bytes.
        /// </summary>
        static bool IsByteStringAt(byte[] buffer, int bufferOffset, byte[] bytesString)
        {
            if (bufferOffset >= buffer.Length)
                return false;

            int numBytesLeft = buffer.Length - bufferOffset;
            if (bytesString.Length > numBytesLeft)
                return false;

            for (int i = 0; i < bytesString.Length; i++)
            {
                if (bytesString[i] != buffer[bufferOffset + i])
                    return false;
            }
            return true;
        }
    }
}
