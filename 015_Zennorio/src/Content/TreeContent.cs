/*
 * Holds the root tree object: the chosen taxonomy species and the properties derived from it, a
 * minimum raw line velocity, project GPS locations, and a list of layer children kept sorted by
 * plane height. Once data links connect, changes to the species, sensor positions or project
 * options recompute drag factor, yield strength, density and the correction factor A. Layer
 * children are tracked as they are added or removed. Their plane changes reorder the list and
 * refresh each layer's weight-above child, and their trunk changes make the crown recompute its
 * wind model. SerializedState saves and restores species, velocity and coordinates, reading three
 * generations of species keys, and GetTrunkAreaCalculator builds a trunk area model from the valid
 * layers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Collections;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Linq;
using Zennorio.ArborSonic3D.Utils.Notification;
using Zennorio.ArborSonic3D.Utils.Shapes;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.DataFlow;
using Zennorio.DataFlow.Collections;
using Zennorio.F3DModel;
using Zennorio.F3DModel.Evaluation.EN1991;
using Zennorio.Log;
using Zennorio.Model;
using Zennorio.Model.F3DModel;
using Zennorio.Model.Math;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Module.Base;
using Zennorio.Taxonomy2;
using MRG.Utils.UI;

namespace Zennorio.Content
{
    /// <summary>
    /// Root.
    /// Children: Crown, Trunk and Layers
    /// </summary>
    public class TreeContent : Content
    {
        /// <summary>
        /// Correction factor exposed as A; only On_A_DependenciesChanged sets it, to 1, to the
        /// species' A value, or to NaN.
        /// </summary>
        private readonly DataInput<double> prop_a;
        /// <summary>
        /// These three are copied from the selected species in TreePropertiesDepsChanged and become
        /// NaN when no valid species is set.
        /// </summary>
        private readonly DataInput<double> prop_yield_strength; // veg
        private readonly DataInput<double> prop_drag_factor;
        private readonly DataInput<double> prop_density; // ro
        /// <summary>
        /// The selected taxonomy node; every derived property above depends on it, and
        /// SerializedState stores its Id.
        /// </summary>
        private readonly DataInput<TaxonomyNode> _treeSpecies;


        /// <summary>
        /// Layer children ordered from highest to lowest plane center Z among layers with a valid
        /// plane; OrderedIndexOfNewLayer shows where layers without one end up.
        /// </summary>
        private ObservableListWrapper<LayerContent> layers;
        /// <summary>
        /// Last recorded plane center Z per layer, or 0 when the plane is missing or invalid;
        /// LayerPlaneChanged compares against it so the list is only reordered when the height
        /// actually moves.
        /// </summary>
        private Dictionary<LayerContent,double> heights;




        protected internal TreeContent(TreeContentType type)
            :
            base(type)
        {
            RegisterDataFlowProperty(_treeSpecies = new DataInput<TaxonomyNode>(), true, true);
            RegisterDataFlowProperty(prop_a = new DataInput<double>() {Validator = Validators.Double.Regular});
            RegisterDataFlowProperty(prop_drag_factor = new DataInput<double>() {Validator = Validators.Double.Regular});
            RegisterDataFlowProperty(prop_yield_strength = new DataInput<double>() {Validator = Validators.Double.Regular});
            RegisterDataFlowProperty(prop_density = new DataInput<double>() {Validator = Validators.Double.Positive});


            RegisterDataFlowProperty(minRawLineVelocity = new DataInput<double>(), true, true);
            // Accepts only finite values of zero or more; the next call relies on this to fall
            // back to the default when a value is rejected.
            minRawLineVelocity.Validator = value => !double.IsNaN(value) && !double.IsInfinity(value) && value >= 0;
            Set_MinRawLineVelocityInMps_FromProject(DefaultMinLineVelocityInMps);

            RegisterDataFlowProperty(GPS = new DataInput<ProjectLocations>(), true, true);
            // A null location fails validation, so GPS is only valid once a ProjectLocations
            // object is assigned.
            GPS.Validator = location => location != null;

            layers = new ObservableListWrapper<LayerContent>(new List<LayerContent>());
            // With this handler, every insert, remove or move in the list notifies the tree and
            // refreshes the weight-above children through OnLayersCollectionChanged.
            Layers.CollectionChanged += OnLayersCollectionChanged;
            heights = new Dictionary<LayerContent, double>();

            // Sensor positions and project options are links filled from elsewhere; their handlers
            // are attached only in OnDataLinksConnected.
            var sensors = new DataLink<OuterExtSensorPositions>();
            SensorPositions = sensors;
            RegisterDataFlowProperty(sensors, true, true);

            var opts = new DataLink<ProjectOptions>();
            ProjectOptions = opts;
            RegisterDataFlowProperty(opts, true, true);
        }






        protected override void OnDataLinksConnected()
        {
            // Each handler is attached and then the event is raised once, so the derived
            // properties are computed from the values present at connection time instead of
            // waiting for the first change.
            TreeSpecies.Changed += TreePropertiesDepsChanged;
            TreeSpecies.RaiseChanged();
            SensorPositions.Changed += On_A_DependenciesChanged;
            SensorPositions.RaiseChanged();
            ProjectOptions.Changed += On_A_DependenciesChanged;
            ProjectOptions.RaiseChanged();
        }

        /// <summary>
        /// Copies drag factor, yield strength and density from the selected species, or sets all
        /// three to NaN when the species input is invalid, then recomputes A because A also depends
        /// on the species.
        /// </summary>
        private void TreePropertiesDepsChanged(object sender, EventArgs e)
        {
            if (_treeSpecies.IsValid)
            {
                var node = _treeSpecies.Value;
                prop_drag_factor.Value = node.DragFactor_Wessolly;
                prop_yield_strength.Value = node.YieldStrength;
                prop_density.Value = node.Density;
            }
            else
            {
                prop_drag_factor.Value = double.NaN;
                prop_yield_strength.Value = double.NaN;
                prop_density.Value = double.NaN;
            }

            On_A_DependenciesChanged(sender, e);
        }

        /// <summary>
        /// Chooses the correction factor A: 1 when the project uses concrete sensors or the sensor
        /// layout scheme is Rectangle, otherwise the species' A when a valid non-null species
        /// exists, otherwise NaN.
        /// </summary>
        private void On_A_DependenciesChanged(object sender, EventArgs e)
        {
            bool node_valid = _treeSpecies.IsValid && _treeSpecies.Value != null;
            bool project_valid = ProjectOptions.IsValid && ProjectOptions.Value?.Sensors == SensorParameters.Concrete;
            // Requires the link to be connected and to hold OuterExtSensorPositions; a null value
            // fails the type pattern and counts as not valid.
            bool sensor_valid = SensorPositions.IsConnected && SensorPositions.Value is
                                    OuterExtSensorPositions positions && positions.Scheme == OuterExtPositionScheme.Rectangle;

            // Checked before the species, so a concrete project with no species still gets A = 1
            // rather than NaN.
            if (project_valid || sensor_valid)
            {
                // For concrete or a rectangular sensor layout the correction factor is 1.
                prop_a.Value = 1;

            }
            else if (node_valid)
            {
                double treeCoef = _treeSpecies.Value.A;
                prop_a.Value = treeCoef;
            }
            else
            {
                prop_a.Value = double.NaN;
            }
        }

        /// <summary>
        /// Exposes the species input itself, so callers set the species through its Value; once
        /// data links are connected, a change reaches TreePropertiesDepsChanged.
        /// </summary>
        public IDataInput<TaxonomyNode> TreeSpecies
        {
            get { return _treeSpecies; }
            
        }
        

        public IDataProvider<double> A { get { return prop_a; } }
        public IDataProvider<double> DragFactor { get { return prop_drag_factor; } }
        public IDataProvider<double> YieldStrength { get { return prop_yield_strength; } }
        public IDataProvider<double> Density { get { return prop_density; } }



        public IObservableReadOnlyList<LayerContent> Layers
        {
            get { return layers; }
        }
        /// <summary>
        /// Runs on every change to the layers list, so the tree notification and the weight-above
        /// refresh both follow any insert, remove or move.
        /// </summary>
        private void OnLayersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            PropagateTreeChanged(this, EventArgs.Empty);
            OnWeightAboveLayersChanged();
        }
        /// <summary>
        /// A LayerContent child is inserted at its height-ordered position, its current height is
        /// recorded, and handlers are attached for its plane and trunk before the base class
        /// processes the child; other child types pass straight to the base.
        /// </summary>
        protected override void OnChildAdded(Content child)
        {
            var layer = child as LayerContent;
            if (layer != null)
            {
                LayerContent layerContent = (LayerContent)child;
                layers.Insert(OrderedIndexOfNewLayer(layerContent), layerContent);
                // The recorded height uses 0 for a missing or invalid plane, the same fallback
                // LayerPlaneChanged uses.
                heights.Add(layerContent, layerContent.SpatialContent.Value is not null && layerContent.SpatialContent.Value.Plane.IsValid ? layerContent.SpatialContent.Value.Plane.Value.Center.Z : 0);
                layerContent.SpatialContent.Changed += LayerPlaneChanged;
                OnLayerContentInstanceChanged(layer, true);
            }
            base.OnChildAdded(child);
        }
        protected override void OnChildRemoved(Content child, bool dispose)
        {
            var layer = child as LayerContent;
            // On any removal, disposing or not, the handlers, the layers list and heights are
            // cleared for the layer.
            if (layer != null)
            {
                LayerContent layerContent = (LayerContent)child;
                // This and the call below detach both handlers, so a removed layer no longer
                // reorders the list or triggers wind recalculation.
                layerContent.SpatialContent.Changed -= LayerPlaneChanged;
                layers.Remove(layerContent);
                heights.Remove(layerContent);
                OnLayerContentInstanceChanged(layer, false);
            }
            base.OnChildRemoved(child, dispose);
        }

        /// <summary>
        /// Returns the slot that keeps the list in descending Z: the first index whose layer has no
        /// valid plane or a Z not above the new one. Example with Z values [300, 150] and a new
        /// 200: index 0 is skipped since 200 &lt; 300, and index 1 is returned since 200 &gt;= 150,
        /// giving [300, 200, 150]. An equal Z goes before the existing layer, and a new layer
        /// without a valid plane goes to the end.
        /// </summary>
        private int OrderedIndexOfNewLayer(LayerContent layer)
        {
            if (layer.SpatialContent.Value is null || !layer.SpatialContent.Value.Plane.IsValid)
            {
                return layers.Count;
            }
            for (int i = 0; i != layers.Count; i++)
            {
                if (layers[i].SpatialContent.Value != null && layers[i].SpatialContent.Value.Plane.IsValid)
                {
                    if (!(layer.SpatialContent.Value.Plane.Value.Center.Z >= layers[i].SpatialContent.Value.Plane.Value.Center.Z))
                    {
                        continue;
                    }
                }
                return i;
            }
            return layers.Count;
        }
        /// <summary>
        /// Same search as OrderedIndexOfNewLayer, for a layer already at old_index: its own slot is
        /// skipped, and a match after old_index is shifted down by one so the result is its index
        /// once it leaves old_index. Example with Z [300 A, 200 B, 150 C] where A drops to 180:
        /// index 1 is passed (180 &lt; 200), index 2 matches (180 &gt;= 150) and becomes 1, giving
        /// [B, A, C]. A layer with no valid plane goes to the last index.
        /// </summary>
        private int OrderedIndexOfLayer(LayerContent layer, int old_index)
        {
            if (layer.SpatialContent.Value is null || !layer.SpatialContent.Value.Plane.IsValid)
            {
                return layers.Count - 1;
            }
            for (int i = 0; i != layers.Count; i++)
            {
                if (i == old_index)
                {
                    continue;
                }
                if (layers[i].SpatialContent.Value != null && layers[i].SpatialContent.Value.Plane.IsValid)
                {
                    if (!(layer.SpatialContent.Value.Plane.Value.Center.Z >= layers[i].SpatialContent.Value.Plane.Value.Center.Z))
                    {
                        continue;
                    }
                }
                return i <= old_index ? i : i - 1;
            }
            return layers.Count - 1;
        }
        /// <summary>
        /// Handles a layer's SpatialContent change: reorders the list only when the plane center Z
        /// differs from the recorded height, then refreshes the weight-above children; a null
        /// SpatialContent returns before either step.
        /// </summary>
        private void LayerPlaneChanged(object sender, EventArgs e)
        {
            SpatialContent spatialContent = ((IDataProvider<SpatialContent>)sender).Value;
            if (spatialContent is null)
            {
                return;
            }

            // The layer is taken as the parent of the spatial content; the cast and the heights
            // lookup below need that parent to be a LayerContent registered in OnChildAdded.
            LayerContent layerContent = (LayerContent)spatialContent.Parent;


            double newZ = layerContent.SpatialContent.Value is not null && layerContent.SpatialContent.Value.Plane.IsValid ?
                layerContent.SpatialContent.Value.Plane.Value.Center.Z : 0;
            if (newZ != heights[layerContent])
            {
                heights[layerContent] = newZ;
                int curr_index = layers.IndexOf(layerContent);
                int new_index = OrderedIndexOfLayer(layerContent, curr_index);
                if (new_index != curr_index)
                {
                    layers.Move(curr_index, new_index);
                }
            }
            OnWeightAboveLayersChanged();
        }

        /// <summary>
        /// Asks each layer's weight-above child, where valid, to recompute the height directly
        /// above it; layers without a valid one are skipped.
        /// </summary>
        private void OnWeightAboveLayersChanged()
        {
            foreach (var layer in layers.ToArray)
            {
                if (layer.WeightAboveLayerContent.IsValid)
                {
                    layer.WeightAboveLayerContent.Value.UpdateHeightDirectlyAbove();
                }
            }
        }

        /// <summary>
        /// Setting keys. SpeciesName is only read, while TaxonomicNode is both written by the
        /// legacy export and read as a fallback.
        /// </summary>
        private struct SettingNames
        {
            // OLD
            internal const string SpeciesName = "SpeciesName";
            internal const string TaxonomicNode = "TaxonomicNode";
            
            // NEW
            internal const string TreeSpeciesId = "TreeSpeciesId";

            internal const string MinRawLineVelocity = "MinRawLineVelocityInMps";

            /// <summary>
            /// The stored text of these keys differs from the constant names; saving and loading
            /// both go through these constants, so changing the text changes which saved keys are
            /// found.
            /// </summary>
            internal const string AndroidLocationLatitude = "LocationLatitude";
            internal const string AndroidLocationLongitude = "LocationLongitude";

            internal const string UserLocationLatitude = "UserLocationLatitude";
            internal const string UserLocationLongitude = "UserLocationLongitude";

            internal const string BatteryBoxLocationLatitude = "DeviceLocationLatitude";
            internal const string BatteryBoxLocationLongitude = "DeviceLocationLongitude";
        }
        public override ISettingNode SerializedState
        {
            get
            {
                // Writes the species Id and the legacy species entries only when a valid species
                // exists, the velocity only when it is valid, and each of the three GPS pairs only
                // when that coordinate is present; a null GPS value writes no coordinates.
                var setting = new SettingObject();
                if (_treeSpecies.IsValid)
                {
                    setting.AddValue(SettingNames.TreeSpeciesId).Write(_treeSpecies.Value.Id);

                    // NOTE: We do this only for backwards compatibility!!!
                    Export_TreeSpecies_OldFormat(setting);
                }

                if (MinRawLineVelocityInMps.IsValid)
                    setting.Add(SettingNames.MinRawLineVelocity, new SettingValue().Mutate(x => x.Write(MinRawLineVelocityInMps.Value)));

                SaveGpsTo(setting, GPS.Value?.BatteryBoxGps, SettingNames.BatteryBoxLocationLatitude, SettingNames.BatteryBoxLocationLongitude);
                SaveGpsTo(setting, GPS.Value?.AndroidGps, SettingNames.AndroidLocationLatitude, SettingNames.AndroidLocationLongitude);
                SaveGpsTo(setting, GPS.Value?.UserGps, SettingNames.UserLocationLatitude, SettingNames.UserLocationLongitude);

                return setting;
            }
            set
            {
                // A null state leaves everything unchanged. Otherwise species, velocity and GPS
                // are all overwritten, and missing keys give a null species, the default velocity
                // and null coordinates.
                if (value != null)
                {
                    Ensure.IsTrue(value.IsObject, Cex.Op(() => value.IsObject));

                    var setting = (SettingObject)value;
                    var database = LatestTaxonomy.Database;
                    
                    // NOTE: We do not need to handle the rank and the rest of taxonomy nodes, because we just need their Id
                    if (setting.ContainsKey(SettingNames.TreeSpeciesId))
                    {
                        // Keys are tried newest first, so a state written by the getter, which
                        // also holds the legacy TaxonomicNode entry, is read through its Id; an
                        // unknown Id throws instead of leaving the species empty.
                        int treeSpeciesId = setting.GetValue(SettingNames.TreeSpeciesId).ReadInt32();
                        _treeSpecies.Value =
                            database.FindNode(treeSpeciesId)
                            ?? throw new KeyNotFoundException($"Could not find tree species ID! ({treeSpeciesId})");
                    }
                    else if (setting.ContainsKey(SettingNames.TaxonomicNode)) // NOTE: Old format taxonomy node export
                    {
                        // Legacy formats are matched by the stored Latin name, here read from the
                        // Name field of the TaxonomicNode object, and the lookup result is
                        // assigned without the not-found check used for the Id.
                        string firstLatinName = setting.GetObject(SettingNames.TaxonomicNode).GetValue("Name").ReadString();
                        TaxonomyNode node = database.FindNodeByLegacyName(firstLatinName);
                        _treeSpecies.Value = node;
                    }
                    else if (setting.ContainsKey(SettingNames.SpeciesName)) // NOTE: Old format tree species name export
                    {
                        string firstLatinName = setting.GetValue(SettingNames.SpeciesName).ReadString();
                        TaxonomyNode node = database.FindNodeByLegacyName(firstLatinName);
                        _treeSpecies.Value = node;
                    }
                    else
                    {
                        _treeSpecies.Value = null;
                    }

                    if (setting.ContainsKey(SettingNames.MinRawLineVelocity))
                    {
                        // The velocity goes through the setter, so an out-of-range saved value
                        // falls back to the default.
                        Set_MinRawLineVelocityInMps_FromProject(setting.GetValue(SettingNames.MinRawLineVelocity).ReadDouble());
                    }
                    else
                    {
                        Set_MinRawLineVelocityInMps_FromProject(DefaultMinLineVelocityInMps);
                    }

                    GpsCoordinate? batteryBoxGpsCoord = LoadGpsFrom(setting, SettingNames.BatteryBoxLocationLatitude, SettingNames.BatteryBoxLocationLongitude);
                    GpsCoordinate? androidGpsCoord = LoadGpsFrom(setting, SettingNames.AndroidLocationLatitude, SettingNames.AndroidLocationLongitude);
                    GpsCoordinate? userGpsCoord = LoadGpsFrom(setting, SettingNames.UserLocationLatitude, SettingNames.UserLocationLongitude);

                    // Missing pairs reach ProjectLocations.From as null; a pair whose text fails
                    // to parse throws from LoadGpsFrom before GPS is assigned.
                    GPS.Value = ProjectLocations.From(batteryBoxGpsCoord, androidGpsCoord, userGpsCoord);
                }
            }
        }

        /// <summary>
        /// NOTE: Should not use this ever! This is only for backwards compatibility for old versions!
        /// Exports the selected taxonomy node in the old format!
        /// </summary>
        /// <param name="setting"></param>
        private void Export_TreeSpecies_OldFormat(SettingObject setting)
        {
            SettingObject taxonomicRank, rankTranslation, taxonomicNode, nodeTranslation;

            // All four objects are built inside the try and only added after it, so a failure
            // leaves the setting with no legacy entries at all rather than a partial set.
            try
            {
                TaxonomyNode node = TreeSpecies.Value;

                // Depth 0 is a root node, and a node three levels below its root maps to species;
                // anything deeper throws, which the catch below turns into a debug log.
                int depth = GetDepth(node);
                string rank;

                switch (depth)
                {
                    case 0: rank = "ordo"; break;
                    case 1: rank = "familia"; break;
                    case 2: rank = "genus"; break;
                    case 3: rank = "species"; break;
                    default: throw new Exception($"Invalid node depth: {depth}!");
                } 

                taxonomicRank = new SettingObject().Mutate(x => x.AddValue("Name").Write(rank));

                rankTranslation = new SettingObject().Mutate(x => x.AddValue("Name").Write(rank));

                taxonomicNode = new SettingObject().Mutate(x =>
                                                           {
                                                               x.AddValue("Name").Write(node.FirstLatin);
                                                               x.AddValue("Rank").Write(rank);
                                                               x.AddArrayOfObjects("Children");
                                                               var properties = x.AddObject("Properties");
                                                               // YieldStrength70 is 70 percent of the yield
                                                               // strength, so 50 is written as 35.
                                                               properties.AddValue("YieldStrength70").Write(node.YieldStrength * 0.7);
                                                               properties.AddValue("A").Write(node.A);
                                                               properties.AddValue("Density").Write(node.Density);
                                                               properties.AddValue("YieldStrength").Write(node.YieldStrength);
                                                               properties.AddValue("DragFactor_Wessolly").Write(node.DragFactor_Wessolly);
                                                           });

                nodeTranslation = null;
                // The translation object is optional and is written only when the species has a
                // non-empty translation in the current language.
                string translation = node.GetFirstTranslationOrNull(CsvTranslations.CurrentLanguage);
                if (!string.IsNullOrEmpty(translation))
                {
                    nodeTranslation = new SettingObject().Mutate(x =>
                                                                 {
                                                                     x.AddValue("Name").Write(node.FirstLatin);
                                                                     x.AddValue("Translation").Write(translation);
                                                                     x.AddArrayOfObjects("Children");
                                                                     x.AddObject("Properties");
                                                                 });
                }
            }
            catch (Exception ex)
            {
                // We do not want to break the process, because this is only for backwards compatibility
                // and these nodes are not used anymore!
                FLog.Debug("Failed to export legacy tree species data!", ex);
                return;
            }


            setting.Add("TaxonomicRank", taxonomicRank);
            setting.Add("RankTranslation", rankTranslation);

            setting.Add("TaxonomicNode", taxonomicNode);

            if (nodeTranslation != null)
            {
                setting.Add("NodeTranslation", nodeTranslation);
            }
        }

        /// <summary>
        /// DEPTHS START FROM 0!
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        private static int GetDepth(TaxonomyNode node)
        {
            if (node == null)
                throw new ArgumentNullException(nameof(node));

            if (node.IsRoot)
                return 0;

            // Recurses through the parent found in the latest taxonomy database, so species under
            // genus under familia under a root ordo gives 3; a null database or an unknown parent
            // id passes null to the next call, which throws ArgumentNullException.
            return GetDepth(LatestTaxonomy.Database?.FindNode(node.ParentId)) + 1;
        }
        /// <summary>
        /// Builds a trunk area model from the layers that pass Validity, sorted by ascending plane
        /// center Z, the reverse of the Layers order. Returns null both when no layer qualifies and
        /// when the TrunkAreaCalculator constructor throws, so callers cannot tell the two apart.
        /// </summary>
        public IAreaCalculator GetTrunkAreaCalculator(double crownBottomHeightInMeters)
        {
            List<LayerContent> filteredLayers = new List<LayerContent>();
            filteredLayers.AddRange(Layers.Where(l => Validity(l)));
            filteredLayers.Sort(delegate (LayerContent x, LayerContent y)
            {
                return x.SpatialContent.Value.Plane.Value.Center.Z.CompareTo(y.SpatialContent.Value.Plane.Value.Center.Z);
            });

            if (filteredLayers.Count == 0)
            {
                return null;
            }
            double[] relativeHeights = new double[filteredLayers.Count];
            double[] diameters = new double[filteredLayers.Count];
            for (int i = 0; i < filteredLayers.Count; ++i)
            {
                // Heights and diameters are divided by 100 before use, so a Z of 250 becomes 2.5.
                relativeHeights[i] = filteredLayers[i].SpatialContent.Value.Plane.Value.Center.Z / 100.0;
                double maxDistance = 0;
                // Diameter estimate: the largest entry above the diagonal of the full distance
                // matrix plus twice the penetration depth; a largest distance of 30 with depth 2
                // gives 34, stored as 0.34.
                IMatrix positions = filteredLayers[i].SpatialContent.Value.Distances.Value.Full;
                for (int ii = 0; ii < positions.RowCount; ++ii)
                {
                    for (int jj = ii + 1; jj < positions.ColumnCount; ++jj)
                    {
                        if (positions[ii, jj] > maxDistance)
                        {
                            maxDistance = positions[ii, jj];
                        }
                    }
                }
                maxDistance += filteredLayers[i].SpatialContent.Value.PenetrationDepth.Value * 2;
                diameters[i] = maxDistance / 100.0;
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

        /// <summary>
        /// Checks that a layer has every value GetTrunkAreaCalculator dereferences: a non-null
        /// spatial content with valid plane, distances and penetration depth.
        /// </summary>
        internal static bool Validity(LayerContent l)
        {
            if (l.SpatialContent.Value == null || !l.SpatialContent.Value.Plane.IsValid ||
                    !l.SpatialContent.Value.Distances.IsValid || !l.SpatialContent.Value.PenetrationDepth.IsValid)
            {
                return false;
            }
            return true;
        }



        public IDataProvider<double> MinRawLineVelocityInMps => minRawLineVelocity;

        /// <summary>
        /// Used at construction, when a loaded state has no velocity key, and whenever a given
        /// value fails validation.
        /// </summary>
        public const double DefaultMinLineVelocityInMps = 500;

        private readonly DataInput<double> minRawLineVelocity;

        /// <summary>
        /// Assigns the value and, if the validator rejects it, replaces it with the default, so NaN
        /// or -3 becomes 500 and the input stays valid after any call.
        /// </summary>
        public void Set_MinRawLineVelocityInMps_FromProject(double value)
        {
            minRawLineVelocity.Value = value;
            if (!MinRawLineVelocityInMps.IsValid)
            {
                minRawLineVelocity.Value = DefaultMinLineVelocityInMps;
            }
        }



        /// <summary>
        /// Holds battery box, Android and user coordinates; it is valid only once a non-null
        /// ProjectLocations is set, and SerializedState replaces it on every non-null load.
        /// </summary>
        public DataInput<ProjectLocations> GPS { get; }

        /// <summary>
        /// Latitude first, then longitude!
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="coord"></param>
        /// <param name="latitudeName"></param>
        /// <param name="longitudeName"></param>
        private static void SaveGpsTo(SettingObject setting, GpsCoordinate? coord, string latitudeName, string longitudeName)
        {
            // Values are written as strings in the round-trip R format with invariant culture, so
            // LoadGpsFrom parses back the same double whatever the user's locale.
            if (coord is not null)
            {
                setting.Add(latitudeName, new SettingValue().Mutate(x => x.Write(coord.Value.Latitude.ToString("R", System.Globalization.CultureInfo.InvariantCulture))));
                setting.Add(longitudeName, new SettingValue().Mutate(x => x.Write(coord.Value.Longitude.ToString("R", System.Globalization.CultureInfo.InvariantCulture))));
            }
        }
        /// <summary>
        /// Returns a coordinate only when both keys exist, and null when either is missing; text
        /// that is not a valid number makes double.Parse throw FormatException.
        /// </summary>
        private static GpsCoordinate? LoadGpsFrom(SettingObject setting, string latitudeName, string longitudeName)
        {
            if (setting.ContainsKey(latitudeName) && setting.ContainsKey(longitudeName))
            {
                string latitudeText = setting.GetValue(latitudeName).ReadString();
                string longitudeText = setting.GetValue(longitudeName).ReadString();

                return new GpsCoordinate(
                    double.Parse(latitudeText, NumberStyles.Float, CultureInfo.InvariantCulture),
                    double.Parse(longitudeText, NumberStyles.Float, CultureInfo.InvariantCulture));
            }
            return null;
        }



        public IDataLink<ProjectOptions> ProjectOptions { get; }
        public IDataLink<OuterExtSensorPositions> SensorPositions { get; }


        /// <summary>
        /// Attaches or detaches the trunk handler as a layer is added or removed, so only current
        /// children trigger crown recalculation.
        /// </summary>
        private void OnLayerContentInstanceChanged(LayerContent layerContent, bool added)
        {
            if (layerContent == null)
                return;

            if (added)
                layerContent.TrunkChanged += LayerContent_TrunkChanged;
            else
                layerContent.TrunkChanged -= LayerContent_TrunkChanged;
        }

        /// <summary>
        /// Trunk changes are ignored after disposal; otherwise the first CrownContent child
        /// recomputes its wind model, and nothing happens when the tree has no crown.
        /// </summary>
        private void LayerContent_TrunkChanged(LayerContent layerContent)
        {
            if (IsDisposed)
                return;

            CrownContent crown = Children.OfType<CrownContent>().FirstOrDefault();
            crown?.ReCalculateWindModel();
        }
    }
}
