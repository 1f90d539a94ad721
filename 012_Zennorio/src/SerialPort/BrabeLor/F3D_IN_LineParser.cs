using System.Globalization;
using System.Text.RegularExpressions;

namespace Zennorio.SerialPort.BrabeLor
{
    //*************************************************************************
    /// <summary>
    /// Parses the device's time lines "IN dd nnnnn nnnnn": dd is the black box number (01, 02,
    /// ...), followed by the times of the box's two sensors in microseconds (4 or 5 digits). The
    /// sensor that was hit reports 0.
    /// </summary>
    public static class F3D_IN_LineParser
    {
        static readonly Regex INLineRegex = new Regex(@"^\s*IN (\d\d) (\d{4,5}) (\d{4,5})\s*$", RegexOptions.Compiled);

        //---------------------------------------------------------------------
        public struct Result
        {
            internal Result(int boxId, int rawMicroseconds1, int rawMicroseconds2)
            {
                this.BoxId = boxId;
                this.RawMicroseconds1 = rawMicroseconds1;
                this.RawMicroseconds2 = rawMicroseconds2;
            }

            /// <summary>
            /// 0-based: "IN 01" is box 0, which holds sensors 1 and 2.
            /// </summary>
            public int BoxId { get; }

            public int RawMicroseconds1 { get; }

            public int RawMicroseconds2 { get; }
        }

        //---------------------------------------------------------------------
        public static bool TryParse(string line, out Result result)
        {
            result = default(Result);

            var match = (line == null) ? null : INLineRegex.Match(line);
            if (match == null || !match.Success)
            {
                return false;
            }

            var boxNumber = int.Parse(match.Groups[1].Value, NumberStyles.None, CultureInfo.InvariantCulture);
            // "IN 00" is no box: the device sends it when it did not recognize the last click
            // sequence.
            if (boxNumber == 0)
            {
                return false;
            }

            result = new Result(
                boxNumber - 1,
                int.Parse(match.Groups[2].Value, NumberStyles.None, CultureInfo.InvariantCulture),
                int.Parse(match.Groups[3].Value, NumberStyles.None, CultureInfo.InvariantCulture));
            return true;
        }
    }
}
