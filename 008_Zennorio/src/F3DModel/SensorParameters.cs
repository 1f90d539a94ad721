/*
 * Holds a validated, immutable set of three values: minimum T0, maximum T0 and maximum velocity.
 * It offers three preset instances, value equality and a round trip through a SettingObject.
 * SaveToSettings writes the values as Int32 entries under fixed keys. LoadFrom reads them back
 * with ReadInt32, which rejects missing keys and entries of another type, then rewrites two older
 * min/max pairs to the current Normal and Long ranges before the constructor validates the result.
 * TryMigrateNormalOrLong applies the same rewrite to an instance that has already been built.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using System;
using System.Collections.Generic;

namespace Zennorio.F3DModel
{
    public class SensorParameters : IEquatable<SensorParameters>
    {
        /// <summary>
        /// The Concrete min/max pair equals the pair that IsOldNormal tests, so LoadFrom must also
        /// compare velocity to tell the two apart.
        /// </summary>
        public static readonly SensorParameters Normal = new SensorParameters(minT0: 30, maxT0: 50, maxVelocityMps: 3000);
        public static readonly SensorParameters Long = new SensorParameters(minT0: 45, maxT0: 75, maxVelocityMps: 3000);
        public static readonly SensorParameters Concrete = new SensorParameters(minT0: 20, maxT0: 35, maxVelocityMps: 6000);

        /// <summary>
        /// Matches the pair 20/35 whatever the velocity is, so callers decide whether the pair
        /// means old Normal settings.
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
        /// The checks run in this order, so a negative minT0 is reported before any maxT0 problem.
        /// For example, (0, 10, 1) is accepted, (10, 10, 1) fails the min/max check with
        /// ArgumentException, and (5, 10, 0) fails on velocity.
        /// </summary>
        public SensorParameters(int minT0, int maxT0, int maxVelocityMps)
        {
            if (IsInvalidMinT0(minT0))
            {
                throw new ArgumentOutOfRangeException(nameof(minT0));
            }
            if (IsInvalidMaxT0(maxT0))
            {
                throw new ArgumentOutOfRangeException(nameof(maxT0));
            }
            if (IsInvalidMinMaxT0(minT0, maxT0))
            {
                throw new ArgumentException("Invalid min/max T0");
            }
            if (maxVelocityMps <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(maxVelocityMps));
            }

            MinT0 = minT0;
            MaxT0 = maxT0;
            MaxVelocityMps = maxVelocityMps;
        }

        /// <summary>
        /// These are the same rules the constructor enforces: zero passes as a minimum, while
        /// IsInvalidMaxT0 rejects zero as a maximum.
        /// </summary>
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

        /// <summary>
        /// Compares all three values; the casts to object force a reference check, so the
        /// overloaded == below is not entered again.
        /// </summary>
        public bool Equals(SensorParameters other)
        {
            if ((object)this == (object)other)
            {
                return true;
            }
            else if (other is null)
            {
                return false;
            }
            else
            {
                return MinT0 == other.MinT0 && MaxT0 == other.MaxT0 && MaxVelocityMps == other.MaxVelocityMps;
            }
        }

        public override bool Equals(object obj)
        {
            return obj is SensorParameters p && Equals(p);
        }

        /// <summary>
        /// XOR of the three values, which agrees with Equals because equal instances have equal
        /// fields.
        /// </summary>
        public override int GetHashCode()
        {
            return MinT0.GetHashCode() ^ MaxT0.GetHashCode() ^ MaxVelocityMps.GetHashCode();
        }

        /// <summary>
        /// Two nulls are equal and a null never equals an instance; otherwise the result comes from
        /// Equals.
        /// </summary>
        public static bool operator ==(SensorParameters p1, SensorParameters p2)
        {
            if (p1 is null)
            {
                return p2 is null;
            }
            else
            {
                return p1.Equals(p2);
            }
        }

        public static bool operator !=(SensorParameters p1, SensorParameters p2)
        {
            return !(p1 == p2);
        }

        /// <summary>
        /// Writes under the SettingKey names that LoadFrom reads, so a saved object loads back with
        /// the same values unless it holds an old pair.
        /// </summary>
        public SettingObject SaveToSettings()
        {
            var obj = new SettingObject();
            obj.AddValue(SettingKey.MinT0).Write(MinT0);
            obj.AddValue(SettingKey.MaxT0).Write(MaxT0);
            obj.AddValue(SettingKey.MaxVelocity).Write(MaxVelocityMps);
            return obj;
        }

        public static SensorParameters LoadFrom(SettingObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            var newMinT0 = ReadInt32(obj, SettingKey.MinT0);
            var newMaxT0 = ReadInt32(obj, SettingKey.MaxT0);
            var newMaxVelocity = ReadInt32(obj, SettingKey.MaxVelocity);

            // Worked example: stored 20/35 with velocity 6000 matches Concrete exactly and is
            // kept. Stored 20/35 with 3000 is rewritten to 30/50. Stored 45/60 becomes 45/75. In
            // every case the velocity is left unchanged.
            bool isNew = newMinT0 == Concrete.MinT0 && newMaxT0 == Concrete.MaxT0 && newMaxVelocity == Concrete.MaxVelocityMps;
            // Migrate at runtime. Settings matching the current Concrete values are considered new
            if (IsOldNormal(newMinT0, newMaxT0) && !isNew)
            {
                // Old values are migrated at runtime. The next time the program is saved, the new values will be saved
                newMinT0 = Normal.MinT0;
                newMaxT0 = Normal.MaxT0;
            }
            else if (IsOldLong(newMinT0, newMaxT0) && !isNew)
            {
                // Old values are migrated at runtime. The next time the program is saved, the new values will be saved
                newMinT0 = Long.MinT0;
                newMaxT0 = Long.MaxT0;
            }

            // Migration happens before validation, so the constructor checks the final values, and
            // invalid stored values still throw here.
            return new SensorParameters(minT0: newMinT0, maxT0: newMaxT0, maxVelocityMps: newMaxVelocity);
        }

        internal static class SettingKey
        {
            internal const string MinT0 = "MinT0";
            internal const string MaxT0 = "MaxT0";
            internal const string MaxVelocity = "MaxVelocity";
        }

        /// <summary>
        /// Throws KeyNotFoundException for a missing key and ArgumentException for an entry of
        /// another type; values are never converted between types.
        /// </summary>
        internal static int ReadInt32(SettingObject obj, string name)
        {
            if (!obj.TryGetValue(name, out var v))
            {
                throw new KeyNotFoundException($"Could not find setting value! ({name})");
            }

            if (v.ValueType != SettingValueType.Int32)
            {
                throw new ArgumentException($"Invalid value type! Expected \"{SettingValueType.Int32}\", but found \"{v.ValueType}\"! ({name})");
            }

            return v.ReadInt32();
        }

        /// <summary>
        /// Applies the same two checks as ReadInt32, but for Double entries.
        /// </summary>
        internal static double ReadDouble(SettingObject obj, string name)
        {
            if (!obj.TryGetValue(name, out var v))
            {
                throw new KeyNotFoundException($"Could not find setting value! ({name})");
            }

            if (v.ValueType != SettingValueType.Double)
            {
                throw new ArgumentException($"Invalid value type! Expected \"{SettingValueType.Double}\", but found \"{v.ValueType}\"! ({name})");
            }

            return v.ReadDouble();
        }

        /// <summary>
        /// Matches on the min/max pair only and keeps this instance's velocity. When neither old
        /// pair matches, it returns false and sets the result to null.
        /// </summary>
        public bool TryMigrateNormalOrLong(out SensorParameters newParameters)
        {
            // Early versions had wrong min/max values
            if (IsOldNormal(MinT0, MaxT0))
            {
                newParameters = new SensorParameters(minT0: Normal.MinT0, maxT0: Normal.MaxT0, maxVelocityMps: MaxVelocityMps);
                return true;
            }
            else if (IsOldLong(MinT0, MaxT0))
            {
                newParameters = new SensorParameters(minT0: Long.MinT0, maxT0: Long.MaxT0, maxVelocityMps: MaxVelocityMps);
                return true;
            }
            else
            {
                newParameters = null;
                return false;
            }
        }
    }
}
