/*
 * Drives the spatial panel for one tree. The tree's layer collection is bound to the panel's list,
 * and a single spatial editor is pointed at whichever layer is selected and docked into the
 * splitter's second pane. The add, copy, remove and rename controls become changes on layers.
 * Creating and deleting layers is left to the handlers of AddNewLayer and RemoveLayer. The
 * controller then moves a new layer's plane height clear of the other layers and selects it.
 * Selections made through the public select methods are counted in selected_item_busy, so only
 * user selections raise ItemSelectionChanged.
 */
using Zennorio.ArborSonic3D;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Notification;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Content;
using Zennorio.Gui;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;
using System;
using System.Windows.Forms;

namespace Zennorio.Controller
{
    internal class SpatialController : IDisposableObject, IItemSelector
    {
        /// <summary>
        /// Guards Dispose(bool) so its body runs at most once.
        /// </summary>
        private bool m_bIsDisposed = false;

        private IRegistry reg;
        private TreeContent tree_content;
        private SpatialPanel gui;
        /// <summary>
        /// Created on the first layer selection and reused afterwards. Later selections only swap
        /// its Data and re-dock its control.
        /// </summary>
        private IEditor spatial_editor;
        /// <summary>
        /// A nesting counter, not a flag. It is raised around programmatic selection changes, and
        /// while it is nonzero the list's SelectedIndexChanged handler skips
        /// OnLayerSelectionChanged.
        /// </summary>
        private int selected_item_busy = 0;

        /// <summary>
        /// The handler creates the layer and returns it. LayerAdd and LayerClone need the returned
        /// layer to set its plane height and select it.
        /// </summary>
        public delegate LayerContent AddNewLayerDelegate(object sender, EventArgs e);
        public event AddNewLayerDelegate AddNewLayer;
        /// <summary>
        /// Raised once per selected layer, carrying that layer's index in the list.
        /// </summary>
        public event ArgumentEventHandler<int> RemoveLayer;

        public SpatialController(IRegistry registry, TreeContent tree_content)
        {
            Ensure.IsNotNull(registry, nameof(registry));
            // The tree content must still be alive, because SetupGui binds its Layers to the list
            // right away.
            Ensure.IsNotDisposed(tree_content, nameof(tree_content));

            this.reg = registry;
            this.tree_content = tree_content;

            this.SetupGui();
        }

        public bool IsDisposed { get { return this.m_bIsDisposed; } }

        public event DisposingEventHandler Disposing;

        protected void RaiseDisposing(bool bIsDisposeCall)
        {
            if (this.Disposing != null)
            {
                Disposing(this, new DisposingEventArgs(bIsDisposeCall));
                // Clearing the event after raising it makes each subscriber hear about disposal at
                // most once.
                this.Disposing = null;
            }
        }

