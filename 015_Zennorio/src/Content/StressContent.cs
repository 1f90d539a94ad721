/*
 * Computes a stress profile over all horizontal directions from a set of linked geometric and load
 * values. StressContentType reads a correction factor and an angular resolution from application
 * settings when it is registered, and Create wires them into a new StressContent. Once its links
 * are connected, StressContent recomputes whenever any of its sixteen input links changes. It
 * samples stress at evenly spaced angles, scales each sample by the correction factor, and
 * publishes the angle–stress list along with the largest stress and its angle. If any input is
 * invalid, the outputs are reset to an empty list and NaN.
 */
using System;
using System.Collections.Generic;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.DataFlow;
using Zennorio.Model;
using Zennorio.Model.Math;

namespace Zennorio.Content
{
    public class StressContent : Content
    {
        public IDataLink<Plane> Plane { get; private set; }
        public IDataLink<double> TotalArea { get; private set; }
        public IDataLink<double> DecayedArea { get; private set; }
        public IDataLink<IList<Vector2D>> Frontiers{ get; private set; }
        public IDataLink<IMatrix> Map2PlaneCorrectedHomography { get; private set; }
        public IDataLink<double> InertiaXX { get; private set; }
        public IDataLink<double> InertiaYY {get; private set;}
        public IDataLink<double> InertiaXY{get; private set;}
        public IDataLink<Vector2D> InertiaCenter { get; private set; }
        public IDataLink<double> CrownTotalHeight { get; private set; }
        public IDataLink<double> TiltDirection { get; private set; }
        public IDataLink<double> TiltAngle { get; private set; }
        public IDataLink<double> Moment { get; private set; }
        public IDataLink<double> TotalWeightAbove { get; private set; }
        public IDataLink<int> Resolution { get; private set; }
        public IDataLink<double> StressCorrectionFactor { get; private set; }

        /// <summary>
        /// Angle in radians of the first sample that reached the maximum stress, or NaN while any
        /// input is invalid.
        /// </summary>
        public IDataInput<double> MaxStressValueAngle
        {
            get
            {
                return max_stress_value_angle;
            }
        }
        public IDataInput<double> MaxStressValue
        {
            get
            {
                return max_stress_value;
            }
        }

        /// <summary>
        /// Pairs of (direction angle in radians, corrected stress), one per sampled direction, in
        /// increasing angle order starting at 0.
        /// </summary>
        public IDataProvider<IList<KeyValuePair<double, double>>> StressValues
        {
            get
            {
                return stress_values;
            }
        }

        ChangedPropagatorDataInput<IList<KeyValuePair<double, double>>> stress_values;
        DataInput<double> max_stress_value;
        DataInput<double> max_stress_value_angle;

        internal StressContent(StressContentType type) : base(type)
        {
            RegisterDataFlowProperty(CrownTotalHeight = new DataLink<double>(), false, false);
            RegisterDataFlowProperty(TiltAngle = new DataLink<double>(), false, false);
            RegisterDataFlowProperty(TiltDirection = new DataLink<double>(), false, false);
            RegisterDataFlowProperty(Plane = new DataLink<Plane>(), false, false);
            RegisterDataFlowProperty(Moment = new DataLink<double>(), false, false);
            RegisterDataFlowProperty(TotalArea = new DataLink<double>(), false, false);
            RegisterDataFlowProperty(DecayedArea = new DataLink<double>(), false, false);
            RegisterDataFlowProperty(Frontiers = new DataLink<IList<Vector2D>>(), false, false);
            RegisterDataFlowProperty(Map2PlaneCorrectedHomography = new DataLink<IMatrix>(), false, false);
            RegisterDataFlowProperty(InertiaXX = new DataLink<double>(), false, false);
            RegisterDataFlowProperty(InertiaYY = new DataLink<double>(), false, false);
            RegisterDataFlowProperty(InertiaXY = new DataLink<double>(), false, false);
            RegisterDataFlowProperty(InertiaCenter = new DataLink<Vector2D>(), false, false);
            RegisterDataFlowProperty(Resolution = new DataLink<int>(), false, true);
            RegisterDataFlowProperty(TotalWeightAbove = new DataLink<double>(), false, false);
            RegisterDataFlowProperty(StressCorrectionFactor = new DataLink<double>(), false, true);
            RegisterDataFlowProperty(max_stress_value = new DataInput<double>() { Validator = Validators.Double.Regular }, false, true);
            RegisterDataFlowProperty(max_stress_value_angle = new DataInput<double>() { Validator = Validators.Double.Regular }, false, true);
            RegisterDataFlowProperty(stress_values = new ChangedPropagatorDataInput<IList<KeyValuePair<double, double>>>(), false, false);
            // The list starts empty so UpdateStressValues can always clear and refill it in place;
            // nothing shown here replaces the list instance afterwards.
            stress_values.Value = new List<KeyValuePair<double, double>>();
        }

        /// <summary>
        /// Each subscription is followed by RaiseChanged so the outputs are evaluated from the
        /// values present at connection time instead of waiting for the next change. As a result
        /// UpdateStressValues can run once per link during connection, and any run that still sees
        /// an invalid input just produces the reset outputs.
        /// </summary>
        protected override void OnDataLinksConnected()
        {
            CrownTotalHeight.Changed += OnStressValuesDepsCahnged;
            CrownTotalHeight.RaiseChanged();

            TiltAngle.Changed += OnStressValuesDepsCahnged;
            TiltAngle.RaiseChanged();

            TiltDirection.Changed += OnStressValuesDepsCahnged;
            TiltDirection.RaiseChanged();

            Plane.Changed += OnStressValuesDepsCahnged;
            Plane.RaiseChanged();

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

            TotalWeightAbove.Changed += OnStressValuesDepsCahnged;
            TotalWeightAbove.RaiseChanged();

            StressCorrectionFactor.Changed += OnStressValuesDepsCahnged;
            StressCorrectionFactor.RaiseChanged();
        }

