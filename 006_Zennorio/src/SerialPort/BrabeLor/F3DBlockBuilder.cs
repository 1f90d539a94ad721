/*
 * Collects timestamped serial-port lines, decoding each line's bytes into a string, and turns the
 * accumulated lines into F3DBlock measurements. Lines are parsed into F3DRawData on demand.
 * PopBlock keeps the parsable non-metadata readings, remaps them through a ChannelMixer, takes the
 * newest metadata and assigns the next measurement index. It then clears the buffer, optionally
 * keeping the last line for the next block. The query methods let a caller inspect the buffer
 * before popping, for example which box ids have been seen or whether a reading line is present.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace Zennorio.SerialPort.BrabeLor
{
    //*************************************************************************
    // Extract *String* from bytes, then *F3DRawData* from the strings
    // (for EACH LINE)
    //*************************************************************************

    //*************************************************************************
    public class F3DBlockBuilder
    {
        /// <summary>
        /// Code page 28591 is used whenever the constructor receives no encoding.
        /// </summary>
        public static readonly Encoding DefaultEncoding = Encoding.GetEncoding(28591);

        readonly List<SerialPortLine> _lines;
        readonly Encoding encoding;
        /// <summary>
        /// This is the index handed to the next popped block; it only grows, by one per PopBlock.
        /// </summary>
        int nextMeasurementIndex;

        //---------------------------------------------------------------------
        public F3DBlockBuilder(int initialMeasurementIndex, Encoding encoding = null)
        {
            // Zero is the smallest allowed starting index.
            if (initialMeasurementIndex <= -1)
            {
                throw new ArgumentOutOfRangeException($"Invalid MeasurementIndex: {initialMeasurementIndex}!");
            }

            this.nextMeasurementIndex = initialMeasurementIndex;
            this._lines = new List<SerialPortLine>();
            // Lines is a read-only view over _lines, so it reflects later adds and clears.
            this.Lines = new ReadOnlyCollection<SerialPortLine>(this._lines);
            this.encoding = encoding ?? DefaultEncoding;
        }

        public ReadOnlyCollection<SerialPortLine> Lines { get; }

        //---------------------------------------------------------------------
        public void Clear(bool keepLastLine)
        {
            // The last line is read before clearing so that it can be put back.
            var lastLine = this.Lines.LastOrDefault();

            this._lines.Clear();

            if (keepLastLine && lastLine != null)
            {
                this._lines.Add(lastLine);
            }
        }

        //---------------------------------------------------------------------
        public bool HasBoxId(int boxNum) =>
            this._lines
                .Any(l =>
                {
                    // Each call re-parses every buffered line, and a line that does not parse
                    // counts as no match.
                    var rawData = l.Parse();
                    return rawData != null && rawData.Value.BoxID == boxNum;
                });

        //---------------------------------------------------------------------
        public bool HasRepeatingBoxId()
        {
            // The scan stops at the first BoxID seen twice; unparsable lines are skipped.
            var boxIds = this._lines
                .Select(l => l.Parse())
                .Where(p => p != null)
                .Select(p => p.Value);

            var considered = new HashSet<int>();

            foreach (var item in boxIds)
            {
                if (!considered.Add(item.BoxID))
                {
                    return true;
                }
            }

            return false;
        }

        //---------------------------------------------------------------------
        public bool HasINLine() =>
            this.Lines.Any(l =>
            {
                var rawData = l.Parse();
                return rawData != null && !rawData.Value.IsXmlOrMetadataLine;
            });

        //---------------------------------------------------------------------
        public F3DMetadata? GetMetadata() =>
            this.Lines
                // Why reverse? Because 3DMove S8 error parameters should be considered part of the last measurement
                .Reverse()
                .Select(l => l.Parse()?.Metadata)
                .FirstOrDefault(m => m != null);
        //---------------------------------------------------------------------
        public void AddLine(DateTime timestamp, byte[] rawBytes)
        {
            // Bytes are decoded once, here. SerialPortLine rejects a timestamp of unspecified
            // kind, so such a line is never added.
            var line = this.encoding.GetString(rawBytes);
            this._lines.Add(new SerialPortLine(timestamp, rawBytes, line));
        }

        //---------------------------------------------------------------------
        public F3DBlock PopBlock(ChannelMixer channelMixer, int sensorCount, int? lastKnownVoltage, bool keepLastLine)
        {
            // An empty buffer throws; with keepLastLine and a single line, the block is built from
            // no readings at all.
            if (this.Lines.Count == 0)
            {
                throw new System.InvalidOperationException("Can not pop empty block");
            }

            // With keepLastLine the newest line is held back from the readings, and unparsable
            // lines are dropped.
            var allLines = this.Lines
                .Take(this.Lines.Count - (keepLastLine ? 1 : 0))
                .Select(l => l.Parse())
                .Where(pl => pl != null)
                .Select(pl => pl.Value)
                .ToArray();

            // Metadata is searched over every buffered line, newest first, including a line held
            // back by keepLastLine.
            var metadata = this.GetMetadata();

            var noXmlNorErrorLine = allLines
                .Where(pl => !pl.IsXmlOrMetadataLine)
                .ToArray();

            // An F3DRawData[] matches the IList<F3DRawData> overload, which flattens the id pairs
            // before remapping.
            var remapedReadings = channelMixer.ApplyMappings(noXmlNorErrorLine, sensorCount);

            // Metadata and readings must be read before Clear empties the buffer. The index is
            // consumed even when no reading survived.
            var currentMeasurementIndex = this.nextMeasurementIndex++;
            this.Clear(keepLastLine);

            // The remapped int list goes to the IList<int> constructor, so the block's time row is
            // already in virtual channel order.
            return new F3DBlock(remapedReadings, sensorCount, currentMeasurementIndex, metadata, lastKnownVoltage);
        }

        //---------------------------------------------------------------------
        public override string ToString()
        {
            var result = new StringBuilder();

            foreach (var line in this._lines)
            {
                result.Append(line.ToString());
                // Every line, the last one included, is followed by CRLF.
                result.Append("\r\n");
            }

            return result.ToString();
        }

        //***********************************************************************
        public class SerialPortLine
        {
            readonly string rawLine;

            /// <summary>
            /// The caller's byte array and the decoded string are stored as given.
            /// </summary>
            internal SerialPortLine(DateTime timestamp, byte[] bytes, string line)
            {
                if (timestamp.Kind == DateTimeKind.Unspecified)
                {
                    throw new ArgumentException("DateTimeKind.Unspecified is not supported!");
                }

                this.Timestamp = timestamp;
                this.RawBytes = bytes;
                this.rawLine = line;
            }

            public DateTime Timestamp { get; }

            public byte[] RawBytes { get; }

            public override string ToString() => this.rawLine;

            /// <summary>
            /// Parsing happens anew on each call; no result is cached.
            /// </summary>
            public F3DRawData? Parse() => F3DRawData.Parse(this.ToString());
        }
    }
}
