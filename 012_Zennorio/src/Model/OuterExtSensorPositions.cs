/*
 * Turns one list of raw measurements for a chosen scheme (ellipse, circle, rectangle, or one of
 * two pairwise distance networks) into 2D sensor coordinates moved inward by the penetration
 * depth. For the shape schemes it also produces per-sensor distances along the outline. Every
 * instance comes from the private constructor, which checks counts, labels each raw value and runs
 * one scheme method inside a try, so bad measurements give an invalid instance carrying the
 * exception instead of a throw. Clone, ReplaceWith, the conversions and the settings loader all
 * build new instances this way and never mutate an existing one. The distance-network layouts can
 * gain or lose interleaved blind sensors; values dropped on such a switch are kept in a backup
 * array, which travels through serialization, so switching back can restore them.
 */
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Model.Math;
using Stitching;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using static System.Math;

namespace Zennorio.Model
{
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	public partial class OuterExtSensorPositions : IEquatable<OuterExtSensorPositions>
	{
		/// <summary>
		/// Besides being the fallback count, 10 is also the rectangle scheme's raw value count in
		/// RawDataCount, and RectanglePositions compares against it to tell whether BT was
		/// supplied.
		/// </summary>
		public const int DefaultSensorCount = 10;
		/// <summary>
		/// Bounds checked on the regular count in the constructor, which also requires the count to
		/// be even; with blind sensors the full count doubles.
		/// </summary>
		public const int MinSensorCount = 6;
		public const int MaxSensorCount = 32;
		public const int MaxBlindSensorCount = 64;
		/// <summary>
		/// Shared zero-length backup used whenever no blind-sensor values need keeping; ReplaceWith
		/// detects it through Length == 0.
		/// </summary>
		private static readonly KeyValuePair<int, double>[] EmptyBackup = new KeyValuePair<int, double>[0];
		/// <summary>
		/// Pairs of (raw data index, value) saved when a distance-network layout switches
		/// blindness, so ReplaceWith can rebuild the dropped values on the way back; the settings
		/// methods write and read them as flat key, value sequences.
		/// </summary>
		private readonly KeyValuePair<int, double>[] blindSensorDistancesBackup;

		public bool HasBlindSensors { get; }

		/// <summary>
		/// FullSensorCount equals RegularSensorCount, doubled when blind sensors are interleaved:
		/// even indexes are regular sensors and odd indexes are blind ones.
		/// </summary>
		public int RegularSensorCount { get; private set; }
		public int FullSensorCount { get; private set; }
		public OuterExtPositionScheme Scheme { get; }

		/// <summary>
		/// One read-only entry per raw value, labelled by RawDataName; Clone, conversions and
		/// serialization all rebuild from these values.
		/// </summary>
		public IList<LayoutValue<double>> RawData { get; }
		/// <summary>
		/// False when the scheme method threw; ErrorMessage and Error then hold that exception, and
		/// the geometry properties hold whatever was written before the throw.
		/// </summary>
		public bool IsValid { get; private set; }
		public string ErrorMessage { get; private set; }
		public Exception Error { get; private set; }

		/// <summary>
		/// Sensor positions after the inward shift by PenetrationDepth; ConvertToIrregular and
		/// GetCoordDistances push them back out before measuring distances.
		/// </summary>
		public IList<LayoutValue<Vector2D>> PlaneCoordinates { get; private set; }
		public double MaxRadius { get; private set; }

		public double PenetrationDepth { get; private set; }

		public double BarkThickness { get; private set; }

		/// <summary>
		/// Filled only by the ellipse, circle and rectangle methods and left empty by the
		/// distance-network schemes.
		/// </summary>
		public IList<LayoutValue<double>> SensorCurveDistances { get; private set; }

		public const string Irregular3MethodName = "Irregular3Positions";

		// i = index in RawData array
		private static KeyValuePair<int, int>? RawIrregularDistanceIndexes(int fullSensorCount, int i,
			bool irregular3)
		{
			// Maps raw value index i to the sensor pair whose distance it holds, or to null for
			// the trailing PD and BT slots.
			if (irregular3)
			{
				// 3 Method: three edges per sensor, up to 3 hops away.
				if (i >= fullSensorCount * 3)
				{
					return null; // Penetration depth, bark thickness
				}

				// Index i equals 3 * from + (dist - 1) in the pair sequence, so with 6 sensors i =
				// 17 gives (5, 2).
				var p = GetIrregular3SensorIndexPairs(fullSensorCount).ElementAt(i);
				return new KeyValuePair<int, int>(p.Item1, p.Item2);
			}

			// 2 Method: "main spokes" plus "spare threads".
			// Main spokes from sensor 0 to each other sensor
			for (int other = 1; other != fullSensorCount; other++)
			{
				// The first N - 1 indexes are spokes (other, 0) for other = 1..N-1; i counts down
				// until it reaches the wanted slot.
				if (i == 0)
				{
					return new KeyValuePair<int, int>(other, 0);
				}
				else
				{
					i -= 1;
				}
			}

			// Spare threads from each non-opposite sensor to the opposite sensor
			for (int other = 1; other != fullSensorCount; other++)
			{
				// Sensor N/2 is skipped because its spoke is the shared base, which leaves N - 2
				// spare pairs and 2N - 3 distances in all. With N = 6, index 5 gives (1, 3), index
				// 8 gives (5, 3), and 9 and 10 are PD and BT.
				if (fullSensorCount / 2 != other)
				{
					if (i == 0)
					{
						return new KeyValuePair<int, int>(other, fullSensorCount / 2);
					}
					else
					{
						i -= 1;
					}
				}
			}

			// Reached for the PD and BT slots of the Irregular scheme.
			return null;
		}

		[SuppressMessage("ReSharper", "TupleElementNamesAttribute")]
		private static IEnumerable<(int, int)> GetIrregular3SensorIndexPairs(int fullSensorCount)
		{
			// For each sensor this yields its edges to the next three sensors round the ring,
			// modulo the count, in the same order as the Irregular3 raw data. With 6 sensors the
			// distance-3 pairs occur in both directions, such as (0, 3) and (3, 0), as separate
			// raw values.
			for (var from = 0; from < fullSensorCount; from++)
			{
				for (var dist = 1; dist <= 3; dist++)
				{
					var to = (from + dist) % fullSensorCount;
					yield return (from, to);
				}
			}
		}

		/// <summary>
		/// Turns the index pair into sensor labels, so in a blind layout the pair (3, 0) becomes L2
		/// and 1.
		/// </summary>
		public static KeyValuePair<string, string>? RawIrregularDistanceNames(int fullSensorCount, int i,
			bool hasBlindSensors, bool irregular3)
		{
			var idxs = RawIrregularDistanceIndexes(fullSensorCount, i, irregular3);
			return idxs == null
				? null as KeyValuePair<string, string>?
				: new KeyValuePair<string, string>(GetSensorText(hasBlindSensors, idxs.Value.Key),
					GetSensorText(hasBlindSensors, idxs.Value.Value));
		}

		/// <summary>
		/// Label for raw value i: pair labels followed by PD and BT for the distance networks, and
		/// fixed names for the shape schemes. An index past the scheme's count throws
		/// ArgumentOutOfRangeException, which Clone relies on to end its search.
		/// </summary>
		private static string RawDataName(OuterExtPositionScheme scheme, int fullSensorCount, int i, bool hasBlindSensors)
		{
			switch (scheme)
			{
				case OuterExtPositionScheme.Irregular:
				case OuterExtPositionScheme.Irregular3:
					var irregular3 = scheme == OuterExtPositionScheme.Irregular3;
					var idxs = RawIrregularDistanceNames(fullSensorCount, i, hasBlindSensors, irregular3);
					if (idxs != null)
					{
						return idxs.Value.Key + " - " + idxs.Value.Value;
					}

					// RawDataCount expects the regular count, so a blind full count is halved here
					// and doubled back inside that call.
					int dataCount = RawDataCount(scheme, hasBlindSensors ? fullSensorCount / 2 : fullSensorCount,
						hasBlindSensors);
					if (i == dataCount - 2)
					{
						return "PD";
					}

					if (i == dataCount - 1)
					{
						return "BT";
					}

					throw new ArgumentOutOfRangeException();
				case OuterExtPositionScheme.Ellipse:
					switch (i)
					{
						case 0:
							return "D1";
						case 1:
							return "D2";
						case 2:
							return "C";
						case 3:
							return "PD";
						case 4:
							return "BT";
						default:
							throw new ArgumentOutOfRangeException();
					}
				case OuterExtPositionScheme.Circle:
					switch (i)
					{
						case 0:
							return "C";
						case 1:
							return "PD";
						case 2:
							return "BT";
						default:
							throw new ArgumentOutOfRangeException();
					}
				case OuterExtPositionScheme.Rectangle:
					switch (i)
					{
						case 0:
							return "A";
						case 1:
							return "B";
						case 2:
							return "ASC";
						case 3:
							return "BSC";
						case 4:
							return "LeftPad";
						case 5:
							return "RightPad";
						case 6:
							return "TopPad";
						case 7:
							return "BottomPad";
						case 8:
							return "PD";
						case 9:
							return "BT";
						default:
							throw new ArgumentOutOfRangeException();
					}
				default:
					throw new NotSupportedException("PositionScheme '" + scheme + "' not supported.");
			}
		}

		/// <summary>
		/// Labels are 1-based. In blind layouts two indexes share a number and the odd one gets an
		/// L prefix: index 4 gives 3 and index 5 gives L3, while without blind sensors index 5
		/// gives 6.
		/// </summary>
		private static string GetSensorText(bool hasBlindSensors, int index)
		{
			var sensorNumber = (hasBlindSensors ? index / 2 + 1 : index + 1).ToString(CultureInfo.InvariantCulture);
			var sensorText = hasBlindSensors && index % 2 == 1 ? "L" + sensorNumber : sensorNumber;
			return sensorText;
		}

		public enum RawDataKind
		{
			RegularSensor,
			BlindSensor,
			Other, // PD, BT
		}

		/// <summary>
		/// Builds a labelled value. isSensor false always gives Kind Other; for the
		/// distance-network schemes the index is also mapped to a sensor pair, stored as -1, -1
		/// when none exists.
		/// </summary>
		private static LayoutValue<T> GetLayoutValue<T>(OuterExtPositionScheme scheme, int regularSensorCount,
			bool hasBlindSensors, int index, T value, string text, bool isSensor)
		{
			int fullCount = hasBlindSensors ? regularSensorCount * 2 : regularSensorCount;

			var distancePair =
				scheme == OuterExtPositionScheme.Irregular || scheme == OuterExtPositionScheme.Irregular3
					? RawIrregularDistanceIndexes(fullCount, index, scheme == OuterExtPositionScheme.Irregular3)
					: (KeyValuePair<int, int>?)null;

			var kind = !isSensor
				? RawDataKind.Other
				: hasBlindSensors && index % 2 == 1
					? RawDataKind.BlindSensor
					: RawDataKind.RegularSensor;
			return new LayoutValue<T>(
				kind,
				index,
				text,
				value,
				distancePair?.Key ?? -1,
				distancePair?.Value ?? -1);
		}

		/// <summary>
		/// With N as the full count, Irregular holds 2N - 3 distances plus PD and BT, and
		/// Irregular3 holds 3N distances plus PD and BT. For example, 8 regular sensors with blind
		/// ones give N = 16, which means 31 and 50 values.
		/// </summary>
		public static int RawDataCount(OuterExtPositionScheme scheme, int regularSensorCount, bool hasBlindSensors)
		{
			var fullCount = hasBlindSensors ? regularSensorCount * 2 : regularSensorCount;
			switch (scheme)
			{
				case OuterExtPositionScheme.Irregular:
					return 2 * fullCount - 1;
				case OuterExtPositionScheme.Ellipse:
					return 5;
				case OuterExtPositionScheme.Circle:
					return 3;
				case OuterExtPositionScheme.Rectangle:
					return DefaultSensorCount;
				case OuterExtPositionScheme.Irregular3:
					// See comments in the irregular3 positions function.
					return fullCount * 3 + 2;
				default:
					throw CallInfo.DecorateException(new NotSupportedException("PositionScheme '" + scheme + "' not supported."));
			}
		}

		/// <summary>
		/// Accepts RawDataCount values or one fewer; the ellipse, circle, rectangle and Irregular
		/// methods treat the shorter array as BT missing and set BT to 0.
		/// </summary>
		private OuterExtSensorPositions(OuterExtPositionScheme scheme, int regularSensorCount,
			IList<double> raw_data, KeyValuePair<int, double>[] blindBackup, bool hasBlindSensors)
		{
			Ensure.IsGreaterThanOrEqualTo(regularSensorCount, nameof(regularSensorCount), MinSensorCount,
				nameof(MinSensorCount));
			Ensure.IsLessThanOrEqualTo(regularSensorCount, nameof(regularSensorCount), MaxSensorCount,
				nameof(MaxSensorCount));
			Ensure.IsEven(regularSensorCount, nameof(regularSensorCount));
			Ensure.IsNotNull(raw_data, nameof(raw_data));
			Ensure.IsInRange(raw_data.Count, "raw_data.Count", RawDataCount(scheme, regularSensorCount, hasBlindSensors) - 1,
				"RawDataCount(scheme, sensor_count) - 1", RawDataCount(scheme, regularSensorCount, hasBlindSensors),
				"RawDataCount(scheme, sensor_count)");

			blindSensorDistancesBackup = blindBackup ?? throw new ArgumentNullException(nameof(blindBackup));
			Scheme = scheme;
			HasBlindSensors = hasBlindSensors;
			RegularSensorCount = regularSensorCount;
			FullSensorCount = hasBlindSensors ? regularSensorCount * 2 : regularSensorCount;
			// Every raw value gets its label here, and error messages and ReplaceWith's
			// blind-value filter later read these labels.
			RawData = raw_data
				.Select((data, index) => GetLayoutValue(scheme, regularSensorCount, hasBlindSensors, index, data,
					RawDataName(scheme, FullSensorCount, index, hasBlindSensors), false))
				.ToList().AsReadOnly();

			var coords = new List<LayoutValue<Vector2D>>(FullSensorCount);
			var scDistances = new List<LayoutValue<double>>(FullSensorCount);
			double max_r = 0;
			double pd = 0, bt = 0;
			// Any exception from the scheme method marks the instance invalid instead of escaping.
			// Because the lists and out variables are written in place, any coordinates and values
			// set before the throw remain.
			try
			{
				switch (Scheme)
				{
					case OuterExtPositionScheme.Irregular:
						IrregularPositions(raw_data, RegularSensorCount, FullSensorCount, hasBlindSensors, out max_r, out pd, out bt, coords);
						break;
					case OuterExtPositionScheme.Irregular3:
						Irregular3Positions(raw_data, RegularSensorCount, FullSensorCount, hasBlindSensors, out max_r, out pd, out bt, coords);
						break;
					case OuterExtPositionScheme.Ellipse:
						EllipsePositions(OuterExtPositionScheme.Ellipse, raw_data, RegularSensorCount, FullSensorCount, hasBlindSensors, out max_r, out pd, out bt, coords, scDistances);
						break;
					case OuterExtPositionScheme.Circle:
						CirclePositions(raw_data, RegularSensorCount, FullSensorCount, hasBlindSensors, out max_r, out pd, out bt, coords, scDistances);
						break;
					case OuterExtPositionScheme.Rectangle:
						RectanglePositions(raw_data, RegularSensorCount, FullSensorCount, hasBlindSensors, out max_r, out pd, out bt, coords, scDistances);
						break;
					default:
						throw new NotSupportedException("PositionScheme '" + Scheme + "' not supported.");
				}

				IsValid = true;
			}
			catch (Exception ex)
			{
				ErrorMessage = ex.Message;
				Error = ex;
			}

			MaxRadius = max_r;
			PenetrationDepth = pd;
			BarkThickness = bt;
			PlaneCoordinates = coords.AsReadOnly();
			SensorCurveDistances = scDistances.AsReadOnly();
		}

		/// <summary>
		/// Reads the last used count and scheme from settings, defaulting to 10 sensors and
		/// Ellipse. An unknown scheme name makes Enum.Parse throw, and an odd count or one outside
		/// 6..32 fails the constructor's checks.
		/// </summary>
		public static OuterExtSensorPositions CreateEmpty(IApplicationSettings appSettings)
		{
			if (appSettings == null)
			{
				throw new ArgumentNullException(nameof(appSettings));
			}

			var sensorCount = appSettings.ReadInt32((SettingPath)"/LastUsedData/SpatialContent/SensorCount", DefaultSensorCount);
			var posScheme = (OuterExtPositionScheme)Enum.Parse(typeof(OuterExtPositionScheme),
				appSettings.ReadString((SettingPath)"/LastUsedData/SpatialContent/PositionScheme", nameof(OuterExtPositionScheme.Ellipse)));
			// All-zero measurements fail the first check of every scheme method, so both this
			// instance and its clone are invalid; the clone differs only in having PD set to 1.
			var geo = new OuterExtSensorPositions(posScheme, sensorCount,
				new double[RawDataCount(posScheme, sensorCount, false)], EmptyBackup, hasBlindSensors: false);
			return geo.Clone(1);
		}
		/// <summary>
		/// Builds a layout without blind sensors or backup; rawData may be one value shorter than
		/// RawDataCount, as the constructor allows.
		/// </summary>
		public static OuterExtSensorPositions ImportFromF3DX(OuterExtPositionScheme scheme, int sensorCount, double[] rawData)
		{
			return new OuterExtSensorPositions(scheme, sensorCount, rawData, EmptyBackup, false);
		}
		/// <summary>
		/// Rebuilds from the current raw values and can replace PD and BT; BT is written to the
		/// slot right after PD, which is where RawDataName places it for every scheme.
		/// </summary>
		public OuterExtSensorPositions Clone(double? pd = null, double? bt = null)
		{
			// Walks the labels from 0 until it finds PD, which is index 3 for Ellipse, 8 for
			// Rectangle and 2N - 3 for Irregular; running past the last label turns the
			// ArgumentOutOfRangeException into a plain Exception.
			int IndexOfPD()
			{
				int index = 0;

				while (true)
				{
					string currentName;
					try
					{
						currentName = RawDataName(Scheme, FullSensorCount, index, HasBlindSensors);
					}
					catch (ArgumentOutOfRangeException)
					{
						throw new Exception("Could not find penetration depth!");
					}

					if (string.Equals(currentName, "PD", StringComparison.Ordinal))
					{
						return index;
					}

					index++;
				}
			}

			var raw_data = RawData.Select(lv => lv.Value).ToArray();
			if (pd != null)
			{
				raw_data[IndexOfPD()] = (double)pd;
			}

			if (bt != null)
			{
				raw_data[IndexOfPD() + 1] = (double)bt;
			}

			return new OuterExtSensorPositions(Scheme, RegularSensorCount, raw_data, blindSensorDistancesBackup, HasBlindSensors);
		}

		/// <summary>
		/// The delegate receives each labelled value, so it can decide by Kind, Text or Index;
		/// scheme, counts and backup stay the same.
		/// </summary>
		public OuterExtSensorPositions Clone(Func<LayoutValue<double>, double> processRawData)
		{
			if (processRawData == null)
			{
				throw new ArgumentNullException(nameof(processRawData));
			}

			var raw_data = RawData.Select(param => processRawData(param)).ToArray();

			return new OuterExtSensorPositions(Scheme, RegularSensorCount, raw_data, blindSensorDistancesBackup, HasBlindSensors);
		}

		/// <summary>
		/// Re-expresses any layout as Irregular spoke and spare distances measured between its
		/// coordinates, and drops the backup. An invalid source leaves every value at 0, so the
		/// result is invalid too.
		/// </summary>
		public OuterExtSensorPositions ConvertToIrregular()
		{
			if (Scheme == OuterExtPositionScheme.Irregular)
			{
				return this;
			}

			var values = new double[RawDataCount(OuterExtPositionScheme.Irregular, RegularSensorCount, HasBlindSensors)];

			if (IsValid)
			{
				IList<LayoutValue<Vector2D>> LvCoords;

				// PlaneCoordinates were moved inward by PD, so each point is pushed back out along
				// its direction from the origin before measuring; a point at length 14 with PD 1
				// returns to length 15.
				if (PenetrationDepth == 0)
				{
					LvCoords = PlaneCoordinates;
				}
				else
				{
					LvCoords = new List<LayoutValue<Vector2D>>(PlaneCoordinates.Count);

					for (int i = 0; i < PlaneCoordinates.Count; i++)
					{
						var cur = PlaneCoordinates[i];
						var coord = cur.Value;
						coord += coord * (PenetrationDepth / coord.Length);

						LvCoords.Add(cur.WithValue(coord));
					}
				}

				// values.Length - 2 covers exactly the 2N - 3 distance slots, so each index here
				// maps to a pair and .Value has a value to return.
				for (int i = 0; i < values.Length - 2; ++i)
				{
					var pair = RawIrregularDistanceIndexes(FullSensorCount, i, false).Value;

					double var = (LvCoords[pair.Value].Value - LvCoords[pair.Key].Value).Length;
					values[i] = var;
				}

				values[values.Length - 2] = PenetrationDepth;
				values[values.Length - 1] = BarkThickness;
			}

			return new OuterExtSensorPositions(OuterExtPositionScheme.Irregular, RegularSensorCount, values,
				EmptyBackup, HasBlindSensors);
		}

		/// <summary>
		/// raw_data holds D1, D2, C, PD and optionally BT. D1 lies along Y and D2 along X, and the
		/// whole outline is scaled by q so that its perimeter agrees with C.
		/// </summary>
		private static void EllipsePositions(OuterExtPositionScheme scheme, IList<double> raw_data, int regularSensorCount, int fullSensorCount, bool hasBlindSensors, out double max_r, out double pd, out double bt, IList<LayoutValue<Vector2D>> coords, IList<LayoutValue<double>> scd)
		{
			const double Pi = PI;
			var d1 = raw_data[0];
			if (d1 < 0.1)
			{
				throw CallInfo.DecorateException(new IncorrectArgumentException("D1"));
			}

			var d2 = raw_data[1];
			if (d2 < 0.1)
			{
				throw CallInfo.DecorateException(new IncorrectArgumentException("D2"));
			}

			var circ = raw_data[2];
			if (circ < 0.1)
			{
				throw CallInfo.DecorateException(new IncorrectArgumentException("C"));
			}
			// C must also be above 10, so any value from 0.1 up to 10 is rejected here.
			if (circ <= 10)
				throw CallInfo.DecorateException(new IncorrectArgumentException("C"));

			pd = raw_data[3];
			if (pd < 0)
			{
				throw CallInfo.DecorateException(new IncorrectArgumentException("PD"));
			}

			if (raw_data.Count == 5)
			{
				bt = raw_data[4];
				if (bt < 0)
				{
					throw CallInfo.DecorateException(new IncorrectArgumentException("BT"));
				}
			}
			else
			{
				bt = 0;
			}

			// create proportionality factor for distance between positions

			double q = circ / (2 * ((Pi * d1 * d2) + Pow(d1 - d2, 2)) / (d1 + d2));
			// A perimeter ratio off by more than 15% rejects the shape as an ellipse, and an axis
			// ratio above 3.5 is rejected next.
			if (q > 1.15 || q < 0.85)
			{
				throw CallInfo.DecorateException(new TooFarFromEllipseException());
			}

			if (d1 / d2 > 3.5 || d2 / d1 > 3.5)
			{
				throw CallInfo.DecorateException(new TooPlaneException());
			}
			// create inner coordinates

			for (var i = 0; i != fullSensorCount; i++)
			{
				var AddCoord = new Vector2D(
					-q * d2 / 2 * Sin(i * 2 * Pi / fullSensorCount),
					q * d1 / 2 * Cos(i * 2 * Pi / fullSensorCount));
				coords.Add(GetLayoutValue(scheme, regularSensorCount, hasBlindSensors, coords.Count, AddCoord, GetSensorText(hasBlindSensors, coords.Count), true));
			}

			for (var i = 0; i != fullSensorCount; i++)
			{
				var distance = 0d;

				// Sums 1000 left-endpoint steps of arc length from parameter 0 to 2πi/N for
				// semi-axes D2/2 and D1/2, then scales by q and rounds to 0.1. A circle with D =
				// 30, N = 10 and q = 1 gives 9.4 for sensor 1.
				for (var j = 0; j != 1000; j++)
				{
					var phi = j * i * 2 * Pi / fullSensorCount / 1000;
					distance += i * Pi * Sqrt((d2 * d2) * (Cos(phi) * Cos(phi)) +
											  (d1 * d1) * (Sin(phi) * Sin(phi))) / fullSensorCount / 1000 * q;
				}
				scd.Add(GetLayoutValue(scheme, regularSensorCount, hasBlindSensors, scd.Count, Round(10 * distance) / 10, GetSensorText(hasBlindSensors, scd.Count), false));
			}

			// Each point moves PD toward the centre along its own radius, and MaxRadius is the
			// largest shifted length.
			max_r = 0;
			for (var i = 0; i != fullSensorCount; ++i)
			{
				var position = coords[i].Value;
				var normalizedIn = position / position.Length;
				position -= normalizedIn * pd;
				coords[i] = coords[i].WithValue(position);

				max_r = Max(position.Length, max_r);
			}
		}

		/// <summary>
		/// r = C/π is passed as both D1 and D2, which makes q equal 1 up to rounding in
		/// EllipsePositions. The five-value array supplies 0 for a missing PD or BT, and entries
		/// are tagged with the Circle scheme.
		/// </summary>
		private static void CirclePositions(IList<double> raw_data, int regularSensorCount, int fullSensorCount, bool hasBlindSensors, out double max_r, out double pd, out double bt, IList<LayoutValue<Vector2D>> coords, IList<LayoutValue<double>> scd)
		{
			var circ = raw_data[0];
			if (circ <= 0.1)
			{
				throw CallInfo.DecorateException(new IncorrectArgumentException("C"));
			}
			if (circ <= 10)
				throw CallInfo.DecorateException(new IncorrectArgumentException("C"));

			var r = circ / PI;
			var tempPd = raw_data.Count >= 2 ? raw_data[1] : 0;
			var tempBt = raw_data.Count >= 3 ? raw_data[2] : 0;
			EllipsePositions(OuterExtPositionScheme.Circle,
				new[] { r, r, circ, tempPd, tempBt },
				regularSensorCount,
				fullSensorCount,
				hasBlindSensors,
				out max_r, out pd, out bt, coords, scd);
		}

		/// <summary>
		/// raw_data holds A, B, the sensor counts for the A and B sides, four pads, PD and
		/// optionally BT. Sensors run along the top from right to left, down the left side, along
		/// the bottom from left to right and up the right side, with each edge set PD inside the
		/// rectangle.
		/// </summary>
		private static void RectanglePositions(IList<double> raw_data, int regularSensorCount, int fullSensorCount,
			bool hasBlindSensors,
			out double max_r, out double pd, out double bt, IList<LayoutValue<Vector2D>> coords, IList<LayoutValue<double>> scd)
		{
			var a = raw_data[0] / 2;
			if (a <= 0)
			{
				throw CallInfo.DecorateException(new IncorrectArgumentException("A"));
			}

			var b = raw_data[1] / 2;
			if (b <= 0)
			{
				throw CallInfo.DecorateException(new IncorrectArgumentException("B"));
			}

			// Sensor counts are truncated to int, so 2.9 becomes 2.
			var ascn = (int)raw_data[2];
			if (ascn < 0)
			{
				throw CallInfo.DecorateException(new IncorrectArgumentException("ASC"));
			}

			var bscn = (int)raw_data[3];
			if (bscn < 0)
			{
				throw CallInfo.DecorateException(new IncorrectArgumentException("BSC"));
			}

			// Both A sides carry ascn sensors and both B sides carry bscn, so together they must
			// match the full count.
			if (2 * (ascn + bscn) != fullSensorCount)
			{
				throw CallInfo.DecorateException(new SensorCountMissmatchException());
			}
			var l = raw_data[4];
			if (l < 0)
			{
				throw CallInfo.DecorateException(new IncorrectArgumentException("LeftPad"));
			}

			var r = raw_data[5];
			if (r < 0)
			{
				throw CallInfo.DecorateException(new IncorrectArgumentException("RightPad"));
			}

			var t = raw_data[6];
			if (t < 0)
			{
				throw CallInfo.DecorateException(new IncorrectArgumentException("TopPad"));
			}

			var bot = raw_data[7];
			if (bot < 0)
			{
				throw CallInfo.DecorateException(new IncorrectArgumentException("BottomPad"));
			}

			pd = raw_data[8];
			if (pd < 0)
			{
				throw CallInfo.DecorateException(new IncorrectArgumentException("PD"));
			}

			if (raw_data.Count == DefaultSensorCount)
			{
				bt = raw_data[9];
				if (bt < 0)
				{
					throw CallInfo.DecorateException(new IncorrectArgumentException("BT"));
				}
			}
			else
			{
				bt = 0;
			}

			// Spacing spreads a side's sensors between its two pads, and a single sensor falls
			// back to the left or top pad. For example, A = 40, B = 20, 3 and 2 sensors and all
			// pads 5 give a = 20, b = 10, wx = 15, wy = 10, with top sensors at x = 15, 0, -15.
			var wx = ascn > 1 ? (2 * a - l - r) / (ascn - 1) : l;
			var wy = bscn > 1 ? (2 * b - t - bot) / (bscn - 1) : t;

			var currentDistance = 0d;
			for (var i = 0; i < ascn; i++)
			{
				coords.Add(GetLayoutValue(OuterExtPositionScheme.Rectangle, regularSensorCount, hasBlindSensors, coords.Count,
					new Vector2D(a - r - i * wx, b - pd),
					GetSensorText(hasBlindSensors, coords.Count), true));
				scd.Add(GetLayoutValue(OuterExtPositionScheme.Rectangle, regularSensorCount, hasBlindSensors, scd.Count,
					currentDistance, GetSensorText(hasBlindSensors, scd.Count), false));
				currentDistance += wx;
			}

			// The loop's last increment is taken back and replaced by the path round the corner:
			// the last top sensor sits l from the left side, then t down to the first left sensor.
			// In the example the distances run 0, 15, 30, then 40 and 50.
			currentDistance += l + t - wx;
			for (var i = 0; i < bscn; i++)
			{
				coords.Add(GetLayoutValue(OuterExtPositionScheme.Rectangle, regularSensorCount, hasBlindSensors, coords.Count,
					new Vector2D(-a + pd, b - t - i * wy),
					GetSensorText(hasBlindSensors, coords.Count), true));
				scd.Add(GetLayoutValue(OuterExtPositionScheme.Rectangle, regularSensorCount, hasBlindSensors, scd.Count,
					currentDistance, GetSensorText(hasBlindSensors, scd.Count), false));
				currentDistance += wy;
			}

			// Same corner step at the bottom left: bot down to the corner, then l across to the
			// first bottom sensor, which gives 60 in the example.
			currentDistance += bot + l - wy;
			for (var i = 0; i < ascn; i++)
			{
				coords.Add(GetLayoutValue(OuterExtPositionScheme.Rectangle, regularSensorCount, hasBlindSensors, coords.Count,
					new Vector2D(-a + l + i * wx, -b + pd),
					GetSensorText(hasBlindSensors, coords.Count), true));
				scd.Add(GetLayoutValue(OuterExtPositionScheme.Rectangle, regularSensorCount, hasBlindSensors, scd.Count,
					currentDistance, GetSensorText(hasBlindSensors, scd.Count), false));
				currentDistance += wx;
			}

			currentDistance += r + bot - wx;
			for (var i = 0; i < bscn; i++)
			{
				coords.Add(GetLayoutValue(OuterExtPositionScheme.Rectangle, regularSensorCount, hasBlindSensors, coords.Count,
					new Vector2D(a - pd, -b + bot + i * wy),
					GetSensorText(hasBlindSensors, coords.Count), true));
				scd.Add(GetLayoutValue(OuterExtPositionScheme.Rectangle, regularSensorCount, hasBlindSensors, scd.Count,
					currentDistance, GetSensorText(hasBlindSensors, scd.Count), false));
				currentDistance += wy;
			}
			// MaxRadius is the rectangle's half-diagonal, without PD subtracted.
			max_r = Sqrt(Pow(a, 2) + Pow(b, 2));
		}

		/// <summary>
		/// Arithmetic mean of the given points.
		/// </summary>
		private static Vector2D GetCoordsOrigo(Vector2D[] coords)
		{
			var origo_x = 0d;
			var origo_y = 0d;
			foreach (var coord in coords)
			{
				origo_x += coord.X;
				origo_y += coord.Y;
			}
			return new Vector2D(origo_x / coords.Length, origo_y / coords.Length);
		}

		/// <summary>
		/// Places sensor 0 at the origin and sensor N/2 on the positive Y axis at base distance
		/// raw[N/2 - 1]. Every other sensor is then located from its spoke to sensor 0 and its
		/// spare thread to sensor N/2.
		/// </summary>
		private static void IrregularPositions(IList<double> raw_data, int regularSensorCount, int fullSensorCount, bool hasBlindSensors, out double max_r, out double pd, out double bt, IList<LayoutValue<Vector2D>> coords)
		{
			// Only the 2N - 3 distances must be positive; PD and BT are handled further down.
			for (int i = 0; i != RawDataCount(OuterExtPositionScheme.Irregular, regularSensorCount, hasBlindSensors) - 2; ++i)
			{
				if (raw_data[i] <= 0)
				{
					throw CallInfo.DecorateException(new DataNotPositiveException(RawDataName(OuterExtPositionScheme.Irregular, fullSensorCount, i, hasBlindSensors)));
				}
			}

			// For sensor i below N/2 the spare thread is at i + N - 2; above N/2, skipping the
			// opposite sensor shifts it to i + N - 3. Degenerate triangles pass because
			// TriangleTest uses >=.
			for (var i = 1; i != fullSensorCount / 2; ++i)
			{
				if (!TriangleTest(raw_data[i - 1], raw_data[i + fullSensorCount - 2], raw_data[fullSensorCount / 2 - 1]))
				{
					throw CallInfo.DecorateException(new TriangleConditionVanishedException(
								RawDataName(OuterExtPositionScheme.Irregular, fullSensorCount, i - 1, hasBlindSensors),
								RawDataName(OuterExtPositionScheme.Irregular, fullSensorCount, i + fullSensorCount - 2, hasBlindSensors),
								RawDataName(OuterExtPositionScheme.Irregular, fullSensorCount, fullSensorCount / 2 - 1, hasBlindSensors)));
				}
			}

			for (int i = fullSensorCount / 2 + 1; i != fullSensorCount; ++i)
			{
				if (!TriangleTest(raw_data[i - 1], raw_data[i + fullSensorCount - 3], raw_data[fullSensorCount / 2 - 1]))
				{
					throw CallInfo.DecorateException(new TriangleConditionVanishedException(
								RawDataName(OuterExtPositionScheme.Irregular, fullSensorCount, i - 1, hasBlindSensors),
								RawDataName(OuterExtPositionScheme.Irregular, fullSensorCount, i + fullSensorCount - 3, hasBlindSensors),
								RawDataName(OuterExtPositionScheme.Irregular, fullSensorCount, fullSensorCount / 2 - 1, hasBlindSensors)));
				}
			}

			// With the full array, PD and BT are the last two values; with one fewer, the last
			// value is PD and BT is 0. Abs makes negative input positive.
			if (raw_data.Count == RawDataCount(OuterExtPositionScheme.Irregular, regularSensorCount, hasBlindSensors))
			{
				pd = Abs(raw_data[raw_data.Count - 2]);
				if (pd < 0)
				{
					throw CallInfo.DecorateException(new IncorrectArgumentException("PD"));
				}
				bt = Abs(raw_data[raw_data.Count - 1]);
				if (bt < 0)
				{
					throw CallInfo.DecorateException(new IncorrectArgumentException("BT"));
				}
			}
			else
			{
				pd = Abs(raw_data[raw_data.Count - 1]);
				if (pd < 0)
				{
					throw CallInfo.DecorateException(new ArgumentException("PD"));
				}

				bt = 0;
			}

			coords.Add(GetLayoutValue(OuterExtPositionScheme.Irregular, regularSensorCount, hasBlindSensors, coords.Count,
				new Vector2D(), GetSensorText(hasBlindSensors, coords.Count), true));
			// Trilateration along the base: origin_x = (d0² - dM² + D²) / 2D is the position along
			// the base, and √(d0² - origin_x²), clamped at 0, is the sideways offset. D = 10, d0 =
			// 6, dM = 8 give 3.6 and 4.8, so the point is (4.8, 3.6). The first half goes to
			// positive X and the second half to negative X.
			for (int i = 1; i != fullSensorCount / 2; ++i)
			{
				double origin_x = (double)(Pow(raw_data[i - 1], 2) -
								   Pow(raw_data[i + fullSensorCount - 2], 2) +
								   Pow(raw_data[fullSensorCount / 2 - 1], 2)) /
								  raw_data[fullSensorCount / 2 - 1] / 2;
				double origin_y = Pow(raw_data[i - 1], 2) -
								  origin_x * origin_x;
				if (origin_y < 0)
				{
					origin_y = 0;
				}
				coords.Add(GetLayoutValue(OuterExtPositionScheme.Irregular, regularSensorCount, hasBlindSensors, coords.Count,
					new Vector2D(Sqrt(origin_y), origin_x),
					GetSensorText(hasBlindSensors, coords.Count), true));
			}
			coords.Add(GetLayoutValue(OuterExtPositionScheme.Irregular, regularSensorCount, hasBlindSensors, coords.Count,
				new Vector2D(0, raw_data[fullSensorCount / 2 - 1]), GetSensorText(hasBlindSensors, coords.Count), true));
			for (int i = fullSensorCount / 2 + 1; i != fullSensorCount; ++i)
			{
				double origin_x = (double)(Pow(raw_data[i - 1], 2) - Pow(raw_data[i + fullSensorCount - 3], 2) +
								   Pow(raw_data[fullSensorCount / 2 - 1], 2)) /
								  raw_data[fullSensorCount / 2 - 1] / 2;
				double origin_y = Pow(raw_data[i - 1], 2) -
								  origin_x * origin_x;
				if (origin_y < 0)
				{
					origin_y = 0;
				}
				coords.Add(GetLayoutValue(OuterExtPositionScheme.Irregular, regularSensorCount, hasBlindSensors, coords.Count,
					new Vector2D(-Sqrt(origin_y), origin_x),
					GetSensorText(hasBlindSensors, coords.Count), true));
			}

			// Each point becomes centroid minus point, which centres the layout on the origin and
			// mirrors it through the origin; PD is then taken off each radius as in the ellipse
			// method.
			var v = GetCoordsOrigo(coords.Select(lv => lv.Value).ToArray());

			max_r = 0;
			for (int i = 0; i != fullSensorCount; ++i)
			{
				coords[i] = coords[i].WithValue(v - coords[i].Value);

				var position = coords[i].Value;
				// substract penetration
				var curVec = position;
				position -= curVec * (pd / curVec.Length);

				coords[i] = coords[i].WithValue(position);

				max_r = Max(position.Length, max_r);
			}
		}

		/// <summary>
		/// Non-strict check, so sides 3, 4 and 7 pass.
		/// </summary>
		private static bool TriangleTest(double a, double b, double c)
		{
			return a + b >= c && a + c >= b && b + c >= a;
		}

		/// <summary>
		/// Each inequality gets 15% slack by default, since 1.15·(a + b) only has to reach c; sides
		/// 3, 4, 7.9 pass because 8.05 ≥ 7.9.
		/// </summary>
		private static bool TriangleTest_Irregular3(double a, double b, double c, double toleranceMultiplier = 1.15)
		{
			return GreaterOrEqual(a + b, c, toleranceMultiplier) && GreaterOrEqual(a + c, b, toleranceMultiplier) && GreaterOrEqual(b + c, a, toleranceMultiplier);
		}

		/// <summary>
		/// Rejects a negative bound; distances that reach here were already checked to be positive.
		/// </summary>
		private static bool GreaterOrEqual(double value, double lowerBound, double toleranceMultiplier = 1.15)
		{
			if (lowerBound < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(lowerBound));
			}

			return toleranceMultiplier * value >= lowerBound;
		}

