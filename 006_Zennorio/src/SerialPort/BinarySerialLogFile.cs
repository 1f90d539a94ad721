/*
 * Writes and reads recording logs in which every record is an ASCII timestamp, a comma, the raw
 * payload bytes and CR LF. Append opens, writes and closes the file on each call.
 * AppendAsciiComment reuses Append with a fixed comment timestamp and a "# " prefix, so comments
 * are ordinary records told apart only by those two markers. Parser reads a log back through a
 * fixed byte buffer and yields one Item per line. GetRecordingFilePaths and GetUnusedFilePath name
 * recordings by number, such as "01.txt" and "02.txt".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Zennorio.SerialPort
{
    public static class BinarySerialLogFile
    {
        /// <summary>
        /// The K specifier writes "Z" for UTC values and an offset for local ones, and the parser
        /// adjusts any parsed value to UTC.
        /// </summary>
        const string TimestampFormatString = "yyyy-MM-dd'T'HH:mm:ss.fffK";
        /// <summary>
        /// Zero ticks in UTC formats as "0001-01-01T00:00:00.000Z", and that value marks a record
        /// as a comment.
        /// </summary>
        static readonly DateTime CommentTimestamp = new DateTime(0, DateTimeKind.Utc);
        const string CommentPrefix = "# ";

        #region Standard comments

        public static class StandardComments
        {
            public static string LayerName(string layerName)
            {
                return "layer name: " + layerName;
            }

            public static string LayerHeightCm(double heightInCM)
            {
                // Math.Round uses banker's rounding here, so 12.5 gives "layer height [cm]: 12"
                // and 13.5 gives 14.
                return string.Format("layer height [cm]: {0}", (int)Math.Round(heightInCM));
            }

            public static string ChannelRedirections(string redirections)
            {
                // Returns null for empty input, and AppendAsciiComment then writes nothing.
                return string.IsNullOrEmpty(redirections) ? null : "sensor redirections: " + redirections;
            }
        }

        #endregion

        #region Parser

        public class Parser : IDisposable
        {
            public const char NonAsciiBytePlaceholder = '□';

            /// <summary>
            /// The buffer never grows, so a line plus its newline must fit in this many bytes to be
            /// found.
            /// </summary>
            const int DefaultBufferLength = 1024;

            readonly string path;
            readonly Stream stream;
            /// <summary>
            /// The first count bytes of buffer are unread data. RemoveFromBuffer shifts them so
            /// that a pending line always starts at index 0.
            /// </summary>
            byte[] buffer;
            int count;

            public Parser(string filePath)
            {
                if (!File.Exists(filePath))
                {
                    throw new FileNotFoundException("File not found: " + filePath + "!");
                }

                this.path = filePath;
                this.stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                this.buffer = new byte[DefaultBufferLength];
                this.count = 0;
            }

            public readonly struct Item
            {
                internal Item(DateTime ts, string line, bool isComment)
                {
                    this.Timestamp = ts;
                    this.Line = line;
                    this.IsComment = isComment;
                }

                public DateTime Timestamp { get; }

                public string Line { get; }

                public bool IsComment { get; }
            }

            /// <summary>
            /// Only the first comma splits the record, so payload bytes may contain commas. The
            /// returned line keeps its trailing CR LF, because lineLength includes the newline and
            /// bytes 13 and 10 map to themselves. A record with the comment timestamp but no "# "
            /// prefix is returned as data.
            /// </summary>
            static bool TryParseLine(byte[] bytes, int byteCount, out DateTime timestamp, out string line, out bool isComment)
            {
                var indexOfComma = -1;
                for (int i = 0; i < byteCount; i++)
                {
                    if (bytes[i] == (byte)',')
                    {
                        indexOfComma = i;
                        break;
                    }
                }
                if (indexOfComma == -1)
                {
                    timestamp = default;
                    line = null;
                    isComment = false;
                    return false;
                }

                var tsStr = Encoding.ASCII.GetString(bytes, 0, indexOfComma);
                if (!DateTime.TryParseExact(
                    tsStr,
                    TimestampFormatString,
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.AdjustToUniversal,
                    out timestamp))
                {
                    timestamp = default;
                    line = null;
                    isComment = false;
                    return false;
                }

                var chars = bytes
                    .Skip(indexOfComma + 1)
                    .Take(byteCount - indexOfComma - 1)
                    .Select(ch => BinarySerialLogFile.Parser.ToChar(ch))
                    .ToArray();

                line = new string(chars);
                isComment = timestamp == BinarySerialLogFile.CommentTimestamp && line.StartsWith(CommentPrefix, StringComparison.Ordinal);
                return true;
            }

            static char ToChar(byte ch)
            {
                return Parser.IsPrintableUsAscii(ch) ? (char)ch : Parser.NonAsciiBytePlaceholder;
            }

            static bool IsPrintableUsAscii(byte ch)
            {
                // Accepts printable ASCII 32 to 126 plus CR and LF. A tab (9) or any byte above
                // 126 becomes the placeholder.
                return (32 <= ch && ch <= 126) || (ch == 13) || (ch == 10);
            }

            /// <summary>
            /// Reads until the buffer is full or the stream ends. It returns false only when the
            /// stream ended before any byte was read, and true when the buffer was already full.
            /// </summary>
            bool FillBuffer()
            {
                var toRead = this.buffer.Length - this.count;
                var read = false;
                while (toRead > 0)
                {
                    var r = this.stream.Read(this.buffer, this.count, toRead);
                    if (r == 0)
                    {
                        return read;
                    }
                    read = true;
                    this.count += r;
                    toRead -= r;
                }
                return true;
            }

            /// <summary>
            /// Returns the index of the first LF plus one, so the length covers the newline; for
            /// example, an LF at index 30 gives 31. A result of -1 means no complete line is
            /// buffered, and the scan starts at index 1.
            /// </summary>
            int GetLineLength()
            {
                for (int i = 1; i < this.count; i++)
                {
                    if (this.buffer[i] == '\n')
                    {
                        return i + 1;
                    }
                }
                return -1;
            }

            void RemoveFromBuffer(int lineLength)
            {
                Array.Copy(this.buffer, lineLength, this.buffer, 0, this.count - lineLength);
                this.count -= lineLength;
            }

            public void Dispose()
            {
                this.stream.Dispose();
            }

            /// <summary>
            /// Works lazily: each line is removed from the buffer only when the caller asks for the
            /// next item. Trailing bytes without an LF at the end of the file are not returned. A
            /// line that fails TryParseLine, such as one without a comma or with a bad timestamp,
            /// ends enumeration with a FormatException.
            /// </summary>
            public IEnumerable<BinarySerialLogFile.Parser.Item> ReadToEnd()
            {
                while (true)
                {
                    var lineLength = this.GetLineLength();
                    if (lineLength == -1)
                    {
                        if (!this.FillBuffer())
                        {
                            break;
                        }

                        lineLength = this.GetLineLength();
                        if (lineLength == -1)
                        {
                            break;
                        }
                    }

                    if (!BinarySerialLogFile.Parser.TryParseLine(
                            this.buffer,
                            lineLength,
                            out var ts,
                            out var line,
                            out var isComment))
                    {
                        throw new FormatException("Failed to parse line!");
                    }

                    yield return new BinarySerialLogFile.Parser.Item(ts, line, isComment);

                    this.RemoveFromBuffer(lineLength);
                }
            }
        }

        #endregion

        #region Writer

        static bool TryParseRecordingFileName(string fileNameWithoutExtension, out int value)
        {
            return int.TryParse(fileNameWithoutExtension, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// GetRecordingFilePaths sorts by number, so the last entry holds the highest value. That
        /// value plus one is formatted with at least two digits: "07.txt" gives "08.txt", "99.txt"
        /// gives "100.txt", and an empty or missing directory gives "01.txt".
        /// </summary>
        public static string GetUnusedFilePath(string directoryPath)
        {
            var files = BinarySerialLogFile.GetRecordingFilePaths(directoryPath);
            if (files.Length == 0)
            {
                return Path.Combine(directoryPath, "01.txt");
            }

            var lastFileName = Path.GetFileNameWithoutExtension(files.Last());
            if (!BinarySerialLogFile.TryParseRecordingFileName(lastFileName, out var lastFileValue))
            {
                // should not happen
                lastFileValue = 0;
            }

            var fileName = string.Format(
                CultureInfo.InvariantCulture,
                "{0:00}.txt",
                lastFileValue + 1);
            return Path.Combine(directoryPath, fileName);
        }

        /// <summary>
        /// A null or empty payload writes nothing. Each call creates the directory if needed and
        /// opens the file in append mode with read sharing, so readers can follow a growing file.
        /// Any exception is caught and discarded, so callers get no indication of failure.
        /// </summary>
        public static void Append(string filePath, DateTime timestamp, byte[] payload)
        {
            try
            {
                if (payload == null || payload.Length == 0)
                {
                    return;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(filePath));

                using (var fs = new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.Read))
                {
                    var tsStr = timestamp.ToString(BinarySerialLogFile.TimestampFormatString, CultureInfo.InvariantCulture);
                    // we can use ASCII here, because timestamp won't have localized chars
                    var tsBytes = Encoding.ASCII.GetBytes(tsStr);
                    fs.Write(tsBytes, 0, tsBytes.Length);
                    fs.WriteByte((byte)',');
                    fs.Write(payload, 0, payload.Length);
                    fs.WriteByte((byte)'\r');
                    fs.WriteByte((byte)'\n');
                }
            }
            catch
            {
                // failed
            }
        }

        public static void AppendAsciiComment(string filePath, string comment)
        {
            if (comment == null)
            {
                return;
            }

            var text = BinarySerialLogFile.CommentPrefix + comment;
            // Encoding.ASCII replaces non-ASCII characters with "?", so such characters read back
            // as "?" rather than as the placeholder.
            var bytes = Encoding.ASCII.GetBytes(text); // use ASCII!
            BinarySerialLogFile.Append(filePath, BinarySerialLogFile.CommentTimestamp, bytes);
        }

        /// <summary>
        /// Keeps only .txt files directly in the directory whose base name parses as a non-negative
        /// integer, using int.MinValue to mark the rest for removal. It sorts numerically, so
        /// "2.txt" comes before "10.txt", and a file such as "notes.txt" is dropped.
        /// </summary>
        public static string[] GetRecordingFilePaths(string directoryPath)
        {
            return Directory.Exists(directoryPath) == false ? new string[0] : Directory
                .GetFiles(directoryPath, "*.txt", System.IO.SearchOption.TopDirectoryOnly)
                .Select(path =>
                {
                    if (!BinarySerialLogFile.TryParseRecordingFileName(Path.GetFileNameWithoutExtension(path), out var i) || i < 0)
                    {
                        // invalid file name
                        i = int.MinValue;
                    }
                    return new KeyValuePair<int, string>(i, path);
                })
                .Where(kvp => kvp.Key != int.MinValue)
                .OrderBy(kvp => kvp.Key)
                .Select(kvp => kvp.Value)
                .ToArray();
        }

        #endregion
    }
}
