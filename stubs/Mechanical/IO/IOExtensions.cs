// Stands in for the stream and reader helpers of Mechanical.IO in the outside library Mechanical.
using System;
using System.IO;
using System.Text;

namespace Mechanical.IO
{
    public static class IOExtensions
    {
        /// <summary>
        /// A writer of text into the stream. Disposing the writer flushes it but leaves the stream open.
        /// </summary>
        public static TextWriter ToTextWriter(this Stream stream, Encoding encoding, string newLine)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            return new StreamWriter(stream, encoding ?? Encoding.UTF8, 4096, leaveOpen: true) { NewLine = newLine ?? Environment.NewLine };
        }

        /// <summary>
        /// The reader as an <see cref="ITextReader"/>; disposing that disposes the reader.
        /// </summary>
        public static ITextReader ToTextReader(this TextReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));

            return new TextReaderWrapper(reader);
        }

        private sealed class TextReaderWrapper : ITextReader, IDisposable
        {
            private readonly TextReader reader;

            internal TextReaderWrapper(TextReader reader)
            {
                this.reader = reader;
            }

            public int Peek() => this.reader.Peek();

            public int Read() => this.reader.Read();

            public void Dispose() => this.reader.Dispose();
        }
    }
}
