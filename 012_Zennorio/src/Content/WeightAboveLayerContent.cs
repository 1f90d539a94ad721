/*
 * Computes three values for one layer of a tree: the height of material directly above it, that
 * layer's gravity force, and a running total force. Inputs come through data links for density,
 * area, plane and crown height, the layer comes from Parent, and the tree comes from HookOn.
 * HookOn subscribes to each layer's spatial and force contents and to list changes. A plane change
 * anywhere then recomputes the height, and a force-content change recomputes the total. Outputs
 * fall back to 0.0 when anything needed is missing.
 */
using System;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Notification;
using Zennorio.DataFlow;
using Zennorio.Model;

namespace Zennorio.Content
{
    public class WeightAboveLayerContent : Content
    {
        /// <summary>
        /// Output slots exposed read-only through the matching providers, each with a
        /// positive-double validator.
        /// </summary>
        DataInput<double> height_directly_above;
        DataInput<double> gforce_for_layer;
        DataInput<double> total_gforce;
        /// <summary>
        /// Reusable subscriptions: the first routes each layer's SpatialContent Changed event to
        /// the height update, and the second routes GForceForLayerContent Changed events to the
        /// total update.
        /// </summary>
        EventSubscription plane_changed_subscription, dweight_changed_subscription;
        /// <summary>
        /// Set by HookOn and cleared by UnHook; while null, height and total both resolve to 0.0.
        /// </summary>
        TreeContent tree_cnt;

        public IDataLink<double> Density { get; private set; }
        public IDataLink<double> Area { get; private set; }
        public IDataLink<Plane> Plane { get; private set; }
        public IDataLink<double> CrownTotalHeight { get; private set; }
        public IDataProvider<double> HeightDirectlyAbove { get { return height_directly_above; } }
        public IDataProvider<double> GForceForLayer { get { return gforce_for_layer; } }
        public IDataProvider<double> TotalGForce { get { return total_gforce; } }

        internal WeightAboveLayerContent(WeightAboveLayerContentType type)
            : base(type)
        {
            RegisterDataFlowProperty(Density = new DataLink<double>());
            RegisterDataFlowProperty(Area = new DataLink<double>());
            RegisterDataFlowProperty(CrownTotalHeight = new DataLink<double>());
            RegisterDataFlowProperty(Plane = new DataLink<Plane>());
            RegisterDataFlowProperty(height_directly_above = new DataInput<double>() { Validator = Validators.Double.Positive });
            RegisterDataFlowProperty(gforce_for_layer = new DataInput<double>() { Validator = Validators.Double.Positive });
            RegisterDataFlowProperty(total_gforce = new DataInput<double>() { Validator = Validators.Double.Positive });
            plane_changed_subscription = new EventSubscription();
            plane_changed_subscription.Handler += OnHeightDirectlyAboveDepsCahnged;
            dweight_changed_subscription = new EventSubscription();
            dweight_changed_subscription.Handler += OnTotalGForceDepsChanged;
        }

        /// <summary>
        /// Two chains meet here: CrownTotalHeight and Plane feed the height, and the height feeds
        /// the layer force together with Density and Area. Raising each link right after
        /// subscribing computes current values at once.
        /// </summary>
        protected override void OnDataLinksConnected()
        {
            Density.Changed += OnGForceForLayerDepsChanged;
            Density.RaiseChanged();
            Area.Changed += OnGForceForLayerDepsChanged;
            Area.RaiseChanged();
            CrownTotalHeight.Changed += OnHeightDirectlyAboveDepsCahnged;
            CrownTotalHeight.RaiseChanged();
            Plane.Changed += OnHeightDirectlyAboveDepsCahnged;
            Plane.RaiseChanged();
            HeightDirectlyAbove.Changed += OnGForceForLayerDepsChanged;
            HeightDirectlyAbove.RaiseChanged();
        }

        private void OnGForceForLayerDepsChanged(object sender, EventArgs e)
        {
            UpdateGForceForLayer();
        }

        private void UpdateGForceForLayer()
        {
            // Any invalid input writes 0.0 instead of leaving an earlier force in place.
            if (Area.IsValid && Density.IsValid && HeightDirectlyAbove.IsValid)
            {
                gforce_for_layer.Value = StaticalAnalysis.CalculateGForceForLayer(this.Area.Value, this.HeightDirectlyAbove.Value, this.Density.Value);
            }
            else
            {
                gforce_for_layer.Value = 0.0;
            }
        }

        private void OnTotalGForceDepsChanged(object sender, EventArgs e)
        {
            UpdateTotalGForce();
        }

        private void UpdateTotalGForce()
        {
            // Sums the forces of this layer and every layer before it in the list, skipping layers
            // whose force content is invalid. Example: forces 5, 3 and 2 at indexes 0, 1 and 2
            // give 10 for the layer at index 2.
            var layer = base.Parent as LayerContent;
            if (layer != null && tree_cnt != null && this.GForceForLayer.IsValid)
            {
                double weight = 0.0;
                // IndexOf gives -1 when the parent layer is not in the tree's list; the loop then
                // never runs and the total is 0.0.
                int index = tree_cnt.Layers.IndexOf(layer);
                for (int i = index; i >= 0; i--)
                {
                    if (tree_cnt.Layers[i].GForceForLayerContent.IsValid)
                    {
                        weight += tree_cnt.Layers[i].GForceForLayerContent.Value.GForceForLayer.Value;
                    }
                }
				total_gforce.Value = weight;
            }
            else
            {
                total_gforce.Value = 0.0;
            }
        }

