/*
 * Converts timestamps to and from one fixed text format for project files: ISO-like, millisecond
 * precision, invariant culture. It also holds the setting-key names used for project metadata.
 * ToString writes every timestamp as UTC, and TryParseDateTime reads that same format back to UTC,
 * so the two are meant to be used as a pair.
 */
using System;
using System.Globalization;

namespace Zennorio.F3DModel
{
    internal static class ProjectUtils
    {
        private const string ProjectDateTimeFormat = @"yyyy-MM-dd'T'HH:mm:ss.fffK";

        /// <summary>
        /// Unspecified kind is rejected because converting to UTC would have to guess the offset;
        /// Local and Utc inputs both come out in UTC, so K writes "Z", e.g. "...T14:30:00.250Z".
        /// Ticks finer than a millisecond are dropped.
        /// </summary>
        public static string ToString( DateTime timestamp )
        {
            if ( timestamp.Kind == DateTimeKind.Unspecified )
                throw new ArgumentException( $"{nameof( DateTimeKind.Unspecified )} is not supported!" );

            return timestamp.ToUniversalTime().ToString( ProjectDateTimeFormat, CultureInfo.InvariantCulture );
        }

        /// <summary>
        /// Parsing is exact against the same format, and AdjustToUniversal returns the instant as
        /// UTC; any other layout fails and returns false.
        /// </summary>
        public static bool TryParseDateTime( string str, out DateTime result )
        {
            return DateTime.TryParseExact( str, ProjectDateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out result );
        }

        /// <summary>
        /// The constant values, not the member names, are the stored keys. Several differ from
        /// their names, e.g. AndroidLocationLatitude is stored as "LocationLatitude", so renaming
        /// those members is harmless while renaming the nameof ones changes the key.
        /// </summary>
        public static class SettingNames
        {
            public const string CreationDate =                  nameof( CreationDate );
            public const string AppVersionName =                "AppVersion";
            public const string FirstSaveTime =                 nameof( FirstSaveTime );
            public const string LastSaveTime =                  nameof( LastSaveTime );
            public const string ProjectId =                     nameof( ProjectId );
            public const string Notes =                         nameof( Notes ); //for user notes
            public const string AndroidLocationLatitude =       "LocationLatitude";
            public const string AndroidLocationLongitude =      "LocationLongitude";
            public const string AndroidLocationTimestamp =      "LocationTimestamp";
            public const string UserLocationLatitude =          nameof( UserLocationLatitude );
            public const string UserLocationLongitude =         nameof( UserLocationLongitude );
            public const string UserLocationTimestamp =         nameof( UserLocationTimestamp );
            public const string BatteryBoxLocationLatitude =    "DeviceLocationLatitude";
            public const string BatteryBoxLocationLongitude =   "DeviceLocationLongitude";
            public const string BatteryBoxLocationTimestamp =   "DeviceLocationTimestamp";
            public const string RefVelocity_UsingCustomValues = "UsingCustomValues";
            public const string MaxRefVelocity =                nameof( MaxRefVelocity );
            public const string MinRefVelocity =                nameof( MinRefVelocity );
            public const string MinRawLineVelocity =            "MinRawLineVelocityInMps";
        }
    }
}
