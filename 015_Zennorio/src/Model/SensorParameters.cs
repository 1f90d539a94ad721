/*
 * Holds a T0 window (MinT0 to MaxT0) and a maximum velocity as an immutable value with value
 * equality. The constructor enforces the ranges. SaveToSettings and LoadFrom round-trip the three
 * integers through a SettingObject under the SettingKey names. Stored 20–35 and 45–60 windows are
 * rewritten to the Normal and Long windows on load, and TryMigrateNormalOrLong does the same for
 * an existing instance.
 */
using System;

using Zennorio.ArborSonic3D.Utils.IO.Settings;

namespace Zennorio.Model
{
    public class SensorParameters : IEquatable<SensorParameters>
    {
        /// <summary>
        /// These strings are the stored keys, so renaming one makes LoadFrom throw
        /// KeyNotFoundException on previously saved objects.
        /// </summary>
        internal static class SettingKey
        {
            internal const string MinT0 = "MinT0";
            internal const string MaxT0 = "MaxT0";
            internal const string MaxVelocity = "MaxVelocity";
        }

        public static readonly SensorParameters Normal = new SensorParameters(30, 50, 3000);
        public static readonly SensorParameters Long = new SensorParameters(45, 75, 3000);
        public static readonly SensorParameters Concrete = new SensorParameters(20, 35, 6000);

        /// <summary>
        /// A 20–35 window is both the old normal window and Concrete's current one, which is why
        /// LoadFrom also checks the velocity before migrating it.
        /// </summary>
        private static bool IsOldNormal(int minT0, int maxT0)
        {
            return minT0 == 20 && maxT0 == 35;
        }

        private static bool IsOldLong(int minT0, int maxT0)
        {
            return minT0 == 45 && maxT0 == 60;
        }

        /// <summary>
        /// Checks run in this order, so (-1, 0, 3000) reports minT0 first. (50, 30, 3000) passes
        /// both single checks and fails the MinT0 &lt; MaxT0 rule with ArgumentException. MinT0 may
        /// be 0, while MaxT0 and the velocity must be positive.
        /// </summary>
        public SensorParameters(int minT0, int maxT0, int maxVelocityMps)
        {
            if (IsInvalidMinT0(minT0))
            {
                throw new ArgumentOutOfRangeException("minT0");
            }
            if (IsInvalidMaxT0(maxT0))
            {
                throw new ArgumentOutOfRangeException("maxT0");
            }
            if (IsInvalidMinMaxT0(minT0, maxT0))
            {
                throw new ArgumentException("Invalid min/max T0");
            }
            if (maxVelocityMps <= 0)
            {
                throw new ArgumentOutOfRangeException("maxVelocityMps");
            }

            MinT0 = minT0;
            MaxT0 = maxT0;
            MaxVelocityMps = maxVelocityMps;
        }

        public static bool IsInvalidMinT0(int minT0)
        {
            return minT0 < 0;
        }

        public static bool IsInvalidMaxT0(int maxT0)
        {
            return maxT0 <= 0;
        }

        public static bool IsInvalidMinMaxT0(int minT0, int maxT0)
        {
            return minT0 >= maxT0;
        }

        public int MinT0 { get; }
        public int MaxT0 { get; }
        public int MaxVelocityMps { get; }

        public bool Equals(SensorParameters other)
        {
            // Casting to object compares references. Writing other == null would call the
            // overloaded operator, which calls Equals again and would recurse.
            if ((object)this == (object)other)
            {
                return true;
            }
            if ((object)other == null)
            {
                return false;
            }
            return MinT0 == other.MinT0 &&
                   MaxT0 == other.MaxT0 &&
                   MaxVelocityMps == other.MaxVelocityMps;
        }

        public override bool Equals(object obj)
        {
            SensorParameters other = obj as SensorParameters;

            if ((object)other == null)
            {
                return false;
            }

            return Equals(other);
        }

        public override int GetHashCode()
        {
            // XOR of the three fields gives equal instances equal hashes. Swapping MinT0 and MaxT0
            // yields the same hash, which is only a collision.
            return MinT0.GetHashCode() ^
                   MaxT0.GetHashCode() ^
                   MaxVelocityMps.GetHashCode();
        }

