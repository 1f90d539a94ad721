/*
 * Computes a bending moment and a safety factor for one plane from linked inputs. Once links
 * connect, each link's change handler is attached and raised. Plane and MomentumProvider changes
 * recompute the moment. Yield strength and maximum stress changes recompute the safety factor.
 * Either result becomes NaN when its inputs are invalid.
 */
using System;
using Zennorio.Content;
using Zennorio.Model;

namespace Zennorio.Content
{
    public class StaticalContent : Content
    {
        /// <summary>
        /// Yield strength of the material (N/mm²)
        /// </summary>
        public Zennorio.DataFlow.IDataLink<double> YieldStrength { get; private set; }

        /// <summary>
        /// The plane that we're calculating the yield strength for.
        /// </summary>
        public Zennorio.DataFlow.IDataLink<Plane> Plane { get; private set; }

        public Zennorio.DataFlow.IDataLink<IMomentumProvider> MomentumProvider { get; private set; }

        public Zennorio.DataFlow.IDataProvider<double> Moment { get { return this.moment; } }

        /// <summary>
        /// Maximum stress along the specified plan (Pa)
        /// </summary>
        public Zennorio.DataFlow.IDataLink<double> MaxStressValue { get; private set; }

        public Zennorio.DataFlow.IDataProvider<double> SafetyFactor { get { return this.safety_factor; } }
        /// <summary>
        /// Bending moment at the height of the plane, taken from the momentum provider.
        /// </summary>
        private Zennorio.DataFlow.DataInput<double> moment;

        /// <summary>
        /// Safety factor: the yield strength as a percentage of the maximum stress across the plane.
        /// </summary>
        private Zennorio.DataFlow.DataInput<double> safety_factor;

        protected internal StaticalContent(StaticalContentType type)
            : base(type)
        {
            RegisterDataFlowProperty(this.YieldStrength = new DataFlow.DataLink<double>());
            RegisterDataFlowProperty(this.Plane = new DataFlow.DataLink<Plane>());
            RegisterDataFlowProperty(this.MomentumProvider = new DataFlow.DataLink<IMomentumProvider>());
            RegisterDataFlowProperty(this.moment = new DataFlow.DataInput<double>() { Validator = DataFlow.Validators.Double.NonNegative });
            RegisterDataFlowProperty(this.MaxStressValue = new DataFlow.DataLink<double>());
            RegisterDataFlowProperty(this.safety_factor = new DataFlow.DataInput<double>() { Validator = DataFlow.Validators.Double.NonNegative });
        }

        /// <summary>
        /// Each RaiseChanged runs its handler once, so both results exist after connection without
        /// waiting for a real change.
        /// </summary>
        protected override void OnDataLinksConnected()
        {
            this.YieldStrength.Changed += this.OnSafetyFactorDepsChanged;
            this.YieldStrength.RaiseChanged();

            this.Plane.Changed += this.OnMomentDepsChanged;
            this.Plane.RaiseChanged();

            this.MomentumProvider.Changed += this.OnMomentDepsChanged;
            this.MomentumProvider.RaiseChanged();

            this.MaxStressValue.Changed += this.OnSafetyFactorDepsChanged;
            this.MaxStressValue.RaiseChanged();
        }

        private void OnMomentDepsChanged(object sender, EventArgs e)
        {
            this.UpdateMoment();
        }

        private void UpdateMoment()
        {
            if (this.Plane.IsValid && this.MomentumProvider.IsValid)
            {
                // Queries the provider at the plane centre height divided by 100, with 10000 as
                // the second argument.
                this.moment.Value = this.MomentumProvider.Value.GetMomentumForLayer(this.Plane.Value.Center.Z / 100.0, 10000);
            }
            else
            {
                this.moment.Value = double.NaN;
            }
        }

        private void OnSafetyFactorDepsChanged(object sender, EventArgs e)
        {
            this.UpdateSafetyFactor();
        }

        private void UpdateSafetyFactor()
        {
            // When the debug setting is on and a sibling ReferenceVelocityContent in the parent
            // layer uses custom velocity limits, the factor is forced to 0 and the stress check is
            // skipped.
            if (DebugAppSettings.UnlockVelocityLimits.Value)
            {
                if ((((LayerContent)Parent)?.Find(c => c is ReferenceVelocityContent) as ReferenceVelocityContent)?.UsesCustomVelocityLimits?.Value ?? false)
                {
                    this.safety_factor.Value = 0;
                    return;
                }
            }

            if (this.MaxStressValue.IsValid && this.YieldStrength.IsValid)
            {
                // Converts yield strength from N/mm² to Pa with 1e6 and expresses it as a
                // percentage of the stress: 40 N/mm² against 20e6 Pa gives 200.
                this.safety_factor.Value = 100 * this.YieldStrength.Value * 1e6 / this.MaxStressValue.Value;
            }
            else
            {
                this.safety_factor.Value = double.NaN;
            }
        }

        /// <summary>
        /// Persists nothing: the getter returns a new empty object and the setter ignores its
        /// input.
        /// </summary>
        public override Zennorio.ArborSonic3D.Utils.IO.Settings.ISettingNode SerializedState
        {
            get { return new Zennorio.ArborSonic3D.Utils.IO.Settings.SettingObject(); }
            set { }
        }
    }
}
