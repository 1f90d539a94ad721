/*
 * Computes and caches 2-D sensor positions for a layout given by its shape, its sensor count and a
 * set of named numeric parameters. Every change to the count, the shape or a parameter goes
 * through LayoutInputs, which bumps a change counter and marks the project changed. Each
 * LayoutOutputs records the counter of the input snapshot it was built from, so the caching
 * methods compare the two counters to tell whether the stored coordinates and the stored exception
 * are still current. An update takes a snapshot, validates it by shape, and computes coordinates,
 * path distances and a maximum radius. It then stores either that result or empty outputs plus the
 * exception, under one lock. Irregular3 layouts can be computed off the calling thread with
 * cancellation and progress, and every layout can be saved to and loaded from XML.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Zennorio.Common;
using Zennorio.F3DModel.Velocity;
using JetBrains.Annotations;
using Mechanical.Collections;
using Mechanical.Conditions;
using Mechanical.Core;
using Mechanical.DataStores;

namespace Zennorio.F3DModel
{
	/// <summary>
	/// The editable inputs live in layoutInputs and the last result in lastLayoutOutputs and
	/// lastLayoutException. Readers of the result and every writer of the cache take
	/// layoutOutputsSyncLock, while the inputs themselves are changed without it.
	/// </summary>
	internal sealed class SensorLayout
	{
		#region Private fields

		/// <summary>
		/// Supplies LastSensorLayoutShape for the public constructor, and LastValidPD and
		/// LastValidBT as the PD and BT values whenever SetDefaultParameters rebuilds the parameter
		/// set.
		/// </summary>
		private readonly Common.Application settings;
		private readonly Project project;
		private readonly LayoutInputs layoutInputs;
		/// <summary>
		/// Guards lastLayoutOutputs and lastLayoutException together, so a reader never pairs the
		/// outputs of one update with the exception of another.
		/// </summary>
		private readonly object layoutOutputsSyncLock = new object();
		/// <summary>
		/// Never null after construction. When validation or calculation fails, it holds an empty
		/// instance built from the failing snapshot, so its counter still matches the inputs and
		/// the failure is served from cache.
		/// </summary>
		private LayoutOutputs lastLayoutOutputs;
		/// <summary>
		/// Null when the calculation for lastLayoutOutputs' counter succeeded; otherwise the
		/// exception it raised.
		/// </summary>
		private Exception lastLayoutException;

		#endregion

		#region Constructors

		/// <summary>
		/// Uses the shape last stored in application settings as the starting shape.
		/// </summary>
		internal SensorLayout(
			Project proj,
			Common.Application appSettings)
			: this(appSettings.LastSensorLayoutShape, proj, appSettings)
		{
		}

		/// <summary>
		/// Starts with empty parameters and empty outputs, then applies the shape. LayoutInputs
		/// starts its shape at the cast value -1, so SetShape sees a change from it and fills in
		/// that shape's default parameters. Validation errors from those defaults are cached, not
		/// thrown.
		/// </summary>
		private SensorLayout(
			SensorLayoutShape layoutShape,
			Project proj,
			Common.Application appSettings)
		{
			this.settings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));
			this.project = proj ?? throw new ArgumentNullException(nameof(proj));
			this.layoutInputs = new LayoutInputs(proj);
			this.Parameters = new ReadOnlyDictionary.Wrapper<string, double>(this.layoutInputs.Parameters);

			// These empty outputs carry the counter from before SetShape mutates anything, so the
			// first input change makes them stale.
			this.lastLayoutOutputs = LayoutOutputs.CreateEmpty(this.layoutInputs.CreateSnapshot());
			this.lastLayoutException = null;

			// The constructor sets a valid layout shape.
			Exception exception;
			this.SetShape(layoutShape, updateCoordinates: true, out exception);
		}

		#endregion

		#region Public properties

		public int SensorCount => this.layoutInputs.SensorCount;

		/// <summary>
		/// When the count changes, irregular shapes get a fresh default parameter set because their
		/// parameter names are built from the sensor count; Circle and Ellipse parameters don't
		/// depend on it and are kept. The LayoutInputs setter rejects odd counts and counts outside
		/// 6..32 by throwing ArgumentOutOfRangeException rather than returning it in exception.
		/// </summary>
		internal void SetSensorCount(int newSensorCount, bool updateCoordinates, out Exception exception)
		{
			// An unchanged count mutates nothing, so the change counter stays put and IsValid can
			// answer from the cached result.
			if (this.layoutInputs.SensorCount == newSensorCount)
			{
				this.IsValid(out exception);
				return;
			}

			this.layoutInputs.SensorCount = newSensorCount;

			if (this.Shape == SensorLayoutShape.Irregular
				|| this.Shape == SensorLayoutShape.Irregular3)
			{
				this.SetDefaultParameters();
			}
			if (updateCoordinates)
			{
				this.UpdateCoordinates(out exception);
			}
			else
			{
				this.IsValid(out exception);
			}
		}

		public SensorLayoutShape Shape => this.layoutInputs.Shape;

		/// <summary>
		/// A different shape always replaces all parameters with that shape's defaults. Setting the
		/// same shape again leaves the parameters and the cache untouched and only reports
		/// validity.
		/// </summary>
		public void SetShape(SensorLayoutShape newLayoutShape, bool updateCoordinates, out Exception exception)
		{
			Ensure.That(newLayoutShape).IsDefined();

			if (this.layoutInputs.Shape == newLayoutShape)
			{
				this.IsValid(out exception);
				return;
			}

			this.layoutInputs.Shape = newLayoutShape;
			this.SetDefaultParameters();
			// With updateCoordinates false the new inputs are only validated; the stored outputs
			// stay stale until UpdateCoordinates or UpdateCoordinatesAsync runs.
			if (updateCoordinates)
			{
				this.UpdateCoordinates(out exception);
			}
			else
			{
				this.IsValid(out exception);
			}
		}

		/// <summary>
		/// Callers see parameter changes at once but cannot write through this view. The class
		/// writes through layoutInputs.Parameters, whose mutations bump the change counter.
		/// </summary>
		public ReadOnlyDictionary.Base<string, double> Parameters { get; }

		/// <summary>
		/// This property and the two below read, under the lock, whichever outputs were stored
		/// last. Those outputs are empty after a failure and may predate later input changes.
		/// </summary>
		public double MaxRadius
		{
			get
			{
				lock (this.layoutOutputsSyncLock)
				{
					return this.lastLayoutOutputs.MaxRadiusCM;
				}
			}
		}

		public ReadOnlyCollection<Vector2D> PlaneCoordinates
		{
			get
			{
				lock (this.layoutOutputsSyncLock)
				{
					return this.lastLayoutOutputs.PlaneCoordinatesCM;
				}
			}
		}

		public ReadOnlyCollection<double> SensorDistancesInCM
		{
			get
			{
				lock (this.layoutOutputsSyncLock)
				{
					return this.lastLayoutOutputs.SensorDistancesCM;
				}
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Only names already present may be set, so this cannot add keys. Name lookup in the
		/// underlying dictionary ignores case, and writing an equal value leaves the change counter
		/// alone.
		/// </summary>
		public void SetParameter(
			string parameterName,
			double newValue,
			out Exception error,
			bool updateCoordinates)
		{
			if (!this.Parameters.ContainsKey(parameterName))
			{
				throw new ArgumentException("Unknown parameter!")
					.Store(nameof(parameterName), parameterName);
			}

			this.layoutInputs.Parameters[parameterName] = newValue;
			if (updateCoordinates)
			{
				this.UpdateCoordinates(out error);
			}
			else
			{
				this.IsValid(out error);
			}
		}

		/// <summary>
		/// Brings out-of-range values back in a fixed order. BT above MaxBT (11) becomes 0, PD
		/// above MaxPD (12) becomes 2, then PD is raised to BT + 1 if it is not above BT, and
		/// finally any parameter above MaxOtherParameter becomes 0. Example: PD 15 and BT 11.5 give
		/// BT 0 and PD 2; PD 3 and BT 5 give PD 6. Negative values are left as they are. PD and BT
		/// must exist, and every default parameter set contains both.
		/// </summary>
		public void FixInvalidParameters(bool updateCoordinates, out Exception exception)
		{
			var newPD = this.layoutInputs.Parameters[ParameterNames.PD];
			var newBT = this.layoutInputs.Parameters[ParameterNames.BT];

			if (newBT > MaxBT)
			{
				newBT = 0;
				this.layoutInputs.Parameters[ParameterNames.BT] = newBT;
			}

			if (newPD > MaxPD)
			{
				newPD = 2;
				this.layoutInputs.Parameters[ParameterNames.PD] = newPD;
			}
			// Runs after both caps, so it compares the capped values; it brings the inputs in line
			// with the rule CheckPdGreaterThanBt enforces.
			if (newPD <= newBT)
			{
				newPD = newBT + 1;
				this.layoutInputs.Parameters[ParameterNames.PD] = newPD;
			}

			// Walks a copied key array, so writing through the indexer inside the loop does not
			// alter the collection being enumerated.
			foreach (var parameterName in this.layoutInputs.Parameters.Keys.ToArray())
			{
				if (this.layoutInputs.Parameters[parameterName] > MaxOtherParameter)
				{
					this.layoutInputs.Parameters[parameterName] = 0;
				}
			}

			if (updateCoordinates)
			{
				this.UpdateCoordinates(exception: out exception);
			}
			else
			{
				this.IsValid(exception: out exception);
			}
		}

		/// <summary>
		/// Answers from cache when the stored outputs were built from the current inputs. Otherwise
		/// it validates a fresh snapshot without computing or storing anything, so a true result
		/// does not mean coordinates exist. Validation runs outside the lock, on the snapshot, and
		/// any exception is returned in exception rather than thrown.
		/// </summary>
		public bool IsValid(out Exception exception)
		{
			exception = null;

			try
			{
				lock (this.layoutOutputsSyncLock)
				{
					if (this.layoutInputs.CurrentChangeCounter == this.lastLayoutOutputs.InputChangeCounter)
					{
						exception = this.lastLayoutException;
						return exception == null;
					}
				}

				CheckParametersAreValid(this.layoutInputs.CreateSnapshot());
			}
			catch (Exception ex)
			{
				exception = ex;
			}

			return exception == null;
		}

		/// <summary>
		/// The whole update runs under the lock, so concurrent callers run one at a time and each
		/// sees either the old or the new result. If the outputs are already current, it returns
		/// the cached exception without recomputing, so a failing input set is not retried until
		/// something changes.
		/// </summary>
		public void UpdateCoordinates(out Exception exception)
		{
			lock (this.layoutOutputsSyncLock)
			{
				LayoutInputs.Snapshot layoutInputsSnapshot = null;
				try
				{
					if (this.layoutInputs.CurrentChangeCounter == this.lastLayoutOutputs.InputChangeCounter)
					{
						exception = this.lastLayoutException;
						return;
					}

					// Taken after the freshness check, so validation and calculation both see one
					// consistent copy even if the live inputs change meanwhile.
					layoutInputsSnapshot ??= this.layoutInputs.CreateSnapshot();

					CheckParametersAreValid(layoutInputsSnapshot);

					this.lastLayoutOutputs = CalculateLayout(layoutInputsSnapshot);
					this.lastLayoutException = null;
				}
				catch (Exception ex)
				{
					// Takes a snapshot here if the failure happened before one was taken; the
					// empty outputs then record that counter, which caches the failure.
					layoutInputsSnapshot ??= this.layoutInputs.CreateSnapshot();
					this.lastLayoutOutputs = LayoutOutputs.CreateEmpty(layoutInputsSnapshot);
					this.lastLayoutException = ex;
				}
				exception = this.lastLayoutException;
			}
		}

		/// <summary>
		/// Only Irregular3 is computed off the calling thread. Every other shape runs the
		/// synchronous UpdateCoordinates inside this lock, which works because the monitor is
		/// re-entrant. For Irregular3 the lock covers only the freshness check, the snapshot and
		/// validation, and the fit itself runs in Task.Run without holding the lock.
		/// </summary>
		public async System.Threading.Tasks.Task<Exception> UpdateCoordinatesAsync(
			CancellationToken cancellationToken,
			[CanBeNull] IProgress<int> progress = null)
		{
			LayoutInputs.Snapshot layoutInputsSnapshot = null;

			lock (this.layoutOutputsSyncLock)
			{
				if (this.Shape != SensorLayoutShape.Irregular3)
				{
					this.UpdateCoordinates(out Exception exception1);
					return exception1;
				}

				try
				{
					if (this.layoutInputs.CurrentChangeCounter == this.lastLayoutOutputs.InputChangeCounter)
					{
						return this.lastLayoutException;
					}

					layoutInputsSnapshot = this.layoutInputs.CreateSnapshot();

					CheckParametersAreValid(layoutInputsSnapshot);
				}
				catch (Exception ex)
				{
					layoutInputsSnapshot ??= this.layoutInputs.CreateSnapshot();
					this.lastLayoutOutputs = LayoutOutputs.CreateEmpty(layoutInputsSnapshot);
					this.lastLayoutException = ex;

					return ex;
				}
			}

			return await System.Threading.Tasks.Task.Run<Exception>(
				() =>
				{
					LayoutOutputs result = null;
					Exception exception = null;
					try
					{
						result = CalculateLayout_Irregular3(
							layoutInputsSnapshot,
							cancellationToken,
							progress);

						// A cancelled fit returns null. Throwing here makes awaiting the task
						// rethrow OperationCanceledException, and the rethrow below skips storing,
						// so the previous outputs and exception stay in place.
						cancellationToken.ThrowIfCancellationRequested();
					}
					catch (OperationCanceledException)
					{
						throw;
					}
					catch (Exception ex)
					{
						exception = ex;
					}

					// The result is stored with the snapshot taken before the fit. If the inputs
					// changed while it ran, the stored counter is already behind and the next
					// update recomputes.
					lock (this.layoutOutputsSyncLock)
					{
						if (exception == null)
						{
							this.lastLayoutOutputs = result;
							this.lastLayoutException = null;
							return null;
						}

						this.lastLayoutOutputs = LayoutOutputs.CreateEmpty(layoutInputsSnapshot);
						this.lastLayoutException = exception;

						return exception;
					}
				});
		}

		/// <summary>
		/// Sets the count before the shape, without updating either, then replaces the resulting
		/// parameter set with the source's entries in the source's order, an order the irregular
		/// layouts read by position. It then tries to reuse the source's computed outputs.
		/// </summary>
		public void CopyGeometryFrom(SensorLayout sourceLayout)
		{
			if (sourceLayout == null)
			{
				throw new ArgumentNullException(nameof(sourceLayout));
			}

			Exception exception;
			this.SetSensorCount(sourceLayout.SensorCount, updateCoordinates: false, out exception);
			this.SetShape(sourceLayout.Shape, updateCoordinates: false, out exception);

			this.layoutInputs.Parameters.Clear();
			foreach (var kvp in sourceLayout.Parameters)
			{
				this.layoutInputs.Parameters.Add(kvp);
			}

			// Let's try to make a snapshot copy of sourceLayout's outputs:
			lock (this.layoutOutputsSyncLock)
			{
				// Locks are taken in the order this, then source. If the source's outputs match
				// its inputs, they are attached to a snapshot of this layout's current inputs,
				// which makes them count as current here, and the source's cached exception comes
				// along with them.
				lock (sourceLayout.layoutOutputsSyncLock)
				{
					if (sourceLayout.layoutInputs.CurrentChangeCounter
						== sourceLayout.lastLayoutOutputs.InputChangeCounter)
					{
						this.lastLayoutOutputs = new LayoutOutputs(
							inputs: this.layoutInputs.CreateSnapshot(),
							coords: sourceLayout.lastLayoutOutputs.PlaneCoordinatesCM,
							distances: sourceLayout.lastLayoutOutputs.SensorDistancesCM,
							maxR: sourceLayout.lastLayoutOutputs.MaxRadiusCM);

						this.lastLayoutException = sourceLayout.lastLayoutException;
						return;
					}

					// Since sourceLayout doesn't have up-to-date outputs let's just create an empty
					// LayoutOutputs object here. It'll get updated if needed.

					var layoutInputsSnapshot = this.layoutInputs.CreateSnapshot();

					// Subtracting one from the counter guarantees a mismatch with
					// CurrentChangeCounter, so IsValid and the update methods treat these empty
					// outputs as stale and recompute instead of serving them as current.
					this.lastLayoutOutputs = LayoutOutputs.CreateEmpty(
						new LayoutInputs.Snapshot(
							SensorCount: layoutInputsSnapshot.SensorCount,
							Shape: layoutInputsSnapshot.Shape,
							Parameters: layoutInputsSnapshot.Parameters,
							// Invalidate outputs
							ChangeCounter: layoutInputsSnapshot.ChangeCounter - 1
							));

					this.lastLayoutException = null;
				}
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Clears all parameters and adds the current shape's set, seeding PD and BT from the last
		/// valid values in application settings. Other entries start at 0, which the validators
		/// report as missing.
		/// </summary>
		private void SetDefaultParameters()
		{
			this.layoutInputs.Parameters.Clear();
			var initialPD = this.settings.LastValidPD;
			var initialBT = this.settings.LastValidBT;
			switch (this.Shape)
			{
				case SensorLayoutShape.Circle:
					this.SetDefaultParameters_Circle(initialPD, initialBT);
					break;
				case SensorLayoutShape.Ellipse:
					this.SetDefaultParameters_Ellipse(initialPD, initialBT);
					break;
				case SensorLayoutShape.Irregular:
					this.SetDefaultParameters_Irregular(initialPD, initialBT);
					break;
				case SensorLayoutShape.Irregular3:
					this.SetDefaultParameters_Irregular3(initialPD, initialBT);
					break;
				default:
					throw new Exception().Store(nameof(this.Shape), this.Shape);
			}
		}

		#region Global layout checking methods

		/// <summary>
		/// PD must be strictly greater than BT; equal values also throw TooSmallPdException.
		/// </summary>
		private static void CheckPdGreaterThanBt(LayoutInputs.Snapshot layoutInputs)
		{
			double pd = layoutInputs.Parameters[ParameterNames.PD];
			double bt = layoutInputs.Parameters[ParameterNames.BT];
			if (pd <= bt)
			{
				throw new TooSmallPdException();
			}
		}

		#endregion

		#region Global layout calculation

		/// <summary>
		/// Runs the shape's own checks first and the PD-over-BT rule last, so a shape error is
		/// reported ahead of a PD problem. It throws on failure and returns nothing on success, and
		/// IsValid and both update paths call it before any calculation.
		/// </summary>
		private static void CheckParametersAreValid(LayoutInputs.Snapshot layoutInputs)
		{
			if (layoutInputs == null)
			{
				throw new ArgumentNullException(nameof(layoutInputs));
			}

			if (layoutInputs.Shape == SensorLayoutShape.Circle)
			{
				CheckParametersAreValid_Circle(layoutInputs, out _);
			}
			else if (layoutInputs.Shape == SensorLayoutShape.Ellipse)
			{
				CheckParametersAreValid_Ellipse(layoutInputs, out _);
			}
			else if (layoutInputs.Shape == SensorLayoutShape.Irregular)
			{
				CheckParametersAreValid_Irregular(layoutInputs);
			}
			else if (layoutInputs.Shape == SensorLayoutShape.Irregular3)
			{
				CheckParametersAreValid_Irregular3(layoutInputs);
			}
			else
			{
				throw new ArgumentException($"Unknown layout shape: {layoutInputs.Shape}!");
			}

			CheckPdGreaterThanBt(layoutInputs);
		}

		/// <summary>
		/// Dispatches on the snapshot's shape. Irregular3 runs here synchronously, with no
		/// cancellation and no progress; Circle and Ellipse validate again inside their
		/// calculations.
		/// </summary>
		private static LayoutOutputs CalculateLayout(LayoutInputs.Snapshot layoutInputs)
		{
			if (layoutInputs == null)
			{
				throw new ArgumentNullException(nameof(layoutInputs));
			}

			if (layoutInputs.Shape == SensorLayoutShape.Circle)
			{
				return CalculateLayout_Circle(layoutInputs);
			}
			else if (layoutInputs.Shape == SensorLayoutShape.Ellipse)
			{
				return CalculateLayout_Ellipse(layoutInputs);
			}
			else if (layoutInputs.Shape == SensorLayoutShape.Irregular)
			{
				return CalculateLayout_Irregular(layoutInputs);
			}
			else if (layoutInputs.Shape == SensorLayoutShape.Irregular3)
			{
				return CalculateLayout_Irregular3(
					layoutInputs,
					CancellationToken.None);
			}
			else
			{
				throw new ArgumentException($"Unknown layout shape: {layoutInputs.Shape}!");
			}
		}

		#endregion

		#region Circle layout

		/// <summary>
		/// A circle keeps only C, PD and BT. C starts at 0, so a new circle layout fails validation
		/// until C is set.
		/// </summary>
		private void SetDefaultParameters_Circle(double pd, double bt)
		{
			this.layoutInputs.Parameters.Add("C", 0);
			this.layoutInputs.Parameters.Add(ParameterNames.PD, pd);
			this.layoutInputs.Parameters.Add(ParameterNames.BT, bt);
		}

		/// <summary>
		/// Treats a circle as an ellipse whose axes D1 and D2 both equal C/π (C 60 gives both about
		/// 19.10) and runs the ellipse checks on that converted snapshot. The converted snapshot
		/// keeps the original change counter, so outputs computed from it still match the layout's
		/// inputs, and it is handed back through ellipseInputs.
		/// </summary>
		private static void CheckParametersAreValid_Circle(LayoutInputs.Snapshot layoutInputs, out LayoutInputs.Snapshot ellipseInputs)
		{
			if (layoutInputs == null)
			{
				throw new ArgumentNullException(nameof(layoutInputs));
			}

			var c = layoutInputs.Parameters[ParameterNames.C];
			var PD = layoutInputs.Parameters[ParameterNames.PD];
			var BT = layoutInputs.Parameters[ParameterNames.BT];

			if (c == 0)
			{
				throw new ParameterMissingException("C");
			}
			if (c < 0)
			{
				throw new ParameterNegativeException("C");
			}

			var d = c / Math.PI;

			var d1d2cBtPd = new ListDictionary<string, double>();
			d1d2cBtPd.Add(ParameterNames.D1, d);
			d1d2cBtPd.Add(ParameterNames.D2, d);
			d1d2cBtPd.Add(ParameterNames.C, c);
			d1d2cBtPd.Add(ParameterNames.PD, PD);
			d1d2cBtPd.Add(ParameterNames.BT, BT);

			ellipseInputs = new LayoutInputs.Snapshot(
				layoutInputs.SensorCount,
				SensorLayoutShape.Ellipse,
				Parameters: d1d2cBtPd,
				ChangeCounter: layoutInputs.ChangeCounter);

			CheckParametersAreValid_Ellipse(ellipseInputs, out _);
		}

		/// <summary>
		/// Validation produces the ellipse form, which then drives the ellipse calculation.
		/// </summary>
		private static LayoutOutputs CalculateLayout_Circle(LayoutInputs.Snapshot layoutInputs)
		{
			CheckParametersAreValid_Circle(layoutInputs, out var ellipseInputs);
			return CalculateLayout_Ellipse(ellipseInputs);
		}

		#endregion

		#region Ellipse layout

		/// <summary>
		/// An ellipse takes D1, D2 and C plus PD and BT; D1, D2 and C start at 0.
		/// </summary>
		private void SetDefaultParameters_Ellipse(double pd, double bt)
		{
			this.layoutInputs.Parameters.Add(ParameterNames.D1, 0);
			this.layoutInputs.Parameters.Add(ParameterNames.D2, 0);
			this.layoutInputs.Parameters.Add(ParameterNames.C, 0);
			this.layoutInputs.Parameters.Add(ParameterNames.PD, pd);
			this.layoutInputs.Parameters.Add(ParameterNames.BT, bt);
		}

		/// <summary>
		/// Rejects zero axes first because the next formula divides by them. It then compares C
		/// with the perimeter formula to get cor, checks the axis ratio, and finally checks the
		/// remaining zero and negative cases. Because the cor range test comes before the zero-C
		/// test, a C of 0 gives cor 0 and surfaces as TooFarFromEllipseException with TooSmallC
		/// true.
		/// </summary>
		private static void CheckParametersAreValid_Ellipse(LayoutInputs.Snapshot layoutInputs, out double cor)
		{
			if (layoutInputs == null)
			{
				throw new ArgumentNullException(nameof(layoutInputs));
			}

			var d1 = layoutInputs.Parameters[ParameterNames.D1];
			var d2 = layoutInputs.Parameters[ParameterNames.D2];
			var c = layoutInputs.Parameters[ParameterNames.C];
			var PD = layoutInputs.Parameters[ParameterNames.PD];
			var BT = layoutInputs.Parameters[ParameterNames.BT];

			if (d1 == 0)
			{
				throw new ParameterMissingException(ParameterNames.D1);
			}
			if (d2 == 0)
			{
				throw new ParameterMissingException(ParameterNames.D2);
			}

			// cor is C divided by 2(π·D1·D2 + (D1−D2)²)/(D1+D2). For equal axes d the divisor is
			// π·d, so a circle converted from C gets cor 1. With D1 20 and D2 10 the divisor is
			// about 97.1: C 97 gives cor ≈ 1.0, while C 80 gives about 0.82, which is rejected.
			cor = c / (2.0 * (Math.PI * d1 * d2 + Math.Pow(d1 - d2, 2.0)) / (d1 + d2));

			if (cor > 1.15
				|| cor < 0.85)
			{
				throw new TooFarFromEllipseException(tooSmallC: cor < 0.85);
			}
			// An axis ratio above 3.5 either way, such as D1 40 with D2 10, throws
			// TooPlaneException.
			if (d1 / d2 > 3.5
				|| d2 / d1 > 3.5)
			{
				throw new TooPlaneException();
			}
			if (c == 0)
			{
				throw new ParameterMissingException(ParameterNames.C);
			}
			if (d1 < 0)
			{
				throw new ParameterNegativeException(ParameterNames.D1);
			}
			if (d2 < 0)
			{
				throw new ParameterNegativeException(ParameterNames.D2);
			}
			if (c < 0)
			{
				throw new ParameterNegativeException(ParameterNames.C);
			}
			if (PD < 0)
			{
				throw new ParameterNegativeException(ParameterNames.PD);
			}
			if (BT < 0)
			{
				throw new ParameterNegativeException(ParameterNames.BT);
			}
		}

		/// <summary>
		/// Places the sensors on the ellipse scaled by cor, measures arc-length distances from
		/// sensor 0, then pulls each point inward by PD. On any failure the parameters are attached
		/// to the exception as pair0, pair1, … before it is rethrown.
		/// </summary>
		private static LayoutOutputs CalculateLayout_Ellipse(LayoutInputs.Snapshot layoutInputs)
		{
			CheckParametersAreValid_Ellipse(layoutInputs, out var cor);

			var d1 = layoutInputs.Parameters[ParameterNames.D1];
			var d2 = layoutInputs.Parameters[ParameterNames.D2];
			var c = layoutInputs.Parameters[ParameterNames.C];
			var PD = layoutInputs.Parameters[ParameterNames.PD];
			var BT = layoutInputs.Parameters[ParameterNames.BT];
			try
			{
				var coords = new List<Vector2D>();

				// Sensor it sits at angle θ = it·2π/N, with x = −cor·D2/2·sin θ and y =
				// cor·D1/2·cos θ. Sensor 0 is at (0, cor·D1/2), and with N 8 sensor 2 is at
				// (−cor·D2/2, 0).
				for (var it = 0; it < layoutInputs.SensorCount; it++)
				{
					var v = new Vector2D(
						x: -cor * d2 / 2.0 * Math.Sin((double)it * 2 * Math.PI / layoutInputs.SensorCount),
						y: cor * d1 / 2.0 * Math.Cos((double)it * 2 * Math.PI / layoutInputs.SensorCount));
					coords.Add(v);
				}

				var distances = new List<double>();
				for (var it = 0; it < layoutInputs.SensorCount; it++)
				{
					double dist = 0;
					// A left Riemann sum in 1000 steps of the arc length from θ 0 to sensor it's
					// angle. Each term is half the speed sqrt(D2²cos²θ + D1²sin²θ) times the step
					// it·2π/N/1000, folded into it·π/N/1000, then scaled by cor. For a circle with
					// C 60 and N 6, sensor 3 comes out at 30.0.
					for (var riemann = 0; riemann != 1000; riemann++)
					{
						var th = riemann * it * 2 * Math.PI / layoutInputs.SensorCount / 1000.0;
						dist += it * Math.PI * Math.Sqrt(Math.Pow(d2, 2) * Math.Pow(Math.Cos(th), 2) + Math.Pow(d1, 2) * Math.Pow(Math.Sin(th), 2)) / layoutInputs.SensorCount / 1000.0 * cor;
					}

					// Rounded to one decimal, so 12.34 becomes 12.3. These distances are measured
					// on the outline, before the PD shift below.
					distances.Add(Math.Round(10 * dist) / 10);
				}

				double actualMaxR = 0;
				for (var it = 0; it < layoutInputs.SensorCount; it++)
				{
					var v = coords[it];
					// Shortens each vector by PD along its own direction, so length L becomes L −
					// PD; 9.55 with PD 1 gives 8.55. The largest resulting length becomes the max
					// radius.
					v -= v * (PD / v.Length);
					coords[it] = v;
					actualMaxR = Math.Max(v.Length, actualMaxR);
				}

				return new LayoutOutputs(layoutInputs, coords, distances, actualMaxR);
			}
			catch (Exception ex)
			{
				var it = 0;
				foreach (var kvp in layoutInputs.Parameters)
				{
					ex.Store($"pair{it}", kvp);
					it++;
				}

				throw;
			}
		}

		#endregion

		#region Irregular layouts

		/// <summary>
		/// Counts i down through the Irregular parameter names. It returns the 1-based sensor pair
		/// at position i, or returns null with i reduced by the number of pairs when i is past
		/// them. For N 6, i 0..4 give (1,2)..(1,6) and i 5..8 give (4,2), (4,3), (4,5), (4,6);
		/// sensor N/2+1 paired with itself is skipped.
		/// </summary>
		private KeyValuePair<int, int>? RawIrregularDataName(ref int i)
		{
			for (var first = 1; first < this.SensorCount; first++)
			{
				if (i == 0)
				{
					return new KeyValuePair<int, int>(1, first + 1);
				}
				i--;
			}

			// Every pair in this loop starts at sensor N/2+1, which CalculateLayout_Irregular
			// places at the far end of the base line from sensor 1.
			for (var second = 1; second < this.SensorCount; second++)
			{
				if (this.SensorCount / 2 != second)
				{
					if (i == 0)
					{
						return new KeyValuePair<int, int>(this.SensorCount / 2 + 1, second + 1);
					}
					i--;
				}
			}

			return null;
		}

		/// <summary>
		/// Turns a parameter index into its name. Pairs become "a - b" with invariant digits, and
		/// the two indices after the pairs become PD and BT. For N 6, index 9 is PD and index 10 is
		/// BT; any later index throws with SensorCount and i attached.
		/// </summary>
		private string GetIrregularDataName(int i)
		{
			try
			{
				var rawKvp = this.RawIrregularDataName(ref i);

				if (rawKvp != null)
				{
					return rawKvp.Value.Key.ToString(System.Globalization.CultureInfo.InvariantCulture) + " - " + rawKvp.Value.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
				}

				switch (i)
				{
					case 0:
						return ParameterNames.PD;
					case 1:
						return ParameterNames.BT;
					default:
						throw new ArgumentOutOfRangeException().StoreFileLine();
				}
			}
			catch (Exception ex)
			{
				ex.Store(nameof(this.SensorCount), this.SensorCount);
				ex.Store(nameof(i), i);
				throw;
			}
		}

		/// <summary>
		/// 2N − 3 sensor pairs plus PD and BT, so 11 for N 6.
		/// </summary>
		private static int RawIrregularDataCount(int sensorCount)
		{
			return 2 * sensorCount - 1;
		}

		/// <summary>
		/// Adds every name at 0 in index order, then sets PD and BT. The validator and the
		/// calculator read values by position, so this insertion order is what ties positions to
		/// names.
		/// </summary>
		private void SetDefaultParameters_Irregular(double pd, double bt)
		{
			var c = RawIrregularDataCount(this.SensorCount);
			for (var i = 0; i < c; i++)
			{
				var name = this.GetIrregularDataName(i);
				this.layoutInputs.Parameters.Add(name, 0);
			}
			this.layoutInputs.Parameters[ParameterNames.PD] = pd;
			this.layoutInputs.Parameters[ParameterNames.BT] = bt;
		}

		/// <summary>
		/// Reads values by insertion position. ps[N/2−1] is the base "1 - (N/2+1)" and ps[i−1] is
		/// "1 - (i+1)". The matching distance from sensor N/2+1 is ps[i+N−2] in the first half and
		/// ps[i+N−3] after it, one position less because the self-pair is skipped. For N 6 with i
		/// 1, this tests "1 - 2", "4 - 2" and "1 - 4".
		/// </summary>
		private static void CheckParametersAreValid_Irregular(LayoutInputs.Snapshot inputs)
		{
			var ps = inputs.Parameters.Values.ToArray();

			for (var i = 1; i < inputs.SensorCount / 2; i++)
			{
				if (!TriangleTest(ps[i - 1], ps[i + inputs.SensorCount - 2], ps[inputs.SensorCount / 2 - 1]))
				{
					throw new TriangleConditionVanishedException(
						inputs.Parameters.Keys.ElementAt(i - 1),
						inputs.Parameters.Keys.ElementAt(i + inputs.SensorCount - 2),
						inputs.Parameters.Keys.ElementAt(inputs.SensorCount / 2 - 1))
						.StoreFileLine();
				}
			}

			for (var i = inputs.SensorCount / 2 + 1; i < inputs.SensorCount; i++)
			{
				if (!TriangleTest(ps[i - 1], ps[i + inputs.SensorCount - 3], ps[inputs.SensorCount / 2 - 1]))
				{
					throw new TriangleConditionVanishedException(
						inputs.Parameters.Keys.ElementAt(i - 1),
						inputs.Parameters.Keys.ElementAt(i + inputs.SensorCount - 3),
						inputs.Parameters.Keys.ElementAt(inputs.SensorCount / 2 - 1))
						.StoreFileLine();
				}
			}

			// The last two positions, PD and BT, are excluded here; every pair distance must be
			// strictly positive.
			var length = RawIrregularDataCount(inputs.SensorCount) - 2;
			for (var i = 0; i < length; i++)
			{
				if (ps[i] < 0)
				{
					throw new ParameterNegativeException(inputs.Parameters.Keys.ElementAt(i))
						.StoreFileLine();
				}
				if (ps[i] == 0)
				{
					throw new ParameterMissingException(inputs.Parameters.Keys.ElementAt(i));
				}
			}
			if (Math.Abs(ps[ps.Length - 2]) < 0)
			{
				throw new ParameterNegativeException("PD")
					.StoreFileLine();
			}
			if (Math.Abs(ps[ps.Length - 1]) < 0)
			{
				throw new ParameterNegativeException("BT")
					.StoreFileLine();
			}
		}

		/// <summary>
		/// Builds the layout by triangulation. Sensor 1 sits at the origin and sensor N/2+1 at (0,
		/// base), where base is the "1 - (N/2+1)" distance; sensors in the first half get positive
		/// x and the rest negative x. It then accumulates path distances, recentres, shrinks by PD
		/// and records the max radius.
		/// </summary>
		private static LayoutOutputs CalculateLayout_Irregular(LayoutInputs.Snapshot inputs)
		{
			try
			{
				var coords = new List<Vector2D>();
				var distances = new List<double>();

				var ps = inputs.Parameters.Values.ToArray();
				var PD = Math.Abs(ps[ps.Length - 2]);

				// first triangle

				coords.Add(new Vector2D(0, 0));
				for (var i = 1; i < inputs.SensorCount / 2; i++)
				{
					// y follows from the law of cosines, (a² − b² + base²)/(2·base), where a is
					// the distance from sensor 1 and b the distance from sensor N/2+1; then x =
					// sqrt(a² − y²). With a 6, b 8 and base 10, y is 3.6 and x is 4.8, which lies
					// 6 from the origin and 8 from (0, 10).
					var interMed = (Math.Pow(ps[i - 1], 2) - Math.Pow(ps[i + inputs.SensorCount - 2], 2) + Math.Pow(ps[inputs.SensorCount / 2 - 1], 2)) / ps[inputs.SensorCount / 2 - 1] / 2.0;
					// y=interMed
					var pos = new Vector2D(+Math.Sqrt(Math.Pow(ps[i - 1], 2) - interMed * interMed), interMed);
					coords.Add(pos);
				}

				coords.Add(new Vector2D(0, ps[inputs.SensorCount / 2 - 1]));

				// Same construction, but x is negated so these sensors lie on the other side of
				// the base line.
				for (var i = inputs.SensorCount / 2 + 1; i != inputs.SensorCount; i++)
				{
					var interMed = (Math.Pow(ps[i - 1], 2) - Math.Pow(ps[i + inputs.SensorCount - 3], 2) + Math.Pow(ps[inputs.SensorCount / 2 - 1], 2)) / ps[inputs.SensorCount / 2 - 1] / 2.0;
					// x=-sqrt(PD2^2-interMed^2)
					// y=interMed
					var pos = new Vector2D(-Math.Sqrt(Math.Pow(ps[i - 1], 2) - interMed * interMed), interMed);
					coords.Add(pos);
				}

				// Find total length

				var last = coords[0];
				double dist = 0;
				// distances[k] is the cumulative length of the polyline from sensor 0 through
				// sensor k in index order, so distances[0] is 0. Unlike the ellipse values, these
				// are not rounded.
				for (var it = 0; it < inputs.SensorCount; it++)
				{
					var v = coords[it];
					var cur = dist + (v - last).Length;
					distances.Add(cur);
					last = v;
					dist = cur;
				}

				// Center and find max r

				double averageX = 0;
				double averageY = 0;
				for (var i = 0; i < coords.Count; i++)
				{
					averageX += coords[i].X;
					averageY += coords[i].Y;
				}
				// The mean of all positions is the centre, and each point is replaced by average −
				// point before the PD shrink. A point exactly at the centre has length 0 and gives
				// NaN, which Math.Max carries into maxR and LayoutOutputs then rejects.
				var average = new Vector2D(averageX / inputs.SensorCount, averageY / inputs.SensorCount);
				double maxR = 0;
				for (var i = 0; i != inputs.SensorCount; i++)
				{
					var v = average - coords[i];
					v -= v * (PD / v.Length);
					coords[i] = v;
					maxR = Math.Max(v.Length, maxR);
				}

				return new LayoutOutputs(
					inputs,
					coords,
					distances,
					maxR);
			}
			catch (Exception ex)
			{
				var it = 0;
				foreach (var kvp in inputs.Parameters)
				{
					ex.Store($"pair{it}", kvp);
					it++;
				}

				throw;
			}
		}

		/// <summary>
		/// Inclusive triangle inequality on all three sides, so collinear triples such as 3, 4, 7
		/// pass.
		/// </summary>
		private static bool TriangleTest(double a, double b, double c)
		{
			return a + b >= c && a + c >= b && b + c >= a;
		}

		/// <summary>
		/// Three forward pairs per sensor plus PD and BT, so 20 for N 6.
		/// </summary>
		private static int RawIrregular3DataCount(int sensorCount)
		{
			return sensorCount * 3 + 2;
		}

		/// <summary>
		/// An index below 3N maps to a pair name, 3N is PD and 3N+1 is BT; any other index throws
		/// with SensorCount and i attached.
		/// </summary>
		private string GetIrregular3DataName(int i)
		{
			try
			{
				var rawKvp = GetIrregular3DataPair(this.SensorCount, i);

				if (rawKvp != null)
				{
					return GetIrregular3DataName(rawKvp.Value);
				}

				var fullCount = RawIrregular3DataCount(this.SensorCount);

				if (i == fullCount - 2)
				{
					return ParameterNames.PD;
				}
				else if (i == fullCount - 1)
				{
					return ParameterNames.BT;
				}

				throw new ArgumentOutOfRangeException();
			}
			catch (Exception ex)
			{
				ex.Store(nameof(this.SensorCount), this.SensorCount);
				ex.Store(nameof(i), i);
				throw;
			}
		}

		/// <summary>
		/// Converts 0-based indices to 1-based "a - b" text, so (5, 0) becomes "6 - 1".
		/// </summary>
		private static string GetIrregular3DataName(KeyValuePair<int, int> kvp)
		{
			return FormattableString.Invariant($"{kvp.Key + 1} - {kvp.Value + 1}");
		}

		/// <summary>
		/// ElementAt walks the generated pair sequence from its start on every call. An index of 3N
		/// or more returns null.
		/// </summary>
		private static KeyValuePair<int, int>? GetIrregular3DataPair(int sensorCount, int i)
		{
			if (i < sensorCount * 3)
			{
				// Return the 0-based sensor indices in #i pair:
				(int from, int to) = GetIrregular3SensorIndexPairs(sensorCount).ElementAt(i);
				return new KeyValuePair<int, int>(from, to);
			}
			else
			{
				return default;
			}
		}

		/// <summary>
		/// For each sensor i, yields pairs to the next three sensors with wrap-around. With N 6,
		/// sensor 0 gives (0,1), (0,2), (0,3) and sensor 5 gives (5,0), (5,1), (5,2). Pairs are
		/// directed, so "1 - 2" exists but "2 - 1" does not.
		/// </summary>
		private static IEnumerable<(int From, int To)> GetIrregular3SensorIndexPairs(int fullSensorCount)
		{
			for (var i = 0; i < fullSensorCount; i++)
			{
				for (var dist = 1; dist <= 3; dist++)
				{
					var j = (i + dist) % fullSensorCount;
					// From 'i' to 'j':
					yield return (i, j);
				}
			}
		}

		/// <summary>
		/// Adds the names in pair order at 0, then PD and BT. The calculator reads pair distances
		/// by position, so this order must match GetIrregular3SensorIndexPairs.
		/// </summary>
		private void SetDefaultParameters_Irregular3(double pd, double bt)
		{
			var count = RawIrregular3DataCount(this.SensorCount);
			for (var i = 0; i < count; i++)
			{
				var name = this.GetIrregular3DataName(i);

				this.layoutInputs.Parameters.Add(name, 0);
			}
			this.layoutInputs.Parameters[ParameterNames.PD] = pd;
			this.layoutInputs.Parameters[ParameterNames.BT] = bt;
		}

		/// <summary>
		/// Standard 2-D rotation by theta radians: (x cos θ − y sin θ, x sin θ + y cos θ). For
		/// example, (3, 0) rotated by π/2 becomes (0, 3) up to rounding.
		/// </summary>
		private static Vector2D RotCcw(Vector2D v, double theta)
		{
			var c = Math.Cos(theta);
			var s = Math.Sin(theta);
			return new Vector2D(
				c * v.X - s * v.Y,
				s * v.X + c * v.Y);
		}

		/// <summary>
		/// Checks that pair distances are strictly positive before the triangle tests, since
		/// GreaterOrEqual throws on a negative bound. The triangle tests then slide a window of
		/// four consecutive sensors around the ring.
		/// </summary>
		private static void CheckParametersAreValid_Irregular3(LayoutInputs.Snapshot inputs)
		{
			var ps = inputs.Parameters.Values.ToArray();

			var count = RawIrregular3DataCount(inputs.SensorCount);
			var length = count - 2;
			for (var i = 0; i < length; i++)
			{
				if (ps[i] < 0)
				{
					throw new ParameterNegativeException(inputs.Parameters.Keys.ElementAt(i))
						.StoreFileLine();
				}
				if (ps[i] == 0)
				{
					throw new ParameterMissingException(inputs.Parameters.Keys.ElementAt(i));
				}
			}
			if (Math.Abs(ps[ps.Length - 2]) < 0)
			{
				throw new ParameterNegativeException("PD")
					.StoreFileLine();
			}
			if (Math.Abs(ps[ps.Length - 1]) < 0)
			{
				throw new ParameterNegativeException("BT")
					.StoreFileLine();
			}

			// For each similar triangle constellation
			for (var i = 0; i < inputs.SensorCount; i++)
			{
				// The window i, i+1, i+2, i+3 (mod N) uses only forward steps of 1 to 3, so all
				// six names below exist in the parameter set. N is at least 6, so the four indices
				// are distinct, and each window checks three triangles with the relaxed test.
				var iPrev3 = i;
				var iPrev2 = (i + 1) % inputs.SensorCount;
				var iPrev1 = (i + 2) % inputs.SensorCount;
				var iCur = (i + 3) % inputs.SensorCount;

				var paramName32 = GetIrregular3DataName(new KeyValuePair<int, int>(iPrev3, iPrev2));
				var paramName31 = GetIrregular3DataName(new KeyValuePair<int, int>(iPrev3, iPrev1));
				var paramName30 = GetIrregular3DataName(new KeyValuePair<int, int>(iPrev3, iCur));
				var paramName21 = GetIrregular3DataName(new KeyValuePair<int, int>(iPrev2, iPrev1));
				var paramName20 = GetIrregular3DataName(new KeyValuePair<int, int>(iPrev2, iCur));
				var paramName10 = GetIrregular3DataName(new KeyValuePair<int, int>(iPrev1, iCur));

				var d32 = inputs.Parameters[paramName32];
				var d31 = inputs.Parameters[paramName31];
				var d30 = inputs.Parameters[paramName30];
				var d21 = inputs.Parameters[paramName21];
				var d20 = inputs.Parameters[paramName20];
				var d10 = inputs.Parameters[paramName10];

				// Triangle with d32, d31, d21
				if (!TriangleTest_Irregular3(d32, d31, d21, toleranceMultiplier: 1.15))
				{
					throw new TriangleConditionVanishedException(
						paramName32, paramName31, paramName21);
				}

				// Triangle with d31, d30, d10
				if (!TriangleTest_Irregular3(d31, d30, d10, toleranceMultiplier: 1.15))
				{
					throw new TriangleConditionVanishedException(
						paramName31, paramName30, paramName10);
				}

				// Triangle with d32, d30, d20
				if (!TriangleTest_Irregular3(d32, d30, d20, toleranceMultiplier: 1.15))
				{
					throw new TriangleConditionVanishedException(
						paramName32, paramName30, paramName20);
				}
			}
		}

		/// <summary>
		/// Triangle inequality on all three sides, each relaxed by toleranceMultiplier through
		/// GreaterOrEqual.
		/// </summary>
		private static bool TriangleTest_Irregular3(double a, double b, double c, double toleranceMultiplier = 1.15)
		{
			return GreaterOrEqual(a + b, c, toleranceMultiplier)
				&& GreaterOrEqual(a + c, b, toleranceMultiplier)
				&& GreaterOrEqual(b + c, a, toleranceMultiplier);
		}

		private static bool GreaterOrEqual(double value, double lowerBound, double toleranceMultiplier = 1.15)
		{
			if (lowerBound < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(lowerBound));
			}

			// Passes when toleranceMultiplier times the sum reaches the side. With sides 5, 5, 11
			// the test passes (11.5 ≥ 11); with 5, 5, 12 it fails.
			return toleranceMultiplier * value >= lowerBound;
		}

		/// <summary>
		/// Converts pair distances from cm to m, fits 2-D points to them with the Stitching
		/// routines, and converts the points back to cm. The points are then centred, rotated so
		/// sensor 0 lies on the positive y axis, measured along the sensor order and pulled inward
		/// by PD. Returns null when cancelled during the fit; failures get the parameters attached
		/// as pair0, pair1, … before the rethrow.
		/// </summary>
		private static LayoutOutputs CalculateLayout_Irregular3(
			LayoutInputs.Snapshot inputs,
			CancellationToken cancellationToken,
			[CanBeNull] IProgress<int> progress = null)
		{
			static double CmToM(double cm) => cm / 100;
			static double MToCm(double m) => m * 100;

			try
			{
				var coords = new List<Vector2D>();
				var distances = new List<double>();

				var count = RawIrregular3DataCount(inputs.SensorCount);

				var ps = inputs.Parameters.Values.ToArray();
				var PD = Math.Abs(ps[ps.Length - 2]);

				// Keys are the 0-based (from, to) pairs from GetIrregular3SensorIndexPairs, and
				// values are read from ps by position, so the values must be stored in the same
				// order as the generated names. The last two positions, PD and BT, are left out.
				var dists = new Dictionary<(int, int), double>();
				for (var i = 0; i < count - 2; i++)
				{
					var kvp = GetIrregular3DataPair(inputs.SensorCount, i)!.Value;
					dists.Add((kvp.Key, kvp.Value), CmToM(ps[i]));
				}

				// The fixed seed 0 makes the random sequence given to the fit repeat from run to
				// run.
				var (points, finalRms) = Stitching.Stitching.RepeatedNoiseSeededRefit(
					100,
					dists,
					inputs.SensorCount,
					new Random(0),
					cancellationToken,
					0.25,
					1e-3,
					1e-3,
					progress);

				// A cancelled fit yields null here, which UpdateCoordinatesAsync turns into an
				// OperationCanceledException. The synchronous path passes CancellationToken.None
				// and so never takes this branch.
				if (cancellationToken.IsCancellationRequested)
				{
					return null;
				}

				// The result is read as an N-by-2 array of x, y values and converted back to cm
				// below.
				var normalizedPoints = Stitching.Stitching.NormalizeCoords(points);

				for (var i = 0; i < inputs.SensorCount; i++)
				{
					var x = MToCm(normalizedPoints[i,0]);
					var y = MToCm(normalizedPoints[i,1]);
					var v = new Vector2D(x, y);
					coords.Add(v);
				}

				// Center:

				double averageX = 0;
				double averageY = 0;
				for (var i = 0; i < coords.Count; i++)
				{
					averageX += coords[i].X;
					averageY += coords[i].Y;
				}
				var average = new Vector2D(averageX / inputs.SensorCount, averageY / inputs.SensorCount);
				for (var i = 0; i < inputs.SensorCount; i++)
				{
					// Same recentring as the Irregular layout: each point becomes average − point.
					coords[i] = average - coords[i];
				}

				// Rotate so that point 0 is at (0, R):

				var angle = Math.Atan2(coords[0].Y, coords[0].X);
				// Rotating by π/2 − atan2(y0, x0) moves sensor 0 onto the positive y axis. For
				// example, sensor 0 at (3, 0) has atan2 0 and gets a quarter turn to (0, 3). The
				// Ellipse layout also puts sensor 0 on the positive y axis.
				for (var i = 0; i < inputs.SensorCount; i++)
				{
					var v = coords[i];
					coords[i] = RotCcw(v, (Math.PI / 2) - angle);
				}

				// Find total length

				var last = coords[0];
				// Cumulative polyline length in index order, as in the Irregular layout, so
				// distances[0] is 0.
				double dist = 0;
				for (var it = 0; it < inputs.SensorCount; it++)
				{
					var v = coords[it];
					var cur = dist + (v - last).Length;
					distances.Add(cur);
					last = v;
					dist = cur;
				}

				// Find max r

				double maxR = 0;
				for (var i = 0; i != inputs.SensorCount; i++)
				{
					// Shrinks each point by PD as in the other layouts; the largest remaining
					// length becomes MaxRadius.
					var v = coords[i];
					v -= v * (PD / v.Length);
					coords[i] = v;
					maxR = Math.Max(v.Length, maxR);
				}

				return new LayoutOutputs(
					inputs,
					coords,
					distances,
					maxR);
			}
			catch (Exception ex)
			{
				var it = 0;
				foreach (var kvp in inputs.Parameters)
				{
					ex.Store($"pair{it}", kvp);
					it++;
				}

				throw;
			}
		}

		#endregion

		#endregion

		#region Serialization

		/// <summary>
		/// SaveToXElement writes the same strings as literals, so these keys and those literals
		/// have to stay equal for saved data to load.
		/// </summary>
		private static class XmlKey
		{
			// This is used between program versions so never change it.
			// Only add new values!!!
			internal const string SensorCount = "SensorCount";

			// This is used between program versions so never change it.
			// Only add new values!!!
			internal const string Shape = "Shape";

			// This is used between program versions so never change it.
			// Only add new values!!!
			internal const string Parameters = "Parameters";
		}

		/// <summary>
		/// Writes Shape as the enum member name, then SensorCount, then one child per parameter
		/// under Parameters in the dictionary's order. Keys go through DataStore.EscapeName because
		/// names such as "1 - 2" are not valid XML element names as they stand. Only inputs are
		/// saved; coordinates are recomputed after loading.
		/// </summary>
		public XElement SaveToXElement(string name)
		{
			var el = new XElement(name,
				new XElement("Shape").Write(this.Shape.ToString()),
				new XElement("SensorCount").Write(this.SensorCount));

			var parameters = new XElement("Parameters");
			foreach (var kvp in this.Parameters)
			{
				parameters.Add(new XElement(DataStore.EscapeName(kvp.Key)).Write(kvp.Value));
			}

			el.Add(parameters);

			return el;
		}

		/// <summary>
		/// Constructs the layout with the stored shape, which fills that shape's defaults and runs
		/// one update on them. It sets the stored count without updating, then replaces all
		/// parameters with the stored ones in document order, which the irregular layouts'
		/// positional reads depend on. An unknown shape name makes Enum.Parse throw, and a count
		/// outside 6..32 or an odd count throws from the SensorCount setter. A failed update is
		/// cached and discarded here; IsValid returns it later.
		/// </summary>
		public static SensorLayout LoadFrom(
			XElement element,
			Project proj,
			Common.Application appSettings,
			bool updateCoordinates)
		{
			var layout = new SensorLayout(
				(SensorLayoutShape)Enum.Parse(typeof(SensorLayoutShape), element.ReadString(XmlKey.Shape)),
				proj,
				appSettings);

			layout.SetSensorCount(element.ReadInt32(XmlKey.SensorCount), updateCoordinates: false, out _);

			layout.layoutInputs.Parameters.Clear();

			var parametersData = element.FindFirst(XmlKey.Parameters);
			foreach (var it in parametersData.FindAll())
			{
				var key = DataStore.UnescapeName(it.Name.LocalName);
				var val = it.ReadDouble();

				layout.layoutInputs.Parameters.Add(key, val);
			}

			if (updateCoordinates)
			{
				layout.UpdateCoordinates(exception: out _);
			}

			return layout;
		}

		#endregion

		#region Various data

#pragma warning disable CA1716
		/// <summary>
		/// Fixed names of the Circle and Ellipse parameters and of PD and BT, which every shape's
		/// parameter set contains.
		/// </summary>
		public static class ParameterNames
#pragma warning restore CA1716
		{
			public const string C = nameof(C);
			public const string PD = nameof(PD);
			public const string BT = nameof(BT);
			public const string D1 = nameof(D1);
			public const string D2 = nameof(D2);
		}

		/// <summary>
		/// MaxBT is one below MaxPD, so BT at its cap still leaves room for PD = BT + 1 = 12.
		/// </summary>
		public const double MaxPD = 12.0;
		public const double MaxBT = MaxPD - 1.0;

		/// <summary>
		/// Cap for every parameter when out-of-range values are reset; values above it become 0.
		/// </summary>
		public const double MaxOtherParameter = 4000;

		public const double DefaultPD = 1.0;
		public const double DefaultBT = 0.0;

		public static readonly SensorLayoutShape DefaultSensorLayoutShape = SensorLayoutShape.Circle;

		/// <summary>
		/// Thrown when a parameter is 0; ParameterID carries the parameter's name.
		/// </summary>
		public sealed class ParameterMissingException : ArgumentException
		{
			public ParameterMissingException(string sensorId)
				: base($"Invalid layout parameter: \"{sensorId}\"!")
			{
				this.ParameterID = sensorId;
			}

			public string ParameterID { get; }
		}

		/// <summary>
		/// Thrown when a parameter is below 0; ParameterID carries the parameter's name.
		/// </summary>
		public sealed class ParameterNegativeException : ArgumentException
		{
			public ParameterNegativeException(string sensorId)
				: base($"Invalid layout parameter: \"{sensorId}\"!")
			{
				this.ParameterID = sensorId;
			}

			public string ParameterID { get; }
		}

		/// <summary>
		/// TooSmallC is true when cor was below 0.85 and false when it was above 1.15.
		/// </summary>
		public sealed class TooFarFromEllipseException : ArgumentException
		{
			public TooFarFromEllipseException(bool tooSmallC)
				: base("Too far from ellipse.")
			{
				this.TooSmallC = tooSmallC;
			}

			public bool TooSmallC { get; }
		}

		/// <summary>
		/// Thrown when one ellipse axis is more than 3.5 times the other.
		/// </summary>
		public sealed class TooPlaneException : ArgumentException
		{
			public TooPlaneException()
				: base("Too plane.")
			{
			}
		}

		/// <summary>
		/// Carries the names of the three parameters whose values failed the triangle test. It
		/// derives from Exception, not ArgumentException like the other layout errors.
		/// </summary>
		public sealed class TriangleConditionVanishedException : Exception
		{
			public TriangleConditionVanishedException(string param1Id, string param2Id, string param3Id)
				: base($"{param1Id}, {param2Id} and {param3Id} values vanish the triangle condition.")
			{
				this.Param1ID = param1Id;
				this.Param2ID = param2Id;
				this.Param3ID = param3Id;
			}

			public string Param1ID { get; private set; }

			public string Param2ID { get; private set; }

			public string Param3ID { get; private set; }
		}

		/// <summary>
		/// Thrown by CheckPdGreaterThanBt when PD is not above BT.
		/// </summary>
		public sealed class TooSmallPdException : ArgumentException
		{
			public TooSmallPdException()
			{
			}
		}

		#endregion

		#region Nested classes

		/// <summary>
		/// Wraps a case-insensitive ListDictionary and notifies its owning LayoutInputs on each
		/// actual change, which bumps the counter that keeps outputs and inputs in step. Keys and
		/// Values return new lists, each a copy taken at that moment.
		/// </summary>
		private sealed class ParametersDictionary : IDictionary<string, double>
		{
			private static readonly StringComparer KeyComparer = StringComparer.InvariantCultureIgnoreCase;

			private readonly ListDictionary<string, double> dict;
			private readonly LayoutInputs layoutInputs;

			internal ParametersDictionary(LayoutInputs inputs)
			{
				this.dict = new ListDictionary<string, double>(KeyComparer);
				this.layoutInputs = inputs ?? throw new ArgumentNullException(nameof(inputs));
			}

			public double this[string key]
			{
				get => this.dict[key];

				set
				{
					// A missing key leaves oldVal null, which compares unequal to any value, so
					// adding a key through the indexer counts as a change; overwriting with an
					// equal value does not.
					double? oldVal = null;
					if (this.dict.TryGetValue(key, out double val))
					{
						oldVal = val;
					}

					this.dict[key] = value;

					if (oldVal != value)
					{
						this.layoutInputs.OnInputsChanged_CallFromParametersDictOnly();
					}
				}
			}

			public ICollection<string> Keys => this.dict.Keys.ToList();

			public ICollection<double> Values => this.dict.Values.ToList();

			public int Count => this.dict.Count;

			public bool IsReadOnly => false;

			public void Add(string key, double value)
			{
				this.dict.Add(key, value);
				this.layoutInputs.OnInputsChanged_CallFromParametersDictOnly();
			}

			public void Add(KeyValuePair<string, double> item)
			{
				this.dict.Add(item);
				this.layoutInputs.OnInputsChanged_CallFromParametersDictOnly();
			}

			public void Clear()
			{
				// Clearing an already empty dictionary is not a change.
				if (this.dict.Count == 0)
				{
					return;
				}

				this.dict.Clear();
				this.layoutInputs.OnInputsChanged_CallFromParametersDictOnly();
			}

			public bool Contains(KeyValuePair<string, double> item)
			{
				return this.dict.Contains(item);
			}

			public bool ContainsKey(string key)
			{
				return this.dict.ContainsKey(key);
			}

			public void CopyTo(KeyValuePair<string, double>[] array, int arrayIndex)
			{
				this.dict.CopyTo(array, arrayIndex);
			}

			public IEnumerator<KeyValuePair<string, double>> GetEnumerator()
			{
				return this.dict.GetEnumerator();
			}

			public bool Remove(string key)
			{
				bool removed = this.dict.Remove(key);

				if (removed)
				{
					this.layoutInputs.OnInputsChanged_CallFromParametersDictOnly();
				}

				return removed;
			}

			public bool Remove(KeyValuePair<string, double> item)
			{
				bool removed = this.dict.Remove(item);

				if (removed)
				{
					this.layoutInputs.OnInputsChanged_CallFromParametersDictOnly();
				}

				return removed;
			}

			public bool TryGetValue(string key, out double value)
			{
				return this.dict.TryGetValue(key, out value);
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.GetEnumerator();
			}

			/// <summary>
			/// Used by CreateSnapshot; it returns the underlying ListDictionary's Clone.
			/// </summary>
			internal ListDictionary<string, double> Clone()
			{
				return this.dict.Clone();
			}
		}

		/// <summary>
		/// The live, mutable inputs of a layout. Each setter that alters the count or the shape,
		/// and each change to the parameter dictionary, calls
		/// OnInputsChanged_CallFromParametersDictOnly.
		/// </summary>
		private sealed class LayoutInputs
		{
			private readonly Project project;

			/// <summary>
			/// Incremented on every input change and never reset. Equality with
			/// LayoutOutputs.InputChangeCounter is the test the class uses for whether stored
			/// outputs are current.
			/// </summary>
			private int _changeCounter;

			/// <summary>
			/// Starts at 10, which lies inside the allowed range.
			/// </summary>
			private int _sensorCount = 10;

			/// <summary>
			/// Starts at -1 cast to the enum, so the first shape assigned counts as a change.
			/// </summary>
			private SensorLayoutShape _shape = (SensorLayoutShape)(-1);

			internal LayoutInputs(Project proj)
			{
				this.project = proj ?? throw new ArgumentNullException(nameof(proj));
				this.Parameters = new ParametersDictionary(this);
			}

			internal int CurrentChangeCounter => this._changeCounter;

			/// <summary>
			/// Besides raising the counter, calls MarkAsChanged on the project.
			/// </summary>
			internal void OnInputsChanged_CallFromParametersDictOnly()
			{
				this._changeCounter++;
				this.project.MarkAsChanged();
			}

			internal int SensorCount
			{
				get => this._sensorCount;

				set
				{
					// Accepts even counts from 6 to 32 inclusive; 5, 7 or 34 throw with the value
					// attached.
					if ((value < 6)
						|| (value > 32)
						|| ((value % 2) != 0))
					{
						throw new ArgumentOutOfRangeException().Store(nameof(value), value);
					}

					if ((this._sensorCount) == value)
					{
						return;
					}

					this._sensorCount = value;
					this.OnInputsChanged_CallFromParametersDictOnly();
				}
			}

			internal SensorLayoutShape Shape
			{
				get => this._shape;

				set
				{
					if ((this._shape) == value)
					{
						return;
					}

					this._shape = value;
					this.OnInputsChanged_CallFromParametersDictOnly();
				}
			}

			internal ParametersDictionary Parameters { get; }

			/// <summary>
			/// Captures the count, the shape, the Clone of the parameters and the current counter
			/// in one record; the calculations work only from such snapshots.
			/// </summary>
			internal Snapshot CreateSnapshot()
			{
				return new Snapshot(
					// Create a shallow copy from this.Parameters:
					SensorCount: this.SensorCount,
					Shape: this.Shape,
					Parameters: this.Parameters.Clone(),
					ChangeCounter: this.CurrentChangeCounter);
			}

			/// <summary>
			/// Immutable record of the inputs. CopyGeometryFrom builds one by hand to shift
			/// ChangeCounter.
			/// </summary>
			internal record Snapshot(
				int SensorCount,
				SensorLayoutShape Shape,
				ListDictionary<string, double> Parameters,
				int ChangeCounter);
		}

		/// <summary>
		/// The result of one layout calculation in centimetres, plus the snapshot it came from; its
		/// InputChangeCounter is what the freshness checks compare.
		/// </summary>
		private sealed class LayoutOutputs
		{
			private readonly LayoutInputs.Snapshot layoutInputs;

			internal LayoutOutputs(
				LayoutInputs.Snapshot inputs,
				IList<Vector2D> coords,
				IList<double> distances,
				double maxR)
			{
				// Rejects a NaN or infinite radius, so a degenerate geometry ends as an exception
				// from the calculation rather than as stored outputs.
				if (double.IsInfinity(maxR)
					|| double.IsNaN(maxR))
				{
					throw new ArgumentException($"Max radius invalid: {maxR}!");
				}

				this.layoutInputs = inputs ?? throw new ArgumentNullException(nameof(inputs));
				this.PlaneCoordinatesCM = new ReadOnlyCollection<Vector2D>(
					coords ?? throw new ArgumentNullException(nameof(coords)));
				this.SensorDistancesCM = new ReadOnlyCollection<double>(
					distances ?? throw new ArgumentNullException(nameof(coords)));
				this.MaxRadiusCM = maxR;
			}

			/// <summary>
			/// Empty outputs, with no coordinates, no distances and radius 0, stand for "not
			/// computed" and for a failed calculation.
			/// </summary>
			internal static LayoutOutputs CreateEmpty(LayoutInputs.Snapshot inputs)
			{
				return new LayoutOutputs(
					inputs, Array.Empty<Vector2D>(), Array.Empty<double>(), maxR: 0);
			}

			internal ReadOnlyCollection<Vector2D> PlaneCoordinatesCM { get; }

			internal ReadOnlyCollection<double> SensorDistancesCM { get; }

			internal double MaxRadiusCM { get; }

			internal int InputChangeCounter => this.layoutInputs.ChangeCounter;
		}
		#endregion
	}
}