        public static bool operator ==(SensorParameters p1, SensorParameters p2)
        {
            // Two nulls are equal, null and non-null are not, and otherwise Equals compares the
            // fields.
            return ((object)p1 == null) ? ((object)p2 == null) : p1.Equals(p2);
        }

        public static bool operator !=(SensorParameters p1, SensorParameters p2)
        {
            return !(p1 == p2);
        }

        public SettingObject SaveToSettings()
        {
            SettingObject obj = new SettingObject();
            obj.AddValue(SettingKey.MinT0).Write(MinT0);
            obj.AddValue(SettingKey.MaxT0).Write(MaxT0);
            obj.AddValue(SettingKey.MaxVelocity).Write(MaxVelocityMps);
            return obj;
        }

        public static SensorParameters LoadFrom(SettingObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // Each value must exist and be stored as Int32, or ReadInt32 throws before any
            // migration.
            int minT0 = ReadInt32(obj, SettingKey.MinT0);
            int maxT0 = ReadInt32(obj, SettingKey.MaxT0);
            int maxVelocity = ReadInt32(obj, SettingKey.MaxVelocity);

            // (20, 35, 3000) loads as (30, 50, 3000), while (20, 35, 6000) stays Concrete. A 45–60
            // window becomes 45–75 whatever the velocity.
            if (IsOldNormal(minT0, maxT0) && maxVelocity != Concrete.MaxVelocityMps)
            {
                minT0 = Normal.MinT0;
                maxT0 = Normal.MaxT0;
            }
            else if (IsOldLong(minT0, maxT0))
            {
                minT0 = Long.MinT0;
                maxT0 = Long.MaxT0;
            }

            // Stored values go through the constructor's checks, so out-of-range settings throw
            // here.
            return new SensorParameters(minT0, maxT0, maxVelocity);
        }

        /// <summary>
        /// A missing name throws KeyNotFoundException, and a value of another type throws
        /// ArgumentException naming the type found.
        /// </summary>
        internal static int ReadInt32(SettingObject obj, string name)
        {
            SettingValue value;
            if (!obj.TryGetValue(name, out value))
            {
                throw new System.Collections.Generic.KeyNotFoundException("Could not find setting value! (" + name + ")");
            }
            if (value.ValueType != SettingValueType.Int32)
            {
                throw new ArgumentException(string.Format(
                    "Invalid value type! Expected \"Int32\", but found \"{0}\"! ({1})", value.ValueType, name));
            }
            return value.ReadInt32();
        }

        /// <summary>
        /// Same lookup and errors as ReadInt32, but requires a Double value.
        /// </summary>
        internal static double ReadDouble(SettingObject obj, string name)
        {
            SettingValue value;
            if (!obj.TryGetValue(name, out value))
            {
                throw new System.Collections.Generic.KeyNotFoundException("Could not find setting value! (" + name + ")");
            }
            if (value.ValueType != SettingValueType.Double)
            {
                throw new ArgumentException(string.Format(
                    "Invalid value type! Expected \"Double\", but found \"{0}\"! ({1})", value.ValueType, name));
            }
            return value.ReadDouble();
        }

        /// <summary>
        /// Migrate 20-35 and 45-60 settings to new MinT0-MaxT0 format.
        /// </summary>
        public bool TryMigrateNormalOrLong(out SensorParameters newParameters)
        {
            // Matches on MinT0 and MaxT0 alone and carries MaxVelocityMps over unchanged.
            // Otherwise newParameters is null and the result is false.
            if (IsOldNormal(MinT0, MaxT0))
            {
                newParameters = new SensorParameters(Normal.MinT0, Normal.MaxT0, MaxVelocityMps);
                return true;
            }
            else if (IsOldLong(MinT0, MaxT0))
            {
                newParameters = new SensorParameters(Long.MinT0, Long.MaxT0, MaxVelocityMps);
                return true;
            }
            newParameters = null;
            return false;
        }
    }
}
