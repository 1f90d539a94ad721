/*
 * Hosts a stage render view with two tool strips, one for multilayer views and one for
 * single-layer views, plus grids for a velocity matrix and for cracks, which appear in front of
 * the renderer when shown. Labels are translated through entry groups registered in
 * SetupTranslation. Offset display depends on the units service from SetupMeasurementSystem, so
 * both setups must run before those features are used, and Dispose tears both down. Three busy
 * counters (ml_isec_busy, color_scheme_busy, ref_velocities_updating) are raised while values are
 * set in code, so the control handlers skip their own event raising. Ruler buttons only appear
 * while the 2D map radio is checked, and Escape on the main form leaves any ruler editing mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Model.Math;
using Zennorio.Model.Units;
using Zennorio.Model.Units.Length;
using Zennorio.Model.Units.Velocity;
using Zennorio.OldCommon.Translation;
using Zennorio.View;
using Zennorio.View.Gui;
using Label = System.Windows.Forms.Label;
using Color = System.Drawing.Color;
using Length = Zennorio.Model.Units.Length;
using Velocity = Zennorio.Model.Units.Velocity;

namespace Zennorio.Gui
{
    /// <summary>
    /// Derives from PanelBase, whose IsActive and IsActiveChanged drive the Escape key hookup
    /// below.
    /// </summary>
    internal class VelocityPanel : PanelBase, ITranslatable
    {
        /// <summary>
        /// Picks which translated text UpdateErrorMessageLabel writes into NoValidData_Label; None
        /// hides the label instead.
        /// </summary>
        public enum ErrorMessage { None, NoValidData, NotEnoughLayers, Loading };

        /// <summary>
        /// Set by SetupTranslation and cleared by TeardownTranslation; every text lookup below
        /// needs it set.
        /// </summary>
        private ITranslator translator;
        /// <summary>
        /// Entries from the "VelocityPanel" catalog; the next two groups read from the snapshot
        /// form and evaluation panel catalogs.
        /// </summary>
        private EntryGroup entries;
        private EntryGroup snapshotFormEntries;
        private EntryGroup evalPanelEntries;
        /// <summary>
        /// These three entries re-run UpdateErrorMessageLabel when their text changes, so a shown
        /// error follows language switches.
        /// </summary>
        NotifierEntry no_valid_data_entry;
        NotifierEntry not_enought_layers_entry;
        NotifierEntry tomogramLoadingEntry;
        /// <summary>
        /// The setter of SelectedLayerView unchecks the radio for this value before storing the new
        /// one.
        /// </summary>
        LayerView selected_layer_view;

        IUnitsService unitsService;
        /// <summary>
        /// Unit group for the intersection offset; gives the offset unit symbol and the target unit
        /// of FromCmToOffsetUnit.
        /// </summary>
        IUnitMagnitudeGroup offsetUnitGroup = Length.CentimetreInchGroup.Default;

        /// <summary>
        /// Absolute offset in centimetres that the offset trackbar reaches at its end value of 100.
        /// </summary>
        int multilayer_intersection_plane_max_offset;
        /// <summary>
        /// Greater than zero while code is already raising MultilayerIntersectionPlaneChanged, so
        /// trackbar ValueChanged handlers do not raise it a second time.
        /// </summary>
        int ml_isec_busy;

        /// <summary>
        /// Untranslated scheme names; combo item indices match positions in this list.
        /// </summary>
        List<string> color_scheme_names;
        /// <summary>
        /// Greater than zero while code sets the combos, so their SelectedIndexChanged handlers
        /// neither mirror nor raise events.
        /// </summary>
        int color_scheme_busy;

        /// <summary>
        /// Greater than zero while limits or values are set in code, so the numeric ValueChanged
        /// handlers leave cross-limits and events alone.
        /// </summary>
        int ref_velocities_updating;
        ErrorMessage error_msg;

        /// <summary>
        /// Holds a format string; ShowMinLineVelocityWarning fills its {0} with the rounded
        /// velocity.
        /// </summary>
        NotifierEntry minLineVelocityWarningEntry;

        /// <summary>
        /// Short aliases for the ruler modes; RulerView is the Off mode, in which the add and
        /// delete buttons show.
        /// </summary>
        const LayerVelocity2DMapStage.RulerMode RulerAdd = LayerVelocity2DMapStage.RulerMode.AddOrModify;
        const LayerVelocity2DMapStage.RulerMode RulerDelete = LayerVelocity2DMapStage.RulerMode.Delete;
        const LayerVelocity2DMapStage.RulerMode RulerView = LayerVelocity2DMapStage.RulerMode.Off;
        /// <summary>
        /// Backing field of CurrentRulerMode_CallFromUI.
        /// </summary>
        LayerVelocity2DMapStage.RulerMode _currentRulerMode_CallFromUI;

        public VelocityPanel()
        {
            InitializeComponent();

            // The cracks grid uses centred column headers and no row headers.
            Cracks_GridView.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            Cracks_GridView.RowHeadersVisible = false;

            color_scheme_names = new List<string>();

            // make buttons flat without border
            RemoveFocusBorder(rulerAddButton);
            RemoveFocusBorder(rulerDeleteButton);
            RemoveFocusBorder(rulerOKButton);

            // Attaches or detaches the Escape key handler on the main form as this panel becomes
            // active or inactive.
            IsActiveChanged += OnIsActiveChanged;

            // When the debug setting is on, both velocity numerics start enabled with the 1 to
            // 9999 range.
            if (DebugAppSettings.UnlockVelocityLimits.Value)
            {
                Debug_UnlockVelocityLimits();
            }
        }

        /// <summary>
        /// Registers controls and notifier entries with their catalogs and subscribes to language
        /// changes. A null translator is rejected by Ensure.
        /// </summary>
        public void SetupTranslation(ITranslator translator)
        {
            Ensure.IsNotNull(translator, "translator");

            this.translator = translator;
            this.entries = new EntryGroup(translator.GetCatalog("VelocityPanel"));
            evalPanelEntries = new EntryGroup(translator.GetCatalog("EvaluationPanel"));

            evalPanelEntries.Add(new ControlEntry(LayerLabel, "LayersGroup_Label"));
            entries.Add(new ControlEntry(MultiLayer_ColorScheme_Label, "ColorScheme_Label"));
            entries.Add(new ControlEntry(Layer_ColorScheme_Label, "ColorScheme_Label"));

            entries.Add(new ControlEntry(MultiLayer_IntersectionPlaneVisible_CheckBox, "MultilayerTool_IntersectionPlaneVisible_CheckBox"));
            entries.Add(new ControlEntry(MultiLayer_Rotation_Label, "MultilayerTool_Rotation_Label"));
            entries.Add(new ControlEntry(MultiLayer_Offset_Label, "MultilayerTool_Offset_Label"));
            entries.Add(new ControlEntry(MultiLayer_AutoRotateEnable_CheckBox, "MultilayerTool_AutoRotateEnable_CheckBox"));
            entries.Add(new ControlEntry(MultiLayer_AutoHeight_CheckBox, "MultilayerTool_AutoHeight_CheckBox"));

            entries.Add(new ControlEntry(Layer_MatrixView_Radio, "LayerTool_MatrixView_Radio"));
            entries.Add(new ControlEntry(Layer_GraphView_Radio, "LayerTool_GraphView_Radio"));
            entries.Add(new ControlEntry(Layer_2DMapView_Radio, "LayerTool_2DMapView_Radio"));
            entries.Add(new ControlEntry(Layer_3DMapView_Radio, "LayerTool_3DMapView_Radio"));
            // No key is given here, so the entry uses its own default lookup.
            entries.Add(new ControlEntry(LayerTool_CrackDetection_Radio));

            entries.Add(new ControlEntry(Layer_ReferenceVelocities_Label, "ReferenceVelocities_Label"));
            entries.Add(new ControlEntry(Layer_AutoReferenceVelocities_CheckBox, "LayerTool_AutoReferenceVelocities_CheckBox"));

            entries.Add(new DataGridViewColumnEntry(Cracks_Section_Column));
            entries.Add(new DataGridViewColumnEntry(Cracks_Depth_Column));

            // Error texts are read when UpdateErrorMessageLabel runs, not copied up front, so a
            // language switch refreshes the label text in place.
            no_valid_data_entry = new NotifierEntry("NoValidData_Label");
            no_valid_data_entry.TextChanged +=
                (s, e) =>
                {
                    UpdateErrorMessageLabel();
                };
            entries.Add(no_valid_data_entry);

            not_enought_layers_entry = new NotifierEntry("NotEnoughtLayers_Label");
            not_enought_layers_entry.TextChanged +=
                (s, e) =>
                {
                    UpdateErrorMessageLabel();
                };
            entries.Add(not_enought_layers_entry);

            tomogramLoadingEntry = new NotifierEntry("TomogramLoading_Label");
            tomogramLoadingEntry.TextChanged +=
                (s, e) =>
                {
                    UpdateErrorMessageLabel();
                };
            entries.Add(tomogramLoadingEntry);

            // Not wired to TextChanged: a warning already shown keeps its old text until
            // ShowMinLineVelocityWarning runs again.
            minLineVelocityWarningEntry = new NotifierEntry("MinLineVelocityWarning_Label");

            entries.Add(minLineVelocityWarningEntry);

            // snapshot form entries
            snapshotFormEntries = new EntryGroup(this.translator.GetCatalog("SnapshotPictureForm"));

            // The export button's tooltip reuses the snapshot form's title text.
            snapshotFormEntries.Add(new ToolTipEntry(ToolTips, ExportImageButton, "Form_Title"));

            // Combo items are plain strings, not entries, so they are rebuilt by hand on language
            // change.
            translator.LanguageChanged += LanguageChanged;
        }

        /// <summary>
        /// Can run more than once, since each step checks for null first; Dispose calls it.
        /// </summary>
        public void TeardownTranslation()
        {
            if (translator != null)
            {
                translator.LanguageChanged -= LanguageChanged;
                translator = null;
            }

            if (entries != null)
                entries.Clear();
            entries = null;

            if (snapshotFormEntries != null)
                snapshotFormEntries.Clear();
            snapshotFormEntries = null;

            if (evalPanelEntries != null)
                evalPanelEntries.Clear();
            evalPanelEntries = null;
        }

        /// <summary>
        /// Rebuilds both colour scheme combos in the new language.
        /// </summary>
        private void LanguageChanged(object sender, EventArgs e)
        {
            UpdateColorSchemeNames();
        }

        /// <summary>
        /// Looks up the catalog on every call; SetupTranslation must have run first.
        /// </summary>
        internal string GetImageCapturedTitle()
        {
            return translator.GetCatalog("ImageContainer").GetText("ImageCaptured_Title");
        }

        internal string GetImageCapturedMessage()
        {
            return translator.GetCatalog("ImageContainer").GetText("ImageCaptured_Message");
        }

        public bool MultilayerToolsVisible
        {
            get
            {
                return MultilayerTools_Panel.Visible;
            }
            set
            {
                MultilayerTools_Panel.Visible = value;
            }
        }

        public bool LayerToolsVisibel
        {
            get
            {
                return LayerTools_Panel.Visible;
            }
            set
            {
                LayerTools_Panel.Visible = value;
            }
        }

        /// <summary>
        /// Example: plane visible and auto rotate off enables both trackbars; hiding the plane
        /// disables them and the auto rotate box.
        /// </summary>
        private void MultilayerTool_IntersectionPlaneVisible_CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            var b = MultiLayer_IntersectionPlaneVisible_CheckBox.Checked && !MultiLayer_AutoRotateEnable_CheckBox.Checked;

            MultiLayer_Rotation_TrackBar.Enabled = b;
            MultiLayer_Offset_TrackBar.Enabled = b;

            MultiLayer_AutoRotateEnable_CheckBox.Enabled = MultiLayer_IntersectionPlaneVisible_CheckBox.Checked;
        }

        /// <summary>
        /// The setter unchecks the radio of the old view, stores and checks the new one, updates
        /// ruler availability, then raises SelectedLayerStageChanged even if the value did not
        /// change. Values outside the five handled views throw NotImplementedException.
        /// </summary>
        public LayerView SelectedLayerView
        {
            get
            {
                return selected_layer_view;
            }
            set
            {
                // If the stored value is not one of the five views, this throws before the new
                // value is stored.
                switch (selected_layer_view)
                {
                    case LayerView.Matrix:
                        Layer_MatrixView_Radio.Checked = false;
                        break;
                    case LayerView.Graph:
                        Layer_GraphView_Radio.Checked = false;
                        break;
                    case LayerView.Map2D:
                        Layer_2DMapView_Radio.Checked = false;
                        break;
                    case LayerView.Map3D:
                        Layer_3DMapView_Radio.Checked = false;
                        break;
                    case LayerView.Cracks:
                        LayerTool_CrackDetection_Radio.Checked = false;
                        break;
                    default:
                        throw CallInfo.DecorateException(new NotImplementedException(string.Format("LayerView {0} not implemented", selected_layer_view)));
                }

                selected_layer_view = value;

                switch (selected_layer_view)
                {
                    case LayerView.Matrix:
                        Layer_MatrixView_Radio.Checked = true;
                        break;
                    case LayerView.Graph:
                        Layer_GraphView_Radio.Checked = true;
                        break;
                    case LayerView.Map2D:
                        Layer_2DMapView_Radio.Checked = true;
                        break;
                    case LayerView.Map3D:
                        Layer_3DMapView_Radio.Checked = true;
                        break;
                    case LayerView.Cracks:
                        LayerTool_CrackDetection_Radio.Checked = true;
                        break;
                    default:
                        throw CallInfo.DecorateException(new NotImplementedException(string.Format("LayerView {0} not implemented", selected_layer_view)));
                }

                // Only the 2D map view offers rulers; showing them also resets the ruler mode to
                // Off.
                SetRulerButtonsAvailable(Layer_2DMapView_Radio.Checked);

                if (SelectedLayerStageChanged != null)
                    SelectedLayerStageChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler SelectedLayerStageChanged;

        /// <summary>
        /// Each view radio's Click routes through SelectedLayerView, so state and event stay in one
        /// place.
        /// </summary>
        private void LayerMatrixViewButton_Click(object sender, EventArgs e)
        {
            SelectedLayerView = LayerView.Matrix;
        }

        private void LayerGraphViewButton_Click(object sender, EventArgs e)
        {
            SelectedLayerView = LayerView.Graph;
        }

        private void Layer2DMapViewButton_Click(object sender, EventArgs e)
        {
            SelectedLayerView = LayerView.Map2D;
        }

        private void Layer3DMapViewButton_Click(object sender, EventArgs e)
        {
            SelectedLayerView = LayerView.Map3D;
        }

        private void LayerCracksViewButton_Click(object sender, EventArgs e)
        {
            SelectedLayerView = LayerView.Cracks;
        }

        #region IntersectionProperties

        /// <summary>
        /// Subscribes to measurement system changes, gives both velocity numerics a
        /// metres-per-second-only group, then runs the handler once so the offset label starts in
        /// the current unit.
        /// </summary>
        internal void SetupMeasurementSystem(IUnitsService unitsService)
        {
            this.unitsService = unitsService;

            this.unitsService.MeasurementSystemChanged += OnMeasurementSystemChanged;

            // setup velocity unit numerics
            Layer_MinRefVelocity_UnitNumeric.UnitsService = unitsService;
            Layer_MinRefVelocity_UnitNumeric.UnitGroup = Velocity.MpsOnlyGroup.Default;
            Layer_MaxRefVelocity_UnitNumeric.UnitsService = unitsService;
            Layer_MaxRefVelocity_UnitNumeric.UnitGroup = Velocity.MpsOnlyGroup.Default;

            // Initial run; without it the label would keep its designer text until the first
            // system change.
            OnMeasurementSystemChanged(this.unitsService, EventArgs.Empty);
        }

        /// <summary>
        /// Unsubscribes and drops the units service; the offset conversion cannot be used after
        /// this.
        /// </summary>
        private void TeardownMeasurementSystem()
        {
            if (unitsService != null)
            {
                unitsService.MeasurementSystemChanged -= OnMeasurementSystemChanged;
                unitsService = null;
            }

            offsetUnitGroup = null;
        }

        /// <summary>
        /// Refreshes the unit symbol and reformats the offset with one optional decimal, e.g. 12.34
        /// becomes "12.3".
        /// </summary>
        private void OnMeasurementSystemChanged(object sender, EventArgs e)
        {
            MultiLayer_OffsetUnit_Label.Text = unitsService.GetSymbol(offsetUnitGroup);
            MultiLayer_OffsetValue_Label.Text = FromCmToOffsetUnit(MultilayerIntersectionPlane_AbsoluteOffset).ToString("0.#");
        }

        /// <summary>
        /// Converts centimetres to SI through the metric side of the centimetre/inch group, then to
        /// the offset group's unit for the current system. Example: in metric, 50 cm goes to 0.5 SI
        /// and back to 50.
        /// </summary>
        double FromCmToOffsetUnit(double dCm)
        {
            var si = Length.CentimetreInchGroup.Default.ConvertToSI(MeasurementSystem.Metric, dCm);

            return offsetUnitGroup.ConvertToUnit(unitsService.MeasurementSystem, si);
        }

        /// <summary>
        /// Negative values are rejected by Ensure. The trackbar keeps its position, so the shown
        /// absolute offset rescales. Example: trackbar 50 with max 40 shows 20 cm; raising max to
        /// 60 shows 30 cm.
        /// </summary>
        public int MultilayerIntersectionPlaneMaxOffset
        {
            get
            {
                return multilayer_intersection_plane_max_offset;
            }
            set
            {
                Ensure.IsNonNegative(value, "value");

                if (multilayer_intersection_plane_max_offset != value)
                {
                    multilayer_intersection_plane_max_offset = value;
                    MultiLayer_OffsetValue_Label.Text = FromCmToOffsetUnit(MultilayerIntersectionPlane_AbsoluteOffset).ToString("0.#");
                }
            }
        }

        public bool MultilayerIntersectionPlaneVisible
        {
            get
            {
                return MultiLayer_IntersectionPlaneVisible_CheckBox.Checked;
            }
            set
            {
                MultiLayer_IntersectionPlaneVisible_CheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Forwards subscriptions to the checkbox, so handlers receive the checkbox as sender.
        /// </summary>
        public event EventHandler MultilayerIntersectionPlaneVisibleChanged
        {
            add
            {
                MultiLayer_IntersectionPlaneVisible_CheckBox.CheckedChanged += value;
            }
            remove
            {
                MultiLayer_IntersectionPlaneVisible_CheckBox.CheckedChanged -= value;
            }
        }

        public event EventHandler MultilayerIntersectionPlaneChanged;

        private void OnMultilayerIntersectionPlaneChanged()
        {
            if (MultilayerIntersectionPlaneChanged != null)
                MultilayerIntersectionPlaneChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises MultilayerIntersectionPlaneChanged exactly once, even when the trackbar value
        /// does not change. The designer range is 0 to 360.
        /// </summary>
        public int MultilayerIntersectionPlane_Rotation
        {
            get
            {
                return MultiLayer_Rotation_TrackBar.Value;
            }
            set
            {
                ml_isec_busy++;

                MultiLayer_Rotation_TrackBar.Value = value;
                OnMultilayerIntersectionPlaneChanged();

                ml_isec_busy--;
            }
        }

        /// <summary>
        /// The trackbar holds a percentage of the maximum offset, from -100 to 100.
        /// </summary>
        public int MultilayerIntersectionPlane_RelativeOffset
        {
            get
            {
                return MultiLayer_Offset_TrackBar.Value;
            }
            set
            {
                ml_isec_busy++;

                MultiLayer_Offset_TrackBar.Value = value;
                OnMultilayerIntersectionPlaneChanged();

                ml_isec_busy--;
            }
        }

        /// <summary>
        /// The getter is trackbar percent times max over 100, e.g. 25 with max 80 gives 20 cm. The
        /// setter reverses this with rounding, e.g. 20.3 cm gives 25.375, stored as 25.
        /// </summary>
        public double MultilayerIntersectionPlane_AbsoluteOffset // in centimetres
        {
            get
            {
                return (MultiLayer_Offset_TrackBar.Value * multilayer_intersection_plane_max_offset) / 100.0;
            }
            set
            {
                ml_isec_busy++;

                MultiLayer_Offset_TrackBar.Value = (int)Math.Round((value * 100.0) / multilayer_intersection_plane_max_offset);
                OnMultilayerIntersectionPlaneChanged();

                ml_isec_busy--;
            }
        }

        /// <summary>
        /// The label always follows the trackbar; the event goes out only for user moves, because
        /// setters raise it themselves.
        /// </summary>
        private void MultilayerTool_Rotation_TrackBar_ValueChanged(object sender, EventArgs e)
        {
            MultiLayer_RotationValue_Label.Text = MultiLayer_Rotation_TrackBar.Value.ToString();

            if (ml_isec_busy == 0)
            {
                ml_isec_busy++;
                OnMultilayerIntersectionPlaneChanged();
                ml_isec_busy--;
            }
        }

        /// <summary>
        /// The offset label shows the absolute offset converted to the display unit.
        /// </summary>
        private void MultilayerTool_Offset_TrackBar_ValueChanged(object sender, EventArgs e)
        {
            MultiLayer_OffsetValue_Label.Text = FromCmToOffsetUnit(MultilayerIntersectionPlane_AbsoluteOffset).ToString("0.#");

            if (ml_isec_busy == 0)
            {
                ml_isec_busy++;
                OnMultilayerIntersectionPlaneChanged();
                ml_isec_busy--;
            }
        }

        public bool MultilayerIntersectionPlane_AutoRotateEnabled
        {
            get
            {
                return MultiLayer_AutoRotateEnable_CheckBox.Checked;
            }
            set
            {
                MultiLayer_AutoRotateEnable_CheckBox.Checked = value;
            }
        }

        public event EventHandler MultilayerIntersectionPlane_AutoRotateEnabled_Changed;

        /// <summary>
        /// Auto rotation disables manual rotation and offset. Unlike the visibility handler, this
        /// does not look at plane visibility, then raises the auto-rotate event.
        /// </summary>
        private void MultilayerTool_IntersectionPlaneAutoRotateEnabled_CheckedChanged(object sender, EventArgs e)
        {
            MultiLayer_Rotation_TrackBar.Enabled = !MultiLayer_AutoRotateEnable_CheckBox.Checked;
            MultiLayer_Offset_TrackBar.Enabled = !MultiLayer_AutoRotateEnable_CheckBox.Checked;

            if (MultilayerIntersectionPlane_AutoRotateEnabled_Changed != null)
                MultilayerIntersectionPlane_AutoRotateEnabled_Changed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Forwarded straight to the checkbox; no state is kept here.
        /// </summary>
        public event EventHandler Multilayer_AutoHeight_Changed
        {
            add
            {
                MultiLayer_AutoHeight_CheckBox.CheckedChanged += value;
            }
            remove
            {
                MultiLayer_AutoHeight_CheckBox.CheckedChanged -= value;
            }
        }

        #endregion

        #region VelocityMatrix
        public void HideVelocityMatrix()
        {
            VelocityMatrix.Visible = false;
        }

        /// <summary>
        /// Rebuilds the grid from scratch: one column and one row per matrix index, sensor labels
        /// as headers, and every off-diagonal value as whole metres per second, e.g. 1234.6 shows
        /// "1235 m/s". The first callback index picks the column and the second picks the row.
        /// </summary>
        public void ShowVelocityMatrix(IMatrix velocities, bool hasBlindSensors)
        {
            VelocityMatrix.Rows.Clear();
            VelocityMatrix.Columns.Clear();

            // create columns
            for (int i = 0; i != velocities.ColumnCount; ++i)
            {
                var column = new DataGridViewColumn() { CellTemplate = new DataGridViewTextBoxCell() };
                column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                column.HeaderText = GetSensorNumber(i, hasBlindSensors);

                VelocityMatrix.Columns.Add(column);
            }

            // create rows
            VelocityMatrix.Rows.Add(velocities.RowCount);

            // set row labels
            for (int i = 0; i < VelocityMatrix.RowCount; ++i)
            {
                VelocityMatrix.Rows[i].HeaderCell.Value = GetSensorNumber(i, hasBlindSensors);
            }

            // A fixed width, wide enough for labels such as "L12".
            VelocityMatrix.RowHeadersWidth = 32;

            // set values
            velocities.Foreach(
                (i, j, v) =>
                {
                    // Diagonal cells stay empty.
                    if (i != j)                 
                        VelocityMatrix.Rows[j].Cells[i].Value = string.Format("{0:0.} m/s", v);
                });

            // Mono sizes AllCells columns when they and the rows are added, not when values are set.
            VelocityMatrix.AutoResizeColumns();

            // Brings the grid in front of the other fill-docked controls in the same panel.
            VelocityMatrix.BringToFront();
            VelocityMatrix.Visible = true;
        }

        /// <summary>
        /// With blind sensors, rows alternate between a sensor and its L entry: 0 gives "1", 1
        /// gives "L1", 2 gives "2", 3 gives "L2". Without them, index 0 gives "1".
        /// </summary>
        private static string GetSensorNumber(int timeRowIndex, bool hasBlindSensors)
        {
            var rowIsOnBlindSensors = hasBlindSensors && timeRowIndex % 2 == 1;
            var sensorIndex = hasBlindSensors ? timeRowIndex / 2 : timeRowIndex;

            return (rowIsOnBlindSensors ? "L" : string.Empty) + (sensorIndex + 1).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Paints only row header cells (column -1, row at least 0) with text centred both ways.
        /// The corner cell and the column headers keep default painting.
        /// </summary>
        private void VelocityMatrix_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.ColumnIndex == -1 && e.RowIndex > -1) // draw row header text centered
            {
                e.PaintBackground(e.CellBounds, true);
                using (var pb = new SolidBrush(Color.Black))
                {
                    var _stringFormat = new StringFormat();
                    _stringFormat.Alignment = StringAlignment.Center;
                    _stringFormat.LineAlignment = StringAlignment.Center;

                    e.Graphics.DrawString(VelocityMatrix.Rows[e.RowIndex].HeaderCell.Value?.ToString(), e.CellStyle.Font, pb, e.CellBounds, _stringFormat);
                }

                e.Handled = true; // necessary for propper drawing after changing scroll bar position
            }
        }

        #endregion

        #region Cracks

        /// <summary>
        /// One row per crack. Sections wrap to the first sensor: with four cracks, the last row
        /// reads "4 - 1". Depths above zero show as whole centimetres, others as "-". An empty list
        /// still shows an empty grid.
        /// </summary>
        public void ShowCracks(IList<double> cracks)
        {
            Cracks_GridView.Rows.Clear();

            for (int i = 0; i < cracks.Count; ++i)
            {
                Cracks_GridView.Rows.Add();
                Cracks_GridView.Rows[i].Cells[0].Value = string.Format("{0} - {1}", i + 1, (i + 1) % cracks.Count + 1);
                Cracks_GridView.Rows[i].Cells[1].Value = cracks[i] > 0 ? string.Format("{0:0} {1}", cracks[i], "cm") : "-";
                // Bottom-right alignment is set per cell, since only depth cells need it.
                Cracks_GridView.Rows[i].Cells[1].Style.Alignment = DataGridViewContentAlignment.BottomRight;
            }

            Cracks_GridView.Visible = true;
        }

        public void HideCracks()
        {
            Cracks_GridView.Visible = false;
        }

        #endregion

        #region LayerViewSelector & ColorSchemeSelector

        /// <summary>
        /// Copies the names into the panel's own list, then rebuilds both combos.
        /// </summary>
        public void SetColorSchemes(IEnumerable<string> color_scheme_names)
        {
            this.color_scheme_names.Clear();
            this.color_scheme_names.AddRange(color_scheme_names);

            UpdateColorSchemeNames();
        }

        /// <summary>
        /// Keeps the Layer combo index across the rebuild. If that index is out of range, it falls
        /// back to the position of "Detailed", which is -1 when that name is absent, leaving no
        /// selection. Needs the translator set.
        /// </summary>
        private void UpdateColorSchemeNames()
        {
            int i = Layer_ColorScheme_Combo.SelectedIndex;

            Layer_ColorScheme_Combo.BeginUpdate();
            MultiLayer_ColorScheme_Combo.BeginUpdate();

            Layer_ColorScheme_Combo.Items.Clear();
            MultiLayer_ColorScheme_Combo.Items.Clear();

            foreach (string name in color_scheme_names)
            {
                string s;

                // The translated name uses key "ColorScheme_" plus the raw name, with the raw name
                // as fallback when not found.
                if (translator.Get("ColorScheme_" + name, "Name", out s, true) == Result.NotFound)
                {
                    s = name;
                }

                Layer_ColorScheme_Combo.Items.Add(s);
                MultiLayer_ColorScheme_Combo.Items.Add(s);
            }

            Layer_ColorScheme_Combo.EndUpdate();
            MultiLayer_ColorScheme_Combo.EndUpdate();

            if (i >= color_scheme_names.Count || i < 0)
                i = color_scheme_names.IndexOf("Detailed");

            // Setting the Layer combo triggers its handler, which mirrors the index to the
            // multilayer combo and raises the scheme event.
            Layer_ColorScheme_Combo.SelectedIndex = i;
        }

        /// <summary>
        /// Reads from the Layer combo. The setter sets both combos with the busy counter raised,
        /// then raises SelectedColorSchemeChannged once.
        /// </summary>
        public int SelectedColorScheme
        {
            get
            {
                return Layer_ColorScheme_Combo.SelectedIndex;
            }
            set
            {
                color_scheme_busy++;

                Layer_ColorScheme_Combo.SelectedIndex = value;
                MultiLayer_ColorScheme_Combo.SelectedIndex = value;

                OnSelectedColorSchemeChanged();

                color_scheme_busy--;
            }
        }

        public event EventHandler SelectedColorSchemeChannged;

        private void OnSelectedColorSchemeChanged()
        {
            if (SelectedColorSchemeChannged != null)
                SelectedColorSchemeChannged(this, EventArgs.Empty);
        }

        /// <summary>
        /// A user change in one combo is copied to the other, and the counter stops the copy from
        /// bouncing back.
        /// </summary>
        private void MultilayerTool_ColorScheme_Combo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (color_scheme_busy == 0)
            {
                color_scheme_busy++;

                Layer_ColorScheme_Combo.SelectedIndex = MultiLayer_ColorScheme_Combo.SelectedIndex;
                OnSelectedColorSchemeChanged();

                color_scheme_busy--;
            }
        }

        private void LayerTool_ColorScheme_Combo_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (color_scheme_busy == 0)
            {
                color_scheme_busy++;

                MultiLayer_ColorScheme_Combo.SelectedIndex = Layer_ColorScheme_Combo.SelectedIndex;
                OnSelectedColorSchemeChanged();

                color_scheme_busy--;
            }
        }

        #endregion

        /// <summary>
        /// Reads the numeric in SI and runs it through the metric side of the m/s–mph group, giving
        /// metres per second.
        /// </summary>
        public double? MinRefVelocityMetersPerSecond
        {
            get
            {
                double? dSI = Layer_MinRefVelocity_UnitNumeric.ValueInSI;
                return EvaluationPanel.ConvertToUnit(Velocity.MpsMphGroup.Default, MeasurementSystem.Metric, dSI);
            }
        }

        public double? MaxRefVelocityMetersPerSecond
        {
            get
            {
                double? dSI = Layer_MaxRefVelocity_UnitNumeric.ValueInSI;
                return EvaluationPanel.ConvertToUnit(Velocity.MpsMphGroup.Default, MeasurementSystem.Metric, dSI);
            }
        }

        /// <summary>
        /// Sets only the max numeric's range. The step starts at 50 and drops by 5 until the range
        /// holds at least ten steps. Example: range 300 goes 50, 45, 40, 35, then stops at 30.
        /// Range 30 runs down to 0, then is raised to 1.
        /// </summary>
        public void SetRefVelocityLimits(double min_ref_velocity, double max_ref_velocity)
        {
            ref_velocities_updating++;
            // The finally keeps the counter balanced if a numeric setter throws.
            try
            {
                Layer_MaxRefVelocity_UnitNumeric.MinimumInSI = min_ref_velocity;
                Layer_MaxRefVelocity_UnitNumeric.MaximumInSI = max_ref_velocity;

                double diff = (max_ref_velocity - min_ref_velocity);
                double inc = 50;
                while (inc > 0.0 && diff / inc < 10.0)
                {
                    inc -= 5.0;
                }
                Layer_MaxRefVelocity_UnitNumeric.IncrementInSI = Math.Max(inc, 1.0);
            }
            finally
            {
                ref_velocities_updating--;
            }
        }

        /// <summary>
        /// Requires min at least zero and max above min. The counter keeps handlers from moving the
        /// cross-limits or raising RefVelocitiesChanged.
        /// </summary>
        public void SetRefVelocities(double min_ref_velocity, double max_ref_velocity)
        {
            Ensure.IsNonNegative(min_ref_velocity, "min_ref_velocity");
            Ensure.IsGreaterThan(max_ref_velocity, "max_ref_velocity", min_ref_velocity, "min_ref_velocity");

            ref_velocities_updating++;

            Layer_MinRefVelocity_UnitNumeric.ValueInSI = min_ref_velocity;
            Layer_MaxRefVelocity_UnitNumeric.ValueInSI = max_ref_velocity;

            ref_velocities_updating--;
        }

        public event EventHandler RefVelocitiesChanged;

        private void OnRefVelocitiesChanged()
        {
            if (RefVelocitiesChanged != null)
                RefVelocitiesChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// A user edit of the minimum raises the maximum's lower bound to one above it, e.g. 1500
        /// gives 1501, so max stays above min.
        /// </summary>
        private void MinRefVelocity_ValueChanged(object sender, EventArgs e)
        {
            double? _double = Layer_MinRefVelocity_UnitNumeric.ValueInSI;
            if (ref_velocities_updating == 0 && _double != null)
            {
                Layer_MaxRefVelocity_UnitNumeric.MinimumInSI = _double.Value + 1;
                OnRefVelocitiesChanged();
            }
        }

        /// <summary>
        /// Caps the minimum at one below the maximum, and never below zero.
        /// </summary>
        private void MaxRefVelocity_ValueChanged(object sender, EventArgs e)
        {
            double? _double = Layer_MaxRefVelocity_UnitNumeric.ValueInSI;
            if (ref_velocities_updating == 0 && _double != null)
            {
                Layer_MinRefVelocity_UnitNumeric.MaximumInSI = Math.Max(0, _double.Value - 1);
                OnRefVelocitiesChanged();
            }
        }

        public bool AutoRefVelocitiesEnabled
        {
            get
            {
                return Layer_AutoReferenceVelocities_CheckBox.Checked;
            }
            set
            {
                Layer_AutoReferenceVelocities_CheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Forwarded to the checkbox, so subscribers get its CheckedChanged directly.
        /// </summary>
        public event EventHandler AutoRefVelocitiesEnabledChanged
        {
            add
            {
                Layer_AutoReferenceVelocities_CheckBox.CheckedChanged += value;
            }
            remove
            {
                Layer_AutoReferenceVelocities_CheckBox.CheckedChanged -= value;
            }
        }

        /// <summary>
        /// With the debug setting on and auto off, both numerics unlock. Otherwise the minimum
        /// stays disabled and the maximum is editable only while auto is off.
        /// </summary>
        private void LayerTool_AutoReferenceVelocities_CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            bool auto = Layer_AutoReferenceVelocities_CheckBox.Checked;

            // In debug, when the user disables autorange automation.
            bool unlockLimits = DebugAppSettings.UnlockVelocityLimits.Value && !auto;
            if (unlockLimits)
            {
                Debug_UnlockVelocityLimits();
            }
            else
            {
                Layer_MinRefVelocity_UnitNumeric.Enabled = false;
                Layer_MaxRefVelocity_UnitNumeric.Enabled = !auto;
            }
        }

        /// <summary>
        /// Enables both numerics and widens both to 1–9999; runs from the constructor and the auto
        /// checkbox handler.
        /// </summary>
        internal void Debug_UnlockVelocityLimits()
        {
            Layer_MinRefVelocity_UnitNumeric.Enabled = true;
            Layer_MaxRefVelocity_UnitNumeric.Enabled = true;
            Layer_MinRefVelocity_UnitNumeric.MinimumInSI = 1;
            Layer_MaxRefVelocity_UnitNumeric.MinimumInSI = 1;
            Layer_MinRefVelocity_UnitNumeric.MaximumInSI = 9999;
            Layer_MaxRefVelocity_UnitNumeric.MaximumInSI = 9999;
        }

        #region renderer

        public Stage CurrentStage
        {
            get
            {
                return StageRenderer.Stage;
            }
            set
            {
                StageRenderer.Stage = value;
            }
        }

        public StageTimerRenderPanel StageRnd
        {
            get { return StageRenderer; }
        }

        /// <summary>
        /// Activates the render window and turns on timed rendering. With a stage set, it also
        /// raises its text scale event so text sizes refresh.
        /// </summary>
        public void StartRenderer()
        {
            // Render timer starting
            StageRnd.RenderWindow.Activate(true);
            StageRnd.RenderEnabled = true;

            if (CurrentStage != null)
            {
                CurrentStage.RaiseCustomTextScaleFactorChanged();
            }
        }

        public void StopRenderer()
        {
            // Render timer stopping
            StageRnd.RenderEnabled = false;
        }

        /// <summary>
        /// These events forward to the renderer and the export button, so handlers receive those
        /// controls as senders.
        /// </summary>
        public event MouseEventHandler ViewerMouseMove
        {
            add
            {
                StageRenderer.MouseMove += value;
            }
            remove
            {
                StageRenderer.MouseMove -= value;
            }
        }

        public event MouseEventHandler ViewerMouseDown
        {
            add
            {
                StageRenderer.MouseDown += value;
            }
            remove
            {
                StageRenderer.MouseDown -= value;
            }
        }

        public event MouseEventHandler ViewerMouseUp
        {
            add
            {
                StageRenderer.MouseUp += value;
            }
            remove
            {
                StageRenderer.MouseUp -= value;
            }
        }

        public event EventHandler ImageExportClick
        {
            add
            {
                ExportImageButton.Click += value;
            }
            remove
            {
                ExportImageButton.Click -= value;
            }
        }

        public bool ImageExportEnabled
        {
            get
            {
                return ExportImageButton.Enabled;
            }
            set
            {
                ExportImageButton.Enabled = value;
            }
        }

        /// <summary>
        /// Stores the kind, refreshes the label text, then shows the label over the renderer.
        /// </summary>
        public void ShowErrorMessage(ErrorMessage error_msg)
        {
            this.error_msg = error_msg;
            UpdateErrorMessageLabel();

            // show the label
            NoValidData_Label.Show();
        }

        public void HideErrorMessage()
        {
            this.error_msg = ErrorMessage.None;
            NoValidData_Label.Hide();
        }

        /// <summary>
        /// Sets text only and never shows the label, so language-driven calls leave a hidden label
        /// hidden. Unknown kinds throw NotSupportedException.
        /// </summary>
        private void UpdateErrorMessageLabel()
        {
            switch (error_msg)
            {
                case ErrorMessage.None:
                    NoValidData_Label.Hide();
                    break;
                case ErrorMessage.NoValidData:
                    NoValidData_Label.Text = no_valid_data_entry.Text;
                    break;
                case ErrorMessage.NotEnoughLayers:
                    NoValidData_Label.Text = not_enought_layers_entry.Text;
                    break;
                case ErrorMessage.Loading:
                    NoValidData_Label.Text = tomogramLoadingEntry.Text;
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        #endregion

        /// <summary>
        /// The splitter darkens while hovered as a visual cue for dragging.
        /// </summary>
        private void Splitter_MouseEnter(object sender, EventArgs e)
        {
            ((SplitContainer)sender).BackColor = SystemColors.ControlDark;
        }

        private void Splitter_MouseLeave(object sender, EventArgs e)
        {
            ((SplitContainer)sender).BackColor = SystemColors.Control;
        }

        private void Splitter_MouseUp(object sender, MouseEventArgs e)
        {
            ((SplitContainer)sender).Panel1.Focus(); // focus elements panel, so mouse over does not change view type
        }

        public void HideMinLineVelocityWarning()
        {
            MultiLayer_MinLineVelWarning_Label.Visible = false;
            Layer_MinLineVelWarning_Label.Visible = false;
        }

        /// <summary>
        /// Rounds to an integer and formats with the invariant culture. Example: 1234.5 rounds to
        /// even, 1234. Both tool strips show the same text.
        /// </summary>
        public void ShowMinLineVelocityWarning(double currentMinLineVelocityInMps)
        {
            int vInt = (int)Math.Round(currentMinLineVelocityInMps);
            string warningMsg = string.Format(CultureInfo.InvariantCulture, minLineVelocityWarningEntry.Text, vInt);

            MultiLayer_MinLineVelWarning_Label.Text = warningMsg;
            Layer_MinLineVelWarning_Label.Text = warningMsg;

            MultiLayer_MinLineVelWarning_Label.Visible = true;
            Layer_MinLineVelWarning_Label.Visible = true;
        }

        /// <summary>
        /// Both options buttons share this handler and raise one event.
        /// </summary>
        private void Options_Button_Click(object sender, EventArgs e)
        {
            OptionsButtonClicked?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler OptionsButtonClicked;

        /// <summary>
        /// Visibility and enabled state of both options buttons always move together.
        /// </summary>
        public bool OptionsButtonVisible_CallFromUI
        {
            get
            {
                return Layer_Options_Button.Visible;
            }
            set
            {
                Layer_Options_Button.Visible = value;
                Layer_Options_Button.Enabled = value;
                MultiLayer_Options_Button.Visible = value;
                MultiLayer_Options_Button.Enabled = value;
            }
        }

        /// <summary>
        /// The private setter returns early when unchanged, so button updates and
        /// CurrentRulerModeChanged only follow real changes.
        /// </summary>
        public LayerVelocity2DMapStage.RulerMode CurrentRulerMode_CallFromUI
        {
            get
            {
                return _currentRulerMode_CallFromUI;
            }
            private set
            {
                if (_currentRulerMode_CallFromUI == value)
                {
                    return;
                }

                _currentRulerMode_CallFromUI = value;
                UpdateRulerButtonVisibilities();

                CurrentRulerModeChanged?.Invoke();
            }
        }

        public event Action CurrentRulerModeChanged;

        #region Ruler

        /// <summary>
        /// Hides all three first, then shows add and delete in Off mode, or only OK in the other
        /// modes.
        /// </summary>
        private void UpdateRulerButtonVisibilities()
        {
            SetRulerButtonsAvailable(false);

            rulerAddButton.Visible = (CurrentRulerMode_CallFromUI == RulerView);
            rulerDeleteButton.Visible = (CurrentRulerMode_CallFromUI == RulerView);
            rulerOKButton.Visible = (CurrentRulerMode_CallFromUI != RulerView);
        }

        private void rulerAddButton_Click(object sender, EventArgs e)
        {
            CurrentRulerMode_CallFromUI = LayerVelocity2DMapStage.RulerMode.AddOrModify;
        }

        private void rulerDeleteButton_Click(object sender, EventArgs e)
        {
            CurrentRulerMode_CallFromUI = LayerVelocity2DMapStage.RulerMode.Delete;
        }

        private void rulerOKButton_Click(object sender, EventArgs e)
        {
            CurrentRulerMode_CallFromUI = RulerView;
        }

        /// <summary>
        /// False hides the buttons without changing the mode. True resets the mode to Off and then
        /// updates visibilities itself, because the mode setter skips that when the mode is already
        /// Off.
        /// </summary>
        public void SetRulerButtonsAvailable(bool rulerButtonsVisible)
        {
            if (!rulerButtonsVisible)
            {
                rulerAddButton.Visible = false;
                rulerDeleteButton.Visible = false;
                rulerOKButton.Visible = false;

                return;
            }

            CurrentRulerMode_CallFromUI = RulerView;

            UpdateRulerButtonVisibilities();
        }

        /// <summary>
        /// Removes the tab stop and sets zero border width with a fully transparent border colour,
        /// so no focus outline is drawn.
        /// </summary>
        private static void RemoveFocusBorder(Button btn)
        {
            btn.TabStop = false;
            btn.FlatAppearance.BorderSize = 0;
            btn.FlatAppearance.BorderColor = Color.FromArgb(alpha: 0x00, red: 0xFF, green: 0xFF, blue: 0xFF);
        }

        /// <summary>
        /// Uses the first open form as the key source. The handler is always removed before it may
        /// be added, so it is attached at most once.
        /// </summary>
        private void OnIsActiveChanged(object sender, EventArgs e)
        {
            // Events can arrive before the handle exists or after disposal; this check skips those
            // cases.
            if (!IsHandleCreated || IsDisposed)
            {
                return; // avoid ObjectDisposed exception
            }

            var form = Application.OpenForms.OfType<Form>().FirstOrDefault();

            if (form == null)
            {
                return;
            }

            form.KeyDown -= MainForm_KeyDown;
            if (IsActive)
            {
                form.KeyDown += MainForm_KeyDown;
            }
        }

        /// <summary>
        /// Escape acts only while the OK button is visible, that is, in a ruler editing mode. It
        /// clicks OK to return to Off and marks the key handled so the form does not process it
        /// further.
        /// </summary>
        private void MainForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (!IsHandleCreated || IsDisposed)
            {
                return; // avoid ObjectDisposed exception
            }

            if (!rulerOKButton.Visible)
            {
                return;
            }

            if (e.KeyCode == Keys.Escape)
            {
                rulerOKButton.PerformClick();
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }

        #endregion

        /// <summary>
        /// Tears down the units service and translation, disposes the renderer if not yet disposed,
        /// drops ruler mode subscribers, then disposes designer components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                TeardownMeasurementSystem();
                TeardownTranslation();

                if (!StageRenderer.IsDisposed)
                {
                    StageRenderer.Dispose();
                }
                StageRenderer = null;

                CurrentRulerModeChanged = null;

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Owns the tooltip component created in InitializeComponent.
        /// </summary>
        private IContainer components;
        private SplitContainer Splitter;
        private Label LayerLabel;
        internal TreeView ElementTree;
        internal StageTimerRenderPanel StageRenderer;
        private FlowLayoutPanel LayerTools_Panel;
        private DataGridView VelocityMatrix;
        private Label NoValidData_Label;
        private Button ExportImageButton;
        private ToolTip ToolTips;
        private FlowLayoutPanel MultilayerTools_Panel;
        private ComboBox MultiLayer_ColorScheme_Combo;
        private CheckBox MultiLayer_AutoRotateEnable_CheckBox;
        private Label MultiLayer_Offset_Label;
        private TrackBar MultiLayer_Rotation_TrackBar;
        private Label MultiLayer_Rotation_Label;
        private RadioButton Layer_MatrixView_Radio;
        private RadioButton Layer_GraphView_Radio;
        private RadioButton Layer_2DMapView_Radio;
        private RadioButton Layer_3DMapView_Radio;
        private ComboBox Layer_ColorScheme_Combo;
        private Label Layer_ReferenceVelocities_Label;
        private Label label3;
        private Label Layer_ColorScheme_Label;
        private CheckBox Layer_AutoReferenceVelocities_CheckBox;
        private Label MultiLayer_OffsetUnit_Label;
        private Label MultiLayer_OffsetValue_Label;
        private Label MultiLayer_RotationUnit_Label;
        private TableLayoutPanel Layer_ColorScheme_TableLayoutPanel;
        private RadioButton LayerTool_CrackDetection_Radio;
        private TableLayoutPanel Layer_VelocityLimits_TableLayoutPanel;
        private TableLayoutPanel MultiLayer_ColorScheme_TableLayoutPanel;
        private Label MultiLayer_ColorScheme_Label;
        private CheckBox MultiLayer_IntersectionPlaneVisible_CheckBox;
        private TableLayoutPanel MultiLayer_Rotation_TableLayoutPanel;
        private Label MultiLayer_RotationValue_Label;
        private TableLayoutPanel MultiLayer_Offset_TableLayoutPanel;
        private TrackBar MultiLayer_Offset_TrackBar;
        private DataGridView Cracks_GridView;
        private DataGridViewTextBoxColumn Cracks_Section_Column;
        private DataGridViewTextBoxColumn Cracks_Depth_Column;
        private MeasurementUnitNumeric Layer_MaxRefVelocity_UnitNumeric;
        private MeasurementUnitNumeric Layer_MinRefVelocity_UnitNumeric;
        private Label label1;
        private Label Layer_MinLineVelWarning_Label;
        private Label MultiLayer_MinLineVelWarning_Label;
        private Button Layer_Options_Button;
        private Button MultiLayer_Options_Button;
        private CheckBox MultiLayer_AutoHeight_CheckBox;
        private Button rulerOKButton;
        private Button rulerAddButton;
        private Button rulerDeleteButton;

        /// <summary>
        /// Builds the layout: the tree on the left, and on the right fill-docked cracks grid,
        /// renderer and velocity matrix under the two tool strips. It sets the rotation range to
        /// 0–360 and offset range to -100–100, and gives both velocity numerics 1–100000 with step
        /// 50. The minimum numeric starts disabled. Ruler buttons, grids and the multilayer strip
        /// start hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(VelocityPanel));
            DataGridViewCellStyle columnHeadersStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle rowsStyle = new DataGridViewCellStyle();
            this.Splitter = new SplitContainer();
            this.ElementTree = new TreeView();
            this.LayerLabel = new Label();
            this.Cracks_GridView = new DataGridView();
            this.Cracks_Section_Column = new DataGridViewTextBoxColumn();
            this.Cracks_Depth_Column = new DataGridViewTextBoxColumn();
            this.StageRenderer = new StageTimerRenderPanel();
            this.ExportImageButton = new Button();
            this.NoValidData_Label = new Label();
            this.LayerTools_Panel = new FlowLayoutPanel();
            this.Layer_ColorScheme_TableLayoutPanel = new TableLayoutPanel();
            this.Layer_ColorScheme_Label = new Label();
            this.Layer_ColorScheme_Combo = new ComboBox();
            this.Layer_MatrixView_Radio = new RadioButton();
            this.Layer_GraphView_Radio = new RadioButton();
            this.Layer_2DMapView_Radio = new RadioButton();
            this.Layer_3DMapView_Radio = new RadioButton();
            this.LayerTool_CrackDetection_Radio = new RadioButton();
            this.Layer_VelocityLimits_TableLayoutPanel = new TableLayoutPanel();
            this.Layer_MaxRefVelocity_UnitNumeric = new MeasurementUnitNumeric();
            this.label3 = new Label();
            this.Layer_ReferenceVelocities_Label = new Label();
            this.Layer_MinRefVelocity_UnitNumeric = new MeasurementUnitNumeric();
            this.label1 = new Label();
            this.Layer_AutoReferenceVelocities_CheckBox = new CheckBox();
            this.Layer_MinLineVelWarning_Label = new Label();
            this.Layer_Options_Button = new Button();
            this.rulerAddButton = new Button();
            this.rulerDeleteButton = new Button();
            this.rulerOKButton = new Button();
            this.VelocityMatrix = new DataGridView();
            this.MultilayerTools_Panel = new FlowLayoutPanel();
            this.MultiLayer_ColorScheme_TableLayoutPanel = new TableLayoutPanel();
            this.MultiLayer_ColorScheme_Label = new Label();
            this.MultiLayer_ColorScheme_Combo = new ComboBox();
            this.MultiLayer_IntersectionPlaneVisible_CheckBox = new CheckBox();
            this.MultiLayer_Rotation_TableLayoutPanel = new TableLayoutPanel();
            this.MultiLayer_Rotation_TrackBar = new TrackBar();
            this.MultiLayer_RotationUnit_Label = new Label();
            this.MultiLayer_Rotation_Label = new Label();
            this.MultiLayer_RotationValue_Label = new Label();
            this.MultiLayer_Offset_TableLayoutPanel = new TableLayoutPanel();
            this.MultiLayer_Offset_TrackBar = new TrackBar();
            this.MultiLayer_OffsetValue_Label = new Label();
            this.MultiLayer_OffsetUnit_Label = new Label();
            this.MultiLayer_Offset_Label = new Label();
            this.MultiLayer_AutoRotateEnable_CheckBox = new CheckBox();
            this.MultiLayer_AutoHeight_CheckBox = new CheckBox();
            this.MultiLayer_MinLineVelWarning_Label = new Label();
            this.MultiLayer_Options_Button = new Button();
            this.ToolTips = new ToolTip(this.components);
            ((ISupportInitialize)(this.Splitter)).BeginInit();
            this.Splitter.Panel1.SuspendLayout();
            this.Splitter.Panel2.SuspendLayout();
            this.Splitter.SuspendLayout();
            ((ISupportInitialize)(this.Cracks_GridView)).BeginInit();
            this.StageRenderer.SuspendLayout();
            this.LayerTools_Panel.SuspendLayout();
            this.Layer_ColorScheme_TableLayoutPanel.SuspendLayout();
            this.Layer_VelocityLimits_TableLayoutPanel.SuspendLayout();
            ((ISupportInitialize)(this.VelocityMatrix)).BeginInit();
            this.MultilayerTools_Panel.SuspendLayout();
            this.MultiLayer_ColorScheme_TableLayoutPanel.SuspendLayout();
            this.MultiLayer_Rotation_TableLayoutPanel.SuspendLayout();
            ((ISupportInitialize)(this.MultiLayer_Rotation_TrackBar)).BeginInit();
            this.MultiLayer_Offset_TableLayoutPanel.SuspendLayout();
            ((ISupportInitialize)(this.MultiLayer_Offset_TrackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // Splitter
            // 
            this.Splitter.Dock = DockStyle.Fill;
            this.Splitter.FixedPanel = FixedPanel.Panel1;
            this.Splitter.Location = new Point(0, 0);
            this.Splitter.Name = "Splitter";
            this.Splitter.Panel1.BackColor = SystemColors.Control;
            this.Splitter.Panel1.Controls.Add(this.ElementTree);
            this.Splitter.Panel1.Controls.Add(this.LayerLabel);
            this.Splitter.Panel1MinSize = 140;
            this.Splitter.Panel2.BackColor = SystemColors.Control;
            this.Splitter.Panel2.Controls.Add(this.Cracks_GridView);
            this.Splitter.Panel2.Controls.Add(this.StageRenderer);
            this.Splitter.Panel2.Controls.Add(this.LayerTools_Panel);
            this.Splitter.Panel2.Controls.Add(this.VelocityMatrix);
            this.Splitter.Panel2.Controls.Add(this.MultilayerTools_Panel);
            this.Splitter.Panel2MinSize = 100;
            this.Splitter.Size = new Size(1100, 274);
            this.Splitter.SplitterDistance = 161;
            this.Splitter.SplitterWidth = 8;
            this.Splitter.TabIndex = 0;
            this.Splitter.MouseEnter += new EventHandler(this.Splitter_MouseEnter);
            this.Splitter.MouseLeave += new EventHandler(this.Splitter_MouseLeave);
            this.Splitter.MouseUp += new MouseEventHandler(this.Splitter_MouseUp);
            // 
            // ElementTree
            // 
            this.ElementTree.Dock = DockStyle.Fill;
            this.ElementTree.Font = new Font("Tahoma", 12F);
            this.ElementTree.FullRowSelect = true;
            this.ElementTree.HideSelection = false;
            this.ElementTree.Indent = 19;
            this.ElementTree.Location = new Point(0, 22);
            this.ElementTree.Name = "ElementTree";
            this.ElementTree.PathSeparator = "/";
            this.ElementTree.ShowLines = false;
            this.ElementTree.ShowRootLines = false;
            this.ElementTree.Size = new Size(161, 252);
            this.ElementTree.TabIndex = 1;
            // 
            // LayerLabel
            // 
            this.LayerLabel.AutoSize = true;
            this.LayerLabel.Dock = DockStyle.Top;
            this.LayerLabel.Font = new Font("Tahoma", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
            this.LayerLabel.Location = new Point(0, 0);
            this.LayerLabel.Name = "LayerLabel";
            this.LayerLabel.Padding = new Padding(0, 0, 0, 6);
            this.LayerLabel.Size = new Size(143, 22);
            this.LayerLabel.TabIndex = 0;
            this.LayerLabel.Text = "Layers and elements";
            // 
            // Cracks_GridView
            // 
            this.Cracks_GridView.AllowUserToAddRows = false;
            this.Cracks_GridView.AllowUserToDeleteRows = false;
            this.Cracks_GridView.AllowUserToResizeColumns = false;
            this.Cracks_GridView.AllowUserToResizeRows = false;
            this.Cracks_GridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            this.Cracks_GridView.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            this.Cracks_GridView.BackgroundColor = SystemColors.Window;
            this.Cracks_GridView.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.Cracks_GridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.Cracks_GridView.Columns.AddRange(new DataGridViewColumn[] {
            this.Cracks_Section_Column,
            this.Cracks_Depth_Column});
            this.Cracks_GridView.Dock = DockStyle.Fill;
            this.Cracks_GridView.Location = new Point(0, 114);
            this.Cracks_GridView.Name = "Cracks_GridView";
            this.Cracks_GridView.ReadOnly = true;
            this.Cracks_GridView.RowHeadersWidth = 4;
            this.Cracks_GridView.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.Cracks_GridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.Cracks_GridView.Size = new Size(931, 160);
            this.Cracks_GridView.TabIndex = 9;
            this.Cracks_GridView.Visible = false;
            // 
            // Cracks_Section_Column
            // 
            this.Cracks_Section_Column.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.Cracks_Section_Column.HeaderText = "Section between Sensors";
            this.Cracks_Section_Column.Name = "Cracks_Section_Column";
            this.Cracks_Section_Column.ReadOnly = true;
            this.Cracks_Section_Column.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.Cracks_Section_Column.Width = 121;
            // 
            // Cracks_Depth_Column
            // 
            this.Cracks_Depth_Column.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.Cracks_Depth_Column.HeaderText = "Crack Depth";
            this.Cracks_Depth_Column.Name = "Cracks_Depth_Column";
            this.Cracks_Depth_Column.ReadOnly = true;
            this.Cracks_Depth_Column.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.Cracks_Depth_Column.Width = 65;
            // 
            // StageRenderer
            // 
            this.StageRenderer.BorderStyle = BorderStyle.FixedSingle;
            this.StageRenderer.Controls.Add(this.ExportImageButton);
            this.StageRenderer.Controls.Add(this.NoValidData_Label);
            this.StageRenderer.Dock = DockStyle.Fill;
            this.StageRenderer.Location = new Point(0, 114);
            this.StageRenderer.Name = "StageRenderer";
            this.StageRenderer.NeedsActivation = NeedsActivationPolicy.Halt;
            this.StageRenderer.RenderInterval = 25;
            this.StageRenderer.Size = new Size(931, 160);
            this.StageRenderer.Stage = null;
            this.StageRenderer.TabIndex = 0;
            // 
            // ExportImageButton
            // 
            this.ExportImageButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.ExportImageButton.BackColor = Color.White;
            this.ExportImageButton.FlatAppearance.BorderSize = 0;
            this.ExportImageButton.FlatStyle = FlatStyle.Flat;
            this.ExportImageButton.Image = ((Image)(resources.GetObject("ExportImageButton.Image")));
            this.ExportImageButton.Location = new Point(901, 5);
            this.ExportImageButton.Name = "ExportImageButton";
            this.ExportImageButton.Size = new Size(25, 25);
            this.ExportImageButton.TabIndex = 0;
            this.ExportImageButton.TabStop = false;
            this.ExportImageButton.UseVisualStyleBackColor = false;
            // 
            // NoValidData_Label
            // 
            this.NoValidData_Label.Dock = DockStyle.Fill;
            this.NoValidData_Label.Font = new Font("Tahoma", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.NoValidData_Label.Location = new Point(0, 0);
            this.NoValidData_Label.Name = "NoValidData_Label";
            this.NoValidData_Label.Size = new Size(929, 158);
            this.NoValidData_Label.TabIndex = 8;
            this.NoValidData_Label.Text = "There is not enought data to display.";
            this.NoValidData_Label.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // LayerTools_Panel
            // 
            this.LayerTools_Panel.AutoSize = true;
            this.LayerTools_Panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.LayerTools_Panel.Controls.Add(this.Layer_ColorScheme_TableLayoutPanel);
            this.LayerTools_Panel.Controls.Add(this.Layer_MatrixView_Radio);
            this.LayerTools_Panel.Controls.Add(this.Layer_GraphView_Radio);
            this.LayerTools_Panel.Controls.Add(this.Layer_2DMapView_Radio);
            this.LayerTools_Panel.Controls.Add(this.Layer_3DMapView_Radio);
            this.LayerTools_Panel.Controls.Add(this.LayerTool_CrackDetection_Radio);
            this.LayerTools_Panel.Controls.Add(this.Layer_VelocityLimits_TableLayoutPanel);
            this.LayerTools_Panel.Controls.Add(this.Layer_AutoReferenceVelocities_CheckBox);
            this.LayerTools_Panel.Controls.Add(this.Layer_MinLineVelWarning_Label);
            this.LayerTools_Panel.Controls.Add(this.Layer_Options_Button);
            this.LayerTools_Panel.Controls.Add(this.rulerAddButton);
            this.LayerTools_Panel.Controls.Add(this.rulerDeleteButton);
            this.LayerTools_Panel.Controls.Add(this.rulerOKButton);
            this.LayerTools_Panel.Dock = DockStyle.Top;
            this.LayerTools_Panel.Location = new Point(0, 40);
            this.LayerTools_Panel.Name = "LayerTools_Panel";
            this.LayerTools_Panel.Size = new Size(931, 74);
            this.LayerTools_Panel.TabIndex = 2;
            // 
            // Layer_ColorScheme_TableLayoutPanel
            // 
            this.Layer_ColorScheme_TableLayoutPanel.AutoSize = true;
            this.Layer_ColorScheme_TableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Layer_ColorScheme_TableLayoutPanel.ColumnCount = 1;
            this.Layer_ColorScheme_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.Layer_ColorScheme_TableLayoutPanel.Controls.Add(this.Layer_ColorScheme_Label, 0, 0);
            this.Layer_ColorScheme_TableLayoutPanel.Controls.Add(this.Layer_ColorScheme_Combo, 0, 1);
            this.Layer_ColorScheme_TableLayoutPanel.Dock = DockStyle.Fill;
            this.Layer_ColorScheme_TableLayoutPanel.Location = new Point(6, 0);
            this.Layer_ColorScheme_TableLayoutPanel.Margin = new Padding(6, 0, 6, 0);
            this.Layer_ColorScheme_TableLayoutPanel.Name = "Layer_ColorScheme_TableLayoutPanel";
            this.Layer_ColorScheme_TableLayoutPanel.RowCount = 2;
            this.Layer_ColorScheme_TableLayoutPanel.RowStyles.Add(new RowStyle());
            this.Layer_ColorScheme_TableLayoutPanel.RowStyles.Add(new RowStyle());
            this.Layer_ColorScheme_TableLayoutPanel.Size = new Size(119, 39);
            this.Layer_ColorScheme_TableLayoutPanel.TabIndex = 0;
            // 
            // Layer_ColorScheme_Label
            // 
            this.Layer_ColorScheme_Label.AutoSize = true;
            this.Layer_ColorScheme_Label.Dock = DockStyle.Fill;
            this.Layer_ColorScheme_Label.Font = new Font("Tahoma", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.Layer_ColorScheme_Label.Location = new Point(3, 0);
            this.Layer_ColorScheme_Label.Name = "Layer_ColorScheme_Label";
            this.Layer_ColorScheme_Label.Size = new Size(113, 11);
            this.Layer_ColorScheme_Label.TabIndex = 0;
            this.Layer_ColorScheme_Label.Text = "Color scheme";
            this.Layer_ColorScheme_Label.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // Layer_ColorScheme_Combo
            // 
            this.Layer_ColorScheme_Combo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.Layer_ColorScheme_Combo.FormattingEnabled = true;
            this.Layer_ColorScheme_Combo.Location = new Point(0, 14);
            this.Layer_ColorScheme_Combo.Margin = new Padding(0, 3, 0, 3);
            this.Layer_ColorScheme_Combo.Name = "Layer_ColorScheme_Combo";
            this.Layer_ColorScheme_Combo.Size = new Size(119, 21);
            this.Layer_ColorScheme_Combo.TabIndex = 1;
            this.Layer_ColorScheme_Combo.SelectedIndexChanged += new EventHandler(this.LayerTool_ColorScheme_Combo_SelectedIndexChanged);
            // 
            // Layer_MatrixView_Radio
            // 
            this.Layer_MatrixView_Radio.Appearance = Appearance.Button;
            this.Layer_MatrixView_Radio.AutoSize = true;
            this.Layer_MatrixView_Radio.Dock = DockStyle.Fill;
            this.Layer_MatrixView_Radio.Location = new Point(131, 0);
            this.Layer_MatrixView_Radio.Margin = new Padding(0, 0, 1, 2);
            this.Layer_MatrixView_Radio.Name = "Layer_MatrixView_Radio";
            this.Layer_MatrixView_Radio.Padding = new Padding(2);
            this.Layer_MatrixView_Radio.Size = new Size(51, 37);
            this.Layer_MatrixView_Radio.TabIndex = 0;
            this.Layer_MatrixView_Radio.TabStop = true;
            this.Layer_MatrixView_Radio.Text = "Matrix";
            this.Layer_MatrixView_Radio.TextAlign = ContentAlignment.MiddleCenter;
            this.Layer_MatrixView_Radio.UseVisualStyleBackColor = true;
            this.Layer_MatrixView_Radio.Click += new EventHandler(this.LayerMatrixViewButton_Click);
            // 
            // Layer_GraphView_Radio
            // 
            this.Layer_GraphView_Radio.Appearance = Appearance.Button;
            this.Layer_GraphView_Radio.AutoSize = true;
            this.Layer_GraphView_Radio.Dock = DockStyle.Fill;
            this.Layer_GraphView_Radio.Location = new Point(183, 0);
            this.Layer_GraphView_Radio.Margin = new Padding(0, 0, 1, 2);
            this.Layer_GraphView_Radio.Name = "Layer_GraphView_Radio";
            this.Layer_GraphView_Radio.Padding = new Padding(2);
            this.Layer_GraphView_Radio.Size = new Size(50, 37);
            this.Layer_GraphView_Radio.TabIndex = 1;
            this.Layer_GraphView_Radio.TabStop = true;
            this.Layer_GraphView_Radio.Text = "Graph";
            this.Layer_GraphView_Radio.TextAlign = ContentAlignment.MiddleCenter;
            this.Layer_GraphView_Radio.UseVisualStyleBackColor = true;
            this.Layer_GraphView_Radio.Click += new EventHandler(this.LayerGraphViewButton_Click);
            // 
            // Layer_2DMapView_Radio
            // 
            this.Layer_2DMapView_Radio.Appearance = Appearance.Button;
            this.Layer_2DMapView_Radio.AutoSize = true;
            this.Layer_2DMapView_Radio.Dock = DockStyle.Fill;
            this.Layer_2DMapView_Radio.Location = new Point(234, 0);
            this.Layer_2DMapView_Radio.Margin = new Padding(0, 0, 1, 2);
            this.Layer_2DMapView_Radio.Name = "Layer_2DMapView_Radio";
            this.Layer_2DMapView_Radio.Padding = new Padding(2);
            this.Layer_2DMapView_Radio.Size = new Size(57, 37);
            this.Layer_2DMapView_Radio.TabIndex = 2;
            this.Layer_2DMapView_Radio.TabStop = true;
            this.Layer_2DMapView_Radio.Text = "2D Map";
            this.Layer_2DMapView_Radio.TextAlign = ContentAlignment.MiddleCenter;
            this.Layer_2DMapView_Radio.UseVisualStyleBackColor = true;
            this.Layer_2DMapView_Radio.Click += new EventHandler(this.Layer2DMapViewButton_Click);
            // 
            // Layer_3DMapView_Radio
            // 
            this.Layer_3DMapView_Radio.Appearance = Appearance.Button;
            this.Layer_3DMapView_Radio.AutoSize = true;
            this.Layer_3DMapView_Radio.Dock = DockStyle.Fill;
            this.Layer_3DMapView_Radio.Location = new Point(292, 0);
            this.Layer_3DMapView_Radio.Margin = new Padding(0, 0, 1, 2);
            this.Layer_3DMapView_Radio.Name = "Layer_3DMapView_Radio";
            this.Layer_3DMapView_Radio.Padding = new Padding(2);
            this.Layer_3DMapView_Radio.Size = new Size(57, 37);
            this.Layer_3DMapView_Radio.TabIndex = 3;
            this.Layer_3DMapView_Radio.TabStop = true;
            this.Layer_3DMapView_Radio.Text = "3D Map";
            this.Layer_3DMapView_Radio.TextAlign = ContentAlignment.MiddleCenter;
            this.Layer_3DMapView_Radio.UseVisualStyleBackColor = true;
            this.Layer_3DMapView_Radio.Click += new EventHandler(this.Layer3DMapViewButton_Click);
            // 
            // LayerTool_CrackDetection_Radio
            // 
            this.LayerTool_CrackDetection_Radio.Appearance = Appearance.Button;
            this.LayerTool_CrackDetection_Radio.AutoSize = true;
            this.LayerTool_CrackDetection_Radio.Dock = DockStyle.Fill;
            this.LayerTool_CrackDetection_Radio.Location = new Point(350, 0);
            this.LayerTool_CrackDetection_Radio.Margin = new Padding(0, 0, 0, 2);
            this.LayerTool_CrackDetection_Radio.Name = "LayerTool_CrackDetection_Radio";
            this.LayerTool_CrackDetection_Radio.Padding = new Padding(2);
            this.LayerTool_CrackDetection_Radio.Size = new Size(53, 37);
            this.LayerTool_CrackDetection_Radio.TabIndex = 4;
            this.LayerTool_CrackDetection_Radio.TabStop = true;
            this.LayerTool_CrackDetection_Radio.Text = "Cracks";
            this.LayerTool_CrackDetection_Radio.TextAlign = ContentAlignment.MiddleCenter;
            this.LayerTool_CrackDetection_Radio.UseVisualStyleBackColor = true;
            this.LayerTool_CrackDetection_Radio.Click += new EventHandler(this.LayerCracksViewButton_Click);
            // 
            // Layer_VelocityLimits_TableLayoutPanel
            // 
            this.Layer_VelocityLimits_TableLayoutPanel.AutoSize = true;
            this.Layer_VelocityLimits_TableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Layer_VelocityLimits_TableLayoutPanel.ColumnCount = 4;
            this.Layer_VelocityLimits_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.Layer_VelocityLimits_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.Layer_VelocityLimits_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.Layer_VelocityLimits_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.Layer_VelocityLimits_TableLayoutPanel.Controls.Add(this.Layer_MaxRefVelocity_UnitNumeric, 2, 1);
            this.Layer_VelocityLimits_TableLayoutPanel.Controls.Add(this.label3, 1, 1);
            this.Layer_VelocityLimits_TableLayoutPanel.Controls.Add(this.Layer_ReferenceVelocities_Label, 0, 0);
            this.Layer_VelocityLimits_TableLayoutPanel.Controls.Add(this.Layer_MinRefVelocity_UnitNumeric, 0, 1);
            this.Layer_VelocityLimits_TableLayoutPanel.Controls.Add(this.label1, 3, 1);
            this.Layer_VelocityLimits_TableLayoutPanel.Dock = DockStyle.Fill;
            this.Layer_VelocityLimits_TableLayoutPanel.Location = new Point(409, 0);
            this.Layer_VelocityLimits_TableLayoutPanel.Margin = new Padding(6, 0, 6, 0);
            this.Layer_VelocityLimits_TableLayoutPanel.Name = "Layer_VelocityLimits_TableLayoutPanel";
            this.Layer_VelocityLimits_TableLayoutPanel.RowCount = 2;
            this.Layer_VelocityLimits_TableLayoutPanel.RowStyles.Add(new RowStyle());
            this.Layer_VelocityLimits_TableLayoutPanel.RowStyles.Add(new RowStyle());
            this.Layer_VelocityLimits_TableLayoutPanel.Size = new Size(197, 39);
            this.Layer_VelocityLimits_TableLayoutPanel.TabIndex = 19;
            // 
            // Layer_MaxRefVelocity_UnitNumeric
            // 
            this.Layer_MaxRefVelocity_UnitNumeric.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Layer_MaxRefVelocity_UnitNumeric.IncrementInSI = 50D;
            this.Layer_MaxRefVelocity_UnitNumeric.Location = new Point(92, 14);
            this.Layer_MaxRefVelocity_UnitNumeric.Margin = new Padding(3, 3, 0, 3);
            this.Layer_MaxRefVelocity_UnitNumeric.MaximumInSI = 100000D;
            this.Layer_MaxRefVelocity_UnitNumeric.MinimumInSI = 1D;
            this.Layer_MaxRefVelocity_UnitNumeric.Name = "Layer_MaxRefVelocity_UnitNumeric";
            this.Layer_MaxRefVelocity_UnitNumeric.NumericSize = new Size(72, 22);
            this.Layer_MaxRefVelocity_UnitNumeric.ShowUnit = false;
            this.Layer_MaxRefVelocity_UnitNumeric.Size = new Size(75, 22);
            this.Layer_MaxRefVelocity_UnitNumeric.TabIndex = 3;
            this.Layer_MaxRefVelocity_UnitNumeric.ValueInSI = 2D;
            this.Layer_MaxRefVelocity_UnitNumeric.ValueChanged += new EventHandler(this.MaxRefVelocity_ValueChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(78, 18);
            this.label3.Margin = new Padding(0, 7, 0, 0);
            this.label3.Name = "label3";
            this.label3.Size = new Size(11, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "-";
            // 
            // Layer_ReferenceVelocities_Label
            // 
            this.Layer_ReferenceVelocities_Label.AutoSize = true;
            this.Layer_VelocityLimits_TableLayoutPanel.SetColumnSpan(this.Layer_ReferenceVelocities_Label, 4);
            this.Layer_ReferenceVelocities_Label.Dock = DockStyle.Fill;
            this.Layer_ReferenceVelocities_Label.Font = new Font("Tahoma", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.Layer_ReferenceVelocities_Label.Location = new Point(0, 0);
            this.Layer_ReferenceVelocities_Label.Margin = new Padding(0);
            this.Layer_ReferenceVelocities_Label.Name = "Layer_ReferenceVelocities_Label";
            this.Layer_ReferenceVelocities_Label.Size = new Size(197, 11);
            this.Layer_ReferenceVelocities_Label.TabIndex = 0;
            this.Layer_ReferenceVelocities_Label.Text = "Velocity limits";
            this.Layer_ReferenceVelocities_Label.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // Layer_MinRefVelocity_UnitNumeric
            // 
            this.Layer_MinRefVelocity_UnitNumeric.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Layer_MinRefVelocity_UnitNumeric.Enabled = false;
            this.Layer_MinRefVelocity_UnitNumeric.IncrementInSI = 50D;
            this.Layer_MinRefVelocity_UnitNumeric.Location = new Point(3, 14);
            this.Layer_MinRefVelocity_UnitNumeric.Margin = new Padding(3, 3, 0, 3);
            this.Layer_MinRefVelocity_UnitNumeric.MaximumInSI = 100000D;
            this.Layer_MinRefVelocity_UnitNumeric.MinimumInSI = 1D;
            this.Layer_MinRefVelocity_UnitNumeric.Name = "Layer_MinRefVelocity_UnitNumeric";
            this.Layer_MinRefVelocity_UnitNumeric.NumericSize = new Size(72, 22);
            this.Layer_MinRefVelocity_UnitNumeric.ShowUnit = false;
            this.Layer_MinRefVelocity_UnitNumeric.Size = new Size(75, 22);
            this.Layer_MinRefVelocity_UnitNumeric.TabIndex = 1;
            this.Layer_MinRefVelocity_UnitNumeric.ValueInSI = 1D;
            this.Layer_MinRefVelocity_UnitNumeric.ValueChanged += new EventHandler(this.MinRefVelocity_ValueChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(170, 18);
            this.label1.Margin = new Padding(3, 7, 3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(24, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "m/s";
            // 
            // Layer_AutoReferenceVelocities_CheckBox
            // 
            this.Layer_AutoReferenceVelocities_CheckBox.AutoSize = true;
            this.Layer_AutoReferenceVelocities_CheckBox.Dock = DockStyle.Fill;
            this.Layer_AutoReferenceVelocities_CheckBox.Location = new Point(615, 3);
            this.Layer_AutoReferenceVelocities_CheckBox.Name = "Layer_AutoReferenceVelocities_CheckBox";
            this.Layer_AutoReferenceVelocities_CheckBox.Size = new Size(136, 33);
            this.Layer_AutoReferenceVelocities_CheckBox.TabIndex = 5;
            this.Layer_AutoReferenceVelocities_CheckBox.Text = "Calculate automatically";
            this.Layer_AutoReferenceVelocities_CheckBox.UseVisualStyleBackColor = true;
            this.Layer_AutoReferenceVelocities_CheckBox.CheckedChanged += new EventHandler(this.LayerTool_AutoReferenceVelocities_CheckBox_CheckedChanged);
            // 
            // Layer_MinLineVelWarning_Label
            // 
            this.Layer_MinLineVelWarning_Label.Anchor = AnchorStyles.Left;
            this.Layer_MinLineVelWarning_Label.AutoSize = true;
            this.Layer_MinLineVelWarning_Label.ForeColor = Color.Red;
            this.Layer_MinLineVelWarning_Label.Location = new Point(757, 12);
            this.Layer_MinLineVelWarning_Label.Name = "Layer_MinLineVelWarning_Label";
            this.Layer_MinLineVelWarning_Label.Padding = new Padding(0, 0, 0, 1);
            this.Layer_MinLineVelWarning_Label.Size = new Size(108, 14);
            this.Layer_MinLineVelWarning_Label.TabIndex = 20;
            this.Layer_MinLineVelWarning_Label.Text = "min. line vel. warning";
            // 
            // Layer_Options_Button
            // 
            this.Layer_Options_Button.Anchor = AnchorStyles.Right;
            this.Layer_Options_Button.AutoSize = true;
            this.Layer_Options_Button.Image = ((Image)(resources.GetObject("Layer_Options_Button.Image")));
            this.Layer_Options_Button.Location = new Point(871, 5);
            this.Layer_Options_Button.Name = "Layer_Options_Button";
            this.Layer_Options_Button.Size = new Size(29, 29);
            this.Layer_Options_Button.TabIndex = 21;
            this.Layer_Options_Button.UseVisualStyleBackColor = true;
            this.Layer_Options_Button.Click += new EventHandler(this.Options_Button_Click);
            // 
            // rulerAddButton
            // 
            this.rulerAddButton.Anchor = AnchorStyles.Left;
            this.rulerAddButton.Image = ((Image)(resources.GetObject("rulerAddButton.Image")));
            this.rulerAddButton.Location = new Point(20, 42);
            this.rulerAddButton.Margin = new Padding(20, 3, 1, 3);
            this.rulerAddButton.Name = "rulerAddButton";
            this.rulerAddButton.Padding = new Padding(1, 0, 2, 4);
            this.rulerAddButton.Size = new Size(35, 29);
            this.rulerAddButton.TabIndex = 27;
            this.rulerAddButton.UseVisualStyleBackColor = true;
            this.rulerAddButton.Visible = false;
            this.rulerAddButton.Click += new EventHandler(this.rulerAddButton_Click);
            // 
            // rulerDeleteButton
            // 
            this.rulerDeleteButton.Anchor = AnchorStyles.Left;
            this.rulerDeleteButton.Image = ((Image)(resources.GetObject("rulerDeleteButton.Image")));
            this.rulerDeleteButton.Location = new Point(56, 42);
            this.rulerDeleteButton.Margin = new Padding(0, 3, 3, 3);
            this.rulerDeleteButton.Name = "rulerDeleteButton";
            this.rulerDeleteButton.Padding = new Padding(0, 0, 2, 4);
            this.rulerDeleteButton.Size = new Size(35, 29);
            this.rulerDeleteButton.TabIndex = 28;
            this.rulerDeleteButton.UseVisualStyleBackColor = true;
            this.rulerDeleteButton.Visible = false;
            this.rulerDeleteButton.Click += new EventHandler(this.rulerDeleteButton_Click);
            // 
            // rulerOKButton
            // 
            this.rulerOKButton.Anchor = AnchorStyles.Left;
            this.rulerOKButton.Location = new Point(114, 42);
            this.rulerOKButton.Margin = new Padding(20, 3, 3, 3);
            this.rulerOKButton.Name = "rulerOKButton";
            this.rulerOKButton.Size = new Size(71, 29);
            this.rulerOKButton.TabIndex = 23;
            this.rulerOKButton.Text = "OK";
            this.rulerOKButton.UseVisualStyleBackColor = true;
            this.rulerOKButton.Visible = false;
            this.rulerOKButton.Click += new EventHandler(this.rulerOKButton_Click);
            // 
            // VelocityMatrix
            // 
            this.VelocityMatrix.AllowUserToAddRows = false;
            this.VelocityMatrix.AllowUserToDeleteRows = false;
            this.VelocityMatrix.AllowUserToResizeColumns = false;
            this.VelocityMatrix.AllowUserToResizeRows = false;
            this.VelocityMatrix.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            this.VelocityMatrix.BackgroundColor = SystemColors.Window;
            this.VelocityMatrix.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            columnHeadersStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            columnHeadersStyle.BackColor = SystemColors.Control;
            columnHeadersStyle.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            columnHeadersStyle.ForeColor = SystemColors.WindowText;
            columnHeadersStyle.SelectionBackColor = SystemColors.Highlight;
            columnHeadersStyle.SelectionForeColor = SystemColors.HighlightText;
            this.VelocityMatrix.ColumnHeadersDefaultCellStyle = columnHeadersStyle;
            this.VelocityMatrix.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.VelocityMatrix.Dock = DockStyle.Fill;
            this.VelocityMatrix.Location = new Point(0, 40);
            this.VelocityMatrix.Name = "VelocityMatrix";
            this.VelocityMatrix.ReadOnly = true;
            this.VelocityMatrix.RowHeadersWidth = 20;
            this.VelocityMatrix.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            rowsStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.VelocityMatrix.RowsDefaultCellStyle = rowsStyle;
            this.VelocityMatrix.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.VelocityMatrix.ShowEditingIcon = false;
            this.VelocityMatrix.Size = new Size(931, 234);
            this.VelocityMatrix.TabIndex = 7;
            this.VelocityMatrix.Visible = false;
            this.VelocityMatrix.CellPainting += new DataGridViewCellPaintingEventHandler(this.VelocityMatrix_CellPainting);
            // 
            // MultilayerTools_Panel
            // 
            this.MultilayerTools_Panel.AutoSize = true;
            this.MultilayerTools_Panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.MultilayerTools_Panel.Controls.Add(this.MultiLayer_ColorScheme_TableLayoutPanel);
            this.MultilayerTools_Panel.Controls.Add(this.MultiLayer_IntersectionPlaneVisible_CheckBox);
            this.MultilayerTools_Panel.Controls.Add(this.MultiLayer_Rotation_TableLayoutPanel);
            this.MultilayerTools_Panel.Controls.Add(this.MultiLayer_Offset_TableLayoutPanel);
            this.MultilayerTools_Panel.Controls.Add(this.MultiLayer_AutoRotateEnable_CheckBox);
            this.MultilayerTools_Panel.Controls.Add(this.MultiLayer_AutoHeight_CheckBox);
            this.MultilayerTools_Panel.Controls.Add(this.MultiLayer_MinLineVelWarning_Label);
            this.MultilayerTools_Panel.Controls.Add(this.MultiLayer_Options_Button);
            this.MultilayerTools_Panel.Dock = DockStyle.Top;
            this.MultilayerTools_Panel.Location = new Point(0, 0);
            this.MultilayerTools_Panel.Name = "MultilayerTools_Panel";
            this.MultilayerTools_Panel.Size = new Size(931, 40);
            this.MultilayerTools_Panel.TabIndex = 8;
            this.MultilayerTools_Panel.Visible = false;
            // 
            // MultiLayer_ColorScheme_TableLayoutPanel
            // 
            this.MultiLayer_ColorScheme_TableLayoutPanel.AutoSize = true;
            this.MultiLayer_ColorScheme_TableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.MultiLayer_ColorScheme_TableLayoutPanel.ColumnCount = 1;
            this.MultiLayer_ColorScheme_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.MultiLayer_ColorScheme_TableLayoutPanel.Controls.Add(this.MultiLayer_ColorScheme_Label, 0, 0);
            this.MultiLayer_ColorScheme_TableLayoutPanel.Controls.Add(this.MultiLayer_ColorScheme_Combo, 0, 1);
            this.MultiLayer_ColorScheme_TableLayoutPanel.Location = new Point(0, 0);
            this.MultiLayer_ColorScheme_TableLayoutPanel.Margin = new Padding(0);
            this.MultiLayer_ColorScheme_TableLayoutPanel.Name = "MultiLayer_ColorScheme_TableLayoutPanel";
            this.MultiLayer_ColorScheme_TableLayoutPanel.Padding = new Padding(6, 0, 6, 0);
            this.MultiLayer_ColorScheme_TableLayoutPanel.RowCount = 2;
            this.MultiLayer_ColorScheme_TableLayoutPanel.RowStyles.Add(new RowStyle());
            this.MultiLayer_ColorScheme_TableLayoutPanel.RowStyles.Add(new RowStyle());
            this.MultiLayer_ColorScheme_TableLayoutPanel.Size = new Size(131, 38);
            this.MultiLayer_ColorScheme_TableLayoutPanel.TabIndex = 0;
            // 
            // MultiLayer_ColorScheme_Label
            // 
            this.MultiLayer_ColorScheme_Label.AutoSize = true;
            this.MultiLayer_ColorScheme_Label.Dock = DockStyle.Fill;
            this.MultiLayer_ColorScheme_Label.Font = new Font("Tahoma", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.MultiLayer_ColorScheme_Label.Location = new Point(9, 0);
            this.MultiLayer_ColorScheme_Label.Name = "MultiLayer_ColorScheme_Label";
            this.MultiLayer_ColorScheme_Label.Size = new Size(113, 11);
            this.MultiLayer_ColorScheme_Label.TabIndex = 0;
            this.MultiLayer_ColorScheme_Label.Text = "Color scheme";
            this.MultiLayer_ColorScheme_Label.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // MultiLayer_ColorScheme_Combo
            // 
            this.MultiLayer_ColorScheme_Combo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.MultiLayer_ColorScheme_Combo.FormattingEnabled = true;
            this.MultiLayer_ColorScheme_Combo.Location = new Point(6, 14);
            this.MultiLayer_ColorScheme_Combo.Margin = new Padding(0, 3, 0, 3);
            this.MultiLayer_ColorScheme_Combo.Name = "MultiLayer_ColorScheme_Combo";
            this.MultiLayer_ColorScheme_Combo.Size = new Size(119, 21);
            this.MultiLayer_ColorScheme_Combo.TabIndex = 1;
            this.MultiLayer_ColorScheme_Combo.SelectedIndexChanged += new EventHandler(this.MultilayerTool_ColorScheme_Combo_SelectedIndexChanged);
            // 
            // MultiLayer_IntersectionPlaneVisible_CheckBox
            // 
            this.MultiLayer_IntersectionPlaneVisible_CheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.MultiLayer_IntersectionPlaneVisible_CheckBox.Appearance = Appearance.Button;
            this.MultiLayer_IntersectionPlaneVisible_CheckBox.AutoSize = true;
            this.MultiLayer_IntersectionPlaneVisible_CheckBox.Location = new Point(131, 0);
            this.MultiLayer_IntersectionPlaneVisible_CheckBox.Margin = new Padding(0);
            this.MultiLayer_IntersectionPlaneVisible_CheckBox.Name = "MultiLayer_IntersectionPlaneVisible_CheckBox";
            this.MultiLayer_IntersectionPlaneVisible_CheckBox.Padding = new Padding(2);
            this.MultiLayer_IntersectionPlaneVisible_CheckBox.Size = new Size(70, 40);
            this.MultiLayer_IntersectionPlaneVisible_CheckBox.TabIndex = 0;
            this.MultiLayer_IntersectionPlaneVisible_CheckBox.Text = "Isec. plane";
            this.MultiLayer_IntersectionPlaneVisible_CheckBox.TextAlign = ContentAlignment.MiddleCenter;
            this.ToolTips.SetToolTip(this.MultiLayer_IntersectionPlaneVisible_CheckBox, "Turn On/Off the multilayer's Intersectino Plane");
            this.MultiLayer_IntersectionPlaneVisible_CheckBox.UseVisualStyleBackColor = true;
            this.MultiLayer_IntersectionPlaneVisible_CheckBox.CheckedChanged += new EventHandler(this.MultilayerTool_IntersectionPlaneVisible_CheckBox_CheckedChanged);
            // 
            // MultiLayer_Rotation_TableLayoutPanel
            // 
            this.MultiLayer_Rotation_TableLayoutPanel.AutoSize = true;
            this.MultiLayer_Rotation_TableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.MultiLayer_Rotation_TableLayoutPanel.ColumnCount = 3;
            this.MultiLayer_Rotation_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.MultiLayer_Rotation_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.MultiLayer_Rotation_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.MultiLayer_Rotation_TableLayoutPanel.Controls.Add(this.MultiLayer_Rotation_TrackBar, 0, 1);
            this.MultiLayer_Rotation_TableLayoutPanel.Controls.Add(this.MultiLayer_RotationUnit_Label, 2, 0);
            this.MultiLayer_Rotation_TableLayoutPanel.Controls.Add(this.MultiLayer_Rotation_Label, 0, 0);
            this.MultiLayer_Rotation_TableLayoutPanel.Controls.Add(this.MultiLayer_RotationValue_Label, 1, 0);
            this.MultiLayer_Rotation_TableLayoutPanel.Location = new Point(204, 3);
            this.MultiLayer_Rotation_TableLayoutPanel.Name = "MultiLayer_Rotation_TableLayoutPanel";
            this.MultiLayer_Rotation_TableLayoutPanel.RowCount = 2;
            this.MultiLayer_Rotation_TableLayoutPanel.RowStyles.Add(new RowStyle());
            this.MultiLayer_Rotation_TableLayoutPanel.RowStyles.Add(new RowStyle());
            this.MultiLayer_Rotation_TableLayoutPanel.Size = new Size(157, 34);
            this.MultiLayer_Rotation_TableLayoutPanel.TabIndex = 16;
            // 
            // MultiLayer_Rotation_TrackBar
            // 
            this.MultiLayer_Rotation_TrackBar.AutoSize = false;
            this.MultiLayer_Rotation_TableLayoutPanel.SetColumnSpan(this.MultiLayer_Rotation_TrackBar, 3);
            this.MultiLayer_Rotation_TrackBar.Enabled = false;
            this.MultiLayer_Rotation_TrackBar.Location = new Point(0, 13);
            this.MultiLayer_Rotation_TrackBar.Margin = new Padding(0);
            this.MultiLayer_Rotation_TrackBar.Maximum = 360;
            this.MultiLayer_Rotation_TrackBar.Name = "MultiLayer_Rotation_TrackBar";
            this.MultiLayer_Rotation_TrackBar.Size = new Size(157, 21);
            this.MultiLayer_Rotation_TrackBar.TabIndex = 1;
            this.MultiLayer_Rotation_TrackBar.TickStyle = TickStyle.None;
            this.MultiLayer_Rotation_TrackBar.ValueChanged += new EventHandler(this.MultilayerTool_Rotation_TrackBar_ValueChanged);
            // 
            // MultiLayer_RotationUnit_Label
            // 
            this.MultiLayer_RotationUnit_Label.AutoSize = true;
            this.MultiLayer_RotationUnit_Label.Location = new Point(142, 0);
            this.MultiLayer_RotationUnit_Label.Margin = new Padding(0, 0, 3, 0);
            this.MultiLayer_RotationUnit_Label.Name = "MultiLayer_RotationUnit_Label";
            this.MultiLayer_RotationUnit_Label.Size = new Size(12, 13);
            this.MultiLayer_RotationUnit_Label.TabIndex = 26;
            this.MultiLayer_RotationUnit_Label.Text = "°";
            // 
            // MultiLayer_Rotation_Label
            // 
            this.MultiLayer_Rotation_Label.AutoSize = true;
            this.MultiLayer_Rotation_Label.Dock = DockStyle.Left;
            this.MultiLayer_Rotation_Label.Font = new Font("Tahoma", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.MultiLayer_Rotation_Label.Location = new Point(3, 0);
            this.MultiLayer_Rotation_Label.Name = "MultiLayer_Rotation_Label";
            this.MultiLayer_Rotation_Label.Padding = new Padding(3, 0, 0, 0);
            this.MultiLayer_Rotation_Label.Size = new Size(42, 13);
            this.MultiLayer_Rotation_Label.TabIndex = 0;
            this.MultiLayer_Rotation_Label.Text = "Rotation";
            this.MultiLayer_Rotation_Label.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // MultiLayer_RotationValue_Label
            // 
            this.MultiLayer_RotationValue_Label.AutoSize = true;
            this.MultiLayer_RotationValue_Label.Location = new Point(129, 0);
            this.MultiLayer_RotationValue_Label.Margin = new Padding(3, 0, 0, 0);
            this.MultiLayer_RotationValue_Label.Name = "MultiLayer_RotationValue_Label";
            this.MultiLayer_RotationValue_Label.Size = new Size(13, 13);
            this.MultiLayer_RotationValue_Label.TabIndex = 2;
            this.MultiLayer_RotationValue_Label.Text = "0";
            this.MultiLayer_RotationValue_Label.TextAlign = ContentAlignment.TopRight;
            // 
            // MultiLayer_Offset_TableLayoutPanel
            // 
            this.MultiLayer_Offset_TableLayoutPanel.AutoSize = true;
            this.MultiLayer_Offset_TableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.MultiLayer_Offset_TableLayoutPanel.ColumnCount = 3;
            this.MultiLayer_Offset_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.MultiLayer_Offset_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.MultiLayer_Offset_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.MultiLayer_Offset_TableLayoutPanel.Controls.Add(this.MultiLayer_Offset_TrackBar, 0, 1);
            this.MultiLayer_Offset_TableLayoutPanel.Controls.Add(this.MultiLayer_OffsetValue_Label, 1, 0);
            this.MultiLayer_Offset_TableLayoutPanel.Controls.Add(this.MultiLayer_OffsetUnit_Label, 2, 0);
            this.MultiLayer_Offset_TableLayoutPanel.Controls.Add(this.MultiLayer_Offset_Label, 0, 0);
            this.MultiLayer_Offset_TableLayoutPanel.Location = new Point(367, 3);
            this.MultiLayer_Offset_TableLayoutPanel.Name = "MultiLayer_Offset_TableLayoutPanel";
            this.MultiLayer_Offset_TableLayoutPanel.RowCount = 2;
            this.MultiLayer_Offset_TableLayoutPanel.RowStyles.Add(new RowStyle());
            this.MultiLayer_Offset_TableLayoutPanel.RowStyles.Add(new RowStyle());
            this.MultiLayer_Offset_TableLayoutPanel.Size = new Size(155, 34);
            this.MultiLayer_Offset_TableLayoutPanel.TabIndex = 17;
            // 
            // MultiLayer_Offset_TrackBar
            // 
            this.MultiLayer_Offset_TrackBar.AutoSize = false;
            this.MultiLayer_Offset_TableLayoutPanel.SetColumnSpan(this.MultiLayer_Offset_TrackBar, 3);
            this.MultiLayer_Offset_TrackBar.Enabled = false;
            this.MultiLayer_Offset_TrackBar.LargeChange = 10;
            this.MultiLayer_Offset_TrackBar.Location = new Point(0, 13);
            this.MultiLayer_Offset_TrackBar.Margin = new Padding(0);
            this.MultiLayer_Offset_TrackBar.Maximum = 100;
            this.MultiLayer_Offset_TrackBar.Minimum = -100;
            this.MultiLayer_Offset_TrackBar.Name = "MultiLayer_Offset_TrackBar";
            this.MultiLayer_Offset_TrackBar.Size = new Size(155, 21);
            this.MultiLayer_Offset_TrackBar.TabIndex = 2;
            this.MultiLayer_Offset_TrackBar.TickStyle = TickStyle.None;
            this.MultiLayer_Offset_TrackBar.ValueChanged += new EventHandler(this.MultilayerTool_Offset_TrackBar_ValueChanged);
            // 
            // MultiLayer_OffsetValue_Label
            // 
            this.MultiLayer_OffsetValue_Label.AutoSize = true;
            this.MultiLayer_OffsetValue_Label.Location = new Point(119, 0);
            this.MultiLayer_OffsetValue_Label.Margin = new Padding(3, 0, 0, 0);
            this.MultiLayer_OffsetValue_Label.Name = "MultiLayer_OffsetValue_Label";
            this.MultiLayer_OffsetValue_Label.Size = new Size(13, 13);
            this.MultiLayer_OffsetValue_Label.TabIndex = 1;
            this.MultiLayer_OffsetValue_Label.Text = "0";
            this.MultiLayer_OffsetValue_Label.TextAlign = ContentAlignment.TopRight;
            // 
            // MultiLayer_OffsetUnit_Label
            // 
            this.MultiLayer_OffsetUnit_Label.AutoSize = true;
            this.MultiLayer_OffsetUnit_Label.Location = new Point(132, 0);
            this.MultiLayer_OffsetUnit_Label.Margin = new Padding(0, 0, 3, 0);
            this.MultiLayer_OffsetUnit_Label.Name = "MultiLayer_OffsetUnit_Label";
            this.MultiLayer_OffsetUnit_Label.Size = new Size(20, 13);
            this.MultiLayer_OffsetUnit_Label.TabIndex = 24;
            this.MultiLayer_OffsetUnit_Label.Text = "cm";
            // 
            // MultiLayer_Offset_Label
            // 
            this.MultiLayer_Offset_Label.AutoSize = true;
            this.MultiLayer_Offset_Label.Dock = DockStyle.Left;
            this.MultiLayer_Offset_Label.Font = new Font("Tahoma", 6.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.MultiLayer_Offset_Label.Location = new Point(3, 0);
            this.MultiLayer_Offset_Label.Name = "MultiLayer_Offset_Label";
            this.MultiLayer_Offset_Label.Padding = new Padding(3, 0, 0, 0);
            this.MultiLayer_Offset_Label.Size = new Size(34, 13);
            this.MultiLayer_Offset_Label.TabIndex = 0;
            this.MultiLayer_Offset_Label.Text = "Offset";
            this.MultiLayer_Offset_Label.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // MultiLayer_AutoRotateEnable_CheckBox
            // 
            this.MultiLayer_AutoRotateEnable_CheckBox.AutoSize = true;
            this.MultiLayer_AutoRotateEnable_CheckBox.Dock = DockStyle.Left;
            this.MultiLayer_AutoRotateEnable_CheckBox.Enabled = false;
            this.MultiLayer_AutoRotateEnable_CheckBox.Location = new Point(528, 3);
            this.MultiLayer_AutoRotateEnable_CheckBox.Name = "MultiLayer_AutoRotateEnable_CheckBox";
            this.MultiLayer_AutoRotateEnable_CheckBox.Size = new Size(140, 34);
            this.MultiLayer_AutoRotateEnable_CheckBox.TabIndex = 1;
            this.MultiLayer_AutoRotateEnable_CheckBox.Text = "Auto rotate to face You";
            this.MultiLayer_AutoRotateEnable_CheckBox.UseVisualStyleBackColor = true;
            this.MultiLayer_AutoRotateEnable_CheckBox.CheckedChanged += new EventHandler(this.MultilayerTool_IntersectionPlaneAutoRotateEnabled_CheckedChanged);
            // 
            // MultiLayer_AutoHeight_CheckBox
            // 
            this.MultiLayer_AutoHeight_CheckBox.AutoSize = true;
            this.MultiLayer_AutoHeight_CheckBox.Dock = DockStyle.Left;
            this.MultiLayer_AutoHeight_CheckBox.Location = new Point(674, 3);
            this.MultiLayer_AutoHeight_CheckBox.Name = "MultiLayer_AutoHeight_CheckBox";
            this.MultiLayer_AutoHeight_CheckBox.Size = new Size(82, 34);
            this.MultiLayer_AutoHeight_CheckBox.TabIndex = 20;
            this.MultiLayer_AutoHeight_CheckBox.Text = "Auto height";
            this.MultiLayer_AutoHeight_CheckBox.UseVisualStyleBackColor = true;
            // 
            // MultiLayer_MinLineVelWarning_Label
            // 
            this.MultiLayer_MinLineVelWarning_Label.AutoSize = true;
            this.MultiLayer_MinLineVelWarning_Label.Dock = DockStyle.Left;
            this.MultiLayer_MinLineVelWarning_Label.ForeColor = Color.Red;
            this.MultiLayer_MinLineVelWarning_Label.Location = new Point(762, 0);
            this.MultiLayer_MinLineVelWarning_Label.Name = "MultiLayer_MinLineVelWarning_Label";
            this.MultiLayer_MinLineVelWarning_Label.Padding = new Padding(0, 0, 0, 2);
            this.MultiLayer_MinLineVelWarning_Label.Size = new Size(108, 40);
            this.MultiLayer_MinLineVelWarning_Label.TabIndex = 18;
            this.MultiLayer_MinLineVelWarning_Label.Text = "min. line vel. warning";
            this.MultiLayer_MinLineVelWarning_Label.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // MultiLayer_Options_Button
            // 
            this.MultiLayer_Options_Button.Anchor = AnchorStyles.Right;
            this.MultiLayer_Options_Button.Image = ((Image)(resources.GetObject("MultiLayer_Options_Button.Image")));
            this.MultiLayer_Options_Button.Location = new Point(876, 5);
            this.MultiLayer_Options_Button.Name = "MultiLayer_Options_Button";
            this.MultiLayer_Options_Button.Size = new Size(29, 29);
            this.MultiLayer_Options_Button.TabIndex = 19;
            this.MultiLayer_Options_Button.UseVisualStyleBackColor = true;
            this.MultiLayer_Options_Button.Click += new EventHandler(this.Options_Button_Click);
            // 
            // VelocityPanel
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.Splitter);
            this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.Name = "VelocityPanel";
            this.Size = new Size(1100, 274);
            this.Splitter.Panel1.ResumeLayout(false);
            this.Splitter.Panel1.PerformLayout();
            this.Splitter.Panel2.ResumeLayout(false);
            this.Splitter.Panel2.PerformLayout();
            ((ISupportInitialize)(this.Splitter)).EndInit();
            this.Splitter.ResumeLayout(false);
            ((ISupportInitialize)(this.Cracks_GridView)).EndInit();
            this.StageRenderer.ResumeLayout(false);
            this.LayerTools_Panel.ResumeLayout(false);
            this.LayerTools_Panel.PerformLayout();
            this.Layer_ColorScheme_TableLayoutPanel.ResumeLayout(false);
            this.Layer_ColorScheme_TableLayoutPanel.PerformLayout();
            this.Layer_VelocityLimits_TableLayoutPanel.ResumeLayout(false);
            this.Layer_VelocityLimits_TableLayoutPanel.PerformLayout();
            ((ISupportInitialize)(this.VelocityMatrix)).EndInit();
            this.MultilayerTools_Panel.ResumeLayout(false);
            this.MultilayerTools_Panel.PerformLayout();
            this.MultiLayer_ColorScheme_TableLayoutPanel.ResumeLayout(false);
            this.MultiLayer_ColorScheme_TableLayoutPanel.PerformLayout();
            this.MultiLayer_Rotation_TableLayoutPanel.ResumeLayout(false);
            this.MultiLayer_Rotation_TableLayoutPanel.PerformLayout();
            ((ISupportInitialize)(this.MultiLayer_Rotation_TrackBar)).EndInit();
            this.MultiLayer_Offset_TableLayoutPanel.ResumeLayout(false);
            this.MultiLayer_Offset_TableLayoutPanel.PerformLayout();
            ((ISupportInitialize)(this.MultiLayer_Offset_TrackBar)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
