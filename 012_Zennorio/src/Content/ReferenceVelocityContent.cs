/*
 * Keeps low and high reference-velocity bounds for a content node, held in a VelocityStandardizer.
 * The bounds are either derived automatically from the velocity graph or set as a custom maximum.
 * Three data inputs publish whether custom limits are active, the automatic limits and the current
 * limits. Three data links (velocity graph, tree species, unlock flag) trigger recomputation once
 * they are connected. Every path ends in SetVelocityLimits, which validates the bounds, may clamp
 * the maximum to a sensor- or species-dependent range, and derives the minimum from the maximum by
 * a fixed ratio.
 */
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.DataFlow;
using Zennorio.Model;
using Zennorio.F3DModel;
using System;
using Zennorio.Taxonomy2;
using System.Runtime.CompilerServices;
using System.Linq;

namespace Zennorio.Content {
	public class ReferenceVelocityContent : Content {
		/// <summary>
		/// Published through UsesCustomVelocityLimits; set to true by either
		/// UseCustomVelocityLimits method and to false by UseAutoVelocityLimits.
		/// </summary>
		private readonly DataInput<bool> _usesCustomLimits;
		/// <summary>
		/// Written only by UseAutoVelocityLimits, so it keeps the last automatic result while
		/// custom limits are active.
		/// </summary>
		private readonly DataInput<VelocityStandardizer> _localAutovelocityStandardizer;
		private readonly DataInput<VelocityStandardizer> _currentVelocityStandardizer;

		/// <summary>
		/// These multipliers scale the automatic reference velocity into the low and high bounds.
		/// Their ratio, about 0.7647, is also how GetMinRefVelocityLimit derives a minimum from a
		/// maximum.
		/// </summary>
		private const double MinRefVelocityMultiplier = 0.7194174757281555;
		private const double MaxRefVelocityMultiplier = 0.9407766990291263;

		protected internal ReferenceVelocityContent(ReferenceVelocityContentType type)
			: base(type)
		{
			// The fields are readonly, so they are assigned through ref parameters while the
			// constructor runs.
			InitVelocityLimits(ref _usesCustomLimits, ref _localAutovelocityStandardizer, ref _currentVelocityStandardizer);

			var velocityGraph = new DataLink<BlindMatrices>();
			this.VelocityGraph = velocityGraph;
			RegisterDataFlowProperty(velocityGraph, false, false);

			var treeSpecies = new DataLink<TaxonomyNode>();
			this.TreeSpecies = treeSpecies;
			RegisterDataFlowProperty(treeSpecies, false, false);

			var unlockVelocityLimits = new DataLink<bool>();
			this.UnlockVelocityLimits = unlockVelocityLimits;
			RegisterDataFlowProperty(unlockVelocityLimits, false, false);
		}

		/// <summary>
		/// Each handler is attached and then raised once, so the limits match the newly connected
		/// values immediately.
		/// </summary>
		protected override void OnDataLinksConnected() {
			this.VelocityGraph.Changed += (s, e) => {
				if (!this.HasCustomLimits)
					this.UseAutoVelocityLimits();
			};
			this.VelocityGraph.RaiseChanged();

			// UseAutoVelocityLimits clears the flag, so the rest of the handler runs only when
			// custom limits were already active. It then reapplies the current bounds so clamping
			// follows the new species, keeping only the maximum unless the debug unlock is on.
			this.TreeSpecies.Changed += (s, e) => {
				if (!this.HasCustomLimits)
					this.UseAutoVelocityLimits();
				if (!this.HasCustomLimits) return;
				if (HasValue(this._currentVelocityStandardizer)) {
					if (!(DebugAppSettings.UnlockVelocityLimits.Value)) {
						this.UseCustomVelocityLimits(this._currentVelocityStandardizer.Value.HighBound);
						return;
					}

					this.UseCustomVelocityLimits_DebugUnlockedLimits(this._currentVelocityStandardizer.Value.LowBound, this._currentVelocityStandardizer.Value.HighBound);
				}
			};
			this.TreeSpecies.RaiseChanged();

			// Toggling the unlock link reuses the tree-species handler to recompute the limits.
			this.UnlockVelocityLimits.Changed += (s, e) => this.TreeSpecies.RaiseChanged();
		}

		public IDataProvider<bool> UsesCustomVelocityLimits => _usesCustomLimits;

