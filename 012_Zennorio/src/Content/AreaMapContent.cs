/*
 * Derives an area map and area figures from a velocity map through a chain of stages that
 * recompute on change events. The first two stages turn linked inputs into a velocity limit and a
 * penetration-depth correction factor. The area-map stage combines those with the velocity map and
 * a map-to-plane homography to produce the area map, the total and decayed areas, their ratio,
 * frontiers and a corrected homography. The inertia stage then reads the area map and the
 * corrected homography. Each stage writes NaN, null or zero into its outputs when any input is
 * invalid, and no handler is attached before OnDataLinksConnected runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.DataFlow;
using Zennorio.Model.Math;
using Zennorio.Model;
using static Zennorio.Model.OuterExtSensorPositions;

namespace Zennorio.Content
{

	public class AreaMapContent : Content {
		#region DataFlow


		#region Inputs
		/// <summary>
		/// Internal results published read-only as VelocityLimit and PDCorrectionFactor; only the
		/// Update methods assign them.
		/// </summary>
		private DataInput<double> velo_limit;
		private DataInput<double> pd_correction_factor;
		#endregion

		#region Intermediates & Outputs
		/// <summary>
		/// Outputs of UpdateAreaMap and UpdateInertia, published through the read-only provider
		/// properties further down.
		/// </summary>
		private DataInput<IMatrix> area_map;
		private DataInput<double> total_area;
		private DataInput<double> decayed_area;
		private DataInput<double> decayed_area_ratio;
		private DataInput<IList<Vector2D>> frontiers;
		private DataInput<IMatrix> map2plane_corrected;
		private DataInput<Vector2D> inertia_center;
		private DataInput<double> inertia_xx;
		private DataInput<double> inertia_yy;
		private DataInput<double> inertia_xy;
		#endregion
		#endregion

		/// <summary>
		/// Every link and input is registered as non-persistent. The links get their providers from
		/// outside, and no calculation runs until OnDataLinksConnected.
		/// </summary>
		public AreaMapContent(AreaMapContentType type) : base(type) {
			RegisterDataFlowProperty(VelocityStandardizer = new DataLink<VelocityStandardizer>(), isPersistant: false, autoUpdate: false);
			RegisterDataFlowProperty(RelativeVelocityLimit = new DataLink<double>(), isPersistant: false, autoUpdate: false);
			// autoUpdate is true for most derived values; velocity links,
			// decayed_area_ratio and inertia_center are registered with false.
			RegisterDataFlowProperty(velo_limit = new DataInput<double>() { Validator = Validators.Double.Positive }, isPersistant: false, autoUpdate: true);
			RegisterDataFlowProperty(PlaneCoordinates = new DataLink<IList<LayoutValue<Vector2D>>>(), isPersistant: false, autoUpdate: false);
			RegisterDataFlowProperty(PenetrationDepth = new DataLink<double>(), isPersistant: false, autoUpdate: false);
			RegisterDataFlowProperty(BarkThickness = new DataLink<double>(), isPersistant: false, autoUpdate: false);
			RegisterDataFlowProperty(pd_correction_factor = new DataInput<double>() { Validator = Validators.Double.Positive }, isPersistant: false, autoUpdate: true);
			RegisterDataFlowProperty(VelocityMap = new DataLink<IMatrix>(), isPersistant: false, autoUpdate: false);
			RegisterDataFlowProperty(Map2PlaneHomography = new DataLink<IMatrix>(), isPersistant: false, autoUpdate: false);
			RegisterDataFlowProperty(area_map = new DataInput<IMatrix>(), isPersistant: false, autoUpdate: true);
			RegisterDataFlowProperty(total_area = new DataInput<double>() { Validator = Validators.Double.Positive }, isPersistant: false, autoUpdate: true);
			RegisterDataFlowProperty(decayed_area = new DataInput<double>() { Validator = Validators.Double.NonNegative }, isPersistant: false, autoUpdate: true);
			RegisterDataFlowProperty(decayed_area_ratio = new DataInput<double>() { Validator = Validators.Double.NonNegative }, isPersistant: false, autoUpdate: false);
			RegisterDataFlowProperty(frontiers = new DataInput<IList<Vector2D>>(), isPersistant: false, autoUpdate: true);
			RegisterDataFlowProperty(map2plane_corrected = new DataInput<IMatrix>(), isPersistant: false, autoUpdate: true);
			RegisterDataFlowProperty(inertia_center = new DataInput<Vector2D>(), isPersistant: false, autoUpdate: false);
			RegisterDataFlowProperty(inertia_xx = new DataInput<double>() { Validator = Validators.Double.Regular }, isPersistant: false, autoUpdate: true);
			RegisterDataFlowProperty(inertia_yy = new DataInput<double>() { Validator = Validators.Double.Regular }, isPersistant: false, autoUpdate: true);
			RegisterDataFlowProperty(inertia_xy = new DataInput<double>() { Validator = Validators.Double.Regular }, isPersistant: false, autoUpdate: true);
		}

		#region DataFlow

		/// <summary>
		/// Each subscription is followed by RaiseChanged, so the stage runs at once with whatever
		/// is already connected. Handlers also go on this content's own providers (VelocityLimit,
		/// PDCorrectionFactor, AreaMap and Map2PlaneCorrectedHomography), so a change to one of
		/// them re-runs the next stage. As a result, the area-map and inertia stages can run
		/// several times while this method executes.
		/// </summary>
		protected override void OnDataLinksConnected() {
			VelocityStandardizer.Changed += OnVelocityLimitDepsChanged;
			VelocityStandardizer.RaiseChanged();
			RelativeVelocityLimit.Changed += OnVelocityLimitDepsChanged;
			RelativeVelocityLimit.RaiseChanged();
			VelocityLimit.Changed += OnAreaMapDepsCahnged;
			VelocityLimit.RaiseChanged();
			PlaneCoordinates.Changed += OnPDCorrectionFactorDepsChanged;
			PlaneCoordinates.RaiseChanged();
			PenetrationDepth.Changed += OnPDCorrectionFactorDepsChanged;
			PenetrationDepth.RaiseChanged();
			BarkThickness.Changed += OnPDCorrectionFactorDepsChanged;
			BarkThickness.RaiseChanged();
			PDCorrectionFactor.Changed += OnAreaMapDepsCahnged;
			PDCorrectionFactor.RaiseChanged();
			VelocityMap.Changed += OnAreaMapDepsCahnged;
			VelocityMap.RaiseChanged();
			Map2PlaneHomography.Changed += OnAreaMapDepsCahnged;
			Map2PlaneHomography.RaiseChanged();
			AreaMap.Changed += OnInertiaDepsChanged;
			AreaMap.RaiseChanged();
			Map2PlaneCorrectedHomography.Changed += OnInertiaDepsChanged;
			Map2PlaneCorrectedHomography.RaiseChanged();
		}

		#region VelocityLimit
		private void OnVelocityLimitDepsChanged(object sender, EventArgs e) {
			UpdateVelocityLimit();
		}

		private void UpdateVelocityLimit() {
			if (VelocityStandardizer.IsValid && RelativeVelocityLimit.IsValid) {
				// Linear interpolation between the standardizer's bounds: LowBound 1000, HighBound
				// 3000 and relative 0.5 give 1000 + 2000 * 0.5 = 2000. The type's default provider
				// keeps the relative value in 0..1, which keeps the limit between the bounds.
				velo_limit.Value = VelocityStandardizer.Value.LowBound + (VelocityStandardizer.Value.HighBound - VelocityStandardizer.Value.LowBound) * RelativeVelocityLimit.Value;
			}
			else {
				// NaN does not pass the Positive validator set on velo_limit.
				velo_limit.Value = Double.NaN;
			}
		}
		#endregion


		#region PDCorrectionFactor
		private void OnPDCorrectionFactorDepsChanged(object sender, EventArgs e) {
			UpdatePDCorrectionFactor();
		}

		private void UpdatePDCorrectionFactor() {
			if (PlaneCoordinates.IsValid && PenetrationDepth.IsValid && BarkThickness.IsValid) {
				// The layout wrappers are stripped to plain points, and the depth passed is the
				// penetration depth minus the bark thickness, e.g. 30 - 2 = 28.
				pd_correction_factor.Value = StaticalAnalysis.CalculatePDCorrectionFactor(PlaneCoordinates.Value.Select(lv => lv.Value).ToList(), PenetrationDepth.Value - BarkThickness.Value);
			}
			else {
				// Zero does not pass the Positive validator set on pd_correction_factor.
				pd_correction_factor.Value = 0;
			}
		}
        #endregion



        #region AreaMap
        private void OnAreaMapDepsCahnged(object sender, EventArgs e) {
			UpdateAreaMap();
		}

		private void UpdateAreaMap() {
			// All four inputs must be valid; otherwise the else branch clears every output of this
			// stage.
			if (PDCorrectionFactor.IsValid && VelocityMap.IsValid && VelocityLimit.IsValid && Map2PlaneHomography.IsValid) {

				// The homography's scale is divided by 100 before use, and the two counts come
				// back without the correction factor applied.
				StaticalAnalysis.AreaMap(VelocityMap.Value, VelocityLimit.Value, Map2PlaneHomography.Value.ScaleFromTransformation() / 100.0, out IMatrix mtx_t, out double count, out double count_red);
				area_map.Value = mtx_t;
				// The correction factor is linear, so areas scale by its square: a count of 400
				// with factor 1.1 gives 400 * 1.21 = 484.
				total_area.Value = (count * PDCorrectionFactor.Value * PDCorrectionFactor.Value);
				decayed_area.Value = (count_red * PDCorrectionFactor.Value * PDCorrectionFactor.Value);
				// Percentage of the total, read back from the two values just assigned: decayed 12
				// of total 48 gives 25.
				decayed_area_ratio.Value = decayed_area.Value / total_area.Value * 100.0;
				// A copy is modified so that the linked homography is left unchanged. Only entries
				// [0,0], [1,1], [0,2] and [1,2] are multiplied by the factor; the other entries
				// keep their values.
				IMatrix tr_corr = Map2PlaneHomography.Value.Copy();
				tr_corr[0, 0] *= PDCorrectionFactor.Value;
				tr_corr[1, 1] *= PDCorrectionFactor.Value;
				tr_corr[0, 2] *= PDCorrectionFactor.Value;
				tr_corr[1, 2] *= PDCorrectionFactor.Value;
				map2plane_corrected.Value = tr_corr.AsReadOnly();
				// Reads AreaMap, which is the area_map value assigned above, so this line must
				// stay after that assignment.
				frontiers.Value = StaticalAnalysis.FrontierOfArea(AreaMap.Value);
			}
			else {
				// Null and NaN replace the previous results, so no stale figures remain while
				// inputs are invalid.
				area_map.Value = null;
				total_area.Value = double.NaN;
				decayed_area.Value = double.NaN;
				decayed_area_ratio.Value = double.NaN;
				map2plane_corrected.Value = null;
				frontiers.Value = null;
			}
		}
		#endregion


		#region Inertia
		private void OnInertiaDepsChanged(object sender, EventArgs e) {
			UpdateInertia();
		}

		private void UpdateInertia() {
			if (AreaMap.IsValid && Map2PlaneCorrectedHomography.IsValid) {
				// The out variables shadow the fields of the same names, hence the this.
				// qualifiers below.
				StaticalAnalysis.Inertia(AreaMap.Value, Map2PlaneCorrectedHomography.Value, out Vector2D pos, out double inertia_xx, out double inertia_yy, out double inertia_xy);
				inertia_center.Value = pos;
				this.inertia_xx.Value = inertia_xx;
				this.inertia_yy.Value = inertia_yy;
				this.inertia_xy.Value = inertia_xy;
			}
			else {
				// Vector2D.Null and NaN mark the inertia results as unavailable.
				inertia_center.Value = Vector2D.Null;
				inertia_xx.Value = double.NaN;
				inertia_yy.Value = double.NaN;
				inertia_xy.Value = double.NaN;
			}
		}
		#endregion

		#region Inputs
		/// <summary>
		/// The links are created once in the constructor, and only their providers change later.
		/// VelocityLimit and PDCorrectionFactor are computed here rather than linked.
		/// </summary>
		public IDataLink<VelocityStandardizer> VelocityStandardizer { get; private set; }
		public IDataLink<double> RelativeVelocityLimit { get; private set; }
		public IDataProvider<double> VelocityLimit => velo_limit;
		public IDataLink<IList<LayoutValue<Vector2D>>> PlaneCoordinates { get; private set; }
		public IDataLink<double> PenetrationDepth { get; private set; }
		public IDataLink<double> BarkThickness { get; private set; }
		public IDataProvider<double> PDCorrectionFactor => pd_correction_factor;
		public IDataLink<IMatrix> VelocityMap { get; private set; }
		public IDataLink<IMatrix> Map2PlaneHomography { get; private set; }
		#endregion

		#region Intermediates & Outputs
		public IDataProvider<IMatrix> AreaMap => area_map;
		public IDataProvider<double> TotalArea => total_area;
		public IDataProvider<double> DecayedArea => decayed_area;
		public IDataProvider<double> DecayedAreaRatio => decayed_area_ratio;
		public IDataProvider<IList<Vector2D>> Frontiers => frontiers;
		public IDataProvider<IMatrix> Map2PlaneCorrectedHomography => map2plane_corrected;
		public IDataProvider<Vector2D> InertiaCenter => inertia_center;
		public IDataProvider<double> InertiaXX => inertia_xx;
		public IDataProvider<double> InertiaYY => inertia_yy;
		public IDataProvider<double> InertiaXY => inertia_xy;
		#endregion

		#endregion

		/// <summary>
		/// Nothing is saved or restored: the getter returns a new empty SettingObject and the
		/// setter does not use the assigned value.
		/// </summary>
		public override ISettingNode SerializedState {
			get {
				return new SettingObject();
			}
			set {
				
			}
		}
	}

}
