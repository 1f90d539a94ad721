/*
 * Holds the per-project analysis options: a set of sensor parameters plus three integer limits,
 * all checked once in the constructor and read-only afterwards. The options travel two ways.
 * SaveToSettings and LoadFrom write and read a nested SettingObject under the SettingKey names.
 * SaveToOptionsAdvancedDefaults and LoadFromOptionsAdvancedDefaults write and read flat
 * application-settings paths. When the newer paths are missing, loading falls back to older paths
 * and then to the Default constants. Every load ends in the constructor, so out-of-range stored
 * values throw instead of being accepted.
 */
using System;

using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Mechanical.Conditions;
using Mechanical.Core;

namespace Zennorio.F3DModel
{
    public class ProjectOptions
    {
        const string OptionsDefaultsPathBase = "/LastUsedData/AppOptionsWindow/Default";

        /// <summary>
        /// Allowed ranges: autoFilterLimit 0 or more, minGoodRowCount 1 or more,
        /// relTimeErrorThreshold 1 to 99; sensors must not be null.
        /// </summary>
        public ProjectOptions( SensorParameters sensors, int autoFilterLimit = Default.AutoFilterLimit, int minGoodRowCount = Default.MinGoodRowCount, int relTimeErrorThreshold = Default.RelTimeErrorThreshold)
        {
            if ( autoFilterLimit < 0 )
                throw new ArgumentOutOfRangeException( nameof( autoFilterLimit ) );
            if ( minGoodRowCount <= 0 )
                throw new ArgumentOutOfRangeException( nameof( minGoodRowCount ) );
            if ( relTimeErrorThreshold <= 0 || relTimeErrorThreshold >= 100 )
                throw new ArgumentOutOfRangeException( nameof( relTimeErrorThreshold ) );

            this.Sensors = sensors ?? throw new ArgumentNullException( nameof( sensors ) );
            this.AutoFilterLimit = autoFilterLimit;
            this.MinGoodRowCount = minGoodRowCount;
            this.RelTimeErrorThreshold = relTimeErrorThreshold;
        }
        
        public SensorParameters Sensors { get; }

        public int AutoFilterLimit { get; }

        public int MinGoodRowCount { get; }

        public int RelTimeErrorThreshold { get; }

        /// <summary>
        /// Returns 28 only when Sensors equals SensorParameters.Concrete; Normal, Long and any
        /// other parameter set give 35.
        /// </summary>
        public int InvalidMeasurementLimit
        {
            get
            {
                if ( this.Sensors == SensorParameters.Normal || this.Sensors == SensorParameters.Long )
                    return 35;
                else if ( this.Sensors == SensorParameters.Concrete )
                    return 28;
                return 35;
            }
        }

        /// <summary>
        /// These constants are the constructor's optional-argument values and the last fallback in
        /// LoadFromOptionsAdvancedDefaults.
        /// </summary>
        public static class Default
        {
            public const int AutoFilterLimit = 20;

            public const int MinGoodRowCount = 3;

            public const int RelTimeErrorThreshold = 5;
        }

        /// <summary>
        /// Each key string is the constant's own name via nameof, so renaming a constant changes
        /// the stored key and previously saved settings would no longer be found.
        /// </summary>
        private static class SettingKey
        {
            internal const string Sensors = nameof( Sensors );

            internal const string ZeroLimit = nameof( ZeroLimit );

            internal const string AutoFilterLimit = nameof( AutoFilterLimit );

            internal const string MinGoodRowCount = nameof( MinGoodRowCount );

            internal const string RelTimeErrorThreshold = nameof( RelTimeErrorThreshold );
        }

