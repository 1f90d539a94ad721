/*
 * Drives the time panel for one tree. The tree's layers are bound to the panel's list, and the
 * selected layer's time content is shown in a row-based time editor docked in the panel, alongside
 * a general editor obtained from the registry. The time editor is shown only while the selected
 * layer's spatial content is valid. The controller keeps a TreeChanged subscription on that
 * spatial content, moves it whenever the selection changes, and refreshes the editors on a change
 * while the panel is active or when the panel becomes active. Programmatic selections are counted
 * in selected_item_busy, so only user selections raise ItemSelectionChanged.
 */
using Zennorio.Content;
using Zennorio.Gui;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;
using System;
using Zennorio.ArborSonic3D;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.Controller
{
    internal class TimeController : IDisposableObject, IItemSelector
    {
        private bool m_bIsDisposed = false;

        private IRegistry reg;
        private TreeContent tree_content;
        private TimePanel gui;
        /// <summary>
        /// The layer whose spatial content currently holds the TreeChanged subscription. It is kept
        /// so that subscription can be removed when the selection moves.
        /// </summary>
        private LayerContent selected_layer;
        /// <summary>
        /// Created the first time a layer with valid spatial data is shown, then reused by
        /// assigning Data.
        /// </summary>
        private IEditor editor;
        /// <summary>
        /// Obtained once in SetupGui and docked permanently. Only its Data follows the selection.
        /// </summary>
        private IDataEditor<TimeContent> general_editor;
        private int selected_item_busy = 0;

        public TimeController(IRegistry registry, TreeContent tree_content)
        {
            Ensure.IsNotNull(registry, nameof(registry));
            Ensure.IsNotDisposed(tree_content, nameof(tree_content));

            this.reg = registry;
            this.tree_content = tree_content;

            // SetupGui hooks the list's SelectedIndexChanged before SetupContents binds the layer
            // collection.
            this.SetupGui();
            this.SetupContents();
        }

        public bool IsDisposed { get { return this.m_bIsDisposed; } }

        public event DisposingEventHandler Disposing;

        protected void RaiseDisposing(bool bIsDisposeCall)
        {
            if (this.Disposing != null)
            {
                Disposing(this, new DisposingEventArgs(bIsDisposeCall));
                this.Disposing = null;
            }
        }

        ~TimeController()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool bIsDisposing)
        {
            if (!this.m_bIsDisposed)
            {
                this.RaiseDisposing(bIsDisposing);

                if (
                    bIsDisposing
                    )
                {
                    if (this.editor != null)
                    {
                        if (!this.editor.IsDisposed)
                        {
                            this.editor.Dispose();
                        }
                    }

                    if (this.gui != null)
                    {
                        if (!this.gui.IsDisposed)
                        {
                            this.gui.LayerList.Items = null;
                            this.gui.Dispose();
                            this.gui = null;
                        }
                    }
                }

                this.m_bIsDisposed = true;
            }
        }

        private void SetupContents()
        {
            this.gui.LayerList.Items = this.tree_content.Layers;
        }

        public Gui.PanelBase Panel { get { return this.gui; } }

        private void SetupGui()
        {
            this.gui = new TimePanel();
            this.gui.SetupTranslation(this.reg.GetPrefered<ITranslator>());
            this.gui.IsActiveChanged += this.GuiIsActiveChanged;
            this.gui.LayerList.SelectedIndexChanged += (s, e) =>
            {
                this.UpdateSelectedLayer();
                if (this.selected_item_busy == 0) this.OnLayerSelectionChanged();
            };

            // Resolved through a registry provider. It starts with no data until a valid layer is
            // shown.
            this.general_editor = this.reg.GetOne<IObjectProvider<IDataEditor<TimeContent>>>().Get();
            this.general_editor.Data = null;
            this.gui.DockGeneralEditor(this.general_editor.Control);
        }

        private void GuiIsActiveChanged(object sender, EventArgs e)
        {
            // Spatial edits made while the panel was hidden are picked up when it is shown.
            if (this.gui.IsActive)
            {
                this.UpdateSelectedLayerEditors();
            }

            if (
                this.editor != null &&
                this.editor.Control is IActivateable
                )
            {
                ((IActivateable)this.editor.Control).IsActive = this.gui.IsActive;
            }
        }

        /// <summary>
        /// Undocks and disposes the time editor and clears the general editor's data. Nulling
        /// editor makes the next UpdateSelectedLayerEditors create a fresh editor.
        /// </summary>
        private void ReleaseEditors()
        {
            if (this.editor != null &&
                !this.editor.IsDisposed
                )
            {
                this.gui.UndockControl(this.editor.Control);
                this.editor.Dispose();
            }

            if (this.general_editor != null &&
                !this.general_editor.IsDisposed
                )
            {
                this.general_editor.Data = null;
            }

            this.editor = null;
        }

        /// <summary>
        /// Unsubscribes from the previous layer first, so that layer's later spatial changes no
        /// longer refresh these editors. The same IsValid check guards both the unsubscribe and the
        /// subscribe.
        /// </summary>
        private void UpdateSelectedLayer()
        {
            if (this.selected_layer != null &&
                this.selected_layer.SpatialContent.IsValid)
            {
                this.selected_layer.SpatialContent.Value.TreeChanged -= this.SelectedLayerSpatialContentChanged;
            }
            
            // Indexes the tree's Layers directly, the same collection bound to the list.
            this.selected_layer = this.gui.LayerList.SelectedIndex != -1 ? this.tree_content.Layers[this.gui.LayerList.SelectedIndex] : null;

            if (this.selected_layer != null &&
                this.selected_layer.SpatialContent.IsValid)
            {
                this.selected_layer.SpatialContent.Value.TreeChanged += this.SelectedLayerSpatialContentChanged;
            }

            this.UpdateSelectedLayerEditors();
        }

        /// <summary>
        /// Has three outcomes. With no selection, the editors are hidden and the time editor's data
        /// is cleared. With a selection whose spatial content is missing or invalid, the no-data
        /// label is shown and the editors are hidden. With valid spatial data, the time editor is
        /// created or re-pointed and then shown.
        /// </summary>
        private void UpdateSelectedLayerEditors()
        {
            if (this.gui.LayerList.SelectedIndex != -1)
            {
                if (this.selected_layer.SpatialContent.Value != null &&
                    this.selected_layer.SpatialContent.Value.IsValid)
                {
                    if (this.editor == null)
                    {
                        TimeContent content = this.selected_layer.TimeContent.Value;
                        // The project options are read only when the editor is created.
                        ProjectContent project = (ProjectContent)this.tree_content.Parent;

                        this.editor = new Zennorio.Content.RowBasedTimeContentEditor(content.Type.Registry, project.ProjectOptions.Value);
                        this.editor.Data = content;
                        this.gui.DockControl(this.editor.Control);
                    }
                    else
                    {
                        this.editor.Data = this.selected_layer.TimeContent.Value;
                    }
                    this.gui.NoValidSpatialDataLabelVisible = false;
                    // Shown before activation: the editor's reader state reaches only a shown control.
                    this.gui.ShowEditors();
                    if (this.editor != null &&
                        this.editor.Control is IActivateable)
                    {
                        ((IActivateable)this.editor.Control).IsActive = this.gui.IsActive;
                    }
                    // The general editor is filled only in the valid case. In the invalid case it
                    // keeps the previous data behind the hidden editors.
                    this.general_editor.Data = this.selected_layer.TimeContent.Value;
                }
                else
                {
                    this.gui.NoValidSpatialDataLabelVisible = true;
                    this.gui.HideEditors();
                }
            }
            else
            {
                this.gui.NoValidSpatialDataLabelVisible = false;
                this.gui.HideEditors();

                if (this.editor != null)
                    this.editor.Data = null;
            }
        }

        /// <summary>
        /// Ignores events from any content other than the selected layer's. While the panel is
        /// inactive, the refresh waits for GuiIsActiveChanged.
        /// </summary>
        private void SelectedLayerSpatialContentChanged(object sender, EventArgs e)
        {
            if (this.gui != null)
            {
                if (sender == this.selected_layer.SpatialContent.Value)
                {
                    if (this.gui.IsActive)
                    {
                        this.UpdateSelectedLayerEditors();
                    }
                }
            }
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
        public SelectedItemType SelectedItemType{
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

        internal void StopTimeRowReader()
        {
            if (this.IsDisposed) return;

            // Acts only when a time editor exists and is the row-based type. Otherwise the call
            // does nothing.
            Zennorio.Content.RowBasedTimeContentEditor editor = this.editor as Zennorio.Content.RowBasedTimeContentEditor;

            if (editor != null)
            {
                editor.StopTimeRowReader();
            }
        }
    }
}
