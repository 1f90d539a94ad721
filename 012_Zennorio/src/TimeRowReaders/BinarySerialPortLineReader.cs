/*
 * Pulls bytes from an ISerialDataReader into a fixed 1024-byte buffer and returns one line per
 * Read call, as both its raw bytes and its decoded string. Read first looks for a CR or LF byte. A
 * break run at index 0 is discarded, so blank lines are skipped. A break found later ends a line,
 * which is cut out together with its run. With no break, more bytes are read into the free tail of
 * the buffer.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Zennorio.TimeRowReaders
{
    internal class BinarySerialPortLineReader
    {
        private readonly byte[] EmptyBuffer = new byte[0];
        private readonly ISerialDataReader serialReader;
        private readonly byte[] buffer = new byte[1024];
        private readonly Encoding encoding;
        /// <summary>
        /// Number of valid bytes; they always start at index 0 of buffer.
        /// </summary>
        private int bufferSize;

        internal BinarySerialPortLineReader(ISerialDataReader serialDataReader, Encoding encoding)
        {
            serialReader = serialDataReader ?? throw new ArgumentNullException("serialDataReader");
            this.encoding = encoding ?? throw new ArgumentNullException("encoding");
        }

        public void Read(out KeyValuePair<string, byte[]> data)
        {
            int newLineStartIndex, newLineCount;
            while (true)
            {
                // Example: the buffer holds "\r\nAB\r\nC" (7 bytes). The run at index 0 (2 bytes)
                // is dropped, leaving "AB\r\nC". Next a run is found at index 2, so "AB" is
                // returned and "C" stays, with bufferSize 1.
                if (TryFindNewLine(out newLineStartIndex, out newLineCount))
                {
                    if (newLineStartIndex != 0)
                        break;

                    RemoveLeadingBytes(newLineCount);
                }
                else
                {
                    var numBytesRead = serialReader.Read(buffer, bufferSize, buffer.Length - bufferSize);
                    bufferSize += numBytesRead;
                    // A zero-byte read ends the call with an empty string and an empty array
                    // instead of waiting.
                    if (numBytesRead == 0)
                    {
                        data = new KeyValuePair<string, byte[]>(string.Empty, EmptyBuffer);
                        return;
                    }
                }
            }

            var bytes = RemoveLine(newLineStartIndex, newLineCount);
            var str = encoding.GetString(bytes);
            data = new KeyValuePair<string, byte[]>(str, bytes);
        }

        private void RemoveLeadingBytes(int numBytesToRemove)
        {
            Buffer.BlockCopy(buffer, numBytesToRemove, buffer, 0, bufferSize - numBytesToRemove);
            bufferSize -= numBytesToRemove;
        }

        private bool TryFindNewLine(out int startIndex, out int count)
        {
            startIndex = IndexOfNewLine();
            if (startIndex == -1)
            {
                count = 0;
                return false;
            }

            count = 0;
            // Counts the whole run of consecutive CR/LF bytes, so "\r\n" ends a line only once. If
            // a run is split across reads, its tail later sits at index 0 and is dropped there.
            while (startIndex + count < bufferSize && IsNewLine(buffer[startIndex + count]))
                count++;

            return true;
        }

        private static bool IsNewLine(byte value)
        {
            // Bytes 10 and 13 are the ASCII line feed and carriage return.
            return value == 10 || value == 13;
        }

        private int IndexOfNewLine()
        {
            for (int i = 0; i < bufferSize; ++i)
            {
                if (IsNewLine(buffer[i]))
                    return i;
            }

            return -1;
        }

        private byte[] RemoveLine(int newLineStartIndex, int newLineCount)
        {
            var numBytesToCopy = newLineStartIndex;
            var result = new byte[numBytesToCopy];
            Buffer.BlockCopy(buffer, 0, result, 0, numBytesToCopy);

            var numBytesToDrop = newLineStartIndex + newLineCount;
            RemoveLeadingBytes(numBytesToDrop);

            return result;
        }
    }
}