        /// <summary>
        /// Stores the sensors as a nested object, then the three limits as values; LoadFrom reads
        /// back exactly these keys.
        /// </summary>
        public SettingObject SaveToSettings()
        {
            var result = new SettingObject()
            {
                { SettingKey.Sensors, this.Sensors.SaveToSettings() }
            };
            result.AddValue( SettingKey.AutoFilterLimit ).Write( this.AutoFilterLimit );
            result.AddValue( SettingKey.MinGoodRowCount ).Write( this.MinGoodRowCount );
            result.AddValue( SettingKey.RelTimeErrorThreshold ).Write( this.RelTimeErrorThreshold );
            return result;
        }

        /// <summary>
        /// The values pass back through the constructor, so a stored object with, say,
        /// MinGoodRowCount 0 throws ArgumentOutOfRangeException here.
        /// </summary>
        public static ProjectOptions LoadFrom( SettingObject obj)
        {
            if ( obj == null )
                throw new ArgumentNullException( nameof( obj ) );

            var sensors = SensorParameters.LoadFrom( obj.GetObject( SettingKey.Sensors ) );
            int autoFilterLimit = SensorParameters.ReadInt32( obj, SettingKey.AutoFilterLimit );
            int minGoodRowCount = SensorParameters.ReadInt32( obj, SettingKey.MinGoodRowCount ) ;
            int relTimeErrorThreshold = SensorParameters.ReadInt32( obj, SettingKey.RelTimeErrorThreshold );

            return new ProjectOptions( sensors, autoFilterLimit, minGoodRowCount, relTimeErrorThreshold );
        }

        /// <summary>
        /// Each name is appended to OptionsDefaultsPathBase to form the key; sensor values go one
        /// level deeper under "Sensors/".
        /// </summary>
        public void SaveToOptionsAdvancedDefaults( IApplicationSettings appSettings )
        {
            if ( appSettings == null )
                throw new ArgumentNullException( nameof( appSettings ) );
            
            appSettings.Write( OptionsDefaultsPathBase + "AutoFilterLimit", this.AutoFilterLimit );
            appSettings.Write( OptionsDefaultsPathBase + "MinGoodRowCount", this.MinGoodRowCount );
            appSettings.Write( OptionsDefaultsPathBase + "RelTimeErrorThreshold", this.RelTimeErrorThreshold );

            var sensorDefaultsPath = OptionsDefaultsPathBase + "Sensors/";
            appSettings.Write( sensorDefaultsPath + "MinT0", this.Sensors.MinT0 );
            appSettings.Write( sensorDefaultsPath + "MaxT0", this.Sensors.MaxT0 );
            appSettings.Write( sensorDefaultsPath + "MaxVelocity", this.Sensors.MaxVelocityMps );
        }