        private void OnStressValuesDepsCahnged(object sender, EventArgs e)
        {
            UpdateStressValues();
        }

        /// <summary>
        /// Rebuilds all three outputs from scratch, but only when all sixteen input links are
        /// valid; otherwise it takes the reset branch.
        /// </summary>
        private void UpdateStressValues()
        {
            if(
                TiltAngle.IsValid && TiltDirection.IsValid &&
                CrownTotalHeight.IsValid && TotalArea.IsValid &&
                DecayedArea.IsValid && Frontiers.IsValid && Resolution.IsValid &&
                Moment.IsValid && InertiaXX.IsValid && InertiaYY.IsValid &&
                InertiaXY.IsValid && InertiaCenter.IsValid && 
                Map2PlaneCorrectedHomography.IsValid && StressCorrectionFactor.IsValid &&
                Plane.IsValid && TotalWeightAbove.IsValid
                )
            {
                // Starting below any finite stress means the first sample always becomes the
                // maximum. If Resolution is zero or negative the loop body never runs, leaving an
                // empty list, MaxStressValue at double.MinValue and the angle at 0.
                var max_stress = double.MinValue;
                double max_stress_angle = 0;
                stress_values.Value.Clear();
                for(var i = 0; i < Resolution.Value; i++)
                {
                    // Samples are evenly spaced over a full turn: with Resolution 36 the step is
                    // 2π/36 ≈ 0.1745 rad (10°), and i = 9 gives π/2. The last sample stops one
                    // step short of 2π, so angle 0 is not repeated.
                    var phi = 2 * Math.PI / Resolution.Value * i;
                    // The area passed is TotalArea minus DecayedArea. The height passed is
                    // CrownTotalHeight minus the plane centre's Z divided by 100.
                    var stress = StaticalAnalysis.MaxDirectedStress(
                        Moment.Value,
                        phi,
                        TotalArea.Value - DecayedArea.Value,
                        Frontiers.Value,
                        Map2PlaneCorrectedHomography.Value,
                        InertiaXX.Value,
                        InertiaYY.Value,
                        InertiaXY.Value,
                        InertiaCenter.Value,
                        TiltDirection.Value,
                        TiltAngle.Value,
                        CrownTotalHeight.Value - Plane.Value.Center.Z / 100,
                        TotalWeightAbove.Value
                        );
                    // The correction factor is applied before the maximum is tracked, so the list
                    // and MaxStressValue hold the same corrected values.
                    stress *= StressCorrectionFactor.Value;
                    stress_values.Value.Add(new KeyValuePair<double, double>(phi, stress));
                    // The strict comparison keeps the earliest angle when stresses tie, and a NaN
                    // stress never replaces the current maximum.
                    if(max_stress < stress)
                    {
                        max_stress_angle = phi;
                        max_stress = stress;
                    }
                }
                // The list was changed in place rather than reassigned, so the change is flagged
                // explicitly for consumers of StressValues.
                stress_values.FlagChanged();
                MaxStressValue.Value = max_stress;
                MaxStressValueAngle.Value = max_stress_angle;
            }
            else
            {
                // Clearing the list and setting both maxima to NaN keeps results from an earlier
                // valid state from staying visible.
                stress_values.Value.Clear();
                stress_values.FlagChanged();
                max_stress_value.Value = double.NaN;
                max_stress_value_angle.Value = double.NaN;
            }
        }

        /// <summary>
        /// No state is persisted: the getter returns an empty SettingObject and the setter ignores
        /// its value, since every input comes from links and settings.
        /// </summary>
        public override ISettingNode SerializedState
        {
            get
            {
                return new SettingObject();
            }
            set
            {

            }
        }
    }

    /// <summary>
    /// Supplies the settings-backed inputs to each StressContent it creates.
    /// </summary>
    public class StressContentType : ContentType
    {
        private DoubleSettingValueProxy stress_correction_factor;
        private IntSettingValueProxy resolution;

        public override void OnRegister(OldCommon.Module.IRegistry registry)
        {
            base.OnRegister(registry);
            var sett = base.Registry.GetOne<IApplicationSettings>();
            // The proxies read the global safety-factor correction and the wind stress resolution
            // from application settings. Both fields are assigned only here, so OnRegister must
            // run before Create.
            stress_correction_factor = new DoubleSettingValueProxy(sett["/Evaluation/GlobalSafetyFactorCorrection"], 0.7, true);
            resolution = new IntSettingValueProxy(sett["/Evaluation/WindStressResolution"], 36, true);
        }
        
        /// <summary>
        /// Connects only the StressCorrectionFactor and Resolution links, to the proxies made in
        /// OnRegister; the other links are not connected here.
        /// </summary>
        public override Content Create()
        {
            var ret = new StressContent(this);
            ret.StressCorrectionFactor.Connect(stress_correction_factor);
            ret.Resolution.Connect(resolution);
            return ret;
        }
    }
}