		private bool HasCustomLimits {
			get => _usesCustomLimits.Value;
			set  => _usesCustomLimits.Value = value;
		}

		public IDataProvider<VelocityStandardizer> LocalAutoVelocityStandardizer => _localAutovelocityStandardizer;

		public IDataProvider<VelocityStandardizer> CurrentVelocityStandardizer => _currentVelocityStandardizer;

		private void InitVelocityLimits(ref DataInput<bool> usesCustomLimits, ref DataInput<VelocityStandardizer> localAutovelocityStandardizer, ref DataInput<VelocityStandardizer> currentVelocityStandardizer) {
			usesCustomLimits = new DataInput<bool>();
			RegisterDataFlowProperty(usesCustomLimits, true, false);
			localAutovelocityStandardizer = new DataInput<VelocityStandardizer>();
			RegisterDataFlowProperty(localAutovelocityStandardizer, false, false);
			currentVelocityStandardizer = new DataInput<VelocityStandardizer>();
			RegisterDataFlowProperty(currentVelocityStandardizer, false, true);
		}

		private static void ClearVelocityLimits(DataInput<VelocityStandardizer> velocityStandardizer) {
			velocityStandardizer.Value = null;
		}

		/// <summary>
		/// Example of the repair below: with the debug unlock on and min 5, max 5, min becomes
		/// Max(1, 4) = 4 and max stays 5, so the pair passes the validity check.
		/// </summary>
		private void SetVelocityLimits(DataInput<VelocityStandardizer> velocityStandardizer, double min_ref_v, double max_ref_v, ProjectOptions fallbackProjectOptions = null) {
			if (DebugAppSettings.UnlockVelocityLimits.Value && min_ref_v >= max_ref_v) {
				min_ref_v = Math.Max(1d, max_ref_v - 1);
				max_ref_v = Math.Max(min_ref_v + 1, max_ref_v);
			}

			// Non-positive or inverted bounds clear the limits instead of storing them.
			if (min_ref_v <= 0 || max_ref_v <= 0 || min_ref_v >= max_ref_v) {
				ClearVelocityLimits(velocityStandardizer);
				return;
			}

			// Under the debug unlock, custom limits are stored as given, while automatic ones are
			// clamped and get a derived minimum.
			if (DebugAppSettings.UnlockVelocityLimits.Value) {
				if (!this.HasCustomLimits) {
					max_ref_v = Clamp(max_ref_v);
					min_ref_v = GetMinRefVelocityLimit(max_ref_v);
				}

				velocityStandardizer.Value = new VelocityStandardizer(min_ref_v, max_ref_v);
				return;
			}

			// For concrete sensors the caller's maximum is kept unclamped, and the passed minimum
			// is replaced by a derived one.
			if (IsConcreteSensor(fallbackProjectOptions)) {
				double min_default_ref_v = GetMinRefVelocityLimit(max_ref_v);
				velocityStandardizer.Value = new VelocityStandardizer(min_default_ref_v, max_ref_v);
				return;
			}

			// Example: a maximum of 9.408 with a species reference of 5 clamps to 5.5, and the
			// minimum becomes 5.5 × 0.7647 ≈ 4.206.
			double max_clamped = Clamp(max_ref_v);
			double min_clamped = GetMinRefVelocityLimit(max_clamped);
			velocityStandardizer.Value = new VelocityStandardizer(min_clamped, max_clamped);
		}

		private bool IsConcreteSensor(ProjectOptions fallbackProjectOptions = null) {
			// The project is looked up three levels up the parent chain. If it is absent or its
			// options are invalid, the options passed in are used instead, which the setter reads
			// from serialized data.
			var projectContent = (ProjectContent)Parent?.Parent?.Parent;
			var validProjectOptions = projectContent?.ProjectOptions?.IsValid == true ? projectContent.ProjectOptions.Value : null;
			validProjectOptions = validProjectOptions ?? fallbackProjectOptions;
			return validProjectOptions?.Sensors == SensorParameters.Concrete;
		}

		/// <summary>
		/// Checked before HighBound or LowBound is read, since a cleared input holds null.
		/// </summary>
		internal static bool HasValue(IDataProvider<VelocityStandardizer> velocityStandardizer) {
			return velocityStandardizer.IsValid && (velocityStandardizer.Value != null);
		}

