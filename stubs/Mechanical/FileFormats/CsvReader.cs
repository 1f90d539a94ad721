// Stands in for Mechanical.FileFormats.CsvReader of the outside library Mechanical.
using System;
using System.Collections.Generic;
using System.Text;
using Mechanical.Core;
using Mechanical.IO;

namespace Mechanical.FileFormats
{
    /// <summary>
    /// Reads a CSV file record by record. Quoted values may hold separators, line ends and doubled
    /// quotes.
    /// </summary>
    public sealed class CsvReader : IDisposable
    {
        private readonly ITextReader reader;
        private readonly CsvFormat format;
        private readonly List<Substring> record = new List<Substring>();
        private readonly StringBuilder value = new StringBuilder();

        public CsvReader(ITextReader reader, CsvFormat format)
        {
            this.reader = reader ?? throw new ArgumentNullException(nameof(reader));
            this.format = format ?? throw new ArgumentNullException(nameof(format));
        }

        /// <summary>
        /// The values of the record last read.
        /// </summary>
        public IReadOnlyList<Substring> Record => this.record;

        /// <summary>
        /// Reads the next record; false at the end of the file.
        /// </summary>
        public bool Read()
        {
            this.record.Clear();

            if (this.reader.Peek() < 0)
                return false;

            while (true)
            {
                bool lastValue = this.ReadValue();
                this.record.Add(new Substring(this.value.ToString()));
                if (lastValue)
                    return true;
            }
        }

        /// <summary>
        /// Reads one value into <see cref="value"/>; true if it ended the record.
        /// </summary>
        private bool ReadValue()
        {
            this.value.Clear();
            bool quoted = false;

            if (this.reader.Peek() == this.format.Quote)
            {
                this.reader.Read();
                quoted = true;
            }

            while (true)
            {
                int ch = this.reader.Read();
                if (ch < 0)
                {
                    if (quoted)
                        throw new FormatException("Unexpected end of file in a quoted value!");
                    return true;
                }

                if (quoted)
                {
                    if (ch == this.format.Quote)
                    {
                        if (this.reader.Peek() == this.format.Quote)
                        {
                            this.reader.Read();
                            this.value.Append((char)ch);
                        }
                        else
                        {
                            quoted = false;
                        }
                    }
                    else
                    {
                        this.value.Append((char)ch);
                    }
                }
                else if (ch == this.format.ValueSeparator)
                {
                    return false;
                }
                else if (ch == '\r')
                {
                    if (this.reader.Peek() == '\n')
                        this.reader.Read();
                    return true;
                }
                else if (ch == '\n')
                {
                    return true;
                }
                else
                {
                    this.value.Append((char)ch);
                }
            }
        }

        public void Dispose()
        {
            (this.reader as IDisposable)?.Dispose();
        }
    }
}
