using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

using Mechanical.Collections;
using Mechanical.Conditions;
using static Mechanical.Conditions.ConditionsExtensions;

using Zennorio.F3DModel.Velocity;

using MathNet.Numerics.LinearAlgebra;

namespace Zennorio.F3DModel
{
	/// <summary>
	/// Public surface over LayoutInputs (mutable inputs) and LayoutOutputs (cached results); every
	/// mutator takes an updateCoordinates flag that chooses between a full recalculation and a
	/// validation-only check.
	/// </summary>
	public sealed class SensorLayout
	{
		#region Definitions

		#region Constants

		/// <summary>
		/// Upper bound used when repairing parameters: a PD above 12 is reset to 2.
		/// </summary>
		public const double MaxPD = 12.0;

		/// <summary>
		/// Upper bound used when repairing parameters: a BT above 11 is reset to 0.
		/// </summary>
		public const double MaxBT = 11.0;

		/// <summary>
		/// Any parameter above this value is reset to 0 by the repair routine; there is no lower
		/// bound.
		/// </summary>
		public const double MaxOtherParameter = 4000;

		public const double DefaultPD = 1;

		public const double DefaultBT = 0;

		public static readonly SensorLayoutShape DefaultSensorLayoutShape;

		/// <summary>
		/// Used both as the default TS parameter of the Optocaliper shape and as the fallback of
		/// TagSizeCM when the parameter is absent.
		/// </summary>
		internal const double DefaultTagSizeCM = 5.22;

		/// <summary>
		/// Used both as the default SL parameter of the Optocaliper shape and as the fallback of
		/// SensorLengthCM when the parameter is absent.
		/// </summary>
		internal const double DefaultSensorLengthCM = 9;

		#endregion Constants

		#region Exceptions

		/// <summary>
		/// Thrown when a required parameter is zero; for TS and SL it is also thrown when the value
		/// is negative. ParameterID holds the parameter's key, e.g. "D1" or "2 - 1".
		/// </summary>
		public sealed class ParameterMissingException : ArgumentException
		{
			public ParameterMissingException(string sensorId) : base("Invalid layout parameter: \"" + sensorId + "\"!")
			{
				ParameterID = sensorId;
			}

			public string ParameterID { get; }
		}

		/// <summary>
		/// Thrown when a distance or shape parameter is below zero; ParameterID holds the offending
		/// key.
		/// </summary>
		public sealed class ParameterNegativeException : ArgumentException
		{
			public ParameterNegativeException(string sensorId) : base("Invalid layout parameter: \"" + sensorId + "\"!")
			{
				ParameterID = sensorId;
			}

			public string ParameterID { get; }
		}

		/// <summary>
		/// Thrown when the measured circumference C differs from the perimeter computed from D1 and
		/// D2 by more than 15 %; TooSmallC is true when C is the smaller one (ratio below 0.85).
		/// </summary>
		public sealed class TooFarFromEllipseException : ArgumentException
		{
			public TooFarFromEllipseException(bool tooSmallC) : base("Too far from ellipse.")
			{
				TooSmallC = tooSmallC;
			}

			public bool TooSmallC { get; }
		}

		/// <summary>
		/// Thrown when one ellipse diameter is more than 3.5 times the other.
		/// </summary>
		public sealed class TooPlaneException : ArgumentException
		{
			public TooPlaneException() : base("Too plane.") { }
		}

		/// <summary>
		/// Carries the names of the three distance parameters that cannot form a triangle, so the
		/// caller can point the user at the exact entries.
		/// </summary>
		public sealed class TriangleConditionVanishedException : Exception
		{
			public TriangleConditionVanishedException(string param1Id, string param2Id, string param3Id) : base($"{param1Id}, {param2Id} and {param3Id} values vanish the triangle condition.")
			{
				Param1ID = param1Id;
				Param2ID = param2Id;
				Param3ID = param3Id;
			}

			public string Param1ID { get; private set; }
			public string Param2ID { get; private set; }
			public string Param3ID { get; private set; }
		}

		/// <summary>
		/// Thrown when PD is not greater than BT, and in the Optocaliper shape also when PD is not
		/// smaller than SL.
		/// </summary>
		public sealed class TooSmallPdException : ArgumentException { }

		public sealed class ReconstructionMissingException : ArgumentException
		{
			public ReconstructionMissingException() : base("No Optocaliper scan for this layer, or the scan did not place every sensor.") { }
		}

		#endregion Exceptions

		#region Fields

		/// <summary>
		/// Keys of the parameter dictionary. Lookups ignore case, because the underlying dictionary
		/// uses a case-insensitive comparer.
		/// </summary>
		public static class ParameterNames
		{
			public const string C = "C";
			public const string PD = "PD";
			public const string BT = "BT";
			public const string D1 = "D1";
			public const string D2 = "D2";
			public const string TS = "TS";
			public const string SL = "SL";
		}

		/// <summary>
		/// Element names written by SaveToXElement and read back by LoadFrom; renaming one breaks
		/// loading of previously saved layouts.
		/// </summary>
		private static class XmlKey
		{
			internal const string SensorCount = "SensorCount";
			internal const string Shape = "Shape";
			internal const string Parameters = "Parameters";
			internal const string HasLudwigSensors = "HasLudwigSensors";
			internal const string LudwigDistancesBackup = "LudwigDistancesBackup";
		}

		private readonly Zennorio.Common.Application settings;
		private readonly Project project;

		// Input to layout calculations:

		private readonly LayoutInputs layoutInputs;
		/// <summary>
		/// Owns every value a layout calculation depends on. Each setter returns early when the
		/// value is unchanged, so only real changes advance the counter that outputs are checked
		/// against.
		/// </summary>
		private class LayoutInputs {
			private readonly Project project;

			/// <summary>
			/// Counts the number of boundaries between a state change
			/// of any of the data members marked with [I]. States are
			/// being changed only when the project is marked as changed.
			/// </summary>
			private int _changeCounter = 0;

			/// <summary>
			/// [I] TRUE, if there are ludwig sensors for every other Zennorio sensors.
			/// </summary>
			private bool _hasLudwigSensors = false;

			/// <summary>
			/// [I] Backup of raw data in case the irregular shape type renders.
			/// </summary>
			internal List<ValueTuple<int, double>> LudwigRawDataBackup { get; } = new List<ValueTuple<int, double>>();

			/// <summary>
			/// [I] Number of sensors without ludwig sensors, but at least 6!
			/// </summary>
			private int _regularSensorCount = 10;

			/// <summary>
			/// [I] Sensor layout shape [I]
			/// </summary>
			private SensorLayoutShape _shape = (SensorLayoutShape)(-1);

			#region Constructors

			/// <summary>
			/// Parameters is created here rather than in a field initializer because it needs the
			/// reference to this instance for its change callback.
			/// </summary>
			internal LayoutInputs(Project proj) {
				project = proj ?? throw new ArgumentNullException(nameof(proj));
				Parameters = new ParametersDictionary(this);
			}

			#endregion Constructors

			#region Accessors

			internal int CurrentChangeCounter => _changeCounter;

			/// <summary>
			/// Call when any of the data members marked with [I] change - this call
			/// increments the change counter by one, and marks the project as changed!
			/// </summary>
			internal void OnInputsChanged_CallFromParametersDictOnly() {
				// This counter is the only thing that marks cached outputs as stale: outputs
				// remember the counter of their snapshot, and any mismatch forces revalidation or
				// recalculation.
				++_changeCounter;
				project.MarkAsChanged();
			}

			internal bool HasLudwigSensors {
				get => _hasLudwigSensors;
				set {
					// Assigning the current value neither invalidates cached outputs nor marks the
					// project as changed.
					if(_hasLudwigSensors == value) return;
					_hasLudwigSensors = value;
					OnInputsChanged_CallFromParametersDictOnly();
				}
			}

			/// <summary>
			/// [I] Count of regular sensors required at layout status 0.
			/// </summary>
			internal int RegularSensorCount {
				get => _regularSensorCount;
				set {
					// Only even counts from 6 to 32 are accepted, e.g. 7 or 34 throws; the check
					// runs before the equality test, so an invalid value always throws.
					if(value < 6 || value > 32  || (value % 2) != 0) {
						throw new ArgumentOutOfRangeException().Store(nameof(value), value);
					}

					if(_regularSensorCount == value) return;
					_regularSensorCount = value;
					OnInputsChanged_CallFromParametersDictOnly();
				}
			}

			/// <summary>
			/// Ludwig sensors double the ring: 10 regular sensors give 20 positions, with the
			/// Ludwig ones at odd indices.
			/// </summary>
			internal int FullSensorCount
				=> HasLudwigSensors ? RegularSensorCount * 2 : RegularSensorCount;

			/// <summary>
			/// [I] Sensor layout shape [I]
			/// </summary>
			internal SensorLayoutShape Shape {
				// Starts at -1 so the first SetShape call with a different shape is seen as a
				// change and applies that shape's default parameters.
				get => _shape;
				set {
					if(_shape == value) return;
					_shape = value;
					OnInputsChanged_CallFromParametersDictOnly();
				}
			}

			internal ParametersDictionary Parameters { get; }

			#endregion Accessors

			/// <summary>
			/// Parameters are cloned, so later edits to this LayoutInputs cannot alter a snapshot
			/// that a calculation is already using, including one running on a background thread.
			/// </summary>
			internal Snapshot CreateSnapshot()
				=> new Snapshot(HasLudwigSensors, RegularSensorCount, FullSensorCount, Shape, Parameters.Clone(), CurrentChangeCounter);

			#region Internal types

			/// <summary>
			/// Positional record whose explicit init properties let the code derive altered copies
			/// with `with`, e.g. a Ludwig-free view of the inputs or a snapshot with a lowered
			/// counter.
			/// </summary>
			internal record Snapshot // Immutable!
				(
				bool HasLudwigSensors,
				int RegularSensorCount,
				int FullSensorCount,
				SensorLayoutShape Shape,
				ListDictionary<string, double> Parameters,
				int ChangeCounter
				)
			{
				public bool HasLudwigSensors { get; init; } = HasLudwigSensors;
				public int RegularSensorCount { get; init; } = RegularSensorCount;
				public int FullSensorCount { get; init; } = FullSensorCount;
				public SensorLayoutShape Shape { get; init; } = Shape;
				public ListDictionary<string, double> Parameters { get; init; } = Parameters;
				public int ChangeCounter { get; init; } = ChangeCounter;
			}

			#endregion Internal types
		}

		/// <summary>
		/// Internally used as IDictionary which notifies the LayoutInputs through a callback
		/// whenever one of the layout input parameters changes.
		/// </summary>
		private class ParametersDictionary : IDictionary<string, double>
		{
			/// <summary>
			/// The Irregular and Irregular3 calculations read Values by position, so they depend on
			/// this dictionary enumerating entries in the order they were added.
			/// </summary>
			private readonly ListDictionary<string, double> dict;
			private readonly LayoutInputs layoutInputs;
			/// <summary>
			/// Case-insensitive keys mean "pd" and "PD" address the same entry.
			/// </summary>
			private static readonly StringComparer KeyComparer = StringComparer.InvariantCultureIgnoreCase;

			internal ParametersDictionary(LayoutInputs inputs) {
				dict = new ListDictionary<string, double>(KeyComparer);
				layoutInputs = inputs ?? throw new ArgumentNullException(nameof(inputs));
			}

			/// <summary>
			/// Setting an existing key to the same value does not count as a change.
			/// </summary>
			public double this[string key] {
				get => dict[key];
				set {
					double? originalParamValue = null;
					// originalParamValue stays null when the key is new, so the comparison below
					// treats adding a key through the indexer as a change.
					if(dict.TryGetValue(key, out double origParamValueNonNullable)) originalParamValue = origParamValueNonNullable;
					dict[key] = value;
					if(originalParamValue != value) {
						layoutInputs.OnInputsChanged_CallFromParametersDictOnly();
					}
				}
			}

			/// <summary>
			/// Returns a copy, so callers can iterate the keys while writing values through the
			/// indexer.
			/// </summary>
			public ICollection<string> Keys => dict.Keys.ToList();

			public ICollection<double> Values => dict.Values.ToList();

			public int Count => dict.Count;

			public bool IsReadOnly => false;

