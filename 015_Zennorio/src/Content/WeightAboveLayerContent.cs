/*
 * Derives three values for one layer of a tree: the height up to the next layer, the weight
 * directly above it and the accumulated weight above it. Plane and CrownTotalHeight, together with
 * the planes of higher layers, feed HeightDirectlyAbove. That height, Area and Density feed
 * WeightDirectlyAbove. Changes in other layers' weight contents feed TotalWeightAbove. HookOn
 * attaches the content to a TreeContent, subscribes to every layer's SpatialContent and
 * WeightAboveLayerContent, and follows list changes. UnHook detaches it. The layer's position
 * comes from finding its Parent LayerContent in tree.Layers, where index 0 is the top.
 */
using System;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Notification;
using Zennorio.Parser;
using Zennorio.Model;

using Zennorio.DataFlow;

namespace Zennorio.Content
{
    public class WeightAboveLayerContent : Content
    {
        /// <summary>
        /// Null while unhooked; the height and total weight then fall back to 0.0.
        /// </summary>
        private TreeContent tree_cnt;

        #region construction.
        internal WeightAboveLayerContent(WeightAboveLayerContentType type) : base(type)
        {
            RegisterDataFlowProperty(Density = new DataLink<double>(), isPrimary: false);
            RegisterDataFlowProperty(Area = new DataLink<double>(), isPrimary: false);

            RegisterDataFlowProperty(CrownTotalHeight = new DataLink<double>(), isPrimary: false);
            RegisterDataFlowProperty(Plane = new DataLink<Plane>(), isPrimary: false);

            // Double.Positive rejects zero, negatives, NaN and infinity, so the 0.0 fallbacks
            // written below do not satisfy it.
            RegisterDataFlowProperty(height_directly_above =
                new DataInput<double>() { Validator = Validators.Double.Positive }, false, isDerived: true);

            RegisterDataFlowProperty(weight_directly_above =
                new DataInput<double>() { Validator = Validators.Double.Positive }, false, isDerived: true);

            RegisterDataFlowProperty(total_weight_above =
                new DataInput<double>() { Validator = Validators.Double.Positive }, false, isDerived: true);

            // One subscription object per handler lets HookOn and UnHook drop every per-layer
            // handler at once with Clear.
            plane_changed_subscription = new EventSubscription();
            plane_changed_subscription.Handler += OnHeightDirectlyAboveDepsCahnged;

            dweight_changed_subscription = new EventSubscription();
            dweight_changed_subscription.Handler += OnTotalWightAboveDepsChanged;
        }
        #endregion

        #region Values

        public IDataLink<double> Density { get; private set; }
        public IDataLink<double> Area { get; private set; }

        public IDataLink<Plane> Plane { get; private set; }
        public IDataLink<double> CrownTotalHeight { get; private set; }

        public IDataProvider<double> HeightDirectlyAbove => height_directly_above;
        public IDataProvider<double> WeightDirectlyAbove => weight_directly_above;
        public IDataProvider<double> TotalWeightAbove => total_weight_above;

        private readonly DataInput<double> height_directly_above;
        private readonly DataInput<double> weight_directly_above;
        private readonly DataInput<double> total_weight_above;

        private EventSubscription plane_changed_subscription;
        private EventSubscription dweight_changed_subscription;

        /// <summary>
        /// The height handlers are wired before HookOn-independent weight inputs finish.
        /// HeightDirectlyAbove is subscribed last, so the final RaiseChanged recomputes the weight
        /// from a height that was already set before that handler existed.
        /// </summary>
        protected override void OnDataLinksConnected()
        {
            Density.Changed += OnWeightDirectlyAboveDepsChanged;
            Density.RaiseChanged();

            Area.Changed += OnWeightDirectlyAboveDepsChanged;
            Area.RaiseChanged();

            CrownTotalHeight.Changed += OnHeightDirectlyAboveDepsCahnged;
            CrownTotalHeight.RaiseChanged();

            Plane.Changed += OnHeightDirectlyAboveDepsCahnged;
            Plane.RaiseChanged();


            HeightDirectlyAbove.Changed += OnWeightDirectlyAboveDepsChanged;
            HeightDirectlyAbove.RaiseChanged();
        }

        private void OnWeightDirectlyAboveDepsChanged(object sender, EventArgs e)
        {
            UpdateWeightDirectlyAbove();
        }

        /// <summary>
        /// Weight comes from StaticalAnalysis.ForceToLayerFromOwnWeight(area, height, density); any
        /// invalid input yields 0.0 instead.
        /// </summary>
        private void UpdateWeightDirectlyAbove()
        {
            if (Area.IsValid && Density.IsValid && HeightDirectlyAbove.IsValid)
            {
                weight_directly_above.Value = StaticalAnalysis.ForceToLayerFromOwnWeight(Area.Value,
                    HeightDirectlyAbove.Value, Density.Value);
            }
            else
                weight_directly_above.Value = 0.0;
        }

        private void OnTotalWightAboveDepsChanged(object sender, EventArgs e)
        {
            UpdateTotalWeightAbove();
        }

