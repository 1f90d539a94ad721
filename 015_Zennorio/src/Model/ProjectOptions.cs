/*
 * Holds validated project options (sensor parameters plus three integer limits) and moves them
 * between the constructor, a SettingObject (SaveToSettings/LoadFrom) and default entries in the
 * application settings (SaveToOptionsAdvancedDefaults/LoadFromOptionsAdvancedDefaults). Every load
 * path ends in the constructor, so its range checks also apply to stored data. Loading the
 * defaults reads each value from the newer path first, then from legacy paths chosen by a stored
 * mode, then from built-in constants. It may also write back a one-time reset of a legacy value.
 */
using System;
using Zennorio.ArborSonic3D.Utils.IO.Settings;

namespace Zennorio.Model
{
    public class ProjectOptions
    {

        /// <summary>
        /// Accepted ranges are autoFilterLimit zero or more, minGoodRowCount at least 1, and
        /// relTimeErrorThreshold from 1 to 99; sensors must not be null. The defaults equal the
        /// constants in Default.
        /// </summary>
        public ProjectOptions(SensorParameters sensors, int autoFilterLimit = 20, int minGoodRowCount = 3, int relTimeErrorThreshold = 5)
        {
            if (autoFilterLimit < 0)
                throw new ArgumentOutOfRangeException("autoFilterLimit");

            if (minGoodRowCount <= 0)
                throw new ArgumentOutOfRangeException("minGoodRowCount");

            if (relTimeErrorThreshold <= 0 || relTimeErrorThreshold >= 100)
                throw new ArgumentOutOfRangeException("relTimeErrorThreshold");

            Sensors = sensors ?? throw new ArgumentNullException("sensors");
            AutoFilterLimit = autoFilterLimit;
            MinGoodRowCount = minGoodRowCount;
            RelTimeErrorThreshold = relTimeErrorThreshold;
        }


        public SensorParameters Sensors { get; }

        public int AutoFilterLimit { get; }

        public int MinGoodRowCount { get; }

        public int RelTimeErrorThreshold { get; }

        /// <summary>
        /// Only Concrete differs, at 28; Normal, Long and any other sensor parameters give 35.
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
        /// The keys written here must match the ones LoadFrom reads; the sensor parameters go into
        /// a nested object under the Sensors key.
        /// </summary>
        public SettingObject SaveToSettings()
        {
            SettingObject obj = new SettingObject();
            obj.Add(SettingKey.Sensors, Sensors.SaveToSettings());
            obj.AddValue(SettingKey.AutoFilterLimit).Write(this.AutoFilterLimit);
            obj.AddValue(SettingKey.MinGoodRowCount).Write(this.MinGoodRowCount);
            obj.AddValue(SettingKey.RelTimeErrorThreshold).Write(this.RelTimeErrorThreshold);
            return obj;
        }

        /// <summary>
        /// A stored value outside the constructor's ranges makes this throw
        /// ArgumentOutOfRangeException rather than being clamped.
        /// </summary>
        public static ProjectOptions LoadFrom(SettingObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            SensorParameters sensors = SensorParameters.LoadFrom(obj.GetObject(SettingKey.Sensors));
            int autoFilterLimit = SensorParameters.ReadInt32(obj, SettingKey.AutoFilterLimit);
            int minGoodRowCount = SensorParameters.ReadInt32(obj, SettingKey.MinGoodRowCount);
            int relTimeErrorThreshold = SensorParameters.ReadInt32(obj, SettingKey.RelTimeErrorThreshold);
            return new ProjectOptions(sensors, autoFilterLimit, minGoodRowCount, relTimeErrorThreshold);
        }

        /// <summary>
        /// Default values for the following options found in the AppOptionsWindow.<br/>
        /// - AutoFilterLimit.<br/>
        /// - MinGoodRowCount.<br/>
        /// - RelTimeErrorThreshold.<br/>
        /// </summary>
        public static class Default
        {
            /// <summary>
            /// Besides being the constructor defaults, these are the last fallback in
            /// LoadFromOptionsAdvancedDefaults.
            /// </summary>
            public const int AutoFilterLimit = 20;
            public const int MinGoodRowCount = 3;
            public const int RelTimeErrorThreshold = 5;
        }