        ~SpatialController()
        {
            // With false, only the disposed flag is set. The editor and panel are not touched from
            // the finalizer.
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The editor is released before the panel whose pane holds its control.
        /// </summary>
        protected virtual void Dispose(bool bIsDisposing)
        {
            if (!this.m_bIsDisposed)
            {
                this.RaiseDisposing(bIsDisposing);

                if (
                    bIsDisposing
                    )
                {
                    if (this.spatial_editor != null)
                    {
                        this.spatial_editor.Dispose();
                        this.spatial_editor = null;
                    }

                    if (this.gui != null)
                    {
                        if (!this.gui.IsDisposed)
                        {
                            // Unbinds the tree's layer collection from the list before the panel
                            // itself is disposed.
                            this.gui.LayerList.Items = null;
                            this.gui.Dispose();
                            this.gui = null;
                        }
                    }
                }

                this.m_bIsDisposed = true;
            }
        }

        public Gui.PanelBase Panel { get { return this.gui; } }

        private void SetupGui()
        {
            this.gui = new SpatialPanel();
            this.gui.SetupTranslation(this.reg.GetPrefered<ITranslator>());
            this.gui.IsActiveChanged += this.GuiIsActiveChanged;
            this.gui.LayerAddButton.Click += this.LayerAdd;
            this.gui.LayerRemoveButton.Click += this.LayerRemove;
            this.gui.LayerCopyButton.Click += this.LayerClone;
            this.gui.LayerNameEdit.TextChanged += this.LayerNameChanged;
            // Runs in a fixed order: the toolbar state, then the editor swap, then the
            // notification. Listeners therefore see the editor already showing the new layer.
            this.gui.LayerList.SelectedIndexChanged += (s, e) =>
            {
                this.UpdateLayerToolStrip();
                this.UpdateSelectedLayer();
                if (this.selected_item_busy == 0) this.OnLayerSelectionChanged();
            };

            this.gui.LayerList.Items = this.tree_content.Layers;

            this.UpdateLayerToolStrip();
        }

        /// <summary>
        /// Remove and Copy both act on the selection, so they are disabled when nothing is
        /// selected.
        /// </summary>
        private void UpdateLayerToolStrip()
        {
            bool bHaveSelection = this.gui.LayerList.SelectedIndices.Count > 0;
            this.gui.LayerRemoveButton.Enabled = bHaveSelection;
            this.gui.LayerCopyButton.Enabled = bHaveSelection;
        }

        /// <summary>
        /// First detaches the editor from its old layer: it clears Data, deactivates the control
        /// and removes it from the pane. It re-docks the editor only if a layer is selected, so an
        /// empty selection leaves the pane empty while the editor object is kept.
        /// </summary>
        private void UpdateSelectedLayer()
        {
            LayerContent layer = this.gui.LayerList.SelectedLayer;

            if (this.spatial_editor != null)
            {
                this.spatial_editor.Data = null;

                if (this.spatial_editor.Control is IActivateable)
                {
                    ((IActivateable)this.spatial_editor.Control).Deactivate();
                }

                this.gui.Splitter.Panel2.Controls.Remove(this.spatial_editor.Control);
            }

            if (layer != null)
            {
                SpatialContent spatialContent = layer.SpatialContent.Value;

                // Assumes a layer's parent is a TreeContent whose parent is a ProjectContent. The
                // project options are passed only when the editor is first created.
                TreeContent tree = ((TreeContent)layer.Parent);
                ProjectContent project = ((ProjectContent)tree.Parent);

                if (this.spatial_editor == null)
                {
                    this.spatial_editor = new Zennorio.Content.OuterExtSpatialContentEditor(spatialContent.Type.Registry, project.ProjectOptions.Value);
                    this.spatial_editor.AutoApplyChanges = true;
                    this.spatial_editor.Control.Dock = DockStyle.Fill;
                }

                this.spatial_editor.Data = spatialContent;

                this.gui.Splitter.Panel2.Controls.Add(this.spatial_editor.Control);

                this.gui.LayerNameEdit.Text = layer.LayerName.Value;
                this.gui.LayerNameBox.Enabled = true;
                this.gui.LayerNameBox.Visible = true;

                this.spatial_editor.Control.Show();
                this.spatial_editor.Control.BringToFront();

                // The control is activated only while the panel itself is active. Otherwise
                // GuiIsActiveChanged sets its state when the panel becomes active.
                if (
                    this.spatial_editor.Control is IActivateable &&
                    this.gui.IsActive
                    )
                {
                    ((IActivateable)this.spatial_editor.Control).Activate();
                }
            }
            else
            {
                this.gui.LayerNameBox.Visible = false;
                this.gui.LayerNameBox.Enabled = false;
            }
        }

        /// <summary>
        /// Mirrors the panel's active state onto the editor's control, if that control supports
        /// activation.
        /// </summary>
        private void GuiIsActiveChanged(object sender, EventArgs e)
        {
            if (
                this.spatial_editor != null &&
                this.spatial_editor.Control is IActivateable
                )
            {
                ((IActivateable)this.spatial_editor.Control).IsActive = this.gui.IsActive;
            }
        }

        private void LayerNameChanged(object sender, System.EventArgs e)
        {
            LayerContent layer = this.gui.LayerList.SelectedLayer;

            // Writes only on a real difference. When UpdateSelectedLayer fills the box from the
            // layer, the resulting TextChanged finds equal values and does not write the name
            // back.
            if (layer.LayerName.Value != this.gui.LayerNameEdit.Text)
                layer.LayerName.Value = this.gui.LayerNameEdit.Text;
        }

        private void LayerAdd(object sender, EventArgs e)
        {
            // Captured before the handler runs, so the height reference is the layer that was
            // selected at click time.
            LayerContent selectedLayer = this.gui.LayerList.SelectedLayer;

            if (this.AddNewLayer == null)
                return;

            var new_layer = this.AddNewLayer(this, EventArgs.Empty);

            // Without a selected layer, the new layer keeps whatever plane height the handler gave
            // it.
            if (selectedLayer != null)
            {
                OuterExtSpatialContent reference = (OuterExtSpatialContent)selectedLayer.Find("Spatial");
                OuterExtSpatialContent target = (OuterExtSpatialContent)new_layer.Find("Spatial");

                // Starts one unit above the rounded reference height, then steps up by 1 until the
                // layer is at least 1 away from every other layer. Example: the reference is at
                // 2.4 and another layer is at 3.5. The height tries 3 (0.6 and 0.5 away), then 4
                // (0.5 from 3.5), and settles on 5.
                target.PlaneHeight.Value = Math.Round(reference.PlaneHeight.Value) + 1;
                while (this.IsTooCloseToOtherLayers(new_layer))
                {
                    target.PlaneHeight.Value += 1;
                }
            }

            this.SelectLayer(new_layer);
        }

        /// <summary>
        /// Like LayerAdd, but it always needs a selection, and it also copies the reference layer's
        /// sensor positions through Clone. Height placement follows the same
        /// round-plus-one-and-step rule.
        /// </summary>
        private void LayerClone(object sender, EventArgs e)
        {
            LayerContent selectedLayer = null;

            // Uses the list's SelectedIndex, not SelectedLayer, to find the reference layer.
            if (this.gui.LayerList.SelectedIndex != -1)
                selectedLayer = this.gui.LayerList.Items[this.gui.LayerList.SelectedIndex];

            if (selectedLayer == null)
                return;

            var new_layer = this.AddNewLayer(this, EventArgs.Empty);
            OuterExtSpatialContent reference = (OuterExtSpatialContent)selectedLayer.Find("Spatial");
            OuterExtSpatialContent target = (OuterExtSpatialContent)new_layer.Find("Spatial");

            if (reference.SensorPositions.Value != null)
                target.SensorPositions.Value = reference.SensorPositions.Value.Clone();

            target.PlaneHeight.Value = Math.Round(reference.PlaneHeight.Value) + 1;
            while (this.IsTooCloseToOtherLayers(new_layer))
            {
                target.PlaneHeight.Value += 1;
            }

            this.SelectLayer(new_layer);
        }

        private void LayerRemove(object sender, EventArgs e)
        {
            if (this.gui.LayerList.SelectedIndices.Count > 0)
            {
                // The second button, No, is the default, so pressing Enter does not delete.
                DialogResult result = MessageBox.Show(this.gui.FindForm(),
                    CsvTranslations.Get("SpatialPanel", "LayerDeletionConfirmation_Message"),
                    CsvTranslations.Get("SpatialPanel", "LayerRemoveButton"),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                if (result != DialogResult.Yes)
                    return;

                // The selected indices are copied out first, because each removal can change the
                // list's selection while the loop is still running.
                int[] indices = new int[this.gui.LayerList.SelectedIndices.Count];
                this.gui.LayerList.SelectedIndices.CopyTo(indices, 0);

                if (this.RemoveLayer != null)
                {
                    // Removes from the last copied index to the first. Example: with indices 1 and
                    // 3 selected, removing 3 first leaves index 1 still pointing at the intended
                    // layer.
                    for (int i = indices.Length - 1; i >= 0; i--)
                        this.RemoveLayer(this, new ArgumentEventArgs<int>(indices[i]));
                }
            }
        }

        /// <summary>
        /// Finds the layer by reference. Setting SelectedIndex here goes through the list handler
        /// while busy is 0, so ItemSelectionChanged is raised. A layer not in the list changes
        /// nothing.
        /// </summary>
        private void SelectLayer(LayerContent layer)
        {
            if (layer == null)
                return;

            int index;
            for (index = 0; index < this.gui.LayerList.Items.Count; index++)
            {
                if (this.gui.LayerList.Items[index] == layer)
                    break;
            }

            // The loop ends with index equal to Count only when no item matched.
            if (index != this.gui.LayerList.Items.Count)
            {
                this.gui.LayerList.SelectedIndex = index;
                this.gui.LayerNameEdit.Focus();
            }
        }

        /// <summary>
        /// A layer counts as too close when its plane height differs from another layer's by less
        /// than 1. A gap of exactly 1 is allowed, and the layer itself is skipped by reference.
        /// </summary>
        private bool IsTooCloseToOtherLayers(LayerContent layer)
        {
            OuterExtSpatialContent spatial = (OuterExtSpatialContent)layer.Find("Spatial");

            for (int i = 0; i < this.gui.LayerList.Items.Count; i++)
            {
                LayerContent other_layer = this.gui.LayerList.Items[i];

                if (other_layer == layer)
                    continue;

                OuterExtSpatialContent other_spatial = (OuterExtSpatialContent)other_layer.Find("Spatial");

                double diff = Math.Abs(other_spatial.PlaneHeight.Value - spatial.PlaneHeight.Value);
                if (diff < 1)
                {
                    return true;
                }
            }

            return false;
        }

        public event EventHandler ItemSelectionChanged;

        private void OnLayerSelectionChanged()
        {
            if (this.ItemSelectionChanged != null)
                this.ItemSelectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reports Layer whenever the tree has any layer, whether or not one is selected.
        /// </summary>
        public SelectedItemType SelectedItemType
        {
            get
            {
                if (this.tree_content.Layers.Count > 0)
                {
                    return SelectedItemType.Layer;
                }
                else
                {
                    return SelectedItemType.None;
                }
            }
        }

        public void SelectMultilayer()
        {
            if (this.gui == null || this.gui.IsDisposed) return;

            // The counter keeps this programmatic selection of the first layer from raising
            // ItemSelectionChanged.
            this.selected_item_busy++;
            if (this.tree_content.Layers.Count > 0)
                this.gui.LayerList.SelectedIndex = 0;
            this.selected_item_busy--;
        }

        public void SelectLayer(int index)
        {
            if (this.gui == null || this.gui.IsDisposed) return;

            this.selected_item_busy++;
            if (this.gui.LayerList.Items.Count > 0)
                this.gui.LayerList.SelectedIndex = (index >= 0 && index < this.gui.LayerList.Items.Count) ? index : -1;
            this.selected_item_busy--;
        }

        /// <summary>
        /// Returns -1 once the panel is gone.
        /// </summary>
        public int SelectedLayerIndex { get { return (this.gui == null || this.gui.IsDisposed) ? -1 : this.gui.LayerList.SelectedIndex; } }

        internal void StopCaliper()
        {
            if (this.IsDisposed) return;

            // Acts only when a layer has been shown and the editor is the concrete spatial editor
            // type. Otherwise the call does nothing.
            Zennorio.Content.OuterExtSpatialContentEditor editor = this.spatial_editor as Zennorio.Content.OuterExtSpatialContentEditor;

            if (editor != null)
            {
                editor.StopCaliper();
            }
        }
    }
}
