namespace Zennorio.SerialPort.BrabeLor
{
    //*************************************************************************
    /// <summary>
    /// One parsed device line: either a time line of one black box, or a metadata line.
    /// </summary>
    public struct F3DRawData
    {
        //---------------------------------------------------------------------
        F3DRawData(int boxID, int rawMicroseconds1, int rawMicroseconds2, F3DMetadata? metadata)
        {
            this.BoxID = boxID;
            this.RawMicroseconds1 = rawMicroseconds1;
            this.RawMicroseconds2 = rawMicroseconds2;
            this.Metadata = metadata;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Returns null for a line that is neither a time line nor a metadata line.
        /// </summary>
        public static F3DRawData? Parse(string line)
        {
            if (F3D_IN_LineParser.TryParse(line, out var result))
            {
                return new F3DRawData(result.BoxId, result.RawMicroseconds1, result.RawMicroseconds2, null);
            }

            F3DMetadata metadata;
            var isMetadata = F3DMetadata.HasLineStartMarker(line)
                ? F3DMetadata.TryParse(line, out metadata, out _)
                : F3DMetadata.TryParseXml(line, out metadata, out _);
            if (isMetadata)
            {
                return new F3DRawData(-1, -1, -1, metadata);
            }

            return null;
        }

        /// <summary>
        /// 0-based black box number; -1 for a metadata line.
        /// </summary>
        public int BoxID { get; }

        /// <summary>
        /// 1-based channel id of the box's first sensor.
        /// </summary>
        public int ID1 => this.BoxID * 2 + 1;

        /// <summary>
        /// 1-based channel id of the box's second sensor.
        /// </summary>
        public int ID2 => this.BoxID * 2 + 2;

        public int RawMicroseconds1 { get; }

        public int RawMicroseconds2 { get; }

        public F3DMetadata? Metadata { get; }

        public bool IsXmlOrMetadataLine => this.Metadata != null;
    }
}