		/// <summary>
		/// Rotates vector counter-clockwise.
		/// </summary>
		private static Vector2D RotCcw(Vector2D v, double theta)
		{
			double ctheta = Cos(theta);
			double stheta = Sin(theta);
			return new Vector2D(ctheta * v.X - stheta * v.Y, stheta * v.X + ctheta * v.Y);
		}

		/// <summary>
		/// Checks the 3N ring distances, fits coordinates to them with the Stitching library in
		/// metres, then centres, orients and shifts the result like the other schemes.
		/// </summary>
		private static void Irregular3Positions(IList<double> raw_data, int regularSensorCount, int fullSensorCount, bool hasBlindSensors,
			out double max_r, out double pd, out double bt, IList<LayoutValue<Vector2D>> coords)
		{
			double CmToM(double cm) => cm / 100;
			double MToCm(double m) => m * 100;
			string VecNameText((int, int) edge) =>
				GetSensorText(hasBlindSensors, edge.Item1) + " - " + GetSensorText(hasBlindSensors, edge.Item2);

			// RawDataCount = 3 N + 2 values total
			// Each sensor i has three edges, to (i + 1), (i + 2) and (i + 3) (mod N)
			// So the values found in raw_data[3 * i + k] are for the edge (i, (i + k + 1) mod N)
			// The penetration depth and bark thickness are the last two values
			int rawDataCount = RawDataCount(OuterExtPositionScheme.Irregular3, regularSensorCount, hasBlindSensors);
			for (int i = 0; i != rawDataCount - 2; ++i)
			{
				if (raw_data[i] <= 0)
				{
					throw CallInfo.DecorateException(new DataNotPositiveException(RawDataName(OuterExtPositionScheme.Irregular3, fullSensorCount, i, hasBlindSensors)));
				}
			}

			// PD and BT are always read from the last two slots in this scheme.
			pd = Abs(raw_data[raw_data.Count - 2]);
			if (pd < 0)
			{
				throw CallInfo.DecorateException(new IncorrectArgumentException("PD"));
			}
			bt = Abs(raw_data[raw_data.Count - 1]);
			if (bt < 0)
			{
				throw CallInfo.DecorateException(new IncorrectArgumentException("BT"));
			}

			// Keys are the directed pairs in raw data order, so lookups must use (from, to) with
			// to lying ahead of from on the ring.
			var edgeMap = new Dictionary<(int, int), double>();
			for (int i = 0; i < rawDataCount - 2; i++)
			{
				var idxs = RawIrregularDistanceIndexes(fullSensorCount, i, true).Value;
				edgeMap.Add((idxs.Key, idxs.Value), CmToM(raw_data[i]));
			}

			// Each sensor a with its next three b, c and d forms triangles abc, acd and abd, and
			// every edge of these is a key. A failing triangle throws without DecorateException,
			// and the constructor's catch stores that exception.
			for (int i = 0; i < fullSensorCount; i++)
			{
				var a = i + 0;
				var b = (i + 1) % fullSensorCount;
				var c = (i + 2) % fullSensorCount;
				var d = (i + 3) % fullSensorCount;

				var e_ab = (a, b);
				var e_ac = (a, c);
				var e_ad = (a, d);
				var e_bc = (b, c);
				var e_bd = (b, d);
				var e_cd = (c, d);

				var ab = edgeMap[e_ab];
				var ac = edgeMap[e_ac];
				var ad = edgeMap[e_ad];
				var bc = edgeMap[e_bc];
				var bd = edgeMap[e_bd];
				var cd = edgeMap[e_cd];

				if (!TriangleTest_Irregular3(ab, bc, ac))
					throw new TriangleConditionVanishedException(VecNameText(e_ab), VecNameText(e_ac), VecNameText(e_bc));
				if (!TriangleTest_Irregular3(ac, cd, ad))
					throw new TriangleConditionVanishedException(VecNameText(e_ac), VecNameText(e_ad), VecNameText(e_cd));
				if (!TriangleTest_Irregular3(ab, bd, ad))
					throw new TriangleConditionVanishedException(VecNameText(e_ab), VecNameText(e_ad), VecNameText(e_bd));
			}

			var (fitted, fitScore) = Stitching.Stitching.RepeatedNoiseSeededRefit(100, edgeMap, fullSensorCount,
				new Random(0), 0.25, 0.001, 0.001, null);

			var untranslated = fitted;
			var translated = Stitching.Stitching.NormalizeCoords(untranslated);

			// Rows of the fit hold each sensor's X and Y in columns 0 and 1, converted back to
			// centimetres.
			for (int i = 0; i < fullSensorCount; i++)
			{
				var x = MToCm(translated[i, 0]);
				var y = MToCm(translated[i, 1]);

				void AddCoord(Vector2D pos)
				{
					coords.Add(GetLayoutValue(OuterExtPositionScheme.Irregular3, regularSensorCount, hasBlindSensors,
						coords.Count, pos, GetSensorText(hasBlindSensors, coords.Count), true));
				}

				AddCoord(new Vector2D(x, y));
			}

			var origin = GetCoordsOrigo(coords.Select(lv => lv.Value).ToArray());

			for (int i = 0; i < fullSensorCount; i++)
			{
				// Centroid minus point centres and mirrors the layout, as in IrregularPositions.
				coords[i] = coords[i].WithValue(origin - coords[i].Value);
			}

			// Presentable orientation
			{
				// Rotates all points by π/2 minus the angle of sensor 0, which puts sensor 0 on
				// the positive Y axis; a sensor 0 at angle 0 is turned by 90°.
				var point = coords[0];
				double y = point.Value.Y, x = point.Value.X;
				double os = Atan2(y, x);
				var toRotate = os;

				for (int i = 0; i < fullSensorCount; i++)
				{
					var currentVec = coords[i].Value;
					coords[i] = coords[i].WithValue(RotCcw(currentVec, PI / 2 - toRotate));
				}
			}

			// Moves each point PD toward the centre and keeps the largest resulting length as
			// MaxRadius.
			max_r = 0;
			for (var i = 0; i != fullSensorCount; ++i)
			{
				var position = coords[i].Value;
				position -= position * (pd / position.Length);
				coords[i] = coords[i].WithValue(position);

				max_r = Max(position.Length, max_r);
			}
		}