		private double? CalculateAutoRefVelocity()
		{
			if (!this.VelocityGraph.IsValid)
				return null;

			return ReferenceVelocities.CalculateAutoReferenceVelocities(this.VelocityGraph.Value.Regular);
		}

		/// <summary>
		/// Example: an automatic reference of 10 gives bounds 7.194 and 9.408 before clamping. Both
		/// the automatic and the current inputs are computed from the same pair.
		/// </summary>
		public void UseAutoVelocityLimits() {
			this.HasCustomLimits = false;

			double? auto_ref_v_opt = CalculateAutoRefVelocity();
			if (auto_ref_v_opt != null) {
				var auto_ref_v = auto_ref_v_opt.Value;
				double min_ref_v = auto_ref_v * ReferenceVelocityContent.MinRefVelocityMultiplier;
				double max_ref_v = auto_ref_v * ReferenceVelocityContent.MaxRefVelocityMultiplier;

				SetVelocityLimits(_localAutovelocityStandardizer, min_ref_v, max_ref_v);
				SetVelocityLimits(_currentVelocityStandardizer, min_ref_v, max_ref_v);
			} else {
				ClearVelocityLimits(_localAutovelocityStandardizer);
				ClearVelocityLimits(_currentVelocityStandardizer);
			}
		}

		public void UseCustomVelocityLimits(double max_ref_v, ProjectOptions fallbackProjectOptions = null) {
			var min_ref_v = GetMinRefVelocityLimit(max_ref_v);
			// The flag is set before SetVelocityLimits because, under the debug unlock, it decides
			// whether the maximum is clamped.
			this.HasCustomLimits = true;
			this.SetVelocityLimits(_currentVelocityStandardizer, min_ref_v, max_ref_v, fallbackProjectOptions);
		}

		public void UseCustomVelocityLimits_DebugUnlockedLimits(double min_ref_v, double max_ref_v, ProjectOptions fallbackProjectOptions = null) {
			this.HasCustomLimits = true;
			this.SetVelocityLimits(_currentVelocityStandardizer, min_ref_v, max_ref_v, fallbackProjectOptions);
		}

		public static double GetMinRefVelocityLimit(double max_ref_v)
		{
			// NaN, infinite and non-positive maxima throw rather than produce a minimum.
			if (double.IsNaN(max_ref_v) || double.IsInfinity(max_ref_v) || max_ref_v <= 0) {
				throw new ArgumentException(FormattableString.Invariant($"Invalid max. ref velocity: {max_ref_v}!"));
			}

			// Example: a maximum of 10 gives 10 / 0.9408 × 0.7194 ≈ 7.647.
			return max_ref_v / ReferenceVelocityContent.MaxRefVelocityMultiplier * ReferenceVelocityContent.MinRefVelocityMultiplier;
		}

		public IDataLink<TaxonomyNode> TreeSpecies { get; private set; }

		private double Clamp(double max_ref_v) {
			var (min_ref_v_mps_opt, max_ref_v_mps_opt) = GetMinMaxRefVelocityMps();
			var (min_ref_v_mps, max_ref_v_mps) = (min_ref_v_mps_opt, max_ref_v_mps_opt);
			// If no range is available, the maximum passes through unchanged.
			if (!min_ref_v_mps.HasValue || !max_ref_v_mps.HasValue) return max_ref_v;

			return Math.Max(min_ref_v_mps.Value, Math.Min(max_ref_v_mps.Value, max_ref_v));
		}

		/// <summary>
		/// Priority: the concrete sensor's fixed range, then 80%–110% of the species radial
		/// reference velocity, then 80%–110% of the automatic maximum. The last yields nulls when
		/// no automatic value exists, because nullable arithmetic propagates null.
		/// </summary>
		public (double? minRefVelocityMps, double? maxRefVelocityMps) GetMinMaxRefVelocityMps() {
			if (IsConcreteSensor()) {
				return (0.1, (double)SensorParameters.Concrete.MaxVelocityMps);
			}

			double? taxonomyRefVelocityMps = GetCurrentRadialReferenceVelocityMpsFromTaxonomy();
			if (taxonomyRefVelocityMps != null) {
				return (0.8 * taxonomyRefVelocityMps, 1.1 * taxonomyRefVelocityMps);
			}

			var autoRefVelocityMps = CalculateAutoRefVelocity() * MaxRefVelocityMultiplier;
			return (0.8 * autoRefVelocityMps, 1.1 * autoRefVelocityMps);
		}

