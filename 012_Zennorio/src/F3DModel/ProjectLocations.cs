/*
 * Holds up to three optional GPS fixes for a project, one each for battery box, Android and map,
 * and each fix carries a UTC timestamp. Instances are immutable and always have at least one fix.
 * The From factory returns null instead of building an empty instance, and the With* extensions
 * create a copy with one slot replaced. LastKnownGps picks the most relevant fix, and equality
 * compares all three slots.
 */
using System;
using System.Runtime.CompilerServices;

namespace Zennorio.F3DModel
{
    public partial class ProjectLocations : IEquatable<ProjectLocations>
    {
        public readonly partial struct TimestampedGpsCoord : IEquatable<TimestampedGpsCoord>
        {
            /// <summary>
            /// Tick zero in UTC, so a coordinate from the legacy format sorts as older than any
            /// coordinate that has a real timestamp.
            /// </summary>
            public static readonly DateTime NoTimestamp = new DateTime(0L, DateTimeKind.Utc);

            public static TimestampedGpsCoord? FromLegacyFormat(GpsCoordinate? gps)
                => gps.HasValue ? new TimestampedGpsCoord(gps.Value, NoTimestamp) : (TimestampedGpsCoord?)null;

            public TimestampedGpsCoord(in GpsCoordinate gps, in DateTime timestamp)
            {
                Gps = gps;
                Timestamp = timestamp;
            }

            public GpsCoordinate Gps { get; }
            public DateTime Timestamp { get; }

            /// <summary>
            /// Both the coordinate and the timestamp must match, so one position recorded at two
            /// different times is unequal.
            /// </summary>
            public Boolean Equals(TimestampedGpsCoord other)
                => Gps == other.Gps && Timestamp == other.Timestamp;

            public override Boolean Equals(Object obj)
            {
                if (!(obj is TimestampedGpsCoord item)) return false;
                return Equals(item);
            }

            public override Int32 GetHashCode() => HashCode.Combine(Gps, Timestamp);

            public static Boolean operator ==(TimestampedGpsCoord t, TimestampedGpsCoord u) => t.Equals(u);
            public static Boolean operator !=(TimestampedGpsCoord t, TimestampedGpsCoord u) => !t.Equals(u);

            /// <summary>
            /// The "s" format gives a sortable, culture-independent time such as
            /// 2020-01-02T03:04:05.
            /// </summary>
            public override String ToString() => FormattableString.Invariant($"{Gps}; {Timestamp:s}");
        }

        private ProjectLocations(in TimestampedGpsCoord? batteryBox, in TimestampedGpsCoord? androidGps, in TimestampedGpsCoord? map)
        {
            // This invariant lets LastKnownGps read BatteryBox.Value without checking it when
            // neither of the other two fixes is present.
            if (batteryBox == null && androidGps == null && map == null)
                throw new ArgumentException("Must provide at least one valid coordinate!");

            BatteryBox = batteryBox;
            AndroidGps = androidGps;
            Map = map;
        }

        public static ProjectLocations From(in TimestampedGpsCoord? batteryBox,
                                            in TimestampedGpsCoord? androidGps,
                                            in TimestampedGpsCoord? map)
        {
            // All-null input yields null instead of the exception the constructor would throw.
            if (batteryBox == null && androidGps == null && map == null) return null;
            return new ProjectLocations(batteryBox, androidGps, map);
        }

        public static ProjectLocations FromLegacyFormat(in GpsCoordinate? batteryBox,
                                                        in GpsCoordinate? androidGps,
                                                        in GpsCoordinate? map)
        {
            var newBatteryBox = TimestampedGpsCoord.FromLegacyFormat(batteryBox);
            var newAndroidGps = TimestampedGpsCoord.FromLegacyFormat(androidGps);
            var newMap = TimestampedGpsCoord.FromLegacyFormat(map);
            return From(newBatteryBox, newAndroidGps, newMap);
        }