		/// <summary>
		/// Compares scheme and full count, and compares RawData by reference rather than element by
		/// element.
		/// </summary>
		public bool Equals(OuterExtSensorPositions other)
		{
			return other != null
				&& Scheme == other.Scheme
				&& FullSensorCount == other.FullSensorCount
				&& ReferenceEquals(RawData, other.RawData);
		}

		/// <summary>
		/// True when both are the same reference or when left.Equals(right) holds.
		/// </summary>
		public static bool Equals(
			OuterExtSensorPositions left,
			OuterExtSensorPositions right) =>
			ReferenceEquals(left, right) || left != null && left.Equals(right);

		/// <summary>
		/// Keys that AppendSerializedStateTo writes and LoadSerializedStateFrom reads, so changing
		/// one stops saved settings from loading.
		/// </summary>
		struct SettingNames
		{
			public const string IsValid = "SensorPos_IsValid";
			public const string SensorCount = "SensorPos_SensorCount";
			public const string PosScheme = "SensorPos_PositionScheme";
			public const string RawData = "SensorPos_RawData";

			public const string HasBlindSensors = "SensorPos_HasBlindSensors";
			public const string BlindSensorDistancesBackup = "SensorPos_BlindSensorDistancesBackup";
		}

		/// <summary>
		/// Writes only the false flag, which LoadSerializedStateFrom turns into null.
		/// </summary>
		public static void AppendInvalid(SettingObject setting)
		{
			if (setting == null)
			{
				throw new ArgumentNullException(nameof(setting));
			}

			setting.AddValue(SettingNames.IsValid).Write(false);
		}