        /// <summary>
        /// There is no trailing slash, so keys are built by plain concatenation, e.g.
        /// ".../DefaultAutoFilterLimit" and ".../DefaultSensors/MinT0". The save and load methods
        /// must build paths the same way.
        /// </summary>
        const string OptionsDefaultsPathBase = "/LastUsedData/AppOptionsWindow/Default";

        public void SaveToOptionsAdvancedDefaults(IApplicationSettings appSettings)
        {
            if (appSettings == null)
                throw new ArgumentNullException("appSettings");

            appSettings.Write(OptionsDefaultsPathBase + "AutoFilterLimit", AutoFilterLimit);
            appSettings.Write(OptionsDefaultsPathBase + "MinGoodRowCount", MinGoodRowCount);
            appSettings.Write(OptionsDefaultsPathBase + "RelTimeErrorThreshold", RelTimeErrorThreshold);

            string pathBaseOfSensorParams = OptionsDefaultsPathBase + "Sensors" + "/";
            appSettings.Write(pathBaseOfSensorParams + "MinT0", Sensors.MinT0);
            appSettings.Write(pathBaseOfSensorParams + "MaxT0", Sensors.MaxT0);
            appSettings.Write(pathBaseOfSensorParams + "MaxVelocity", Sensors.MaxVelocityMps);
        }

        public static ProjectOptions LoadFromOptionsAdvancedDefaults(IApplicationSettings appSettings)
        {
            if (appSettings == null)
                throw new ArgumentNullException("appSettings");

            // Each limit takes the first value found: the new defaults path, then the legacy path,
            // then the Default constant. A value stored with another type counts as absent and
            // falls through to the next source.
            int autoFilterLimit = TryReadInt32(appSettings, OptionsDefaultsPathBase + "AutoFilterLimit") ?? TryReadInt32(appSettings, "/LastUsedData/RowBasedTimeContent/AutoFilterLimit") ?? Default.AutoFilterLimit;
            int minGoodRowCount = TryReadInt32(appSettings, OptionsDefaultsPathBase + "MinGoodRowCount") ?? TryReadInt32(appSettings, "/LastUsedData/RowBasedTimeContent/MinGoodRowCount") ?? Default.MinGoodRowCount;
            int relTimeErrorThreshold = TryReadInt32(appSettings, OptionsDefaultsPathBase + "RelTimeErrorThreshold") ?? TryReadInt32(appSettings, "/LastUsedData/TimeContent/RelTimeErrorThreshold") ?? Default.RelTimeErrorThreshold;

            string sensorPathMintT0;
            string sensorPathMaxT0;
            double sensorPathMaxVelocityMps;
            // This must run before the T0 reads below, because it may reset the legacy T0Min value
            // and it chooses which legacy T0 paths and fallback velocity to use.
            LoadOldSensorTypePaths(appSettings, out sensorPathMintT0, out sensorPathMaxT0, out sensorPathMaxVelocityMps);

            string pathBaseOfSensorParams = OptionsDefaultsPathBase + "Sensors" + "/";
            // New-path values are read as Int32 and legacy ones as Double, with the Normal preset
            // as the last resort. MaxVelocity has no fallback beyond the mode-based value.
            double minT0 = TryReadInt32(appSettings, pathBaseOfSensorParams + "MinT0") ?? TryReadDouble(appSettings, sensorPathMintT0) ?? TryReadDouble(appSettings, "/LastUsedData/TimeContent/T0Min") ?? SensorParameters.Normal.MinT0;
            double maxT0 = TryReadInt32(appSettings, pathBaseOfSensorParams + "MaxT0") ?? TryReadDouble(appSettings, sensorPathMaxT0) ?? TryReadDouble(appSettings, "/LastUsedData/TimeContent/T0Max") ?? SensorParameters.Normal.MaxT0;
            double maxVelocity = TryReadInt32(appSettings, pathBaseOfSensorParams + "MaxVelocity") ?? sensorPathMaxVelocityMps;
            // Rounding is needed because SensorParameters takes ints. For example, a legacy T0Min
            // of 12.6 becomes 13, while 12.5 becomes 12 under Math.Round's default
            // round-half-to-even.
            minT0 = (int)System.Math.Round(minT0);
            maxT0 = (int)System.Math.Round(maxT0);
            maxVelocity = (int)System.Math.Round(maxVelocity);
            SensorParameters sensorParams = new SensorParameters((int)minT0, (int)maxT0, (int)maxVelocity);
            return new ProjectOptions(sensorParams, autoFilterLimit, minGoodRowCount, relTimeErrorThreshold);
        }

