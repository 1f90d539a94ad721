/*
 * Holds a project's analysis options, which are a sensor parameter set plus three integer
 * thresholds. The constructor validates them once and exposes them read-only. They move through
 * two stores: SaveToSettings and LoadFrom write and read a SettingObject under the SettingKey
 * names, while SaveToOptionsAdvancedDefaults and LoadFromOptionsAdvancedDefaults keep last-used
 * values at IApplicationSettings paths. The last-used loader falls back through older paths and
 * then to built-in defaults, and it may write to the settings while doing so. Both loaders end in
 * the constructor, so stored values out of range throw rather than produce an instance.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using System;

#nullable enable

namespace Zennorio.F3DModel
{
    public class ProjectOptions
    {
        /// <summary>
        /// Accepted ranges are autoFilterLimit 0 or more, minGoodRowCount 1 or more and
        /// relTimeErrorThreshold 1 to 99; anything else throws ArgumentOutOfRangeException. A null
        /// sensors is only detected after these range checks.
        /// </summary>
        public ProjectOptions(
            SensorParameters sensors,
            int autoFilterLimit = Default.AutoFilterLimit,
            int minGoodRowCount = Default.MinGoodRowCount,
            int relTimeErrorThreshold = Default.RelTimeErrorThreshold
            )
        {
            if (autoFilterLimit < 0)
                throw new ArgumentOutOfRangeException(nameof(autoFilterLimit));
            if (minGoodRowCount <= 0)
                throw new ArgumentOutOfRangeException(nameof(minGoodRowCount));
            if (relTimeErrorThreshold <= 0 || relTimeErrorThreshold >= 100)
                throw new ArgumentOutOfRangeException(nameof(relTimeErrorThreshold));

            Sensors = sensors ?? throw new ArgumentNullException(nameof(sensors));
            AutoFilterLimit = autoFilterLimit;
            MinGoodRowCount = minGoodRowCount;
            RelTimeErrorThreshold = relTimeErrorThreshold;
        }

        public SensorParameters Sensors { get; }

        public int AutoFilterLimit { get; }

        public int MinGoodRowCount { get; }

        public int RelTimeErrorThreshold { get; }

        /// <summary>
        /// Chosen from the sensor parameter set: 28 when Sensors equals SensorParameters.Concrete,
        /// and 35 otherwise, which covers Normal, Long and any other set.
        /// </summary>
        public int InvalidMeasurementLimit
        {
            get
            {
                if (Sensors == SensorParameters.Normal || Sensors == SensorParameters.Long)
                    return 35;

                if (Sensors == SensorParameters.Concrete)
                    return 28;

                return 35;
            }
        }

        /// <summary>
        /// Writes the sensors as a nested object followed by the three thresholds; LoadFrom reads
        /// back exactly these keys, so the two methods must change together.
        /// </summary>
        public SettingObject SaveToSettings()
        {
            var obj = new SettingObject();

            obj.Add(SettingKey.Sensors, Sensors.SaveToSettings());
            obj.AddValue(SettingKey.AutoFilterLimit).Write(AutoFilterLimit);
            obj.AddValue(SettingKey.MinGoodRowCount).Write(MinGoodRowCount);
            obj.AddValue(SettingKey.RelTimeErrorThreshold).Write(RelTimeErrorThreshold);

            return obj;
        }

        /// <summary>
        /// Values are passed to the constructor by name, so a stored value outside the
        /// constructor's ranges throws instead of loading.
        /// </summary>
        public static ProjectOptions LoadFrom(SettingObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));

            var sensors = SensorParameters.LoadFrom(obj.GetObject(SettingKey.Sensors));
            var autoFilterLimit = SensorParameters.ReadInt32(obj, SettingKey.AutoFilterLimit);
            var minGoodRowCount = SensorParameters.ReadInt32(obj, SettingKey.MinGoodRowCount);
            var relTimeErrorThreshold = SensorParameters.ReadInt32(obj, SettingKey.RelTimeErrorThreshold);

            return new ProjectOptions(sensors,
                                      autoFilterLimit: autoFilterLimit,
                                      minGoodRowCount: minGoodRowCount,
                                      relTimeErrorThreshold: relTimeErrorThreshold
                                      );
        }

        /// <summary>
        /// Key names inside the SettingObject; the nameof constants make each key equal its
        /// property name, for example "AutoFilterLimit".
        /// </summary>
        private static class SettingKey
        {
            internal const string Sensors = "Sensors";
            internal const string ZeroLimit = "ZeroLimit";
            internal const string AutoFilterLimit = nameof(AutoFilterLimit);
            internal const string MinGoodRowCount = nameof(MinGoodRowCount);
            internal const string RelTimeErrorThreshold = nameof(RelTimeErrorThreshold);
        }

        /// <summary>
        /// Constructor defaults, and also the last fallback in LoadFromOptionsAdvancedDefaults when
        /// no stored value is found.
        /// </summary>
        public static class Default
        {
            public const int AutoFilterLimit = 20;
            public const int MinGoodRowCount = 3;
            public const int RelTimeErrorThreshold = 5;
        }

        #region Last used defaults

        /// <summary>
        /// Names are appended with no separator, so AutoFilterLimit is stored at
        /// "/LastUsedData/AppOptionsWindow/DefaultAutoFilterLimit".
        /// </summary>
        private const string OptionsDefaultsPathBase = "/LastUsedData/AppOptionsWindow/Default";

        public void SaveToOptionsAdvancedDefaults(IApplicationSettings appSettings)
        {
            if (appSettings == null)
                throw new ArgumentNullException(nameof(appSettings));

            appSettings.Write(OptionsDefaultsPathBase + nameof(AutoFilterLimit), AutoFilterLimit);
            appSettings.Write(OptionsDefaultsPathBase + nameof(MinGoodRowCount), MinGoodRowCount);
            appSettings.Write(OptionsDefaultsPathBase + nameof(RelTimeErrorThreshold), RelTimeErrorThreshold);

            // Sensor values go one level deeper, for example
            // "/LastUsedData/AppOptionsWindow/DefaultSensors/MinT0", the same prefix the loader
            // builds from nameof(Sensors). The velocity key is "MaxVelocity" while its value comes
            // from MaxVelocityMps.
            var prefix = OptionsDefaultsPathBase + "Sensors/";

            appSettings.Write(prefix + nameof(Sensors.MinT0), Sensors.MinT0);
            appSettings.Write(prefix + nameof(Sensors.MaxT0), Sensors.MaxT0);
            appSettings.Write(prefix + "MaxVelocity", Sensors.MaxVelocityMps);
        }

        /// <summary>
        /// Rebuilds options from last-used settings. For each value it takes the first path that
        /// holds a value of the expected type, then tries older locations, then a built-in default.
        /// </summary>
        public static ProjectOptions LoadFromOptionsAdvancedDefaults(IApplicationSettings appSettings)
        {
            if (appSettings == null)
                throw new ArgumentNullException(nameof(appSettings));

            // Lookup order is the current options-window key, then the older row-based key, then
            // Default; a key holding a value of another type counts as absent.
            int autoFilterLimit =
                TryReadInt32(appSettings, OptionsDefaultsPathBase + nameof(AutoFilterLimit))
                    ?? TryReadInt32(appSettings, "/LastUsedData/RowBasedTimeContent/" + nameof(AutoFilterLimit))
                    ?? Default.AutoFilterLimit;

            int minGoodRowCount =
                TryReadInt32(appSettings, OptionsDefaultsPathBase + nameof(MinGoodRowCount))
                    ?? TryReadInt32(appSettings, "/LastUsedData/RowBasedTimeContent/" + nameof(MinGoodRowCount))
                    ?? Default.MinGoodRowCount;

            // Unlike the two values above, the threshold's legacy fallback lives under TimeContent
            // rather than RowBasedTimeContent.
            int relTimeErrorThreshold =
                TryReadInt32(appSettings, OptionsDefaultsPathBase + nameof(RelTimeErrorThreshold))
                    ?? TryReadInt32(appSettings, "/LastUsedData/TimeContent/" + nameof(RelTimeErrorThreshold))
                    ?? Default.RelTimeErrorThreshold;

            // Must run before the T0 reads below, because it may reset the legacy T0Min value and
            // it picks the legacy paths and velocity from the last stored mode.
            LoadOldSensorTypePaths(
                appSettings, out var oldMinT0Path, out var oldMaxT0Path, out var oldMaxVelocity
                );

            var prefix = OptionsDefaultsPathBase + nameof(Sensors) + "/";

            // The current key is read only as Int and the legacy keys only as Double. When the
            // mode-specific path is the Normal one, the third lookup repeats the second.
            double minT0 =
                TryReadInt32(appSettings, prefix + nameof(SensorParameters.MinT0))
                    ?? TryReadDouble(appSettings, oldMinT0Path)
                    ?? TryReadDouble(appSettings, "/LastUsedData/TimeContent/T0Min")
                    ?? SensorParameters.Normal.MinT0;

            double maxT0 =
                TryReadInt32(appSettings, prefix + nameof(SensorParameters.MaxT0))
                    ?? TryReadDouble(appSettings, oldMaxT0Path)
                    ?? TryReadDouble(appSettings, "/LastUsedData/TimeContent/T0Max")
                    ?? SensorParameters.Normal.MaxT0;

            // The legacy velocity is not read from any settings path; when the current key is
            // missing, it is the MaxVelocityMps of the sensor set picked from the last mode.
            double maxVelocity =
                TryReadInt32(appSettings, prefix + "MaxVelocity")
                    ?? oldMaxVelocity;

            // Math.Round rounds half to even here, so a stored 12.5 becomes 12 and 13.5 becomes
            // 14.
            return new ProjectOptions(
                new SensorParameters(
                    minT0: (int) Math.Round(minT0),
                    maxT0: (int) Math.Round(maxT0),
                    maxVelocity: (int) Math.Round(maxVelocity)
                    ),
                autoFilterLimit: autoFilterLimit,
                minGoodRowCount: minGoodRowCount,
                relTimeErrorThreshold: relTimeErrorThreshold
                );
        }

        /// <summary>
        /// Maps the last stored calculation mode to the legacy T0 paths and the velocity of that
        /// sensor set. A missing mode reads as -1, and like any unrecognised mode it falls back to
        /// the Normal paths and velocity.
        /// </summary>
        private static void LoadOldSensorTypePaths(
            IApplicationSettings appSettings,
            out string mintT0Path,
            out string maxT0Path,
            out double maxVelocityMps
            )
        {
            // This has a side effect: it may overwrite the stored legacy T0Min before the caller
            // reads it.
            ResetT0MinIfNecessary(appSettings);

            var lastMode = TryReadInt32(appSettings, "/LastUsedData/TimeContent/Mode") ?? -1;

            switch (lastMode)
            {
                case (int) CalculationSettings.D_Normal:
                    mintT0Path = "/LastUsedData/TimeContent/T0Min";
                    maxT0Path = "/LastUsedData/TimeContent/T0Max";
                    maxVelocityMps = SensorParameters.Normal.MaxVelocityMps;
                    return;
                case (int) CalculationSettings.D_Long:
                    mintT0Path = "/LastUsedData/TimeContent/lmT0Min";
                    maxT0Path = "/LastUsedData/TimeContent/lmT0Max";
                    maxVelocityMps = SensorParameters.Long.MaxVelocityMps;
                    return;
                case (int) CalculationSettings.D_Concrete:
                    mintT0Path = "/LastUsedData/TimeContent/cmT0Min";
                    maxT0Path = "/LastUsedData/TimeContent/cmT0Max";
                    maxVelocityMps = SensorParameters.Concrete.MaxVelocityMps;
                    return;
                default:
                    mintT0Path = "/LastUsedData/TimeContent/T0Min";
                    maxT0Path = "/LastUsedData/TimeContent/T0Max";
                    maxVelocityMps = SensorParameters.Normal.MaxVelocityMps;
                    return;
            }
        }

        /// <summary>
        /// The reset runs once. The flag defaults to true when absent, so the first call writes
        /// Normal.MinT0 into the legacy T0Min key and then stores false, and later calls leave that
        /// key alone.
        /// </summary>
        private static void ResetT0MinIfNecessary(IApplicationSettings appSettings)
        {
            if (appSettings.ReadBoolean(
                    "/LastUsedData/TimeContent/T0Min_ResetRequired",
                    defaultValue: true
                    ))
            {
                appSettings["/LastUsedData/TimeContent/T0Min"].Write(SensorParameters.Normal.MinT0);
                appSettings["/LastUsedData/TimeContent/T0Min_ResetRequired"].Write(false);
            }
        }

        /// <summary>
        /// Returns null when the path is absent or holds a value of another type; a Double stored
        /// there is not converted.
        /// </summary>
        private static int? TryReadInt32(IApplicationSettings appSettings, string path)
        {
            var value = appSettings.FindValue(path, throwIfNotFound: false);

            if (value?.ValueType != SettingValueType.Int)
                return default;
            
            return value.ReadInt32();
        }

        /// <summary>
        /// Same lookup as TryReadInt32 but accepts only Double values, so an Int stored at a legacy
        /// path is ignored.
        /// </summary>
        private static double? TryReadDouble(IApplicationSettings appSettings, string path)
        {
            var value = appSettings.FindValue(path, throwIfNotFound: false);

            if (value?.ValueType != SettingValueType.Double)
                return default;

            return value.ReadDouble();
        }

        #endregion
    }
}