		/// <summary>
		/// An invalid instance is stored as just the false flag, so its raw values do not survive a
		/// reload. The backup is written as key, value, key, value, and the loader reads it back
		/// two entries at a time.
		/// </summary>
		public void AppendSerializedStateTo(SettingObject setting)
		{
			if (setting == null)
			{
				throw new ArgumentNullException(nameof(setting));
			}

			setting.AddValue(SettingNames.IsValid).Write(IsValid);
			if (IsValid)
			{
				setting.AddValue(SettingNames.SensorCount).Write(RegularSensorCount);
				setting.AddValue(SettingNames.PosScheme).Write(EnumHelper.GetName(Scheme));
				setting.AddValue(SettingNames.HasBlindSensors).Write(HasBlindSensors);
				var settings = setting.AddArrayOfValues(SettingNames.RawData);

				Ensure.IsNotNull(settings, "raw_data");
				foreach (var rawLvValue in RawData)
				{
					settings.Add().Write(rawLvValue.Value);
				}

				var backupSetting = setting.AddArrayOfValues(SettingNames.BlindSensorDistancesBackup);
				foreach (var keyValuePair in blindSensorDistancesBackup)
				{
					backupSetting.Add().Write(keyValuePair.Key);
					backupSetting.Add().Write(keyValuePair.Value);
				}
			}
		}

