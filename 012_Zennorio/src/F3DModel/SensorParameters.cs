/*
 * Holds an immutable, validated trio of integers (MinT0, MaxT0, MaxVelocityMps) with value
 * equality, and converts it to and from a SettingObject. Three static presets give the reference
 * values. Two private checks recognize older MinT0/MaxT0 pairs so that LoadFrom and
 * TryMigrateNormalOrLong can map them onto the current Normal and Long pairs while keeping the
 * velocity. Loading goes through the constructor, so a stored set that breaks the ranges throws
 * instead of producing an instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Zennorio.ArborSonic3D.Utils.IO.Settings;

namespace Zennorio.F3DModel {

	public class SensorParameters : IEquatable<SensorParameters> {

		public static readonly SensorParameters Normal = new SensorParameters(30, 50, 3000);
		public static readonly SensorParameters Long = new SensorParameters(45, 75, 3000);
		public static readonly SensorParameters Concrete = new SensorParameters(20, 35, 6000);

		/// <summary>
		/// Older pairs that loading and migration replace: 20/35 becomes Normal's 30/50, and 45/60
		/// becomes Long's 45/75.
		/// </summary>
		private static bool IsOldNormal(int minT0, int maxT0) {
			return minT0 == 20 && maxT0 == 35;
		}
		private static bool IsOldLong(int minT0, int maxT0) {
			return minT0 == 45 && maxT0 == 60;
		}

		/// <summary>
		/// MinT0 must be at least 0, MaxT0 at least 1, MinT0 strictly below MaxT0 and
		/// MaxVelocityMps at least 1; for example (30, 30, 3000) passes the first two checks and
		/// fails the third with ArgumentException.
		/// </summary>
		public SensorParameters(int minT0, int maxT0, int maxVelocityMps) {
			if (IsInvalidMinT0(minT0)) {
				throw new ArgumentOutOfRangeException("minT0");
			}
			if (IsInvalidMaxT0(maxT0)) {
				throw new ArgumentOutOfRangeException("maxT0");
			}
			if (IsInvalidMinMaxT0(minT0, maxT0)) {
				throw new ArgumentException("Invalid min/max T0");
			}
			if (maxVelocityMps <= 0) {
				throw new ArgumentOutOfRangeException("maxVelocityMps");
			}
			MinT0 = minT0;
			MaxT0 = maxT0;
			MaxVelocityMps = maxVelocityMps;
		}

		public static bool IsInvalidMinT0(int minT0) {
			return minT0 < 0;
		}

		public static bool IsInvalidMaxT0(int maxT0) {
			return maxT0 <= 0;
		}

		public static bool IsInvalidMinMaxT0(int minT0, int maxT0) {
			return minT0 >= maxT0;
		}

		public int MinT0 { get; }
		public int MaxT0 { get; }
		public int MaxVelocityMps { get; }

		public bool Equals(SensorParameters other) {
			if ((object)this == (object)other) {
				return true;
			}
			if ((object)other == null) {
				return false;
			}
			return
				MinT0 == other.MinT0 &&
				MaxT0 == other.MaxT0 &&
				MaxVelocityMps == other.MaxVelocityMps;
		}

		public override bool Equals(object obj) {
			var p = obj as SensorParameters;
			return (object)p != null && Equals(p);
		}

		public override int GetHashCode() {
			return
				MinT0.GetHashCode() ^
				MaxT0.GetHashCode() ^
				MaxVelocityMps.GetHashCode();
		}

		/// <summary>
		/// The casts to object keep this from recursing into the operator itself; two nulls are
		/// equal, and a null against an instance is not.
		/// </summary>
		public static bool operator == (SensorParameters p1, SensorParameters p2) {
			if ((object)p1 == null) {
				return (object)p2 == null;
			}
			return p1.Equals(p2);
		}

		public static bool operator != (SensorParameters p1, SensorParameters p2) {
			return !(p1 == p2);
		}

		internal static class SettingKey {
			internal const string MinT0 = "MinT0";
			internal const string MaxT0 = "MaxT0";
			internal const string MaxVelocity = "MaxVelocity";
		}

		/// <summary>
		/// LoadFrom reads back these same SettingKey names, so renaming a key breaks loading of
		/// settings saved before the rename.
		/// </summary>
		public SettingObject SaveToSettings() {
			var settings = new SettingObject();
			settings.AddValue(SettingKey.MinT0).Write(MinT0);
			settings.AddValue(SettingKey.MaxT0).Write(MaxT0);
			settings.AddValue(SettingKey.MaxVelocity).Write(MaxVelocityMps);
			return settings;
		}

		public static SensorParameters LoadFrom(SettingObject obj) {
			if (obj == null) {
				throw new ArgumentNullException("obj");
			}
			var minT0 = ReadInt32(obj, SettingKey.MinT0);
			var maxT0 = ReadInt32(obj, SettingKey.MaxT0);
			var maxVelocity = ReadInt32(obj, SettingKey.MaxVelocity);
			// Concrete's MinT0/MaxT0 pair equals the old Normal pair, so the full Concrete trio is
			// kept out of migration: 20/35/3000 loads as 30/50/3000, while 20/35/6000 stays as
			// Concrete.
			var isShaBukot = minT0 == Concrete.MinT0 && maxT0 == Concrete.MaxT0 && maxVelocity == Concrete.MaxVelocityMps;
			if (IsOldNormal(minT0, maxT0) && !isShaBukot) {
				minT0 = Normal.MinT0;
				maxT0 = Normal.MaxT0;
			}
			else if (IsOldLong(minT0, maxT0) && !isShaBukot) {
				minT0 = Long.MinT0;
				maxT0 = Long.MaxT0;
			}
			return new SensorParameters(minT0, maxT0, maxVelocity);
		}

		/// <summary>
		/// Throws KeyNotFoundException when the key is absent and ArgumentException when the stored
		/// value is not an Int; ReadDouble follows the same pattern for Double values.
		/// </summary>
		internal static int ReadInt32(SettingObject obj, string name) {
			SettingValue value;
			if (!obj.TryGetValue(name, out value)) {
				throw new KeyNotFoundException("Could not find setting value! (" + name + ")");
			}
			if (value.ValueType != SettingValueType.Int) {
				throw new ArgumentException(string.Format("Invalid value type! Expected \"Int32\", but found \"{0}\"! ({1})", value.ValueType, name));
			}
			return value.ReadInt32();
		}

		internal static double ReadDouble(SettingObject obj, string name) {
			SettingValue value;
			if (!obj.TryGetValue(name, out value)) {
				throw new KeyNotFoundException("Could not find setting value! (" + name + ")");
			}
			if (value.ValueType != SettingValueType.Double) {
				throw new ArgumentException(string.Format("Invalid value type! Expected \"Double\", but found \"{0}\"! ({1})", value.ValueType, name));
			}
			return value.ReadDouble();
		}

		/// <summary>
		/// Matches on MinT0 and MaxT0 alone and keeps this instance's velocity, so 20/35/6000
		/// yields 30/50/6000; when neither old pair matches it returns false with null.
		/// </summary>
		public bool TryMigrateNormalOrLong(out SensorParameters newParameters) {
			if (IsOldNormal(MinT0, MaxT0)) {
				newParameters = new SensorParameters(Normal.MinT0, Normal.MaxT0, MaxVelocityMps);
				return true;
			}
			if (IsOldLong(MinT0, MaxT0)) {
				newParameters = new SensorParameters(Long.MinT0, Long.MaxT0, MaxVelocityMps);
				return true;
			}
			newParameters = null;
			return false;
		}
	}
}
