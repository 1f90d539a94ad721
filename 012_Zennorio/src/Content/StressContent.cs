/*
 * Computes a directed-stress profile by sampling StaticalAnalysis.MaxDirectedStress at evenly
 * spaced angles around a full circle, from sixteen input data links. It publishes the (angle,
 * stress) pairs, the largest stress and the angle where it occurs. StressContentType reads the
 * sampling resolution and a correction factor from application settings when it is registered, and
 * connects them to each content it creates, so OnRegister has to run before Create. A change on
 * any input link recomputes the whole profile, and no state is serialized.
 */
using System;
using System.Collections.Generic;
using Zennorio.Model;
using Zennorio.DataFlow;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.OldCommon.Module;
using Math = Zennorio.Model.Math;

namespace Zennorio.Content
{
	public class StressContent : Content
	{
		public IDataLink<Plane> Plane { get; private set; }
		public IDataLink<double> TotalArea { get; private set; }
		public IDataLink<double> DecayedArea { get; private set; }
		public IDataLink<IList<Math.Vector2D>> Frontiers { get; private set; }
		public IDataLink<Math.IMatrix> Map2PlaneCorrectedHomography { get; private set; }
		public IDataLink<double> InertiaXX { get; private set; }
		public IDataLink<double> InertiaYY { get; private set; }
		public IDataLink<double> InertiaXY { get; private set; }
		public IDataLink<Math.Vector2D> InertiaCenter { get; private set; }
		public IDataLink<double> CrownTotalHeight { get; private set; }
		public IDataLink<double> TiltDirection { get; private set; }
		public IDataLink<double> TiltAngle { get; private set; }
		public IDataLink<double> Moment { get; private set; }
		public IDataLink<double> TotalGForce { get; private set; }
		public IDataLink<int> Resolution { get; private set; }
		public IDataLink<double> StressCorrectionFactor { get; private set; }

		public IDataInput<double> MaxStressValueAngle { get { return max_stress_value_angle; } }
		public IDataInput<double> MaxStressValue { get { return max_stress_value; } }

		/// <summary>
		/// The list instance is created once and then cleared and refilled in place, so consumers
		/// are told about a new profile through FlagChanged rather than by assigning a new list.
		/// </summary>
		ChangedPropagatorDataInput<IList<KeyValuePair<double, double>>> stress_values;
		public IDataProvider<IList<KeyValuePair<double, double>>> StressValues => stress_values;

		/// <summary>
		/// Outputs holding the largest sampled stress and the angle, in radians, where it occurs;
		/// both are NaN while any input is invalid.
		/// </summary>
		DataInput<double> max_stress_value, max_stress_value_angle;

		internal StressContent(StressContentType type)
			: base(type)
		{
			RegisterDataFlowProperty (CrownTotalHeight = new DataLink<double>(), false, false);
			RegisterDataFlowProperty (TiltAngle = new DataLink<double>(), false, false);
			RegisterDataFlowProperty (TiltDirection = new DataLink<double>(), false, false);
			RegisterDataFlowProperty (Plane = new DataLink<Plane>(), false, false);
			RegisterDataFlowProperty (Moment = new DataLink<double>(), false, false);
			RegisterDataFlowProperty (TotalArea = new DataLink<double>(), false, false);
			RegisterDataFlowProperty (DecayedArea = new DataLink<double>(), false, false);
			RegisterDataFlowProperty (Frontiers = new DataLink<IList<Math.Vector2D>>(), false, false);
			RegisterDataFlowProperty (Map2PlaneCorrectedHomography = new DataLink<Math.IMatrix>(), false, false);
			RegisterDataFlowProperty (InertiaXX = new DataLink<double>(), false, false);
			RegisterDataFlowProperty (InertiaYY = new DataLink<double>(), false, false);
			RegisterDataFlowProperty (InertiaXY = new DataLink<double>(), false, false);
			RegisterDataFlowProperty (InertiaCenter = new DataLink<Math.Vector2D>(), false, false);
			// Among the links, only Resolution and StressCorrectionFactor pass true as the last
			// flag, like the outputs; both are connected to setting proxies by
			// StressContentType.Create.
			RegisterDataFlowProperty (Resolution = new DataLink<int>(), false, true);
			RegisterDataFlowProperty (TotalGForce = new DataLink<double>(), false, false);
			RegisterDataFlowProperty (StressCorrectionFactor = new DataLink<double>(), false, true);
			RegisterDataFlowProperty (max_stress_value = new DataInput<double> { Validator = Validators.Double.Regular }, false, true);
			RegisterDataFlowProperty (max_stress_value_angle = new DataInput<double> { Validator = Validators.Double.Regular }, false, true);
			RegisterDataFlowProperty(stress_values = new ChangedPropagatorDataInput<IList<KeyValuePair<double, double>>>(), false, false);
			// Starts with an empty list so that UpdateStressValues can always Clear and Add on it.
			stress_values.Value = new List<KeyValuePair<double, double>>();
		}