		public static OuterExtSensorPositions LoadFrom(SettingObject setting)
		{
			return LoadSerializedStateFrom(setting);
		}

		/// <summary>
		/// Builds a new layout from raw_data, except when a valid distance-network layout keeps its
		/// scheme and regular count but toggles blind sensors. In that case the old values and the
		/// backup decide the new raw data, and raw_data is used only in some branches.
		/// </summary>
		public static OuterExtSensorPositions ReplaceWith(OuterExtSensorPositions oldGeometry,
			OuterExtPositionScheme scheme, int regularSensorCount, IList<double> raw_data, bool hasBlindSensors)
		{
			// A value counts as blind when its label contains an L; among the labels RawDataName
			// produces, only blind sensor labels and LeftPad contain one.
			bool IsBlindSensorValue(LayoutValue<double> lv)
			{
				return (lv.Text?.IndexOf("L", StringComparison.OrdinalIgnoreCase) ?? -1) != -1
					&& !string.Equals(lv.Text, "LeftPad", StringComparison.OrdinalIgnoreCase);
			}

			if (oldGeometry == null)
			{
				return new OuterExtSensorPositions(scheme, regularSensorCount, raw_data, EmptyBackup, hasBlindSensors);
			}

			KeyValuePair<int, double>[] blindSensorDistancesBackup;
			double[] raw_data_planed;

			bool isIrregular = scheme == OuterExtPositionScheme.Irregular || scheme == OuterExtPositionScheme.Irregular3;

			if (oldGeometry.IsValid && oldGeometry.Scheme == scheme && isIrregular
				&& oldGeometry.RegularSensorCount == regularSensorCount
				&& oldGeometry.HasBlindSensors != hasBlindSensors)
			{
				if (oldGeometry.HasBlindSensors)
				{
					// Irregular: values that touch a blind sensor go to the backup with their old
					// indexes, and the rest become the new data. With 6 regular sensors, 12 of the
					// 23 blind values are backed up and 11 are kept, which is the count a plain
					// layout needs.
					if (scheme == OuterExtPositionScheme.Irregular)
					{
						blindSensorDistancesBackup = oldGeometry.RawData
							.Select((lv, i) => new KeyValuePair<int, LayoutValue<double>>(i, lv))
							.Where(pair => IsBlindSensorValue(pair.Value))
							.Select(pair => new KeyValuePair<int, double>(pair.Key, pair.Value.Value))
							.ToArray();
						raw_data_planed = oldGeometry.RawData
							.Where(lv => !IsBlindSensorValue(lv))
							.Select(lv => lv.Value)
							.ToArray();
					}
					else
					{
						// Irregular3: the whole old array is backed up by index, and the caller's
						// raw_data is used as given.
						blindSensorDistancesBackup = oldGeometry.RawData
							.Select((lv, i) => new KeyValuePair<int, double>(i, lv.Value))
							.ToArray();
						raw_data_planed = raw_data.ToArray();
					}
				}
				else if (oldGeometry.blindSensorDistancesBackup.Length == 0)
				{
					blindSensorDistancesBackup = EmptyBackup;
					raw_data_planed = raw_data.ToArray();
				}
				else if (scheme == OuterExtPositionScheme.Irregular)
				{
					// Rebuilds the blind array one position at a time: where the next backup key
					// matches the position, the backup value is used, otherwise the next kept old
					// value; the caller's raw_data is ignored. Keys 1 and 3 with old values x, y,
					// z give x, b1, y, b3, z.
					int itR = 0;
					var val = oldGeometry.blindSensorDistancesBackup.ToList();
					var backup = oldGeometry.RawData.ToList();
					List<double> zSensorValues = new List<double>();
					while (val.Count > 0 || backup.Count > 0)
					{
						int key = val.Count == 0 ? -1 : val[0].Key;
						if (itR == key)
						{
							zSensorValues.Add(val[0].Value);
							val.RemoveAt(0);
						}
						else
						{
							zSensorValues.Add(backup[0].Value);
							backup.RemoveAt(0);
						}

						itR++;
					}

					blindSensorDistancesBackup = EmptyBackup;

					raw_data_planed = zSensorValues.ToArray();
				}
				else
				{
					// Irregular3: the backup already holds the full blind array, so its values are
					// used in order.
					blindSensorDistancesBackup = EmptyBackup;
					raw_data_planed = oldGeometry.blindSensorDistancesBackup.Select(pair => pair.Value).ToArray();
				}
			}
			else
			{
				blindSensorDistancesBackup = EmptyBackup;
				raw_data_planed = raw_data.ToArray();
			}

			return new OuterExtSensorPositions(scheme, regularSensorCount, raw_data_planed, blindSensorDistancesBackup, hasBlindSensors);
		}