        /// <summary>
        /// Loading can also write to appSettings, because LoadOldSensorTypePaths first runs
        /// ResetT0MinIfNecessary.
        /// </summary>
        public static ProjectOptions LoadFromOptionsAdvancedDefaults( IApplicationSettings appSettings )
        {
            if ( appSettings == null )
                throw new ArgumentNullException( nameof( appSettings ) );

            // Fallback order: the new options key, then the older location, then the constant.
            // Example: with no new key and an Int 15 stored at the old path, autoFilterLimit is
            // 15; with neither present, it is 20.
            int autoFilterLimit = TryReadInt32( appSettings, OptionsDefaultsPathBase + "AutoFilterLimit" )
                ?? TryReadInt32( appSettings, "/LastUsedData/RowBasedTimeContent/AutoFilterLimit" )
                    ?? Default.AutoFilterLimit;
            int minGoodRowCount = TryReadInt32( appSettings, OptionsDefaultsPathBase + "MinGoodRowCount" )
                ?? TryReadInt32( appSettings, "/LastUsedData/RowBasedTimeContent/MinGoodRowCount" )
                    ?? Default.MinGoodRowCount;
            int relTimeErrorThreshold = TryReadInt32( appSettings, OptionsDefaultsPathBase + "RelTimeErrorThreshold" )
                ?? TryReadInt32( appSettings, "/LastUsedData/TimeContent/" + SettingKey.RelTimeErrorThreshold )
                    ?? Default.RelTimeErrorThreshold;

            // Resolves the older T0 paths and a velocity that match the last selected legacy mode;
            // they are used only when the new keys are absent.
            LoadOldSensorTypePaths( appSettings, out string mintT0Path, out string maxT0Path, out double maxVelocityMps );
            var sensorDefaultsPath = OptionsDefaultsPathBase + "Sensors/";
            // The new-path values are accepted only when stored as Int, while the older paths are
            // read only as Double; a value of any other type counts as missing and the chain moves
            // on.
            double minT0 = TryReadInt32( appSettings, sensorDefaultsPath + "MinT0" )
                ?? TryReadDouble( appSettings, mintT0Path )
                    ?? TryReadDouble( appSettings, "/LastUsedData/TimeContent/T0Min" )
                        ?? SensorParameters.Normal.MinT0;
            double maxT0 = TryReadInt32( appSettings, sensorDefaultsPath + "MaxT0" )
                ?? TryReadDouble( appSettings, maxT0Path )
                    ?? TryReadDouble( appSettings, "/LastUsedData/TimeContent/T0Max" )
                        ?? SensorParameters.Normal.MaxT0;
            // No older velocity key is consulted; the mode-based velocity from
            // LoadOldSensorTypePaths is the fallback.
            double maxVelocity = TryReadInt32( appSettings, sensorDefaultsPath + "MaxVelocity" ) ?? maxVelocityMps;  
            // Math.Round uses banker's rounding by default, so 12.5 becomes 12 and 13.5 becomes 14
            // before the int cast.
            var sensorParameters = new SensorParameters( (int)Math.Round( minT0 ), (int)Math.Round( maxT0 ), (int)Math.Round( maxVelocity ) );

            return new ProjectOptions( sensorParameters, autoFilterLimit, minGoodRowCount, relTimeErrorThreshold );
        }

        /// <summary>
        /// Picks the older key pair and velocity from the stored mode number. Mode 1 selects the
        /// "lm" keys and Long's velocity, mode 2 the "cm" keys and Concrete's. Mode 0, a missing
        /// mode and any other number all use the plain keys and Normal's velocity.
        /// </summary>
        private static void LoadOldSensorTypePaths( IApplicationSettings appSettings, out string mintT0Path, out string maxT0Path, out double maxVelocityMps )
        {
            ResetT0MinIfNecessary( appSettings );

            // A missing or non-Int mode becomes -1, which lands in the default branch shared with
            // case 0.
            var selectedMode = TryReadInt32( appSettings, "/LastUsedData/TimeContent/Mode" ) ?? -1;
            switch ( selectedMode )
            {
                default:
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
            }
        }

        private static void ResetT0MinIfNecessary( IApplicationSettings appSettings )
        {
            // The flag defaults to true, so the first run without it overwrites T0Min with
            // Normal's MinT0 and then stores false, so later calls leave T0Min alone.
            if ( appSettings.ReadBoolean( "/LastUsedData/TimeContent/T0Min_ResetRequired", default_value: true ) )
            {
                appSettings[ "/LastUsedData/TimeContent/T0Min" ].Write( SensorParameters.Normal.MinT0 );
                appSettings[ "/LastUsedData/TimeContent/T0Min_ResetRequired" ].Write( false );
            }
        }

        /// <summary>
        /// Yields null both for a missing key and for a key stored with another type, which lets
        /// callers chain fallbacks with ??; create: false keeps the lookup from adding the key.
        /// </summary>
        private static int? TryReadInt32( IApplicationSettings appSettings, string path )
        {
            var value = appSettings.FindValue( path, create: false );
            if ( value == null || value.ValueType != SettingValueType.Int )
                return null;

            return value.ReadInt32();
        }

        private static double? TryReadDouble( IApplicationSettings appSettings, string path )
        {
            var value = appSettings.FindValue( path, create: false );
            if ( value == null || value.ValueType != SettingValueType.Double )
                return null;

            return value.ReadDouble();
        }
    }
}