		/// <summary>
		/// Each link's Changed is raised right after subscribing, so the profile is recomputed here
		/// once per link from the current values. Until every link is valid, each of these
		/// recomputes takes the clearing branch.
		/// </summary>
		protected override void OnDataLinksConnected()
		{
			CrownTotalHeight.Changed += OnStressValuesDepsCahnged;
			CrownTotalHeight.RaiseChanged();
			TiltAngle.Changed += OnStressValuesDepsCahnged;
			TiltAngle.RaiseChanged();
			TiltDirection.Changed += OnStressValuesDepsCahnged;
			TiltDirection.RaiseChanged();
			Plane.Changed+=OnStressValuesDepsCahnged;
			Plane.RaiseChanged ();
			Moment.Changed += OnStressValuesDepsCahnged;
			Moment.RaiseChanged();
			TotalArea.Changed += OnStressValuesDepsCahnged;
			TotalArea.RaiseChanged();
			DecayedArea.Changed += OnStressValuesDepsCahnged;
			DecayedArea.RaiseChanged();
			Frontiers.Changed += OnStressValuesDepsCahnged;
			Frontiers.RaiseChanged();
			Map2PlaneCorrectedHomography.Changed += OnStressValuesDepsCahnged;
			Map2PlaneCorrectedHomography.RaiseChanged();
			InertiaXX.Changed += OnStressValuesDepsCahnged;
			InertiaXX.RaiseChanged();
			InertiaYY.Changed += OnStressValuesDepsCahnged;
			InertiaYY.RaiseChanged();
			InertiaXY.Changed += OnStressValuesDepsCahnged;
			InertiaXY.RaiseChanged();
			InertiaCenter.Changed += OnStressValuesDepsCahnged;
			InertiaCenter.RaiseChanged();
			Resolution.Changed += OnStressValuesDepsCahnged;
			Resolution.RaiseChanged();
			TotalGForce.Changed += OnStressValuesDepsCahnged;
			TotalGForce.RaiseChanged();
			StressCorrectionFactor.Changed += OnStressValuesDepsCahnged;
			StressCorrectionFactor.RaiseChanged();
		}

		void OnStressValuesDepsCahnged(object sender, EventArgs e)
		{
			UpdateStressValues();
		}