			/// <summary>
			/// Both Add overloads always report a change, since a successful add always alters the
			/// contents.
			/// </summary>
			public void Add(string key, double value) {
				dict.Add(key, value);
				layoutInputs.OnInputsChanged_CallFromParametersDictOnly();
			}

			public void Add(KeyValuePair<string, double> item) {
				dict.Add(item);
				layoutInputs.OnInputsChanged_CallFromParametersDictOnly();
			}

			public void Clear() {
				// Clearing an already empty dictionary is not reported, so it does not invalidate
				// outputs.
				if(dict.Count == 0) return;
				dict.Clear();
				layoutInputs.OnInputsChanged_CallFromParametersDictOnly();
			}

			public bool Contains(KeyValuePair<string, double> item)
				=> dict.Contains(item);

			public bool ContainsKey(string key)
				=> dict.ContainsKey(key);

			public void CopyTo(KeyValuePair<string, double>[] array, int arrayIndex)
				=> dict.CopyTo(array, arrayIndex);

			public IEnumerator<KeyValuePair<string, double>> GetEnumerator()
				=> dict.GetEnumerator();

			// If false is returned and item is not found in the dictionary, then the value is unchanged.
			public bool Remove(string key) {
				// The change is reported only when an entry was actually removed.
				var ret = dict.Remove(key);
				if(ret) layoutInputs.OnInputsChanged_CallFromParametersDictOnly();
				return ret;
			}

			public bool Remove(KeyValuePair<string, double> item) {
				var ret = dict.Remove(item);
				if(ret) layoutInputs.OnInputsChanged_CallFromParametersDictOnly();
				return ret;
			}

			public bool TryGetValue(string key, out double value)
				=> dict.TryGetValue(key, out value);

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

			/// <summary>
			/// Used by LayoutInputs.CreateSnapshot to give each snapshot its own copy of the
			/// parameters.
			/// </summary>
			internal ListDictionary<string, double> Clone() => dict.Clone();
		}

		// Output of layout calculations:

		private LayoutOutputs lastLayoutOutputs;
		/// <summary>
		/// Guards lastLayoutOutputs and lastLayoutException, which are read by the property getters
		/// and written by UpdateCoordinates, UpdateCoordinatesAsync and CopyGeometryFrom.
		/// </summary>
		private readonly object layoutOutputsSyncLock = new object();
		/// <summary>
		/// Exception from the last validation or calculation that stored a result; null when that
		/// result succeeded.
		/// </summary>
		private Exception lastLayoutException;
		/// <summary>
		/// Immutable result of one calculation, tied to the snapshot it came from so its counter
		/// can be compared with the live inputs.
		/// </summary>
		private class LayoutOutputs {
			private readonly LayoutInputs.Snapshot layoutInputs;

			internal LayoutOutputs(LayoutInputs.Snapshot inputs, IList<Vector2D> coords, IList<double> distances, double maxR) {
				// An infinite or NaN radius turns a degenerate calculation into an exception that
				// is stored as the layout error instead of as coordinates.
				if(double.IsInfinity(maxR) || double.IsNaN(maxR)) {
					throw new ArgumentException($"Max radius invalid: {maxR}!");
				}
				layoutInputs = inputs ?? throw new ArgumentNullException(nameof(inputs));
				PlaneCoordinatesCM = new ReadOnlyCollection<Vector2D>(coords ?? throw new ArgumentNullException(nameof(coords)));
				SensorDistancesCM = new ReadOnlyCollection<double>(distances ?? throw new ArgumentNullException(nameof(coords)));
				MaxRadiusCM = maxR;
			}

			/// <summary>
			/// Placeholder stored after a failure; it carries the failed snapshot's counter, so
			/// repeating the call without changing inputs returns the cached exception without
			/// recalculating.
			/// </summary>
			internal static LayoutOutputs CreateEmpty(LayoutInputs.Snapshot inputs)
				=> new LayoutOutputs(inputs, Array.Empty<Vector2D>(), Array.Empty<double>(), 0);

			/// <summary>
			/// Output of layout calculations.
			/// </summary>
			internal ReadOnlyCollection<Vector2D> PlaneCoordinatesCM { get; }

			/// <summary>
			/// Output of layout calculations.
			/// </summary>
			internal ReadOnlyCollection<double> SensorDistancesCM { get; }

			/// <summary>
			/// Output of layout calculations.
			/// </summary>
			internal double MaxRadiusCM { get; }

			/// <summary>
			/// Compared with LayoutInputs.CurrentChangeCounter to decide whether these outputs
			/// still match the inputs.
			/// </summary>
			internal int InputChangeCounter => layoutInputs.ChangeCounter;
		}

		#endregion Fields

		#endregion Definitions

		#region Constructors

		/// <summary>
		/// Creates a layout with the last used layout shape.
		/// </summary>
		internal SensorLayout(Project proj, Zennorio.Common.Application appSettings)
		: this(appSettings.LastSensorLayoutShape, proj, appSettings) { }

		/// <summary>
		/// Shared by the public constructor and LoadFrom; the shape argument decides which default
		/// parameters are installed.
		/// </summary>
		private SensorLayout(SensorLayoutShape layoutShape, Project proj, Zennorio.Common.Application appSettings) {
			settings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));
			project = proj ?? throw new ArgumentNullException(nameof(proj));
			layoutInputs = new LayoutInputs(proj);

			// Callers get a read-only view; every write goes through SetParameter or the internal
			// dictionary so change tracking is never bypassed.
			Parameters = new Mechanical.Collections.ReadOnlyDictionary.Wrapper<string, double>(layoutInputs.Parameters);

			// These fields are used to avoid repeating layout calculations:
			lastLayoutOutputs = LayoutOutputs.CreateEmpty(layoutInputs.CreateSnapshot());
			lastLayoutException = null;

