/*
 * Keeps reference velocity limits for a tree, either computed from a linked velocity graph or
 * derived from a custom upper bound. The constructor registers three data inputs and two links.
 * Once the links connect, change handlers on the graph and the species recompute the limits, and
 * each handler is raised once to set the initial state. Every stored pair has its upper bound
 * clamped against the linked species and its lower bound derived from that upper bound by a fixed
 * ratio. Serialization stores only the mode and the custom upper bound.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.DataFlow;
using Zennorio.Model;
using Zennorio.Taxonomy2;

namespace Zennorio.Content
{
    public class ReferenceVelocityContent : Content
    {
        #region Constructor

        /// <summary>
        /// The out parameters let a helper assign the readonly input fields from within the
        /// constructor. The inputs are registered before the links.
        /// </summary>
        protected internal ReferenceVelocityContent(ReferenceVelocityContentType type)
            : base(type)
        {
            InitVelocityLimits(out _usesCustomLimits, out _localAutovelocityStandardizer, out _currentVelocityStandardizer);
            RegisterDataFlowProperty(VelocityGraph = new DataLink<BlindMatrices>(), false, false);
            RegisterDataFlowProperty(TreeSpecies = new DataLink<TaxonomyNode>(), false, false);
        }
        #endregion

        #region DataLinks

        protected override void OnDataLinksConnected()
        {
            // In auto mode, graph changes recompute the limits; custom limits do not depend on the
            // graph.
            VelocityGraph.Changed += (s, e) =>
            {
                if (!HasCustomLimits)
                    UseAutoVelocityLimits();
            };
            // Raised right after subscribing, so limits are computed as soon as the links are live
            // instead of on the first change.
            VelocityGraph.RaiseChanged();

            // A species change can move the clamp range, so custom limits are reapplied from the
            // current upper bound, while auto mode recomputes everything.
            TreeSpecies.Changed += (s, e) =>
            {
                if (!HasCustomLimits)
                {
                    UseAutoVelocityLimits();
                    return;
                }

                if (HasValue(_currentVelocityStandardizer))
                    UseCustomVelocityLimits(_currentVelocityStandardizer.Value.HighBound);
            };
            TreeSpecies.RaiseChanged();
        }

        #endregion

        #region VelocityLimits

        private readonly DataInput<bool> _usesCustomLimits;
        private readonly DataInput<Zennorio.Model.VelocityStandardizer> _localAutovelocityStandardizer;
        private readonly DataInput<Zennorio.Model.VelocityStandardizer> _currentVelocityStandardizer;

        public IDataProvider<bool> UsesCustomVelocityLimits { get { return _usesCustomLimits; } }
        private bool HasCustomLimits { get { return _usesCustomLimits.Value; } set { _usesCustomLimits.Value = value; } }

        public IDataProvider<Zennorio.Model.VelocityStandardizer> LocalAutoVelocityStandardizer { get { return _localAutovelocityStandardizer; } }

        public IDataProvider<Zennorio.Model.VelocityStandardizer> CurrentVelocityStandardizer { get { return _currentVelocityStandardizer; } }

        private void InitVelocityLimits(out DataInput<bool> usesCustomLimits, out DataInput<VelocityStandardizer> localAutovelocityStandardizer, out DataInput<VelocityStandardizer> currentVelocityStandardizer)
        {
            RegisterDataFlowProperty(usesCustomLimits = new DataInput<bool>(), true, false);
            RegisterDataFlowProperty(localAutovelocityStandardizer = new DataInput<VelocityStandardizer>(), false, false);
            RegisterDataFlowProperty(currentVelocityStandardizer = new DataInput<VelocityStandardizer>(), false, true);
        }

        private static void ClearVelocityLimits(DataInput<VelocityStandardizer> velocityStandardizer)
        {
            velocityStandardizer.Value = null;
        }

        /// <summary>
        /// Only the validity check uses min_ref_v, because the stored lower bound is recomputed
        /// from the clamped upper bound. Example: with no species, 719.4 and 940.8 are stored
        /// unchanged, since 940.8 / 0.9408 × 0.7194 ≈ 719.4. A non-positive or reversed pair stores
        /// null.
        /// </summary>
        private void SetVelocityLimits(DataInput<VelocityStandardizer> velocityStandardizer, double min_ref_v, double max_ref_v)
        {
            if (min_ref_v > 0 && max_ref_v > 0 && min_ref_v < max_ref_v)
            {
                var clamped_max_ref_v = Clamp(max_ref_v);
                var clamped_min_ref_v = GetMinRefVelocityLimit(clamped_max_ref_v);
                velocityStandardizer.Value = new VelocityStandardizer(clamped_min_ref_v, clamped_max_ref_v);
            }
            else
            {
                ClearVelocityLimits(velocityStandardizer);
            }
        }

        internal static bool HasValue(IDataProvider<VelocityStandardizer> velocityStandardizer)
        {
            return velocityStandardizer.IsValid && velocityStandardizer.Value != null;
        }

        /// <summary>
        /// Example: an auto value of 1000 gives raw bounds of about 719.4 and 940.8, and the local
        /// auto and current standardizers receive the same pair. An invalid graph link clears both.
        /// </summary>
        public void UseAutoVelocityLimits()
        {
            HasCustomLimits = false;

            if (VelocityGraph.IsValid)
            {
                var max_ref_v = ReferenceVelocities.CalculateAutoReferenceVelocities(VelocityGraph.Value.Regular);

                var min_ref_v_raw = max_ref_v * MinRefVelocityMultiplier;
                var max_ref_v_raw = max_ref_v * MaxRefVelocityMultiplier;

                SetVelocityLimits(_localAutovelocityStandardizer, min_ref_v_raw, max_ref_v_raw);
                SetVelocityLimits(_currentVelocityStandardizer, min_ref_v_raw, max_ref_v_raw);
            }
            else
            {
                ClearVelocityLimits(_localAutovelocityStandardizer);
                ClearVelocityLimits(_currentVelocityStandardizer);
            }
        }

        /// <summary>
        /// Together these keep a fixed lower-to-upper ratio of about 0.7647, which
        /// GetMinRefVelocityLimit applies on its own.
        /// </summary>
        const double MinRefVelocityMultiplier = 0.7194174757281555;
        const double MaxRefVelocityMultiplier = 0.9407766990291263;

        /// <summary>
        /// The lower bound is computed before the mode changes, so an invalid maximum throws with
        /// the mode and limits untouched. SetVelocityLimits may still clamp the bound afterwards.
        /// </summary>
        public void UseCustomVelocityLimits(double max_ref_v)
        {
            var min_ref_v = GetMinRefVelocityLimit(max_ref_v);
            HasCustomLimits = true;
            SetVelocityLimits(_currentVelocityStandardizer, min_ref_v, max_ref_v);
        }

        /// <summary>
        /// Rejects NaN, infinities, zero and negatives. Example: 940.8 / 0.9408 × 0.7194 ≈ 719.4.
        /// </summary>
        public static double GetMinRefVelocityLimit(double max_ref_v)
        {
            if (double.IsNaN(max_ref_v) || double.IsInfinity(max_ref_v) || max_ref_v <= 0)
                throw new System.ArgumentException(System.FormattableString.Invariant($"Invalid max. ref velocity: {max_ref_v}!"));

            return max_ref_v / MaxRefVelocityMultiplier * MinRefVelocityMultiplier;
        }

        /// <summary>
        /// Walks up the parent chain to the nearest TreeContent ancestor, or returns null at the
        /// root.
        /// </summary>
        private TreeContent TreeContent
        {
            get
            {
                Content content = Parent;
                while (content != null)
                {
                    if (content is TreeContent)
                        return (TreeContent)content;

                    content = content.Parent;
                }

                return null;
            }
        }

        public IDataLink<TaxonomyNode> TreeSpecies { get; private set; }

        /// <summary>
        /// Limits the upper bound to 80–110% of the species' radial reference velocity. Example:
        /// with 5000, an input of 6000 becomes 5500 and 3000 becomes 4000. Without a species the
        /// input is returned unchanged.
        /// </summary>
        private double Clamp(double max_ref_v)
        {
            var (min, max) = GetMinMaxRefVelocityMps();
            if (min == null || max == null)
                return max_ref_v;

            return System.Math.Max(min.Value, System.Math.Min(max.Value, max_ref_v));
        }

        /// <summary>
        /// Nullable arithmetic makes both bounds null when no valid species is linked.
        /// </summary>
        public (double? min_ref_vmps, double? max_ref_vmps) GetMinMaxRefVelocityMps()
        {
            var ref_v = GetCurrentRadialReferenceVelocityMps();
            var min = 0.800 * ref_v;
            var max = 1.100 * ref_v;

            return (min, max);
        }

        private double? GetCurrentRadialReferenceVelocityMps()
        {
            var current_species = TreeSpecies?.IsValid == true ? TreeSpecies.Value : null;
            if (current_species == null)
                return null;
            return current_species.RadialReferenceVelocity;
        }
        #endregion

        #region Velocity values & converters
        /// <summary>
        /// Gets the current average v(par, ort) map.
        /// </summary>
        public IDataLink<BlindMatrices> VelocityGraph { get; private set; }
        #endregion

        #region Serialization

        public override ISettingNode SerializedState
        {
            get
            {
                SettingObject ownState = new SettingObject();

                // Custom mode is written only together with a stored upper bound, so custom mode
                // without limits is saved as auto.
                var usingCustomLimits = HasCustomLimits && HasValue(_currentVelocityStandardizer);
                ownState.AddValue(SettingNames.UsingCustomValues).Write(usingCustomLimits);
                if (usingCustomLimits)
                {
                    ownState.AddValue(SettingNames.MaxRefVelocity).Write(CurrentVelocityStandardizer.Value.HighBound);
                }

                return ownState;
            }
            set
            {
                // A null state keeps the current limits. A saved upper bound goes through
                // UseCustomVelocityLimits, so it is clamped against the species linked at load
                // time, and an invalid number throws.
                if (value == null)
                    return;

                Ensure.IsTrue(value.IsObject, "value.IsObject");

                SettingObject ownState = (SettingObject)value;

                var usingCustomLimits = ownState.GetValue(SettingNames.UsingCustomValues).ReadBoolean();
                if (usingCustomLimits)
                {
                    var max_ref_velocity = ownState.GetValue(SettingNames.MaxRefVelocity).ReadDouble();
                    UseCustomVelocityLimits(max_ref_velocity);
                }
                else
                {
                    UseAutoVelocityLimits();
                }
            }
        }

        private struct SettingNames
        {
            public const string UsingCustomValues = "UsingCustomValues";
            public const string MaxRefVelocity = "MaxRefVelocity";
        }

        #endregion
    }
}
