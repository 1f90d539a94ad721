/*
 * Hosts a Windows Forms user control that pairs an image container editor with grouped numeric
 * inputs for wind, crown, trunk and tree values, a statical layer list and a layer map renderer.
 * The constructor builds the designer controls, fills the numeric groups while the tree controls
 * are suspended, and then configures the supplied editor. SetupTranslation must be called with a
 * translator after construction: it builds the translation entry groups, subscribes to language
 * changes and applies the current language at once. Dispose releases the selected image,
 * deactivates the panel, unloads measurements and removes translation hooks before the designer
 * components are disposed.
 */
using Zennorio.ArborSonic3D.Utils;
using Zennorio.Bluetooth;
using Zennorio.Content;
using Zennorio.Evaluation;
using Zennorio.F3DModel;
using Zennorio.F3DModel.Evaluation;
using Zennorio.F3DModel.Evaluation.EN1991;
using Zennorio.Log;
using Zennorio.Model;
using Zennorio.Model.Units;
using Zennorio.OldCommon.Translation;
using Zennorio.View.Gui;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zennorio.Gui
{
    public partial class EvaluationPanel : UserControl, Zennorio.ArborSonic3D.Utils.IActivateable, ITranslatable
    {
        /// <summary>
        /// Requires a non-null image container editor whose Control is an
        /// ImageContainerContentEditor; otherwise the constructor throws.
        /// </summary>
        public EvaluationPanel(Zennorio.Content.IImageContainerContentEditor image_container_editor)
        {
            // Must run first, because InitNumerics and the lines that read the calculator button
            // and the image container box use controls created here.
            InitializeComponent();
                // Runs before the editor argument is checked, so the numeric controls are already
                // built when a null argument throws.
                InitNumerics();
            // Keeps the button's designer-assigned image in a readonly field, so later changes to
            // the button's Image do not alter this reference.
            calculatorImage = this.CalculatorCrownArea_Button.Image;
            // Measured right after InitializeComponent, so it reflects the designer layout rather
            // than any later collapse of the box.
            this.iExpandedImgContainerBoxHeight = this.gBoxImageContainer.ClientSize.Height + 2;
            // The check comes before the editor is stored or cast; a null argument raises
            // ArgumentNullException with the parameter name.
            if (image_container_editor == null)
                throw new System.ArgumentNullException("image_container_editor");
            // The stored reference is cast to ImageContainerContentEditor on the next three lines;
            // any other Control type throws InvalidCastException there. Decreasing the preview
            // size twice shrinks the previews by two steps.
            this.imgContainerEditorToLoad = image_container_editor;
            ((ImageContainerContentEditor)this.imgContainerEditorToLoad.Control).ShowSelectionWhileUnfocused = true;
            ((ImageContainerContentEditor)this.imgContainerEditorToLoad.Control).PreviewImageSize_Decrease();
            ((ImageContainerContentEditor)this.imgContainerEditorToLoad.Control).PreviewImageSize_Decrease();
            // The confirm button starts hidden; the drawing workflow must show it explicitly.
            this.ConfirmDrawnChanges_Button.Hide();            
            // Runs last, after the editor is configured and the confirm button is hidden.
            InitCustomVelocityLimitsWarning();
        }

        #region Num Init

        /// <summary>
        /// Fills the wind, crown, trunk and tree numeric groups and the layer detail labels while
        /// the tree controls are suspended and hidden, so the user never sees a half-built layout.
        /// </summary>
        private void InitNumerics()
        {
            // Suspension is paired with the resume in the finally block, so the controls are shown
            // again even if one of the Init calls throws.
            SuspendAndHideTreeControls();
            try
            {
                InitWindNumerics();
                InitCrownNumerics();
                InitTrunkNumerics();
                InitTreeNumerics();
                InitLayerDetailsLabels();
                // Tab order is set only after every group has created its controls, since it
                // orders those controls.
                SetLeftSideTabOrder();
            }
            finally
            {
                // Resumes without a layout pass; the constructor is still running, and layout
                // happens later when the control is shown.
                ResumeAndShowTreeControls(performLayout: false);
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Managed cleanup runs only when called through Dispose and the control is not yet
        /// disposed, so a repeated call skips it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed && disposing)
            {
                // The selected image is cleared before deactivation and unloading, so none of
                // these steps work on an image that has already been released.
                ClearSelectedImage();

                Deactivate();
                UnloadMeasurements();

                // Translation hooks are removed before the components container is disposed, so
                // the language handlers are detached while the controls they touch still exist.
                TeardownTranslation();

                if (components != null)
                {
                    components.Dispose();
                }
            }
            // These event and handler fields are cleared on every call, including when disposing
            // is false, so the control no longer references its subscribers.
            IsActiveChanged = null;
            windModelChangedHandlers = null;
            DrawnTiltAngleInDegreesChanged = null;
            DrawnCrownAreaChanged = null;
            StateChanged = null;
            PictureBoxAlgorithmError = null;
            DrawnLinesCleared = null;
            base.Dispose(disposing);
        }
        #endregion

        #region Translation

        /// <summary>
        /// Binds the panel to a translator: it validates the argument, builds the evaluation
        /// translations and two entry groups from separate catalogs, then applies the current
        /// language.
        /// </summary>
        public void SetupTranslation(ITranslator translator)
        {
            Zennorio.ArborSonic3D.Utils.Validation.Ensure.IsNotNull(translator, "translator");
            this.translator = translator;
            // Uses the unitsService field as it stands when SetupTranslation is called.
            evalTranslations = new Zennorio.Evaluation.EvaluationTranslations(translator, unitsService);
            entries = new EntryGroup(this.translator.GetCatalog("EvaluationPanel"));
            // When the translated tooltip text changes, the lambda copies it to the left-side tilt
            // button. Adding the entry to the group is what lets catalog updates reach it.
            trunk_tilt_tooltip = new NotifierEntry("TrunkTilt_ToolTip");
            trunk_tilt_tooltip.TextChanged += (s, e) => ButtonToolTips.SetToolTip(DrawTiltAngle_LeftSide_Button, trunk_tilt_tooltip.Text);
            entries.Add(trunk_tilt_tooltip);
            // A second group reads the snapshot form's catalog, so the layer map export button
            // shows that form's title as its tooltip.
            snapshotFormEntries = new EntryGroup(this.translator.GetCatalog("SnapshotPictureForm"));
            snapshotFormEntries.Add(new ToolTipEntry(ButtonToolTips, ExportLayerMapImage_Button, "Form_Title"));
            // Subscribing first and then calling the handler directly applies the current language
            // now and again on every later change.
            this.translator.LanguageChanged += LanguageChanged;
            LanguageChanged(this.translator, EventArgs.Empty);
            // Assigned after the initial LanguageChanged call, so at setup this fixed literal is
            // what the label shows, whatever that call set.
            EN1991BaseWindVelocity_Warning_Label.Text = "A magyar alapérték: 23,6 m/s (MSZ\u00A0EN\u00A01991-1-4:2007)";
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Container for designer-created components; Dispose disposes it only when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.ColumnHeader columnHeader8;
        private System.Windows.Forms.ColumnHeader columnHeader9;
        private System.Windows.Forms.ColumnHeader columnHeader10;
        private System.Windows.Forms.GroupBox gBoxImageContainer;
        private System.Windows.Forms.GroupBox gBoxEditor;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripBg;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemBgNormal;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemBgGray;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemBgSepia;
        public Label TiltDirection_Label;
        public Label TiltAngleDisplay_Label;
        private Button DrawTiltAngle_LeftSide_Button;
        internal StageTimerRenderPanel LayerMap_Renderer;
        private Button ExportLayerMapImage_Button;
        private ContextMenuStrip contextMenuStripVisibility;
        private ToolStripMenuItem toolStripMenuItemCrownAreaVisibility;
        private ToolStripMenuItem toolStripMenuItemRefLengthVisibility;
        private ToolStripMenuItem toolStripMenuItemTiltAngleVisibility;
        private Button btnImgContainerExpand;
        private Button btnImgContainerCollapse;
        public ListView StaticalLayerList;
        private ColumnHeader columnHeader1;
        private ColumnHeader StaticalLayerName_Header;
        private ColumnHeader StaticalHeight_Header;
        private Label MaxStress_Label;
        private Label M_Label;
        private Label CalculatedTreeCenterHeight_Label;
        private Label WeightAboveLayer_Label;
        private Label AvgWallThickness_Label;
        private Label DecayedAreaRatio_Label;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPageImgEditor;
        private System.Windows.Forms.TabPage tabPageLayerMap;
        internal SplitContainer Splitter;
        private Panel panelTreeControls;
        private TableLayoutPanel LeftSideControls_TableLayoutPanel;
        internal Label YieldStrength_Label;
        internal Label CrownF_Label;
        internal Label LayerSafetyFactor_Label;
        internal StatusLabel SafetyFactor_Label;
        private Label RiskRating_Label;
        private ColumnHeader StaticalSafetyFactor_Header;
        private ColumnHeader StaticalRiskRating_Header;

        #region Numerics
        /// <summary>
        /// Integer width constant for the unit numerics.
        /// </summary>
        private const int UnitNumericMinimumWidth = 80;

        #endregion
        private ContextMenuStrip contextMenuStripZoom;
        private ToolStripMenuItem toolStripMenuItemZoomIn;
        private ToolStripMenuItem toolStripMenuItemZoomOut;
        private ToolStripMenuItem toolStripMenuItemZoomOrig;
        private ToolStripMenuItem toolStripMenuItemZoomFit;
        private Panel pictureBoxPanel;
        private ColumnHeader StaticalDecayedArea_Header;
        private Label CrownGroup_Label;
        private Label TreeGroup_Label;
        private Label TrunkGroup_Label;
        private Label LayerDetailsGroup_Label;
        private Label LayersGroup_Label;
        private ContextHelpControl ContextHelp_SafetyFactor;
        private ContextHelpControl ContextHelp_RiskRating;
        private ContextHelpControl ContextHelp_DecayedArea;
        private ContextHelpControl ContextHelp_AvgTPerR;
        private ContextHelpControl ContextHelp_TreeWeightAboveLayer;
        private ContextHelpControl ContextHelp_Moment;
        private ContextHelpControl ContextHelp_MaxStress;
        private ToolTip ButtonToolTips;
        private Label WindGroup_Label;
        private Label TerrainCategory_Label;
        private Label WindModel_Label;
        private Label DryAirTemperature_Label;
        private Label ManualCrownArea_Label;
        private Label CrownAreaDisplay_Label;
        private Button CalculatorCrownArea_Button;
        private Button DrawCrownArea_LeftSide_Button;
        private Label ManualCrownBottomHeight_Label;
        private Label ManualCrownCenterHeight_Label;
        private Label ManualCrownTopHeight_Label;
        private Label CrownTopHeightDisplay_Label;
        private ComboBox WindModel_ComboBox;
        private ComboBox TerrainCategory_ComboBox;
        private ComboBox CrownModel_ComboBox;
        private Label CrownModel_Label;
        private ContextHelpControl ContextHelp_ManualCrownBottomHeight;
        private ContextHelpControl ContextHelp_CrownTopHeightDisplay;
        private ContextHelpControl ContextHelp_ManualCrownTopHeight;
        private ContextHelpControl ContextHelp_CrownAreaDisplay;
        private ContextHelpControl ContextHelp_ManualCrownArea;
        private ContextHelpControl ContextHelp_CrownModel;
        private ContextHelpControl ContextHelp_DryAirTemperature;
        private ContextHelpControl ContextHelp_ManualTiltAngle;
        private ContextHelpControl ContextHelp_TiltDirection;
        private ContextHelpControl ContextHelp_WindLoad;
        private ContextHelpControl ContextHelp_DragFactor;
        private ContextHelpControl ContextHelp_YieldStrength;
        private ContextHelpControl ContextHelp_WindModel;
        private ContextHelpControl ContextHelp_TerrainCategory;
        private ContextHelpControl ContextHelp_EN1991BaseWindVelocity;
        private ContextHelpControl ContextHelp_UniformWindVelocity;
        private Label EN1991BaseWindVelocity_Label;
        private Label UniformWindVelocity_Label;
        private Button DrawRefLength_LeftSide_Button;
        private ContextHelpControl ContextHelp_CrownBottomHeightDisplay;
        private Label CrownBottomHeightDisplay_Label;
        private Label CrownCenterHeightDisplay_Label;
        public Label ManualTiltAngle_Label;
        private Panel panelEditorControls;

        #endregion

        #region Constants and Fields

        //System
        private readonly Image calculatorImage;

        /// <summary>
        /// Editor passed to the constructor; its Control is configured there as an
        /// ImageContainerContentEditor.
        /// </summary>
        private Zennorio.Content.IImageContainerContentEditor imgContainerEditorToLoad;

        //Translation

        private ITranslator translator;

        private Zennorio.Evaluation.EvaluationTranslations evalTranslations;
        private EntryGroup entries;
        private NotifierEntry trunk_tilt_tooltip;
        private EntryGroup snapshotFormEntries;

        private bool is_active;

        /// <summary>
        /// Starts true and stays true until code elsewhere clears it.
        /// </summary>
        private bool hasMissingTranslationEntries = true;

        private Zennorio.Model.Units.IUnitsService unitsService;

        //tilt angle

        private EventHandler drawnModelUsesDrawnTiltAngleChangedHandlers;
        private int suspendLayoutCount = 0;
        private bool performLayoutOnResume = false;

        //wind stress

        private double dCurrentGlobalSafetyFactor = double.NaN;
        /// <summary>
        /// Int flag that starts at 1 before the control is first shown.
        /// </summary>
        private int _isBeforeFirstShown = 1;

        /// <summary>
        /// Unit numerics created at field initialisation; they exist before InitNumerics runs in
        /// the constructor, and their readonly references are never replaced.
        /// </summary>
        private readonly MeasurementUnitNumeric.NoPanel UniformWindVelocity_UnitNumeric = new MeasurementUnitNumeric.NoPanel();

        private readonly MeasurementUnitNumeric.NoPanel EN1991BaseWindVelocity_UnitNumeric = new MeasurementUnitNumeric.NoPanel();

        private WindModel[] windModelValues;
        private string[] windModelNames;

        private TerrainCategory[] terrainCategoryValues;
        private string[] terrainCategoryNames;

        private EventHandler windModelChangedHandlers;

        //other fields

        private readonly MeasurementUnitNumeric.NoPanel DryAirTemperature_UnitNumeric = new MeasurementUnitNumeric.NoPanel();

        private CrownModel[] crownModelValues;
        private string[] crownModelNames;
        /// <summary>
        /// Deferred-update flags that start false, so no visibility update is pending until code
        /// sets them.
        /// </summary>
        private bool updateWindModelControlVisibilityOnBeingShown = false;
        private bool updateCrownModelControlVisibilityOnBeingShown = false;
        /// <summary>
        /// Counter that starts at zero and is not touched by the code shown here.
        /// </summary>
        private int crownHeightTextChangedCount = 0;
        private bool _hasValidCrownCalculatorParams = false;
        /// <summary>
        /// Paired by index with tiltDirectionOptionNames.
        /// </summary>
        private TreeTiltDirection.BasicOptions[] tiltDirectionOptionValues;
        /// <summary>
        /// Holds the names that match tiltDirectionOptionValues index by index; the two arrays must
        /// keep the same length and order.
        /// </summary>
        private string[] tiltDirectionOptionNames;
        private EventHandler tiltDirectionChangedHandlers;
        private readonly MeasurementUnitNumeric.NoPanel ManualCrownArea_UnitNumeric = new MeasurementUnitNumeric.NoPanel();
        private readonly MeasurementUnitNumeric.NoPanel ReadOnlyCrownArea_UnitNumeric = new MeasurementUnitNumeric.NoPanel();
        private readonly MeasurementUnitNumeric.NoPanel ManualCrownTopHeight_UnitNumeric = new MeasurementUnitNumeric.NoPanel();
        private readonly MeasurementUnitNumeric.NoPanel ReadOnlyCrownTopHeight_UnitNumeric = new MeasurementUnitNumeric.NoPanel();
        private readonly MeasurementUnitNumeric.NoPanel ManualCrownCenterHeight_UnitNumeric = new MeasurementUnitNumeric.NoPanel();
        private readonly MeasurementUnitNumeric.NoPanel ReadOnlyCrownCenterHeight_UnitNumeric = new MeasurementUnitNumeric.NoPanel();
        private readonly MeasurementUnitNumeric.NoPanel ManualCrownBottomHeight_UnitNumeric = new MeasurementUnitNumeric.NoPanel();
        private readonly MeasurementUnitNumeric.NoPanel ReadOnlyCrownBottomHeight_UnitNumeric = new MeasurementUnitNumeric.NoPanel();
        private readonly MeasurementUnitNumeric.NoPanel ManualTiltAngle_UnitNumeric = new MeasurementUnitNumeric.NoPanel();
        private readonly MeasurementUnitNumeric.NoPanel ReadOnlyTiltAngle_UnitNumeric = new MeasurementUnitNumeric.NoPanel();
        /// <summary>
        /// Starts from the North option converted to azimuth degrees with
        /// TreeTiltDirection.ToAzimuthDegrees, so the direction is defined before any user choice.
        /// </summary>
        double currentTiltDirectionInAzimuthDegrees = Zennorio.Model.TreeTiltDirection.ToAzimuthDegrees(Zennorio.Model.TreeTiltDirection.BasicOptions.North);
        /// <summary>
        /// Drawn tilt starts at zero degrees until a tilt is drawn.
        /// </summary>
        double drawnTiltAngleInDegrees = 0;
        private readonly MeasurementUnitNumeric.NoPanel CrownF_UnitNumeric = new MeasurementUnitNumeric.NoPanel();
        private readonly MeasurementUnitNumeric.NoPanel CalculatedTreeCenterHeight_UnitNumeric = new MeasurementUnitNumeric.NoPanel();
        private readonly MeasurementUnitNumeric.NoPanel DragFactor_UnitNumeric = new MeasurementUnitNumeric.NoPanel();
        private readonly MeasurementUnitNumeric.NoPanel YieldStrength_UnitNumeric = new MeasurementUnitNumeric.NoPanel();
        /// <summary>
        /// Read-only display labels, created and held the same way as the unit numerics above.
        /// </summary>
        private readonly MeasurementUnitLabel.NoPanel LayerSafetyFactor_UnitLabel = new MeasurementUnitLabel.NoPanel();
        private readonly MeasurementUnitLabel.NoPanel RiskRating_UnitLabel = new MeasurementUnitLabel.NoPanel();
        private readonly MeasurementUnitLabel.NoPanel DecayedAreaRatio_UnitLabel = new MeasurementUnitLabel.NoPanel();
        private readonly MeasurementUnitLabel.NoPanel AvgWallThickness_UnitLabel = new MeasurementUnitLabel.NoPanel();
        private readonly MeasurementUnitLabel.NoPanel WeightAboveLayer_UnitLabel = new MeasurementUnitLabel.NoPanel();
        private readonly MeasurementUnitLabel.NoPanel M_UnitLabel = new MeasurementUnitLabel.NoPanel();
        private readonly MeasurementUnitLabel.NoPanel MaxStress_UnitLabel = new MeasurementUnitLabel.NoPanel();
        private IImageContainerContentEditor image_container_editor;
        /// <summary>
        /// Set in the constructor from the client height of the image container box plus two
        /// pixels.
        /// </summary>
        private int iExpandedImgContainerBoxHeight;
        private const int PanelEditorControlsVerticalOffset = 5;
        //image zoom

        private PinnedBitmap bmpOriginal;
        private PinnedBitmap bmpCurrBg;
        private Bitmap bmpDisplayed;
        private Label customVelocityLimitsWarningLabel;

        /// <summary>
        /// Drawing ratios for lines, points and text outlines, with font size to outline; they
        /// start at 100, 200, 350 and 15.
        /// </summary>
        private float fLineRatio = (100f);
        private float fPointRatio = (200f);
        private float fTextOutlineRatio = (350f);
        private float fFontSizeToOutlineRatio = (15f);
        /// <summary>
        /// The image starts fitted to the window, and the last zoom ratio starts at 1.
        /// </summary>
        private bool bImageIsFitToWindow = (true);
        private float fLastZoomRatio = 1;
        /// <summary>
        /// Zoom step constant of 0.2.
        /// </summary>
        private const float fSizeChangeOnZoom = 0.2f;
        /// <summary>
        /// The collection of picture box algorithms and the one in use, which is a separate field.
        /// </summary>
        private PictureBoxAlgorithmCollection algorithms;
        private IPictureBoxAlgorithm currAlgorithm;

        /// <summary>
        /// Stored action that the current algorithm uses on close.
        /// </summary>
        private Action algCloseAction;
        private Button EditorRotateCCW_Button;
        private Button EditorRotateCW_Button;
        private ContextHelpControl ContextHelp_EditorRotateCW;
        private ContextHelpControl ContextHelp_EditorRotateCCW;
        private TableLayoutPanel EditorImageControls_RightSide_TableLayoutPanel;
        private Button EditorZoom_Button;
        private Button EditorColorTones_Button;
        private ContextHelpControl ContextHelp_EditorZoom;
        private ContextHelpControl ContextHelp_EditorColorTones;
        private ContextHelpControl ContextHelp_EditorVisibility;
        private Button EditorVisibility_Button;
        private TableLayoutPanel DrawControls_RightSide_TableLayoutPanel;
        private Button DrawCrownArea_RightSide_Button;
        private ContextHelpControl ContextHelp_DrawCrownArea;
        private ContextHelpControl ContextHelp_DrawRefLength;
        private Button DrawRefLength_RightSide_Button;
        private Button DrawTiltAngle_RightSide_Button;
        private ContextHelpControl ContextHelp_DrawTiltAngle;
        private Button ExportDrawnImage_Button;
        private ContextHelpControl ContextHelp_ExportDrawnImage;
        private CheckBox DrawTiltAngle_CheckBox;
        private ContextHelpControl ContextHelp_DrawTiltAngle_CheckBox;
        private ComboBox TiltDirection_ComboBox;
        private Label DragFactor_Label;
        private TableLayoutPanel TableLayoutPanel_LeftSide;
        private Label SafetyFactorRemark_Label;
        private ContextHelpControl ContextHelp_DeleteCrownPoint;
        private ContextHelpControl ContextHelp_InsertCrownPoint;
        private Button ClearDrawnLines__RightSide_Button;
        private Button DeleteCrownPoint__RightSide_Button;
        private Button InsertCrownPoint__RightSide_Button;
        private ContextHelpControl ContextHelp_ClearDrawnLines;
        /// <summary>
        /// Confirm button hidden in the constructor.
        /// </summary>
        private Button ConfirmDrawnChanges_Button;
        private TableLayoutPanel smallLeftSideButtonsTableLayoutPanel;
        private ContextHelpControl ContextHelp_TiltAngleDisplay;
        private TableLayoutPanel tiltAngleDisplayTableLayoutPanel;
        private Label EN1991BaseWindVelocity_Warning_Label;
        private TableLayoutPanel selectedLayerDetailsTableLayoutPanel;
        /// <summary>
        /// Label for the crown height warning.
        /// </summary>
        private Label CrownHeightWarning_Label;

        #endregion
    }
}