		/// <summary>
		/// Missing raw values are padded with zeros up to RawDataCount, and a missing blind flag
		/// means no blind sensors, so settings without those entries still load.
		/// </summary>
		private static OuterExtSensorPositions LoadSerializedStateFrom(SettingObject setting)
		{
			if (setting == null)
			{
				throw new ArgumentNullException(nameof(setting));
			}

			if (!setting.GetValue(SettingNames.IsValid).ReadBoolean())
			{
				return null;
			}

			var raw_data = new List<double>();
			foreach (var lvValue in setting.GetOrSetArrayOfValues(SettingNames.RawData))
			{
				raw_data.Add(lvValue.ReadDouble());
			}

			bool hasBlindSensors;
			if (setting.TryGetValue(SettingNames.HasBlindSensors, out var val))
			{
				hasBlindSensors = val.ReadBoolean();
			}
			else
			{
				hasBlindSensors = false;
			}
			// The scheme is stored by name and parsed back with Enum.Parse.
			var scheme = (OuterExtPositionScheme)Enum.Parse(typeof(OuterExtPositionScheme), setting.GetValue(SettingNames.PosScheme).ReadString());
			var sensorCount = setting.GetValue(SettingNames.SensorCount).ReadInt32();
			int rawCount = RawDataCount(scheme, sensorCount, hasBlindSensors);
			while (raw_data.Count < rawCount)
			{
				raw_data.Add(0);
			}

			var backup = new List<KeyValuePair<int, double>>();
			if (setting.ContainsKey(SettingNames.BlindSensorDistancesBackup))
			{
				var backupSetting = setting.GetOrSetArrayOfValues(SettingNames.BlindSensorDistancesBackup);
				// Reads two entries per pair, key first and then value.
				for (int i = 0; i < backupSetting.Count;)
				{
					var key = backupSetting[i].ReadInt32();
					i++;
					var value = backupSetting[i].ReadDouble();
					i++;
					backup.Add(new KeyValuePair<int, double>(key, value));
				}
			}
			return new OuterExtSensorPositions(scheme, sensorCount, raw_data, backup.ToArray(), hasBlindSensors);
		}