		void UpdateStressValues()
		{
			// All sixteen inputs must be valid, so the outputs never mix a fresh profile with
			// values computed from missing inputs.
			if(TiltAngle.IsValid && TiltDirection.IsValid && CrownTotalHeight.IsValid && TotalArea.IsValid && DecayedArea.IsValid
					&& Frontiers.IsValid && Resolution.IsValid && Moment.IsValid && InertiaXX.IsValid && InertiaYY.IsValid && InertiaXY.IsValid
					&& InertiaCenter.IsValid && Map2PlaneCorrectedHomography.IsValid && StressCorrectionFactor.IsValid && Plane.IsValid && TotalGForce.IsValid) {
				// Starting at Double.MinValue lets the first sample always become the maximum, and
				// the strict less-than comparison keeps the earliest angle on ties. If Resolution
				// is zero or negative, the loop does not run: the list stays empty, the maximum
				// stays Double.MinValue and the angle stays 0.
				var max_stress = System.Double.MinValue;
				var max_stress_angle = 0.0;
				stress_values.Value.Clear ();
				for (int i = 0; i < Resolution.Value; ++i) {
					// Samples are evenly spaced over one turn in radians. With the default
					// resolution of 36 the step is 2π/36, about 0.1745 (10 degrees), giving angles
					// from 0 to 35 steps and never 2π itself.
					var angle = 2 * System.Math.PI / Resolution.Value * i;
					// The analysis receives the net area (TotalArea minus DecayedArea) and a
					// height of CrownTotalHeight minus Plane.Center.Z divided by 100. For example,
					// a height of 12 and a center Z of 150 pass 10.5.
					var stress_value = StaticalAnalysis.MaxDirectedStress (
						                   Moment.Value, angle, TotalArea.Value - DecayedArea.Value, 
						                   Frontiers.Value, Map2PlaneCorrectedHomography.Value,
						                   InertiaXX.Value, InertiaYY.Value, InertiaXY.Value, InertiaCenter.Value,
						                   TiltDirection.Value, TiltAngle.Value, CrownTotalHeight.Value - Plane.Value.Center.Z / 100, TotalGForce.Value);
					// Each sample is scaled by the correction factor (0.7 from the default
					// setting) before it is stored and compared, so the maximum is taken over
					// corrected values.
					stress_value *= StressCorrectionFactor.Value;
					stress_values.Value.Add (new KeyValuePair<double, double>(angle, stress_value));
					if (max_stress < stress_value) {
						max_stress_angle = angle;
						max_stress = stress_value;
					}
				}
				// Flagged once, after the loop, so subscribers see the whole refilled list rather
				// than a partial one.
				stress_values.FlagChanged ();
				// MaxStressValue and MaxStressValueAngle return the same inputs that the else
				// branch writes through max_stress_value and max_stress_value_angle.
				MaxStressValue.Value = max_stress;
				MaxStressValueAngle.Value = max_stress_angle;

			} else {
				stress_values.Value.Clear ();
				stress_values.FlagChanged ();
				max_stress_value.Value = System.Double.NaN;
				max_stress_value_angle.Value = System.Double.NaN;
			}
		}

		/// <summary>
		/// Always serializes to an empty setting object and ignores incoming state, since every
		/// value is recomputed from the connected links.
		/// </summary>
		public override ISettingNode SerializedState
		{
			get
			{
				return new SettingObject();
			}

			set
			{
				// nothing to do here...
			}
		}
	}

	/// <summary>
	/// Owns the two settings-backed proxies that are shared by every StressContent it creates.
	/// </summary>
	internal class StressContentType: ContentType
	{
		public override void OnRegister(IRegistry registry)
		{
			base.OnRegister(registry);
			var settings = Registry.GetOne<IApplicationSettings>();
			// Writes the defaults 0.7 and 36 into the settings when the keys are missing. The
			// validators reject a NaN correction factor and a zero resolution.
			stress_correction_factor = new DoubleSettingValueProxy(settings["/Evaluation/GlobalSafetyFactorCorrection"], 0.7, write_if_missing: true) { Validator = v => !double.IsNaN(v) };
			resolution = new IntSettingValueProxy(settings["/Evaluation/WindStressResolution"], 36, write_if_missing: true) { Validator = v => v != 0 };
		}

		public override Content Create()
		{
			var sc = new StressContent(this);
			// The links exist once the constructor has returned, so they are connected here.
			// Calling Create before OnRegister would connect them to null proxy fields.
			sc.StressCorrectionFactor.Connect (stress_correction_factor);
			sc.Resolution.Connect (resolution);
			return sc;
		}

		DoubleSettingValueProxy stress_correction_factor;
		IntSettingValueProxy resolution;
	}
}
