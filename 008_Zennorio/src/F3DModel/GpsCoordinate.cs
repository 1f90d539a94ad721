/*
 * Holds a latitude and longitude pair as an immutable value and converts it to and from
 * invariant-culture text. The constructor does all range checking, so the parse methods build
 * through it and raise its exceptions. TryParseRoundTrip turns both parse failures and range
 * failures into false. ToString with no argument uses the RoundTrip form, which
 * ParseRoundTrip(string) reads back by splitting at the comma. Equality compares both doubles
 * exactly, and the operators and hash code follow it.
 */
namespace Zennorio.F3DModel
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;

    public readonly struct GpsCoordinate : IEquatable<GpsCoordinate>
    {
        public enum StringFormat
        {
            Display,
            DisplayFixedLength,
            RoundTrip
        }

        #region

        public GpsCoordinate(
            double latitude,
            double longitude)
        {
            // Rejects NaN and anything outside -90 to 90, with both ends accepted. Because
            // default(GpsCoordinate) skips this constructor, the default value is the point 0, 0.
            if (double.IsNaN(latitude) || latitude < -90.0 || latitude > 90.0)
            {
                throw new ArgumentOutOfRangeException("latitude", latitude, string.Format("Invalid latitude: {0}!", latitude));
            }

            // The longitude range is -180 to 180 inclusive, so 180 and -180 are both accepted and
            // are stored as different values.
            if (double.IsNaN(longitude) || longitude < -180.0 || longitude > 180.0)
            {
                throw new ArgumentOutOfRangeException("longitude", longitude, string.Format("Invalid longitude: {0}!", longitude));
            }

            Latitude = latitude;
            Longitude = longitude;
        }

        #endregion

        #region

        public double Latitude { get; }
        public double Longitude { get; }
        #endregion

        #region

        public string ToString(StringFormat format)
        {
            switch (format)
            {
                // Prints up to six decimals and drops trailing zeros, so 47.5, 8.25 prints as
                // "47.5, 8.25".
                case StringFormat.Display:
                    return string.Format(
                        CultureInfo.InvariantCulture,
                        "{0:0.######}, {1:0.######}",
                        Latitude, Longitude);

                // Always prints six decimals, so 47.5, 8.25 prints as "47.500000, 8.250000";
                // further digits are rounded away.
                case StringFormat.DisplayFixedLength:
                    return string.Format(
                        CultureInfo.InvariantCulture,
                        "{0:0.000000}, {1:0.000000}",
                        Latitude, Longitude);

                // G17 keeps enough digits to parse back to the same double. A comma with no space
                // follows the single-comma split in ParseRoundTrip.
                case StringFormat.RoundTrip:
                    return string.Format(
                        CultureInfo.InvariantCulture,
                        "{0:G17},{1:G17}",
                        Latitude, Longitude);

                // Reached only for values outside the enum's members, such as an integer cast to
                // StringFormat.
                default:
                    throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Unknown format: {0}!", format));
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Passing format which throws exception on null.")]
        public override string ToString()
        {
            return ToString(StringFormat.RoundTrip);
        }

        /// <summary>
        /// Produces the same G17 invariant text as the RoundTrip format, but as two separate
        /// strings; ParseRoundTrip(string, string) or TryParseRoundTrip reads them back.
        /// </summary>
        public void ToRoundTrip(out string latitude, out string longitude)
        {
            latitude = Latitude.ToString("G17", CultureInfo.InvariantCulture);
            longitude = Longitude.ToString("G17", CultureInfo.InvariantCulture);
        }

        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "Model.Geospatial.Common.Gps.ParseRoundtrip(System.String,System.String)", Justification = "Part of standard library template.")]
        public static GpsCoordinate ParseRoundTrip(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentException("Null or empty string!");
            }

            // Splits at the first comma. A Display string such as "47.5, 8.25" also parses,
            // because NumberStyles.Float allows the leading space.
            var index = str.IndexOf(',');
            if (index == -1)
            {
                throw new FormatException("Separator not found!");
            }

#pragma warning disable MaintainabilityRules // Replace one or more magic numbers '0, 1' around '0', '1' with a named constant.
            var latitude_str = str.Substring(0, index);
            var longitude_str = str.Substring(index + 1);
#pragma warning restore MaintainabilityRules

            return ParseRoundTrip(latitude_str, longitude_str);
        }

        public static GpsCoordinate ParseRoundTrip(string latitude, string longitude)
        {
            // Bad text makes double.Parse throw before any range check; a parsed value out of
            // range then throws ArgumentOutOfRangeException from the constructor.
            var lat = double.Parse(latitude, NumberStyles.Float, CultureInfo.InvariantCulture);
            var lon = double.Parse(longitude, NumberStyles.Float, CultureInfo.InvariantCulture);
            return new GpsCoordinate(lat, lon);
        }

        public static bool TryParseRoundTrip(string latitude, string longitude, out GpsCoordinate gps)
        {
            // On every false return the out value is default (0, 0), so callers must test the
            // result and not the coordinate.
            gps = default;

            if (!double.TryParse(latitude, NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                || !double.TryParse(longitude, NumberStyles.Float, CultureInfo.InvariantCulture, out var lon))
            {
                return false;
            }

            // Parsing can still yield NaN or out-of-range numbers, for example "91" or "NaN",
            // which the constructor rejects; the catch turns that into false.
            try
            {
                gps = new GpsCoordinate(lat, lon);
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region
        public bool Equals(GpsCoordinate other)
        {
            // Compares the doubles exactly with no tolerance, so 47.5 and 47.500000001 are
            // unequal.
            return Latitude.Equals(other.Latitude) && Longitude.Equals(other.Longitude);
        }
        public override bool Equals(object obj)
        {
            return obj is GpsCoordinate && Equals((GpsCoordinate)obj);
        }

        [SuppressMessage("Microsoft.Usage", "CA2301:Do not call overridable methods in constructors", MessageId = "CreateDefault", Justification = "Overrides in child-classes just change the magic value.")]
        public override int GetHashCode()
        {
            return HashCode.Combine(Latitude, Longitude);
        }

        public static bool operator ==(GpsCoordinate left, GpsCoordinate right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(GpsCoordinate left, GpsCoordinate right)
        {
            return !(left == right);
        }
        #endregion
    }
}
