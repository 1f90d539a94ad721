// Stands in for Mechanical.FileFormats.CsvWriter of the outside library Mechanical.
using System;
using System.IO;

namespace Mechanical.FileFormats
{
    /// <summary>
    /// Writes a CSV file value by value. Values holding a separator, a quote, a line end or
    /// leading or trailing white space are quoted.
    /// </summary>
    public sealed class CsvWriter : IDisposable
    {
        private readonly TextWriter writer;
        private readonly CsvFormat format;
        private bool isFirstValueOfLine = true;

        public CsvWriter(TextWriter writer, CsvFormat format)
        {
            this.writer = writer ?? throw new ArgumentNullException(nameof(writer));
            this.format = format ?? throw new ArgumentNullException(nameof(format));
        }

        /// <summary>
        /// Writes an empty value.
        /// </summary>
        public void Write()
        {
            this.Write(string.Empty);
        }

        public void Write(string value)
        {
            if (!this.isFirstValueOfLine)
                this.writer.Write(this.format.ValueSeparator);
            this.isFirstValueOfLine = false;

            value = value ?? string.Empty;
            if (this.NeedsQuotes(value))
            {
                string quote = this.format.Quote.ToString();
                this.writer.Write(quote);
                this.writer.Write(value.Replace(quote, quote + quote));
                this.writer.Write(quote);
            }
            else
            {
                this.writer.Write(value);
            }
        }

        /// <summary>
        /// Ends the record.
        /// </summary>
        public void WriteLine()
        {
            this.writer.Write(this.format.NewLine);
            this.isFirstValueOfLine = true;
        }

        private bool NeedsQuotes(string value)
        {
            if (value.Length == 0)
                return false;

            return value.IndexOf(this.format.ValueSeparator) >= 0
                || value.IndexOf(this.format.Quote) >= 0
                || value.IndexOf('\r') >= 0
                || value.IndexOf('\n') >= 0
                || char.IsWhiteSpace(value[0])
                || char.IsWhiteSpace(value[value.Length - 1]);
        }

        public void Dispose()
        {
            this.writer.Flush();
            this.writer.Dispose();
        }
    }
}
