/*
 * Converts timestamps to and from one fixed invariant-culture text form with millisecond precision
 * and a zone designator, always writing UTC. It also lists the setting names used for project
 * metadata, locations and reference velocities.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

#nullable enable

namespace Zennorio.F3DModel
{
    public static class ProjectUtils
    {
        /// <summary>
        /// The K specifier writes "Z" for the UTC values ToString produces. The fraction has
        /// exactly three digits, so sub-millisecond ticks are dropped.
        /// </summary>
        private const string ProjectDateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fffK";

        /// <summary>
        /// Unspecified kind is rejected because ToUniversalTime would treat it as local time; Local
        /// values are shifted to UTC before formatting.
        /// </summary>
        public static string ToString(DateTime timestamp)
        {
            if (timestamp.Kind == DateTimeKind.Unspecified)
                throw new ArgumentException("DateTimeKind.Unspecified is not supported!");

            return timestamp.ToUniversalTime().ToString(
                format: ProjectDateTimeFormat,
                provider: CultureInfo.InvariantCulture
                );
        }

        /// <summary>
        /// The text must match the format exactly, including the three fraction digits.
        /// AdjustToUniversal returns the result as UTC, and a mismatch or null input returns false.
        /// </summary>
        public static bool TryParseDateTime(string str, out DateTime result)
        {
            return DateTime.TryParseExact(
                str,
                format: ProjectDateTimeFormat,
                provider: CultureInfo.InvariantCulture,
                style: DateTimeStyles.AdjustToUniversal,
                result: out result
                );
        }

        /// <summary>
        /// The string values are the stored keys and may differ from the constant names; for
        /// example, BatteryBoxLocationLatitude is stored as "DeviceLocationLatitude".
        /// </summary>
        public static class SettingNames
        {
            public const string CreationDate = nameof(CreationDate);
            public const string AppVersionName = "AppVersion";
            public const string FirstSaveTime = nameof(FirstSaveTime);
            public const string LastSaveTime = nameof(LastSaveTime);
            public const string ProjectId = nameof(ProjectId);
            public const string Notes = nameof(Notes);

            public const string AndroidLocationLatitude = "LocationLatitude";
            public const string AndroidLocationLongitude = "LocationLongitude";
            public const string AndroidLocationTimestamp = "LocationTimestamp";

            public const string UserLocationLatitude = nameof(UserLocationLatitude);
            public const string UserLocationLongitude = nameof(UserLocationLongitude);
            public const string UserLocationTimestamp = nameof(UserLocationTimestamp);

            public const string BatteryBoxLocationLatitude = "DeviceLocationLatitude";
            public const string BatteryBoxLocationLongitude = "DeviceLocationLongitude";
            public const string BatteryBoxLocationTimestamp = "DeviceLocationTimestamp";

            public const string RefVelocity_UsingCustomValues = "UsingCustomValues";
            public const string MaxRefVelocity = nameof(MaxRefVelocity);
            public const string MinRefVelocity = nameof(MinRefVelocity);
            public const string MinRawLineVelocity = "MinRawLineVelocityInMps";
        }
    }
}