			// Coordinates are calculated immediately; the error is discarded here but stays
			// available through IsValid and the cached exception.
			SetShape(layoutShape, true, out var err);
		}

		#endregion Constructors

		#region Accessors

		/// <summary>
		/// Wether the sensor series contain ludwig sensors for every other Zennorio sensors.
		/// </summary>
		public bool HasLudwigSensors => layoutInputs.HasLudwigSensors;

		/// <summary>
		/// Number of Zennorio sensors.
		/// </summary>
		public int RegularSensorCount => layoutInputs.RegularSensorCount;

		/// <summary>
		/// Number of Zennorio + Ludwig sensors (if any).
		/// </summary>
		public int FullSensorCount => layoutInputs.FullSensorCount;

		/// <summary>
		/// Sets the number of sensors. Coordinates are only updated if updateCoordinates is set,
		/// otherwise call UpdateCoordinates(...) afterwards!
		/// </summary>
		internal void SetSensorCount(bool newHasLudwigSensors, int newRegularSensorCount, bool updateCoordinates, out Exception exception) {
			// The Optocaliper shape cannot carry Ludwig sensors, so requesting them in that shape
			// throws instead of returning an error.
			if(Shape == SensorLayoutShape.Optocaliper && newHasLudwigSensors) {
				throw new ArgumentException("SensorLayoutShape.Optocaliper does not support ludwig sensors!");
			}

			var isLudwigCountChange = (layoutInputs.HasLudwigSensors != newHasLudwigSensors);
			var isRegularCountChange = (layoutInputs.RegularSensorCount != newRegularSensorCount);
			// Nothing changed, so the call only reports the current validation state.
			if(!isLudwigCountChange && !isRegularCountChange) {
				IsValid(out exception);
				return;
			}

			if(isLudwigCountChange) {
				// The backup must be taken before the flag flips, because the parameter names and
				// positions being saved are computed from the inputs that still include Ludwig
				// sensors.
				if(layoutInputs.HasLudwigSensors) {
					if(Shape == SensorLayoutShape.Irregular || Shape == SensorLayoutShape.Irregular3) {
						MoveLudwigRawDataToBackup();
					}
				}

				// Changing the flag alters FullSensorCount, and with it the number and names of
				// the raw distances of the irregular shapes.
				layoutInputs.HasLudwigSensors = newHasLudwigSensors;

				// After switching Ludwig sensors on, their distances are merged back from the
				// backup, or defaults are used when there is none.
				if(HasLudwigSensors) {
					if(Shape == SensorLayoutShape.Irregular || Shape == SensorLayoutShape.Irregular3) {
						RestoreLudwigRawDataFromBackup();
					}
				}
			}

			if(isRegularCountChange) {
				// A new regular count invalidates the backup, whose positions refer to the old
				// count, and the irregular shapes need a parameter set sized for the new ring;
				// ellipse and circle parameters do not depend on the count.
				layoutInputs.RegularSensorCount = newRegularSensorCount;
				layoutInputs.LudwigRawDataBackup.Clear();
				if(Shape == SensorLayoutShape.Irregular || Shape == SensorLayoutShape.Irregular3) {
					SetDefaultParameters();
				}
			}

			// Callers that change several inputs in a row pass false and calculate once at the
			// end.
			if(updateCoordinates) {
				UpdateCoordinates(out exception);
			} else {
				IsValid(out exception);
			}
		}

		/// <summary>
		/// Returns the shape type of the sensor layout.
		/// </summary>
		public SensorLayoutShape Shape => layoutInputs.Shape;

		public void SetShape(SensorLayoutShape newLayoutShape, bool updateCoordinates, out Exception exception) {
			// Rejects values that are not defined members of SensorLayoutShape before any state is
			// touched.
			Ensure.That(newLayoutShape).IsDefined();
			if(layoutInputs.Shape != newLayoutShape) {
				// Ludwig sensors are switched off before the shape changes, because the
				// Optocaliper shape does not allow them.
				if(HasLudwigSensors && newLayoutShape == SensorLayoutShape.Optocaliper) {
					SetSensorCount(false, RegularSensorCount, false, out var err);
				}
				layoutInputs.Shape = newLayoutShape;
				// A new shape always starts from its own defaults, seeded with the last valid PD
				// and BT from the application settings.
				SetDefaultParameters();
				if(updateCoordinates) {
					UpdateCoordinates(out exception);
				} else {
					IsValid(out exception);
				}
			} else {
				// Same shape: parameters are left untouched and only the validation state is
				// reported.
				IsValid(out exception);
			}
		}

		/// <summary>
		/// Layout parameters.
		/// </summary>
		public Mechanical.Collections.ReadOnlyDictionary.Base<string, double> Parameters { get; }

		/// <summary>
		/// Entries are (position in the parameter list, value) pairs written when Ludwig sensors
		/// are switched off.
		/// </summary>
		public IReadOnlyList<ValueTuple<int, double>> LudwigRawDataBackup => layoutInputs.LudwigRawDataBackup;

		/// <summary>
		/// Replaces the backup wholesale; null or empty leaves it empty.
		/// </summary>
		public void SetLudwigRawDataBackup(ValueTuple<int, double>[] backup) {
			layoutInputs.LudwigRawDataBackup.Clear();
			if(backup != null && backup.Length > 0)
				layoutInputs.LudwigRawDataBackup.AddRange(backup);
		}

		/// <summary>
		/// Returns whatever the last stored result holds; after a failed calculation this is 0, and
		/// after unapplied input changes it may be stale.
		/// </summary>
		public double MaxRadius {
			get {
				lock(layoutOutputsSyncLock) return lastLayoutOutputs.MaxRadiusCM;
			}
		}

		/// <summary>
		/// Empty after a failed calculation; call UpdateCoordinates first to make sure this matches
		/// the current inputs.
		/// </summary>
		public ReadOnlyCollection<Vector2D> PlaneCoordinates {
			get {
				lock(layoutOutputsSyncLock) return lastLayoutOutputs.PlaneCoordinatesCM;
			}
		}

		/// <summary>
		/// Cumulative distances along the ring, one per sensor, starting at 0 for sensor 0.
		/// </summary>
		public ReadOnlyCollection<double> SensorDistancesInCM {
			get {
				lock(layoutOutputsSyncLock) return lastLayoutOutputs.SensorDistancesCM;
			}
		}
		#endregion Accessors

		#region Mutators

		public void SetParameter(string parameterName, double newValue, out Exception error, bool updateCoordinates) {
			// Only keys the current shape already defines can be set; the set of keys is decided
			// by the shape's defaults.
			if(!Parameters.ContainsKey(parameterName)) {
				throw new ArgumentException("Unknown parameter!").Store(nameof(parameterName), parameterName);
			}
			layoutInputs.Parameters[parameterName] = newValue;
			if(updateCoordinates) {
				UpdateCoordinates(out error);
			} else {
				IsValid(out error);
			}
		}

		/// <summary>
		/// Resets the values of invalid parameters. Leaves the rest of the parameters unchanged.
		/// If different result is desired, call SetDefaultParameters() afterwards!
		/// </summary>
		public void FixInvalidParameters(bool updateCoordinates, out Exception exception) {
			// PD:
			double pd = layoutInputs.Parameters["PD"];
			// BT is repaired before PD is compared with it, so an oversized BT cannot push PD up
			// needlessly: BT 15 and PD 5 become BT 0 and PD 5.
			double bt = layoutInputs.Parameters["BT"];

			// Any BT above MaxBT falls back to 0.
			if(bt > MaxBT) {
				bt = 0;
				layoutInputs.Parameters["BT"] = bt;
			}

			// No restrictions on the min value of PD!
			if(pd > MaxPD) {
				// Any PD above MaxPD falls back to 2.
				pd = 2;
				layoutInputs.Parameters["PD"] = pd;
			}

			// PD must exceed BT; e.g. BT 3 and PD 2 give PD 4.
			if(pd <= bt) {
				pd = bt + 1;
				layoutInputs.Parameters["PD"] = pd;
			}

			// Other parameters:
			foreach(var pair in layoutInputs.Parameters.Keys.ToArray()) {
				// PD and BT are already within bounds at this point, so this only affects the
				// other parameters; a distance reset to 0 is then reported as missing by
				// validation.
				if(layoutInputs.Parameters[pair] > MaxOtherParameter) { // No restrictions on the min value of other parameters!
					layoutInputs.Parameters[pair] = 0;
				}
			}
			if(updateCoordinates) {
				UpdateCoordinates(out exception);
			} else {
				IsValid(out exception);
			}
		}

		/// <summary>
		/// Returns true when the inputs pass validation, even if the coordinates have not been
		/// recalculated yet.
		/// </summary>
		public bool IsValid(out Exception exception) {
			exception = null;
			try {
				lock(layoutOutputsSyncLock) {
					// Equal counters mean the cached result belongs to the current inputs, so its
					// exception, or the lack of one, is returned without checking again.
					if(layoutInputs.CurrentChangeCounter == lastLayoutOutputs.InputChangeCounter) {
						// Not changed since last UpdateCoordinates or IsValid or SetParameter or await UpdateCoordinatesAsync:
						exception = lastLayoutException;
						return exception == null;
					}
				}
				// Validation only: nothing is calculated or cached, so calling IsValid repeatedly
				// on changed inputs checks them again each time.
				CheckParametersAreValid(layoutInputs.CreateSnapshot());
			} catch(Exception err) {
				exception = err;
			}
			return exception == null;
		}

		/// <summary>
		/// The whole update runs inside the lock, so readers never see outputs and an exception
		/// that belong to different inputs.
		/// </summary>
		public void UpdateCoordinates(out Exception exception) {
			lock(layoutOutputsSyncLock) {
				LayoutInputs.Snapshot inputsSinceLastLayoutUpdate = null;
				try {
					if(layoutInputs.CurrentChangeCounter == lastLayoutOutputs.InputChangeCounter) {
						// Not changed since last UpdateCoordinates or IsValid or SetParameter or await UpdateCoordinatesAsync:
						exception = lastLayoutException;
						return;
					}

					// Will be either used as the benign result of CalcuateLayout() or the inputs at the time of an exception:
					inputsSinceLastLayoutUpdate ??= layoutInputs.CreateSnapshot();

					// Validation and calculation use the same snapshot, so both see identical
					// inputs even if another thread edits the layout.
					CheckParametersAreValid(inputsSinceLastLayoutUpdate);
					// For Irregular3 this runs the full iterative refit synchronously and without
					// cancellation; UpdateCoordinatesAsync is the interruptible path.
					lastLayoutOutputs = CalculateLayout(inputsSinceLastLayoutUpdate);
					lastLayoutException = null;
				} catch(Exception err) {
					// The snapshot is null only if creating it threw; either way the failure is
					// cached with a counter, so an identical repeat call returns the same
					// exception.
					inputsSinceLastLayoutUpdate ??= layoutInputs.CreateSnapshot();
					lastLayoutOutputs = LayoutOutputs.CreateEmpty(inputsSinceLastLayoutUpdate);
					lastLayoutException = err;
				}

				// The out value always mirrors the cached exception, null on success.
				exception = lastLayoutException;
			}
		}

		/// <summary>
		/// Only Irregular3 is calculated on a worker thread; every other shape finishes
		/// synchronously and returns its exception through the completed task.
		/// </summary>
		public async Task<Exception> UpdateCoordinatesAsync(CancellationToken cancellationToken, IProgress<int> progress = null) {
			LayoutInputs.Snapshot layoutInputsSnapshot = null;

			lock(layoutOutputsSyncLock) {
				// The lock is reentrant for the same thread, so calling UpdateCoordinates while
				// holding it is allowed.
				if(Shape != SensorLayoutShape.Irregular3) {
					UpdateCoordinates(out var e0);
					return e0;
				}

				try {
					// Outputs already match the inputs, so the cached exception is returned
					// without starting a refit.
					if(layoutInputs.CurrentChangeCounter == lastLayoutOutputs.InputChangeCounter) {
						// Not changed since last validation check:
						return lastLayoutException;
					}

					// Validation happens under the lock on the same snapshot the background refit
					// will use.
					layoutInputsSnapshot = layoutInputs.CreateSnapshot();
					CheckParametersAreValid(layoutInputsSnapshot);
				} catch(Exception err) {
					// A validation failure is cached like in UpdateCoordinates, and no background
					// work is started.
					layoutInputsSnapshot ??= layoutInputs.CreateSnapshot(); // If not already created, create!
					lastLayoutOutputs = LayoutOutputs.CreateEmpty(layoutInputsSnapshot);
					lastLayoutException = err;
					return err;
				}
			}

			// The lock is not held during the refit, so other calls stay responsive; the snapshot
			// keeps the refit's inputs fixed even if the layout is edited meanwhile.
			return await Task.Run<Exception>(delegate {
				LayoutOutputs timeConsumingLayoutOutputs = null;
				Exception timeConsumingException = null;

				try {
					// The calculation returns null when cancelled; the check right after turns
					// that into an OperationCanceledException, so a null result is never stored.
					timeConsumingLayoutOutputs = CalculateLayout_Irregular3(layoutInputsSnapshot, cancellationToken, progress);
					cancellationToken.ThrowIfCancellationRequested();
				}
				catch(OperationCanceledException) {
					// Throw to indicate cancellation for caller handling.
					throw;
				}
				catch(Exception err) {
					timeConsumingException = err;
				}

				// Store results in time consuming outcome variables:
				var synchronizedException = (Exception)null;

				// Results are stamped with the snapshot's counter; if inputs changed during the
				// refit, the counters differ and the next call sees these outputs as stale.
				lock(layoutOutputsSyncLock) {
					if(timeConsumingException == null) {
						lastLayoutOutputs = timeConsumingLayoutOutputs;
						lastLayoutException = null;
					} else {
						lastLayoutOutputs = LayoutOutputs.CreateEmpty(layoutInputsSnapshot);
						lastLayoutException = timeConsumingException;
						synchronizedException = timeConsumingException;
					}
				}
				// Null on success, otherwise the exception that was also cached.
				return synchronizedException;
			});
		}

		/// <summary>
		/// Copies inputs first and then either shares the source's computed outputs or marks this
		/// layout as needing a recalculation.
		/// </summary>
		public void CopyGeometryFrom(SensorLayout sourceLayout) {
			if(sourceLayout == null) throw new ArgumentNullException(nameof(sourceLayout));

			// Step 1: Copy structural configuration and mathematical parameters
			SetSensorCount(sourceLayout.HasLudwigSensors, sourceLayout.RegularSensorCount, false, out _);
			SetShape(sourceLayout.Shape, false, out _);

			// Parameters are replaced wholesale, in the source's order, which the positional reads
			// of the irregular calculations depend on.
			layoutInputs.Parameters.Clear();
			foreach(var kvp in sourceLayout.Parameters) {
				layoutInputs.Parameters.Add(kvp);
			}

			// The backup is copied as well, so toggling Ludwig sensors later behaves as it would
			// on the source.
			layoutInputs.LudwigRawDataBackup.Clear();
			layoutInputs.LudwigRawDataBackup.AddRange(sourceLayout.layoutInputs.LudwigRawDataBackup);

			// Step 2: Clone computed outputs to prevent redundant mathematical solving
			lock(layoutOutputsSyncLock) {
				// Both locks are held, so the source's outputs and counter cannot change while
				// they are read.
				lock(sourceLayout.layoutOutputsSyncLock) {
					// Equal counters mean the source's outputs belong to its current inputs.
					if(sourceLayout.layoutInputs.CurrentChangeCounter == sourceLayout.lastLayoutOutputs.InputChangeCounter) {
						// Source is fully solved and stable. We can safely mirror its outputs.
						// We must anchor the outputs to a snapshot of OUR changed structural inputs.

						// Create a snapshot of our new structural properties
						var newInputsSnapshot = layoutInputs.CreateSnapshot();

						// Bypass the mathematical engine by directly pairing the source's outputs to our new structural inputs
						lastLayoutOutputs = new LayoutOutputs(
							newInputsSnapshot,
							sourceLayout.lastLayoutOutputs.PlaneCoordinatesCM,
							sourceLayout.lastLayoutOutputs.SensorDistancesCM,
							sourceLayout.lastLayoutOutputs.MaxRadiusCM
						);
						// A cached source failure is carried over too, so this layout reports the
						// same error without recalculating.
						lastLayoutException = sourceLayout.lastLayoutException;
					} else {
						// Source was mutated but does not currently have outputs computed.
						// Force our target layout into an uncalculated state so the UI triggers a single unified recalculation.
						var oldCounter = layoutInputs.CreateSnapshot();
						// Lowering the counter by one guarantees a mismatch with the live counter,
						// e.g. 42 is stamped as 41, so the next IsValid or UpdateCoordinates
						// recalculates.
						var staleSnapshotIndicator = oldCounter with { ChangeCounter = oldCounter.ChangeCounter - 1 };

						lastLayoutOutputs = LayoutOutputs.CreateEmpty(staleSnapshotIndicator);
						// No error is recorded, because nothing has been calculated for these
						// inputs yet.
						lastLayoutException = null;
					}
				}
			}
		}

		#endregion Methods

		#region Static members

		/// <summary>
		/// Creates a snapshot on every call; the static overloads below let batch code reuse one
		/// snapshot.
		/// </summary>
		public bool IsLudwigSensor(int sensorIndex) => IsLudwigSensor(sensorIndex, layoutInputs.CreateSnapshot());
		private static bool IsLudwigSensor(int sensorIndex, LayoutInputs.Snapshot inputs) {
			// With Ludwig sensors every odd index is one: index 3 is a Ludwig sensor, index 4 is
			// not; without them no index is.
			return inputs.HasLudwigSensors && sensorIndex % 2 == 1;
		}

		/// <summary>
		/// Returns the name of the sensor identified by sensorIndex index.
		/// </summary>
		/// <param name="sensorIndex">0-based index of the sensor in this sensor series.</param>
		public string GetSensorName(int sensorIndex) => GetSensorName(sensorIndex, layoutInputs.CreateSnapshot());
		private static string GetSensorName(int sensorIndex, LayoutInputs.Snapshot inputs) {
			// Names are 1-based row numbers, so a Zennorio sensor and its Ludwig partner share a
			// number: with Ludwig sensors index 4 is "3" and index 5 is "L3"; without them index 5
			// is "6".
			var number = ToTimeRowIndex(sensorIndex, inputs) + 1;
			if(!IsLudwigSensor(sensorIndex, inputs)) {
				return FormattableString.Invariant($"{number}");
			} else {
				return FormattableString.Invariant($"L{number}");
			}
		}

		/// <summary>
		/// Returns the name of a sensor pair, e.g. "2 - 4".
		/// </summary>
		private static string GetSensorName(KeyValuePair<int, int> sensorPair, LayoutInputs.Snapshot inputs) {
			// This "first - second" form is also the parameter key of a distance in the irregular
			// shapes, e.g. the pair (1, 0) without Ludwig sensors is "2 - 1".
			return GetSensorName(sensorPair.Key, inputs) + " - " + GetSensorName(sensorPair.Value, inputs);
		}

		/// <summary>
		/// Converts a 0-based full sensor index to a sensor index from 0 till FullSensorCount/2.
		/// If This layout does not contain Ludwig's sensors, then the return value is the same as the input.
		/// </summary>
		public int ToTimeRowIndex(int sensorIndex) => ToTimeRowIndex(sensorIndex, layoutInputs.CreateSnapshot());
		private static int ToTimeRowIndex(int sensorIndex, LayoutInputs.Snapshot inputs) {
			// Without Ludwig sensors rows and indexes coincide.
			if(!inputs.HasLudwigSensors) return sensorIndex;
			// Integer division puts indexes 2k and 2k+1 into row k, e.g. 6 and 7 both map to row
			// 3.
			return sensorIndex / 2; // Report Ludwig's and Zennorio's sensors with same rows!
		}

		/// <summary>
		/// Converts a 0-based time row index and whether it is a ludwig sensor to a 0-based sensor index.
		/// Returns -1 if timeRowIndex is out of the range of rows.
		/// </summary>
		public int ToSensorIndex(int timeRowIndex, bool isLudwigSensor) => ToSensorIndex(timeRowIndex, isLudwigSensor, layoutInputs.CreateSnapshot());
		private static int ToSensorIndex(int timeRowIndex, bool isLudwigSensor, LayoutInputs.Snapshot inputs) {
			// There are RegularSensorCount rows in both modes, so a row at or beyond that count
			// returns -1 instead of throwing.
			if((timeRowIndex < 0) || (timeRowIndex >= inputs.RegularSensorCount)) {
				return -1;
			}
			else {
				if(!inputs.HasLudwigSensors) {
					if(!isLudwigSensor) {
						return timeRowIndex;
					} else {
						// Requesting a Ludwig index throws here, unlike an out-of-range row, which
						// returns -1.
						throw new ArgumentException("Attempting to convert the index of a ludwig sensor, when the current layout does not contain ludwig sensors!");
					}
				} else {
					// Row k maps to 2k for the Zennorio sensor and 2k+1 for its Ludwig partner,
					// e.g. row 3 gives 6 or 7.
					var t = timeRowIndex * 2;
					if(!isLudwigSensor) return t;
					else return t + 1;
				}
			}
		}

		public void GetPlaneCoordinates(out Model.OuterExtSensorLayout.Value<Vector2D>[] coords) {
			// The array length follows the cached outputs, so it is empty after a failed
			// calculation.
			coords = new Model.OuterExtSensorLayout.Value<Vector2D>[PlaneCoordinates.Count];
			for(int i = 0; i < coords.Length; ++i) {
				var isLudwigSensor = IsLudwigSensor(i);
				coords[i] = new Model.OuterExtSensorLayout.Value<Vector2D>(
					isLudwigSensor ? Model.OuterExtSensorLayout.RawDataKind.LudwigLayout : Model.OuterExtSensorLayout.RawDataKind.ZennorioLayout,
					i,
					GetSensorName(i),
					PlaneCoordinates[i],
					-1,
					-1
				);
			}
		}

		/// <summary>
		/// Builds a new Irregular layout whose distance parameters are measured between this
		/// layout's current coordinates; the new layout never has Ludwig sensors.
		/// </summary>
		public SensorLayout ConvertToIrregular() {
			var Layout = new SensorLayout(SensorLayoutShape.Irregular, project, settings);
			Layout.SetSensorCount(false, RegularSensorCount, false, out var err);
			// If this layout cannot be calculated, the new layout is returned with its default
			// parameters.
			UpdateCoordinates(out var e);
			if(e != null) return Layout;

			// PD and BT are copied first so the new layout keeps the same pad offsets.
			var oldBT = Parameters["BT"];
			var oldPD = Parameters["PD"];
			Layout.SetParameter("PD", oldPD, out var err2, false);
			Layout.SetParameter("BT", oldBT, out var err3, false);

			// The centroid of the current coordinates serves as the centre for pushing points back
			// outward.
			var center = new Vector2D(
				PlaneCoordinates.Select(p => p.X).Sum() / PlaneCoordinates.Count,
				PlaneCoordinates.Select(p => p.Y).Sum() / PlaneCoordinates.Count);

			// The names and pairs are taken from the new layout, whose sensor count contains
			// regular sensors only.
			var snapshot = Layout.layoutInputs.CreateSnapshot();

			var rawDataCount = GetRawDataCount(snapshot);
			// The last two raw entries are PD and BT, so only distances are generated: with 10
			// sensors 19 entries give 17 distances, 9 to sensor 0 and 8 to sensor 5.
			for(int i = 0; i < rawDataCount - 2; ++i) {
				var indexes = GetRawIrregularIndexes(i, snapshot);
				// Pair members are row numbers of the new layout; ToSensorIndex maps them to
				// indexes in this layout's coordinates, which skip the Ludwig positions when this
				// layout has them.
				var C = PlaneCoordinates[ToSensorIndex(indexes.Value.Key, false)];
				var D = PlaneCoordinates[ToSensorIndex(indexes.Value.Value, false)];
				// Each point is moved outward from the centroid by PD, the reverse of the inward
				// shift by PD that the calculations apply, so the distances refer to the unshifted
				// positions.
				var pC = center + (C - center).Normalize() * ((C - center).Length + oldPD);
				var pD = center + (D - center).Normalize() * ((D - center).Length + oldPD);
				var distance = (pC - pD).Length;
				var sensorName = GetRawDataName(i, snapshot);
				Layout.SetParameter(sensorName, distance, out var e15, false);
			}

			// The new layout is calculated once, after all of its parameters are in place.
			Layout.UpdateCoordinates(out e);

			return Layout;
		}

		#endregion Instance members

		#region Hidden methods

		/// <summary>
		/// The parameter set is emptied first, so each shape's defaults form the complete key list
		/// in a fixed order.
		/// </summary>
		private void SetDefaultParameters() {
			layoutInputs.Parameters.Clear();
			var pd = settings.LastValidPD;
			var bt = settings.LastValidBT;
			switch(Shape) {
			case SensorLayoutShape.Circle:
				SetDefaultParameters_Circle(pd, bt);
				break;
			case SensorLayoutShape.Ellipse:
				SetDefaultParameters_Ellipse(pd, bt);
				break;
			case SensorLayoutShape.Irregular:
				SetDefaultParameters_Irregular(pd, bt);
				break;
			case SensorLayoutShape.Irregular3:
				SetDefaultParameters_Irregular3(pd, bt);
				break;
			case SensorLayoutShape.Optocaliper:
				SetDefaultParameters_Optocaliper(pd, bt);
				break;
			default:
				// Reached for any value without a case here, e.g. the initial -1 shape of
				// LayoutInputs.
				throw new Exception().Store(nameof(Shape), Shape);
			}
		}

		/// <summary>
		/// E.g. PD 1 and BT 1 fail; PD 1.5 and BT 1 pass.
		/// </summary>
		private static void CheckPdGreaterThanBt(LayoutInputs.Snapshot layoutInputs) {
			var PD = layoutInputs.Parameters["PD"];
			var BT = layoutInputs.Parameters["BT"];
			if(PD <= BT) {
				throw new TooSmallPdException();
			}
		}

		/// <summary>
		/// Shape-specific checks run first, then the PD over BT rule, which applies to every shape.
		/// </summary>
		private static void CheckParametersAreValid(LayoutInputs.Snapshot layoutInputs) {
			if(layoutInputs == null) {
				throw new ArgumentNullException(nameof(layoutInputs));
			}

			switch(layoutInputs.Shape) {
			case SensorLayoutShape.Circle:
				CheckParametersAreValid_Circle(layoutInputs, out _);
				break;
			case SensorLayoutShape.Ellipse:
				CheckParametersAreValid_Ellipse(layoutInputs, out _);
				break;
			case SensorLayoutShape.Irregular:
				CheckParametersAreValid_Irregular(layoutInputs);
				break;
			case SensorLayoutShape.Irregular3:
				CheckParametersAreValid_Irregular3(layoutInputs);
				break;
			case SensorLayoutShape.Optocaliper:
				CheckParametersAreValid_Optocaliper(layoutInputs);
				break;
			default:
				throw new ArgumentException($"Unknown layout shape: {layoutInputs.Shape}!");
			}

			CheckPdGreaterThanBt(layoutInputs);
		}

		/// <summary>
		/// Irregular3 runs here without cancellation; only UpdateCoordinatesAsync passes a token.
		/// </summary>
		private static LayoutOutputs CalculateLayout(LayoutInputs.Snapshot layoutInputs) {
			if(layoutInputs == null) {
				throw new ArgumentNullException(nameof(layoutInputs));
			}

			switch(layoutInputs.Shape) {
			case SensorLayoutShape.Circle:
				return CalculateLayout_Circle(layoutInputs);
			case SensorLayoutShape.Ellipse:
				return CalculateLayout_Ellipse(layoutInputs);
			case SensorLayoutShape.Irregular:
				return CalculateLayout_Irregular(layoutInputs);
			case SensorLayoutShape.Irregular3:
				return CalculateLayout_Irregular3(layoutInputs, CancellationToken.None);
			case SensorLayoutShape.Optocaliper:
				return CalculateLayout_Optocaliper(layoutInputs);
			default:
				throw new ArgumentException($"Unknown layout shape: {layoutInputs.Shape}!");
			}
		}

		/// <summary>
		/// Called while Ludwig sensors are still on; it stores their distances in the backup and
		/// leaves a parameter set that fits the ring without them.
		/// </summary>
		private void MoveLudwigRawDataToBackup() {
			(int, double)[] backup;
			List<KeyValuePair<string, double>> restoredParameters;
			// Irregular: every parameter whose name marks a Ludwig sensor goes to the backup as
			// (position in the full list, value); the others are kept in their original order.
			if(layoutInputs.Shape == SensorLayoutShape.Irregular) {
				backup = Parameters
					.Select((pair, idx) => (pair, idx))
					.Where(t => RawDataNameHasAtLeastOneBlindSensor(t.Item1.Key))
					.Select(t => (t.Item2, t.Item1.Value))
					.ToArray();
				restoredParameters = Parameters.Where(pair => !RawDataNameHasAtLeastOneBlindSensor(pair.Key)).ToList();
			}
			else {
				// Irregular3: the whole list is saved with positions, ending with PD and BT, which
				// RestoreLudwigRawDataFromBackup reads from the last two entries.
				backup = Parameters.Select((pair, idx) => (idx, pair.Value)).ToArray();
				var PD = Parameters["PD"];
				var BT = Parameters["BT"];
				// The current coordinates, which include Ludwig sensors, are recalculated so new
				// distances between regular sensors can be measured from them.
				UpdateCoordinates(out var e99);
				var ludwigInputs = layoutInputs.CreateSnapshot();
				// A Ludwig-free view of the inputs, used only to name the new regular distances.
				LayoutInputs.Snapshot regularInputs = ludwigInputs with {
					HasLudwigSensors = false, FullSensorCount = layoutInputs.RegularSensorCount };
				// Without coordinates every distance starts at 0, which validation reports as
				// missing until the user enters values.
				if(e99 != null) {
					restoredParameters = Enumerable
						.Concat(GetIrregular3SensorIndexPairs(regularInputs.FullSensorCount)
						.Select(pair => new KeyValuePair<string, double>(GetSensorName(new KeyValuePair<int, int>(pair.Item1, pair.Item2), regularInputs), 0)), new[] {
							new KeyValuePair<string, double>("PD", PD),
							new KeyValuePair<string, double>("BT", BT),
						}).ToList();
				}
				else {
					// Only the coordinates at regular-sensor indexes are kept, and distances for
					// the regular ring's pairs are measured between them, with each point pushed
					// out by PD.
					var distances = GenerateRawIrregluar3DistancesFromCoordinates
						(PlaneCoordinates.Where((v, idx) => !IsLudwigSensor(idx, ludwigInputs)).ToArray(), PD, regularInputs.RegularSensorCount, false);
					restoredParameters = Enumerable
						.Concat(GetIrregular3SensorIndexPairs(regularInputs.FullSensorCount)
						.Select(t => new KeyValuePair<int, int>(t.Item1, t.Item2)).Zip(distances)
						.Select(t => new KeyValuePair<string, double>(GetSensorName(t.Item1, regularInputs), t.Item2)), new[] {
							new KeyValuePair<string, double>("PD", PD),
							new KeyValuePair<string, double>("BT", BT),
						}).ToList();
				}
			}

			// The backup is replaced and not appended, so only the last switch-off can be
			// restored.
			layoutInputs.LudwigRawDataBackup.Clear();
			layoutInputs.LudwigRawDataBackup.AddRange(backup);

			// Distances come first and PD and BT last, which is the order the positional reads
			// expect.
			layoutInputs.Parameters.Clear();
			restoredParameters.ForEach(pair => layoutInputs.Parameters.Add(pair));
		}

		/// <summary>
		/// A name counts as Ludwig-related when it contains "L" in any case, e.g. "L3 - 1" is, "2 -
		/// 1" and "PD" are not; "LeftPad" is excluded explicitly.
		/// </summary>
		private static bool RawDataNameHasAtLeastOneBlindSensor(string rawDataName) {
			return (rawDataName?.IndexOf("L", StringComparison.OrdinalIgnoreCase) ?? -1) != -1
				&& !string.Equals(rawDataName, "LeftPad", StringComparison.OrdinalIgnoreCase);
		}

		private void RestoreLudwigRawDataFromBackup() {
			// No backup in Irregular: the defaults for the ring with Ludwig sensors are installed,
			// then the kept values are written back over them under their own names.
			if(layoutInputs.LudwigRawDataBackup.Count == 0 && Shape == SensorLayoutShape.Irregular) {
				// Restore without blind sensors:
				var scratchParameters =
					layoutInputs.Parameters.Where(pair => !RawDataNameHasAtLeastOneBlindSensor(pair.Key)).ToList();
				SetDefaultParameters();
				scratchParameters.ForEach(pair => {
					layoutInputs.Parameters[pair.Key] = pair.Value;
				});
			}
			else if(layoutInputs.LudwigRawDataBackup.Count == 0 && Shape == SensorLayoutShape.Irregular3) {
				// No backup in Irregular3: the defaults are used as they are.
				SetDefaultParameters();
			}
			else {
				// Restore with blind sensors:
				if(!HasLudwigSensors) throw new InvalidOperationException();
				// This snapshot includes the Ludwig sensors, so the names generated below match
				// the restored ring.
				var inputs = layoutInputs.CreateSnapshot();

				if(inputs.Shape == SensorLayoutShape.Irregular) {
					// Store existing parameters keys and values:
					var tmpParameters = Parameters.ToList();
					// Clear layout parameters:
					layoutInputs.Parameters.Clear();

					// Restore parameters:
					while(tmpParameters.Count > 0 || layoutInputs.LudwigRawDataBackup.Count > 0) {
						// Merge step: when the rebuilt list has reached the next backup entry's
						// position, the entry is inserted there; otherwise the next kept parameter
						// is taken. E.g. backup [(1,a),(3,b)] and kept [x,y,z] give x, a, y, b, z.
						// Once the backup is empty, -1 never matches a count.
						int backupIndex = layoutInputs.LudwigRawDataBackup.Count == 0 ?
							-1 : layoutInputs.LudwigRawDataBackup[0].Item1;
						int keyIndex = layoutInputs.Parameters.Count;
						if(keyIndex == backupIndex) { // Get from backup:
							var name = GetRawDataName(keyIndex, inputs);
							layoutInputs.Parameters.Add(name, layoutInputs.LudwigRawDataBackup[0].Item2);
							layoutInputs.LudwigRawDataBackup.RemoveAt(0);
						} else { // Get from restored parameters:
							layoutInputs.Parameters.Add(tmpParameters[0]);
							tmpParameters.RemoveAt(0);
						}
					}
				} else {
					// The backup must hold exactly the 3·N+2 entries of the current ring with
					// Ludwig sensors; a different count means it cannot be mapped back, so
					// defaults are used and the backup is dropped.
					var rawDataCount = GetRawDataCount(inputs);
					if(layoutInputs.LudwigRawDataBackup.Count != rawDataCount) {
						// Not enough ludwig backup! Depict with default configuration:
						SetDefaultParameters();
						layoutInputs.LudwigRawDataBackup.Clear();
						return;
					}

					layoutInputs.Parameters.Clear();

					// The last two entries are PD and BT, because the Irregular3 backup stores the
					// full parameter list in order.
					var pd = LudwigRawDataBackup[LudwigRawDataBackup.Count - 2].Item2;
					var bt = LudwigRawDataBackup[LudwigRawDataBackup.Count - 1].Item2;

					// Pair names are regenerated for the ring with Ludwig sensors and zipped with
					// the stored distances in order, followed by PD and BT.
					GetIrregular3SensorIndexPairs(layoutInputs.FullSensorCount)
						.Select(t => new KeyValuePair<int, int>(t.Item1, t.Item2))
						.Zip(LudwigRawDataBackup.Take(LudwigRawDataBackup.Count - 2).Select(t => t.Item2))
						.Select(t => new KeyValuePair<string, double>(GetSensorName(t.Item1, inputs), t.Item2))
						.Concat(new KeyValuePair<string, double>[] {
							new KeyValuePair<string, double>("PD", pd),
							new KeyValuePair<string, double>("BT", bt)
						})
						.ToList().ForEach(pair => layoutInputs.Parameters.Add(pair));
				}
				// The backup is consumed once it has been merged back.
				layoutInputs.LudwigRawDataBackup.Clear();
			}
		}
		#endregion Hidden methods

		#region Layout shape specific methods

		#region SensorLayoutShape.Circle

		/// <summary>
		/// C starts at 0, so validation reports it as missing until a circumference is entered.
		/// </summary>
		private void SetDefaultParameters_Circle(double pd, double bt) {
			layoutInputs.Parameters.Add("C", 0);
			layoutInputs.Parameters.Add("PD", pd);
			layoutInputs.Parameters.Add("BT", bt);
		}

		/// <summary>
		/// A circle is checked as an ellipse with D1 = D2 = C/π; this makes the perimeter formula
		/// equal C exactly, so the ratio check always yields 1. E.g. C 31.4 gives diameters of
		/// about 9.995.
		/// </summary>
		private static void CheckParametersAreValid_Circle(LayoutInputs.Snapshot layoutInputs, out LayoutInputs.Snapshot ellipseInputs) {
			if(layoutInputs == null) {
				throw new ArgumentNullException(nameof(layoutInputs));
			}

			var c = layoutInputs.Parameters["C"];
			var d1 = c / Math.PI;
			var d2 = d1;
			var pd = layoutInputs.Parameters["PD"];
			var bt = layoutInputs.Parameters["BT"];

			// Zero is checked before sign, so C = 0 is reported as missing rather than negative.
			if(c == 0) {
				throw new ParameterMissingException("C");
			}
			if(c < 0) {
				throw new ParameterNegativeException("C");
			}

			var ellipseInputParameters = new ListDictionary<string, double>();
			ellipseInputParameters.Add("D1", d1);
			ellipseInputParameters.Add("D2", d2);
			ellipseInputParameters.Add("C", c);
			ellipseInputParameters.Add("PD", pd);
			ellipseInputParameters.Add("BT", bt);

			// The derived ellipse snapshot keeps the circle's counter, so the outputs calculated
			// from it are still recognised as current for the circle inputs.
			ellipseInputs = new LayoutInputs.Snapshot(
				layoutInputs.HasLudwigSensors,
				layoutInputs.RegularSensorCount,
				layoutInputs.FullSensorCount,
				SensorLayoutShape.Ellipse,
				ellipseInputParameters,
				layoutInputs.ChangeCounter
			);

			CheckParametersAreValid_Ellipse(ellipseInputs, out _);
		}

		private static LayoutOutputs CalculateLayout_Circle(LayoutInputs.Snapshot layoutInputs) {
			CheckParametersAreValid_Circle(layoutInputs, out var ellipseInputs);
			return CalculateLayout_Ellipse(ellipseInputs);
		}

		#endregion SensorLayoutShape.Circle

		#region SensorLayoutShape.Ellipse

		/// <summary>
		/// Every value except PD and BT starts at 0, so a new ellipse reports D1 as missing first.
		/// </summary>
		private void SetDefaultParameters_Ellipse(double pd, double bt) {
			layoutInputs.Parameters.Add("D1", 0);
			layoutInputs.Parameters.Add("D2", 0);
			layoutInputs.Parameters.Add("C", 0);
			layoutInputs.Parameters.Add("PD", pd);
			layoutInputs.Parameters.Add("BT", bt);
		}

		/// <summary>
		/// cor is C divided by the ellipse perimeter computed from D1 and D2; e.g. D1 10 and D2 8
		/// give a perimeter of about 28.37, so C 28 yields cor ≈ 0.987. It must stay within 0.85 to
		/// 1.15.
		/// </summary>
		private static void CheckParametersAreValid_Ellipse(LayoutInputs.Snapshot layoutInputs, out double cor) {
			if(layoutInputs == null) {
				throw new ArgumentNullException(nameof(layoutInputs));
			}

			var d1 = layoutInputs.Parameters["D1"];
			var d2 = layoutInputs.Parameters["D2"];
			var c = layoutInputs.Parameters["C"];
			var pd = layoutInputs.Parameters["PD"];
			var bt = layoutInputs.Parameters["BT"];

			// The zero checks on D1 and D2 come before the division that uses them.
			if(d1 == 0) {
				throw new ParameterMissingException("D1");
			}
			if(d2 == 0) {
				throw new ParameterMissingException("D2");
			}
			cor = c / (2 * ((Math.PI * d1 * d2) + Math.Pow(d1 - d2, 2)) / (d1 + d2));
			// C = 0 gives cor = 0, so a missing circumference is reported here as too far from the
			// ellipse, with TooSmallC true, before the C check below is reached.
			if(cor > 1.15 || cor < 0.85) {
				throw new TooFarFromEllipseException(cor < 0.85);
			}
			// E.g. D1 36 and D2 10 give a ratio of 3.6 and throw.
			if(d1 / d2 > 3.5 || d2 / d1 > 3.5) {
				throw new TooPlaneException();
			}
			if(c == 0) {
				throw new ParameterMissingException("C");
			}

			if(d1 < 0) {
				throw new ParameterNegativeException("D1");
			}
			if(d2 < 0) {
				throw new ParameterNegativeException("D2");
			}
			if(c < 0) {
				throw new ParameterNegativeException("C");
			}
			if(pd < 0) {
				throw new ParameterNegativeException("PD");
			}
			if(bt < 0) {
				throw new ParameterNegativeException("BT");
			}
		}

		private static LayoutOutputs CalculateLayout_Ellipse(LayoutInputs.Snapshot layoutInputs) {
			// Validation is repeated here and also provides cor, which scales the whole ellipse to
			// match the measured circumference.
			CheckParametersAreValid_Ellipse(layoutInputs, out var cor);

			var d1 = layoutInputs.Parameters["D1"];
			var d2 = layoutInputs.Parameters["D2"];
			var c = layoutInputs.Parameters["C"];
			var pd = layoutInputs.Parameters["PD"];
			var bt = layoutInputs.Parameters["BT"];

			try {
				var par = new List<Vector2D>();
				for(int i = 0; i < layoutInputs.FullSensorCount; i++) {
					// Sensors are spaced by equal angles of 2π/N on an ellipse with half-axes
					// cor·D2/2 on x and cor·D1/2 on y, starting at the top (0, cor·D1/2) and
					// moving counterclockwise.
					Vector2D v = new Vector2D(
						-cor * d2 / 2 * Math.Sin(i * 2 * Math.PI / layoutInputs.FullSensorCount),
						cor * d1 / 2 * Math.Cos(i * 2 * Math.PI / layoutInputs.FullSensorCount)
					);
					par.Add(v);
				}
				var distances = new List<double>();

				for(int i = 0; i < layoutInputs.FullSensorCount; i++) {
					double d = 0;
					// The arc length from sensor 0 to sensor i is summed in 1000 equal angle
					// steps; each step adds ½·√(D2²cos² + D1²sin²) times the step width
					// i·2π/(N·1000), scaled by cor. Sensor 0 gets 0.
					for(int j = 0; j != 1000; j++) {
						var fi = j * i * 2 * Math.PI / layoutInputs.FullSensorCount / 1000.0;
						d += i * Math.PI *
							Math.Sqrt(Math.Pow(d2, 2) * Math.Pow(Math.Cos(fi), 2) + Math.Pow(d1, 2) * Math.Pow(Math.Sin(fi), 2)) / layoutInputs.FullSensorCount / 1000.0 * cor;
					}
					// Rounded to a tenth, e.g. 12.34 becomes 12.3.
					distances.Add(Math.Round(d * 10) / 10);
				}

				var maxRadius = 0.0;
				for(int i = 0; i < layoutInputs.FullSensorCount; i++) {
					Vector2D coords = par[i];
					// Each point is pulled toward the centre by PD, e.g. a radius of 15 with PD 1
					// becomes 14; the largest resulting radius is kept.
					coords -= coords * (pd / coords.Length);
					par[i] = coords;
					maxRadius = Math.Max(coords.Length, maxRadius);
				}
				return new LayoutOutputs(layoutInputs, par, distances, maxRadius);
			} catch (Exception err) {
				var idx = 0;
				foreach(var pair in layoutInputs.Parameters) {
					err.Store($"pair{idx++}", pair);
				}
				throw;
			}
		}

		#endregion SensorLayoutShape.Ellipse

		#region SensorLayoutShape.Irregular

		/// <summary>
		/// Positions 0 to N-2 map to (i+1, 0); the next N-2 map to (k, N/2) for every k other than
		/// 0 and N/2; anything after that returns null. With N 10: 0 to 8 give (1..9, 0), and 9 to
		/// 16 give (1,5) to (4,5) and (6,5) to (9,5). The pair (N/2, 0), at position N/2-1, is the
		/// baseline used by the calculation.
		/// </summary>
		private static KeyValuePair<int, int>? GetRawIrregularIndexes(int i, LayoutInputs.Snapshot inputs) {
			for(int k = 1; k < inputs.FullSensorCount; k++) {
				if(i == 0) {
					return new KeyValuePair<int, int>(k, 0);
				}
				else i--;
			}
			for(int k = 1; k < inputs.FullSensorCount; k++) {
				if(inputs.FullSensorCount / 2 != k) {
					if(i == 0) {
						return new KeyValuePair<int, int>(k, inputs.FullSensorCount / 2);
					}
					else i--;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the name of the i-th raw distance piece.
		/// </summary>
		private static string GetRawDataName(int i, LayoutInputs.Snapshot inputs) {
			try {
				if(inputs.Shape == SensorLayoutShape.Irregular) {
					var pair = GetRawIrregularIndexes(i, inputs);
					if(pair != null) {
						return GetSensorName(pair.Value, inputs);
					}
					else {
						var countMinus1 = GetRawDataCount(inputs) - 1;
						if(i == countMinus1 - 1) {
							return "PD";
						}
						else if(i == countMinus1) {
							return "BT";
						}
						else {
							throw new ArgumentOutOfRangeException().StoreFileLine();
						}
					}
				} else if(inputs.Shape == SensorLayoutShape.Irregular3) {
					var pair = GetIrregular3DataPair(inputs.FullSensorCount, i);
					if(pair != null) {
						return GetSensorName(pair.Value, inputs);
					}
					else {
						var countMinus1 = GetRawDataCount(inputs) - 1;
						if(i == countMinus1 - 1) {
							return "PD";
						}
						else if(i == countMinus1) {
							return "BT";
						}
						else {
							throw new ArgumentOutOfRangeException();
						}
					}
				} else if(inputs.Shape == SensorLayoutShape.Ellipse) {
					return i switch {
						0 => "D1",
						1 => "D2",
						2 => "C",
						3 => "PD",
						4 => "BT",
						_ => throw new ArgumentOutOfRangeException().StoreFileLine()
					};
				}
				else if(inputs.Shape == SensorLayoutShape.Circle) {
					return i switch {
						0 => "C",
						1 => "PD",
						2 => "BT",
						_ => throw new ArgumentOutOfRangeException().StoreFileLine()
					};
				} else {
					throw new ArgumentOutOfRangeException().StoreFileLine();
				}
			} catch (Exception e) {
				e.Store(nameof(inputs.Shape), inputs.Shape)
					.Store(nameof(inputs.HasLudwigSensors), inputs.HasLudwigSensors)
					.Store(nameof(inputs.RegularSensorCount), inputs.RegularSensorCount)
					.Store(nameof(inputs.FullSensorCount), inputs.FullSensorCount)
					.Store(nameof(i), i);
				throw;
			}
		}

		/// <summary>
		/// E.g. with 10 sensors Irregular has 2·10-1 = 19 entries (17 distances plus PD and BT) and
		/// Irregular3 has 3·10+2 = 32 (30 distances plus PD and BT).
		/// </summary>
		private static int GetRawDataCount(LayoutInputs.Snapshot inputs) {
			return inputs.Shape switch {
				SensorLayoutShape.Irregular => (2 * inputs.FullSensorCount) - 1,
				SensorLayoutShape.Irregular3 => (inputs.FullSensorCount * 3) + 2,
				SensorLayoutShape.Ellipse => 5,
				SensorLayoutShape.Circle => 3,
				_ => throw new InvalidOperationException()
			};
		}

		/// <summary>
		/// The names are added in raw-data order with 0, and PD and BT are then set in place, so
		/// they stay the last two entries as the positional reads require.
		/// </summary>
		private void SetDefaultParameters_Irregular(double pd, double bt) {
			var snapshot = layoutInputs.CreateSnapshot();
			var count = GetRawDataCount(snapshot);
			for(int i = 0; i < count; i++) {
				var name = GetRawDataName(i, snapshot);
				layoutInputs.Parameters.Add(name, 0);
			}
			layoutInputs.Parameters["PD"] = pd;
			layoutInputs.Parameters["BT"] = bt;
		}

		/// <summary>
		/// The values are read by position: for sensor i, [i-1] is its distance to sensor 0, the
		/// second block holds its distance to sensor N/2, and [N/2-1] is the baseline from sensor 0
		/// to sensor N/2; each sensor must form a triangle with both anchors.
		/// </summary>
		private static void CheckParametersAreValid_Irregular(LayoutInputs.Snapshot inputs) {
			var arrNoLudwigNoCount = inputs.Parameters.Values.ToArray();

			for (int i = 1; i < inputs.FullSensorCount / 2; i++) {
				if(!TriangleTest(
					arrNoLudwigNoCount[i-1], 
					arrNoLudwigNoCount[i + inputs.FullSensorCount - 2],
					arrNoLudwigNoCount[inputs.FullSensorCount / 2 - 1]))
				{
					throw new TriangleConditionVanishedException
						(inputs.Parameters.Keys.ElementAt(i - 1), 
						inputs.Parameters.Keys.ElementAt(i + inputs.FullSensorCount - 2), 
						inputs.Parameters.Keys.ElementAt(inputs.FullSensorCount / 2 - 1)).StoreFileLine();
				}
			}

			// After N/2 the offset drops by one, because the second block has no entry for the
			// anchor N/2 itself.
			for (int i = inputs.FullSensorCount / 2 + 1; i < inputs.FullSensorCount; ++i) {
				if(!TriangleTest(
					arrNoLudwigNoCount[i-1], 
					arrNoLudwigNoCount[i + inputs.FullSensorCount - 3], 
					arrNoLudwigNoCount[inputs.FullSensorCount / 2 - 1]))
				{
					throw new TriangleConditionVanishedException
						(inputs.Parameters.Keys.ElementAt(i - 1), 
						inputs.Parameters.Keys.ElementAt(i + inputs.FullSensorCount - 3), 
						inputs.Parameters.Keys.ElementAt(inputs.FullSensorCount / 2 - 1)).StoreFileLine();
				}
			}

			// Every distance must be strictly positive; PD and BT, the last two entries, are
			// skipped.
			var lastTwoParamIsUnused = 2;
			for (int i = 0; i < GetRawDataCount(inputs) - lastTwoParamIsUnused; i++) {
				if(arrNoLudwigNoCount[i] < 0) {
					throw new ParameterNegativeException(inputs.Parameters.Keys.ElementAt(i)).StoreFileLine();
				}
				if(arrNoLudwigNoCount[i] == 0) {
					throw new ParameterMissingException(inputs.Parameters.Keys.ElementAt(i));
				}
			}

			if(Math.Abs(arrNoLudwigNoCount[arrNoLudwigNoCount.Length - 2]) < 0) {
				throw new ParameterNegativeException("PD").StoreFileLine();
			}
			if(Math.Abs(arrNoLudwigNoCount[arrNoLudwigNoCount.Length - 1]) < 0) {
				throw new ParameterNegativeException("BT").StoreFileLine();
			}
		}

		/// <summary>
		/// Places the sensors by trilateration against two anchors: sensor 0 at the origin and
		/// sensor N/2 at (0, b), where b is the baseline distance.
		/// </summary>
		private static LayoutOutputs CalculateLayout_Irregular(LayoutInputs.Snapshot inputs) {
			try {
				var PAR = new List<Vector2D>();
				var distances = new List<double>();

				// Parameters contains all distances in a constant order: if not, a special map has to be made first!
				var paramArr = inputs.Parameters.Values.ToArray();

				// Handle PD:
				var pd = Math.Abs(paramArr[paramArr.Length - 2]);

				// Sensor 0 is the origin of the construction.
				PAR.Add(default(Vector2D));

				for(int i = 1; i < inputs.FullSensorCount / 2; i++) {
					// Here x holds the position along the baseline: (r0² - rh² + b²)/(2b), where
					// r0 and rh are the distances to sensor 0 and sensor N/2. E.g. b 10, r0 6, rh
					// 8 give 3.6, and the offset across the baseline is √(36 - 12.96) = 4.8.
					double x = (Math.Pow(paramArr[i - 1], 2) - Math.Pow(paramArr[i + inputs.FullSensorCount - 2], 2) + Math.Pow(paramArr[inputs.FullSensorCount / 2 - 1], 2)) / paramArr[inputs.FullSensorCount / 2 - 1] / 2;
					// The first half of the ring is placed on the positive side of the baseline.
					PAR.Add(new Vector2D(Math.Sqrt(Math.Pow(paramArr[i - 1], 2) - (x * x)), x));
				}
				// The second anchor lies on the baseline at the baseline length.
				PAR.Add(new Vector2D(0, paramArr[inputs.FullSensorCount / 2 - 1]));
				for(int i = inputs.FullSensorCount / 2 + 1; i != inputs.FullSensorCount; i++) {
					double x = (Math.Pow(paramArr[i - 1], 2) - Math.Pow(paramArr[i + inputs.FullSensorCount - 3], 2) + Math.Pow(paramArr[inputs.FullSensorCount / 2 - 1], 2)) / paramArr[inputs.FullSensorCount / 2 - 1] / 2;
					// The second half is mirrored to the negative side.
					PAR.Add(new Vector2D(-Math.Sqrt(Math.Pow(paramArr[i - 1], 2) - (x * x)), x));
				}

				// Add cumulative distances:
				var P0 = PAR[0];
				// Distances accumulate along the ring from sensor 0, e.g. points (0,0) and (3,4)
				// give 0 and 5.
				var dSum0 = 0.0;
				for(int i = 0; i < inputs.FullSensorCount; i++) {
					var v = PAR[i];
					var value = dSum0 + (v - P0).Length;
					distances.Add(value);
					P0 = v;
					dSum0 = value;
				}

				// Pin center of gravity to origin:
				var xSum = 0.0;
				var ySum = 0.0;
				for(int j = 0; j < PAR.Count; j++) {
					xSum += PAR[j].X;
					ySum += PAR[j].Y;
				}
				// The centroid of all sensors, used to centre the layout.
				var center = new Vector2D(xSum / inputs.FullSensorCount, ySum / inputs.FullSensorCount);
				var maxRadius = 0.0;
				for(int i = 0; i != inputs.FullSensorCount; i++) {
					Vector2D coords;
					// center minus the point reverses each position about the centroid, a half
					// turn that also centres the ring on the origin.
					PAR[i] = coords = center - PAR[i];
					// Each point is then pulled toward the origin by PD, as in the ellipse
					// calculation.
					coords -= coords * (pd / coords.Length);
					PAR[i] = coords;
					maxRadius = Math.Max(coords.Length, maxRadius);
				}
				return new LayoutOutputs(inputs, PAR, distances, maxRadius);
			} catch (Exception err) {
				var idx = 0;
				foreach(var pair in inputs.Parameters) {
					err.Store($"pair{idx++}", pair);
				}
				throw;
			}
		}

		#endregion SensorLayoutShape.Irregular

		#region SensorLayoutShape.Irregular3

		/// <summary>
		/// Degenerate triangles pass: 3, 4, 7 is accepted and 3, 4, 8 is not.
		/// </summary>
		private static bool TriangleTest(double a, double b, double c) => a + b >= c && a + c >= b && b + c >= a;

		private static KeyValuePair<int, int>?
		GetIrregular3DataPair(int fullSensorCount, int i) {
			// The first 3·N positions are distance pairs; PD and BT positions return null.
			if(i < fullSensorCount * 3) {
				var pair = GetIrregular3SensorIndexPairs(fullSensorCount).ElementAt(i);
				return new KeyValuePair<int, int>(pair.Item1, pair.Item2);
			}
			return null;
		}

		/// <summary>
		/// Each sensor is paired with the next three around the ring, e.g. with N 6: (0,1), (0,2),
		/// (0,3), …, (5,0), (5,1), (5,2). With N 6 both (0,3) and (3,0) appear, as two separate
		/// parameters.
		/// </summary>
		private static IEnumerable<(int, int)>
		GetIrregular3SensorIndexPairs(int fullSensorCount) {
			for(int from = 0; from < fullSensorCount; ++from) {
				for(int dist = 1; dist <= 3; ++dist) {
					var to = (from + dist) % fullSensorCount;
					yield return (from, to);
				}
			}
		}

		/// <summary>
		/// Same ordering rule as the Irregular defaults: pair distances at 0, then PD and BT last.
		/// </summary>
		private void SetDefaultParameters_Irregular3(double pd, double bt) {
			var snapshot = layoutInputs.CreateSnapshot();

			var count = GetRawDataCount(snapshot);
			for(int i = 0; i < count; i++) {
				var name = GetRawDataName(i, snapshot);
				layoutInputs.Parameters.Add(name, 0);
			}
			layoutInputs.Parameters["PD"] = pd;
			layoutInputs.Parameters["BT"] = bt;
		}

		/// <summary>
		/// Standard counterclockwise rotation by theta radians.
		/// </summary>
		private static Vector2D RotCcw(Vector2D v, double theta) {
			double cs  = Math.Cos(theta);
			double sn  = Math.Sin(theta);
			return new Vector2D( cs*v.X - sn*v.Y, sn*v.X + cs*v.Y );
		}

		private static void CheckParametersAreValid_Irregular3(LayoutInputs.Snapshot inputs) {
			var arr = inputs.Parameters.Values.ToArray();
			var rawDataCount = GetRawDataCount(inputs);
			// The positivity check runs first, so the triangle checks below never see a zero or
			// negative distance.
			for(int i = 0; i < rawDataCount - 2; i++) {
				if(arr[i] < 0) throw new ParameterNegativeException(inputs.Parameters.Keys.ElementAt(i)).StoreFileLine();
				if(arr[i] == 0) throw new ParameterMissingException(inputs.Parameters.Keys.ElementAt(i));
			}
			if(Math.Abs(arr[arr.Length-2]) < 0) throw new ParameterNegativeException("PD").StoreFileLine();
			if(Math.Abs(arr[arr.Length-1]) < 0) throw new ParameterNegativeException("BT").StoreFileLine();

			// For each sensor A and the next three sensors B, C and D around the ring, the
			// triangles ABC, ACD and ABD are checked with a 15 % tolerance.
			for(int i = 0; i < inputs.FullSensorCount; ++i) {
				var indexA = i;
				var indexB = (i + 1) % inputs.FullSensorCount;
				var indexC = (i + 2) % inputs.FullSensorCount;
				var indexD = (i + 3) % inputs.FullSensorCount;
				// The values are looked up by name, so these names must match those written by the
				// default parameters or the restore routines.
				var AB = GetSensorName(new KeyValuePair<int, int>(indexA, indexB), inputs);
				var AC = GetSensorName(new KeyValuePair<int, int>(indexA, indexC), inputs);
				var AD = GetSensorName(new KeyValuePair<int, int>(indexA, indexD), inputs);
				var BC = GetSensorName(new KeyValuePair<int, int>(indexB, indexC), inputs);
				var BD = GetSensorName(new KeyValuePair<int, int>(indexB, indexD), inputs);
				var CD = GetSensorName(new KeyValuePair<int, int>(indexC, indexD), inputs);
				var ab = inputs.Parameters[AB];
				var ac = inputs.Parameters[AC];
				var ad = inputs.Parameters[AD];
				var bc = inputs.Parameters[BC];
				var bd = inputs.Parameters[BD];
				var cd = inputs.Parameters[CD];
				if(!TriangleTest_Irregular3(ab, ac, bc))
					throw new TriangleConditionVanishedException(AB, AC, BC);
				if(!TriangleTest_Irregular3(ac, ad, cd))
					throw new TriangleConditionVanishedException(AC, AD, CD);
				if(!TriangleTest_Irregular3(ab, ad, bd))
					throw new TriangleConditionVanishedException(AB, AD, BD);
			}
		}

		/// <summary>
		/// Each sum of two sides, scaled by the tolerance, must reach the third side: 3, 4, 8
		/// passes because 7·1.15 = 8.05, while 3, 4, 8.1 fails.
		/// </summary>
		private static bool TriangleTest_Irregular3(double a, double b, double c, double toleranceMultiplier = 1.15) {
			var ret = GreaterOrEqual(a + b, c, toleranceMultiplier)
				&& GreaterOrEqual(a + c, b, toleranceMultiplier)
				&& GreaterOrEqual(b + c, a, toleranceMultiplier);
			return ret;
		}

		/// <summary>
		/// Called only with sums of distances that were already checked to be positive.
		/// </summary>
		private static bool GreaterOrEqual(double value, double lowerBound, double toleranceMultiplier = 1.15) {
			if(lowerBound < 0.0) throw new ArgumentOutOfRangeException(nameof(lowerBound));
			return toleranceMultiplier * value >= lowerBound;
		}

		/// <summary>
		/// Reconstructs positions from pairwise distances with an iterative refit, then centres,
		/// orients and offsets them like the other shapes.
		/// </summary>
		private static LayoutOutputs CalculateLayout_Irregular3(LayoutInputs.Snapshot inputs, CancellationToken cancellationToken, IProgress<int> progress = null) {
			double CmToM(double cm) => cm / 100.0;
			double MToCm(double m) => m * 100.0;

			try {
				var PAR = new List<Vector2D>();
				var distances = new List<double>();

				// Parameters contains all distances in a constant order: if not, a special map has to be made first!
				var paramArr = inputs.Parameters.Values.ToArray();

				// Handle PD:
				var pd = Math.Abs(paramArr[paramArr.Length - 2]);

				var rawDataCount = GetRawDataCount(inputs);

				var distanceMap = new Dictionary<(int, int), double>();
				// The distances are converted to metres and keyed by sensor pair for the refit.
				for(int i = 0; i < rawDataCount - 2; ++i) {
					var pair = GetIrregular3DataPair(inputs.FullSensorCount, i);
					// Positions below 3·N always have a pair, so the null-forgiving access cannot
					// fail here.
					distanceMap.Add((pair!.Value.Key, pair!.Value.Value), CmToM(paramArr[i]));
				}

				// The Random seeded with 0 gives the same sequence on every call, so identical
				// inputs give identical layouts.
				var (PAR_m, actualResidual) = Stitching.Stitching.RepeatedNoiseSeededRefit(
					100, distanceMap, inputs.FullSensorCount, new Random(0), cancellationToken, 0.25, 0.001, 0.001, progress);

				// Cancellation returns null; the async caller turns it into an
				// OperationCanceledException.
				if(cancellationToken.IsCancellationRequested) return null;

				// Each row of the normalised result is one sensor, with x in column 0 and y in
				// column 1, converted back to centimetres.
				var PAR_normalized = Stitching.Stitching.NormalizeCoords(PAR_m);
				for(int i = 0; i < inputs.FullSensorCount; i++) {
					var x = MToCm(PAR_normalized[i, 0]);
					var y = MToCm(PAR_normalized[i, 1]);
					PAR.Add(new Vector2D(x, y));
				}

				// Pin center of gravity to origin:
				double xSum = 0.0;
				double ySum = 0.0;
				for(int i = 0; i < PAR.Count; ++i) {
					xSum += PAR[i].X;
					ySum += PAR[i].Y;
				}
				var center = new Vector2D(xSum / inputs.FullSensorCount, ySum / inputs.FullSensorCount);
				for(int i = 0; i < inputs.FullSensorCount; ++i) {
					// A half turn about the centroid that also moves the centroid to the origin,
					// as in the Irregular calculation.
					PAR[i] = center - PAR[i];
				}

				// The layout is rotated by π/2 minus sensor 0's angle, which puts sensor 0 on the
				// positive y axis: e.g. sensor 0 at (1,0) has angle 0 and is turned by 90° to
				// (0,1).
				var firstVector = PAR[0];
				var theta = Math.Atan2(firstVector.Y, firstVector.X);
				for(int i = 0; i < inputs.FullSensorCount; ++i) {
					var p = PAR[i];
					PAR[i] = RotCcw(p, Math.PI/2.0 - theta);
				}

				// Cumulative ring distances; the centring and rotation above do not change them.
				var P0 = PAR[0];
				var dSum0 = 0.0;
				for(int i = 0; i < inputs.FullSensorCount; i++) {
					var v = PAR[i];
					var value = dSum0 + (v - P0).Length;
					distances.Add(value);
					P0 = v;
					dSum0 = value;
				}

				var maxRadius = 0.0;
				for(int i = 0; i != inputs.FullSensorCount; i++) {
					Vector2D coords = PAR[i];
					// Each point is pulled toward the origin by PD, as in the other shapes.
					coords -= coords * (pd / coords.Length);
					PAR[i] = coords;
					maxRadius = Math.Max(coords.Length, maxRadius);
				}
				return new LayoutOutputs(inputs, PAR, distances, maxRadius);
			} catch (Exception err) {
				var idx = 0;
				foreach(var pair in inputs.Parameters) {
					err.Store($"pair{idx++}", pair);
				}
				throw;
			}
		}

		/// <summary>
		/// Pushes every coordinate outward by PD from their centroid, then lists the distances for
		/// the Irregular3 pairs in pair order. The count of paired sensors doubles when
		/// hasBlindSensors is set.
		/// </summary>
		private static double[] GenerateRawIrregluar3DistancesFromCoordinates(Vector2D[] coordinates, double pd, int regularSensorCount, bool hasBlindSensors) {
			var distances = GetCoordDistances(coordinates, pd);
			var pairedSensorCount = hasBlindSensors ? regularSensorCount * 2 : regularSensorCount;
			var indexPairs = GetIrregular3SensorIndexPairs(pairedSensorCount).ToList();
			var ret = new List<double>();
			foreach(var indexPair in indexPairs) {
				var coord1 = coordinates[indexPair.Item1];
				var coord2 = coordinates[indexPair.Item2];
				ret.Add(distances[(coord1, coord2)]);
			}
			return ret.ToArray();
		}

		/// <summary>
		/// Distances are stored for both orders of each pair, so callers can look up (a, b) or (b,
		/// a).
		/// </summary>
		private static Dictionary<(Vector2D, Vector2D), double>
		GetCoordDistances(Vector2D[] coordinates, double pd) {
			// An empty array is rejected here, which also keeps the centroid below from dividing
			// by zero.
			if(coordinates == null || coordinates.Length == 0) throw new ArgumentException("No coordinates!");

			var ret = new Dictionary<(Vector2D, Vector2D), double>();
			var goOrigo = GetCoordsOrigo(coordinates);

			for(int i = 0; i < coordinates.Length; i++) {
				// Starting j at 1 still covers every pair with sensor 0, through the reverse entry
				// added while i is 0.
				for(int j = 1; j < coordinates.Length; j++) {
					var from = coordinates[i];
					var to = coordinates[j];
					var transFrom = goOrigo + (from - goOrigo).Normalize() * ((from - goOrigo).Length + pd);
					var transTo = goOrigo + (to - goOrigo).Normalize() * ((to - goOrigo).Length + pd);
					var distance = (transFrom - transTo).Length;
					// Each pair is met twice by the loops; the key checks stop Dictionary.Add from
					// throwing on the second visit.
					if(!ret.ContainsKey((from, to))) ret.Add((from, to), distance);
					if(!ret.ContainsKey((to, from))) ret.Add((to, from), distance);
				}
			}

			return ret;
		}

		/// <summary>
		/// Plain average of the coordinates.
		/// </summary>
		private static Vector2D GetCoordsOrigo(Vector2D[] coords) {
			double x, y;
			x = y = 0;
			foreach(var c in coords) {
				x += c.X;
				y += c.Y;
			}
			return new Vector2D(x / coords.Length, y / coords.Length);
		}

		#endregion SensorLayoutShape.Irregular3

		#region SensorLayoutShape.Optocaliper (reconstruction mode)

		/// <summary>
		/// Delegates to ReconstructionParameters to tell the parameters that carry scan data apart
		/// from the user-facing ones.
		/// </summary>
		public static bool IsHiddenParameter(string parameterName) => ReconstructionParameters.IsReconstructionParameter(parameterName);

		/// <summary>
		/// True only in the Optocaliper shape, and only when the parameters hold a reconstruction
		/// covering RegularSensorCount sensors.
		/// </summary>
		public bool HasReconstruction => Shape == SensorLayoutShape.Optocaliper
			&& ReconstructionParameters.ContainsCompleteReconstruction(layoutInputs.Parameters, RegularSensorCount);

		/// <summary>
		/// Returns null in any other shape.
		/// </summary>
		public ReconstructionData GetReconstruction() {
			if(Shape != SensorLayoutShape.Optocaliper) return null;
			return ReconstructionParameters.FromParameters(layoutInputs.Parameters, RegularSensorCount);
		}

		/// <summary>
		/// Other shapes have no TS or SL entry, so these fall back to the default sizes.
		/// </summary>
		public double TagSizeCM => layoutInputs.Parameters.TryGetValue(ParameterNames.TS, out var v) ? v : DefaultTagSizeCM;
		public double SensorLengthCM => layoutInputs.Parameters.TryGetValue(ParameterNames.SL, out var v) ? v : DefaultSensorLengthCM;

		/// <summary>Switch to reconstruction mode and take the scan's geometry and tag/sensor sizes as the layout's.
		/// PD/BT are carried over from this layout if it already has them, otherwise the last valid values are used.</summary>
		public void SetReconstruction(ReconstructionData reconstruction, double tagSizeCm, double sensorLengthCm, out Exception exception) {
			if(reconstruction == null) throw new ArgumentNullException(nameof(reconstruction));
			// PD and BT are read before the parameters are cleared below, so existing values
			// survive the switch.
			var PD = layoutInputs.Parameters.TryGetValue(ParameterNames.PD, out var pd) ? pd : settings.LastValidPD;
			var BT = layoutInputs.Parameters.TryGetValue(ParameterNames.BT, out var bt) ? bt : settings.LastValidBT;

			// Setting the shape directly skips SetShape, so the defaults are not applied;
			// Ludwig sensors are turned off first.
			if(HasLudwigSensors) {
				// Ludwig sensors are switched off without recalculating; the single update happens
				// at the end.
				SetSensorCount(false, RegularSensorCount, false, out _);
			}
			// Assigning the shape bumps the change counter like any other input change.
			layoutInputs.Shape = SensorLayoutShape.Optocaliper;
			layoutInputs.Parameters.Clear();

			// The scan data is stored as parameters, so change tracking, snapshots and XML
			// persistence all cover it.
			foreach(var pair in ReconstructionParameters.ToParameters(reconstruction))
				layoutInputs.Parameters.Add(pair.Key, pair.Value);

			// The indexer adds each key, or overwrites it when the scan data already contained
			// one.
			layoutInputs.Parameters[ParameterNames.TS] = tagSizeCm;
			layoutInputs.Parameters[ParameterNames.SL] = sensorLengthCm;
			layoutInputs.Parameters[ParameterNames.PD] = PD;
			layoutInputs.Parameters[ParameterNames.BT] = BT;

			UpdateCoordinates(out exception);
		}

		/// <summary>
		/// These defaults carry no scan data, so validation reports ReconstructionMissingException
		/// until SetReconstruction is called.
		/// </summary>
		private void SetDefaultParameters_Optocaliper(double pd, double bt) {
			layoutInputs.Parameters.Add(ParameterNames.TS, DefaultTagSizeCM);
			layoutInputs.Parameters.Add(ParameterNames.SL, DefaultSensorLengthCM);
			layoutInputs.Parameters.Add(ParameterNames.PD, pd);
			layoutInputs.Parameters.Add(ParameterNames.BT, bt);
		}

		private static void CheckParametersAreValid_Optocaliper(LayoutInputs.Snapshot inputs) {
			if(inputs == null) throw new ArgumentNullException(nameof(inputs));
			var ts = inputs.Parameters[ParameterNames.TS];
			var sl = inputs.Parameters[ParameterNames.SL];
			var pd = inputs.Parameters[ParameterNames.PD];
			// Zero or negative sizes are both reported as missing.
			if(ts <= 0) throw new ParameterMissingException(ParameterNames.TS);
			if(sl <= 0) throw new ParameterMissingException(ParameterNames.SL);
			if(pd < 0) throw new ParameterNegativeException(ParameterNames.PD);
			// PD must be smaller than the sensor length, e.g. SL 9 with PD 9 throws.
			if(pd >= sl) throw new TooSmallPdException();
			// The reconstruction must cover every regular sensor; this shape never has Ludwig
			// sensors.
			if(!ReconstructionParameters.ContainsCompleteReconstruction(inputs.Parameters, inputs.RegularSensorCount))
				throw new ReconstructionMissingException();
		}

		private static LayoutOutputs CalculateLayout_Optocaliper(LayoutInputs.Snapshot inputs) {
			CheckParametersAreValid_Optocaliper(inputs);

			var scan = ReconstructionParameters.FromParameters(inputs.Parameters, inputs.RegularSensorCount);
			var ts = inputs.Parameters[ParameterNames.TS];
			var sl = inputs.Parameters[ParameterNames.SL];
			var pd = inputs.Parameters[ParameterNames.PD];

			// These positions include PD and are used only for the cumulative distances below.
			var coordinates = OptocaliperGeometry.CalculatePlaneCoordinates(scan, inputs.RegularSensorCount, ts, sl, pd);

			var distances = new List<double>(inputs.RegularSensorCount);
			var previous = coordinates[0];
			var distanceSoFar = 0.0;
			// Distances accumulate along the ring from sensor 0, which gets 0.
			for(int i = 0; i < inputs.RegularSensorCount; ++i) {
				var coords = coordinates[i];
				var value = distanceSoFar + (coords - previous).Length;
				distances.Add(value);
				previous = coords;
				distanceSoFar = value;
			}

			// The coordinates and the radius are calculated without the PD term:
			var boundary = OptocaliperGeometry.CalculatePlaneCoordinates(scan, inputs.RegularSensorCount, ts, sl, 0);
			var maxRadius = 0.0;
			for(int i = 0; i < boundary.Count; i++) maxRadius = Math.Max(boundary[i].Length, maxRadius);

			return new LayoutOutputs(inputs, boundary, distances, maxRadius);
		}

		#endregion SensorLayoutShape.Optocaliper (reconstruction mode)

		#endregion Layout shape specific methods

		#region Local storage

		/// <summary>
		/// Writes the shape, the regular sensor count, the Ludwig flag, every parameter in order
		/// and the Ludwig backup; LoadFrom reads the same layout back.
		/// </summary>
		public System.Xml.Linq.XElement
		SaveToXElement(string name) {
			var shapeElement = new XElement(XmlKey.Shape);
			// The shape is stored by enum name and parsed back by name in LoadFrom.
			XElementHelper.Write(shapeElement, Shape.ToString());

			var sensorCountElement = new XElement(XmlKey.SensorCount);
			// Only the regular count is saved; the full count follows from it and the Ludwig flag.
			XElementHelper.Write(sensorCountElement, RegularSensorCount);

			var hasLudwigSensorsElement = new XElement(XmlKey.HasLudwigSensors);
			XElementHelper.Write(hasLudwigSensorsElement, HasLudwigSensors);

			var parameters = new XElement(XmlKey.Parameters);
			foreach(var pair in Parameters) {
				// Keys such as "2 - 1" are not valid XML element names, since they start with a
				// digit and contain spaces, so they are escaped here and unescaped in LoadFrom.
				var paramName = new XElement(Mechanical.DataStores.DataStore.EscapeName(pair.Key));
				XElementHelper.Write(paramName, pair.Value);
				parameters.Add(paramName);
			}

			var ludwigDistancesBackup = new XElement(XmlKey.LudwigDistancesBackup);
			foreach(var value in layoutInputs.LudwigRawDataBackup) {
				// Each backup entry is written as "i" followed by its position, e.g. position 3
				// becomes element i3.
				var entryElement = new XElement(FormattableString.Invariant($"i{value.Item1}"));
				XElementHelper.Write(entryElement, value.Item2);
				ludwigDistancesBackup.Add(entryElement);
			}

			// Parameters are added in dictionary order, which preserves the positional order the
			// calculations rely on.
			var element = new XElement(name, shapeElement, sensorCountElement, hasLudwigSensorsElement);
			element.Add(parameters);
			element.Add(ludwigDistancesBackup);
			return element;
		}

		/// <summary>
		/// Rebuilds a layout from SaveToXElement output; the saved parameters replace the defaults
		/// without any backup or default logic running.
		/// </summary>
		public static SensorLayout LoadFrom(XElement element, Project proj, Zennorio.Common.Application appSettings,
			bool updateCoordinates) {
			// An unknown shape name makes Enum.Parse throw.
			var shape = (SensorLayoutShape)Enum.Parse(typeof(SensorLayoutShape), XElementHelper.ReadString(element, XmlKey.Shape));
			// Data without the HasLudwigSensors element loads as having no Ludwig sensors.
			var hasLudwigSensors = element.Element(XmlKey.HasLudwigSensors) != null ?
				XElementHelper.ReadBoolean(element, XmlKey.HasLudwigSensors) : false;
			var sensorCount = XElementHelper.ReadInt32(element, XmlKey.SensorCount);
			// The constructor installs the shape's defaults and calculates once with them before
			// the saved values arrive.
			var layout = new SensorLayout(shape, proj, appSettings);

			// A saved Optocaliper layout that claims Ludwig sensors makes this call throw.
			layout.SetSensorCount(hasLudwigSensors, sensorCount, false, out var err); // Coords called manually afterwards to prevent multiple calls to UpdateCoord.
			// The defaults are discarded, and the saved parameters are added back in their saved
			// order.
			layout.layoutInputs.Parameters.Clear();
			foreach(var paramName in XElementHelper.FindAll(XElementHelper.FindFirst(element, XmlKey.Parameters))) {
				var key = Mechanical.DataStores.DataStore.UnescapeName(paramName.Name.LocalName);
				var value = XElementHelper.ReadDouble(paramName);
				layout.layoutInputs.Parameters.Add(key, value);
			}

			layout.layoutInputs.LudwigRawDataBackup.Clear();
			var ludwigDistancesBackup = XElementHelper.FindFirst(element, XmlKey.LudwigDistancesBackup);
			if(ludwigDistancesBackup != null) {
				foreach(var intDistancesEntryElem in ludwigDistancesBackup.Elements()) {
					// The leading "i" is stripped to recover the stored position.
					int intKey = int.Parse(intDistancesEntryElem.Name.LocalName.Substring(1), CultureInfo.InvariantCulture);
					double doubleDistance = XElementHelper.ReadDouble(intDistancesEntryElem);
					layout.layoutInputs.LudwigRawDataBackup.Add((intKey, doubleDistance));
				}
			}

			// Without the update the coordinates stay those of the default parameters until the
			// caller recalculates.
			if(updateCoordinates) layout.UpdateCoordinates(out err);
			return layout;
		}

		#endregion Shared methods
	}
}