		private double? GetCurrentRadialReferenceVelocityMpsFromTaxonomy() {
			var node = (TreeSpecies?.IsValid ?? false) ? TreeSpecies.Value : null;
			if (node?.HasRadialReferenceVelocity == true) {
				return node.RadialReferenceVelocity;
			}

			return null;
		}

		public IDataLink<BlindMatrices> VelocityGraph { get; private set; }
		public IDataLink<bool> UnlockVelocityLimits { get; private set; }

		public override ISettingNode SerializedState {
			get {
				var obj = new SettingObject();
				// Custom values are written only if a current standardizer exists, so a custom
				// flag with cleared limits is saved as automatic.
				bool usingCustomValues = this.HasCustomLimits && HasValue(this._currentVelocityStandardizer);
				obj.AddValue(SettingNames.UsingCustomValues).Write(usingCustomValues);
				if (usingCustomValues) {
					obj.AddValue(SettingNames.MaxRefVelocity).Write(CurrentVelocityStandardizer.Value.HighBound);
				}
				// The minimum is saved only while the unlock link is true; otherwise loading
				// derives it again from the maximum.
				if (usingCustomValues && UnlockVelocityLimits.Value) {
					obj.AddValue(SettingNames.MinRefVelocity).Write(CurrentVelocityStandardizer.Value.LowBound);
				}
				return obj;
			}
			set {
				if (value == null) {
					return;
				}

				Ensure.IsTrue(value.IsObject, "value.IsObject");
				var src = (SettingObject)value;
				bool usingCustomValues = src.GetValue(SettingNames.UsingCustomValues).ReadBoolean();
				if (!usingCustomValues) {
					this.UseAutoVelocityLimits();
					return;
				}

				ProjectOptions projectOptions = null;
				// Project options read from the serialized tree give IsConcreteSensor a fallback
				// when the live parent chain has no valid options.
				if (TryFindProjectContentData(value, out var projectData)) {
					projectOptions = ProjectContent.LoadProjectOptions(projectData, this.Type.Registry.GetPrefered<IApplicationSettings>());
				}

				// A saved minimum is honoured only if the debug unlock is on at load time;
				// otherwise only the maximum is used.
				if (DebugAppSettings.UnlockVelocityLimits.Value && src.ContainsKey(SettingNames.MinRefVelocity)) {
					double min_ref_v = src.GetValue(SettingNames.MinRefVelocity).ReadDouble();
					double max_ref_v = src.GetValue(SettingNames.MaxRefVelocity).ReadDouble();
					this.UseCustomVelocityLimits_DebugUnlockedLimits(min_ref_v, max_ref_v, projectOptions);
					return;
				}

				double max_ref_v2 = src.GetValue(SettingNames.MaxRefVelocity).ReadDouble();
				this.UseCustomVelocityLimits(max_ref_v2, projectOptions);
			}
		}

		private struct SettingNames
		{
			public const string UsingCustomValues = "UsingCustomValues";
			public const string MinRefVelocity = "MinRefVelocity";
			public const string MaxRefVelocity = "MaxRefVelocity";
		}

		/// <summary>
		/// Walks up from the given node to the first object whose Type matches the project content
		/// type and returns its Data object. It returns false if no such node exists or it has no
		/// Data.
		/// </summary>
		private static bool TryFindProjectContentData(ISettingNode projectContentChildNode, out SettingObject dataObj) {
			dataObj = null;
			ISettingNode current = projectContentChildNode;
			while (current != null) {
				if (!IsSettingObject(current, "Zennorio.Content.ProjectContentType")) {
					current = current.Parent;
					continue;
				}

				return ((SettingObject)current).TryGetObject("Data", out dataObj);
			}

			return false;
		}

		private static bool IsSettingObject(ISettingNode node, string expectedType) {
			if (node == null) {
				return false;
			}

			var obj = node as SettingObject;
			if (obj == null) {
				return false;
			}

			if (!obj.TryGetValue("Type", out var typeValue)) {
				return false;
			}

			// The type comparison is ordinal and case-sensitive, and a non-string Type value
			// counts as no match.
			if (typeValue.ValueType != SettingValueType.String || !string.Equals(typeValue.ReadString(), expectedType, StringComparison.Ordinal)) {
				return false;
			}

			return true;
		}
	}
}