        private static void LoadOldSensorTypePaths(IApplicationSettings appSettings, out string mintT0Path, out string maxT0Path, out double maxVelocityMps)
        {
            ResetT0MinIfNecessary(appSettings);

            // A missing or non-Int32 mode reads as -1 and takes the default branch, which uses the
            // same paths as mode 0. Modes 1 and 2 use the lm- and cm-prefixed keys and the Long
            // and Concrete velocity limits.
            switch (TryReadInt32(appSettings, "/LastUsedData/TimeContent/Mode") ?? -1)
            {
                case 0:
                    mintT0Path = "/LastUsedData/TimeContent/T0Min";
                    maxT0Path = "/LastUsedData/TimeContent/T0Max";
                    maxVelocityMps = SensorParameters.Normal.MaxVelocityMps;
                    break;
                case 1:
                    mintT0Path = "/LastUsedData/TimeContent/lmT0Min";
                    maxT0Path = "/LastUsedData/TimeContent/lmT0Max";
                    maxVelocityMps = SensorParameters.Long.MaxVelocityMps;
                    break;
                case 2:
                    mintT0Path = "/LastUsedData/TimeContent/cmT0Min";
                    maxT0Path = "/LastUsedData/TimeContent/cmT0Max";
                    maxVelocityMps = SensorParameters.Concrete.MaxVelocityMps;
                    break;
                default:
                    mintT0Path = "/LastUsedData/TimeContent/T0Min";
                    maxT0Path = "/LastUsedData/TimeContent/T0Max";
                    maxVelocityMps = SensorParameters.Normal.MaxVelocityMps;
                    break;
            }
        }

        private static void ResetT0MinIfNecessary(IApplicationSettings appSettings)
        {
            int minT0;
            // The flag defaults to true when absent, so the first call overwrites the legacy T0Min
            // with the Normal preset and stores false. Later calls leave it alone.
            bool resetRequired = appSettings.ReadBoolean("/LastUsedData/TimeContent/T0Min_ResetRequired", true);
            if (resetRequired)
            {
                minT0 = SensorParameters.Normal.MinT0;
                appSettings["/LastUsedData/TimeContent/T0Min"].Write(minT0);
                appSettings["/LastUsedData/TimeContent/T0Min_ResetRequired"].Write(false);
            }
        }

        /// <summary>
        /// Returns null both when the path is missing and when it holds another type, which lets
        /// callers chain fallbacks with ??.
        /// </summary>
        private static int? TryReadInt32(IApplicationSettings appSettings, string path)
        {
            var value = appSettings.FindValue(path);
            return value != null && value.ValueType == SettingValueType.Int32 ? value.ReadInt32() : (int?)null;
        }

        private static double? TryReadDouble(IApplicationSettings appSettings, string path)
        {
            var value = appSettings.FindValue(path);
            return value != null && value.ValueType == SettingValueType.Double ? value.ReadDouble() : (double?)null;
        }

        static class SettingKey
        {
            internal const string Sensors = "Sensors";
            internal const string ZeroLimit = "ZeroLimit";
            internal const string AutoFilterLimit = "AutoFilterLimit";
            internal const string MinGoodRowCount = "MinGoodRowCount";
            internal const string RelTimeErrorThreshold = "RelTimeErrorThreshold";
        }

    }
}
