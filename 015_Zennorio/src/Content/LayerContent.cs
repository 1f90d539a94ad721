/*
 * Models one measurement layer as a content node that holds at most one child of each of ten
 * content kinds, each in its own ChangedPropagatorDataInput slot exposed as a read-only data
 * provider. OnChildAdded fills a slot and subscribes the slot to the child's TreeChanged, and
 * OnChildRemoved unsubscribes and clears it. For the spatial child it also listens to Plane,
 * Distances and PenetrationDepth and turns each change into the layer's TrunkChanged event. Only
 * the layer name is persisted through SerializedState, and TrunkChanged is silenced once the layer
 * is disposed.
 */
using System;

using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.DataFlow;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.Content
{
    public class LayerContent : Content
    {
        /// <summary>
        /// Each slot holds the one child of its kind attached to this layer, or null when none is
        /// attached, and is registered as a data-flow property in the constructor.
        /// </summary>
        private ChangedPropagatorDataInput<SpatialContent> spatial_cnt;
        private ChangedPropagatorDataInput<TimeContent> time_cnt;
        private ChangedPropagatorDataInput<VelocityGraphContent> velo_graph_cnt;
        private ChangedPropagatorDataInput<ReferenceVelocityContent> ref_velo_cnt;
        private ChangedPropagatorDataInput<VelocityMapContent> velo_map_cnt;
        private ChangedPropagatorDataInput<CracksContent> cracks_cnt;
        private ChangedPropagatorDataInput<StaticalContent> statical_cnt;
        private ChangedPropagatorDataInput<AreaMapContent> area_map_cnt;
        private ChangedPropagatorDataInput<WeightAboveLayerContent> weight_above_layer_cnt;
        private ChangedPropagatorDataInput<StressContent> stress_cnt;

        /// <summary>
        /// Key names used in the setting object built and read by SerializedState.
        /// </summary>
        private struct SettingNames
        {
            public const string LayerName = "LayerName";
        }

        protected internal LayerContent(LayerContentType type)
            : base(type)
        {
            // The name input is valid only for a non-empty string, so null or "" fails the
            // validator.
            var mandatory_layer_name = new DataInput<String>
            {
                Validator = s => !String.IsNullOrEmpty(s)
            };
            LayerName = mandatory_layer_name;
            // Registered as mandatory and trunk-changing, so the name takes part in the layer's
            // data-flow validity and change signalling alongside the child slots.
            RegisterDataFlowProperty(mandatory_layer_name, mandatory: true, trunkChange: true);

            // Each slot is assigned and registered in one expression, so the field and the
            // registered property are the same instance that OnChildAdded later fills.
            RegisterDataFlowProperty(spatial_cnt = new ChangedPropagatorDataInput<SpatialContent>());
            RegisterDataFlowProperty(time_cnt = new ChangedPropagatorDataInput<TimeContent>());
            RegisterDataFlowProperty(velo_graph_cnt = new ChangedPropagatorDataInput<VelocityGraphContent>());
            RegisterDataFlowProperty(ref_velo_cnt = new ChangedPropagatorDataInput<ReferenceVelocityContent>());
            RegisterDataFlowProperty(velo_map_cnt = new ChangedPropagatorDataInput<VelocityMapContent>());
            RegisterDataFlowProperty(cracks_cnt = new ChangedPropagatorDataInput<CracksContent>());
            RegisterDataFlowProperty(statical_cnt = new ChangedPropagatorDataInput<StaticalContent>());
            RegisterDataFlowProperty(area_map_cnt = new ChangedPropagatorDataInput<AreaMapContent>());
            RegisterDataFlowProperty(weight_above_layer_cnt = new ChangedPropagatorDataInput<WeightAboveLayerContent>());
            RegisterDataFlowProperty(stress_cnt = new ChangedPropagatorDataInput<StressContent>());
        }

        /// <summary>
        /// Adds no work of its own when data links are connected.
        /// </summary>
        protected override void OnDataLinksConnected()
        {
        }

        public void InitializeContentTreeAfterDataLinksConnected()
        {
            base.InitializeContentTreeAfterDataLinksConnected();
        }

        /// <summary>
        /// Routes the new child by its runtime type to the matching slot; a child of any other type
        /// only reaches the base handler.
        /// </summary>
        protected override void OnChildAdded(Content child)
        {
            var spatial = child as SpatialContent;
            if (spatial != null)
            {
                // A slot keeps one child: an earlier child of the same kind is removed from the
                // tree, but not disposed, before the new one takes its place.
                if (spatial_cnt.Value != null)
                {
                    RemoveChild(spatial_cnt.Value, dispose: false);
                }
                spatial_cnt.Value = (SpatialContent)child;
                // Forwarding the child's TreeChanged through ProxyChanged lets consumers of the
                // slot's provider see changes anywhere inside that child's subtree.
                spatial_cnt.Value.TreeChanged += spatial_cnt.ProxyChanged;
                // Only the spatial child gets extra subscriptions, and they are what make plane,
                // distance and penetration-depth edits raise TrunkChanged on the layer.
                OnSpatialContentInstanceChanged(spatial, added: true);
            }
            else if (child is TimeContent)
            {
                // For the time slot the replace test is the input's IsValid rather than a null
                // check on its value.
                if (time_cnt.IsValid)
                {
                    RemoveChild(time_cnt.Value, dispose: false);
                }
                time_cnt.Value = (TimeContent)child;
                time_cnt.Value.TreeChanged += time_cnt.ProxyChanged;
            }
            else if (child is VelocityGraphContent)
            {
                if (velo_graph_cnt.Value != null)
                {
                    RemoveChild(velo_graph_cnt.Value, dispose: false);
                }
                velo_graph_cnt.Value = (VelocityGraphContent)child;
                velo_graph_cnt.Value.TreeChanged += velo_graph_cnt.ProxyChanged;
            }
            else if (child is ReferenceVelocityContent)
            {
                if (ref_velo_cnt.Value != null)
                {
                    RemoveChild(ref_velo_cnt.Value, dispose: false);
                }
                ref_velo_cnt.Value = (ReferenceVelocityContent)child;
                ref_velo_cnt.Value.TreeChanged += ref_velo_cnt.ProxyChanged;
            }
            else if (child is VelocityMapContent)
            {
                if (velo_map_cnt.Value != null)
                {
                    RemoveChild(velo_map_cnt.Value, dispose: false);
                }
                velo_map_cnt.Value = (VelocityMapContent)child;
                velo_map_cnt.Value.TreeChanged += velo_map_cnt.ProxyChanged;
            }
            else if (child is CracksContent)
            {
                if (cracks_cnt.Value != null)
                {
                    RemoveChild(cracks_cnt.Value, dispose: false);
                }
                cracks_cnt.Value = (CracksContent)child;
                cracks_cnt.Value.TreeChanged += cracks_cnt.ProxyChanged;
            }
            else if (child is StaticalContent)
            {
                if (statical_cnt.Value != null)
                {
                    RemoveChild(statical_cnt.Value, dispose: false);
                }
                statical_cnt.Value = (StaticalContent)child;
                statical_cnt.Value.TreeChanged += statical_cnt.ProxyChanged;
            }
            else if (child is AreaMapContent)
            {
                if (area_map_cnt.Value != null)
                {
                    RemoveChild(area_map_cnt.Value, dispose: false);
                }
                area_map_cnt.Value = (AreaMapContent)child;
                area_map_cnt.Value.TreeChanged += area_map_cnt.ProxyChanged;
            }
            else if (child is WeightAboveLayerContent)
            {
                if (weight_above_layer_cnt.Value != null)
                {
                    RemoveChild(weight_above_layer_cnt.Value, dispose: false);
                }
                weight_above_layer_cnt.Value = (WeightAboveLayerContent)child;
                weight_above_layer_cnt.Value.TreeChanged += weight_above_layer_cnt.ProxyChanged;
            }
            else if (child is StressContent)
            {
                if (stress_cnt.Value != null)
                {
                    RemoveChild(stress_cnt.Value, dispose: false);
                }
                stress_cnt.Value = (StressContent)child;
                stress_cnt.Value.TreeChanged += stress_cnt.ProxyChanged;
            }

            // Keep last.
            base.OnChildAdded(child);
        }

        /// <summary>
        /// Mirrors OnChildAdded: it unsubscribes the slot from its current child's TreeChanged and
        /// then empties the slot.
        /// </summary>
        protected override void OnChildRemoved(Content child, bool dispose)
        {
            var spatial = child as SpatialContent;
            if (spatial != null)
            {
                // The handler is removed from whatever child the slot holds at this moment, and
                // the null check covers a slot that is already empty.
                if (spatial_cnt.Value != null)
                {
                    spatial_cnt.Value.TreeChanged -= spatial_cnt.ProxyChanged;
                }
                spatial_cnt.Value = null;
                // Takes the removed child itself, so its three field subscriptions are dropped
                // even when the slot was already empty.
                OnSpatialContentInstanceChanged(spatial, added: false);
            }
            else if (child is TimeContent)
            {
                if (time_cnt.Value != null)
                {
                    time_cnt.Value.TreeChanged -= time_cnt.ProxyChanged;
                }
                time_cnt.Value = null;
            }
            else if (child is VelocityGraphContent)
            {
                if (velo_graph_cnt.Value != null)
                {
                    velo_graph_cnt.Value.TreeChanged -= velo_graph_cnt.ProxyChanged;
                }
                velo_graph_cnt.Value = null;
            }
            else if (child is ReferenceVelocityContent)
            {
                if (ref_velo_cnt.Value != null)
                {
                    ref_velo_cnt.Value.TreeChanged -= ref_velo_cnt.ProxyChanged;
                }
                ref_velo_cnt.Value = null;
            }
            else if (child is VelocityMapContent)
            {
                if (velo_map_cnt.Value != null)
                {
                    velo_map_cnt.Value.TreeChanged -= velo_map_cnt.ProxyChanged;
                }
                velo_map_cnt.Value = null;
            }
            else if (child is CracksContent)
            {
                if (cracks_cnt.Value != null)
                {
                    cracks_cnt.Value.TreeChanged -= cracks_cnt.ProxyChanged;
                }
                cracks_cnt.Value = null;
            }
            else if (child is StaticalContent)
            {
                if (statical_cnt.Value != null)
                {
                    statical_cnt.Value.TreeChanged -= statical_cnt.ProxyChanged;
                }
                statical_cnt.Value = null;
            }
            else if (child is AreaMapContent)
            {
                if (area_map_cnt.Value != null)
                {
                    area_map_cnt.Value.TreeChanged -= area_map_cnt.ProxyChanged;
                }
                area_map_cnt.Value = null;
            }
            else if (child is WeightAboveLayerContent)
            {
                if (weight_above_layer_cnt.Value != null)
                {
                    weight_above_layer_cnt.Value.TreeChanged -= weight_above_layer_cnt.ProxyChanged;
                }
                weight_above_layer_cnt.Value = null;
            }
            else if (child is StressContent)
            {
                if (stress_cnt.Value != null)
                {
                    stress_cnt.Value.TreeChanged -= stress_cnt.ProxyChanged;
                }
                stress_cnt.Value = null;
            }

            // Keep last.
            base.OnChildRemoved(child, dispose);
        }

        /// <summary>
        /// Set only in the constructor to the validated input registered there.
        /// </summary>
        public IDataInput<String> LayerName
        {
            get;
            private set;
        }
        /// <summary>
        /// Each provider returns null as its value while no child of that kind is attached.
        /// </summary>
        public IDataProvider<SpatialContent> SpatialContent
        {
            get { return spatial_cnt; }
        }
        public IDataProvider<TimeContent> TimeContent
        {
            get { return time_cnt; }
        }
        public IDataProvider<VelocityGraphContent> VelocityGraphContent
        {
            get { return velo_graph_cnt; }
        }
        public IDataProvider<ReferenceVelocityContent> ReferenceVelocityContent
        {
            get { return ref_velo_cnt; }
        }
        public IDataProvider<VelocityMapContent> VelocityMapContent
        {
            get { return velo_map_cnt; }
        }
        public IDataProvider<CracksContent> CracksContent
        {
            get { return cracks_cnt; }
        }
        public IDataProvider<StaticalContent> StaticalContent
        {
            get { return statical_cnt; }
        }
        public IDataProvider<AreaMapContent> AreaMapContent
        {
            get { return area_map_cnt; }
        }
        public IDataProvider<WeightAboveLayerContent> WeightAboveLayerContent
        {
            get { return weight_above_layer_cnt; }
        }
        public IDataProvider<StressContent> StressContent
        {
            get { return stress_cnt; }
        }

        /// <summary>
        /// A plain flag that is not written to SerializedState, so it does not survive a save and
        /// load.
        /// </summary>
        public bool IsSelected { get; set; }

        public override ISettingNode SerializedState
        {
            get
            {
                // Only the layer name is written; the child contents are not part of this state.
                var os = new SettingObject();
                os.AddValue(SettingNames.LayerName).Write(LayerName.Value);
                return os;
            }
            set
            {
                // A null node is ignored and leaves the current name as it is.
                if (value != null)
                {
                    // A node that is not an object fails here before the cast below.
                    Ensure.IsTrue(value.IsObject);
                    SettingObject os = (SettingObject)value;
                    // Writing the name goes through the validator of the input created in the
                    // constructor, so an empty stored name leaves the layer without a valid name.
                    LayerName.Value = os.GetValue(SettingNames.LayerName).ReadString();
                }
            }
        }

        /// <summary>
        /// Subscribes on add and unsubscribes on remove with the same three handlers, so each
        /// attach and detach pair leaves no handler behind; a null argument does nothing.
        /// </summary>
        private void OnSpatialContentInstanceChanged(SpatialContent spatialContent, bool added)
        {
            if (spatialContent == null) { return; }

            if (added)
            {
                spatialContent.Plane.Changed += SpatialContent_PlaneChanged;
                spatialContent.Distances.Changed += SpatialContent_DistancesChanged;
                spatialContent.PenetrationDepth.Changed += SpatialContent_PenetrationDepthChanged;
            }
            else
            {
                spatialContent.Plane.Changed -= SpatialContent_PlaneChanged;
                spatialContent.Distances.Changed -= SpatialContent_DistancesChanged;
                spatialContent.PenetrationDepth.Changed -= SpatialContent_PenetrationDepthChanged;
            }
        }

        private void SpatialContent_PlaneChanged(object sender, EventArgs e)
        {
            RaiseTrunkChanged();
        }

        private void SpatialContent_DistancesChanged(object sender, EventArgs e)
        {
            RaiseTrunkChanged();
        }
        private void SpatialContent_PenetrationDepthChanged(object sender, EventArgs e)
        {
            RaiseTrunkChanged();
        }


        /// <remarks>
        /// Signaled when the input content or a child content of this has changed.
        /// </remarks>
        public event Action<LayerContent> TrunkChanged;

        /// <summary>
        /// Does nothing after disposal, so a late spatial change on a disposed layer raises no
        /// event.
        /// </summary>
        private void RaiseTrunkChanged()
        {
            if(IsDisposed)
            {
                return;
            }
            // Reading the delegate into a local first means the null check and the call see the
            // same subscriber list even if a handler unsubscribes in between.
            var e = TrunkChanged;
            if (e != null)
            {
                e(this);
            }
        }

        /// <summary>
        /// Base disposal runs first, then all TrunkChanged subscribers are dropped so the disposed
        /// layer holds no references to them.
        /// </summary>
        protected override void DisposeManadgedResources()
        {
            base.DisposeManadgedResources();
            TrunkChanged = null;
        }
    }
}
