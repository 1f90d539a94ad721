/*
 * Represents one layer as a content node whose children are typed sub-contents, keeping at most
 * one child of each of ten known types in a matching ChangedPropagatorDataInput slot. When a child
 * is added, OnChildAdded detaches any earlier child of the same type, stores the new one and
 * forwards its TreeChanged events through the slot; OnChildRemoved undoes this. For a spatial
 * child it also listens to the plane, distances and penetration depth inputs and re-raises their
 * changes as TrunkChanged. Only the layer name goes into the serialized state.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.DataFlow;
using System;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.Content
{
    /// <summary>
    /// Layer content.
    /// </summary>
    public class LayerContent : Content
    {
        /// <summary>
        /// Both the getter and the setter of SerializedState use this key, so it has to match the
        /// key under which any stored state was written.
        /// </summary>
        private struct SettingNames
        {
            public const string LayerName = "LayerName";
        }
        /// <summary>
        /// Each slot holds the current child of one content type, or null. It is filled only by
        /// OnChildAdded and cleared by OnChildRemoved. While a child is present, the slot's
        /// ProxyChanged handler is hooked to that child's TreeChanged, so edits inside the child
        /// show up as changes of the slot.
        /// </summary>
        ChangedPropagatorDataInput<SpatialContent> spatial_cnt;

        ChangedPropagatorDataInput<TimeContent> time_cnt;

        ChangedPropagatorDataInput<VelocityGraphContent> velo_graph_cnt;

        ChangedPropagatorDataInput<ReferenceVelocityContent> ref_velo_cnt;

        ChangedPropagatorDataInput<VelocityMapContent> velo_map_cnt;

        ChangedPropagatorDataInput<CracksContent> cracks_cnt;

        ChangedPropagatorDataInput<StaticalContent> statical_cnt;

        ChangedPropagatorDataInput<AreaMapContent> area_map_cnt;

        ChangedPropagatorDataInput<WeightAboveLayerContent> weight_above_layer_cnt;

        ChangedPropagatorDataInput<StressContent> stress_cnt;

        /// <summary>
        /// Create a new LayerContent.
        /// </summary>
        /// <param name="type">The type.</param>
        protected internal LayerContent(LayerContentType type)
            : base(type)
        {
            // The layer name input's validator rejects null and empty strings.
            DataInput<string> layerName;
            LayerName = layerName = new DataInput<string>() { Validator = s => !string.IsNullOrEmpty(s) };
            // The name is registered with both flags set, while every child slot below is
            // registered with both flags cleared.
            RegisterDataFlowProperty(layerName, true, true);

            // One slot per child type is created and registered here, and each stays empty until a
            // matching child is added.
            RegisterDataFlowProperty(spatial_cnt = new ChangedPropagatorDataInput<SpatialContent>(), false, false);
            RegisterDataFlowProperty(time_cnt = new ChangedPropagatorDataInput<TimeContent>(), false, false);
            RegisterDataFlowProperty(velo_graph_cnt = new ChangedPropagatorDataInput<VelocityGraphContent>(), false, false);
            RegisterDataFlowProperty(ref_velo_cnt = new ChangedPropagatorDataInput<ReferenceVelocityContent>(), false, false);
            RegisterDataFlowProperty(velo_map_cnt = new ChangedPropagatorDataInput<VelocityMapContent>(), false, false);
            RegisterDataFlowProperty(cracks_cnt = new ChangedPropagatorDataInput<CracksContent>(), false, false);
            RegisterDataFlowProperty(statical_cnt = new ChangedPropagatorDataInput<StaticalContent>(), false, false);
            RegisterDataFlowProperty(area_map_cnt = new ChangedPropagatorDataInput<AreaMapContent>(), false, false);
            RegisterDataFlowProperty(weight_above_layer_cnt = new ChangedPropagatorDataInput<WeightAboveLayerContent>(), false, false);
            RegisterDataFlowProperty(stress_cnt = new ChangedPropagatorDataInput<StressContent>(), false, false);
        }

        /// <summary>
        /// Called when data links are connected.
        /// Derived classes should override this so that connections can be established.
        /// </summary>
        protected override void OnDataLinksConnected()
        {
        }

        /// <summary>
        /// Complete initialization of the content tree.
        /// </summary>
        public void InitializeContentTreeAfterDataLinksConnected()
        {
            // Forwards to the base implementation without adding any layer-specific steps.
            base.InitializeContentTreeAfterDataLinksConnected();
        }

        /// <summary>
        /// Called when a child has been added to the Content.
        /// </summary>
        /// <param name="child">The child that was added.</param>
        protected override void OnChildAdded(Content child)
        {
            // Children are matched by type in a fixed order, and a child that matches none of the
            // ten types only reaches the base call at the end. For example, adding a second
            // TimeContent detaches the first without disposing it, then stores and hooks the new
            // one.
            SpatialContent sc = child as SpatialContent;
            if (sc != null)
            {
                if (spatial_cnt.Value != null)
                {
                    // A layer keeps only one child per type. The earlier one is removed from the
                    // tree with dispose: false, so its lifetime is left to whoever still holds it.
                    RemoveChild(spatial_cnt.Value, dispose: false);
                }

                spatial_cnt.Value = (SpatialContent)child;
                // Routing TreeChanged through ProxyChanged makes edits inside the spatial child
                // appear as changes of the SpatialContent provider.
                spatial_cnt.Value.TreeChanged += spatial_cnt.ProxyChanged;

                // Hooks the new spatial child's plane, distances and penetration depth inputs so
                // they raise TrunkChanged. This happens after the slot has been set.
                OnSpatialContentInstanceChanged(sc, true);
            }
            else if (child is TimeContent)
            {
                // Any earlier time child is detached without disposal before the new one is
                // stored.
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

            // The base handling runs after the slot has been updated, so anything it triggers
            // already sees the new child in its slot.
            base.OnChildAdded(child);
        }

        /// <summary>
        /// Called when a child has been removed from the Content.
        /// </summary>
        /// <param name="child">The child that was removed.</param>
        /// <param name="dispose">Was the child disposed when the operation was initiated?</param>
        protected override void OnChildRemoved(Content child, bool dispose)
        {
            // Each branch unhooks ProxyChanged from the instance currently in the matching slot
            // and then sets the slot to null. Readers of that provider then see no child of that
            // type until another one is added.
            SpatialContent sc = child as SpatialContent;
            if (sc != null)
            {
                if (spatial_cnt.Value != null)
                {
                    spatial_cnt.Value.TreeChanged -= spatial_cnt.ProxyChanged;
                }

                spatial_cnt.Value = null;

                // Unhooks the three spatial input handlers from the removed child, so a detached
                // spatial content no longer raises this layer's TrunkChanged.
                OnSpatialContentInstanceChanged(sc, false);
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

            // The base handling runs last, after the slot has been cleared.
            base.OnChildRemoved(child, dispose);
        }

        /// <summary>
        /// Gets the name of the layer.
        /// </summary>
        public IDataInput<string> LayerName { get; private set; }

        /// <summary>
        /// Gets the associated spatial content for the layer, i.e. the geometry for the section this layer belongs to and 
        /// all sensor positions on it.
        /// </summary>
        public IDataProvider<SpatialContent> SpatialContent
        {
            // Returns the slot itself, so its value is null while no SpatialContent child is
            // present.
            get { return spatial_cnt; }
        }

        /// <summary>
        /// Gets the time content.
        /// </summary>
        public IDataProvider<TimeContent> TimeContent
        {
            get { return time_cnt; }
        }

        /// <summary>
        /// Gets the velocity graph content.
        /// </summary>
        public IDataProvider<VelocityGraphContent> VelocityGraphContent
        {
            get { return velo_graph_cnt; }
        }

        /// <summary>
        /// Gets the reference velocity content.
        /// </summary>
        public IDataProvider<ReferenceVelocityContent> ReferenceVelocityContent
        {
            get { return ref_velo_cnt; }
        }
        /// <summary>
        /// Gets the velocity map content.
        /// </summary>
        public IDataProvider<VelocityMapContent> VelocityMapContent
        {
            get { return velo_map_cnt; }
        }

        /// <summary>
        /// Gets the cracks content.
        /// </summary>
        public IDataProvider<CracksContent> CracksContent
        {
            get { return cracks_cnt; }
        }
        /// <summary>
        /// Gets the statical content.
        /// </summary>
        public IDataProvider<StaticalContent> StaticalContent
        {
            get { return statical_cnt; }
        }

        /// <summary>
        /// Gets the area map content.
        /// </summary>
        public IDataProvider<AreaMapContent> AreaMapContent
        {
            get { return area_map_cnt; }
        }

        /// <summary>
        /// Gets the weight above layer content.
        /// </summary>
        public IDataProvider<WeightAboveLayerContent> GForceForLayerContent
        {
            // Returns the slot that holds the WeightAboveLayerContent child.
            get { return weight_above_layer_cnt; }
        }

        /// <summary>
        /// Gets the stress content.
        /// </summary>
        public IDataProvider<StressContent> StressContent
        {
            get { return stress_cnt; }
        }

        /// <summary>
        /// Gets or sets whether or not the layer is selected.
        /// </summary>
        public bool IsSelected { get; set; }


        /// <summary>
        /// Gets the serialized state.
        /// </summary>
        public override ISettingNode SerializedState
        {
            get
            {
                // Only the layer name is written, and the child contents are not part of this
                // node.
                SettingObject so = new SettingObject();
                so.AddValue(SettingNames.LayerName).Write(LayerName.Value);

                return so;
            }
            set
            {
                // A null value is ignored and leaves the current name unchanged.
                if (value != null)
                {
                    // The node must be an object, like the one the getter produces, before it is
                    // cast to SettingObject.
                    Ensure.IsTrue(value.IsObject, "value.IsObject");
                    SettingObject so = (SettingObject)value;

                    // The string read here is assigned through the LayerName input, so it is
                    // checked by the non-empty validator set in the constructor.
                    LayerName.Value = so.GetValue(SettingNames.LayerName).ReadString();
                }
            }
        }

        #region Maintain aliases for spatial parameters

        /// <summary>
        /// Called when the spatial content changes.
        /// </summary>
        /// <param name="spatialContent">The spatial content.</param>
        /// <param name="added">Indicates whether it was added or removed.</param>
        void OnSpatialContentInstanceChanged(SpatialContent spatialContent, bool added)
        {
            // A null content is ignored in both the add and the remove direction.
            if (spatialContent == null) return;

            if (added)
            {
                // Subscribing and unsubscribing use the same three handler methods, so a later
                // call with added set to false removes exactly these subscriptions.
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

        /// <summary>
        /// Invoked when the plane has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        void SpatialContent_PlaneChanged(object sender, EventArgs e)
        {
            // Plane, distances and penetration depth changes all lead to the same TrunkChanged
            // notification, which carries this layer.
            RaiseTrunkChanged();
        }
        /// <summary>
        /// Invoked when the distances changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        void SpatialContent_DistancesChanged(object sender, EventArgs e)
        {
            RaiseTrunkChanged();
        }
        /// <summary>
        /// Invoked when the penetration depth changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        void SpatialContent_PenetrationDepthChanged(object sender, EventArgs e)
        {
            RaiseTrunkChanged();
        }

        /// <summary>
        /// Occurs when the Spatial portion of the trunk was changed.
        /// </summary>
        public event Action<LayerContent> TrunkChanged;

        /// <summary>
        /// Shared by the three spatial handlers, so every spatial change goes through the same
        /// disposal check.
        /// </summary>
        void RaiseTrunkChanged()
        {
            // No TrunkChanged is raised once the layer is disposed, even if a spatial input still
            // fires.
            if (IsDisposed)
            {
                return;
            }

            // The delegate is copied to a local before the null check, so a handler removed
            // between the check and the call cannot cause a null invocation.
            var evt = TrunkChanged;
            if (evt != null) evt(this);
        }
        #endregion

        protected override void DisposeManadgedResources()
        {
            base.DisposeManadgedResources();

            // After base disposal, the layer drops all TrunkChanged subscribers and releases its
            // references to those listeners.
            TrunkChanged = null;
        }
    }
}
