/*
 * Holds the tree-level state of a project: the selected species, the material values taken from
 * it, a minimum raw line velocity, three GPS locations and the child layers kept in height order.
 * A species change copies the species values into the derived inputs, re-applies the line velocity
 * (which the species may override) and recomputes A. A also depends on project options and sensor
 * positions, whose handlers are attached only once the data links connect. Layer children are
 * inserted by plane height, re-sorted when their plane moves, and each layer change asks the
 * layers to refresh their height-above data. SerializedState converts all of this to and from
 * settings, including legacy species entries.
 */
using Zennorio.ArborSonic3D.Utils.Collections;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Notification;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.DataFlow;
using Zennorio.F3DModel;
using Zennorio.F3DModel.Evaluation.EN1991;
using Zennorio.Log;
using Zennorio.Model;
using Zennorio.Model.Math;
using Zennorio.Taxonomy2;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zennorio.Content
{
	public class TreeContent : Content
	{
		/// <summary>
		/// These four derived inputs are written only by TreePropertiesDepsChanged and
		/// On_A_DependenciesChanged and are exposed read-only; they become NaN when no species can
		/// supply them.
		/// </summary>
		private readonly DataInput<double> prop_a;
		private readonly DataInput<double> prop_yield_strength;
		private readonly DataInput<double> prop_drag_factor;
		private readonly DataInput<double> prop_density;

		private readonly DataInput<TaxonomyNode> _treeSpecies;

		/// <summary>
		/// Each member is of type <see cref="LayerContent"/>.
		/// </summary>
		private ObservableListWrapper<LayerContent> layers;

		/// <summary>
		/// Cached plane centre Z per layer, taken on add and on plane change, with 0 for a missing
		/// or invalid plane; LayerPlaneChanged compares against it to decide whether the layer must
		/// move in the list.
		/// </summary>
		private System.Collections.Generic.Dictionary<LayerContent, double> heights;

		public const double DefaultMinLineVelocityInMps = 500;

		private readonly DataInput<MineLineVelocityInfo> minRawLineVelocity;
		/// <summary>
		/// Last value passed to Set_MinRawLineVelocityInMps_FromProject, kept apart from the
		/// published input so that a species change can re-apply it, with or without the species
		/// override.
		/// </summary>
		double rawMinLineVelocity;

		/// <summary>
		/// IsOverride is true when ValueMps came from the species override rather than from the
		/// project value.
		/// </summary>
		public record MineLineVelocityInfo(double ValueMps, bool IsOverride);

		protected internal TreeContent(TreeContentType type)
			: base(type)
		{
			RegisterDataFlowProperty(_treeSpecies = new DataInput<TaxonomyNode>(), true, true);

			RegisterDataFlowProperty(prop_a = new DataInput<double> { Validator = Validators.Double.Regular }, false, false);
			RegisterDataFlowProperty(prop_drag_factor = new DataInput<double> { Validator = Validators.Double.Regular }, false, false);
			RegisterDataFlowProperty(prop_yield_strength = new DataInput<double> { Validator = Validators.Double.Regular }, false, false);
			RegisterDataFlowProperty(prop_density = new DataInput<double> { Validator = Validators.Double.Positive }, false, false);

			// Set_MinRawLineVelocityInMps_FromProject must run after both _treeSpecies and this
			// input are assigned, because it reads the species and writes this input.
			RegisterDataFlowProperty(minRawLineVelocity = new DataInput<MineLineVelocityInfo> { Validator = (MineLineVelocityInfo value) => value is not null && IsValidMinLineVelocity(value.ValueMps) }, true, true);
			Set_MinRawLineVelocityInMps_FromProject(DefaultMinLineVelocityInMps);

			RegisterDataFlowProperty(GPS = new DataInput<ProjectLocations> { Validator = (ProjectLocations location) => location != null }, true, true);

			layers = new ObservableListWrapper<LayerContent>(new List<LayerContent> { });
			Layers.CollectionChanged += OnLayersCollectionChanged;

			heights = new System.Collections.Generic.Dictionary<LayerContent, double>();

			// Both links are only registered here; their Changed handlers are attached in
			// OnDataLinksConnected.
			DataLink<OuterExtSensorPositions> sensorPositions = new DataLink<OuterExtSensorPositions>();
			RegisterDataFlowProperty(SensorPositions = sensorPositions, false, false);
			DataLink<ProjectOptions> projectOptions = new DataLink<ProjectOptions>();
			RegisterDataFlowProperty(ProjectOptions = projectOptions, false, false);
		}

		/// <summary>
		/// Each source is subscribed and then raised once, so the derived values reflect the
		/// current state right after connection. OnProjectOptionsChanged is attached before
		/// On_A_DependenciesChanged, so for one options change the species is cleared before A is
		/// recomputed.
		/// </summary>
		protected override void OnDataLinksConnected()
		{
			TreeSpecies.Changed += TreePropertiesDepsChanged;
			TreeSpecies.RaiseChanged();
			SensorPositions.Changed += On_A_DependenciesChanged;
			SensorPositions.RaiseChanged();
			ProjectOptions.Changed += OnProjectOptionsChanged;
			ProjectOptions.Changed += On_A_DependenciesChanged;
			ProjectOptions.RaiseChanged();
		}

		/// <summary>
		/// With a valid species, drag factor, yield strength and density are copied from the node,
		/// and the stored raw velocity is re-applied so the override tracks the new species;
		/// without one, those three become NaN. A is recomputed in both cases.
		/// </summary>
		private void TreePropertiesDepsChanged(object sender, EventArgs e)
		{
			if (_treeSpecies.IsValid)
			{
				var node = _treeSpecies.Value;
				prop_drag_factor.Value = node.DragFactor_Wessolly;
				prop_yield_strength.Value = node.YieldStrength;
				prop_density.Value = node.GreenWoodDensityKgPerM3;

				if (MinRawLineVelocityInMps.IsValid)
				{
					Set_MinRawLineVelocityInMps_FromProject(rawMinLineVelocity);
				}
			}
			else
			{
				prop_drag_factor.Value = Double.NaN;
				prop_yield_strength.Value = Double.NaN;
				prop_density.Value = Double.NaN;
			}
			On_A_DependenciesChanged(sender, e);
		}

		/// <summary>
		/// Concrete sensors or a rectangle position scheme force A to 1 whatever the species;
		/// otherwise the species A is used, or NaN without a valid species. For example, a
		/// rectangle scheme with any species gives 1, while a non-rectangle scheme with
		/// non-concrete sensors and no species gives NaN.
		/// </summary>
		private void On_A_DependenciesChanged(object sender, EventArgs e)
		{
			bool hasValidTreeSpecies = _treeSpecies.IsValid && _treeSpecies.Value != null;
			var projectOptions = ProjectOptions.IsValid ? ProjectOptions.Value : null;
			bool isConcrete = projectOptions?.Sensors == SensorParameters.Concrete;
			var sensorPositions = SensorPositions.IsConnected ? SensorPositions.Value : null;
			bool isRectangleScheme = sensorPositions?.Scheme == OuterExtPositionScheme.Rectangle;
			if (isConcrete || isRectangleScheme)
			{
				prop_a.Value = 1;
			}
			else if (hasValidTreeSpecies)
			{
				var newValue = _treeSpecies.Value.A; 
				prop_a.Value = newValue;
			}
			else
			{
				prop_a.Value = double.NaN;
			}
		}

		public IDataInput<TaxonomyNode> TreeSpecies => _treeSpecies;

		private void OnProjectOptionsChanged(object sender, EventArgs e)
		{
			if ((ProjectOptions?.IsValid ?? false) && ProjectOptions.Value?.Sensors == SensorParameters.Concrete)
			{
				// forget tree species when selecting concrete sensors
				TreeSpecies.Value = null;
			}
		}

		public IDataProvider<double> A => prop_a;

		public IDataProvider<double> DragFactor => prop_drag_factor;

		public IDataProvider<double> YieldStrength => prop_yield_strength;

		public IDataProvider<double> Density => prop_density;

		/// <summary>
		/// The list is ordered by height (z-coordinate of the layer's centerpoint).
		/// </summary>
		public IObservableReadOnlyList<LayerContent> Layers
		{
			get { return layers; }
		}

		/// <summary>
		/// Any add, remove or move in the list is reported as a tree change and refreshes the
		/// height-above data of the layers.
		/// </summary>
		private void OnLayersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			PropagateTreeChanged(this, EventArgs.Empty);
			OnWeightAboveLayersChanged();
		}

		/// <summary>
		/// The layer is inserted at its height position before its height is cached. heights.Add
		/// throws for a layer that is already a key, so a layer must be removed before it is added
		/// again.
		/// </summary>
		protected override void OnChildAdded(Content child)
		{
			if (child is LayerContent)
			{
				LayerContent lc = (LayerContent)child;
				layers.Insert(OrderedIndexOfNewLayer(lc), lc);
				heights.Add(lc,
					lc.SpatialContent.Value != null
						&& lc.SpatialContent.Value.Plane.IsValid
						? lc.SpatialContent.Value.Plane.Value.Center.Z
						: 0);
				lc.SpatialContent.Changed += LayerPlaneChanged;
				OnLayerContentInstanceChanged(child as LayerContent, true);
			}
			base.OnChildAdded(child);
		}

		/// <summary>
		/// Only a removal without disposal detaches the layer; with dispose set, the list, the
		/// height cache and the handlers are left as they are.
		/// </summary>
		protected override void OnChildRemoved(Content child, bool dispose)
		{
			if (child is LayerContent && !dispose)
			{
				{
					LayerContent lc = (LayerContent)child;
					lc.SpatialContent.Changed -= LayerPlaneChanged;
					layers.Remove(lc);
					heights.Remove(lc);
				}
				OnLayerContentInstanceChanged(child as LayerContent, false);
			}
			base.OnChildRemoved(child, dispose);
		}

		/// <summary>
		/// The list runs from the highest Z downwards. The scan passes entries whose valid Z is
		/// above the new one and stops at the first entry that is lower, equal or has no valid
		/// plane. With Zs [300, 200, 100], a new layer at 150 returns 2, giving [300, 200, 150,
		/// 100]. A layer without a valid plane goes to the end.
		/// </summary>
		private int OrderedIndexOfNewLayer(LayerContent layer)
		{
			if (layer.SpatialContent.Value == null
				|| !layer.SpatialContent.Value.Plane.IsValid)
			{
				return layers.Count;
			}
			for (int i = 0; i != layers.Count; ++i)
			{
				if (layers[i].SpatialContent.Value != null
					&& layers[i].SpatialContent.Value.Plane.IsValid
					&& !(layer.SpatialContent.Value.Plane.Value.Center.Z >= layers[i].SpatialContent.Value.Plane.Value.Center.Z))
				{
					continue;
				}
				return i;
			}
			return layers.Count;
		}

		/// <summary>
		/// Returns the target index for Move, counted in the list without the layer itself, so hits
		/// after old_index are shifted down by one. With Zs [300, 200, 100], index 0 changing to
		/// 150 stops at i = 2 and returns 1, giving [200, 150, 100]; index 2 changing to 250
		/// returns 1, giving [300, 250, 200].
		/// </summary>
		private int OrderedIndexOfLayer(LayerContent layer, int old_index)
		{
			if (layer.SpatialContent.Value == null
				|| !layer.SpatialContent.Value.Plane.IsValid)
			{
				return layers.Count - 1;
			}
			for (int i = 0; i != layers.Count; ++i)
			{
				if (i == old_index)
				{
					continue;
				}

				if (layers[i].SpatialContent.Value != null
					&& layers[i].SpatialContent.Value.Plane.IsValid
					&& !(layer.SpatialContent.Value.Plane.Value.Center.Z >= layers[i].SpatialContent.Value.Plane.Value.Center.Z))
				{
					continue;
				}
				return i <= old_index ? i : i - 1;
			}
			return layers.Count - 1;
		}

		/// <summary>
		/// The sender is the layer's SpatialContent provider, and its Parent is cast to
		/// LayerContent. The heights lookup throws for a layer that was never added, but the
		/// handler is attached only in OnChildAdded. The list is re-sorted only when the cached Z
		/// changes, while height-above data is refreshed on every call.
		/// </summary>
		private void LayerPlaneChanged(object sender, EventArgs e)
		{
			SpatialContent layer = ((IDataProvider<SpatialContent>)sender).Value;
			if (layer == null)
			{
				return;
			}
			LayerContent layerContent = (LayerContent)layer.Parent;
			double new_height
				= layerContent.SpatialContent.Value != null
					&& layerContent.SpatialContent.Value.Plane.IsValid
					? layerContent.SpatialContent.Value.Plane.Value.Center.Z
					: 0;
			if (new_height != heights[layerContent])
			{
				heights[layerContent] = new_height;
				int old_index = layers.IndexOf(layerContent);
				int new_index = OrderedIndexOfLayer(layerContent, old_index);
				if (new_index != old_index)
				{
					layers.Move(old_index, new_index);
				}
			}
			OnWeightAboveLayersChanged();
		}

		/// <summary>
		/// Layers whose GForceForLayerContent is not valid are skipped.
		/// </summary>
		private void OnWeightAboveLayersChanged()
		{
			foreach (LayerContent lc in layers.ToArray)
			{
				if (lc.GForceForLayerContent.IsValid)
				{
					lc.GForceForLayerContent.Value.UpdateHeightDirectlyAbove();
				}
			}
		}

		public override ISettingNode SerializedState
		{
			get
			{
				SettingObject setting = new SettingObject();

				// The legacy entries are written next to the ID; the setter prefers TreeSpeciesId,
				// so it reads them only when no ID is present.
				if (_treeSpecies.IsValid)
				{
					var id = setting.AddValue(SettingNames.TreeSpeciesId);
					id.Write(_treeSpecies.Value.Id);
					Export_TreeSpecies_OldFormat(setting);
				}


				// Loading sets the species before the velocity, so an override that is saved as
				// the default is rebuilt from the loaded species.
				if (MinRawLineVelocityInMps.IsValid)
				{
					var minVel = new SettingValue();
					var value = MinRawLineVelocityInMps.Value;

					minVel.Write(value.IsOverride ? DefaultMinLineVelocityInMps : value.ValueMps); // We save the default, not an override.
					setting.Add(SettingNames.MinRawLineVelocity, minVel);
				}

				SaveGpsTo(setting, GPS.Value?.BatteryBox, "DeviceLocationLatitude", "DeviceLocationLongitude", "DeviceLocationTimestamp");
				SaveGpsTo(setting, GPS.Value?.AndroidGps, "LocationLatitude", "LocationLongitude", "LocationTimestamp");
				SaveGpsTo(setting, GPS.Value?.Map, "UserLocationLatitude", "UserLocationLongitude", "UserLocationTimestamp");

				return setting;
			}
			// A null value leaves the state untouched. The species is looked up by ID first, then
			// by the legacy TaxonomicNode name, then by SpeciesName, and is cleared when none is
			// present. An ID that is not found throws KeyNotFoundException, while the legacy name
			// lookups assign their result without that check.
			set
			{
				if (value != null)
				{
					Ensure.IsTrue( value.IsObject, "value.IsObject" );
					var setting = (SettingObject)value;

					TaxonomyDatabase db = LatestTaxonomy.Database;

					if (setting.ContainsKey(SettingNames.TreeSpeciesId))
					{
						int treeSpeciesId = setting.GetValue(SettingNames.TreeSpeciesId).ReadInt32();
						var node = db.FindNode(treeSpeciesId);
						_treeSpecies.Value = node ?? throw new KeyNotFoundException($"Could not find tree species ID! ({treeSpeciesId})");
					}
					else if (setting.ContainsKey(SettingNames.TaxonomicNode))
					{
						string nodeName = setting.GetObject(SettingNames.TaxonomicNode).GetValue("Name").ReadString();
						var node = db.FindNodeByLegacyName(nodeName);
						_treeSpecies.Value = node;
					}
					else if (setting.ContainsKey(SettingNames.SpeciesName))
					{
						string speciesName = setting.GetValue(SettingNames.SpeciesName).ReadString();
						var node = db.FindNodeByLegacyName(speciesName);
						_treeSpecies.Value = node;
					}
					else
					{
						_treeSpecies.Value = null;
					}

					if (setting.ContainsKey(SettingNames.MinRawLineVelocity))
					{
						double rawVelocity = setting.GetValue(SettingNames.MinRawLineVelocity).ReadDouble();
						Set_MinRawLineVelocityInMps_FromProject(rawVelocity);
					}
					else
					{
						Set_MinRawLineVelocityInMps_FromProject(DefaultMinLineVelocityInMps);
					}

					// A source whose latitude or longitude key is missing or unparsable loads as
					// null.
					var device = LoadGpsFrom(setting, "DeviceLocationLatitude", "DeviceLocationLongitude", "DeviceLocationTimestamp");
					var android = LoadGpsFrom(setting, "LocationLatitude", "LocationLongitude", "LocationTimestamp");
					var map = LoadGpsFrom(setting, "UserLocationLatitude", "UserLocationLongitude", "UserLocationTimestamp");

					GPS.Value = ProjectLocations.From(in device, in android, in map);
				}
			}
		}

		/// <summary>
		/// All four legacy objects are built before any is added. Any exception, such as a depth
		/// above 3 or a failed parent lookup, is logged at debug level and leaves the setting
		/// without legacy entries. YieldStrength70 is 0.7 times the yield strength; for example, 40
		/// gives 28.
		/// </summary>
		private void Export_TreeSpecies_OldFormat(SettingObject setting)
		{
			SettingObject taxonomic_rank;
			SettingObject rank_translation;
			SettingObject taxonomic_node;
			SettingObject node_translation;
			try
			{
				var node = this.TreeSpecies.Value;
				int depth = GetDepth(node);
				string rank;
				switch (depth)
				{
					case 0:
						rank = "ordo";
						break;

					case 1:
						rank = "familia";
						break;

					case 2:
						rank = "genus";
						break;

					case 3:
						rank = "species";
						break;

					default:
						throw new Exception($"Invalid node depth: {depth}!");
				}

				taxonomic_rank = new SettingObject();
				taxonomic_rank.AddValue("Name").Write(rank);

				rank_translation = new SettingObject();
				rank_translation.AddValue("Name").Write(rank);

				taxonomic_node = new SettingObject();
				taxonomic_node.AddValue("Name").Write(node.FirstLatin);
				taxonomic_node.AddValue("Rank").Write(rank);
				taxonomic_node.AddArrayOfObjects("Children");

				var properties = taxonomic_node.AddObject("Properties");
				properties.AddValue("YieldStrength70").Write(node.YieldStrength * 0.7);
				properties.AddValue("A").Write(node.A);
				properties.AddValue("Density").Write(node.GreenWoodDensityKgPerM3);
				properties.AddValue("YieldStrength").Write(node.YieldStrength);
				properties.AddValue("DragFactor_Wessolly").Write(node.DragFactor_Wessolly);

				// Get the name translation for this node
				node_translation = null;
				// NodeTranslation is written only when the current language has a non-empty
				// translation.
				string translatedName = node.GetFirstTranslationOrNull(CsvTranslations.CurrentLanguage);
				if (!string.IsNullOrEmpty(translatedName))
				{
					node_translation = new();
					node_translation.AddValue("Name").Write(node.FirstLatin);
					node_translation.AddValue("Translation").Write(translatedName);
					node_translation.AddArrayOfObjects("Children");
					node_translation.AddObject("Properties");
				}
			}
			catch (Exception ex)
			{
				FLog.Debug("Failed to export legacy tree species data!", ex);
				return;
			}
			setting.Add("TaxonomicRank", taxonomic_rank);
			setting.Add("RankTranslation", rank_translation);
			setting.Add("TaxonomicNode", taxonomic_node);
			if (node_translation != null)
			{
				setting.Add("NodeTranslation", node_translation);
			}
		}

		/// <summary>
		/// Counts parent steps up to the root through the taxonomy database. For example, a node
		/// three parents below the root gives 3. A missing database or parent passes null to the
		/// next call, which throws ArgumentNullException.
		/// </summary>
		private static int GetDepth(TaxonomyNode node)
		{
			if (node == null)
			{
				throw new ArgumentNullException(nameof(node));
			}

			if (node.IsRoot)
			{
				return 0;
			}

			return GetDepth(LatestTaxonomy.Database?.FindNode(node.ParentId)) + 1;
		}

		/// <summary>
		/// Only layers with a valid plane, distances and penetration depth are used, sorted by
		/// ascending Z, which is the reverse of the Layers order. It returns null when no layer
		/// qualifies or when the calculator constructor throws.
		/// </summary>
		public IAreaCalculator GetTrunkAreaCalculator(double crownBottomHeightInMeters)
		{
			var sortedLayers = new List<LayerContent>();
			sortedLayers.AddRange(Layers.Where( l => 
				l.SpatialContent.Value != null
				&& l.SpatialContent.Value.Plane.IsValid
				&& l.SpatialContent.Value.Distances.IsValid
				&& l.SpatialContent.Value.PenetrationDepth.IsValid));
			sortedLayers.Sort((x, y) => x.SpatialContent.Value.Plane.Value.Center.Z.CompareTo(y.SpatialContent.Value.Plane.Value.Center.Z));
			if (sortedLayers.Count == 0)
			{
				return null;
			}
			var relativeHeights = new double[sortedLayers.Count];
			var diameters = new double[sortedLayers.Count];
			for (int i = 0; i < sortedLayers.Count; ++i)
			{
				// Heights and diameters are both divided by 100.
				relativeHeights[i] = sortedLayers[i].SpatialContent.Value.Plane.Value.Center.Z / 100;
				double diameterCm = 0.0;
				IMatrix distances = sortedLayers[i].SpatialContent.Value.Distances.Value.Full;
				// The diameter is the largest entry above the diagonal of the distance matrix plus
				// twice the penetration depth. For example, a largest distance of 30 and a depth
				// of 1.5 give 33, stored as 0.33.
				for (int r = 0; r < distances.RowCount; ++r)
				{
					for (int c = r + 1; c < distances.ColumnCount; ++c)
					{
						if (distances[r, c] > diameterCm)
						{
							diameterCm = distances[r, c];
						}
					}
				}
				diameterCm += sortedLayers[i].SpatialContent.Value.PenetrationDepth.Value * 2;
				diameters[i] = diameterCm / 100;
			}
			try
			{
				return new TrunkAreaCalculator(relativeHeights, diameters, crownBottomHeightInMeters);
			}
			catch
			{
				return null;
			}
		}

		public IDataProvider<MineLineVelocityInfo> MinRawLineVelocityInMps => minRawLineVelocity;

		/// <summary>
		/// Zero is accepted; NaN, infinities and negative values are rejected.
		/// </summary>
		private static bool IsValidMinLineVelocity(double value)
		{
			return !(Double.IsNaN(value) || Double.IsInfinity(value) || value < 0);
		}

		/// <summary>
		/// Invalid input falls back to the default before being stored. The published value is the
		/// species override when one applies, flagged as an override. For example, -1 becomes 500
		/// and is published as (500, false), or as (50, true) when the override applies.
		/// </summary>
		public void Set_MinRawLineVelocityInMps_FromProject(double value)
		{
			if (!IsValidMinLineVelocity(value))
			{
				value = DefaultMinLineVelocityInMps;
			}
			rawMinLineVelocity = value;
			{
				double? overridenValue = GetCurrentMinLineVelocityMpsOverride();
				minRawLineVelocity.Value = new(overridenValue ?? value, overridenValue.HasValue);
			}
		}

		/// <summary>
		/// Walks from the selected node through GetParent until it reaches null, returning 50 if
		/// the node or any ancestor has ID 130, and null otherwise or when no species is selected.
		/// </summary>
		private double? GetCurrentMinLineVelocityMpsOverride()
		{
			if (!(TreeSpecies?.IsValid ?? false))
			{
				return null;
			}
			TaxonomyNode node = TreeSpecies.Value;
			if (node is null)
			{
				return null;
			}

			var db = LatestTaxonomy.Database;

			TaxonomyNode current = node;
			while (current is not null)
			{
				if (current.Id == 130)
				{
					return 50;
				}
				current = db.GetParent(current);
			}
			return null;
		}

		public DataInput<ProjectLocations> GPS { get; }

		/// <summary>
		/// A null source writes nothing. Latitude and longitude are written as round-trip strings,
		/// and the timestamp is written only when it differs from NoTimestamp.
		/// </summary>
		private static void SaveGpsTo(SettingObject setting, ProjectLocations.TimestampedGpsCoord? tgps, string latitudeName, string longitudeName, string timestampName)
		{
			if (tgps is null)
			{
				return;
			}

			tgps.Value.Gps.ToRoundTrip(out string latitude, out string longitude);

			var value = new SettingValue();
			value.Write(latitude);
			setting.Add(latitudeName, value);
			value = new SettingValue();
			value.Write(longitude);
			setting.Add(longitudeName, value);

			if (tgps.Value.Timestamp != ProjectLocations.TimestampedGpsCoord.NoTimestamp)
			{
				value = new SettingValue();
				value.Write(ProjectUtils.ToString(tgps.Value.Timestamp));
				setting.Add(timestampName, value);
			}
		}

		/// <summary>
		/// Both coordinate keys must be present and parse together. A missing or unparsable
		/// timestamp does not reject the point; it is loaded through FromLegacyFormat instead.
		/// </summary>
		private static ProjectLocations.TimestampedGpsCoord? LoadGpsFrom(
			SettingObject setting, string latitudeName, string longitudeName, string timestampName)
		{
			if (!setting.ContainsKey(latitudeName) || !setting.ContainsKey(longitudeName))
			{
				return null;
			}

			string latitude = setting.GetValue(latitudeName).ReadString();
			string longitude = setting.GetValue(longitudeName).ReadString();
			if (!GpsCoordinate.TryParseRoundTrip(latitude, longitude, out GpsCoordinate gps))
			{
				return null;
			}

			DateTime? timestamp = null;
			if (setting.ContainsKey(timestampName)
				&& ProjectUtils.TryParseDateTime(setting.GetValue(timestampName).ReadString(), out DateTime dateTime))
			{
				timestamp = dateTime;
			}

			if (timestamp.HasValue)
			{
				DateTime timestampValue = timestamp.Value;
				return new ProjectLocations.TimestampedGpsCoord(in gps, in timestampValue);
			}

			return ProjectLocations.TimestampedGpsCoord.FromLegacyFormat(gps);
		}

		public IDataLink<ProjectOptions> ProjectOptions { get; }

		public IDataLink<OuterExtSensorPositions> SensorPositions { get; }

		/// <summary>
		/// TaxonomicNode matches the literal key written by Export_TreeSpecies_OldFormat, which is
		/// the key the setter reads as the legacy species.
		/// </summary>
		private struct SettingNames
		{
			internal const string SpeciesName = "SpeciesName";
			internal const string TaxonomicNode = "TaxonomicNode";
			internal const string TreeSpeciesId = "TreeSpeciesId";

			internal const string MinRawLineVelocity = "MinRawLineVelocityInMps";
		}

		/// <summary>
		/// The TrunkChanged subscription is added on layer add and removed on layer removal, so
		/// each live layer has one handler.
		/// </summary>
		private void OnLayerContentInstanceChanged(LayerContent layerContent, bool added)
		{
			if (layerContent == null)
			{
				return;
			}
			if (added)
			{
				layerContent.TrunkChanged += LayerContent_TrunkChanged;
			}
			else
			{
				layerContent.TrunkChanged -= LayerContent_TrunkChanged;
			}
		}

		/// <summary>
		/// Ignored after disposal; otherwise the wind model of the first CrownContent child, if
		/// there is one, is recalculated.
		/// </summary>
		private void LayerContent_TrunkChanged(LayerContent layerContent)
		{
			if (IsDisposed)
			{
				return;
			}
			Children.OfType<CrownContent>().FirstOrDefault()?.ReCalculateWindModel();
		}
	}
}
