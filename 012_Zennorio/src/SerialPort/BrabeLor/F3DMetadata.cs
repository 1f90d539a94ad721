/*
 * Parses the device's status lines, in either the marked comma form or the tagged XML form, into
 * an immutable value whose battery, position and time are each optional. Both parsers place the
 * raw texts into a four-slot array by field position and pass it to TryCreate. TryCreate checks
 * each non-empty field and either builds the value or returns false with an error message. Fields
 * that are empty or missing stay null.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Zennorio.F3DModel;

namespace Zennorio.SerialPort.BrabeLor
{
    //*************************************************************************
    /// <summary>
    /// Device state sent between time lines. It has four fields: f1 battery charge in decivolts,
    /// f2 GPS latitude and f3 GPS longitude in degrees, f4 GPS time (UTC, ISO 8601). The device
    /// sends them as a marked line "&gt;&gt;&gt;86,47.4979,19.0402,2024-05-01T10:00:00Z" (fields
    /// in order, empty or left out when unknown) or as XML "&lt;f1&gt;86&lt;/f1&gt;&lt;f2&gt;...".
    /// </summary>
    public struct F3DMetadata
    {
        const string LineStartMarker = ">>>";
        const int FieldCount = 4;
        /// <summary>
        /// The backreference requires the closing tag to carry the same number as the opening one;
        /// a value cannot contain '&lt;'.
        /// </summary>
        static readonly Regex XmlFieldRegex = new Regex(@"<f([1-4])>([^<]*)</f\1>", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        //---------------------------------------------------------------------
        public F3DMetadata(int? battery, GpsCoordinate? gpsPosition, DateTime? gpsTimestamp)
        {
            this.Battery = battery;
            this.GpsPosition = gpsPosition;
            this.GpsTimestamp = gpsTimestamp;
        }

        /// <summary>
        /// Battery charge in decivolts (86 is 8.6 V).
        /// </summary>
        public int? Battery { get; }

        public GpsCoordinate? GpsPosition { get; }

        public DateTime? GpsTimestamp { get; }

        //---------------------------------------------------------------------
        public static bool HasLineStartMarker(string line) =>
            line != null && line.TrimStart().StartsWith(LineStartMarker, StringComparison.Ordinal);

        //---------------------------------------------------------------------
        public static bool TryParse(string line, out F3DMetadata metadata, out string error)
        {
            // On every failure path the out value is the default struct.
            metadata = default(F3DMetadata);
            if (!HasLineStartMarker(line))
            {
                error = "Missing line start marker!";
                return false;
            }

            // Trimming before skipping the marker matches HasLineStartMarker, which accepts
            // leading whitespace.
            var text = line.Trim().Substring(LineStartMarker.Length);
            var parts = text.Split(',');
            // Fewer than four parts is allowed and more is rejected; a marker followed only by
            // whitespace is rejected.
            if (text.Trim().Length == 0 || parts.Length > FieldCount)
            {
                error = "Invalid field count: " + line;
                return false;
            }

            var fields = new string[FieldCount];
            // Slots not filled by the line stay null, and IsEmpty treats them as empty.
            Array.Copy(parts, fields, parts.Length);
            return TryCreate(fields, out metadata, out error);
        }

        //---------------------------------------------------------------------
        public static bool TryParseXml(string line, out F3DMetadata metadata, out string error)
        {
            metadata = default(F3DMetadata);
            var matches = (line == null) ? null : XmlFieldRegex.Matches(line);
            if (matches == null || matches.Count == 0)
            {
                error = "No metadata fields!";
                return false;
            }

            var fields = new string[FieldCount];
            foreach (Match match in matches)
            {
                // Group 1 is 1 to 4, so the index is 0 to 3; a repeated tag overwrites the earlier
                // value, so the last one wins.
                fields[int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) - 1] = match.Groups[2].Value;
            }

            return TryCreate(fields, out metadata, out error);
        }

        //---------------------------------------------------------------------
        static bool TryCreate(string[] fields, out F3DMetadata metadata, out string error)
        {
            metadata = default(F3DMetadata);
            int? battery = null;
            double? latitude = null, longitude = null;
            DateTime? gpsTimestamp = null;

            if (!IsEmpty(fields[0]))
            {
                // NumberStyles.None accepts digits only, so "8.6" or "-5" fail; surrounding
                // whitespace is trimmed first.
                if (!int.TryParse(fields[0].Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out var value))
                {
                    error = "Invalid battery: " + fields[0];
                    return false;
                }
                battery = value;
            }

            // Latitude and longitude come as a pair: if either is present, both must parse.
            // Example: ">>>86,47.5" leaves fields[2] null, whose parse fails, so the line is
            // rejected. NaN is tested explicitly because range comparisons with NaN are all false.
            if (!IsEmpty(fields[1]) || !IsEmpty(fields[2]))
            {
                if (!double.TryParse(fields[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                    || !double.TryParse(fields[2], NumberStyles.Float, CultureInfo.InvariantCulture, out var lon)
                    || double.IsNaN(lat) || lat < -90.0 || lat > 90.0
                    || double.IsNaN(lon) || lon < -180.0 || lon > 180.0)
                {
                    error = "Invalid GPS position: " + fields[1] + ", " + fields[2];
                    return false;
                }
                latitude = lat;
                longitude = lon;
            }

            if (!IsEmpty(fields[3]))
            {
                // A time without a zone is taken as UTC, and a time with an offset is converted to
                // UTC, so "+02:00" moves it back two hours.
                if (!DateTime.TryParse(fields[3].Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var time))
                {
                    error = "Invalid GPS time: " + fields[3];
                    return false;
                }
                gpsTimestamp = time;
            }

            // longitude always has a value here, because it is set together with latitude.
            var position = (latitude.HasValue) ? new GpsCoordinate(latitude.Value, longitude.Value) : (GpsCoordinate?)null;
            metadata = new F3DMetadata(battery, position, gpsTimestamp);
            error = null;
            return true;
        }

        /// <summary>
        /// Whitespace-only text counts as a missing field.
        /// </summary>
        static bool IsEmpty(string field) => string.IsNullOrWhiteSpace(field);
    }
}