        private void OnHeightDirectlyAboveDepsCahnged(object sender, EventArgs e)
        {
            UpdateHeightDirectlyAbove();
        }

        internal void UpdateHeightDirectlyAbove()
        {
            var layer = base.Parent as LayerContent;
            if (tree_cnt != null && layer != null && Plane.IsValid && CrownTotalHeight.IsValid)
            {
                double height = 0.0;
                int index = tree_cnt.Layers.IndexOf(layer);
                // The first layer in the list measures up to the crown: Z is divided by 100 before
                // being subtracted. Example: crown height 12 and Z 850 give 12 - 8.5 = 3.5.
                if (index == 0)
                {
                    height = CrownTotalHeight.Value - (Plane.Value.Center.Z / 100.0);
                }
                else
                {
                    // Otherwise the nearest earlier layer with valid spatial content supplies the
                    // upper plane. Example: its Z 900 and this Z 700 give (900 - 700) / 100 = 2.
                    bool found = false;
                    for (int i = index - 1; i >= 0; i--)
                    {
                        var layerContent = tree_cnt.Layers[i];
                        if (layerContent.SpatialContent.IsValid && layerContent.SpatialContent.Value.IsValid)
                        {
                            height = (layerContent.SpatialContent.Value.Plane.Value.Center.Z - Plane.Value.Center.Z) / 100.0;
                            found = true;
                            break;
                        }
                    }
                    // Reached when no earlier layer has a valid plane, or when the parent is not
                    // in the list (index -1), so the crown formula applies.
                    if (!found)
                    {
                        height = CrownTotalHeight.Value - (Plane.Value.Center.Z / 100.0);
                    }
                }
                height_directly_above.Value = height;
            }
            else
            {
                height_directly_above.Value = 0.0;
            }
        }

        /// <summary>
        /// Keeps both subscriptions in step with the layer list: added layers are subscribed,
        /// removed ones unsubscribed and replaced ones swapped. A reset rebuilds from the current
        /// list, and a move changes no membership. No height or total is recomputed here.
        /// </summary>
        private void LayersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case Zennorio.ArborSonic3D.Utils.Notification.NotifyCollectionChangedAction.Add:
                    foreach (LayerContent item in e.NewItems)
                    {
                        this.plane_changed_subscription.Subscribe(item.SpatialContent, "Changed");
                        this.dweight_changed_subscription.Subscribe(item.GForceForLayerContent, "Changed");
                    }
                    return;

                case Zennorio.ArborSonic3D.Utils.Notification.NotifyCollectionChangedAction.Remove:
                    foreach (LayerContent item in e.OldItems)
                    {
                        this.plane_changed_subscription.Unsubscribe(item.SpatialContent);
                        this.dweight_changed_subscription.Unsubscribe(item.GForceForLayerContent);
                    }
                    return;

                case Zennorio.ArborSonic3D.Utils.Notification.NotifyCollectionChangedAction.Replace:
                    foreach (LayerContent item in e.OldItems)
                    {
                        this.plane_changed_subscription.Unsubscribe(item.SpatialContent);
                        this.dweight_changed_subscription.Unsubscribe(item.GForceForLayerContent);
                    }
                    foreach (LayerContent item in e.NewItems)
                    {
                        plane_changed_subscription.Subscribe(item.SpatialContent, "Changed");
                        dweight_changed_subscription.Subscribe(item.GForceForLayerContent, "Changed");
                    }
                    return;

                case Zennorio.ArborSonic3D.Utils.Notification.NotifyCollectionChangedAction.Reset:
                    this.plane_changed_subscription.Clear();
                    this.dweight_changed_subscription.Clear();
                    foreach (LayerContent item in this.tree_cnt.Layers)
                    {
                        this.plane_changed_subscription.Subscribe(item.SpatialContent, "Changed");
                        this.dweight_changed_subscription.Subscribe(item.GForceForLayerContent, "Changed");
                    }
                    return;

                case Zennorio.ArborSonic3D.Utils.Notification.NotifyCollectionChangedAction.Move:
                    return;

            }
        }

        /// <summary>
        /// Detaches any previous tree first so its layers stop notifying this content, then
        /// recomputes the height against the new tree. The total is not recomputed here, and tree
        /// must be non-null because its Layers are read at once.
        /// </summary>
        public void HookOn(TreeContent tree)
        {
            if (tree_cnt != null)
            {
                plane_changed_subscription.Clear();
                dweight_changed_subscription.Clear();
                tree_cnt.Layers.CollectionChanged -= LayersChanged;
            }
            tree_cnt = tree;
            tree_cnt.Layers.CollectionChanged += LayersChanged;
            foreach (var layer in tree_cnt.Layers)
            {
                plane_changed_subscription.Subscribe(layer.SpatialContent, "Changed");
                dweight_changed_subscription.Subscribe(layer.GForceForLayerContent, "Changed");
            }
            UpdateHeightDirectlyAbove();
        }

        /// <summary>
        /// With no tree left, the height update writes 0.0; the total force keeps its last value.
        /// </summary>
        public void UnHook()
        {
            if (tree_cnt != null)
            {
                plane_changed_subscription.Clear();
                dweight_changed_subscription.Clear();
                tree_cnt.Layers.CollectionChanged -= LayersChanged;
                tree_cnt = null;
                UpdateHeightDirectlyAbove();
            }
        }

        /// <summary>
        /// Nothing persists: the getter returns an empty SettingObject and the setter discards its
        /// input.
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
