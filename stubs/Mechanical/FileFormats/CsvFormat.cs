// Stands in for Mechanical.FileFormats.CsvFormat of the outside library Mechanical.
using System;

namespace Mechanical.FileFormats
{
    /// <summary>
    /// The separators of a CSV file.
    /// </summary>
    public sealed class CsvFormat
    {
        /// <summary>Comma separated, double quotes, CRLF line ends (RFC 4180).</summary>
        public static readonly CsvFormat International = new CsvFormat(',', '"', "\r\n");

        public CsvFormat(char valueSeparator, char quote, string newLine)
        {
            if (valueSeparator == quote || valueSeparator == '\r' || valueSeparator == '\n' || quote == '\r' || quote == '\n')
                throw new ArgumentException("The separator, the quote and the line end must differ!");
            if (string.IsNullOrEmpty(newLine))
                throw new ArgumentNullException(nameof(newLine));

            this.ValueSeparator = valueSeparator;
            this.Quote = quote;
            this.NewLine = newLine;
        }

        public char ValueSeparator { get; }

        public char Quote { get; }

        /// <summary>The line end written; on reading, CRLF, LF and CR all end a record.</summary>
        public string NewLine { get; }
    }
}
