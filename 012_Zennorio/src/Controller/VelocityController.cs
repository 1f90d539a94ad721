/*
 * Connects a velocity panel to the layer list of a tree content and decides what the panel draws.
 * Each layer gets a child node under one root node, which stands for the multilayer view, and a
 * LayerData entry in the multilayer stage. An index map keeps a layer's position in both lists,
 * and layer add, remove and move events update all three together. Selection and view changes pick
 * the stage or display to show: empty, graph, 2D map, 3D map, matrix, cracks or multilayer.
 * Reference velocity edits in the panel go into the selected layer's content and come back as
 * stage bounds and colour bar labels. The constructor's setup order matters, because later steps
 * read objects that earlier steps create.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.IO.Compression;

using Zennorio.Content;
using Zennorio.Gui;
using Zennorio.Model.Math;
using Zennorio.View;
using Zennorio.Model.Units;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.Model;
using Zennorio.Log;
using Zennorio.OldCommon.Module;
using Zennorio.ArborSonic3D.Utils.Collections;
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Notification;


namespace Zennorio.Controller
{
	/// <summary>
	/// Exposes the panel through Panel and the current selection through IItemSelector, so other
	/// code can follow or drive which layer is shown.
	/// </summary>
	internal class VelocityController : IDisposableObject, IItemSelector
	{
		/// <summary>
		/// Set once by Dispose(bool), so the second and later calls do nothing.
		/// </summary>
		bool m_bIsDisposed;
		private IRegistry registry;
		private IApplicationSettings settings;
		/// <summary>
		/// The colour bar renderer below is one instance shared by all four velocity stages, so
		/// updating it once updates the scale shown by any of them.
		/// </summary>
		private IColorSchemeList color_schemes;
		private ColorSchemeBar color_scheme_rnd;
		private TreeContent tree_content;

		/// <summary>
		/// Root of the element tree; selecting it means the multilayer view, and its children are
		/// the layers in list order.
		/// </summary>
		private System.Windows.Forms.TreeNode elem_root;
		/// <summary>
		/// Position of each layer. It must equal the layer's index both among the root's child
		/// nodes and in multilayer_stage.Layers, because every per-layer lookup goes through it.
		/// </summary>
		private System.Collections.Generic.Dictionary<LayerContent, int> indices;
		/// <summary>
		/// Keyed by the layer's LayerName provider object, because that object is the sender of the
		/// Changed event LayerNameChanged receives.
		/// </summary>
		private System.Collections.Generic.Dictionary<object, LayerContent> layer_name_map;
		/// <summary>
		/// Together with selected_layer this decides which branch UpdateCurrentStage takes;
		/// selected_layer is meaningful only when the type is Layer.
		/// </summary>
		private SelectedItemType selected_item_type;
		private LayerContent selected_layer;

		private EmptyStage empty_stage;
		private LayerVelocityGraphStage layer_graph_stage;
		private LayerVelocity2DMapStage layer_map2d_stage;
		private LayerVelocity3DMapStage layer_map3d_stage;
		private MultilayerStage multilayer_stage;
		/// <summary>
		/// Re-entry counter: while AutoRotateMultilayerIntersectionPlane writes rotation and offset
		/// to the panel, MultilayerIntersectionPlaneChanged sees a nonzero count and does not
		/// rebuild the plane from panel values.
		/// </summary>
		private int intersection_plane_busy;

		private VelocityPanel gui;

		/// <summary>
		/// Nonzero while SelectMultilayer or SelectLayer change the tree selection, so those calls
		/// do not raise ItemSelectionChanged back to their caller.
		/// </summary>
		private int selected_item_busy;

		private readonly Zennorio.OldCommon.Translation.ITranslator translator;
		private readonly Zennorio.Model.Units.IUnitsService unitsService;
		


		/// <summary>
		/// Setup order is required: stages use the colour bar from SetupColorSchemes, SetupGui
		/// assigns empty_stage and reads the schemes, and SetupElements needs both the panel tree
		/// and the multilayer stage.
		/// </summary>
		public VelocityController(IRegistry registry, TreeContent tree_content)
		{
			this.registry = registry;
			// The application settings store holds the last colour scheme and the snapshot picture
			// options.
			settings = this.registry.GetOne<IApplicationSettings>();
			this.tree_content = tree_content;

			layer_name_map = new System.Collections.Generic.Dictionary<object, LayerContent>();

			// Both are kept for the tomogram options dialog and the measurement system of the
			// snapshot dialog.
			translator = this.registry.GetPrefered<Zennorio.OldCommon.Translation.ITranslator>();
			unitsService = this.registry.GetPrefered<IUnitsService>();

			SetupColorSchemes();
			SetupEmptyStage();

			SetupLayer2DMapStage();
			SetupLayerGraphStage();
			SetupLayer3DMapStage();
			SetupMultilayerStage();
			
			SetupGui();
			SetupElements();


			// Needs the panel created by SetupGui, because it shows or hides the minimum velocity
			// warning on it.
			SetupMinRawLineVelocity_TomogramOptionsForm();

			// Starts the layer view on the 2D map. UpdateCurrentStage reads this value whenever a
			// layer is shown.
			gui.SelectedLayerView = LayerView.Map2D;
		}
		#region IDisposableObject
		/* This disposable pattern is implemented according to MSDB template
       * with C# destructor (finalizer) added. See http://msdn.microsoft.com/en-us/library/ms244737.aspx
       * http://www.codeproject.com/Articles/15360/Implementing-IDisposable-and-the-Dispose-Pattern
       * and http://www.codeproject.com/Articles/29534/IDisposable-What-Your-Mother-Never-Told-You-About.
       * And https://stackoverflow.com/questions/5999437/how-many-distinct-structures-can-implement-the-dispose-pattern/6001398#6001398
       */
		public bool IsDisposed
		{
			get { return m_bIsDisposed; }
		}

		public event DisposingEventHandler Disposing;

		/// <summary>
		/// Clears the event after raising it, so handlers are called at most once and are no longer
		/// referenced.
		/// </summary>
		protected void RaiseDisposing(bool bIsDisposeCall)
		{
			if (this.Disposing != null)
			{
				this.Disposing(this, new DisposingEventArgs(bIsDisposeCall));
				this.Disposing = null;
			}
		}

		~VelocityController()
		{
			this.Dispose(false);
		}

		public void Dispose()
		{
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Unsubscribes from the layer collection and the min raw line velocity, so the long-lived
		/// tree content no longer calls into a disposed controller.
		/// </summary>
		protected virtual void Dispose(bool bIsDisposing)
		{
			// Guard makes repeated Dispose calls, and a finalizer run after Dispose, do nothing.
			if (!this.m_bIsDisposed)
			{
				// Subscribers hear about disposal before the panel and the subscriptions are
				// released.
				this.RaiseDisposing(bIsDisposing);

				// ManagedOnly
				if (bIsDisposing)
				{
					// Only in the Dispose path; from the finalizer, managed objects such as the
					// tree content may already be gone and are not touched.
					if (tree_content != null)
					{
						tree_content.Layers.CollectionChanged -= LayersChanged;
						tree_content.MinRawLineVelocityInMps.Changed -= MinRawLineVelocityChanged;
					}

					// Dispose ManagedOnly or Unmanaged resource
					if (gui != null && !gui.IsDisposed)
						gui.Dispose();
					// Clearing the field lets handlers that check for a null panel, such as
					// MultilayerIntersectionPlane_UpdateMaxRadius, return early after disposal.
					gui = null;

					// LanguageChanged is static and would keep the controller reachable; this
					// undoes the subscription made in SetupLayer2DMapStage.
					CsvTranslations.LanguageChanged -= OnLanguageChanged;
				}

				this.m_bIsDisposed = true;
			}
		}
		#endregion

		#region Setup
		/// <summary>
		/// Builds the colour scale bar that the graph, map and multilayer stages all receive as
		/// their ColorSchemeStageRenderer.
		/// </summary>
		void SetupColorSchemes()
		{
			color_schemes = registry.GetOne<IColorSchemeList>();

			IFontRegistry view_font_reg = registry.GetOne<IFontRegistry>();
			// The label lambda captures this local, resolved with GetOne, and not the translator
			// field set in the constructor.
			var translator = registry.GetOne<Zennorio.OldCommon.Translation.ITranslator>();
			color_scheme_rnd = new ColorSchemeBar
			{
				UnscaledBarWidth = 10,
				TopMargin = 40,
				BottomMargin = 40,
				LeftMargin = 20,
				LabelsVisible = true,
				LabelFont = view_font_reg.TryGetRasterFont(new FontSpecification(new CharacterSet().Add(' ', 'ÿ'), "Tahoma", 11), NullRasterFont.Instance),
				UnscaledLabelPadding = 10,
				LabelTranslator = (color_scheme, label) =>
				{
					string output = string.Empty;
					// Looks up a catalog named after the scheme, for example "ColorScheme_Rainbow"
					// for a scheme Rainbow; GetText runs only when that catalog exists.
					if (translator.TryGetCatalog($"ColorScheme_{color_scheme}", out var catalog) == false ||
					 catalog.GetText(label, out output) == Zennorio.OldCommon.Translation.Result.NotFound)
					{
						// A missing catalog or a missing entry falls back to the untranslated
						// label.
						return label;
					}
					return output;
				},
				RefValuesVisible = false,
			};
		}

		/// <summary>
		/// The panel index addresses color_schemes.Schemes, the list whose names SetupGui gave to
		/// the panel in the same order.
		/// </summary>
		void ColorSchemeChanged(object sender, EventArgs e)
		{
			ColorScheme scheme = color_schemes.Schemes[gui.SelectedColorScheme];
			layer_graph_stage.ColorScheme = scheme;
			layer_map2d_stage.ColorScheme = scheme;
			layer_map3d_stage.ColorScheme = scheme;
			multilayer_stage.ColorScheme = scheme;

			color_scheme_rnd.ColorScheme = scheme;

			// The name, not the index, is stored; SetupGui maps it back to an index and falls back
			// to the first scheme when the name is gone.
			settings.Write((SettingPath)"/LastUsedData/VelocityView/ColorScheme", scheme.Name);
		}

		/// <summary>
		/// Applies a reference velocity typed in the panel to the selected layer. Nothing happens
		/// for the multilayer view. Debug unlock mode sets both bounds; the normal mode sets only
		/// the maximum.
		/// </summary>
		void RefVelocityChanged(object sender, EventArgs e)
		{
			bool unlock = DebugAppSettings.UnlockVelocityLimits.Value;
			if (unlock)
			{
				if (selected_item_type == SelectedItemType.Layer)
				{
					var maxVAsNullable = gui.MaxRefVelocityMetersPerSecond;
					var minVAsNullable = gui.MinRefVelocityMetersPerSecond;

					// Both values must be present; a half-filled range is ignored until the other
					// value is set.
					if (minVAsNullable is null || maxVAsNullable is null)
						return;

					var minV = minVAsNullable.Value;
					var maxV = maxVAsNullable.Value;

					var rvc = selected_layer.ReferenceVelocityContent.Value;
					// Both panel values become the layer's custom limits in this mode.
					rvc.UseCustomVelocityLimits_DebugUnlockedLimits(minV, maxV, null);
					// Only the stage of the active layer view gets the new bounds; the others pick
					// them up when UpdateCurrentStage configures them.
					UpdateLayerVelocityBoundaries();
					// The panel is then filled from the standardizer's resulting bounds, so it
					// shows the values the stages use.
					gui.SetRefVelocities(rvc.CurrentVelocityStandardizer.Value.LowBound, rvc.CurrentVelocityStandardizer.Value.HighBound);
					// A hand-set range switches the auto checkbox off so it matches the layer's
					// custom limits.
					gui.AutoRefVelocitiesEnabled = false;

					UpdateColorSchemeBarLabels(true);
				}
			}
			else
			{
				var maxVAsNullable = gui.MaxRefVelocityMetersPerSecond;

				// A null maximum means there is no usable input, and the edit is dropped.
				if (selected_item_type == SelectedItemType.Layer && maxVAsNullable is not null)
				{
					var minMax = selected_layer.ReferenceVelocityContent.Value;

					var (minMPS, maxMPS) = minMax.GetMinMaxRefVelocityMps();
					if (minMPS is not null && maxMPS is not null)
					{
						// The allowed input range is refreshed from the layer first, so the panel
						// limits match the layer being edited.
						gui.SetRefVelocityLimits(minMPS.Value, maxMPS.Value);
					}
					
					var maxV = maxVAsNullable.Value;

					var rvc = selected_layer.ReferenceVelocityContent.Value;
					// Only the maximum goes into the custom limits here; the low bound comes from
					// the content's own logic.
					rvc.UseCustomVelocityLimits(maxV, null);

					UpdateLayerVelocityBoundaries();
					gui.SetRefVelocities(rvc.CurrentVelocityStandardizer.Value.LowBound, rvc.CurrentVelocityStandardizer.Value.HighBound);
					gui.AutoRefVelocitiesEnabled = false;

					UpdateColorSchemeBarLabels(true);
				}
			}
		}

		/// <summary>
		/// Switches the selected layer between automatic and custom velocity limits.
		/// UpdateCurrentStage also calls this for the multilayer view; then only the label branch
		/// runs.
		/// </summary>
		void AutoRefVelocitiesEnabledChanged(object sender, EventArgs e)
		{
			if (selected_item_type == SelectedItemType.Layer)
			{
				// A layer without reference velocity content leaves the panel unchanged.
				if (!selected_layer.ReferenceVelocityContent.IsValid)
					return;
				var refVelContent = selected_layer.ReferenceVelocityContent.Value;

				// Limits are pushed to the panel only while the layer's limits are locked;
				// unlocked limits are left as typed.
				if (refVelContent.UnlockVelocityLimits.Value == false)
				{
					var (minMPS, maxMPS) = refVelContent.GetMinMaxRefVelocityMps();
					if (minMPS is not null && maxMPS is not null)
					{
						gui.SetRefVelocityLimits(minMPS.Value, maxMPS.Value);
					}
				}

				if (gui.AutoRefVelocitiesEnabled)
				{
					// Auto mode recomputes the bounds, which then go to the visible stage and back
					// into the panel fields.
					refVelContent.UseAutoVelocityLimits();

					UpdateLayerVelocityBoundaries();
					gui.SetRefVelocities(refVelContent.CurrentVelocityStandardizer.Value.LowBound, refVelContent.CurrentVelocityStandardizer.Value.HighBound);
				}
				else
				{
					// Turning auto off pins the current high bound as the custom maximum, so the
					// range stays where auto mode left it instead of jumping.
					if (refVelContent.CurrentVelocityStandardizer.IsValid)
						refVelContent.UseCustomVelocityLimits(refVelContent.CurrentVelocityStandardizer.Value.HighBound, null);
				}

				UpdateColorSchemeBarLabels(true);
			}
			else if (selected_item_type == SelectedItemType.Multilayer)
			{
				// For the multilayer view only the bar labels change, because whether they are
				// shown depends on every layer's bounds.
				UpdateColorSchemeBarLabels(false);
			}
		}

		/// <summary>
		/// Sets the current standardizer on the stage of the active layer view. Matrix and Cracks
		/// use no such stage and fall through with no change.
		/// </summary>
		private void UpdateLayerVelocityBoundaries()
		{
			switch (gui.SelectedLayerView)
			{
				case LayerView.Graph: layer_graph_stage.VelocityBoundaries = selected_layer.ReferenceVelocityContent.Value.CurrentVelocityStandardizer.Value; break;
				case LayerView.Map2D: layer_map2d_stage.VelocityBoundaries = selected_layer.ReferenceVelocityContent.Value.CurrentVelocityStandardizer.Value; break;
				case LayerView.Map3D: layer_map3d_stage.VelocityBoundaries = selected_layer.ReferenceVelocityContent.Value.CurrentVelocityStandardizer.Value; break;
			}
		}

		/// <summary>
		/// Shows the scale labels only when one velocity range describes everything shown. For a
		/// single layer, that is its own standardizer. For the multilayer view, every valid layer
		/// must have the same bounds after rounding, as checked by EqualWhenRounded. With no valid layer the
		/// length is 0, so the labels are hidden and element [0] is never read.
		/// </summary>
		private void UpdateColorSchemeBarLabels(bool useSelectedLayer)
		{
			if (useSelectedLayer)
			{
				ReferenceVelocityContent refVelContent = selected_layer.ReferenceVelocityContent.Value;
				// A null content or standardizer counts as invalid, and the labels are hidden.
				if (refVelContent?.CurrentVelocityStandardizer?.IsValid ?? false)
				{
					color_scheme_rnd.VelocityStandardizer = refVelContent.CurrentVelocityStandardizer.Value;
					color_scheme_rnd.LabelsVisible = true;
				}
				else
				{
					color_scheme_rnd.LabelsVisible = false;
				}
			}
			else
			{
				// Only layers with both a reference velocity content and a valid standardizer take
				// part; the rest do not affect the result.
				VelocityStandardizer[] guiVelocityStandardizers = tree_content.Layers
					.Where(layer => layer.ReferenceVelocityContent.IsValid && layer.ReferenceVelocityContent.Value.CurrentVelocityStandardizer.IsValid)
					.Select(layer => layer.ReferenceVelocityContent.Value.CurrentVelocityStandardizer.Value).ToArray();
				// All over an empty sequence is true, so with 0 or 1 standardizers hasSameBounds
				// is true. The length checks below keep 0 from reading element [0].
				bool hasSameBounds = guiVelocityStandardizers.Skip(1).All(vs =>
					EqualWhenRounded(guiVelocityStandardizers[0].LowBound, vs.LowBound) &&
					EqualWhenRounded(guiVelocityStandardizers[0].HighBound, vs.HighBound));
				// Example: bounds 1200.4 to 4499.6 and 1199.8 to 4500.2 both round to 1200 and
				// 4500, so the labels show the first layer's bounds.
				if ((guiVelocityStandardizers.Length == 1) || (hasSameBounds && guiVelocityStandardizers.Length >= 2))
				{
					color_scheme_rnd.VelocityStandardizer = guiVelocityStandardizers[0];
					color_scheme_rnd.LabelsVisible = true;
				}
				else
				{
					color_scheme_rnd.LabelsVisible = false;
				}
			}
		}

		/// <summary>
		/// Creates the root node once, fills it from the current layers and only then subscribes,
		/// so the initial fill is not also handled as change events.
		/// </summary>
		void SetupElements()
		{
			indices = new System.Collections.Generic.Dictionary<LayerContent, int>();
			elem_root = new System.Windows.Forms.TreeNode();
			elem_root.Text = $"Multilayer model";
			gui.ElementTree.Nodes.Add(elem_root);

			// Needs indices and elem_root assigned just above, because every layer insert updates
			// both.
			ResetLayerElements();
			tree_content.Layers.CollectionChanged += LayersChanged;
		}

		/// <summary>
		/// Clears the child nodes and the index map and rebuilds them by appending each layer in
		/// list order.
		/// </summary>
		void ResetLayerElements()
		{
			// BeginUpdate and EndUpdate stop the tree from redrawing for every node added in
			// between.
			gui.ElementTree.BeginUpdate();
			elem_root.Nodes.Clear();
			indices.Clear();

			foreach (LayerContent layer in tree_content.Layers)
			{
				AddLayerElement(layer);
			}

			gui.ElementTree.EndUpdate();
			gui.ElementTree.ExpandAll();
		}

		/// <summary>
		/// Appending uses the current child count as the index, so the insert path does no
		/// shifting.
		/// </summary>
		void AddLayerElement(LayerContent layer)
		{
			InsertLayerElement(elem_root.Nodes.Count, layer);
		}

		/// <summary>
		/// Puts a layer at one position in all three parallel structures: the tree node, the index
		/// map and the multilayer stage list. Then it subscribes to the layer's content changes.
		/// </summary>
		void InsertLayerElement(int index, LayerContent layer)
		{
			System.Windows.Forms.TreeNode node = new System.Windows.Forms.TreeNode();
			// The Tag carries the layer back to ElementSelectionChanged when the node is selected.
			node.Tag = layer;
			node.Text = layer.LayerName.Value;
			elem_root.Nodes.Insert(index, node);

			// Example: with A at 0, B at 1 and C at 2, inserting D at 1 shifts B and C to 2 and 3,
			// then adds D at 1. Keys are collected first and shifted in a second pass, so the
			// dictionary is not changed while it is being enumerated.
			var indices_ls = new List<LayerContent>(indices.Count);
			foreach (var kvp in indices)
			{
				if (index <= kvp.Value)
				{
					indices_ls.Add(kvp.Key);
				}
			}
			foreach (var item in indices_ls)
			{
				indices[item] += 1;
			}

			// Add throws ArgumentException if the layer is already in the map.
			indices.Add(layer, index);


			// Null-conditional reads let a layer without spatial or map content still get an
			// entry: null plane and map, radius 0, a default box and a Vector2D.Null scale. The
			// content-changed handlers fill these in later.
			multilayer_stage.Layers.Insert(index, new MultilayerStage.LayerData(multilayer_stage) {
				Plane = layer.SpatialContent.Value?.Plane.Value,
				PlaneCoordinates = layer.SpatialContent.Value?.PlaneCoordinates.Value,
				MaxRadius = layer.SpatialContent.Value?.MaxRadius.Value ?? 0,
				BoundingBox = layer.SpatialContent.Value?.BoundingBox.Value ?? default,
				VelocityMap = layer.VelocityMapContent.Value?.Map.Value,
				World2Map = layer.VelocityMapContent.Value?.Plane2MapHomography.Value,
				Map2WorldScale = layer.VelocityMapContent.Value?.Map2PlaneHomography.Value != null ? layer.VelocityMapContent.Value.Map2PlaneHomography.Value.ScaleFromTransformation() : Vector2D.Null,
				VelocityStandardizer = layer.ReferenceVelocityContent.Value?.CurrentVelocityStandardizer.Value,
			});

			// Tells the multilayer stage that the layer set or its geometry changed.
			multilayer_stage.LayerSpatialsChanged = true;

			// Keyed by the LayerName provider, the sender of its Changed event. A second layer
			// with the same provider object would make Add throw.
			layer_name_map.Add(layer.LayerName, layer);
			// Each subscription here has a matching unsubscription in RemoveLayerElement.
			layer.LayerName.Changed += LayerNameChanged;
			layer.SpatialContent.Changed += LayerSpatialContentChanged;
			layer.TimeContent.Changed += LayerTimeContentChanged;
			layer.VelocityMapContent.Changed += LayerVelocityMapContentChanged;
			layer.ReferenceVelocityContent.Changed += LayerReferenceVelocityContentChanged;
			layer.CracksContent.Changed += LayerCracksContentChanged;

			// The offset range of the intersection plane depends on the largest radius over all
			// layers, so it is recomputed after every insert.
			MultilayerIntersectionPlane_UpdateMaxRadius();
		}

		/// <summary>
		/// Undoes InsertLayerElement for the layer at index. The stage entry and node are removed
		/// by position, so index must still match the layer's entry in indices.
		/// </summary>
		void RemoveLayerElement(int index, LayerContent layer)
		{
			layer.LayerName.Changed -= LayerNameChanged;
			layer.SpatialContent.Changed -= LayerSpatialContentChanged;
			layer.TimeContent.Changed -= LayerTimeContentChanged;
			layer.VelocityMapContent.Changed -= LayerVelocityMapContentChanged;
			layer.ReferenceVelocityContent.Changed -= LayerReferenceVelocityContentChanged;
			layer.CracksContent.Changed -= LayerCracksContentChanged;
			layer_name_map.Remove(layer.LayerName);
			elem_root.Nodes.RemoveAt(index);
			multilayer_stage.Layers.RemoveAt(index);
			multilayer_stage.LayerSpatialsChanged = true;

			// The layer's own entry is removed before shifting, so only the layers after it move.
			// Example: A at 0, B at 1 and C at 2; removing B at 1 moves C from 2 to 1.
			indices.Remove(layer);
			var indices_ls = new List<LayerContent>(indices.Count);
			foreach (var kvp in indices)
			{
				if (index <= kvp.Value)
				{
					indices_ls.Add(kvp.Key);
				}
			}
			foreach (var item in indices_ls)
			{
				indices[item] -= 1;
			}

			MultilayerIntersectionPlane_UpdateMaxRadius();
		}

		/// <summary>
		/// Moves the existing node and LayerData object instead of recreating them, so the layer's
		/// event subscriptions stay in place.
		/// </summary>
		void MoveLayerElement(int old_index, int new_index, LayerContent layer)
		{
			System.Windows.Forms.TreeNode node = elem_root.Nodes[old_index];
			elem_root.Nodes.RemoveAt(old_index);
			elem_root.Nodes.Insert(new_index, node);

			MultilayerStage.LayerData layer_data = multilayer_stage.Layers[old_index];
			multilayer_stage.Layers.RemoveAt(old_index);
			multilayer_stage.Layers.Insert(new_index, layer_data);

			// Only the entries between the two positions shift. Example: with A0 B1 C2 D3, moving
			// B from 1 to 3 shifts C and D down to 1 and 2, then B is set to 3. Moving D from 3 to
			// 1 shifts B and C up to 2 and 3.
			var modified_indices = new List<LayerContent>();
			int offset = 0;
			if (old_index < new_index)
			{
				offset = -1;
				foreach (var kvp in indices)
					if ((old_index < kvp.Value) && (kvp.Value <= new_index))
						modified_indices.Add(kvp.Key);
			}
			else
			{
				offset = 1;
				foreach (var kvp in indices)
					if ((new_index <= kvp.Value) && (kvp.Value < old_index))
						modified_indices.Add(kvp.Key);
			}
			foreach (var item in modified_indices)
			{
				indices[item] += offset;
			}
			indices[layer] = new_index;

			multilayer_stage.LayerSpatialsChanged = true;

			MultilayerIntersectionPlane_UpdateMaxRadius();
		}

		/// <summary>
		/// Finds the node by the layer's position in the tree content list, which relies on the
		/// child nodes being in the same order as the layers.
		/// </summary>
		void UpdateLayerElementName(LayerContent layer)
		{
			int index = ((Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyList<LayerContent>)tree_content.Layers).IndexOf(layer);
			elem_root.Nodes[index].Text = layer.LayerName.Value;
		}

		/// <summary>
		/// Handles one item per notification: only the first item of NewItems or OldItems is used,
		/// together with the event's starting index.
		/// </summary>
		void LayersChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					InsertLayerElement(e.NewStartingIndex, (LayerContent)e.NewItems[0]);
					break;
				case NotifyCollectionChangedAction.Remove:
					RemoveLayerElement(e.OldStartingIndex, (LayerContent)e.OldItems[0]);
					break;
				case NotifyCollectionChangedAction.Move:
					// A move keeps the same object, so NewItems[0] is the moved layer.
					MoveLayerElement(e.OldStartingIndex, e.NewStartingIndex, (LayerContent)e.NewItems[0]);
					break;
				case NotifyCollectionChangedAction.Reset:
					ResetLayerElements();
					break;
				default:
					// Any other action, such as Replace, raises an exception rather than leaving
					// the parallel lists out of step.
					throw CallInfo.DecorateException(new NotImplementedException($"List change Action '{e.Action.ToString()}' is not supported."));
			}
		}

		void LayerNameChanged(object sender, EventArgs e)
		{
			// The sender is the LayerName provider object registered in layer_name_map.
			UpdateLayerElementName(layer_name_map[sender]);
		}

		/// <summary>
		/// Copies a layer's new geometry into its multilayer entry. The owning layer is found
		/// through the content's Parent, and its entry through indices.
		/// </summary>
		void LayerSpatialContentChanged(object sender, EventArgs e)
		{
			// The sender is the layer's spatial content provider; when it currently holds no
			// content, the handler returns at once.
			SpatialContent spatial = ((DataFlow.IDataProvider<SpatialContent>)sender).Value;
			if (spatial == null)
				return;
			LayerContent layer = (LayerContent)spatial.Parent;
			MultilayerStage.LayerData layer_data = multilayer_stage.Layers[indices[layer]];

			if (layer.SpatialContent.Value != null)
			{
				layer_data.Plane = layer.SpatialContent.Value.Plane.Value;
				layer_data.PlaneCoordinates = layer.SpatialContent.Value.PlaneCoordinates.Value;
				layer_data.MaxRadius = layer.SpatialContent.Value.MaxRadius.Value;
				layer_data.BoundingBox = layer.SpatialContent.Value.BoundingBox.Value;
			}
			else
			{
				layer_data.Plane = null;
				layer_data.PlaneCoordinates = null;
				layer_data.MaxRadius = 0;
				layer_data.BoundingBox = default(Box);
			}

			// 2D map rulers are cleared on a spatial change of any layer, not only the selected
			// one.
			layer_map2d_stage.ClearRulers();

			multilayer_stage.LayerSpatialsChanged = true;

			// A changed radius can change the largest radius and so the maximum plane offset.
			MultilayerIntersectionPlane_UpdateMaxRadius();
			// Bar labels depend on bounds, so they are refreshed for whichever view is selected.
			UpdateColorSchemeBarLabels(selected_item_type == SelectedItemType.Layer);
		}

		private void LayerTimeContentChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Copies a layer's new velocity map and its homographies into its multilayer entry.
		/// </summary>
		void LayerVelocityMapContentChanged(object sender, EventArgs e)
		{
			VelocityMapContent vm = ((DataFlow.IDataProvider<VelocityMapContent>)sender).Value;
			if (vm == null)
				return;
			LayerContent layer = (LayerContent)vm.Parent;
			MultilayerStage.LayerData layer_data = multilayer_stage.Layers[indices[layer]];

			if (layer.VelocityMapContent.Value != null)
			{
				layer_data.VelocityMap = layer.VelocityMapContent.Value.Map.Value;
				layer_data.World2Map = layer.VelocityMapContent.Value.Plane2MapHomography.Value;
				// The map-to-plane scale is derived from the homography when there is one;
				// otherwise Vector2D.Null is used.
				layer_data.Map2WorldScale = layer.VelocityMapContent.Value.Map2PlaneHomography.Value != null ? layer.VelocityMapContent.Value.Map2PlaneHomography.Value.ScaleFromTransformation() : Vector2D.Null;
			}
			else
			{
				layer_data.VelocityMap = null;
				layer_data.World2Map = null;
				layer_data.Map2WorldScale = Vector2D.Null;
			}

			// The intersection plane is rebuilt only while it is shown; UpdateCurrentStage
			// rebuilds it when the multilayer view is selected again.
			if (multilayer_stage.IntersectionPlaneVisible)
			{
				multilayer_stage.UpdateIntersectionPlane();
			}
		}

		/// <summary>
		/// Only the multilayer entry is updated here. Single-layer stages get bounds through
		/// UpdateCurrentStage and UpdateLayerVelocityBoundaries.
		/// </summary>
		void LayerReferenceVelocityContentChanged(object sender, EventArgs e)
		{
			ReferenceVelocityContent refVel = ((DataFlow.IDataProvider<ReferenceVelocityContent>)sender).Value;
			if (refVel == null)
				return;
			LayerContent layer = (LayerContent)refVel.Parent;
			MultilayerStage.LayerData layer_data = multilayer_stage.Layers[indices[layer]];

			layer_data.VelocityStandardizer = layer.ReferenceVelocityContent.Value?.CurrentVelocityStandardizer.Value;

		}

		/// <summary>
		/// Refreshes the crack display only while a layer is selected and its cracks view is on
		/// screen; in every other state the change is left for UpdateCurrentStage.
		/// </summary>
		void LayerCracksContentChanged(object sender, EventArgs e)
		{
			if (selected_item_type != SelectedItemType.Layer)
				return;
			if ((gui is null) || gui.IsDisposed)
				return;
			if (gui.SelectedLayerView != LayerView.Cracks)
				return;

			if (selected_layer.CracksContent.Value != null && selected_layer.CracksContent.Value.Cracks.IsValid)
			{
				// The renderer is stopped while the crack display is shown, and only restarted in
				// the empty stage case.
				gui.StopRenderer();
				gui.ShowCracks(selected_layer.CracksContent.Value.Cracks.Value);
			}
			else
			{
				gui.CurrentStage = empty_stage;
				gui.StartRenderer();
			}
		}

		/// <summary>
		/// Runs after the tree selection changes, both on user clicks and on programmatic
		/// SelectedNode assignments.
		/// </summary>
		void ElementSelectionChanged(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if (e.Node == null)
			{
				//Two consecutive delete elements affect to the top element instead of the first one
				gui.ElementTree.SelectedNode = elem_root;
				return;
			}

			if (e.Node == elem_root)
			{
				selected_item_type = SelectedItemType.Multilayer;
			}
			else
			{
				selected_item_type = SelectedItemType.Layer;
				// The Tag holds the LayerContent set by InsertLayerElement.
				selected_layer = (LayerContent)e.Node.Tag;
				if (selected_layer.VelocityMapContent.Value.IsValid)
				{
					gui.HideErrorMessage();
				}
				else
				{
					gui.ShowErrorMessage(VelocityPanel.ErrorMessage.NoValidData);
				}
			}

			// The stage is switched before listeners hear about the selection, so they see the new
			// view.
			UpdateCurrentStage();
			// Suppressed while SelectMultilayer or SelectLayer are running, so only user
			// selections raise ItemSelectionChanged.
			if (selected_item_busy == 0)
			{
				OnLayerSelectionChanged();
			}

			UpdateColorSchemeBarLabels(selected_item_type == SelectedItemType.Layer);
		}

		/// <summary>
		/// Rebuilds the panel for the current selection and layer view. Mouse handlers are removed
		/// first so each view adds only its own; removing a handler that was not added does
		/// nothing.
		/// </summary>
		void UpdateCurrentStage()
		{
			// Mouse events
			gui.ViewerMouseMove -= LayerGraph_MouseMove;
			gui.ViewerMouseMove -= LayerMap2D_MouseMove;
			gui.ViewerMouseDown -= LayerMap2D_ViewerMouseDown;

			// Both non-stage displays are hidden up front; the Matrix and Cracks branches show
			// them again when they have data.
			gui.HideVelocityMatrix();
			gui.HideCracks();

			switch (selected_item_type)
			{
				case SelectedItemType.None:
					gui.LayerToolsVisibel = false;
					gui.MultilayerToolsVisible = false;
					gui.StopRenderer();
					gui.HideErrorMessage();
					break;
				case SelectedItemType.Multilayer:
					gui.CurrentStage = multilayer_stage;
					gui.LayerToolsVisibel = false;
					// The multilayer view needs at least two layers; with fewer, the panel shows
					// an error instead of the stage.
					if (tree_content.Layers.Count < 2)
					{
						ShowErrorMessage(VelocityPanel.ErrorMessage.NotEnoughLayers);
					}
					else
					{
						if (multilayer_stage.IntersectionPlaneVisible)
						{
							multilayer_stage.UpdateIntersectionPlane();
						}
						gui.MultilayerToolsVisible = true;
						gui.HideErrorMessage();
						gui.ImageExportEnabled = true;
						gui.StartRenderer();

						AutoRefVelocitiesEnabledChanged(this, EventArgs.Empty);       // Single layer has its min/max in the GUI and not the overall minimum/maximum
					}
					break;

				case SelectedItemType.Layer:
					if (selected_layer.VelocityMapContent.Value.IsValid)
					{
						switch (gui.SelectedLayerView)
						{
							case LayerView.Matrix:
								// The matrix needs valid graph content and spatial content of the
								// OuterExtSpatialContent kind with sensor positions; any other
								// spatial content gets the empty stage.
								if (selected_layer.VelocityGraphContent.IsValid && selected_layer.VelocityGraphContent.Value?.IsValid == true &&
									selected_layer.SpatialContent.IsValid && selected_layer.SpatialContent.Value is OuterExtSpatialContent spat &&
									spat.SensorPositions.IsValid)
								{
									gui.StopRenderer();
									gui.ShowVelocityMatrix(
										selected_layer.VelocityGraphContent.Value.Graph.Value.Full,
										spat.SensorPositions.Value.HasBlindSensors);
								}
								else
								{
									gui.CurrentStage = empty_stage;
									gui.StartRenderer();
								}
								gui.ImageExportEnabled = false;
								break;

							case LayerView.Graph:
								// Each layer view checks the contents it draws from. When one is
								// invalid, the empty stage is shown and image export is disabled.
								if (selected_layer.SpatialContent.Value.IsValid &&
									selected_layer.VelocityGraphContent.Value.IsValid &&
									selected_layer.ReferenceVelocityContent.Value.IsValid)
								{
									layer_graph_stage.PlaneCoordinates = selected_layer.SpatialContent.Value.PlaneCoordinates.Value;
									layer_graph_stage.MaxRadius = selected_layer.SpatialContent.Value.MaxRadius.Value;
									layer_graph_stage.VelocityGraph = selected_layer.VelocityGraphContent.Value.Graph.Value.Full;
									layer_graph_stage.VelocityBoundaries = selected_layer.ReferenceVelocityContent.Value.CurrentVelocityStandardizer.Value;
									layer_graph_stage.CompassStageSet.SetGrabberAngle(selected_layer.SpatialContent.Value.AngleToNorth.Value);

									gui.CurrentStage = layer_graph_stage;
									gui.ViewerMouseMove += LayerGraph_MouseMove;
									gui.ImageExportEnabled = true;
								}
								else
								{
									gui.CurrentStage = empty_stage;
									gui.ImageExportEnabled = false;
								}
								gui.StartRenderer();
								break;

							case LayerView.Map2D:
								if (selected_layer.SpatialContent.Value.IsValid &&
									selected_layer.VelocityMapContent.Value.IsValid &&
									selected_layer.ReferenceVelocityContent.Value.IsValid)
								{
									layer_map2d_stage.PlaneCoordinates = selected_layer.SpatialContent.Value.PlaneCoordinates.Value;
									layer_map2d_stage.MaxRadius = selected_layer.SpatialContent.Value.MaxRadius.Value;
									layer_map2d_stage.Map2PlaneScale = selected_layer.VelocityMapContent.Value.Map2PlaneHomography.Value.ScaleFromTransformation();
									layer_map2d_stage.VelocityMap = selected_layer.VelocityMapContent.Value.Map.Value;
									// Loads the map content's rulers into the stage;
									// LayerMap2D_RulersChanged later marks that content changed
									// when the stage edits them.
									layer_map2d_stage.SetRulers((selected_layer.VelocityMapContent.Value as StdVelocityMapContent).Rulers);
									layer_map2d_stage.VelocityBoundaries = selected_layer.ReferenceVelocityContent.Value.CurrentVelocityStandardizer.Value;
									layer_map2d_stage.CompassStageSet.SetGrabberAngle(selected_layer.SpatialContent.Value.AngleToNorth.Value);

									gui.CurrentStage = layer_map2d_stage;
									gui.ViewerMouseMove += LayerMap2D_MouseMove;
									gui.ViewerMouseDown += LayerMap2D_ViewerMouseDown;
									gui.ImageExportEnabled = true;
								}
								else
								{
									gui.CurrentStage = empty_stage;
									gui.ImageExportEnabled = false;
								}
								gui.StartRenderer();
								// Ruler buttons are made available only for the 2D map view.
								gui.SetRulerButtonsAvailable(true);
								break;

							case LayerView.Map3D:
								if (selected_layer.SpatialContent.Value.IsValid &&
									selected_layer.VelocityMapContent.Value.IsValid &&
									selected_layer.ReferenceVelocityContent.Value.IsValid)
								{
									layer_map3d_stage.PlaneCoordinates = selected_layer.SpatialContent.Value.PlaneCoordinates.Value;
									layer_map3d_stage.MaxRadius = selected_layer.SpatialContent.Value.MaxRadius.Value;
									layer_map3d_stage.Map2PlaneScale = selected_layer.VelocityMapContent.Value.Map2PlaneHomography.Value.ScaleFromTransformation();
									layer_map3d_stage.VelocityMap = selected_layer.VelocityMapContent.Value.Map.Value;
									layer_map3d_stage.VelocityBoundaries = selected_layer.ReferenceVelocityContent.Value.CurrentVelocityStandardizer.Value;
									layer_map3d_stage.CompassStageSet.SetGrabberAngle(selected_layer.SpatialContent.Value.AngleToNorth.Value);

									gui.CurrentStage = layer_map3d_stage;
									gui.ImageExportEnabled = true;
								}
								else
								{
									gui.CurrentStage = empty_stage;
									gui.ImageExportEnabled = false;
								}
								gui.StartRenderer();
								break;

							case LayerView.Cracks:
								// Cracks require spatial, time, reference velocity and cracks
								// content to be valid before the crack display replaces the
								// renderer.
								if (selected_layer.SpatialContent.Value.IsValid &&
									selected_layer.TimeContent.Value.IsValid &&
									selected_layer.ReferenceVelocityContent.Value.IsValid &&
									selected_layer.CracksContent.Value.IsValid)
								{
									gui.StopRenderer();
									gui.ShowCracks(selected_layer.CracksContent.Value.Cracks.Value);
								}
								else
								{
									gui.CurrentStage = empty_stage;
									gui.StartRenderer();
								}
								gui.ImageExportEnabled = false;
								break;

							default:
								throw CallInfo.DecorateException(new NotImplementedException($"LayerView {gui.SelectedLayerView} not implemented"));
						}
						// After any layer view, layer tools replace multilayer tools and the
						// reference velocity controls are filled from the layer.
						gui.HideErrorMessage();
						gui.MultilayerToolsVisible = false;
						gui.LayerToolsVisibel = true;
						// Without a valid standardizer the velocity fields keep whatever they
						// showed before.
						if (selected_layer.ReferenceVelocityContent.Value.CurrentVelocityStandardizer.IsValid)
						{
							if (DebugAppSettings.UnlockVelocityLimits.Value == false)
							{
								var (minMPS, maxMPS) = selected_layer.ReferenceVelocityContent.Value.GetMinMaxRefVelocityMps();
								if (minMPS is not null && maxMPS is not null)
								{
									gui.SetRefVelocityLimits(minMPS.Value, maxMPS.Value);
								}
							}

							gui.SetRefVelocities(
								selected_layer.ReferenceVelocityContent.Value.CurrentVelocityStandardizer.Value.LowBound,
								selected_layer.ReferenceVelocityContent.Value.CurrentVelocityStandardizer.Value.HighBound);
							// The auto checkbox mirrors the layer: on unless the layer uses custom
							// limits.
							gui.AutoRefVelocitiesEnabled = !selected_layer.ReferenceVelocityContent.Value.UsesCustomVelocityLimits.Value;
						}
					}
					else
					{
						ShowErrorMessage(VelocityPanel.ErrorMessage.NoValidData);
					}
					break;
			}
		}

		/// <summary>
		/// Puts the panel into a message-only state: tools hidden, export disabled and rendering
		/// stopped, so no stale stage stays on screen.
		/// </summary>
		void ShowErrorMessage(VelocityPanel.ErrorMessage message)
		{
			gui.LayerToolsVisibel = false;
			gui.MultilayerToolsVisible = false;
			gui.ImageExportEnabled = false;
			gui.StopRenderer();
			gui.ShowErrorMessage(message);
		}

		void SetupEmptyStage()
		{
			empty_stage = new EmptyStage();
		}

		/// <summary>
		/// Configures the graph stage once. Fonts that the registry cannot supply fall back to
		/// NullRasterFont.
		/// </summary>
		void SetupLayerGraphStage()
		{
			IFontRegistry view_font_reg = registry.GetOne<IFontRegistry>();

			layer_graph_stage = new LayerVelocityGraphStage();
			layer_graph_stage.SensorLabelPadding = 0.08;   // v 5.25, it was 0.04f
			layer_graph_stage.SensorLabelFont = view_font_reg.TryGetRasterFont(new FontSpecification(new CharacterSet().Add(' ', 'ÿ'), "Arial", 15, FontStyle.Bold), NullRasterFont.Instance);
			layer_graph_stage.UnitsService = registry.GetOne<IUnitsService>();
			layer_graph_stage.LengthUnitGroup = Model.Units.Length.CentimetreInchGroup.Default;
			layer_graph_stage.CalibrationLabelFont = view_font_reg.TryGetRasterFont(new FontSpecification(new CharacterSet().Add(' ', 'ÿ'), "Tahoma", 10), NullRasterFont.Instance);

			layer_graph_stage.VelocityInfoFont = view_font_reg.TryGetRasterFont(new FontSpecification(new CharacterSet().Add(' ', 'ÿ'), "Tahoma", 12), NullRasterFont.Instance);

			layer_graph_stage.CompassStageSet.NorthLabel.Font = view_font_reg.TryGetRasterFont(new FontSpecification(new CharacterSet().Add(' ', 'ÿ'), "Arial", 12, FontStyle.Bold), NullRasterFont.Instance);
			// The angle label font holds only the digits, the degree sign and the minus sign,
			// which are enough for angle text.
			layer_graph_stage.CompassStageSet.AngleLabelFont = view_font_reg.TryGetRasterFont(new FontSpecification(new CharacterSet().Add('1', '9').Add('0').Add('°').Add('-'), "Arial", 10), NullRasterFont.Instance);

			// v 5.25
			layer_graph_stage.ColorSchemeStageRenderer = color_scheme_rnd;
		}

		/// <summary>
		/// Highlights the graph edge under the cursor. Example: a renderer 600 pixels high and e.Y
		/// of 100 gives ncy 500.
		/// </summary>
		void LayerGraph_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			int ncx = e.X;
			int ncy = gui.StageRenderer.Height - e.Y;    // The controls are screen based, so vertical pixel count must also start from bottom
			Vector2D windowDimensions = (Vector2D)gui.StageRenderer.RenderWindow.Rectangle.Size;
			layer_graph_stage.ShowEdgeSelection(ncx, ncy, windowDimensions);
		}

		/// <summary>
		/// Besides fonts and units, this wires the stage's ruler edits back into the map content
		/// and the static language event, which Dispose unsubscribes.
		/// </summary>
		void SetupLayer2DMapStage()
		{
			IFontRegistry view_font_reg = registry.GetOne<IFontRegistry>();

			layer_map2d_stage = new LayerVelocity2DMapStage();
			layer_map2d_stage.SensorLabelPadding = 0.08;   // v 5.25, it was 0.04
			layer_map2d_stage.SensorLabelFont = view_font_reg.TryGetRasterFont(new FontSpecification(new CharacterSet().Add(' ', 'ÿ'), "Arial", 16, FontStyle.Bold), NullRasterFont.Instance);
			layer_map2d_stage.UnitsService = registry.GetOne<IUnitsService>();
			layer_map2d_stage.LengthUnitGroup = Model.Units.Length.CentimetreInchGroup.Default;
			layer_map2d_stage.CalibrationLabelFont = view_font_reg.TryGetRasterFont(new FontSpecification(new CharacterSet().Add(' ', 'ÿ'), "Tahoma", 10), NullRasterFont.Instance);
			layer_map2d_stage.VelocityInfoFont = view_font_reg.TryGetRasterFont(new FontSpecification(new CharacterSet().Add(' ', 'ÿ'), "Tahoma", 12), NullRasterFont.Instance);
			
			// v 5.25
			layer_map2d_stage.ColorSchemeStageRenderer = color_scheme_rnd;

			layer_map2d_stage.CompassStageSet.NorthLabel.Font = view_font_reg.TryGetRasterFont(new FontSpecification(new CharacterSet().Add(' ', 'ÿ'), "Arial", 12, FontStyle.Bold), NullRasterFont.Instance);
			layer_map2d_stage.CompassStageSet.AngleLabelFont = view_font_reg.TryGetRasterFont(new FontSpecification(new CharacterSet().Add('1', '9').Add('0').Add('°').Add('-'), "Arial", 10), NullRasterFont.Instance);

			layer_map2d_stage.RulersChanged += LayerMap2D_RulersChanged;

			CsvTranslations.LanguageChanged += OnLanguageChanged;
		}

		/// <summary>
		/// Raised by the 2D map stage after it edits rulers.
		/// </summary>
		void LayerMap2D_RulersChanged()
		{
			// The stage can still raise the event after disposal, and the handler then does
			// nothing.
			if (IsDisposed)
				return;
			// Only StdVelocityMapContent holds rulers; for other content the cast yields null and
			// nothing is marked.
			StdVelocityMapContent vm = selected_layer?.VelocityMapContent?.Value as StdVelocityMapContent;
			// Rulers have been changed by LayerVelocity2DMapStage, so we mark the velocity map content as changed here.
			vm?.MarkContentAsChanged();
		}

		/// <summary>
		/// Ruler labels hold translated text, so they are rebuilt when the language changes.
		/// </summary>
		void OnLanguageChanged()
		{
			if (IsDisposed)
				return;
			layer_map2d_stage.UpdateRulerLabels();
		}

		/// <summary>
		/// Shared by mouse move and click, so hover feedback and ruler clicks use the same
		/// screen-to-plane mapping.
		/// </summary>
		Vector2D ToLayer2D_PlaneCoords(System.Windows.Forms.MouseEventArgs e)
		{
			double cx = e.X;
			double cy = gui.StageRenderer.Height - e.Y;    // The controls are screen based, so vertical pixel count must also start from bottom
			Vector2D windowDimensions = (Vector2D)gui.StageRenderer.RenderWindow.Rectangle.Size;
			return layer_map2d_stage.Screen2Plane(cx, cy, windowDimensions);
		}

		void LayerMap2D_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// One converted point drives both the velocity readout and the ruler preview.
			Vector2D mouseLocationInLayerPlaneCoords = ToLayer2D_PlaneCoords(e);
			layer_map2d_stage.ShowVelocityInfo(mouseLocationInLayerPlaneCoords);
			layer_map2d_stage.HandleRulerMouseMove(mouseLocationInLayerPlaneCoords);
		}

		void LayerMap2D_ViewerMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (gui.IsDisposed)
				return;
			// Left click places a ruler point and right click cancels a line in progress; other
			// buttons are ignored.
			if (e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				layer_map2d_stage.HandleRulerClick(ToLayer2D_PlaneCoords(e));
			}
			if (e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				layer_map2d_stage.CancelAddingLine();
			}
		}



		void SetupLayer3DMapStage()
		{
			IFontRegistry view_font_reg = registry.GetOne<IFontRegistry>();
			layer_map3d_stage = new LayerVelocity3DMapStage();
			layer_map3d_stage.SensorLabelPadding = 0.12;   // v 5.25
			layer_map3d_stage.SensorLabelFont = view_font_reg.TryGetRasterFont(new FontSpecification(new CharacterSet().Add(' ', 'ÿ'), "Arial", 16, FontStyle.Bold), NullRasterFont.Instance);
			layer_map3d_stage.UnitsService = registry.GetOne<IUnitsService>();
			layer_map3d_stage.LengthUnitGroup = Model.Units.Length.CentimetreInchGroup.Default;
			layer_map3d_stage.CalibrationLabelFont = view_font_reg.TryGetRasterFont(new FontSpecification(new CharacterSet().Add(' ', 'ÿ'), "Tahoma", 10), NullRasterFont.Instance);
			
			// v 5.25
			layer_map3d_stage.ColorSchemeStageRenderer = color_scheme_rnd;

			layer_map3d_stage.CompassStageSet.NorthLabel.Font = view_font_reg.TryGetRasterFont(new FontSpecification(new CharacterSet().Add(' ', 'ÿ'), "Arial", 12, FontStyle.Bold), NullRasterFont.Instance);
			layer_map3d_stage.CompassStageSet.AngleLabelFont = view_font_reg.TryGetRasterFont(new FontSpecification(new CharacterSet().Add('1', '9').Add('0').Add('°').Add('-'), "Arial", 10), NullRasterFont.Instance);

		}

		/// <summary>
		/// Besides the shared setup, the multilayer stage gets a starting intersection plane at
		/// rotation 0 and offset 0, and its horizontal rotation drives auto-rotation of that plane.
		/// </summary>
		void SetupMultilayerStage()
		{
			IFontRegistry view_font_reg = registry.GetOne<IFontRegistry>();
			multilayer_stage = new MultilayerStage();
			multilayer_stage.SensorLabelPadding = 0.125;                 // v 5.25, 0.0625 -> 0.125
			multilayer_stage.SensorLabelFont = view_font_reg.TryGetRasterFont(new FontSpecification(new CharacterSet().Add(' ', 'ÿ'), "Arial", 15, FontStyle.Bold), NullRasterFont.Instance);
			multilayer_stage.UnitsService = registry.GetOne<IUnitsService>();
			multilayer_stage.LengthUnitGroup = Model.Units.Length.CentimetreInchGroup.Default;
			multilayer_stage.CalibrationLabelFont = view_font_reg.TryGetRasterFont(new FontSpecification(new CharacterSet().Add(' ', 'ÿ'), "Tahoma", 10), NullRasterFont.Instance);
			multilayer_stage.ColorSchemeStageRenderer = color_scheme_rnd;
			
			multilayer_stage.CompassStageSet.NorthLabel.Font = view_font_reg.TryGetRasterFont(new FontSpecification(new CharacterSet().Add(' ', 'ÿ'), "Arial", 12, FontStyle.Bold), NullRasterFont.Instance);
			multilayer_stage.CompassStageSet.AngleLabelFont = view_font_reg.TryGetRasterFont(new FontSpecification(new CharacterSet().Add('1', '9').Add('0').Add('°').Add('-'), "Arial", 10), NullRasterFont.Instance);

			multilayer_stage.IntersectionResolution = 50;
			multilayer_stage.IntersectionPlane = new IntersectionPlane(0, 0);
			// Each view rotation re-runs auto-rotation, which only acts while the panel's
			// auto-rotate option is on.
			multilayer_stage.HorizontalRotationChanged += (s, e) => AutoRotateMultilayerIntersectionPlane();
		}

		void MultilayerIntersectionPlaneVisibleChanged(object sender, EventArgs e)
		{
			if (gui.MultilayerIntersectionPlaneVisible)
				multilayer_stage.ShowIntersectionPlane();
			else
				multilayer_stage.HideIntersectionPlane();
		}

		/// <summary>
		/// Builds the plane from the panel's rotation and absolute offset, unless the change came
		/// from AutoRotateMultilayerIntersectionPlane writing those panel values.
		/// </summary>
		void MultilayerIntersectionPlaneChanged(object sender, EventArgs e)
		{
			if (0 == intersection_plane_busy)
			{
				intersection_plane_busy++;
				multilayer_stage.IntersectionPlane = new IntersectionPlane(
					gui.MultilayerIntersectionPlane_Rotation,
					gui.MultilayerIntersectionPlane_AbsoluteOffset);
				intersection_plane_busy--;
			}
		}

		void MultilayerIntersectionPlaneAutoRotateEnabledChanged(object sender, EventArgs e)
		{
			AutoRotateMultilayerIntersectionPlane();
		}

		/// <summary>
		/// Example: a horizontal rotation of 30.7 is cut to 30, which gives a plane rotation of 60
		/// and offset 0.
		/// </summary>
		private void AutoRotateMultilayerIntersectionPlane()
		{
			if (gui.MultilayerIntersectionPlane_AutoRotateEnabled)
			{
				intersection_plane_busy++;
				multilayer_stage.IntersectionPlane = new IntersectionPlane(-(int)multilayer_stage.HorizontalRotation + 90, 0);
				// The panel is then filled from the plane object, inside the busy count, so the
				// handler above does not rebuild the plane from these values.
				gui.MultilayerIntersectionPlane_Rotation = (int)multilayer_stage.IntersectionPlane.Rotation;
				gui.MultilayerIntersectionPlane_RelativeOffset = 0;
				intersection_plane_busy--;
			}
		}

		/// <summary>
		/// Example: layers with radii 12.8 and 7.1 give a maximum offset of 12; with no spatial
		/// content the maximum is 0.
		/// </summary>
		void MultilayerIntersectionPlane_UpdateMaxRadius()
		{
			// Layer events can still arrive after disposal, when gui is null, and are ignored.
			if (gui is null || gui.IsDisposed)
				return;

			double v = 0;
			foreach (var layer in tree_content.Layers)
			{
				if (layer.SpatialContent.Value != null)
					if (v < layer.SpatialContent.Value.MaxRadius.Value)
						v = layer.SpatialContent.Value.MaxRadius.Value;
			}
			gui.MultilayerIntersectionPlaneMaxOffset = (int)v;
		}

		public PanelBase Panel
		{
			// Null after Dispose.
			get { return gui; }
		}

		/// <summary>
		/// Creates the panel and attaches every handler. It relies on color_schemes,
		/// color_scheme_rnd and empty_stage existing already.
		/// </summary>
		void SetupGui()
		{
			gui = new VelocityPanel();
			gui.SetupTranslation(registry.GetPrefered<Zennorio.OldCommon.Translation.ITranslator>());
			gui.SetupMeasurementSystem(registry.GetPrefered<IUnitsService>());

			gui.IsActiveChanged += GuiIsActiveChanged;
			gui.ElementTree.AfterSelect += ElementSelectionChanged;
			List<string> scheme_names = new List<string>();
			foreach (Zennorio.View.ColorScheme scheme in color_schemes.Schemes)
				scheme_names.Add(scheme.Name);
			gui.SetColorSchemes(scheme_names);
			// The handler is attached before the saved index is applied. If the panel raises its
			// change event for that index, the stages, which the constructor created earlier,
			// receive the scheme.
			gui.SelectedColorSchemeChannged += ColorSchemeChanged;
			// An unknown or missing saved name gives -1, which falls back to the first scheme.
			int scheme_index = color_schemes.Names.IndexOf(settings.ReadString((SettingPath)"/LastUsedData/VelocityView/ColorScheme", string.Empty));
			if (-1 == scheme_index)
				scheme_index = 0;
			gui.SelectedColorScheme = scheme_index;

			gui.RefVelocitiesChanged += RefVelocityChanged;
			gui.AutoRefVelocitiesEnabledChanged += AutoRefVelocitiesEnabledChanged;

			gui.CurrentStage = empty_stage;

			gui.SelectedLayerStageChanged += (s, e) => UpdateCurrentStage();
			gui.MultilayerIntersectionPlaneVisibleChanged += MultilayerIntersectionPlaneVisibleChanged;
			gui.MultilayerIntersectionPlaneChanged += MultilayerIntersectionPlaneChanged;
			gui.MultilayerIntersectionPlane_AutoRotateEnabled_Changed += MultilayerIntersectionPlaneAutoRotateEnabledChanged;

			// The colour bar draws into the panel's on-screen render window.
			color_scheme_rnd.Window = gui.StageRenderer.RenderWindow;

			gui.ImageExportClick += ExportCurrentStage;

			gui.Multilayer_AutoHeight_Changed += Gui_Multilayer_AutoHeight_Changed;
			
			gui.CurrentRulerModeChanged += OnCurrentRulerModeChanged;
		}

		/// <summary>
		/// Flips the stage's setting instead of reading the panel, so the two must start in step
		/// and each event must toggle once.
		/// </summary>
		void Gui_Multilayer_AutoHeight_Changed(object sender, EventArgs e)
		{
			// Changes arriving before the window handle exists or after disposal are ignored.
			if ((gui is null) || !gui.IsHandleCreated || gui.IsDisposed)
				return;
			multilayer_stage.AutoLayerHeight = !multilayer_stage.AutoLayerHeight;
		}

		void OnCurrentRulerModeChanged()
		{
			if ((gui is null) || !gui.IsHandleCreated || gui.IsDisposed)
				return;
			layer_map2d_stage.RulerState = gui.CurrentRulerMode_CallFromUI;
		}

		/// <summary>
		/// On activation, out-of-date velocity maps are rebuilt before the stage is chosen. On
		/// deactivation, rendering stops.
		/// </summary>
		void GuiIsActiveChanged(object sender, EventArgs e)
		{
			if (gui.IsActive)
			{
				bool loadingShown = false;
				foreach (LayerContent layer in tree_content.Layers)
				{
					VelocityMapContent m = layer.VelocityMapContent.Value;
					if (!m.IsMapUpToDate)
					{
						// The loading message is shown once, before the first map update. DoEvents
						// lets the panel paint it before the blocking UpdateMap calls.
						if (!loadingShown)
						{
							ShowErrorMessage(VelocityPanel.ErrorMessage.Loading);
							System.Windows.Forms.Application.DoEvents();
							loadingShown = true;
						}
						m.UpdateMap();
					}
				}

				// With no selection, a single layer is selected directly; otherwise the multilayer
				// root is selected.
				if (gui.ElementTree.SelectedNode == null)
				{
					gui.ElementTree.SelectedNode =
						(tree_content.Layers.Count == 1) ? elem_root.Nodes[0] : elem_root;
				}

				// Replaces the loading message with the real view for the current selection.
				UpdateCurrentStage();
			}
			else
			{
				gui.StopRenderer();
				// Ruler buttons stay available only while a layer is selected.
				gui.SetRulerButtonsAvailable(selected_item_type == SelectedItemType.Layer);
			}
		}

		/// <summary>
		/// Exports the current view as an image, either to a file or into the project's image
		/// container, at the window size or at a custom size chosen in a dialog.
		/// </summary>
		void ExportCurrentStage(object sender, EventArgs e)
		{
			// Without an image container there is nowhere to store the image when no file path is
			// given, so the export stops with a warning.
			ImageContainerContent image_reg = (ImageContainerContent)tree_content.Root.TryFind("ImageContainer");
			if (image_reg == null)
			{
				FLog.Warn("ImageContainer not found.");
				return;
			}
			
			// Translation-related variables are first assigned here, and then second when initializing the SnapshotPictureForm
			string pic_title = string.Empty;
			switch (selected_item_type)
			{
				case SelectedItemType.Multilayer:
					pic_title = $"{CsvTranslations.Get("VelocityPanel", "MultilayerScreenshotDefaultTitle")}";
					break;

				case SelectedItemType.Layer:
					pic_title = selected_layer.LayerName.Value;
					switch (gui.SelectedLayerView)
					{
						case LayerView.Graph:
							pic_title += $" - {CsvTranslations.Get("VelocityPanel", "LayerTool_GraphView_Radio")}";
							break;
						case LayerView.Map2D:
							pic_title += $" - {CsvTranslations.Get("VelocityPanel", "LayerTool_2DMapView_Radio")}";
							break;
						case LayerView.Map3D:
							pic_title += $" - {CsvTranslations.Get("VelocityPanel", "LayerTool_3DMapView_Radio")}";
							break;
					}
					break;
			}

			// The stored snapshot options are the dialog defaults, with the form's own defaults
			// used when nothing is stored yet.
			int custom_size_x = settings.ReadInt32((SettingPath)"/LastUsedData/SnapshotPicture/Width", SnapshotPictureForm.DefaultCustomWidth);
			int custom_size_y = settings.ReadInt32((SettingPath)"/LastUsedData/SnapshotPicture/Height", SnapshotPictureForm.DefaultCustomHeight);
			int custom_dpi = settings.ReadInt32((SettingPath)"/LastUsedData/SnapshotPicture/DPI", SnapshotPictureForm.DefaultDPI_CustomSize);
			bool show_size_in_pixels = settings.ReadBoolean((SettingPath)"/LastUsedData/SnapshotPicture/ShowSizeInPixels", true);

			bool use_current_size_image;
			string saveImageFilePath;
			using (SnapshotPictureForm dlg = new SnapshotPictureForm())
			{
				dlg.SetupTranslation(registry.TryGetPrefered<Zennorio.OldCommon.Translation.ITranslator>());
				dlg.Title = pic_title;
				dlg.OriginalImageSizePx = gui.StageRenderer.RenderWindow.Rectangle.Size;
				dlg.CustomImageSizePx = new System.Drawing.Size(custom_size_x, custom_size_y);
				dlg.CustomDPI = custom_dpi;
				dlg.IsCustomImageSize = settings.ReadBoolean((SettingPath)"/LastUsedData/SnapshotPicture/CustomSize", true);
				dlg.MeasurementSystem = unitsService.MeasurementSystem;
				dlg.ShowCustomSizeInPixels = show_size_in_pixels;
				dlg.ProjectFilePath = ProjectController.CurrentProjectContent?.TryGetPhysicalFilePath();
				// Cancel leaves the settings untouched and exports nothing.
				if (dlg.ShowDialog(gui.FindForm()) == System.Windows.Forms.DialogResult.Cancel)
				{
					return;
				}
				// The title may have been edited in the dialog, and the edited one is used.
				pic_title = dlg.Title;
				(custom_size_x, custom_size_y, custom_dpi) = dlg.FinalImageDimensions;
				use_current_size_image = !dlg.IsCustomImageSize;
				saveImageFilePath = dlg.SaveFilePath;
				settings.Write((SettingPath)"/LastUsedData/SnapshotPicture/ShowSizeInPixels", dlg.ShowCustomSizeInPixels);
				settings.Write((SettingPath)"/LastUsedData/SnapshotPicture/CustomSize", dlg.IsCustomImageSize);
				// Size and resolution are saved only for a custom size, so choosing the window
				// size keeps the last custom values.
				if (dlg.IsCustomImageSize)
				{
					settings.Write((SettingPath)"/LastUsedData/SnapshotPicture/Width", custom_size_x);
					settings.Write((SettingPath)"/LastUsedData/SnapshotPicture/Height", custom_size_y);
					settings.Write((SettingPath)"/LastUsedData/SnapshotPicture/DPI", custom_dpi);
				}
			}

			if (!use_current_size_image)
			{
				try
				{
					// Renders off screen at the requested size. Example: 1920 by 1080 sets the
					// camera aspect ratio to about 1.778 so the image is not stretched.
					using (FrameBufferObject fbo = new FrameBufferObject(custom_size_x, custom_size_y))
					{
						RenderWindow window = gui.StageRenderer.RenderTarget.GetWindow(new System.Drawing.Rectangle(0, 0, custom_size_x, custom_size_y));
						window.Activate(true);
						gui.CurrentStage.Camera.AspectRatio = (double)custom_size_x / (double)custom_size_y;
						gui.CurrentStage.RenderWindow = window;
						gui.CurrentStage.Render();
						Bitmap bmp = fbo.CopyBuffer(null);

						// An empty path means the image goes into the image container instead of a
						// file.
						if (!string.IsNullOrEmpty(saveImageFilePath))
							SnapshotPictureForm.SaveAndDisposeImage_WithGeneratedExif(ref bmp, saveImageFilePath, custom_dpi, ProjectController.CurrentProjectContent);
						else
							image_reg.AddAndDisposeImage_NoExifCheck(ref bmp, pic_title, custom_dpi);
					}
					// Camera aspect and render window are pointed back at the on-screen renderer
					// after the off-screen pass.
					gui.CurrentStage.Camera.AspectRatio = gui.StageRenderer.GetAspectRatio();
					gui.CurrentStage.RenderWindow = gui.StageRenderer.RenderWindow;
					gui.StageRenderer.RenderWindow.Activate(true);
				}
				catch (Exception ex)
				{
					FLog.Warn("OpenGl Framebuffer Object EXT failed. Falling back to glReadPixel().", ex);
					System.Windows.Forms.MessageBox.Show(gui.ParentForm, "Custom sized off-screen rendering failed. Falling back to screen-sized picture.", "Information", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
					// On any failure, the export is repeated below from the on-screen buffer.
					use_current_size_image = true;
				}
			}
			if (use_current_size_image)
			{
				// The bitmap is two pixels smaller than the render window in each dimension.
				Bitmap map = new Bitmap(
					gui.StageRenderer.RenderWindow.Rectangle.Width - 2,
					gui.StageRenderer.RenderWindow.Rectangle.Height - 2,
					System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				gui.StageRenderer.RenderTarget.CopyBuffer(System.Drawing.Point.Empty, map);
				if (!string.IsNullOrEmpty(saveImageFilePath))
					SnapshotPictureForm.SaveAndDisposeImage_WithGeneratedExif(ref map, saveImageFilePath, custom_dpi, ProjectController.CurrentProjectContent);
				else
					image_reg.AddAndDisposeImage_NoExifCheck(ref map, pic_title, custom_dpi);
			}
		}
		#endregion

		#region IItemSelector
		public event EventHandler ItemSelectionChanged;

		/// <summary>
		/// Raised only for selections made by the user; see selected_item_busy.
		/// </summary>
		void OnLayerSelectionChanged()
		{
			if (ItemSelectionChanged != null)
			{
				ItemSelectionChanged(this, EventArgs.Empty);
			}
		}

		public SelectedItemType SelectedItemType
		{
			get { return selected_item_type; }
		}

		/// <summary>
		/// With exactly one layer, that layer is selected instead of the root, the same choice
		/// GuiIsActiveChanged makes.
		/// </summary>
		public void SelectMultilayer()
		{
			if (gui is null || gui.IsDisposed)
				return;

			// Programmatic selection still runs ElementSelectionChanged, but the counter stops it
			// from raising ItemSelectionChanged.
			selected_item_busy++;

			if (elem_root.Nodes.Count == 1)
			{
				gui.ElementTree.SelectedNode = elem_root.Nodes[0];
			}
			else
			{
				gui.ElementTree.SelectedNode = elem_root;
			}

			selected_item_busy--;
		}

		/// <summary>
		/// Example: with 3 layers, index 5 selects the root; with 1 layer, any out-of-range index
		/// selects that layer; with no layers nothing changes.
		/// </summary>
		public void SelectLayer(int index)
		{
			if (gui is null || gui.IsDisposed)
				return;

			selected_item_busy++;
			if (elem_root.Nodes.Count > 0)
			{
				if (0 <= index && index < elem_root.Nodes.Count)
				{
					gui.ElementTree.SelectedNode = elem_root.Nodes[index];
				}
				else if (elem_root.Nodes.Count == 1)
				{
					gui.ElementTree.SelectedNode = elem_root.Nodes[0];
				}
				else
				{
					gui.ElementTree.SelectedNode = elem_root;
				}
			}
			selected_item_busy--;
		}

		/// <summary>
		/// Returns -1 unless a layer is selected; otherwise the layer's position from indices.
		/// </summary>
		public int SelectedLayerIndex
		{
			get
			{
				if (selected_item_type != SelectedItemType.Layer)
				{
					return -1;
				}
				else
				{
					return indices[selected_layer];
				}
			}
		}
		#endregion


		/// <summary>
		/// Shows the minimum raw line velocity state now and keeps it current, and wires the
		/// options button to a dialog that edits the value.
		/// </summary>
		private void SetupMinRawLineVelocity_TomogramOptionsForm()
		{
			UpdateMinRawLineVelocityGUI();

			tree_content.MinRawLineVelocityInMps.Changed += MinRawLineVelocityChanged;

			gui.OptionsButtonClicked += (s, e) =>
			{
				// The dialog opens only when the value exists and is not an override.
				if (tree_content?.MinRawLineVelocityInMps?.IsValid != true)
					return;

				var info = tree_content.MinRawLineVelocityInMps.Value;

				if (info.IsOverride)
					return;

				using (var dialog = new TomogramOptionsForm())
				{
					dialog.Owner = System.Windows.Forms.Form.ActiveForm;

					dialog.SetupTranslation(translator, unitsService);
					dialog.MinRawLineVelocityInMps = info.ValueMps;

					if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
						return;

					// After the value is saved, the activation path runs again: when the panel is
					// active, out-of-date maps are rebuilt and the stage is refreshed.
					tree_content.Set_MinRawLineVelocityInMps_FromProject(dialog.MinRawLineVelocityInMps);
					GuiIsActiveChanged(this, EventArgs.Empty);
				}
			};
		}

		private void MinRawLineVelocityChanged(object sender, EventArgs e)
		{
			UpdateMinRawLineVelocityGUI();
		}

		/// <summary>
		/// Example: a value of 450 shows the warning with 450, and a value of 500 hides it; no
		/// value or an override also hides it.
		/// </summary>
		private void UpdateMinRawLineVelocityGUI()
		{
			var info = tree_content.MinRawLineVelocityInMps.IsValid ? tree_content.MinRawLineVelocityInMps.Value : null;

			bool showWarning = info is not null && !info.IsOverride && info.ValueMps != 500d;
			if (showWarning)
				gui.ShowMinLineVelocityWarning(info.ValueMps);
			else
				gui.HideMinLineVelocityWarning();

			// The options button is visible under the same condition the button handler checks
			// before it opens the dialog.
			gui.OptionsButtonVisible_CallFromUI = info is not null && !info.IsOverride;
		}

		/// <summary>
		/// Math.Round rounds halves to even, so 1.5 and 2.5 both give 2 and count as equal, while
		/// 2.5 and 3.5 give 2 and 4 and do not.
		/// </summary>
		internal static bool EqualWhenRounded(double x, double y) => Math.Round(x) == Math.Round(y);
	}
}