		public partial struct LayoutValue<T>
		{
			/// <summary>
			/// Copies kind, index, label and pair indexes and replaces only the value; the scheme
			/// methods use this to move points while keeping their labels.
			/// </summary>
			public OuterExtSensorPositions.LayoutValue<T> WithValue(T newValue)
			{
				return new OuterExtSensorPositions.LayoutValue<T>(this, newValue);
			}

			public LayoutValue(OuterExtSensorPositions.LayoutValue<T> oldLayoutValue, T newValue)
				: this(
					oldLayoutValue.Kind, oldLayoutValue.Index, oldLayoutValue.Text, newValue,
					oldLayoutValue.IrregularIndex1,
					oldLayoutValue.IrregularIndex2)
			{
			}

			public LayoutValue(OuterExtSensorPositions.RawDataKind kind, int index, string text, T value, int irregularIndex1, int irregularIndex2)
			{
				Kind = kind;
				Index = index;
				Text = text;
				Value = value;
				IrregularIndex1 = irregularIndex1;
				IrregularIndex2 = irregularIndex2;
			}

			public OuterExtSensorPositions.RawDataKind Kind { get; }
			public int Index { get; }
			public string Text { get; }
			public int IrregularIndex1 { get; }
			public int IrregularIndex2 { get; }
			public T Value { get; }

