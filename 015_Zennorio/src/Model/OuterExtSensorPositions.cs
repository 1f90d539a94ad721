/*
 * Turns a short list of raw measurements into 2D sensor positions under one of four layouts:
 * Irregular (pairwise distances between sensors), Ellipse, Circle or Rectangle. The private
 * constructor is the single build path. It checks the counts, labels every raw value and
 * dispatches to the scheme's calculation. If that calculation throws, the exception is stored as
 * Error with IsValid false instead of being rethrown. Clone, ConvertToIrregular, ReplaceWith,
 * blind-sensor toggling and loading from settings each produce fresh raw data and call that
 * constructor, returning a new instance or this. Irregular layouts can gain or lose blind sensors
 * between the regular ones, and removed distances are kept in a backup array so they can be
 * restored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Model.Math;

namespace Zennorio.Model
{
		public partial class OuterExtSensorPositions : IEquatable<OuterExtSensorPositions>
		{
			public partial struct LayoutValue<T>
			{
				/// <summary>
				/// Returns a copy that keeps Kind, Index, Text and both irregular indexes and swaps
				/// in newValue; the scheme calculations use it to move coordinates in place without
				/// losing their labels.
				/// </summary>
				public LayoutValue<T> WithValue(T newValue) => new LayoutValue<T>(this, newValue);
				/// <summary>
				/// Chains to the full constructor with every field of oldLayoutValue except Value.
				/// </summary>
				public LayoutValue(LayoutValue<T> oldLayoutValue, T newValue) : this(oldLayoutValue.Kind, oldLayoutValue.Index, oldLayoutValue.Text, newValue, oldLayoutValue.IrregularIndex1, oldLayoutValue.IrregularIndex2) {
				}
				public RawDataKind Kind { get; }
				public int Index { get; }
				public string Text { get; }
				/// <summary>
				/// Computed from Index by RawIrregularDistanceIndexes for the Irregular scheme;
				/// both stay -1 for other schemes and for indexes past the distances.
				/// </summary>
				public int IrregularIndex1 { get; }
				public int IrregularIndex2 { get; }
				public T Value { get; }

				/// <summary>
				/// IFormattable values such as double use the round-trip "R" format with invariant
				/// culture, so output does not depend on the machine's locale, e.g. "D1: 0.1".
				/// </summary>
				public override string ToString()
				{
					string valueText;
					if (this.Value is IFormattable iFormattable)
						valueText = iFormattable.ToString("R", CultureInfo.InvariantCulture);
					else
						valueText = this.Value.ToString();
					return this.Text + ": " + valueText;
				}
			}
			/// <summary>
			/// GetLayoutValue sets Other for any value not flagged as a sensor (every RawData entry
			/// and curve distance), BlindSensor for odd indexes when blind sensors are present, and
			/// RegularSensor otherwise.
			/// </summary>
			public enum RawDataKind
			{
				RegularSensor,
				BlindSensor,
				Other
			}

			#region Raw data helpers
			/// <summary>
			/// Labels the two sensors an Irregular raw index measures between; with 6 sensors and
			/// none blind, index 5 maps to pair (1,3) and gives "2" and "4". Past the distances it
			/// returns null, and i has then been reduced so that 0 means PD and 1 means BT, which
			/// RawDataName relies on.
			/// </summary>
			public static KeyValuePair<string, string>? RawIrregularDistanceNames(int fullSensorCount, ref int i, bool hasBlindSensors)
			{
				var res = RawIrregularDistanceIndexes(fullSensorCount, ref i);
				if (res != null) {
					return new KeyValuePair<string, string>(GetSensorText(hasBlindSensors, res.Value.Key), GetSensorText(hasBlindSensors, res.Value.Value));
				}
				return null;
			}
			/// <summary>
			/// The first N-1 indexes are distances from sensor 0 to sensors 1..N-1, the next N-2
			/// are distances from sensor N/2 to every sensor except 0 and itself, 2N-3 in all. With
			/// N = 6, indexes 0..4 give (1,0)..(5,0) and 5..8 give (1,3),(2,3),(4,3),(5,3). Each
			/// slot passed decrements i through the ref.
			/// </summary>
			private static KeyValuePair<int, int>? RawIrregularDistanceIndexes(int fullSensorCount, ref int i)
			{
				for (int j = 1; j != fullSensorCount; j++) {
					if (i == 0) {
						return new KeyValuePair<int, int>(j, 0);
					}
					i -= 1;
				}
				for (int j = 1; j != fullSensorCount; j++) {
					// Skips pairing sensor N/2 with itself.
					if (fullSensorCount / 2 != j) {
						if (i == 0) {
							return new KeyValuePair<int, int>(j, fullSensorCount / 2);
						}
						i -= 1;
					}
				}
				// Here i holds the original index minus 2N-3, the offset into the values after the
				// distances.
				return null;
			}
			/// <summary>
			/// Irregular names are pair labels such as "2 - 1", then PD and BT; the other schemes
			/// use fixed lists whose lengths match RawDataCount. An index beyond the list throws
			/// ArgumentOutOfRangeException, which Clone's PD search uses as its stop condition.
			/// </summary>
			private static string RawDataName(OuterExtPositionScheme scheme, int fullSensorCount, int i, bool hasBlindSensors)
			{
				switch (scheme) {
					case OuterExtPositionScheme.Irregular:
						// i goes by ref, so after a null result it has been reduced to 0 for PD or
						// 1 for BT.
						var twoSensors = RawIrregularDistanceNames(fullSensorCount, ref i, hasBlindSensors);
						if (twoSensors != null)
							return twoSensors.Value.Key + " - " + twoSensors.Value.Value;
						switch (i) {
							case 0: return "PD";
							case 1: return "BT";
							default: throw new ArgumentOutOfRangeException();
						}
					case OuterExtPositionScheme.Ellipse:
						switch (i) {
							case 0: return "D1";
							case 1: return "D2";
							case 2: return "C";
							case 3: return "PD";
							case 4: return "BT";
							default: throw new ArgumentOutOfRangeException();
						}
					case OuterExtPositionScheme.Circle:
						switch (i) {
							case 0: return "C";
							case 1: return "PD";
							case 2: return "BT";
							default: throw new ArgumentOutOfRangeException();
						}
					case OuterExtPositionScheme.Rectangle:
						switch (i) {
							case 0: return "A";
							case 1: return "B";
							case 2: return "ASC";
							case 3: return "BSC";
							case 4: return "LeftPad";
							case 5: return "RightPad";
							case 6: return "TopPad";
							case 7: return "BottomPad";
							case 8: return "PD";
							case 9: return "BT";
							default: throw new ArgumentOutOfRangeException();
						}
					default: throw new NotSupportedException("PositionScheme '" + scheme.ToString() + "' not supported.");
				}
			}
			/// <summary>
			/// Numbers sensors from 1. With blind sensors, even indexes are regular sensors
			/// numbered index/2+1 and odd indexes are the blind ones after them, prefixed "L":
			/// index 2 gives "2", index 3 gives "L2". Without blind sensors index 3 gives "4".
			/// </summary>
			private static string GetSensorText(bool hasBlindSensors, int index)
			{
				int num = (hasBlindSensors ? (index / 2 + 1) : (index + 1));
				string numberText = num.ToString(CultureInfo.InvariantCulture);
				if (hasBlindSensors && index % 2 == 1)
					return "L" + numberText;
				return numberText;
			}
			/// <summary>
			/// Irregular pair indexes are looked up from index with the full sensor count and stay
			/// -1 when there is no pair or the scheme is not Irregular.
			/// </summary>
			private static LayoutValue<T> GetLayoutValue<T>(OuterExtPositionScheme scheme, int regularSensorCount, bool hasBlindSensors,
				int index, T value, string text, bool isSensor)
			{
				var fullSensorCount = hasBlindSensors ? (regularSensorCount * 2) : regularSensorCount;
				// A copy, because the ref lookup changes it while index is still needed for Kind.
				int i = index;
				KeyValuePair<int, int>? irregularIndexes = scheme != OuterExtPositionScheme.Irregular ? null : RawIrregularDistanceIndexes(fullSensorCount, ref i);
				var rawDataKind = !isSensor ? RawDataKind.Other : (hasBlindSensors && index % 2 == 1 ? RawDataKind.BlindSensor : RawDataKind.RegularSensor);
				return new LayoutValue<T>(rawDataKind, index, text, value, irregularIndexes != null ? irregularIndexes.Value.Key : -1, irregularIndexes != null ? irregularIndexes.Value.Value : -1);
			}
			/// <summary>
			/// Full count including the trailing BT. Irregular needs 2N-3 distances plus PD and BT,
			/// so 2N-1 with N the full count: 6 regular sensors give 11, or 23 with blind sensors
			/// (N = 12). The constructor also accepts one value fewer, meaning BT is absent.
			/// </summary>
			public static int RawDataCount(OuterExtPositionScheme scheme, int regularSensorCount, bool hasBlindSensors)
			{
				var fullSensorCount = hasBlindSensors ? (regularSensorCount * 2) : regularSensorCount;
				switch (scheme) {
					case OuterExtPositionScheme.Irregular: return 2 * fullSensorCount - 1;
					case OuterExtPositionScheme.Ellipse: return 5;
					case OuterExtPositionScheme.Circle: return 3;
					// DefaultSensorCount is 10, matching the ten Rectangle names in RawDataName
					// from A to BT.
					case OuterExtPositionScheme.Rectangle: return DefaultSensorCount;
					default: throw new NotSupportedException("PositionScheme '" + scheme.ToString() + "' not supported.").DecorateException();
				}
			}
			/// <summary>
			/// In a blind Irregular layout the labels of odd sensors start with "L", so any pair
			/// label touching one matches; "LeftPad" is excluded explicitly, and a null label gives
			/// false.
			/// </summary>
			internal static bool IsBlindSensor(LayoutValue<double> lv)
			{
				return (lv.Text?.IndexOf("L", StringComparison.OrdinalIgnoreCase) ?? -1) != -1 && !string.Equals(lv.Text, "LeftPad", StringComparison.OrdinalIgnoreCase);
			}
			/// <summary>
			/// Lets the LINQ chains in ReplaceWith build pairs with inferred type arguments.
			/// </summary>
			internal static KeyValuePair<T, U> CreatePair<T, U>(T t, U u)
			{
				return new KeyValuePair<T, U>(t, u);
			}
			#endregion

			/// <summary>
			/// Serves as the default regular count in CreateEmpty and as the Rectangle raw value
			/// count.
			/// </summary>
			public const int DefaultSensorCount = 10;
			/// <summary>
			/// MinSensorCount and MaxSensorCount bound the regular sensor count; the constructor
			/// also requires it to be even.
			/// </summary>
			public const int MinSensorCount = 6;
			public const int MaxSensorCount = 32;
			public const int MaxBlindSensorCount = 64;
			/// <summary>
			/// One shared zero-length backup; a zero-length array has no elements to change, so
			/// reusing it is harmless.
			/// </summary>
			private static readonly KeyValuePair<int, double>[] EmptyBackup = new KeyValuePair<int, double>[0];
			/// <summary>
			/// Pairs of (position in the blind Irregular raw data, distance) for distances dropped
			/// when blind sensors were removed; ReplaceWith merges them back when blind sensors are
			/// added again, and they are saved with the geometry.
			/// </summary>
			private readonly KeyValuePair<int, double>[] blindSensorDistancesBackup;

			#region Constructors

			/// <summary>
			/// Argument checks throw, but a failing scheme calculation does not: it is caught,
			/// IsValid stays false and the geometry still exists with its RawData. raw_data may be
			/// one shorter than RawDataCount, which the calculations read as BT missing.
			/// </summary>
			private OuterExtSensorPositions(OuterExtPositionScheme scheme, int regularSensorCount, IList<double> raw_data, KeyValuePair<int, double>[] blindBackup, bool hasBlindSensors)
			{
				Ensure.IsGreaterThanOrEqualTo(regularSensorCount, nameof(regularSensorCount), MinSensorCount, nameof(MinSensorCount));
				Ensure.IsLessThanOrEqualTo(regularSensorCount, nameof(regularSensorCount), MaxSensorCount, nameof(MaxSensorCount));
				Ensure.IsEven(regularSensorCount, nameof(regularSensorCount));
				Ensure.IsNotNull(raw_data, nameof(raw_data));
				Ensure.IsInRange(raw_data.Count, "raw_data.Count", RawDataCount(scheme, regularSensorCount, hasBlindSensors) - 1, nameof(RawDataCount) + "(scheme, sensor_count) - 1", RawDataCount(scheme, regularSensorCount, hasBlindSensors), nameof(RawDataCount) + "(scheme, sensor_count)");
				this.blindSensorDistancesBackup = blindBackup ?? throw new ArgumentNullException(nameof(blindBackup));
				this.Scheme = scheme;
				this.HasBlindSensors = hasBlindSensors;
				this.RegularSensorCount = regularSensorCount;
				this.FullSensorCount = hasBlindSensors ? (2 * this.RegularSensorCount) : this.RegularSensorCount;
				// Every raw value is labelled with its name and Kind Other; these labels later
				// drive IsBlindSensor and the PD search in Clone.
				this.RawData = raw_data.Select((data, index) => GetLayoutValue(scheme, regularSensorCount, hasBlindSensors, index, data, RawDataName(scheme, this.FullSensorCount, index, hasBlindSensors), false)).ToList().AsReadOnly();
				var coordList = new List<LayoutValue<Vector2D>>();
				var scdList = new List<LayoutValue<double>>();
				double maxR = 0, pd = 0, bt = 0;
				// maxR, pd and bt are out variables passed by reference, so if a calculation
				// throws after assigning some, those values still reach the properties below;
				// unassigned ones stay 0.
				try {
					switch (this.Scheme) {
						case OuterExtPositionScheme.Irregular:
							IrregularPositions(raw_data, this.RegularSensorCount, this.FullSensorCount, hasBlindSensors, out maxR, out pd, out bt, coordList);
							break;
						case OuterExtPositionScheme.Ellipse:
							EllipsePositions(OuterExtPositionScheme.Ellipse, raw_data, this.RegularSensorCount, this.FullSensorCount, hasBlindSensors, out maxR, out pd, out bt, coordList, scdList);
							break;
						case OuterExtPositionScheme.Circle:
							CirclePositions(raw_data, this.RegularSensorCount, this.FullSensorCount, hasBlindSensors, out maxR, out pd, out bt, coordList, scdList);
							break;
						case OuterExtPositionScheme.Rectangle:
							RectanglePositions(raw_data, this.RegularSensorCount, this.FullSensorCount, hasBlindSensors, out maxR, out pd, out bt, coordList, scdList);
							break;
						default: throw new NotSupportedException("PositionScheme '" + this.Scheme.ToString() + "' not supported.");
					}
					this.IsValid = true;
				} catch (Exception ex) {
					this.ErrorMessage = ex.Message;
					this.Error = ex;
				}
				// Assigned after the try so invalid geometries still get non-null, possibly partly
				// filled, lists.
				this.MaxRadius = maxR;
				this.PenetrationDepth = pd;
				this.BarkThickness = bt;
				this.PlaneCoordinates = coordList.AsReadOnly();
				this.SensorCurveDistances = scdList.AsReadOnly();
			}

			/// <summary>
			/// Builds a placeholder from the last used sensor count and scheme in settings
			/// (defaults 10 and Ellipse), all raw values zero and no blind sensors. Zero data fails
			/// every scheme's checks, so the result is invalid, and Clone then sets PD to 1. A
			/// stored count outside 6..32 or odd, or an unknown scheme name, throws.
			/// </summary>
			public static OuterExtSensorPositions CreateEmpty(IApplicationSettings appSettings)
			{
				if (appSettings == null) {
					throw new ArgumentNullException(nameof(appSettings));
				}
				int sensorCount = appSettings.ReadInt32("/LastUsedData/SpatialContent/SensorCount", OuterExtSensorPositions.DefaultSensorCount);
				OuterExtPositionScheme scheme = (OuterExtPositionScheme)Enum.Parse(typeof(OuterExtPositionScheme), appSettings.ReadString("/LastUsedData/SpatialContent/PositionScheme", OuterExtPositionScheme.Ellipse.ToString()));
				// The array has the full RawDataCount length, so a BT slot exists after PD.
				var osp = new OuterExtSensorPositions(scheme, sensorCount, new double[OuterExtSensorPositions.RawDataCount(scheme, sensorCount, false)], EmptyBackup, false);
				return osp.Clone(pd: 1);
			}

			/// <summary>
			/// No blind sensors and no backup; bad values give an invalid instance, while a wrong
			/// count or sensor number throws from the constructor checks.
			/// </summary>
			public static OuterExtSensorPositions ImportFromF3DX(OuterExtPositionScheme scheme, int sensorCount, double[] rawData)
			{
				return new OuterExtSensorPositions(scheme, sensorCount, rawData, EmptyBackup, false);
			}

			/// <summary>
			/// Use this to define new properties
			/// </summary>
			public OuterExtSensorPositions Clone(double? pd = null, double? bt = null)
			{
				// For Irregular the walk passes all 2N-3 pair names first, reaching PD at index 9
				// for 6 sensors. Running past the last name turns ArgumentOutOfRangeException into
				// a plain Exception.
				int IndexOfPD()
				{
					int index = 0;
					while (true) {
						string name;
						try {
							name = OuterExtSensorPositions.RawDataName(this.Scheme, this.FullSensorCount, index, this.HasBlindSensors);
						} catch (ArgumentOutOfRangeException) {
							throw new Exception("Could not find penetration depth!");
						}
						if (string.Equals(name, "PD", StringComparison.Ordinal)) {
							return index;
						}
						index++;
					}
				}
				// Values are copied out of RawData, so scheme, counts and blind backup carry over
				// and only the given slots change.
				var newRawData = this.RawData.Select(lv => lv.Value).ToArray();
				if (pd != null) {
					newRawData[IndexOfPD()] = pd.Value;
				}
				if (bt != null) {
					// BT directly follows PD in every scheme's name list.
					newRawData[IndexOfPD() + 1] = bt.Value;
				}
				return new OuterExtSensorPositions(this.Scheme, this.RegularSensorCount, newRawData, this.blindSensorDistancesBackup, this.HasBlindSensors);
			}
			/// <summary>
			/// Recomputes the whole geometry from values mapped one by one; the function sees each
			/// value's label and index, so it can target selected entries. A new instance is
			/// returned even if nothing changes.
			/// </summary>
			public OuterExtSensorPositions Clone(Func<LayoutValue<double>, double> processRawData)
			{
				if (processRawData == null)
					throw new ArgumentNullException(nameof(processRawData));
				var newRawData = this.RawData.Select(param => processRawData(param)).ToArray();
				return new OuterExtSensorPositions(this.Scheme, this.RegularSensorCount, newRawData, this.blindSensorDistancesBackup, this.HasBlindSensors);
			}
			/// <summary>
			/// Measures the pairwise distances between this layout's coordinates and returns them
			/// as an Irregular geometry with the same counts, PD and BT. An invalid source yields
			/// all-zero Irregular data, which is itself invalid, and the blind backup is not
			/// carried over.
			/// </summary>
			public OuterExtSensorPositions ConvertToIrregular()
			{
				var scheme = OuterExtPositionScheme.Irregular;
				if (this.Scheme == scheme)
					return this;
				double[] rawData = new double[RawDataCount(scheme, this.RegularSensorCount, this.HasBlindSensors)];
				if (this.IsValid) {

					IList<LayoutValue<Vector2D>> coordinates;
					// Adding v*(PD/|v|) lengthens each vector by PD before distances are taken,
					// e.g. length 38 becomes 40 with PD 2.
					if (this.PenetrationDepth == 0) {//Eliminates rounding errors
						coordinates = this.PlaneCoordinates;
					} else {
						coordinates = new List<LayoutValue<Vector2D>>(this.PlaneCoordinates.Count);
						for (int j = 0; j < this.PlaneCoordinates.Count; j++) {
							var l = this.PlaneCoordinates[j];
							coordinates.Add(l.WithValue(l.Value + l.Value * (this.PenetrationDepth / l.Value.Length)));
						}
					}
					// Only the 2N-3 distance slots; the last two are PD and BT. Distance is
					// symmetric, so pair order does not matter.
					for (int k = 0; k < rawData.Length - 2; k++) {
						int i = k;
						var t = RawIrregularDistanceIndexes(FullSensorCount, ref i).Value;
						var dist = (coordinates[t.Value].Value- coordinates[t.Key].Value).Length;
						rawData[k] = dist;
					}
					rawData[rawData.Length - 2] = PenetrationDepth;
					rawData[rawData.Length - 1] = BarkThickness;
				}
				return new OuterExtSensorPositions(scheme, this.RegularSensorCount, rawData, EmptyBackup, this.HasBlindSensors);
			}

			/// <summary>
			/// Returns null when the stored geometry was saved as invalid.
			/// </summary>
			public static OuterExtSensorPositions LoadFrom(SettingObject setting)
			{
				return LoadSerializedStateFrom(setting);
			}
			/// <summary>
			/// When a valid Irregular layout only toggles blind sensors at the same regular count,
			/// values move between raw data and backup: removing blind sensors strips their
			/// distances into the backup from oldGeometry's values, and adding them merges a
			/// non-empty backup into oldGeometry's values. Otherwise raw_data is used and any
			/// backup is dropped.
			/// </summary>
			public static OuterExtSensorPositions ReplaceWith(OuterExtSensorPositions oldGeometry,
				OuterExtPositionScheme scheme, int regularSensorCount, IList<double> raw_data, bool hasBlindSensors)
			{
				if (oldGeometry == null)
					return new OuterExtSensorPositions(scheme, regularSensorCount, raw_data, EmptyBackup, hasBlindSensors);
				/// Always creates a geometry, even though it may be invalid!
				KeyValuePair<int, double>[] blindBackup;
				double[] rawData;
				if (oldGeometry.IsValid && oldGeometry.Scheme == OuterExtPositionScheme.Irregular && scheme == OuterExtPositionScheme.Irregular && oldGeometry.RegularSensorCount == regularSensorCount && (oldGeometry.HasBlindSensors != hasBlindSensors)) {
					if (oldGeometry.HasBlindSensors) {
						/// We are delacting blind sensors
						blindBackup = oldGeometry.RawData.Select((lv, i) => CreatePair(i, lv)).Where(pair => IsBlindSensor(pair.Value)).Select(pair => CreatePair(pair.Key, pair.Value.Value)).ToArray();
						rawData = oldGeometry.RawData.Where(lv => !IsBlindSensor(lv)).Select(lv => lv.Value).ToArray();
					} else {
						if (oldGeometry.blindSensorDistancesBackup.Length == 0) {
							blindBackup = EmptyBackup;
							rawData = raw_data.ToArray();
						} else {
							// Walking output positions from 0, a position equal to the next backup
							// key takes that backup value and any other takes the next old value;
							// the keys are the positions the values came from, so keys 0 and 2
							// with old values a, b, c give backup0, a, backup1, b, c.
							int index = 0;
							var backupList = oldGeometry.blindSensorDistancesBackup.ToList();
							var oldRawDataList = oldGeometry.RawData.ToList();
							var rawDataList = new List<double>();
							while (backupList.Count > 0 || oldRawDataList.Count > 0) {
								int backupIndex = backupList.Count == 0 ? -1 : backupList[0].Key;
								if (index == backupIndex) {
									rawDataList.Add(backupList[0].Value);
									backupList.RemoveAt(0);
								} else {
									rawDataList.Add(oldRawDataList[0].Value);
									oldRawDataList.RemoveAt(0);
								}
								index++;
							}
							blindBackup = EmptyBackup;
							rawData = rawDataList.ToArray();
						}
					}
				} else {
					blindBackup = EmptyBackup;
					rawData = raw_data.ToArray();
				}
				return new OuterExtSensorPositions(scheme, regularSensorCount, rawData, blindBackup, hasBlindSensors);
			}
			#endregion

			#region Properties

			public bool HasBlindSensors { get; }
			/// <summary>
			/// Excludes blind sensors; FullSensorCount is twice it when HasBlindSensors and is the
			/// N used for coordinates and Irregular indexing.
			/// </summary>
			public int RegularSensorCount { get; private set; }
			public int FullSensorCount { get; private set; }
			public OuterExtPositionScheme Scheme { get; private set; }
			public IList<LayoutValue<double>> RawData { get; }
			public bool IsValid { get; private set; }
			public string ErrorMessage { get; private set; }
			public Exception Error { get; private set; }
			/// <summary>
			/// One entry per sensor, moved inward by PD for Ellipse, Circle and Irregular and inset
			/// from the sides for Rectangle.
			/// </summary>
			public IList<LayoutValue<Vector2D>> PlaneCoordinates { get; private set; }
			/// <summary>
			/// Largest coordinate length after the PD shift for Ellipse, Circle and Irregular; the
			/// half diagonal of A by B for Rectangle.
			/// </summary>
			public double MaxRadius { get; private set; }
			public double PenetrationDepth { get; private set; }
			public double BarkThickness { get; private set; }
			/// <summary>
			/// Distance along the outline from sensor 0 to each sensor for Ellipse, Circle and
			/// Rectangle; left empty for Irregular.
			/// </summary>
			public IList<LayoutValue<double>> SensorCurveDistances { get; private set; }

			#endregion

			#region Scheme calculations
			/// <summary>
			/// Places sensors at equal angles on an ellipse with diameters D1 and D2, scaled by C
			/// over the perimeter estimate 2(πab+(a-b)²)/(a+b), which is πd when a = b = d. The
			/// scale must stay within 0.85..1.15 and the axis ratio within 3.5 or the layout is
			/// rejected. scheme only affects the labels.
			/// </summary>
			private static void EllipsePositions(OuterExtPositionScheme scheme, IList<double> raw_data,
				int regularSensorCount, int fullSensorCount, bool hasBlindSensors,
				out double max_r, out double pd, out double bt,
				IList<LayoutValue<Vector2D>> coords, IList<LayoutValue<double>> scd
				)
			{
				double axis_a = raw_data[0];
				if (axis_a < 0.1) { throw new IncorrectArgumentException("D1").DecorateException(); }
				double axis_b = raw_data[1];
				if (axis_b < 0.1) { throw new IncorrectArgumentException("D2").DecorateException(); }
				double sens_radius = raw_data[2];
				if (sens_radius < 0.1) { throw new IncorrectArgumentException("C").DecorateException(); }
				if (sens_radius <= 10) { throw new IncorrectArgumentException("C").DecorateException(); }
				pd = raw_data[3];
				if (pd < 0) { throw new IncorrectArgumentException("PD").DecorateException(); }
				// Five values carry BT; the four-value form leaves BT at 0.
				if (raw_data.Count == 5) {
					bt = raw_data[4];
					if (bt < 0) { throw new IncorrectArgumentException("BT").DecorateException(); }
				} else {
					bt = 0;
				}
				// D1 = D2 = 100 gives a perimeter of 314.16, so C = 314.16 yields a ratio of 1.0
				// and C = 330 about 1.05.
				double circumferenceRatio = sens_radius / (2 * (System.Math.PI * axis_a * axis_b + System.Math.Pow(axis_a - axis_b, 2)) / (axis_a + axis_b));
				if (circumferenceRatio > 1.15 || circumferenceRatio < 0.85) { throw new TooFarFromEllipseException().DecorateException(); }
				if (axis_a / axis_b > 3.5 || axis_b / axis_a > 3.5) { throw new TooPlaneException().DecorateException(); }

				// Sensor 0 sits at (0, ratio*D1/2) and later sensors run toward negative x; with
				// D1 = D2 = 100, ratio 1 and 8 sensors, sensor 2 is at (-50, 0).
				for (int i = 0; i != fullSensorCount; i++) {
					Vector2D coord = new Vector2D(
						-circumferenceRatio * axis_b / 2 * System.Math.Sin(i * 2 * System.Math.PI / fullSensorCount),
						circumferenceRatio * axis_a / 2 * System.Math.Cos(i * 2 * System.Math.PI / fullSensorCount)
						);
					coords.Add(GetLayoutValue(scheme, regularSensorCount, hasBlindSensors, coords.Count, coord, GetSensorText(hasBlindSensors, coords.Count), true));
				}
				// Arc length from sensor 0 to sensor i by a 1000-step left Riemann sum of
				// (ratio/2)·sqrt(b²cos²t + a²sin²t) over t from 0 to 2πi/N, rounded to 0.1. For a
				// circle of diameter 100 with 8 sensors, sensor 2 gets 78.5, a quarter of 314.16;
				// sensor 0 gets 0.
				for (int i = 0; i != fullSensorCount; i++) {
					double dist = 0;
					for (int j = 0; j != 1000; j++) {
						double radian = j * i * 2 * System.Math.PI / fullSensorCount / 1000.0;
						dist += i * System.Math.PI * System.Math.Sqrt(System.Math.Pow(axis_b, 2) * System.Math.Pow(System.Math.Cos(radian), 2) + System.Math.Pow(axis_a, 2) * System.Math.Pow(System.Math.Sin(radian), 2)) / fullSensorCount / 1000.0 * circumferenceRatio;
					}
					scd.Add(GetLayoutValue(scheme, regularSensorCount, hasBlindSensors, scd.Count, System.Math.Round(10 * dist) / 10, GetSensorText(hasBlindSensors, scd.Count), false));
				}
				// Shortens each point's vector by PD along its own direction, e.g. length 50 with
				// PD 2 becomes 48; MaxRadius is the largest shifted length.
				max_r = 0;
				for (int j = 0; j != fullSensorCount; j++) {
					var v = coords[j].Value;
					v -= v * (pd / v.Length);
					coords[j] = coords[j].WithValue(v);
					max_r = System.Math.Max(v.Length, max_r);
				}
			}
			/// <summary>
			/// A circle of circumference C has diameter C/π, so the work goes to EllipsePositions
			/// with both diameters set to that, and the ratio check then gives about 1. Missing PD
			/// and BT default to 0, and a five-value array is always passed.
			/// </summary>
			private static void CirclePositions(IList<double> raw_data,
				int regularSensorCount, int fullSensorCount, bool hasBlindSensors,
				out double max_r, out double pd, out double bt,
				IList<LayoutValue<Vector2D>> coords, IList<LayoutValue<double>> scd)
			{
				double sens_radius = raw_data[0];
				if (sens_radius <= 0.1) { throw new IncorrectArgumentException("C").DecorateException(); }
				if (sens_radius <= 10) { throw new IncorrectArgumentException("C").DecorateException(); }

				double axis = sens_radius / System.Math.PI;
				double rawPd = raw_data.Count >= 2 ? raw_data[1] : 0;
				double rawBt = raw_data.Count >= 3 ? raw_data[2] : 0;

				EllipsePositions(OuterExtPositionScheme.Circle, new double[] { axis, axis, sens_radius, rawPd, rawBt },
					regularSensorCount, fullSensorCount, hasBlindSensors, out max_r, out pd, out bt, coords, scd);
			}
			/// <summary>
			/// Sensor order is top side right to left, left side top to bottom, bottom left to
			/// right, right side bottom to top, each inset by PD toward the centre. A and B are
			/// full side lengths, ASC and BSC the sensor counts per A and B side (truncated to
			/// integers), and the pads the gaps between end sensors and corners. 2(ASC+BSC) must
			/// equal the full sensor count.
			/// </summary>
			private static void RectanglePositions(IList<double> raw_data,
				int regularSensorCount, int fullSensorCount, bool hasBlindSensors,
				out double max_r, out double pd, out double bt,
				IList<LayoutValue<Vector2D>> coords, IList<LayoutValue<double>> scd)
			{
				double alf = raw_data[0] / 2;
				if (alf <= 0) { throw new IncorrectArgumentException("A").DecorateException(); }
				double bet = raw_data[1] / 2;
				if (bet <= 0) { throw new IncorrectArgumentException("B").DecorateException(); }
				int asc = (int)raw_data[2];
				if (asc < 0) { throw new IncorrectArgumentException("ASC").DecorateException(); }
				int bsc = (int)raw_data[3];
				if (bsc < 0) { throw new IncorrectArgumentException("BSC").DecorateException(); }
				if (2 * (asc + bsc) != fullSensorCount) { throw new SensorCountMissmatchException().DecorateException(); }
				double lpd = raw_data[4];
				if (lpd < 0) { throw new IncorrectArgumentException("LeftPad").DecorateException(); }
				double rpd = raw_data[5];
				if (rpd < 0) { throw new IncorrectArgumentException("RightPad").DecorateException(); }
				double tpd = raw_data[6];
				if (tpd < 0) { throw new IncorrectArgumentException("TopPad").DecorateException(); }
				double bpd = raw_data[7];
				if (bpd < 0) { throw new IncorrectArgumentException("BottomPad").DecorateException(); }
				pd = raw_data[8];
				if (pd < 0) { throw new IncorrectArgumentException("PD").DecorateException(); }
				if (raw_data.Count == 10) {
					bt = raw_data[9];
					if (bt < 0) { throw new IncorrectArgumentException("BT").DecorateException(); }
				} else {
					bt = 0;
				}
				// Spacing is the side length left after both pads, shared over ASC-1 gaps: A =
				// 100, pads 10 and 10, ASC = 3 gives 40. With one sensor per side the spacing
				// falls back to the pad.
				double uda = (asc > 1) ? ((2 * alf - lpd - rpd) / (asc - 1)) : lpd;
				double udb = (bsc > 1) ? ((2 * bet - tpd - bpd) / (bsc - 1)) : tpd;
				double scdTemp = 0;
				for (int i = 0; i < asc; i++) {
					coords.Add(GetLayoutValue(OuterExtPositionScheme.Rectangle, regularSensorCount, hasBlindSensors, coords.Count, new Vector2D(alf - rpd - i * uda, bet - pd), GetSensorText(hasBlindSensors, coords.Count), true));
					scd.Add(GetLayoutValue(OuterExtPositionScheme.Rectangle, regularSensorCount, hasBlindSensors, scd.Count, scdTemp, GetSensorText(hasBlindSensors, scd.Count), false));
					scdTemp = scdTemp + uda;
				}
				// The loop added one spacing too many after the last sensor; removing it and
				// adding both pads steps round the corner. Continuing the example, 120 - 40 + 10 +
				// TopPad 10 gives 100 for the first left-side sensor.
				scdTemp = scdTemp + lpd + tpd - uda;
				for (int i = 0; i < bsc; i++) {
					coords.Add(GetLayoutValue(OuterExtPositionScheme.Rectangle, regularSensorCount, hasBlindSensors, coords.Count, new Vector2D(-alf + pd, bet - tpd - i * udb), GetSensorText(hasBlindSensors, coords.Count), true));
					scd.Add(GetLayoutValue(OuterExtPositionScheme.Rectangle, regularSensorCount, hasBlindSensors, scd.Count, scdTemp, GetSensorText(hasBlindSensors, scd.Count), false));
					scdTemp = scdTemp + udb;
				}
				scdTemp = scdTemp + bpd + lpd - udb;
				for (int i = 0; i < asc; i++) {
					coords.Add(GetLayoutValue(OuterExtPositionScheme.Rectangle, regularSensorCount, hasBlindSensors, coords.Count, new Vector2D(-alf + lpd + i * uda, -bet + pd), GetSensorText(hasBlindSensors, coords.Count), true));
					scd.Add(GetLayoutValue(OuterExtPositionScheme.Rectangle, regularSensorCount, hasBlindSensors, scd.Count, scdTemp, GetSensorText(hasBlindSensors, scd.Count), false));
					scdTemp = scdTemp + uda;
				}
				scdTemp = scdTemp + rpd + bpd - uda;
				for (int i = 0; i < bsc; i++) {
					coords.Add(GetLayoutValue(OuterExtPositionScheme.Rectangle, regularSensorCount, hasBlindSensors, coords.Count, new Vector2D(alf - pd, -bet + bpd + i * udb), GetSensorText(hasBlindSensors, coords.Count), true));
					scd.Add(GetLayoutValue(OuterExtPositionScheme.Rectangle, regularSensorCount, hasBlindSensors, scd.Count, scdTemp, GetSensorText(hasBlindSensors, scd.Count), false));
					scdTemp = scdTemp + udb;
				}
				// Independent of PD: A = 100, B = 60 give about 58.31.
				max_r = System.Math.Sqrt(System.Math.Pow(alf, 2) + System.Math.Pow(bet, 2));
			}
			/// <summary>
			/// Mean of X and Y; an empty array divides 0 by 0 and yields NaN components.
			/// </summary>
			private static Vector2D GetCoordsOrigo(Vector2D[] coords)
			{
				double x = 0, y = 0;
				foreach (Vector2D v in coords) {
					x += v.X;
					y += v.Y;
				}
				return new Vector2D(x / coords.Length, y / coords.Length);
			}
			/// <summary>
			/// Triangulates each sensor against the baseline from sensor 0 to sensor N/2: sensor 0
			/// at the origin, sensor N/2 at (0, c), sensors 1..N/2-1 on the positive x side and the
			/// rest on the negative side. It then re-centres on the centroid, shifts points inward
			/// by PD and records MaxRadius.
			/// </summary>
			private static void IrregularPositions(IList<double> raw_data,
				int sensorCount, int fullSensorCount, bool hasBlindSensors,
				out double max_r, out double pd, out double bt, IList<LayoutValue<Vector2D>> coords)
			{
				// Every distance must be positive; the error names the offending pair.
				for (int i = 0; i != RawDataCount(OuterExtPositionScheme.Irregular, sensorCount, hasBlindSensors) - 2; i++) {
					if (raw_data[i] <= 0) {
						throw new DataNotPositiveException(RawDataName(OuterExtPositionScheme.Irregular, fullSensorCount, i, hasBlindSensors)).DecorateException();
					}
				}
				// Raw index j-1 is d(j,0) and index N/2-1 the baseline d(N/2,0); d(j,N/2) sits at
				// j+N-2 below N/2 and at j+N-3 above it, because the pair of N/2 with itself is
				// skipped. Each triangle must close, flat ones included.
				for (int i = 1; i != fullSensorCount / 2; i++) {
					if (!TriangleTest(raw_data[i - 1], raw_data[i + fullSensorCount - 2], raw_data[fullSensorCount / 2 - 1])) {
						throw new TriangleConditionVanishedException(RawDataName(OuterExtPositionScheme.Irregular, fullSensorCount, i - 1, hasBlindSensors), RawDataName(OuterExtPositionScheme.Irregular, fullSensorCount, i + fullSensorCount - 2, hasBlindSensors), RawDataName(OuterExtPositionScheme.Irregular, fullSensorCount, fullSensorCount / 2 - 1, hasBlindSensors)).DecorateException();
					}
				}
				for (int i = (fullSensorCount / 2) + 1; i != fullSensorCount; i++) {
					if (!TriangleTest(raw_data[i - 1], raw_data[i + fullSensorCount - 3], raw_data[fullSensorCount / 2 - 1])) {
						throw new TriangleConditionVanishedException(RawDataName(OuterExtPositionScheme.Irregular, fullSensorCount, i - 1, hasBlindSensors), RawDataName(OuterExtPositionScheme.Irregular, fullSensorCount, i + fullSensorCount - 3, hasBlindSensors), RawDataName(OuterExtPositionScheme.Irregular, fullSensorCount, fullSensorCount / 2 - 1, hasBlindSensors)).DecorateException();
					}
				}
				// With a full-length array PD and BT are the last two values; one short means the
				// last value is PD and BT is 0. Negative values are taken as their absolute value.
				if (raw_data.Count == RawDataCount(OuterExtPositionScheme.Irregular, sensorCount, hasBlindSensors)) {
					pd = System.Math.Abs(raw_data[raw_data.Count - 2]);
					if (pd < 0) { throw new IncorrectArgumentException("PD").DecorateException(); }
					bt = System.Math.Abs(raw_data[raw_data.Count - 1]);
					if (bt < 0) { throw new IncorrectArgumentException("BT").DecorateException(); }
				} else {
					pd = System.Math.Abs(raw_data[raw_data.Count - 1]);
					if (pd < 0) { throw new ArgumentException("PD").DecorateException(); }
					bt = 0;
				}
				coords.Add(GetLayoutValue(OuterExtPositionScheme.Irregular, sensorCount, hasBlindSensors, coords.Count, new Vector2D(), GetSensorText(hasBlindSensors, coords.Count), true));
				// x = (d0² - dh² + c²)/(2c) is the offset along the baseline and sqrt(d0² - x²)
				// the distance across it, with negative squares from rounding clamped to 0.
				// Example c = 10, d0 = 6, dh = 8 gives x = 3.6 and y = 4.8, placed at (4.8, 3.6).
				for (int i = 1; i != fullSensorCount / 2; i++) {
					double x = (System.Math.Pow(raw_data[i - 1], 2) - System.Math.Pow(raw_data[i + fullSensorCount - 2], 2) + System.Math.Pow(raw_data[fullSensorCount / 2 - 1], 2)) / raw_data[fullSensorCount / 2 - 1] / 2;
					double y = System.Math.Pow(raw_data[i - 1], 2) - x * x;
					if (y < 0) {
						y = 0;
					}
					coords.Add(GetLayoutValue(OuterExtPositionScheme.Irregular, sensorCount, hasBlindSensors, coords.Count, new Vector2D(System.Math.Sqrt(y), x), GetSensorText(hasBlindSensors, coords.Count), true));
				}
				coords.Add(GetLayoutValue(OuterExtPositionScheme.Irregular, sensorCount, hasBlindSensors, coords.Count, new Vector2D(0, raw_data[fullSensorCount / 2 - 1]), GetSensorText(hasBlindSensors, coords.Count), true));
				for (int i = (fullSensorCount / 2) + 1; i != fullSensorCount; i++) {
					double x = (System.Math.Pow(raw_data[i - 1], 2) - System.Math.Pow(raw_data[i + fullSensorCount - 3], 2) + System.Math.Pow(raw_data[fullSensorCount / 2 - 1], 2)) / raw_data[fullSensorCount / 2 - 1] / 2;
					double y = System.Math.Pow(raw_data[i - 1], 2) - x * x;
					if (y < 0) {
						y = 0;
					}
					coords.Add(GetLayoutValue(OuterExtPositionScheme.Irregular, sensorCount, hasBlindSensors, coords.Count, new Vector2D(-System.Math.Sqrt(y), x), GetSensorText(hasBlindSensors, coords.Count), true));
				}
				Vector2D origo;
				origo = GetCoordsOrigo(coords.Select(lv => lv.Value).ToArray());
				max_r = 0;
				// Each point becomes origo minus itself, which re-centres on the centroid and also
				// reflects the layout through it; the PD shift then works as in EllipsePositions.
				for (int i = 0; i != fullSensorCount; i++) {
					coords[i] = coords[i].WithValue(origo - coords[i].Value);
					var l = coords[i];
					var v = l.Value;
					v -= v * (pd / v.Length);
					coords[i] = l.WithValue(v);
					max_r = System.Math.Max(v.Length, max_r);
				}
			}

			/// <summary>
			/// Flat triangles, where one side equals the sum of the other two, pass.
			/// </summary>
			private static bool TriangleTest(double a, double b, double c) =>
				 a + b >= c && a + c >= b && b + c >= a;
			#endregion

			#region Load/save/serialize
			/// <summary>
			/// Requires the very same RawData list object; since each construction builds its own
			/// list, this holds only for the same instance.
			/// </summary>
			public bool Equals(OuterExtSensorPositions other)
			{
				return other != null && this.Scheme == other.Scheme && this.FullSensorCount == other.FullSensorCount && object.ReferenceEquals(this.RawData, other.RawData);
			}

			/// <summary>
			/// True for two nulls or the same reference, false when only left is null, otherwise
			/// the instance Equals.
			/// </summary>
			public static bool Equals(OuterExtSensorPositions left, OuterExtSensorPositions right)
			{
				return object.ReferenceEquals(left, right) || (left != null && left.Equals(right));
			}

			/// <summary>
			/// Writes only the flag, which LoadFrom reads back as null.
			/// </summary>
			public static void AppendInvalid(SettingObject setting)
			{
				if (setting == null) {
					throw new ArgumentNullException(nameof(setting));
				}
				setting.AddValue(SettingNames.IsValid).Write(false);
			}

			/// <summary>
			/// An invalid geometry saves just the false flag, so it reloads as null. The backup is
			/// written as one flat array alternating index and distance, read back in pairs on
			/// load.
			/// </summary>
			public void AppendSerializedStateTo(SettingObject setting)
			{
				if (setting == null) {
					throw new ArgumentNullException(nameof(setting));
				}
				setting.AddValue(SettingNames.IsValid).Write(this.IsValid);
				if (this.IsValid) {
					setting.AddValue(SettingNames.SensorCount).Write(this.RegularSensorCount);
					setting.AddValue(SettingNames.PosScheme).Write(EnumHelper.GetName(this.Scheme));
					setting.AddValue(SettingNames.HasBlindSensors).Write(this.HasBlindSensors);
					SettingArrayOfValues rawDataArray = setting.AddArrayOfValues(SettingNames.RawData);
					Ensure.IsNotNull(rawDataArray, "raw_data");
					foreach (var lv in this.RawData) {
						rawDataArray.Add().Write(lv.Value);
					}
					SettingArrayOfValues positionDistanceArray = setting.AddArrayOfValues(SettingNames.BlindSensorDistancesBackup);
					foreach (var item in this.blindSensorDistancesBackup) {
						positionDistanceArray.Add().Write(item.Key);
						positionDistanceArray.Add().Write(item.Value);
					}
				}
			}
			/// <summary>
			/// Rebuilds through the constructor, so loaded data is recalculated and may come back
			/// invalid. A missing HasBlindSensors reads as false, and short raw data is padded with
			/// zeros: ten stored Irregular values for 6 sensors get a 0 appended as BT.
			/// </summary>
			private static OuterExtSensorPositions LoadSerializedStateFrom(SettingObject setting)
			{
				if (setting == null) {
					throw new ArgumentNullException(nameof(setting));
				}
				bool isValid = setting.GetValue(SettingNames.IsValid).ReadBoolean();
				if (!isValid) {
					return null;
				}
				var raw_data = new List<double>();
				foreach (SettingValue value in setting.GetOrSetArrayOfValues(SettingNames.RawData)) {
					raw_data.Add(value.ReadDouble());
				}
				bool hasBlindSensors;
				if (setting.TryGetValue(SettingNames.HasBlindSensors, out var hasBlindSensorsSettingValue)) {
					hasBlindSensors = hasBlindSensorsSettingValue.ReadBoolean();
				} else {
					hasBlindSensors = false;
				}
				OuterExtPositionScheme scheme = (OuterExtPositionScheme)Enum.Parse(typeof(OuterExtPositionScheme), setting.GetValue(SettingNames.PosScheme).ReadString());
				// The stored count is the regular count, blind sensors excluded.
				int sensorCount = setting.GetValue(SettingNames.SensorCount).ReadInt32();
				int rawDataCount = RawDataCount(scheme, sensorCount, hasBlindSensors);
				while (raw_data.Count < rawDataCount) {
					raw_data.Add(0);
				}
				var blindBackup = new List<KeyValuePair<int, double>>();
				if (setting.ContainsKey(SettingNames.BlindSensorDistancesBackup)) {
					var array = setting.GetOrSetArrayOfValues(SettingNames.BlindSensorDistancesBackup);
					for (int i = 0; i < array.Count;) {
						int index = array[i++].ReadInt32();
						double distance = array[i++].ReadDouble();
						blindBackup.Add(new KeyValuePair<int, double>(index, distance));
					}
				}
				return new OuterExtSensorPositions(scheme, sensorCount, raw_data, blindBackup.ToArray(), hasBlindSensors);
			}
			#endregion
			#region IRregular functions
			/// <summary>
			/// Works only on valid Irregular layouts, throwing InvalidOperationException otherwise,
			/// and returns this when the layout already has the requested form.
			/// </summary>
			public OuterExtSensorPositions ConvertIrregularSchemeBlindness(bool toBlindLayout)
			{
				if (this.Scheme != OuterExtPositionScheme.Irregular) throw new InvalidOperationException("Scheme is not irregular!");
				if (!this.IsValid) throw new InvalidOperationException("Scheme is not valid!");
				if (toBlindLayout) {
					if (this.HasBlindSensors) return this;
					return this.ConvertFromNormalIrregularToBlindIrregular();
				} else {
					if (this.HasBlindSensors) {
						return this.ConvertFromBlindIrregularToNormalIrregular();
					} else {
						return this;
					}
				}
			}
			/// <summary>
			/// Inserts after each sensor the midpoint between it and the next, wrapping from last
			/// to first, so regular sensors land on even indexes and blind ones on odd indexes as
			/// GetSensorText expects. ReplaceWith uses these distances only when no earlier backup
			/// exists.
			/// </summary>
			private OuterExtSensorPositions ConvertFromNormalIrregularToBlindIrregular()
			{
				if (this.HasBlindSensors) throw new Exception("Layout already blind!");
				var coords = this.PlaneCoordinates.Select(l => l.Value).ToArray();
				Vector2D[] newCoordinates = new Vector2D[coords.Length * 2];
				for (int i = 0; i < coords.Length;) {
					Vector2D c1 = coords[i];
					Vector2D c2 = coords[(i + 1) % coords.Length];
					newCoordinates[2 * i] = c1;
					var bewteen = (c1 + c2) / 2;
					newCoordinates[2 * i + 1] = bewteen;
					i++;
				}
				double[] rawData = GenerateRawIrregluarDataFromCoordinates(newCoordinates, this.PenetrationDepth, this.BarkThickness, this.RegularSensorCount, true);
				return OuterExtSensorPositions.ReplaceWith(this, OuterExtPositionScheme.Irregular, this.RegularSensorCount, rawData, true);
			}
			/// <summary>
			/// Keeps the coordinates not marked BlindSensor, the even indexes; ReplaceWith then
			/// moves the blind sensors' distances into the backup.
			/// </summary>
			private OuterExtSensorPositions ConvertFromBlindIrregularToNormalIrregular()
			{
				if (!this.HasBlindSensors) throw new Exception("Layout not blind!");
				double[] rawData = GenerateRawIrregluarDataFromCoordinates(
					this.PlaneCoordinates.Where(lv => !(lv.Kind == RawDataKind.BlindSensor)).Select(lv => lv.Value).ToArray(), this.PenetrationDepth, 
					this.BarkThickness, this.RegularSensorCount, false);
				return OuterExtSensorPositions.ReplaceWith(this, OuterExtPositionScheme.Irregular, this.RegularSensorCount, rawData, false);
			}
			/// <summary>
			/// For each distance slot it takes that pair's two coordinates, pushes both outward
			/// from the centroid by PD and stores their distance; the last two slots get PD and BT.
			/// coordinates must hold the full sensor count in layout order, since pair indexes
			/// reach N-1.
			/// </summary>
			private static double[] GenerateRawIrregluarDataFromCoordinates(Vector2D[] coordinates, double pd, double bt, int regularSensorCount, bool hasBlindSensors)
			{
				if (coordinates == null || coordinates.Length == 0) {
					throw new ArgumentException("No coordinates!");
				}
				Vector2D origo = OuterExtSensorPositions.GetCoordsOrigo(coordinates);
				double[] rawData = new double[RawDataCount(OuterExtPositionScheme.Irregular, regularSensorCount, hasBlindSensors)];
				int fullSensorCount = hasBlindSensors ? (2 * regularSensorCount) : regularSensorCount;
				for (int i = 0; i < rawData.Length; i++) {
					int j = i;
					var indexes = RawIrregularDistanceIndexes(fullSensorCount, ref j);
					if (indexes != null) {
						Vector2D s1 = coordinates[indexes.Value.Key];
						Vector2D s2 = coordinates[indexes.Value.Value];
						// A point 48 from the centroid with PD 2 is measured at 50.
						var correctedCoord1 = (origo + ((s1 - origo).Normalize() * ((s1 - origo).Length + pd)));
						var correctedCoord2 = (origo + ((s2 - origo).Normalize() * ((s2 - origo).Length + pd)));
						rawData[i] = (correctedCoord1 - correctedCoord2).Length;
					}
				}
				rawData[rawData.Length - 2] = pd;
				rawData[rawData.Length - 1] = bt;
				return rawData;
			}
			#endregion
			
			/// <summary>
			/// Keys the geometry is stored under; renaming one means values saved under the old key
			/// are no longer found.
			/// </summary>
			private struct SettingNames
			{
				public const string IsValid = "SensorPos_IsValid";
				public const string SensorCount = "SensorPos_SensorCount";
				public const string PosScheme = "SensorPos_PositionScheme";
				public const string RawData = "SensorPos_RawData";
				public const string HasBlindSensors = "SensorPos_HasBlindSensors";
				public const string BlindSensorDistancesBackup = "SensorPos_BlindSensorDistancesBackup";
			}
		}
}