        public TimestampedGpsCoord? BatteryBox { get; }
        public TimestampedGpsCoord? AndroidGps { get; }
        public TimestampedGpsCoord? Map { get; }

        public GpsCoordinate LastKnownGps
        {
            get
            {
                // Map and Android are preferred over the battery box. When both exist, the newer
                // one wins and a tie goes to Map. For example, Map at 10:00 and Android at 10:05
                // returns Android. Two legacy fixes both have NoTimestamp, which is a tie, so Map
                // is returned.
                if (AndroidGps != null && Map != null)
                    return Map.Value.Timestamp >= AndroidGps.Value.Timestamp ? Map.Value.Gps : AndroidGps.Value.Gps;
                else if (Map != null)
                    return Map.Value.Gps;
                else if (AndroidGps != null)
                    return AndroidGps.Value.Gps;
                else
                    return BatteryBox.Value.Gps;
            }
        }

        public String ToString(GpsCoordinate.StringFormat format) => LastKnownGps.ToString(format);
        public override String ToString() => LastKnownGps.ToString();

        public Boolean Equals(ProjectLocations other)
        {
            if (other is null) return false;

            // The comparisons are lifted over nullable values, so two empty slots count as equal.
            if (BatteryBox != other.BatteryBox) return false;
            if (AndroidGps != other.AndroidGps) return false;
            if (Map != other.Map) return false;

            return true;
        }

        public override Boolean Equals(Object obj)
        {
            if (!(obj is ProjectLocations item)) return false;
            return Equals(item);
        }

        public override Int32 GetHashCode() => HashCode.Combine(BatteryBox, AndroidGps, Map);

        public static Boolean operator ==(ProjectLocations x, ProjectLocations y)
        {
            // Covers two null references as well as the same instance.
            if (ReferenceEquals(x, y)) return true;
            if (x is null) return false;
            return x.Equals(y);
        }

        public static Boolean operator !=(ProjectLocations x, ProjectLocations y) => !(x == y);
    }

    internal static class ProjectLocationsExtensions
    {
        public static ProjectLocations WithBatteryBox(this ProjectLocations locations, GpsCoordinate gps,
                                                      DateTime? timestamp = null)
        {
            // The timestamp defaults to the current UTC time, so a newly set fix normally counts
            // as newer than older ones in LastKnownGps.
            if (timestamp == null) timestamp = DateTime.UtcNow;

            var newBatteryBox = new ProjectLocations.TimestampedGpsCoord(gps, timestamp.Value);
            // A null locations argument is allowed and produces an instance with only the new fix.
            // The result is never null because the new slot is always filled.
            var newAndroidGps = locations?.AndroidGps;
            var newMap = locations?.Map;
            return ProjectLocations.From(newBatteryBox, newAndroidGps, newMap);
        }

        public static ProjectLocations WithAndroidGps(this ProjectLocations locations, GpsCoordinate gps,
                                                      DateTime? timestamp = null)
        {
            if (timestamp == null) timestamp = DateTime.UtcNow;

            // Copies the other two slots unchanged and replaces only AndroidGps.
            var newBatteryBox = locations?.BatteryBox;
            var newAndroidGps = new ProjectLocations.TimestampedGpsCoord(gps, timestamp.Value);
            var newMap = locations?.Map;
            return ProjectLocations.From(newBatteryBox, newAndroidGps, newMap);
        }

        public static ProjectLocations WithMap(this ProjectLocations locations, GpsCoordinate gps,
                                               DateTime? timestamp = null)
        {
            if (timestamp == null) timestamp = DateTime.UtcNow;

            // Copies the other two slots unchanged and replaces only Map.
            var newBatteryBox = locations?.BatteryBox;
            var newAndroidGps = locations?.AndroidGps;
            var newMap = new ProjectLocations.TimestampedGpsCoord(gps, timestamp.Value);
            return ProjectLocations.From(newBatteryBox, newAndroidGps, newMap);
        }
    }
}