			public override string ToString()
			{
				string valueText;
				// IFormattable values such as double are written with the round-trip format R in
				// invariant culture.
				if (Value is IFormattable)
				{
					valueText = ((IFormattable)Value).ToString("R", CultureInfo.InvariantCulture);
				}
				else
				{
					valueText = Value.ToString();
				}

				return Text + ": " + valueText;
			}
		}

		/// <summary>
		/// Works only on valid distance-network layouts, and returns this when the layout already
		/// has the requested blindness.
		/// </summary>
		public OuterExtSensorPositions ConvertIrregularSchemeBlindness(bool toBlindLayout)
		{
			if (Scheme != OuterExtPositionScheme.Irregular && Scheme != OuterExtPositionScheme.Irregular3)
			{
				throw new InvalidOperationException($"{nameof(Scheme)} is neither irregular nor irregular3! ({Scheme})");
			}

			if (!IsValid)
			{
				throw new InvalidOperationException($"{nameof(Scheme)} is not valid!");
			}

			bool irregular3 = (Scheme == OuterExtPositionScheme.Irregular3);

			if (toBlindLayout)
			{
				if (HasBlindSensors)
				{
					return this;
				}
				else
				{
					return ConvertFromNormalIrregularToBlindIrregular(irregular3);
				}
			}
			else
			{
				if (HasBlindSensors)
				{
					return ConvertFromBlindIrregularToNormalIrregular(irregular3);
				}
				else
				{
					return this;
				}
			}
		}

		/// <summary>
		/// Inserts a blind sensor at the midpoint between each sensor and the next, wrapping the
		/// last one to the first, so regular sensors land on even indexes. Distances come from
		/// GetCoordDistances, which pushes points back out by PD. In ReplaceWith, the Irregular
		/// path uses any stored backup in place of these values.
		/// </summary>
		private OuterExtSensorPositions ConvertFromNormalIrregularToBlindIrregular(bool irregular3)
		{
			if (HasBlindSensors)
			{
				throw new Exception("Layout already blind!");
			}

			Vector2D[] regularCoordinates = PlaneCoordinates.Select(l => l.Value).ToArray();
			Vector2D[] convertedCoordinates = new Vector2D[regularCoordinates.Length * 2];
			for (int i = 0; i < regularCoordinates.Length; i++)
			{
				Vector2D coordinatesOuterI = regularCoordinates[i];
				Vector2D coordinatesOuterINext = regularCoordinates[(i + 1) % regularCoordinates.Length];

				convertedCoordinates[2 * i] = coordinatesOuterI;
				convertedCoordinates[2 * i + 1] = (coordinatesOuterI + coordinatesOuterINext) / 2;
			}

			double[] rawData;
			if (irregular3)
			{
				rawData = GenerateRawIrregluar3DataFromCoordinates(convertedCoordinates, PenetrationDepth, BarkThickness, RegularSensorCount, true);
			}
			else
			{
				rawData = GenerateRawIrregluarDataFromCoordinates(convertedCoordinates, PenetrationDepth, BarkThickness, RegularSensorCount, true);
			}

			return ReplaceWith(
					this,
					irregular3 ? OuterExtPositionScheme.Irregular3 : OuterExtPositionScheme.Irregular,
					RegularSensorCount,
					rawData,
					true);
		}

		/// <summary>
		/// Keeps only the regular sensors. In ReplaceWith, Irregular then takes the old non-blind
		/// values and backs up the rest, while Irregular3 keeps these computed values and backs up
		/// the whole old array.
		/// </summary>
		private OuterExtSensorPositions ConvertFromBlindIrregularToNormalIrregular(bool irregular3)
		{
			if (!HasBlindSensors)
			{
				throw new Exception("Layout not blind!");
			}

			Vector2D[] regularCoordinates = PlaneCoordinates.Where(lv => lv.Kind != RawDataKind.BlindSensor)
				.Select(lv => lv.Value).ToArray();

			double[] rawData;
			if (irregular3)
			{
				rawData = GenerateRawIrregluar3DataFromCoordinates(regularCoordinates, PenetrationDepth, BarkThickness, RegularSensorCount, false);
			}
			else
			{
				rawData = GenerateRawIrregluarDataFromCoordinates(regularCoordinates, PenetrationDepth, BarkThickness, RegularSensorCount, false);
			}

			return ReplaceWith(
					this,
					irregular3 ? OuterExtPositionScheme.Irregular3 : OuterExtPositionScheme.Irregular,
					RegularSensorCount,
					rawData,
					false);
		}

		/// <summary>
		/// Fills each spoke and spare slot with the distance between its two coordinates, then puts
		/// PD and BT in the last two slots. The loop also visits the PD and BT indexes, where the
		/// pair is null and nothing is written.
		/// </summary>
		private static double[] GenerateRawIrregluarDataFromCoordinates(Vector2D[] coordinates, double pd, double bt,
			int regularSensorCount,
			bool hasBlindSensors)
		{
			var dict = GetCoordDistances(coordinates, pd);

			double[] values = new double[RawDataCount(OuterExtPositionScheme.Irregular, regularSensorCount, hasBlindSensors)];
			int fullCount = hasBlindSensors ? regularSensorCount * 2 : regularSensorCount;

			for (var i = 0; i < values.Length; i++)
			{
				var currentPair = RawIrregularDistanceIndexes(fullCount, i, false);
				if (currentPair != null)
				{
					var pos1 = coordinates[currentPair.Value.Value];
					var pos2 = coordinates[currentPair.Value.Key];
					values[i] = dict[(pos1, pos2)];
				}
			}

			values[values.Length - 2] = pd;
			values[values.Length - 1] = bt;

			return values;
		}

		/// <summary>
		/// Distances in ring-pair order, followed by PD and BT.
		/// </summary>
		private static double[] GenerateRawIrregluar3DataFromCoordinates(Vector2D[] coordinates, double pd, double bt,
			int regularSensorCount,
			bool hasBlindSensors)
		{
			var dict = GetCoordDistances(coordinates, pd);

			int fullCount = hasBlindSensors ? regularSensorCount * 2 : regularSensorCount;

			var values = new List<double>();
			foreach (var pair in GetIrregular3SensorIndexPairs(fullCount))
			{
				var pos1 = coordinates[pair.Item1];
				var pos2 = coordinates[pair.Item2];
				values.Add(dict[(pos1, pos2)]);
			}

			values.Add(pd);
			values.Add(bt);
			return values.ToArray();
		}

		/// <summary>
		/// Measures every pair after pushing both points PD further out from the centroid. j starts
		/// at 1, but every pair involving index 0 still enters through the reversed insertion. Keys
		/// are coordinate values, and the callers look them up with the same points.
		/// </summary>
		private static Dictionary<(Vector2D, Vector2D), double> GetCoordDistances(Vector2D[] coordinates, double pd)
		{
			if (coordinates == null || coordinates.Length == 0)
			{
				throw new ArgumentException("No coordinates!");
			}

			// (Posistion 1, position 2) -> (Distance)
			var dict = new Dictionary<(Vector2D, Vector2D), double>();

			var origo = GetCoordsOrigo(coordinates);

			// Generate candidate distance pair combinations
			for (int i = 0; i < coordinates.Length; i++)
			{
				for (int j = 1; j < coordinates.Length; j++)
				{
					var posI = coordinates[i];
					var posJ = coordinates[j];

					var outerI = origo + (posI - origo).Normalize() * ((posI - origo).Length + pd);
					var outerJ = origo + (posJ - origo).Normalize() * ((posJ - origo).Length + pd);
					var distance = (outerI - outerJ).Length;

					if (!dict.ContainsKey((posI, posJ)))
						dict.Add((posI, posJ), distance);
					if (!dict.ContainsKey((posJ, posI)))
						dict.Add((posJ, posI), distance);
				}
			}

			return dict;
		}

		/// <summary>
		/// Replaces the positions with Irregular distances measured between them, keeping PD and
		/// BT. Blindness does not change, so ReplaceWith takes its plain path and the result
		/// carries no backup, whatever the current scheme.
		/// </summary>
		public OuterExtSensorPositions WithIrregularSensorPositions(Vector2D[] newSensorPositions)
		{
			var rawData = GenerateRawIrregluarDataFromCoordinates(newSensorPositions, PenetrationDepth, BarkThickness,
				RegularSensorCount, HasBlindSensors);
			return ReplaceWith(Clone(), OuterExtPositionScheme.Irregular, RegularSensorCount, rawData, HasBlindSensors);
		}
	}

}