        /// <summary>
        /// Sums WeightDirectlyAbove over this layer and every layer above it. For example, with
        /// direct weights 10, 20 and 30 at indices 0, 1 and 2, the layer at index 1 gets 30 and the
        /// one at index 2 gets 60. If the layer is not in the list, IndexOf returns -1 and the
        /// total is 0.
        /// </summary>
        private void UpdateTotalWeightAbove()
        {
            if (Parent is LayerContent layer && tree_cnt != null && WeightDirectlyAbove.IsValid)
            {
                double total_w = 0;
                int i_thislayer = tree_cnt.Layers.IndexOf(layer);
                for (int i = i_thislayer; i >= 0; --i)
                {
                    // A layer whose weight content is not valid contributes nothing.
                    if (tree_cnt.Layers[i].WeightAboveLayerContent.IsValid)
                        total_w += tree_cnt.Layers[i].WeightAboveLayerContent.Value.WeightDirectlyAbove.Value;
                }
                total_weight_above.Value = total_w;
            }
            else
                total_weight_above.Value = 0.0;
        }

        private void OnHeightDirectlyAboveDepsCahnged(object sender, EventArgs e)
        {
            UpdateHeightDirectlyAbove();
        }

        /// <summary>
        /// The top layer measures from CrownTotalHeight: crown 12 with plane Z 800 gives 12 -
        /// 800/100 = 4. Other layers use the nearest higher layer with valid spatial content: Z
        /// 1000 above and 800 here give (1000 - 800)/100 = 2. If no such layer exists, or the layer
        /// is missing from the list (index -1), the crown formula is used.
        /// </summary>
        internal void UpdateHeightDirectlyAbove()
        {

            if (tree_cnt != null && Parent is LayerContent current_layer
                && Plane.IsValid && CrownTotalHeight.IsValid)
            {
                double height = 0.0; // height between this and above layers.

                int i = tree_cnt.Layers.IndexOf(current_layer);
                if (0 == i) // highest layer
                {
                    height = CrownTotalHeight.Value -
                        (Plane.Value.Center.Z / 100.0);
                }
                else
                {
                    // Calculate distance between this layer's and the one above
                    bool result_found = false;
                    for (int j = i - 1; j >= 0; j--)
                    {
                        LayerContent l_content = tree_cnt.Layers[j];
                        if (l_content.SpatialContent.IsValid && l_content.SpatialContent.Value.IsValid)
                        {
                            height = (l_content.SpatialContent.Value.Plane.Value.Center.Z -
                                Plane.Value.Center.Z) / 100.0;
                            result_found = true;
                            break;
                        }
                    }

                    if (!result_found)
                    {
                        height = CrownTotalHeight.Value -
                            Plane.Value.Center.Z / 100.0;
                    }
                }

                height_directly_above.Value = height;
            }
            else
                height_directly_above.Value = 0.0; // ASSERT: Layer content isn't yet created.
        }

        /// <summary>
        /// Keeps the per-layer subscriptions in step with the list. Reset clears everything and
        /// resubscribes to the current layers. Move and other actions change nothing. No value is
        /// recalculated here; values update only when a subscribed event fires later.
        /// </summary>
        private void LayersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (LayerContent item in e.NewItems)
                    {
                        plane_changed_subscription.Subscribe(item.SpatialContent, "Changed");
                        dweight_changed_subscription.Subscribe(item.WeightAboveLayerContent, "Changed");
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (LayerContent item in e.OldItems)
                    {
                        plane_changed_subscription.Unsubscribe(item.SpatialContent);
                        dweight_changed_subscription.Unsubscribe(item.WeightAboveLayerContent);
                    }
                    break;

                case NotifyCollectionChangedAction.Replace:
                    foreach (LayerContent item in e.OldItems)
                    {
                        plane_changed_subscription.Unsubscribe(item.SpatialContent);
                        dweight_changed_subscription.Unsubscribe(item.WeightAboveLayerContent);
                    }
                    foreach (LayerContent item in e.NewItems)
                    {
                        plane_changed_subscription.Subscribe(item.SpatialContent, "Changed");
                        dweight_changed_subscription.Subscribe(item.WeightAboveLayerContent, "Changed");
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    plane_changed_subscription.Clear();
                    dweight_changed_subscription.Clear();
                    foreach (LayerContent item in tree_cnt.Layers)
                    {
                        plane_changed_subscription.Subscribe(item.SpatialContent, "Changed");
                        dweight_changed_subscription.Subscribe(item.WeightAboveLayerContent, "Changed");
                    }
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// Any previous tree is detached first, so handlers are not doubled. The new tree must not
        /// be null, since its Layers is dereferenced right away. The height is recomputed at the
        /// end so it reflects the new tree without waiting for an event.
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
            foreach (LayerContent l in tree_cnt.Layers)
            {
                plane_changed_subscription.Subscribe(l.SpatialContent, "Changed");
                dweight_changed_subscription.Subscribe(l.WeightAboveLayerContent, "Changed");
            }

            UpdateHeightDirectlyAbove();
        }

        /// <summary>
        /// Does nothing when not hooked; otherwise it detaches and recomputes, which sets the
        /// height to 0.0 because tree_cnt is now null.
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
        #endregion

        /// <summary>
        /// All values are derived, so the state is empty and incoming state is ignored.
        /// </summary>
        public override ISettingNode SerializedState
        {
            get => new SettingObject();
            set { }
        }
    }
}
