
namespace Zennorio.Gui {
  partial class EvaluationPanel {

    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EvaluationPanel));
      this.CrownF_Label = new System.Windows.Forms.Label();
      this.YieldStrength_Label = new System.Windows.Forms.Label();
      this.DragFactor_Label = new System.Windows.Forms.Label();
      this.Splitter = new System.Windows.Forms.SplitContainer();
      this.TableLayoutPanel_LeftSide = new System.Windows.Forms.TableLayoutPanel();
      this.panelTreeControls = new System.Windows.Forms.Panel();
      this.LeftSideControls_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.CrownHeightWarning_Label = new System.Windows.Forms.Label();
      this.ContextHelp_DrawTiltAngle_CheckBox = new Zennorio.Gui.ContextHelpControl();
      this.ManualTiltAngle_Label = new System.Windows.Forms.Label();
      this.CrownCenterHeightDisplay_Label = new System.Windows.Forms.Label();
      this.ContextHelp_CrownBottomHeightDisplay = new Zennorio.Gui.ContextHelpControl();
      this.CrownBottomHeightDisplay_Label = new System.Windows.Forms.Label();
      this.ContextHelp_EN1991BaseWindVelocity = new Zennorio.Gui.ContextHelpControl();
      this.ContextHelp_UniformWindVelocity = new Zennorio.Gui.ContextHelpControl();
      this.EN1991BaseWindVelocity_Label = new System.Windows.Forms.Label();
      this.UniformWindVelocity_Label = new System.Windows.Forms.Label();
      this.CalculatedTreeCenterHeight_Label = new System.Windows.Forms.Label();
      this.LayerDetailsGroup_Label = new System.Windows.Forms.Label();
      this.TiltDirection_Label = new System.Windows.Forms.Label();
      this.TiltAngleDisplay_Label = new System.Windows.Forms.Label();
      this.ManualCrownBottomHeight_Label = new System.Windows.Forms.Label();
      this.ContextHelp_ManualCrownBottomHeight = new Zennorio.Gui.ContextHelpControl();
      this.ManualCrownCenterHeight_Label = new System.Windows.Forms.Label();
      this.ContextHelp_CrownTopHeightDisplay = new Zennorio.Gui.ContextHelpControl();
      this.CrownTopHeightDisplay_Label = new System.Windows.Forms.Label();
      this.ContextHelp_ManualCrownTopHeight = new Zennorio.Gui.ContextHelpControl();
      this.ManualCrownTopHeight_Label = new System.Windows.Forms.Label();
      this.CrownAreaDisplay_Label = new System.Windows.Forms.Label();
      this.ContextHelp_CrownAreaDisplay = new Zennorio.Gui.ContextHelpControl();
      this.ContextHelp_ManualCrownArea = new Zennorio.Gui.ContextHelpControl();
      this.ManualCrownArea_Label = new System.Windows.Forms.Label();
      this.ContextHelp_CrownModel = new Zennorio.Gui.ContextHelpControl();
      this.CrownModel_Label = new System.Windows.Forms.Label();
      this.ContextHelp_DryAirTemperature = new Zennorio.Gui.ContextHelpControl();
      this.DryAirTemperature_Label = new System.Windows.Forms.Label();
      this.WindGroup_Label = new System.Windows.Forms.Label();
      this.CrownGroup_Label = new System.Windows.Forms.Label();
      this.TreeGroup_Label = new System.Windows.Forms.Label();
      this.TrunkGroup_Label = new System.Windows.Forms.Label();
      this.LayersGroup_Label = new System.Windows.Forms.Label();
      this.ContextHelp_ManualTiltAngle = new Zennorio.Gui.ContextHelpControl();
      this.ContextHelp_TiltDirection = new Zennorio.Gui.ContextHelpControl();
      this.ContextHelp_WindLoad = new Zennorio.Gui.ContextHelpControl();
      this.ContextHelp_DragFactor = new Zennorio.Gui.ContextHelpControl();
      this.ContextHelp_YieldStrength = new Zennorio.Gui.ContextHelpControl();
      this.StaticalLayerList = new System.Windows.Forms.ListView();
      this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
      this.StaticalLayerName_Header = new System.Windows.Forms.ColumnHeader();
      this.StaticalHeight_Header = new System.Windows.Forms.ColumnHeader();
      this.StaticalDecayedArea_Header = new System.Windows.Forms.ColumnHeader();
      this.StaticalSafetyFactor_Header = new System.Windows.Forms.ColumnHeader();
      this.StaticalRiskRating_Header = new System.Windows.Forms.ColumnHeader();
      this.TerrainCategory_Label = new System.Windows.Forms.Label();
      this.WindModel_Label = new System.Windows.Forms.Label();
      this.WindModel_ComboBox = new System.Windows.Forms.ComboBox();
      this.TerrainCategory_ComboBox = new System.Windows.Forms.ComboBox();
      this.ContextHelp_WindModel = new Zennorio.Gui.ContextHelpControl();
      this.ContextHelp_TerrainCategory = new Zennorio.Gui.ContextHelpControl();
      this.DrawTiltAngle_CheckBox = new System.Windows.Forms.CheckBox();
      this.smallLeftSideButtonsTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.DrawRefLength_LeftSide_Button = new System.Windows.Forms.Button();
      this.DrawCrownArea_LeftSide_Button = new System.Windows.Forms.Button();
      this.CalculatorCrownArea_Button = new System.Windows.Forms.Button();
      this.CrownModel_ComboBox = new System.Windows.Forms.ComboBox();
      this.TiltDirection_ComboBox = new System.Windows.Forms.ComboBox();
      this.ContextHelp_TiltAngleDisplay = new Zennorio.Gui.ContextHelpControl();
      this.tiltAngleDisplayTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.DrawTiltAngle_LeftSide_Button = new System.Windows.Forms.Button();
      this.EN1991BaseWindVelocity_Warning_Label = new System.Windows.Forms.Label();
      this.selectedLayerDetailsTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.ContextHelp_MaxStress = new Zennorio.Gui.ContextHelpControl();
      this.ContextHelp_Moment = new Zennorio.Gui.ContextHelpControl();
      this.MaxStress_Label = new System.Windows.Forms.Label();
      this.ContextHelp_TreeWeightAboveLayer = new Zennorio.Gui.ContextHelpControl();
      this.M_Label = new System.Windows.Forms.Label();
      this.ContextHelp_AvgTPerR = new Zennorio.Gui.ContextHelpControl();
      this.WeightAboveLayer_Label = new System.Windows.Forms.Label();
      this.ContextHelp_DecayedArea = new Zennorio.Gui.ContextHelpControl();
      this.AvgWallThickness_Label = new System.Windows.Forms.Label();
      this.ContextHelp_RiskRating = new Zennorio.Gui.ContextHelpControl();
      this.DecayedAreaRatio_Label = new System.Windows.Forms.Label();
      this.ContextHelp_SafetyFactor = new Zennorio.Gui.ContextHelpControl();
      this.RiskRating_Label = new System.Windows.Forms.Label();
      this.LayerSafetyFactor_Label = new System.Windows.Forms.Label();
      this.SafetyFactor_Label = new Zennorio.Gui.StatusLabel();
      this.SafetyFactorRemark_Label = new System.Windows.Forms.Label();
      this.tabControl = new System.Windows.Forms.TabControl();
      this.tabPageImgEditor = new System.Windows.Forms.TabPage();
      this.gBoxEditor = new System.Windows.Forms.GroupBox();
      this.pictureBoxPanel = new System.Windows.Forms.Panel();
      this.pictureBox = new System.Windows.Forms.PictureBox();
      this.panelEditorControls = new System.Windows.Forms.Panel();
      this.EditorImageControls_RightSide_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.EditorRotateCCW_Button = new System.Windows.Forms.Button();
      this.ContextHelp_EditorColorTones = new Zennorio.Gui.ContextHelpControl();
      this.EditorColorTones_Button = new System.Windows.Forms.Button();
      this.ContextHelp_EditorVisibility = new Zennorio.Gui.ContextHelpControl();
      this.EditorVisibility_Button = new System.Windows.Forms.Button();
      this.ContextHelp_EditorZoom = new Zennorio.Gui.ContextHelpControl();
      this.EditorZoom_Button = new System.Windows.Forms.Button();
      this.EditorRotateCW_Button = new System.Windows.Forms.Button();
      this.DrawControls_RightSide_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.ContextHelp_ClearDrawnLines = new Zennorio.Gui.ContextHelpControl();
      this.ContextHelp_DeleteCrownPoint = new Zennorio.Gui.ContextHelpControl();
      this.ContextHelp_InsertCrownPoint = new Zennorio.Gui.ContextHelpControl();
      this.ClearDrawnLines__RightSide_Button = new System.Windows.Forms.Button();
      this.DeleteCrownPoint__RightSide_Button = new System.Windows.Forms.Button();
      this.InsertCrownPoint__RightSide_Button = new System.Windows.Forms.Button();
      this.ContextHelp_ExportDrawnImage = new Zennorio.Gui.ContextHelpControl();
      this.ExportDrawnImage_Button = new System.Windows.Forms.Button();
      this.ContextHelp_DrawTiltAngle = new Zennorio.Gui.ContextHelpControl();
      this.DrawTiltAngle_RightSide_Button = new System.Windows.Forms.Button();
      this.ContextHelp_DrawRefLength = new Zennorio.Gui.ContextHelpControl();
      this.DrawRefLength_RightSide_Button = new System.Windows.Forms.Button();
      this.DrawCrownArea_RightSide_Button = new System.Windows.Forms.Button();
      this.ContextHelp_DrawCrownArea = new Zennorio.Gui.ContextHelpControl();
      this.gBoxImageContainer = new System.Windows.Forms.GroupBox();
      this.btnImgContainerExpand = new System.Windows.Forms.Button();
      this.btnImgContainerCollapse = new System.Windows.Forms.Button();
      this.ConfirmDrawnChanges_Button = new System.Windows.Forms.Button();
      this.tabPageLayerMap = new System.Windows.Forms.TabPage();
      this.LayerMap_Renderer = new Zennorio.View.Gui.StageTimerRenderPanel();
      this.ExportLayerMapImage_Button = new System.Windows.Forms.Button();
      this.contextMenuStripBg = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.toolStripMenuItemBgNormal = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemBgGray = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemBgSepia = new System.Windows.Forms.ToolStripMenuItem();
      this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
      this.contextMenuStripVisibility = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.toolStripMenuItemCrownAreaVisibility = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemRefLengthVisibility = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemTiltAngleVisibility = new System.Windows.Forms.ToolStripMenuItem();
      this.contextMenuStripZoom = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.toolStripMenuItemZoomIn = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemZoomOut = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemZoomOrig = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItemZoomFit = new System.Windows.Forms.ToolStripMenuItem();
      this.ButtonToolTips = new System.Windows.Forms.ToolTip(this.components);
      this.ContextHelp_EditorRotateCCW = new Zennorio.Gui.ContextHelpControl();
      this.ContextHelp_EditorRotateCW = new Zennorio.Gui.ContextHelpControl();
      ((System.ComponentModel.ISupportInitialize)(this.Splitter)).BeginInit();
      this.Splitter.Panel1.SuspendLayout();
      this.Splitter.Panel2.SuspendLayout();
      this.Splitter.SuspendLayout();
      this.TableLayoutPanel_LeftSide.SuspendLayout();
      this.panelTreeControls.SuspendLayout();
      this.LeftSideControls_TableLayoutPanel.SuspendLayout();
      this.smallLeftSideButtonsTableLayoutPanel.SuspendLayout();
      this.tiltAngleDisplayTableLayoutPanel.SuspendLayout();
      this.selectedLayerDetailsTableLayoutPanel.SuspendLayout();
      this.tabControl.SuspendLayout();
      this.tabPageImgEditor.SuspendLayout();
      this.gBoxEditor.SuspendLayout();
      this.pictureBoxPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
      this.panelEditorControls.SuspendLayout();
      this.EditorImageControls_RightSide_TableLayoutPanel.SuspendLayout();
      this.DrawControls_RightSide_TableLayoutPanel.SuspendLayout();
      this.gBoxImageContainer.SuspendLayout();
      this.tabPageLayerMap.SuspendLayout();
      this.LayerMap_Renderer.SuspendLayout();
      this.contextMenuStripBg.SuspendLayout();
      this.contextMenuStripVisibility.SuspendLayout();
      this.contextMenuStripZoom.SuspendLayout();
      this.SuspendLayout();
      // 
      // CrownF_Label
      // 
      this.CrownF_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.CrownF_Label.AutoSize = true;
      this.CrownF_Label.Location = new System.Drawing.Point(3, 515);
      this.CrownF_Label.Name = "CrownF_Label";
      this.CrownF_Label.Size = new System.Drawing.Size(55, 13);
      this.CrownF_Label.TabIndex = 24;
      this.CrownF_Label.Text = "Wind load";
      // 
      // YieldStrength_Label
      // 
      this.YieldStrength_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.YieldStrength_Label.AutoSize = true;
      this.YieldStrength_Label.Location = new System.Drawing.Point(3, 560);
      this.YieldStrength_Label.Name = "YieldStrength_Label";
      this.YieldStrength_Label.Size = new System.Drawing.Size(47, 13);
      this.YieldStrength_Label.TabIndex = 28;
      this.YieldStrength_Label.Text = "Strength";
      // 
      // DragFactor_Label
      // 
      this.DragFactor_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.DragFactor_Label.AutoSize = true;
      this.DragFactor_Label.Location = new System.Drawing.Point(3, 544);
      this.DragFactor_Label.Name = "DragFactor_Label";
      this.DragFactor_Label.Size = new System.Drawing.Size(60, 13);
      this.DragFactor_Label.TabIndex = 26;
      this.DragFactor_Label.Text = "Drag factor";
      // 
      // Splitter
      // 
      this.Splitter.Dock = System.Windows.Forms.DockStyle.Fill;
      this.Splitter.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
      this.Splitter.Location = new System.Drawing.Point(0, 0);
      this.Splitter.Name = "Splitter";
      // 
      // Splitter.Panel1
      // 
      this.Splitter.Panel1.AutoScrollMargin = new System.Drawing.Size(0, 8);
      this.Splitter.Panel1.BackColor = System.Drawing.SystemColors.Control;
      this.Splitter.Panel1.Controls.Add(this.TableLayoutPanel_LeftSide);
      this.Splitter.Panel1MinSize = 340;
      // 
      // Splitter.Panel2
      // 
      this.Splitter.Panel2.BackColor = System.Drawing.SystemColors.Control;
      this.Splitter.Panel2.Controls.Add(this.tabControl);
      this.Splitter.Size = new System.Drawing.Size(655, 750);
      this.Splitter.SplitterDistance = 340;
      this.Splitter.SplitterWidth = 8;
      this.Splitter.TabIndex = 1;
      this.Splitter.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.Splitter_SplitterMoved);
      this.Splitter.SizeChanged += new System.EventHandler(this.Splitter_SizeChanged);
      this.Splitter.MouseEnter += new System.EventHandler(this.Splitter_MouseEnter);
      this.Splitter.MouseLeave += new System.EventHandler(this.Splitter_MouseLeave);
      this.Splitter.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Splitter_MouseUp);
      // 
      // TableLayoutPanel_LeftSide
      // 
      this.TableLayoutPanel_LeftSide.ColumnCount = 1;
      this.TableLayoutPanel_LeftSide.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.TableLayoutPanel_LeftSide.Controls.Add(this.panelTreeControls, 0, 0);
      this.TableLayoutPanel_LeftSide.Controls.Add(this.SafetyFactor_Label, 0, 1);
      this.TableLayoutPanel_LeftSide.Controls.Add(this.SafetyFactorRemark_Label, 0, 2);
      this.TableLayoutPanel_LeftSide.Dock = System.Windows.Forms.DockStyle.Fill;
      this.TableLayoutPanel_LeftSide.Location = new System.Drawing.Point(0, 0);
      this.TableLayoutPanel_LeftSide.Name = "TableLayoutPanel_LeftSide";
      this.TableLayoutPanel_LeftSide.RowCount = 3;
      this.TableLayoutPanel_LeftSide.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.TableLayoutPanel_LeftSide.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.TableLayoutPanel_LeftSide.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.TableLayoutPanel_LeftSide.Size = new System.Drawing.Size(340, 750);
      this.TableLayoutPanel_LeftSide.TabIndex = 48;
      // 
      // panelTreeControls
      // 
      this.panelTreeControls.AutoScroll = true;
      this.panelTreeControls.AutoScrollMargin = new System.Drawing.Size(0, 8);
      this.panelTreeControls.AutoSize = true;
      this.panelTreeControls.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.panelTreeControls.Controls.Add(this.LeftSideControls_TableLayoutPanel);
      this.panelTreeControls.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panelTreeControls.Location = new System.Drawing.Point(3, 3);
      this.panelTreeControls.Name = "panelTreeControls";
      this.panelTreeControls.Size = new System.Drawing.Size(334, 665);
      this.panelTreeControls.TabIndex = 47;
      this.panelTreeControls.Resize += new System.EventHandler(this.panelTreeControls_Resize);
      // 
      // LeftSideControls_TableLayoutPanel
      // 
      this.LeftSideControls_TableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.LeftSideControls_TableLayoutPanel.AutoSize = true;
      this.LeftSideControls_TableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.LeftSideControls_TableLayoutPanel.ColumnCount = 4;
      this.LeftSideControls_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.LeftSideControls_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.LeftSideControls_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.LeftSideControls_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.CrownHeightWarning_Label, 0, 17);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.ContextHelp_DrawTiltAngle_CheckBox, 3, 19);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.ManualTiltAngle_Label, 0, 20);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.CrownCenterHeightDisplay_Label, 0, 14);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.ContextHelp_CrownBottomHeightDisplay, 3, 16);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.CrownBottomHeightDisplay_Label, 0, 16);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.ContextHelp_EN1991BaseWindVelocity, 3, 4);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.ContextHelp_UniformWindVelocity, 3, 3);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.EN1991BaseWindVelocity_Label, 0, 4);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.UniformWindVelocity_Label, 0, 3);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.CalculatedTreeCenterHeight_Label, 0, 25);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.LayerDetailsGroup_Label, 0, 30);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.TiltDirection_Label, 0, 22);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.TiltAngleDisplay_Label, 0, 21);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.ManualCrownBottomHeight_Label, 0, 15);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.ContextHelp_ManualCrownBottomHeight, 3, 15);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.ManualCrownCenterHeight_Label, 0, 13);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.ContextHelp_CrownTopHeightDisplay, 3, 12);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.CrownTopHeightDisplay_Label, 0, 12);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.ContextHelp_ManualCrownTopHeight, 3, 11);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.ManualCrownTopHeight_Label, 0, 11);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.CrownAreaDisplay_Label, 0, 10);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.ContextHelp_CrownAreaDisplay, 3, 10);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.ContextHelp_ManualCrownArea, 3, 9);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.ManualCrownArea_Label, 0, 9);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.ContextHelp_CrownModel, 3, 8);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.CrownModel_Label, 0, 8);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.ContextHelp_DryAirTemperature, 3, 6);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.DryAirTemperature_Label, 0, 6);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.WindGroup_Label, 0, 0);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.CrownGroup_Label, 0, 7);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.YieldStrength_Label, 0, 27);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.DragFactor_Label, 0, 26);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.TreeGroup_Label, 0, 23);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.TrunkGroup_Label, 0, 18);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.LayersGroup_Label, 0, 28);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.ContextHelp_ManualTiltAngle, 3, 20);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.ContextHelp_TiltDirection, 3, 22);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.ContextHelp_WindLoad, 3, 24);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.ContextHelp_DragFactor, 3, 26);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.ContextHelp_YieldStrength, 3, 27);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.CrownF_Label, 0, 24);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.StaticalLayerList, 1, 29);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.TerrainCategory_Label, 0, 2);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.WindModel_Label, 0, 1);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.WindModel_ComboBox, 1, 1);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.TerrainCategory_ComboBox, 1, 2);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.ContextHelp_WindModel, 3, 1);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.ContextHelp_TerrainCategory, 3, 2);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.DrawTiltAngle_CheckBox, 0, 19);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.smallLeftSideButtonsTableLayoutPanel, 1, 8);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.TiltDirection_ComboBox, 1, 22);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.ContextHelp_TiltAngleDisplay, 3, 21);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.tiltAngleDisplayTableLayoutPanel, 1, 21);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.EN1991BaseWindVelocity_Warning_Label, 1, 5);
      this.LeftSideControls_TableLayoutPanel.Controls.Add(this.selectedLayerDetailsTableLayoutPanel, 0, 31);
      this.LeftSideControls_TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
      this.LeftSideControls_TableLayoutPanel.Name = "LeftSideControls_TableLayoutPanel";
      this.LeftSideControls_TableLayoutPanel.RowCount = 32;
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.LeftSideControls_TableLayoutPanel.Size = new System.Drawing.Size(310, 869);
      this.LeftSideControls_TableLayoutPanel.TabIndex = 0;
      // 
      // CrownHeightWarning_Label
      // 
      this.CrownHeightWarning_Label.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.CrownHeightWarning_Label.AutoSize = true;
      this.LeftSideControls_TableLayoutPanel.SetColumnSpan(this.CrownHeightWarning_Label, 4);
      this.CrownHeightWarning_Label.ForeColor = System.Drawing.Color.Red;
      this.CrownHeightWarning_Label.Location = new System.Drawing.Point(241, 332);
      this.CrownHeightWarning_Label.Margin = new System.Windows.Forms.Padding(0, 0, 3, 3);
      this.CrownHeightWarning_Label.Name = "CrownHeightWarning_Label";
      this.CrownHeightWarning_Label.Size = new System.Drawing.Size(66, 26);
      this.CrownHeightWarning_Label.TabIndex = 124;
      this.CrownHeightWarning_Label.Text = "top < center\r\ntop < bottom";
      this.CrownHeightWarning_Label.TextAlign = System.Drawing.ContentAlignment.TopRight;
      // 
      // ContextHelp_DrawTiltAngle_CheckBox
      // 
      this.ContextHelp_DrawTiltAngle_CheckBox.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_DrawTiltAngle_CheckBox.AutoSize = true;
      this.ContextHelp_DrawTiltAngle_CheckBox.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_DrawTiltAngle_CheckBox.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_DrawTiltAngle_CheckBox.HelpText = null;
      this.ContextHelp_DrawTiltAngle_CheckBox.HelpTitle = null;
      this.ContextHelp_DrawTiltAngle_CheckBox.Location = new System.Drawing.Point(291, 393);
      this.ContextHelp_DrawTiltAngle_CheckBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_DrawTiltAngle_CheckBox.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_DrawTiltAngle_CheckBox.Name = "ContextHelp_DrawTiltAngle_CheckBox";
      this.ContextHelp_DrawTiltAngle_CheckBox.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_DrawTiltAngle_CheckBox.TabIndex = 38;
      this.ContextHelp_DrawTiltAngle_CheckBox.TabStop = false;
      // 
      // ManualTiltAngle_Label
      // 
      this.ManualTiltAngle_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.ManualTiltAngle_Label.AutoSize = true;
      this.ManualTiltAngle_Label.Location = new System.Drawing.Point(3, 414);
      this.ManualTiltAngle_Label.Name = "ManualTiltAngle_Label";
      this.ManualTiltAngle_Label.Size = new System.Drawing.Size(53, 13);
      this.ManualTiltAngle_Label.TabIndex = 101;
      this.ManualTiltAngle_Label.Text = "Tilt angle:";
      // 
      // CrownCenterHeightDisplay_Label
      // 
      this.CrownCenterHeightDisplay_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.CrownCenterHeightDisplay_Label.AutoSize = true;
      this.CrownCenterHeightDisplay_Label.Location = new System.Drawing.Point(3, 287);
      this.CrownCenterHeightDisplay_Label.Name = "CrownCenterHeightDisplay_Label";
      this.CrownCenterHeightDisplay_Label.Size = new System.Drawing.Size(73, 13);
      this.CrownCenterHeightDisplay_Label.TabIndex = 98;
      this.CrownCenterHeightDisplay_Label.Text = "Center height:";
      // 
      // ContextHelp_CrownBottomHeightDisplay
      // 
      this.ContextHelp_CrownBottomHeightDisplay.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_CrownBottomHeightDisplay.AutoSize = true;
      this.ContextHelp_CrownBottomHeightDisplay.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_CrownBottomHeightDisplay.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_CrownBottomHeightDisplay.HelpText = null;
      this.ContextHelp_CrownBottomHeightDisplay.HelpTitle = null;
      this.ContextHelp_CrownBottomHeightDisplay.Location = new System.Drawing.Point(291, 316);
      this.ContextHelp_CrownBottomHeightDisplay.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_CrownBottomHeightDisplay.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_CrownBottomHeightDisplay.Name = "ContextHelp_CrownBottomHeightDisplay";
      this.ContextHelp_CrownBottomHeightDisplay.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_CrownBottomHeightDisplay.TabIndex = 97;
      this.ContextHelp_CrownBottomHeightDisplay.TabStop = false;
      // 
      // CrownBottomHeightDisplay_Label
      // 
      this.CrownBottomHeightDisplay_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.CrownBottomHeightDisplay_Label.AutoSize = true;
      this.CrownBottomHeightDisplay_Label.Location = new System.Drawing.Point(3, 317);
      this.CrownBottomHeightDisplay_Label.Name = "CrownBottomHeightDisplay_Label";
      this.CrownBottomHeightDisplay_Label.Size = new System.Drawing.Size(75, 13);
      this.CrownBottomHeightDisplay_Label.TabIndex = 95;
      this.CrownBottomHeightDisplay_Label.Text = "Bottom height:";
      // 
      // ContextHelp_EN1991BaseWindVelocity
      // 
      this.ContextHelp_EN1991BaseWindVelocity.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_EN1991BaseWindVelocity.AutoSize = true;
      this.ContextHelp_EN1991BaseWindVelocity.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_EN1991BaseWindVelocity.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_EN1991BaseWindVelocity.HelpText = null;
      this.ContextHelp_EN1991BaseWindVelocity.HelpTitle = null;
      this.ContextHelp_EN1991BaseWindVelocity.Location = new System.Drawing.Point(291, 99);
      this.ContextHelp_EN1991BaseWindVelocity.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_EN1991BaseWindVelocity.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_EN1991BaseWindVelocity.Name = "ContextHelp_EN1991BaseWindVelocity";
      this.ContextHelp_EN1991BaseWindVelocity.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_EN1991BaseWindVelocity.TabIndex = 94;
      this.ContextHelp_EN1991BaseWindVelocity.TabStop = false;
      // 
      // ContextHelp_UniformWindVelocity
      // 
      this.ContextHelp_UniformWindVelocity.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_UniformWindVelocity.AutoSize = true;
      this.ContextHelp_UniformWindVelocity.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_UniformWindVelocity.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_UniformWindVelocity.HelpText = null;
      this.ContextHelp_UniformWindVelocity.HelpTitle = null;
      this.ContextHelp_UniformWindVelocity.Location = new System.Drawing.Point(291, 83);
      this.ContextHelp_UniformWindVelocity.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_UniformWindVelocity.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_UniformWindVelocity.Name = "ContextHelp_UniformWindVelocity";
      this.ContextHelp_UniformWindVelocity.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_UniformWindVelocity.TabIndex = 93;
      this.ContextHelp_UniformWindVelocity.TabStop = false;
      // 
      // EN1991BaseWindVelocity_Label
      // 
      this.EN1991BaseWindVelocity_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.EN1991BaseWindVelocity_Label.AutoSize = true;
      this.EN1991BaseWindVelocity_Label.Location = new System.Drawing.Point(3, 100);
      this.EN1991BaseWindVelocity_Label.Name = "EN1991BaseWindVelocity_Label";
      this.EN1991BaseWindVelocity_Label.Size = new System.Drawing.Size(98, 13);
      this.EN1991BaseWindVelocity_Label.TabIndex = 90;
      this.EN1991BaseWindVelocity_Label.Text = "Base wind velocity:";
      // 
      // UniformWindVelocity_Label
      // 
      this.UniformWindVelocity_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.UniformWindVelocity_Label.AutoSize = true;
      this.UniformWindVelocity_Label.Location = new System.Drawing.Point(3, 84);
      this.UniformWindVelocity_Label.Name = "UniformWindVelocity_Label";
      this.UniformWindVelocity_Label.Size = new System.Drawing.Size(74, 13);
      this.UniformWindVelocity_Label.TabIndex = 89;
      this.UniformWindVelocity_Label.Text = "Wind velocity:";
      // 
      // CalculatedTreeCenterHeight_Label
      // 
      this.CalculatedTreeCenterHeight_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.CalculatedTreeCenterHeight_Label.AutoSize = true;
      this.CalculatedTreeCenterHeight_Label.Location = new System.Drawing.Point(3, 530);
      this.CalculatedTreeCenterHeight_Label.Name = "CalculatedTreeCenterHeight_Label";
      this.CalculatedTreeCenterHeight_Label.Size = new System.Drawing.Size(73, 13);
      this.CalculatedTreeCenterHeight_Label.TabIndex = 10;
      this.CalculatedTreeCenterHeight_Label.Text = "Center height:";
      // 
      // LayerDetailsGroup_Label
      // 
      this.LayerDetailsGroup_Label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.LayerDetailsGroup_Label.AutoSize = true;
      this.LayerDetailsGroup_Label.BackColor = System.Drawing.Color.LightGray;
      this.LeftSideControls_TableLayoutPanel.SetColumnSpan(this.LayerDetailsGroup_Label, 4);
      this.LayerDetailsGroup_Label.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      this.LayerDetailsGroup_Label.Location = new System.Drawing.Point(3, 707);
      this.LayerDetailsGroup_Label.Margin = new System.Windows.Forms.Padding(3, 7, 3, 3);
      this.LayerDetailsGroup_Label.Name = "LayerDetailsGroup_Label";
      this.LayerDetailsGroup_Label.Padding = new System.Windows.Forms.Padding(0, 3, 0, 3);
      this.LayerDetailsGroup_Label.Size = new System.Drawing.Size(304, 19);
      this.LayerDetailsGroup_Label.TabIndex = 32;
      this.LayerDetailsGroup_Label.Text = "Layer Details";
      // 
      // TiltDirection_Label
      // 
      this.TiltDirection_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.TiltDirection_Label.AutoSize = true;
      this.TiltDirection_Label.Location = new System.Drawing.Point(3, 465);
      this.TiltDirection_Label.Name = "TiltDirection_Label";
      this.TiltDirection_Label.Size = new System.Drawing.Size(67, 13);
      this.TiltDirection_Label.TabIndex = 16;
      this.TiltDirection_Label.Text = "Tilt direction:";
      // 
      // TiltAngleDisplay_Label
      // 
      this.TiltAngleDisplay_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.TiltAngleDisplay_Label.AutoSize = true;
      this.TiltAngleDisplay_Label.Location = new System.Drawing.Point(3, 437);
      this.TiltAngleDisplay_Label.Name = "TiltAngleDisplay_Label";
      this.TiltAngleDisplay_Label.Size = new System.Drawing.Size(53, 13);
      this.TiltAngleDisplay_Label.TabIndex = 12;
      this.TiltAngleDisplay_Label.Text = "Tilt angle:";
      // 
      // ManualCrownBottomHeight_Label
      // 
      this.ManualCrownBottomHeight_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.ManualCrownBottomHeight_Label.AutoSize = true;
      this.ManualCrownBottomHeight_Label.Location = new System.Drawing.Point(3, 301);
      this.ManualCrownBottomHeight_Label.Name = "ManualCrownBottomHeight_Label";
      this.ManualCrownBottomHeight_Label.Size = new System.Drawing.Size(75, 13);
      this.ManualCrownBottomHeight_Label.TabIndex = 78;
      this.ManualCrownBottomHeight_Label.Text = "Bottom height:";
      // 
      // ContextHelp_ManualCrownBottomHeight
      // 
      this.ContextHelp_ManualCrownBottomHeight.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_ManualCrownBottomHeight.AutoSize = true;
      this.ContextHelp_ManualCrownBottomHeight.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_ManualCrownBottomHeight.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_ManualCrownBottomHeight.HelpText = null;
      this.ContextHelp_ManualCrownBottomHeight.HelpTitle = null;
      this.ContextHelp_ManualCrownBottomHeight.Location = new System.Drawing.Point(291, 300);
      this.ContextHelp_ManualCrownBottomHeight.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_ManualCrownBottomHeight.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_ManualCrownBottomHeight.Name = "ContextHelp_ManualCrownBottomHeight";
      this.ContextHelp_ManualCrownBottomHeight.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_ManualCrownBottomHeight.TabIndex = 84;
      this.ContextHelp_ManualCrownBottomHeight.TabStop = false;
      // 
      // ManualCrownCenterHeight_Label
      // 
      this.ManualCrownCenterHeight_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.ManualCrownCenterHeight_Label.AutoSize = true;
      this.ManualCrownCenterHeight_Label.Location = new System.Drawing.Point(3, 274);
      this.ManualCrownCenterHeight_Label.Name = "ManualCrownCenterHeight_Label";
      this.ManualCrownCenterHeight_Label.Size = new System.Drawing.Size(73, 13);
      this.ManualCrownCenterHeight_Label.TabIndex = 77;
      this.ManualCrownCenterHeight_Label.Text = "Center height:";
      // 
      // ContextHelp_CrownTopHeightDisplay
      // 
      this.ContextHelp_CrownTopHeightDisplay.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_CrownTopHeightDisplay.AutoSize = true;
      this.ContextHelp_CrownTopHeightDisplay.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_CrownTopHeightDisplay.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_CrownTopHeightDisplay.HelpText = null;
      this.ContextHelp_CrownTopHeightDisplay.HelpTitle = null;
      this.ContextHelp_CrownTopHeightDisplay.Location = new System.Drawing.Point(291, 258);
      this.ContextHelp_CrownTopHeightDisplay.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_CrownTopHeightDisplay.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_CrownTopHeightDisplay.Name = "ContextHelp_CrownTopHeightDisplay";
      this.ContextHelp_CrownTopHeightDisplay.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_CrownTopHeightDisplay.TabIndex = 88;
      this.ContextHelp_CrownTopHeightDisplay.TabStop = false;
      // 
      // CrownTopHeightDisplay_Label
      // 
      this.CrownTopHeightDisplay_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.CrownTopHeightDisplay_Label.AutoSize = true;
      this.CrownTopHeightDisplay_Label.Location = new System.Drawing.Point(3, 259);
      this.CrownTopHeightDisplay_Label.Name = "CrownTopHeightDisplay_Label";
      this.CrownTopHeightDisplay_Label.Size = new System.Drawing.Size(61, 13);
      this.CrownTopHeightDisplay_Label.TabIndex = 85;
      this.CrownTopHeightDisplay_Label.Text = "Top height:";
      // 
      // ContextHelp_ManualCrownTopHeight
      // 
      this.ContextHelp_ManualCrownTopHeight.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_ManualCrownTopHeight.AutoSize = true;
      this.ContextHelp_ManualCrownTopHeight.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_ManualCrownTopHeight.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_ManualCrownTopHeight.HelpText = null;
      this.ContextHelp_ManualCrownTopHeight.HelpTitle = null;
      this.ContextHelp_ManualCrownTopHeight.Location = new System.Drawing.Point(291, 242);
      this.ContextHelp_ManualCrownTopHeight.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_ManualCrownTopHeight.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_ManualCrownTopHeight.Name = "ContextHelp_ManualCrownTopHeight";
      this.ContextHelp_ManualCrownTopHeight.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_ManualCrownTopHeight.TabIndex = 82;
      this.ContextHelp_ManualCrownTopHeight.TabStop = false;
      // 
      // ManualCrownTopHeight_Label
      // 
      this.ManualCrownTopHeight_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.ManualCrownTopHeight_Label.AutoSize = true;
      this.ManualCrownTopHeight_Label.Location = new System.Drawing.Point(3, 243);
      this.ManualCrownTopHeight_Label.Name = "ManualCrownTopHeight_Label";
      this.ManualCrownTopHeight_Label.Size = new System.Drawing.Size(61, 13);
      this.ManualCrownTopHeight_Label.TabIndex = 76;
      this.ManualCrownTopHeight_Label.Text = "Top height:";
      // 
      // CrownAreaDisplay_Label
      // 
      this.CrownAreaDisplay_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.CrownAreaDisplay_Label.AutoSize = true;
      this.CrownAreaDisplay_Label.Location = new System.Drawing.Point(3, 227);
      this.CrownAreaDisplay_Label.Name = "CrownAreaDisplay_Label";
      this.CrownAreaDisplay_Label.Size = new System.Drawing.Size(32, 13);
      this.CrownAreaDisplay_Label.TabIndex = 69;
      this.CrownAreaDisplay_Label.Text = "Area:";
      // 
      // ContextHelp_CrownAreaDisplay
      // 
      this.ContextHelp_CrownAreaDisplay.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_CrownAreaDisplay.AutoSize = true;
      this.ContextHelp_CrownAreaDisplay.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_CrownAreaDisplay.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_CrownAreaDisplay.HelpText = null;
      this.ContextHelp_CrownAreaDisplay.HelpTitle = null;
      this.ContextHelp_CrownAreaDisplay.Location = new System.Drawing.Point(291, 226);
      this.ContextHelp_CrownAreaDisplay.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_CrownAreaDisplay.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_CrownAreaDisplay.Name = "ContextHelp_CrownAreaDisplay";
      this.ContextHelp_CrownAreaDisplay.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_CrownAreaDisplay.TabIndex = 67;
      this.ContextHelp_CrownAreaDisplay.TabStop = false;
      // 
      // ContextHelp_ManualCrownArea
      // 
      this.ContextHelp_ManualCrownArea.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_ManualCrownArea.AutoSize = true;
      this.ContextHelp_ManualCrownArea.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_ManualCrownArea.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_ManualCrownArea.HelpText = null;
      this.ContextHelp_ManualCrownArea.HelpTitle = null;
      this.ContextHelp_ManualCrownArea.Location = new System.Drawing.Point(291, 210);
      this.ContextHelp_ManualCrownArea.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_ManualCrownArea.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_ManualCrownArea.Name = "ContextHelp_ManualCrownArea";
      this.ContextHelp_ManualCrownArea.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_ManualCrownArea.TabIndex = 64;
      this.ContextHelp_ManualCrownArea.TabStop = false;
      // 
      // ManualCrownArea_Label
      // 
      this.ManualCrownArea_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.ManualCrownArea_Label.AutoSize = true;
      this.ManualCrownArea_Label.Location = new System.Drawing.Point(3, 211);
      this.ManualCrownArea_Label.Name = "ManualCrownArea_Label";
      this.ManualCrownArea_Label.Size = new System.Drawing.Size(32, 13);
      this.ManualCrownArea_Label.TabIndex = 62;
      this.ManualCrownArea_Label.Text = "Area:";
      // 
      // ContextHelp_CrownModel
      // 
      this.ContextHelp_CrownModel.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_CrownModel.AutoSize = true;
      this.ContextHelp_CrownModel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_CrownModel.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_CrownModel.HelpText = null;
      this.ContextHelp_CrownModel.HelpTitle = null;
      this.ContextHelp_CrownModel.Location = new System.Drawing.Point(291, 187);
      this.ContextHelp_CrownModel.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_CrownModel.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_CrownModel.Name = "ContextHelp_CrownModel";
      this.ContextHelp_CrownModel.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_CrownModel.TabIndex = 61;
      this.ContextHelp_CrownModel.TabStop = false;
      // 
      // CrownModel_Label
      // 
      this.CrownModel_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.CrownModel_Label.AutoSize = true;
      this.CrownModel_Label.Location = new System.Drawing.Point(3, 189);
      this.CrownModel_Label.Name = "CrownModel_Label";
      this.CrownModel_Label.Size = new System.Drawing.Size(71, 13);
      this.CrownModel_Label.TabIndex = 59;
      this.CrownModel_Label.Text = "Crown model:";
      // 
      // ContextHelp_DryAirTemperature
      // 
      this.ContextHelp_DryAirTemperature.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_DryAirTemperature.AutoSize = true;
      this.ContextHelp_DryAirTemperature.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_DryAirTemperature.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_DryAirTemperature.HelpText = null;
      this.ContextHelp_DryAirTemperature.HelpTitle = null;
      this.ContextHelp_DryAirTemperature.Location = new System.Drawing.Point(291, 136);
      this.ContextHelp_DryAirTemperature.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_DryAirTemperature.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_DryAirTemperature.Name = "ContextHelp_DryAirTemperature";
      this.ContextHelp_DryAirTemperature.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_DryAirTemperature.TabIndex = 58;
      this.ContextHelp_DryAirTemperature.TabStop = false;
      // 
      // DryAirTemperature_Label
      // 
      this.DryAirTemperature_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.DryAirTemperature_Label.AutoSize = true;
      this.DryAirTemperature_Label.Location = new System.Drawing.Point(3, 137);
      this.DryAirTemperature_Label.Name = "DryAirTemperature_Label";
      this.DryAirTemperature_Label.Size = new System.Drawing.Size(66, 13);
      this.DryAirTemperature_Label.TabIndex = 56;
      this.DryAirTemperature_Label.Text = "Dry air temp.";
      // 
      // WindGroup_Label
      // 
      this.WindGroup_Label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.WindGroup_Label.AutoSize = true;
      this.WindGroup_Label.BackColor = System.Drawing.Color.LightGray;
      this.LeftSideControls_TableLayoutPanel.SetColumnSpan(this.WindGroup_Label, 4);
      this.WindGroup_Label.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      this.WindGroup_Label.Location = new System.Drawing.Point(3, 7);
      this.WindGroup_Label.Margin = new System.Windows.Forms.Padding(3, 7, 3, 3);
      this.WindGroup_Label.Name = "WindGroup_Label";
      this.WindGroup_Label.Padding = new System.Windows.Forms.Padding(0, 3, 0, 3);
      this.WindGroup_Label.Size = new System.Drawing.Size(304, 19);
      this.WindGroup_Label.TabIndex = 55;
      this.WindGroup_Label.Text = "Wind";
      // 
      // CrownGroup_Label
      // 
      this.CrownGroup_Label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.CrownGroup_Label.AutoSize = true;
      this.CrownGroup_Label.BackColor = System.Drawing.Color.LightGray;
      this.LeftSideControls_TableLayoutPanel.SetColumnSpan(this.CrownGroup_Label, 4);
      this.CrownGroup_Label.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      this.CrownGroup_Label.Location = new System.Drawing.Point(3, 159);
      this.CrownGroup_Label.Margin = new System.Windows.Forms.Padding(3, 7, 3, 3);
      this.CrownGroup_Label.Name = "CrownGroup_Label";
      this.CrownGroup_Label.Padding = new System.Windows.Forms.Padding(0, 3, 0, 3);
      this.CrownGroup_Label.Size = new System.Drawing.Size(304, 19);
      this.CrownGroup_Label.TabIndex = 0;
      this.CrownGroup_Label.Text = "Crown";
      // 
      // TreeGroup_Label
      // 
      this.TreeGroup_Label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.TreeGroup_Label.AutoSize = true;
      this.TreeGroup_Label.BackColor = System.Drawing.Color.LightGray;
      this.LeftSideControls_TableLayoutPanel.SetColumnSpan(this.TreeGroup_Label, 4);
      this.TreeGroup_Label.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      this.TreeGroup_Label.Location = new System.Drawing.Point(3, 492);
      this.TreeGroup_Label.Margin = new System.Windows.Forms.Padding(3, 7, 3, 3);
      this.TreeGroup_Label.Name = "TreeGroup_Label";
      this.TreeGroup_Label.Padding = new System.Windows.Forms.Padding(0, 3, 0, 3);
      this.TreeGroup_Label.Size = new System.Drawing.Size(304, 19);
      this.TreeGroup_Label.TabIndex = 19;
      this.TreeGroup_Label.Text = "Tree";
      // 
      // TrunkGroup_Label
      // 
      this.TrunkGroup_Label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.TrunkGroup_Label.AutoSize = true;
      this.TrunkGroup_Label.BackColor = System.Drawing.Color.LightGray;
      this.LeftSideControls_TableLayoutPanel.SetColumnSpan(this.TrunkGroup_Label, 4);
      this.TrunkGroup_Label.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      this.TrunkGroup_Label.Location = new System.Drawing.Point(3, 368);
      this.TrunkGroup_Label.Margin = new System.Windows.Forms.Padding(3, 7, 3, 3);
      this.TrunkGroup_Label.Name = "TrunkGroup_Label";
      this.TrunkGroup_Label.Padding = new System.Windows.Forms.Padding(0, 3, 0, 3);
      this.TrunkGroup_Label.Size = new System.Drawing.Size(304, 19);
      this.TrunkGroup_Label.TabIndex = 11;
      this.TrunkGroup_Label.Text = "Trunk";
      // 
      // LayersGroup_Label
      // 
      this.LayersGroup_Label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.LayersGroup_Label.AutoSize = true;
      this.LayersGroup_Label.BackColor = System.Drawing.Color.LightGray;
      this.LeftSideControls_TableLayoutPanel.SetColumnSpan(this.LayersGroup_Label, 4);
      this.LayersGroup_Label.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      this.LayersGroup_Label.Location = new System.Drawing.Point(3, 582);
      this.LayersGroup_Label.Margin = new System.Windows.Forms.Padding(3, 7, 3, 3);
      this.LayersGroup_Label.Name = "LayersGroup_Label";
      this.LayersGroup_Label.Padding = new System.Windows.Forms.Padding(0, 3, 0, 3);
      this.LayersGroup_Label.Size = new System.Drawing.Size(304, 19);
      this.LayersGroup_Label.TabIndex = 31;
      this.LayersGroup_Label.Text = "Layers";
      // 
      // ContextHelp_ManualTiltAngle
      // 
      this.ContextHelp_ManualTiltAngle.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_ManualTiltAngle.AutoSize = true;
      this.ContextHelp_ManualTiltAngle.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_ManualTiltAngle.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_ManualTiltAngle.HelpText = null;
      this.ContextHelp_ManualTiltAngle.HelpTitle = null;
      this.ContextHelp_ManualTiltAngle.Location = new System.Drawing.Point(291, 413);
      this.ContextHelp_ManualTiltAngle.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_ManualTiltAngle.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_ManualTiltAngle.Name = "ContextHelp_ManualTiltAngle";
      this.ContextHelp_ManualTiltAngle.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_ManualTiltAngle.TabIndex = 37;
      this.ContextHelp_ManualTiltAngle.TabStop = false;
      // 
      // ContextHelp_TiltDirection
      // 
      this.ContextHelp_TiltDirection.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_TiltDirection.AutoSize = true;
      this.ContextHelp_TiltDirection.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_TiltDirection.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_TiltDirection.HelpText = null;
      this.ContextHelp_TiltDirection.HelpTitle = null;
      this.ContextHelp_TiltDirection.Location = new System.Drawing.Point(291, 463);
      this.ContextHelp_TiltDirection.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_TiltDirection.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_TiltDirection.Name = "ContextHelp_TiltDirection";
      this.ContextHelp_TiltDirection.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_TiltDirection.TabIndex = 38;
      this.ContextHelp_TiltDirection.TabStop = false;
      // 
      // ContextHelp_WindLoad
      // 
      this.ContextHelp_WindLoad.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_WindLoad.AutoSize = true;
      this.ContextHelp_WindLoad.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_WindLoad.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_WindLoad.HelpText = null;
      this.ContextHelp_WindLoad.HelpTitle = null;
      this.ContextHelp_WindLoad.Location = new System.Drawing.Point(291, 514);
      this.ContextHelp_WindLoad.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_WindLoad.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_WindLoad.Name = "ContextHelp_WindLoad";
      this.ContextHelp_WindLoad.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_WindLoad.TabIndex = 41;
      this.ContextHelp_WindLoad.TabStop = false;
      // 
      // ContextHelp_DragFactor
      // 
      this.ContextHelp_DragFactor.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_DragFactor.AutoSize = true;
      this.ContextHelp_DragFactor.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_DragFactor.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_DragFactor.HelpText = null;
      this.ContextHelp_DragFactor.HelpTitle = null;
      this.ContextHelp_DragFactor.Location = new System.Drawing.Point(291, 543);
      this.ContextHelp_DragFactor.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_DragFactor.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_DragFactor.Name = "ContextHelp_DragFactor";
      this.ContextHelp_DragFactor.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_DragFactor.TabIndex = 42;
      this.ContextHelp_DragFactor.TabStop = false;
      // 
      // ContextHelp_YieldStrength
      // 
      this.ContextHelp_YieldStrength.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_YieldStrength.AutoSize = true;
      this.ContextHelp_YieldStrength.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_YieldStrength.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_YieldStrength.HelpText = null;
      this.ContextHelp_YieldStrength.HelpTitle = null;
      this.ContextHelp_YieldStrength.Location = new System.Drawing.Point(291, 559);
      this.ContextHelp_YieldStrength.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_YieldStrength.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_YieldStrength.Name = "ContextHelp_YieldStrength";
      this.ContextHelp_YieldStrength.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_YieldStrength.TabIndex = 43;
      this.ContextHelp_YieldStrength.TabStop = false;
      // 
      // StaticalLayerList
      // 
      this.StaticalLayerList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.StaticalLayerList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.StaticalLayerName_Header,
            this.StaticalHeight_Header,
            this.StaticalDecayedArea_Header,
            this.StaticalSafetyFactor_Header,
            this.StaticalRiskRating_Header});
      this.LeftSideControls_TableLayoutPanel.SetColumnSpan(this.StaticalLayerList, 4);
      this.StaticalLayerList.FullRowSelect = true;
      this.StaticalLayerList.GridLines = true;
      this.StaticalLayerList.HideSelection = false;
      this.StaticalLayerList.Location = new System.Drawing.Point(3, 607);
      this.StaticalLayerList.MultiSelect = false;
      this.StaticalLayerList.Name = "StaticalLayerList";
      this.StaticalLayerList.Size = new System.Drawing.Size(304, 90);
      this.StaticalLayerList.TabIndex = 24;
      this.StaticalLayerList.UseCompatibleStateImageBehavior = false;
      this.StaticalLayerList.View = System.Windows.Forms.View.Details;
      // 
      // columnHeader1
      // 
      this.columnHeader1.Width = 0;
      // 
      // StaticalLayerName_Header
      // 
      this.StaticalLayerName_Header.Text = "Layer name";
      this.StaticalLayerName_Header.Width = 85;
      // 
      // StaticalHeight_Header
      // 
      this.StaticalHeight_Header.Text = "Height";
      this.StaticalHeight_Header.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.StaticalHeight_Header.Width = 45;
      // 
      // StaticalDecayedArea_Header
      // 
      this.StaticalDecayedArea_Header.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.StaticalDecayedArea_Header.Width = 55;
      // 
      // StaticalSafetyFactor_Header
      // 
      this.StaticalSafetyFactor_Header.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      // 
      // StaticalRiskRating_Header
      // 
      this.StaticalRiskRating_Header.Width = 55;
      // 
      // TerrainCategory_Label
      // 
      this.TerrainCategory_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.TerrainCategory_Label.AutoSize = true;
      this.TerrainCategory_Label.Location = new System.Drawing.Point(3, 63);
      this.TerrainCategory_Label.Name = "TerrainCategory_Label";
      this.TerrainCategory_Label.Size = new System.Drawing.Size(43, 13);
      this.TerrainCategory_Label.TabIndex = 44;
      this.TerrainCategory_Label.Text = "Terrain:";
      // 
      // WindModel_Label
      // 
      this.WindModel_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.WindModel_Label.AutoSize = true;
      this.WindModel_Label.Location = new System.Drawing.Point(3, 36);
      this.WindModel_Label.Name = "WindModel_Label";
      this.WindModel_Label.Size = new System.Drawing.Size(66, 13);
      this.WindModel_Label.TabIndex = 45;
      this.WindModel_Label.Text = "Wind model:";
      // 
      // WindModel_ComboBox
      // 
      this.WindModel_ComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.LeftSideControls_TableLayoutPanel.SetColumnSpan(this.WindModel_ComboBox, 2);
      this.WindModel_ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.WindModel_ComboBox.FormattingEnabled = true;
      this.WindModel_ComboBox.Location = new System.Drawing.Point(104, 32);
      this.WindModel_ComboBox.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
      this.WindModel_ComboBox.Name = "WindModel_ComboBox";
      this.WindModel_ComboBox.Size = new System.Drawing.Size(183, 21);
      this.WindModel_ComboBox.TabIndex = 46;
      // 
      // TerrainCategory_ComboBox
      // 
      this.TerrainCategory_ComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.LeftSideControls_TableLayoutPanel.SetColumnSpan(this.TerrainCategory_ComboBox, 2);
      this.TerrainCategory_ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.TerrainCategory_ComboBox.FormattingEnabled = true;
      this.TerrainCategory_ComboBox.Location = new System.Drawing.Point(104, 59);
      this.TerrainCategory_ComboBox.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
      this.TerrainCategory_ComboBox.Name = "TerrainCategory_ComboBox";
      this.TerrainCategory_ComboBox.Size = new System.Drawing.Size(183, 21);
      this.TerrainCategory_ComboBox.TabIndex = 47;
      // 
      // ContextHelp_WindModel
      // 
      this.ContextHelp_WindModel.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_WindModel.AutoSize = true;
      this.ContextHelp_WindModel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_WindModel.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_WindModel.HelpText = null;
      this.ContextHelp_WindModel.HelpTitle = null;
      this.ContextHelp_WindModel.Location = new System.Drawing.Point(291, 34);
      this.ContextHelp_WindModel.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_WindModel.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_WindModel.Name = "ContextHelp_WindModel";
      this.ContextHelp_WindModel.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_WindModel.TabIndex = 51;
      this.ContextHelp_WindModel.TabStop = false;
      // 
      // ContextHelp_TerrainCategory
      // 
      this.ContextHelp_TerrainCategory.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_TerrainCategory.AutoSize = true;
      this.ContextHelp_TerrainCategory.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_TerrainCategory.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_TerrainCategory.HelpText = null;
      this.ContextHelp_TerrainCategory.HelpTitle = null;
      this.ContextHelp_TerrainCategory.Location = new System.Drawing.Point(291, 61);
      this.ContextHelp_TerrainCategory.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_TerrainCategory.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_TerrainCategory.Name = "ContextHelp_TerrainCategory";
      this.ContextHelp_TerrainCategory.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_TerrainCategory.TabIndex = 52;
      this.ContextHelp_TerrainCategory.TabStop = false;
      // 
      // DrawTiltAngle_CheckBox
      // 
      this.DrawTiltAngle_CheckBox.AutoSize = true;
      this.DrawTiltAngle_CheckBox.Checked = true;
      this.DrawTiltAngle_CheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
      this.LeftSideControls_TableLayoutPanel.SetColumnSpan(this.DrawTiltAngle_CheckBox, 2);
      this.DrawTiltAngle_CheckBox.Dock = System.Windows.Forms.DockStyle.Left;
      this.DrawTiltAngle_CheckBox.Location = new System.Drawing.Point(3, 393);
      this.DrawTiltAngle_CheckBox.Name = "DrawTiltAngle_CheckBox";
      this.DrawTiltAngle_CheckBox.Size = new System.Drawing.Size(93, 17);
      this.DrawTiltAngle_CheckBox.TabIndex = 105;
      this.DrawTiltAngle_CheckBox.Text = "Draw tilt angle";
      this.DrawTiltAngle_CheckBox.UseVisualStyleBackColor = true;
      this.DrawTiltAngle_CheckBox.CheckedChanged += new System.EventHandler(this.DrawTiltAngle_CheckBox_CheckedChanged);
      // 
      // smallLeftSideButtonsTableLayoutPanel
      // 
      this.smallLeftSideButtonsTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.smallLeftSideButtonsTableLayoutPanel.AutoSize = true;
      this.smallLeftSideButtonsTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.smallLeftSideButtonsTableLayoutPanel.ColumnCount = 4;
      this.LeftSideControls_TableLayoutPanel.SetColumnSpan(this.smallLeftSideButtonsTableLayoutPanel, 2);
      this.smallLeftSideButtonsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.smallLeftSideButtonsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.smallLeftSideButtonsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.smallLeftSideButtonsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.smallLeftSideButtonsTableLayoutPanel.Controls.Add(this.DrawRefLength_LeftSide_Button, 3, 0);
      this.smallLeftSideButtonsTableLayoutPanel.Controls.Add(this.DrawCrownArea_LeftSide_Button, 2, 0);
      this.smallLeftSideButtonsTableLayoutPanel.Controls.Add(this.CalculatorCrownArea_Button, 1, 0);
      this.smallLeftSideButtonsTableLayoutPanel.Controls.Add(this.CrownModel_ComboBox, 0, 0);
      this.smallLeftSideButtonsTableLayoutPanel.Location = new System.Drawing.Point(104, 181);
      this.smallLeftSideButtonsTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
      this.smallLeftSideButtonsTableLayoutPanel.Name = "smallLeftSideButtonsTableLayoutPanel";
      this.smallLeftSideButtonsTableLayoutPanel.RowCount = 1;
      this.smallLeftSideButtonsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.smallLeftSideButtonsTableLayoutPanel.Size = new System.Drawing.Size(186, 29);
      this.smallLeftSideButtonsTableLayoutPanel.TabIndex = 113;
      // 
      // DrawRefLength_LeftSide_Button
      // 
      this.DrawRefLength_LeftSide_Button.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.DrawRefLength_LeftSide_Button.AutoSize = true;
      this.DrawRefLength_LeftSide_Button.Image = global::Zennorio.Properties.Resources.RulerPencil;
      this.DrawRefLength_LeftSide_Button.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.DrawRefLength_LeftSide_Button.Location = new System.Drawing.Point(162, 3);
      this.DrawRefLength_LeftSide_Button.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.DrawRefLength_LeftSide_Button.Name = "DrawRefLength_LeftSide_Button";
      this.DrawRefLength_LeftSide_Button.Size = new System.Drawing.Size(22, 23);
      this.DrawRefLength_LeftSide_Button.TabIndex = 67;
      this.DrawRefLength_LeftSide_Button.UseVisualStyleBackColor = true;
      this.DrawRefLength_LeftSide_Button.Click += new System.EventHandler(this.DrawRefLength_Button_Click);
      // 
      // DrawCrownArea_LeftSide_Button
      // 
      this.DrawCrownArea_LeftSide_Button.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.DrawCrownArea_LeftSide_Button.AutoSize = true;
      this.DrawCrownArea_LeftSide_Button.Image = global::Zennorio.Properties.Resources.TreeCrown;
      this.DrawCrownArea_LeftSide_Button.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.DrawCrownArea_LeftSide_Button.Location = new System.Drawing.Point(135, 3);
      this.DrawCrownArea_LeftSide_Button.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.DrawCrownArea_LeftSide_Button.Name = "DrawCrownArea_LeftSide_Button";
      this.DrawCrownArea_LeftSide_Button.Padding = new System.Windows.Forms.Padding(0, 0, 1, 0);
      this.DrawCrownArea_LeftSide_Button.Size = new System.Drawing.Size(23, 23);
      this.DrawCrownArea_LeftSide_Button.TabIndex = 66;
      this.DrawCrownArea_LeftSide_Button.UseVisualStyleBackColor = true;
      this.DrawCrownArea_LeftSide_Button.Click += new System.EventHandler(this.DrawCrownArea_Button_Click);
      // 
      // CalculatorCrownArea_Button
      // 
      this.CalculatorCrownArea_Button.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.CalculatorCrownArea_Button.AutoSize = true;
      this.CalculatorCrownArea_Button.Image = global::Zennorio.Properties.Resources.Calculator;
      this.CalculatorCrownArea_Button.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.CalculatorCrownArea_Button.Location = new System.Drawing.Point(108, 3);
      this.CalculatorCrownArea_Button.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
      this.CalculatorCrownArea_Button.Name = "CalculatorCrownArea_Button";
      this.CalculatorCrownArea_Button.Padding = new System.Windows.Forms.Padding(0, 0, 1, 0);
      this.CalculatorCrownArea_Button.Size = new System.Drawing.Size(23, 23);
      this.CalculatorCrownArea_Button.TabIndex = 65;
      this.CalculatorCrownArea_Button.UseVisualStyleBackColor = true;
      // 
      // CrownModel_ComboBox
      // 
      this.CrownModel_ComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.CrownModel_ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.CrownModel_ComboBox.FormattingEnabled = true;
      this.CrownModel_ComboBox.Location = new System.Drawing.Point(0, 4);
      this.CrownModel_ComboBox.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
      this.CrownModel_ComboBox.Name = "CrownModel_ComboBox";
      this.CrownModel_ComboBox.Size = new System.Drawing.Size(103, 21);
      this.CrownModel_ComboBox.TabIndex = 60;
      // 
      // TiltDirection_ComboBox
      // 
      this.TiltDirection_ComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.LeftSideControls_TableLayoutPanel.SetColumnSpan(this.TiltDirection_ComboBox, 2);
      this.TiltDirection_ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.TiltDirection_ComboBox.FormattingEnabled = true;
      this.TiltDirection_ComboBox.Location = new System.Drawing.Point(104, 461);
      this.TiltDirection_ComboBox.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
      this.TiltDirection_ComboBox.Name = "TiltDirection_ComboBox";
      this.TiltDirection_ComboBox.Size = new System.Drawing.Size(183, 21);
      this.TiltDirection_ComboBox.TabIndex = 106;
      this.TiltDirection_ComboBox.SelectedIndexChanged += new System.EventHandler(this.TiltDirection_ComboBox_SelectedIndexChanged);
      this.TiltDirection_ComboBox.SelectionChangeCommitted += new System.EventHandler(this.TiltDirection_ComboBox_SelectionChangeCommitted);
      // 
      // ContextHelp_TiltAngleDisplay
      // 
      this.ContextHelp_TiltAngleDisplay.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_TiltAngleDisplay.AutoSize = true;
      this.ContextHelp_TiltAngleDisplay.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_TiltAngleDisplay.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_TiltAngleDisplay.HelpText = null;
      this.ContextHelp_TiltAngleDisplay.HelpTitle = null;
      this.ContextHelp_TiltAngleDisplay.Location = new System.Drawing.Point(291, 435);
      this.ContextHelp_TiltAngleDisplay.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_TiltAngleDisplay.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_TiltAngleDisplay.Name = "ContextHelp_TiltAngleDisplay";
      this.ContextHelp_TiltAngleDisplay.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_TiltAngleDisplay.TabIndex = 115;
      this.ContextHelp_TiltAngleDisplay.TabStop = false;
      // 
      // tiltAngleDisplayTableLayoutPanel
      // 
      this.tiltAngleDisplayTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.tiltAngleDisplayTableLayoutPanel.AutoSize = true;
      this.tiltAngleDisplayTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.tiltAngleDisplayTableLayoutPanel.ColumnCount = 3;
      this.LeftSideControls_TableLayoutPanel.SetColumnSpan(this.tiltAngleDisplayTableLayoutPanel, 2);
      this.tiltAngleDisplayTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tiltAngleDisplayTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tiltAngleDisplayTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tiltAngleDisplayTableLayoutPanel.Controls.Add(this.DrawTiltAngle_LeftSide_Button, 2, 0);
      this.tiltAngleDisplayTableLayoutPanel.Location = new System.Drawing.Point(104, 429);
      this.tiltAngleDisplayTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
      this.tiltAngleDisplayTableLayoutPanel.Name = "tiltAngleDisplayTableLayoutPanel";
      this.tiltAngleDisplayTableLayoutPanel.RowCount = 1;
      this.tiltAngleDisplayTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tiltAngleDisplayTableLayoutPanel.Size = new System.Drawing.Size(186, 29);
      this.tiltAngleDisplayTableLayoutPanel.TabIndex = 116;
      // 
      // DrawTiltAngle_LeftSide_Button
      // 
      this.DrawTiltAngle_LeftSide_Button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.DrawTiltAngle_LeftSide_Button.Image = global::Zennorio.Properties.Resources.Protractor;
      this.DrawTiltAngle_LeftSide_Button.Location = new System.Drawing.Point(160, 3);
      this.DrawTiltAngle_LeftSide_Button.Margin = new System.Windows.Forms.Padding(0, 3, 3, 3);
      this.DrawTiltAngle_LeftSide_Button.Name = "DrawTiltAngle_LeftSide_Button";
      this.DrawTiltAngle_LeftSide_Button.Size = new System.Drawing.Size(23, 23);
      this.DrawTiltAngle_LeftSide_Button.TabIndex = 15;
      this.DrawTiltAngle_LeftSide_Button.UseVisualStyleBackColor = true;
      this.DrawTiltAngle_LeftSide_Button.Click += new System.EventHandler(this.DrawTiltAngle_Button_Click);
      // 
      // EN1991BaseWindVelocity_Warning_Label
      // 
      this.EN1991BaseWindVelocity_Warning_Label.AutoSize = true;
      this.LeftSideControls_TableLayoutPanel.SetColumnSpan(this.EN1991BaseWindVelocity_Warning_Label, 2);
      this.EN1991BaseWindVelocity_Warning_Label.ForeColor = System.Drawing.Color.Crimson;
      this.EN1991BaseWindVelocity_Warning_Label.Location = new System.Drawing.Point(104, 115);
      this.EN1991BaseWindVelocity_Warning_Label.Margin = new System.Windows.Forms.Padding(0, 0, 3, 8);
      this.EN1991BaseWindVelocity_Warning_Label.Name = "EN1991BaseWindVelocity_Warning_Label";
      this.EN1991BaseWindVelocity_Warning_Label.Size = new System.Drawing.Size(134, 13);
      this.EN1991BaseWindVelocity_Warning_Label.TabIndex = 121;
      this.EN1991BaseWindVelocity_Warning_Label.Text = "base wind velocity warning";
      // 
      // selectedLayerDetailsTableLayoutPanel
      // 
      this.selectedLayerDetailsTableLayoutPanel.AutoSize = true;
      this.selectedLayerDetailsTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.selectedLayerDetailsTableLayoutPanel.ColumnCount = 4;
      this.LeftSideControls_TableLayoutPanel.SetColumnSpan(this.selectedLayerDetailsTableLayoutPanel, 4);
      this.selectedLayerDetailsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.selectedLayerDetailsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.selectedLayerDetailsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.selectedLayerDetailsTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.selectedLayerDetailsTableLayoutPanel.Controls.Add(this.ContextHelp_MaxStress, 3, 6);
      this.selectedLayerDetailsTableLayoutPanel.Controls.Add(this.ContextHelp_Moment, 3, 5);
      this.selectedLayerDetailsTableLayoutPanel.Controls.Add(this.MaxStress_Label, 0, 6);
      this.selectedLayerDetailsTableLayoutPanel.Controls.Add(this.ContextHelp_TreeWeightAboveLayer, 3, 4);
      this.selectedLayerDetailsTableLayoutPanel.Controls.Add(this.M_Label, 0, 5);
      this.selectedLayerDetailsTableLayoutPanel.Controls.Add(this.ContextHelp_AvgTPerR, 3, 3);
      this.selectedLayerDetailsTableLayoutPanel.Controls.Add(this.WeightAboveLayer_Label, 0, 4);
      this.selectedLayerDetailsTableLayoutPanel.Controls.Add(this.ContextHelp_DecayedArea, 3, 2);
      this.selectedLayerDetailsTableLayoutPanel.Controls.Add(this.AvgWallThickness_Label, 0, 3);
      this.selectedLayerDetailsTableLayoutPanel.Controls.Add(this.ContextHelp_RiskRating, 3, 1);
      this.selectedLayerDetailsTableLayoutPanel.Controls.Add(this.DecayedAreaRatio_Label, 0, 2);
      this.selectedLayerDetailsTableLayoutPanel.Controls.Add(this.ContextHelp_SafetyFactor, 3, 0);
      this.selectedLayerDetailsTableLayoutPanel.Controls.Add(this.RiskRating_Label, 0, 1);
      this.selectedLayerDetailsTableLayoutPanel.Controls.Add(this.LayerSafetyFactor_Label, 0, 0);
      this.selectedLayerDetailsTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.selectedLayerDetailsTableLayoutPanel.Location = new System.Drawing.Point(0, 729);
      this.selectedLayerDetailsTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
      this.selectedLayerDetailsTableLayoutPanel.Name = "selectedLayerDetailsTableLayoutPanel";
      this.selectedLayerDetailsTableLayoutPanel.RowCount = 7;
      this.selectedLayerDetailsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this.selectedLayerDetailsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this.selectedLayerDetailsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this.selectedLayerDetailsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this.selectedLayerDetailsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this.selectedLayerDetailsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this.selectedLayerDetailsTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
      this.selectedLayerDetailsTableLayoutPanel.Size = new System.Drawing.Size(310, 140);
      this.selectedLayerDetailsTableLayoutPanel.TabIndex = 122;
      // 
      // ContextHelp_MaxStress
      // 
      this.ContextHelp_MaxStress.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_MaxStress.AutoSize = true;
      this.ContextHelp_MaxStress.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_MaxStress.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_MaxStress.HelpText = null;
      this.ContextHelp_MaxStress.HelpTitle = null;
      this.ContextHelp_MaxStress.Location = new System.Drawing.Point(294, 122);
      this.ContextHelp_MaxStress.Margin = new System.Windows.Forms.Padding(0);
      this.ContextHelp_MaxStress.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_MaxStress.Name = "ContextHelp_MaxStress";
      this.ContextHelp_MaxStress.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_MaxStress.TabIndex = 43;
      this.ContextHelp_MaxStress.TabStop = false;
      // 
      // ContextHelp_Moment
      // 
      this.ContextHelp_Moment.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_Moment.AutoSize = true;
      this.ContextHelp_Moment.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_Moment.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_Moment.HelpText = null;
      this.ContextHelp_Moment.HelpTitle = null;
      this.ContextHelp_Moment.Location = new System.Drawing.Point(294, 102);
      this.ContextHelp_Moment.Margin = new System.Windows.Forms.Padding(0);
      this.ContextHelp_Moment.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_Moment.Name = "ContextHelp_Moment";
      this.ContextHelp_Moment.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_Moment.TabIndex = 43;
      this.ContextHelp_Moment.TabStop = false;
      // 
      // MaxStress_Label
      // 
      this.MaxStress_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.MaxStress_Label.AutoSize = true;
      this.MaxStress_Label.Location = new System.Drawing.Point(3, 123);
      this.MaxStress_Label.MaximumSize = new System.Drawing.Size(150, 0);
      this.MaxStress_Label.Name = "MaxStress_Label";
      this.MaxStress_Label.Size = new System.Drawing.Size(62, 13);
      this.MaxStress_Label.TabIndex = 12;
      this.MaxStress_Label.Text = "Max Stress:";
      // 
      // ContextHelp_TreeWeightAboveLayer
      // 
      this.ContextHelp_TreeWeightAboveLayer.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_TreeWeightAboveLayer.AutoSize = true;
      this.ContextHelp_TreeWeightAboveLayer.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_TreeWeightAboveLayer.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_TreeWeightAboveLayer.HelpText = null;
      this.ContextHelp_TreeWeightAboveLayer.HelpTitle = null;
      this.ContextHelp_TreeWeightAboveLayer.Location = new System.Drawing.Point(294, 82);
      this.ContextHelp_TreeWeightAboveLayer.Margin = new System.Windows.Forms.Padding(0);
      this.ContextHelp_TreeWeightAboveLayer.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_TreeWeightAboveLayer.Name = "ContextHelp_TreeWeightAboveLayer";
      this.ContextHelp_TreeWeightAboveLayer.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_TreeWeightAboveLayer.TabIndex = 43;
      this.ContextHelp_TreeWeightAboveLayer.TabStop = false;
      // 
      // M_Label
      // 
      this.M_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.M_Label.AutoSize = true;
      this.M_Label.Location = new System.Drawing.Point(3, 103);
      this.M_Label.MaximumSize = new System.Drawing.Size(150, 0);
      this.M_Label.Name = "M_Label";
      this.M_Label.Size = new System.Drawing.Size(19, 13);
      this.M_Label.TabIndex = 10;
      this.M_Label.Text = "M:";
      // 
      // ContextHelp_AvgTPerR
      // 
      this.ContextHelp_AvgTPerR.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_AvgTPerR.AutoSize = true;
      this.ContextHelp_AvgTPerR.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_AvgTPerR.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_AvgTPerR.HelpText = null;
      this.ContextHelp_AvgTPerR.HelpTitle = null;
      this.ContextHelp_AvgTPerR.Location = new System.Drawing.Point(294, 62);
      this.ContextHelp_AvgTPerR.Margin = new System.Windows.Forms.Padding(0);
      this.ContextHelp_AvgTPerR.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_AvgTPerR.Name = "ContextHelp_AvgTPerR";
      this.ContextHelp_AvgTPerR.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_AvgTPerR.TabIndex = 43;
      this.ContextHelp_AvgTPerR.TabStop = false;
      // 
      // WeightAboveLayer_Label
      // 
      this.WeightAboveLayer_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.WeightAboveLayer_Label.AutoSize = true;
      this.WeightAboveLayer_Label.Location = new System.Drawing.Point(3, 83);
      this.WeightAboveLayer_Label.MaximumSize = new System.Drawing.Size(150, 0);
      this.WeightAboveLayer_Label.Name = "WeightAboveLayer_Label";
      this.WeightAboveLayer_Label.Size = new System.Drawing.Size(124, 13);
      this.WeightAboveLayer_Label.TabIndex = 8;
      this.WeightAboveLayer_Label.Text = "Tree weight above layer:";
      // 
      // ContextHelp_DecayedArea
      // 
      this.ContextHelp_DecayedArea.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_DecayedArea.AutoSize = true;
      this.ContextHelp_DecayedArea.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_DecayedArea.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_DecayedArea.HelpText = null;
      this.ContextHelp_DecayedArea.HelpTitle = null;
      this.ContextHelp_DecayedArea.Location = new System.Drawing.Point(294, 42);
      this.ContextHelp_DecayedArea.Margin = new System.Windows.Forms.Padding(0);
      this.ContextHelp_DecayedArea.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_DecayedArea.Name = "ContextHelp_DecayedArea";
      this.ContextHelp_DecayedArea.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_DecayedArea.TabIndex = 43;
      this.ContextHelp_DecayedArea.TabStop = false;
      // 
      // AvgWallThickness_Label
      // 
      this.AvgWallThickness_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.AvgWallThickness_Label.AutoSize = true;
      this.AvgWallThickness_Label.Location = new System.Drawing.Point(3, 63);
      this.AvgWallThickness_Label.MaximumSize = new System.Drawing.Size(150, 0);
      this.AvgWallThickness_Label.Name = "AvgWallThickness_Label";
      this.AvgWallThickness_Label.Size = new System.Drawing.Size(52, 13);
      this.AvgWallThickness_Label.TabIndex = 6;
      this.AvgWallThickness_Label.Text = "Avg. T/R";
      // 
      // ContextHelp_RiskRating
      // 
      this.ContextHelp_RiskRating.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_RiskRating.AutoSize = true;
      this.ContextHelp_RiskRating.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_RiskRating.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_RiskRating.HelpText = null;
      this.ContextHelp_RiskRating.HelpTitle = null;
      this.ContextHelp_RiskRating.Location = new System.Drawing.Point(294, 22);
      this.ContextHelp_RiskRating.Margin = new System.Windows.Forms.Padding(0);
      this.ContextHelp_RiskRating.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_RiskRating.Name = "ContextHelp_RiskRating";
      this.ContextHelp_RiskRating.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_RiskRating.TabIndex = 43;
      this.ContextHelp_RiskRating.TabStop = false;
      // 
      // DecayedAreaRatio_Label
      // 
      this.DecayedAreaRatio_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.DecayedAreaRatio_Label.AutoSize = true;
      this.DecayedAreaRatio_Label.Location = new System.Drawing.Point(3, 43);
      this.DecayedAreaRatio_Label.MaximumSize = new System.Drawing.Size(150, 0);
      this.DecayedAreaRatio_Label.Name = "DecayedAreaRatio_Label";
      this.DecayedAreaRatio_Label.Size = new System.Drawing.Size(78, 13);
      this.DecayedAreaRatio_Label.TabIndex = 4;
      this.DecayedAreaRatio_Label.Text = "Decayed Area:";
      // 
      // ContextHelp_SafetyFactor
      // 
      this.ContextHelp_SafetyFactor.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_SafetyFactor.AutoSize = true;
      this.ContextHelp_SafetyFactor.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_SafetyFactor.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_SafetyFactor.HelpText = null;
      this.ContextHelp_SafetyFactor.HelpTitle = null;
      this.ContextHelp_SafetyFactor.Location = new System.Drawing.Point(294, 2);
      this.ContextHelp_SafetyFactor.Margin = new System.Windows.Forms.Padding(0);
      this.ContextHelp_SafetyFactor.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_SafetyFactor.Name = "ContextHelp_SafetyFactor";
      this.ContextHelp_SafetyFactor.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_SafetyFactor.TabIndex = 43;
      this.ContextHelp_SafetyFactor.TabStop = false;
      // 
      // RiskRating_Label
      // 
      this.RiskRating_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.RiskRating_Label.AutoSize = true;
      this.RiskRating_Label.Location = new System.Drawing.Point(3, 23);
      this.RiskRating_Label.MaximumSize = new System.Drawing.Size(150, 0);
      this.RiskRating_Label.Name = "RiskRating_Label";
      this.RiskRating_Label.Size = new System.Drawing.Size(60, 13);
      this.RiskRating_Label.TabIndex = 2;
      this.RiskRating_Label.Text = "Risk rating:";
      // 
      // LayerSafetyFactor_Label
      // 
      this.LayerSafetyFactor_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.LayerSafetyFactor_Label.AutoSize = true;
      this.LayerSafetyFactor_Label.Location = new System.Drawing.Point(3, 3);
      this.LayerSafetyFactor_Label.MaximumSize = new System.Drawing.Size(150, 0);
      this.LayerSafetyFactor_Label.Name = "LayerSafetyFactor_Label";
      this.LayerSafetyFactor_Label.Size = new System.Drawing.Size(73, 13);
      this.LayerSafetyFactor_Label.TabIndex = 0;
      this.LayerSafetyFactor_Label.Text = "Safety Factor:";
      // 
      // SafetyFactor_Label
      // 
      this.SafetyFactor_Label.BackColor = System.Drawing.SystemColors.Control;
      this.SafetyFactor_Label.Dock = System.Windows.Forms.DockStyle.Fill;
      this.SafetyFactor_Label.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold);
      this.SafetyFactor_Label.ForeColor = System.Drawing.Color.DimGray;
      this.SafetyFactor_Label.Location = new System.Drawing.Point(3, 671);
      this.SafetyFactor_Label.MinimumSize = new System.Drawing.Size(0, 46);
      this.SafetyFactor_Label.Name = "SafetyFactor_Label";
      this.SafetyFactor_Label.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
      this.SafetyFactor_Label.Size = new System.Drawing.Size(334, 46);
      this.SafetyFactor_Label.Status = Zennorio.Gui.StatusLabel.StatusOption.Disabled;
      this.SafetyFactor_Label.TabIndex = 2;
      this.SafetyFactor_Label.Text = "Safety factor: x%";
      this.SafetyFactor_Label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // SafetyFactorRemark_Label
      // 
      this.SafetyFactorRemark_Label.AutoSize = true;
      this.SafetyFactorRemark_Label.Dock = System.Windows.Forms.DockStyle.Fill;
      this.SafetyFactorRemark_Label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      this.SafetyFactorRemark_Label.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(75)))), ((int)(((byte)(75)))));
      this.SafetyFactorRemark_Label.Location = new System.Drawing.Point(3, 717);
      this.SafetyFactorRemark_Label.Name = "SafetyFactorRemark_Label";
      this.SafetyFactorRemark_Label.Padding = new System.Windows.Forms.Padding(0, 10, 0, 10);
      this.SafetyFactorRemark_Label.Size = new System.Drawing.Size(334, 33);
      this.SafetyFactorRemark_Label.TabIndex = 48;
      this.SafetyFactorRemark_Label.Text = "safety factor remark";
      this.SafetyFactorRemark_Label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // tabControl
      // 
      this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.tabControl.Controls.Add(this.tabPageImgEditor);
      this.tabControl.Controls.Add(this.tabPageLayerMap);
      this.tabControl.Location = new System.Drawing.Point(0, 5);
      this.tabControl.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
      this.tabControl.Name = "tabControl";
      this.tabControl.SelectedIndex = 0;
      this.tabControl.Size = new System.Drawing.Size(303, 745);
      this.tabControl.TabIndex = 0;
      this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
      // 
      // tabPageImgEditor
      // 
      this.tabPageImgEditor.Controls.Add(this.gBoxEditor);
      this.tabPageImgEditor.Controls.Add(this.panelEditorControls);
      this.tabPageImgEditor.Controls.Add(this.gBoxImageContainer);
      this.tabPageImgEditor.Controls.Add(this.ConfirmDrawnChanges_Button);
      this.tabPageImgEditor.Location = new System.Drawing.Point(4, 22);
      this.tabPageImgEditor.Name = "tabPageImgEditor";
      this.tabPageImgEditor.Padding = new System.Windows.Forms.Padding(3);
      this.tabPageImgEditor.Size = new System.Drawing.Size(295, 719);
      this.tabPageImgEditor.TabIndex = 0;
      this.tabPageImgEditor.Text = "Image Editor";
      this.tabPageImgEditor.UseVisualStyleBackColor = true;
      // 
      // gBoxEditor
      // 
      this.gBoxEditor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.gBoxEditor.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.gBoxEditor.Controls.Add(this.pictureBoxPanel);
      this.gBoxEditor.Location = new System.Drawing.Point(3, 199);
      this.gBoxEditor.Name = "gBoxEditor";
      this.gBoxEditor.Padding = new System.Windows.Forms.Padding(2);
      this.gBoxEditor.Size = new System.Drawing.Size(230, 517);
      this.gBoxEditor.TabIndex = 1;
      this.gBoxEditor.TabStop = false;
      this.gBoxEditor.Text = "Editor:";
      this.gBoxEditor.SizeChanged += new System.EventHandler(this.gBoxEditor_SizeChanged);
      // 
      // pictureBoxPanel
      // 
      this.pictureBoxPanel.AutoScroll = true;
      this.pictureBoxPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.pictureBoxPanel.Controls.Add(this.pictureBox);
      this.pictureBoxPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pictureBoxPanel.Location = new System.Drawing.Point(2, 15);
      this.pictureBoxPanel.Name = "pictureBoxPanel";
      this.pictureBoxPanel.Size = new System.Drawing.Size(226, 500);
      this.pictureBoxPanel.TabIndex = 0;
      this.pictureBoxPanel.Resize += new System.EventHandler(this.pictureBoxPanel_Resize);
      // 
      // pictureBox
      // 
      this.pictureBox.Location = new System.Drawing.Point(0, 0);
      this.pictureBox.Margin = new System.Windows.Forms.Padding(0);
      this.pictureBox.Name = "pictureBox";
      this.pictureBox.Size = new System.Drawing.Size(92, 84);
      this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.pictureBox.TabIndex = 0;
      this.pictureBox.TabStop = false;
      this.pictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseDown);
      this.pictureBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseMove);
      this.pictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseUp);
      // 
      // panelEditorControls
      // 
      this.panelEditorControls.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.panelEditorControls.BackColor = System.Drawing.Color.Transparent;
      this.panelEditorControls.Controls.Add(this.EditorImageControls_RightSide_TableLayoutPanel);
      this.panelEditorControls.Controls.Add(this.DrawControls_RightSide_TableLayoutPanel);
      this.panelEditorControls.Location = new System.Drawing.Point(239, 212);
      this.panelEditorControls.Name = "panelEditorControls";
      this.panelEditorControls.Size = new System.Drawing.Size(50, 504);
      this.panelEditorControls.TabIndex = 2;
      // 
      // EditorImageControls_RightSide_TableLayoutPanel
      // 
      this.EditorImageControls_RightSide_TableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.EditorImageControls_RightSide_TableLayoutPanel.ColumnCount = 2;
      this.EditorImageControls_RightSide_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.EditorImageControls_RightSide_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.EditorImageControls_RightSide_TableLayoutPanel.Controls.Add(this.ContextHelp_EditorRotateCW, 1, 1);
      this.EditorImageControls_RightSide_TableLayoutPanel.Controls.Add(this.ContextHelp_EditorRotateCCW, 1, 0);
      this.EditorImageControls_RightSide_TableLayoutPanel.Controls.Add(this.EditorRotateCCW_Button, 0, 0);
      this.EditorImageControls_RightSide_TableLayoutPanel.Controls.Add(this.ContextHelp_EditorColorTones, 1, 4);
      this.EditorImageControls_RightSide_TableLayoutPanel.Controls.Add(this.EditorColorTones_Button, 0, 4);
      this.EditorImageControls_RightSide_TableLayoutPanel.Controls.Add(this.ContextHelp_EditorVisibility, 1, 3);
      this.EditorImageControls_RightSide_TableLayoutPanel.Controls.Add(this.EditorVisibility_Button, 0, 3);
      this.EditorImageControls_RightSide_TableLayoutPanel.Controls.Add(this.ContextHelp_EditorZoom, 1, 2);
      this.EditorImageControls_RightSide_TableLayoutPanel.Controls.Add(this.EditorZoom_Button, 0, 2);
      this.EditorImageControls_RightSide_TableLayoutPanel.Controls.Add(this.EditorRotateCW_Button, 0, 1);
      this.EditorImageControls_RightSide_TableLayoutPanel.Location = new System.Drawing.Point(0, 339);
      this.EditorImageControls_RightSide_TableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
      this.EditorImageControls_RightSide_TableLayoutPanel.Name = "EditorImageControls_RightSide_TableLayoutPanel";
      this.EditorImageControls_RightSide_TableLayoutPanel.RowCount = 5;
      this.EditorImageControls_RightSide_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.EditorImageControls_RightSide_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.EditorImageControls_RightSide_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.EditorImageControls_RightSide_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.EditorImageControls_RightSide_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.EditorImageControls_RightSide_TableLayoutPanel.Size = new System.Drawing.Size(50, 161);
      this.EditorImageControls_RightSide_TableLayoutPanel.TabIndex = 3;
      // 
      // EditorRotateCCW_Button
      // 
      this.EditorRotateCCW_Button.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.EditorRotateCCW_Button.Image = ((System.Drawing.Image)(resources.GetObject("EditorRotateCCW_Button.Image")));
      this.EditorRotateCCW_Button.Location = new System.Drawing.Point(3, 3);
      this.EditorRotateCCW_Button.Name = "EditorRotateCCW_Button";
      this.EditorRotateCCW_Button.Padding = new System.Windows.Forms.Padding(0, 0, 1, 0);
      this.EditorRotateCCW_Button.Size = new System.Drawing.Size(24, 24);
      this.EditorRotateCCW_Button.TabIndex = 55;
      this.EditorRotateCCW_Button.UseVisualStyleBackColor = true;
      this.EditorRotateCCW_Button.Click += new System.EventHandler(this.EditorRotateCCW_Button_Click);
      // 
      // ContextHelp_EditorColorTones
      // 
      this.ContextHelp_EditorColorTones.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_EditorColorTones.AutoSize = true;
      this.ContextHelp_EditorColorTones.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_EditorColorTones.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_EditorColorTones.HelpText = null;
      this.ContextHelp_EditorColorTones.HelpTitle = null;
      this.ContextHelp_EditorColorTones.Location = new System.Drawing.Point(31, 138);
      this.ContextHelp_EditorColorTones.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_EditorColorTones.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_EditorColorTones.Name = "ContextHelp_EditorColorTones";
      this.ContextHelp_EditorColorTones.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_EditorColorTones.TabIndex = 54;
      this.ContextHelp_EditorColorTones.TabStop = false;
      // 
      // EditorColorTones_Button
      // 
      this.EditorColorTones_Button.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.EditorColorTones_Button.Image = ((System.Drawing.Image)(resources.GetObject("EditorColorTones_Button.Image")));
      this.EditorColorTones_Button.Location = new System.Drawing.Point(3, 134);
      this.EditorColorTones_Button.Name = "EditorColorTones_Button";
      this.EditorColorTones_Button.Padding = new System.Windows.Forms.Padding(0, 0, 1, 1);
      this.EditorColorTones_Button.Size = new System.Drawing.Size(24, 24);
      this.EditorColorTones_Button.TabIndex = 4;
      this.EditorColorTones_Button.UseVisualStyleBackColor = true;
      this.EditorColorTones_Button.MouseDown += new System.Windows.Forms.MouseEventHandler(this.EditorColorTones_Button_MouseDown);
      // 
      // ContextHelp_EditorVisibility
      // 
      this.ContextHelp_EditorVisibility.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_EditorVisibility.AutoSize = true;
      this.ContextHelp_EditorVisibility.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_EditorVisibility.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_EditorVisibility.HelpText = null;
      this.ContextHelp_EditorVisibility.HelpTitle = null;
      this.ContextHelp_EditorVisibility.Location = new System.Drawing.Point(31, 108);
      this.ContextHelp_EditorVisibility.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_EditorVisibility.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_EditorVisibility.Name = "ContextHelp_EditorVisibility";
      this.ContextHelp_EditorVisibility.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_EditorVisibility.TabIndex = 54;
      this.ContextHelp_EditorVisibility.TabStop = false;
      // 
      // EditorVisibility_Button
      // 
      this.EditorVisibility_Button.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.EditorVisibility_Button.Image = ((System.Drawing.Image)(resources.GetObject("EditorVisibility_Button.Image")));
      this.EditorVisibility_Button.Location = new System.Drawing.Point(3, 104);
      this.EditorVisibility_Button.Name = "EditorVisibility_Button";
      this.EditorVisibility_Button.Padding = new System.Windows.Forms.Padding(0, 0, 1, 1);
      this.EditorVisibility_Button.Size = new System.Drawing.Size(24, 24);
      this.EditorVisibility_Button.TabIndex = 4;
      this.EditorVisibility_Button.UseVisualStyleBackColor = true;
      this.EditorVisibility_Button.MouseDown += new System.Windows.Forms.MouseEventHandler(this.EditorVisibility_Button_MouseDown);
      // 
      // ContextHelp_EditorZoom
      // 
      this.ContextHelp_EditorZoom.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_EditorZoom.AutoSize = true;
      this.ContextHelp_EditorZoom.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_EditorZoom.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_EditorZoom.HelpText = null;
      this.ContextHelp_EditorZoom.HelpTitle = null;
      this.ContextHelp_EditorZoom.Location = new System.Drawing.Point(31, 78);
      this.ContextHelp_EditorZoom.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_EditorZoom.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_EditorZoom.Name = "ContextHelp_EditorZoom";
      this.ContextHelp_EditorZoom.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_EditorZoom.TabIndex = 53;
      this.ContextHelp_EditorZoom.TabStop = false;
      // 
      // EditorZoom_Button
      // 
      this.EditorZoom_Button.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.EditorZoom_Button.Image = ((System.Drawing.Image)(resources.GetObject("EditorZoom_Button.Image")));
      this.EditorZoom_Button.Location = new System.Drawing.Point(3, 74);
      this.EditorZoom_Button.Name = "EditorZoom_Button";
      this.EditorZoom_Button.Padding = new System.Windows.Forms.Padding(0, 0, 1, 0);
      this.EditorZoom_Button.Size = new System.Drawing.Size(24, 24);
      this.EditorZoom_Button.TabIndex = 3;
      this.EditorZoom_Button.UseVisualStyleBackColor = true;
      this.EditorZoom_Button.MouseDown += new System.Windows.Forms.MouseEventHandler(this.EditorZoom_Button_MouseDown);
      // 
      // EditorRotateCW_Button
      // 
      this.EditorRotateCW_Button.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.EditorRotateCW_Button.Image = ((System.Drawing.Image)(resources.GetObject("EditorRotateCW_Button.Image")));
      this.EditorRotateCW_Button.Location = new System.Drawing.Point(3, 33);
      this.EditorRotateCW_Button.Margin = new System.Windows.Forms.Padding(3, 3, 3, 14);
      this.EditorRotateCW_Button.Name = "EditorRotateCW_Button";
      this.EditorRotateCW_Button.Padding = new System.Windows.Forms.Padding(0, 0, 1, 0);
      this.EditorRotateCW_Button.Size = new System.Drawing.Size(24, 24);
      this.EditorRotateCW_Button.TabIndex = 56;
      this.EditorRotateCW_Button.UseVisualStyleBackColor = true;
      this.EditorRotateCW_Button.Click += new System.EventHandler(this.EditorRotateCW_Button_Click);
      // 
      // DrawControls_RightSide_TableLayoutPanel
      // 
      this.DrawControls_RightSide_TableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.DrawControls_RightSide_TableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.DrawControls_RightSide_TableLayoutPanel.ColumnCount = 2;
      this.DrawControls_RightSide_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.DrawControls_RightSide_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.DrawControls_RightSide_TableLayoutPanel.Controls.Add(this.ContextHelp_ClearDrawnLines, 1, 8);
      this.DrawControls_RightSide_TableLayoutPanel.Controls.Add(this.ContextHelp_DeleteCrownPoint, 1, 2);
      this.DrawControls_RightSide_TableLayoutPanel.Controls.Add(this.ContextHelp_InsertCrownPoint, 1, 1);
      this.DrawControls_RightSide_TableLayoutPanel.Controls.Add(this.ClearDrawnLines__RightSide_Button, 0, 8);
      this.DrawControls_RightSide_TableLayoutPanel.Controls.Add(this.DeleteCrownPoint__RightSide_Button, 0, 2);
      this.DrawControls_RightSide_TableLayoutPanel.Controls.Add(this.InsertCrownPoint__RightSide_Button, 0, 1);
      this.DrawControls_RightSide_TableLayoutPanel.Controls.Add(this.ContextHelp_ExportDrawnImage, 1, 10);
      this.DrawControls_RightSide_TableLayoutPanel.Controls.Add(this.ExportDrawnImage_Button, 0, 10);
      this.DrawControls_RightSide_TableLayoutPanel.Controls.Add(this.ContextHelp_DrawTiltAngle, 1, 6);
      this.DrawControls_RightSide_TableLayoutPanel.Controls.Add(this.DrawTiltAngle_RightSide_Button, 0, 6);
      this.DrawControls_RightSide_TableLayoutPanel.Controls.Add(this.ContextHelp_DrawRefLength, 1, 4);
      this.DrawControls_RightSide_TableLayoutPanel.Controls.Add(this.DrawRefLength_RightSide_Button, 0, 4);
      this.DrawControls_RightSide_TableLayoutPanel.Controls.Add(this.DrawCrownArea_RightSide_Button, 0, 0);
      this.DrawControls_RightSide_TableLayoutPanel.Controls.Add(this.ContextHelp_DrawCrownArea, 1, 0);
      this.DrawControls_RightSide_TableLayoutPanel.Location = new System.Drawing.Point(0, 0);
      this.DrawControls_RightSide_TableLayoutPanel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
      this.DrawControls_RightSide_TableLayoutPanel.Name = "DrawControls_RightSide_TableLayoutPanel";
      this.DrawControls_RightSide_TableLayoutPanel.RowCount = 11;
      this.DrawControls_RightSide_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.DrawControls_RightSide_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.DrawControls_RightSide_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.DrawControls_RightSide_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 4F));
      this.DrawControls_RightSide_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.DrawControls_RightSide_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 4F));
      this.DrawControls_RightSide_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.DrawControls_RightSide_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 4F));
      this.DrawControls_RightSide_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.DrawControls_RightSide_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 12F));
      this.DrawControls_RightSide_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.DrawControls_RightSide_TableLayoutPanel.Size = new System.Drawing.Size(50, 255);
      this.DrawControls_RightSide_TableLayoutPanel.TabIndex = 0;
      // 
      // ContextHelp_ClearDrawnLines
      // 
      this.ContextHelp_ClearDrawnLines.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_ClearDrawnLines.AutoSize = true;
      this.ContextHelp_ClearDrawnLines.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_ClearDrawnLines.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_ClearDrawnLines.HelpText = null;
      this.ContextHelp_ClearDrawnLines.HelpTitle = null;
      this.ContextHelp_ClearDrawnLines.Location = new System.Drawing.Point(31, 163);
      this.ContextHelp_ClearDrawnLines.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_ClearDrawnLines.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_ClearDrawnLines.Name = "ContextHelp_ClearDrawnLines";
      this.ContextHelp_ClearDrawnLines.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_ClearDrawnLines.TabIndex = 54;
      this.ContextHelp_ClearDrawnLines.TabStop = false;
      // 
      // ContextHelp_DeleteCrownPoint
      // 
      this.ContextHelp_DeleteCrownPoint.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_DeleteCrownPoint.AutoSize = true;
      this.ContextHelp_DeleteCrownPoint.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_DeleteCrownPoint.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_DeleteCrownPoint.HelpText = null;
      this.ContextHelp_DeleteCrownPoint.HelpTitle = null;
      this.ContextHelp_DeleteCrownPoint.Location = new System.Drawing.Point(31, 61);
      this.ContextHelp_DeleteCrownPoint.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_DeleteCrownPoint.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_DeleteCrownPoint.Name = "ContextHelp_DeleteCrownPoint";
      this.ContextHelp_DeleteCrownPoint.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_DeleteCrownPoint.TabIndex = 53;
      this.ContextHelp_DeleteCrownPoint.TabStop = false;
      // 
      // ContextHelp_InsertCrownPoint
      // 
      this.ContextHelp_InsertCrownPoint.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_InsertCrownPoint.AutoSize = true;
      this.ContextHelp_InsertCrownPoint.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_InsertCrownPoint.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_InsertCrownPoint.HelpText = null;
      this.ContextHelp_InsertCrownPoint.HelpTitle = null;
      this.ContextHelp_InsertCrownPoint.Location = new System.Drawing.Point(31, 34);
      this.ContextHelp_InsertCrownPoint.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_InsertCrownPoint.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_InsertCrownPoint.Name = "ContextHelp_InsertCrownPoint";
      this.ContextHelp_InsertCrownPoint.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_InsertCrownPoint.TabIndex = 53;
      this.ContextHelp_InsertCrownPoint.TabStop = false;
      // 
      // ClearDrawnLines__RightSide_Button
      // 
      this.ClearDrawnLines__RightSide_Button.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.ClearDrawnLines__RightSide_Button.Image = ((System.Drawing.Image)(resources.GetObject("ClearDrawnLines__RightSide_Button.Image")));
      this.ClearDrawnLines__RightSide_Button.Location = new System.Drawing.Point(3, 159);
      this.ClearDrawnLines__RightSide_Button.Name = "ClearDrawnLines__RightSide_Button";
      this.ClearDrawnLines__RightSide_Button.Padding = new System.Windows.Forms.Padding(0, 0, 1, 0);
      this.ClearDrawnLines__RightSide_Button.Size = new System.Drawing.Size(24, 24);
      this.ClearDrawnLines__RightSide_Button.TabIndex = 1;
      this.ClearDrawnLines__RightSide_Button.UseVisualStyleBackColor = true;
      this.ClearDrawnLines__RightSide_Button.Click += new System.EventHandler(this.ClearDrawnLines__RightSide_Button_Click);
      // 
      // DeleteCrownPoint__RightSide_Button
      // 
      this.DeleteCrownPoint__RightSide_Button.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.DeleteCrownPoint__RightSide_Button.Image = ((System.Drawing.Image)(resources.GetObject("DeleteCrownPoint__RightSide_Button.Image")));
      this.DeleteCrownPoint__RightSide_Button.Location = new System.Drawing.Point(3, 57);
      this.DeleteCrownPoint__RightSide_Button.Name = "DeleteCrownPoint__RightSide_Button";
      this.DeleteCrownPoint__RightSide_Button.Padding = new System.Windows.Forms.Padding(0, 0, 1, 0);
      this.DeleteCrownPoint__RightSide_Button.Size = new System.Drawing.Size(24, 24);
      this.DeleteCrownPoint__RightSide_Button.TabIndex = 1;
      this.DeleteCrownPoint__RightSide_Button.UseVisualStyleBackColor = true;
      this.DeleteCrownPoint__RightSide_Button.Click += new System.EventHandler(this.DeleteCrownPoint__RightSide_Button_Click);
      // 
      // InsertCrownPoint__RightSide_Button
      // 
      this.InsertCrownPoint__RightSide_Button.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.InsertCrownPoint__RightSide_Button.Image = ((System.Drawing.Image)(resources.GetObject("InsertCrownPoint__RightSide_Button.Image")));
      this.InsertCrownPoint__RightSide_Button.Location = new System.Drawing.Point(3, 30);
      this.InsertCrownPoint__RightSide_Button.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
      this.InsertCrownPoint__RightSide_Button.Name = "InsertCrownPoint__RightSide_Button";
      this.InsertCrownPoint__RightSide_Button.Padding = new System.Windows.Forms.Padding(0, 0, 1, 0);
      this.InsertCrownPoint__RightSide_Button.Size = new System.Drawing.Size(24, 24);
      this.InsertCrownPoint__RightSide_Button.TabIndex = 1;
      this.InsertCrownPoint__RightSide_Button.UseVisualStyleBackColor = true;
      this.InsertCrownPoint__RightSide_Button.Click += new System.EventHandler(this.InsertCrownPoint__RightSide_Button_Click);
      // 
      // ContextHelp_ExportDrawnImage
      // 
      this.ContextHelp_ExportDrawnImage.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_ExportDrawnImage.AutoSize = true;
      this.ContextHelp_ExportDrawnImage.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_ExportDrawnImage.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_ExportDrawnImage.HelpText = null;
      this.ContextHelp_ExportDrawnImage.HelpTitle = null;
      this.ContextHelp_ExportDrawnImage.Location = new System.Drawing.Point(31, 218);
      this.ContextHelp_ExportDrawnImage.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_ExportDrawnImage.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_ExportDrawnImage.Name = "ContextHelp_ExportDrawnImage";
      this.ContextHelp_ExportDrawnImage.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_ExportDrawnImage.TabIndex = 53;
      this.ContextHelp_ExportDrawnImage.TabStop = false;
      // 
      // ExportDrawnImage_Button
      // 
      this.ExportDrawnImage_Button.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.ExportDrawnImage_Button.Image = global::Zennorio.Properties.Resources.ExportImage;
      this.ExportDrawnImage_Button.Location = new System.Drawing.Point(3, 214);
      this.ExportDrawnImage_Button.Name = "ExportDrawnImage_Button";
      this.ExportDrawnImage_Button.Padding = new System.Windows.Forms.Padding(0, 0, 1, 0);
      this.ExportDrawnImage_Button.Size = new System.Drawing.Size(24, 24);
      this.ExportDrawnImage_Button.TabIndex = 3;
      this.ExportDrawnImage_Button.UseVisualStyleBackColor = true;
      // 
      // ContextHelp_DrawTiltAngle
      // 
      this.ContextHelp_DrawTiltAngle.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_DrawTiltAngle.AutoSize = true;
      this.ContextHelp_DrawTiltAngle.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_DrawTiltAngle.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_DrawTiltAngle.HelpText = null;
      this.ContextHelp_DrawTiltAngle.HelpTitle = null;
      this.ContextHelp_DrawTiltAngle.Location = new System.Drawing.Point(31, 129);
      this.ContextHelp_DrawTiltAngle.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_DrawTiltAngle.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_DrawTiltAngle.Name = "ContextHelp_DrawTiltAngle";
      this.ContextHelp_DrawTiltAngle.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_DrawTiltAngle.TabIndex = 53;
      this.ContextHelp_DrawTiltAngle.TabStop = false;
      // 
      // DrawTiltAngle_RightSide_Button
      // 
      this.DrawTiltAngle_RightSide_Button.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.DrawTiltAngle_RightSide_Button.Image = global::Zennorio.Properties.Resources.Protractor;
      this.DrawTiltAngle_RightSide_Button.Location = new System.Drawing.Point(3, 125);
      this.DrawTiltAngle_RightSide_Button.Name = "DrawTiltAngle_RightSide_Button";
      this.DrawTiltAngle_RightSide_Button.Padding = new System.Windows.Forms.Padding(0, 0, 1, 0);
      this.DrawTiltAngle_RightSide_Button.Size = new System.Drawing.Size(24, 24);
      this.DrawTiltAngle_RightSide_Button.TabIndex = 3;
      this.DrawTiltAngle_RightSide_Button.UseVisualStyleBackColor = true;
      this.DrawTiltAngle_RightSide_Button.Click += new System.EventHandler(this.DrawTiltAngle_Button_Click);
      // 
      // ContextHelp_DrawRefLength
      // 
      this.ContextHelp_DrawRefLength.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_DrawRefLength.AutoSize = true;
      this.ContextHelp_DrawRefLength.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_DrawRefLength.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_DrawRefLength.HelpText = null;
      this.ContextHelp_DrawRefLength.HelpTitle = null;
      this.ContextHelp_DrawRefLength.Location = new System.Drawing.Point(31, 95);
      this.ContextHelp_DrawRefLength.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_DrawRefLength.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_DrawRefLength.Name = "ContextHelp_DrawRefLength";
      this.ContextHelp_DrawRefLength.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_DrawRefLength.TabIndex = 53;
      this.ContextHelp_DrawRefLength.TabStop = false;
      // 
      // DrawRefLength_RightSide_Button
      // 
      this.DrawRefLength_RightSide_Button.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.DrawRefLength_RightSide_Button.Image = global::Zennorio.Properties.Resources.RulerPencil;
      this.DrawRefLength_RightSide_Button.Location = new System.Drawing.Point(3, 91);
      this.DrawRefLength_RightSide_Button.Name = "DrawRefLength_RightSide_Button";
      this.DrawRefLength_RightSide_Button.Padding = new System.Windows.Forms.Padding(0, 0, 1, 0);
      this.DrawRefLength_RightSide_Button.Size = new System.Drawing.Size(24, 24);
      this.DrawRefLength_RightSide_Button.TabIndex = 3;
      this.DrawRefLength_RightSide_Button.UseVisualStyleBackColor = true;
      this.DrawRefLength_RightSide_Button.Click += new System.EventHandler(this.DrawRefLength_Button_Click);
      // 
      // DrawCrownArea_RightSide_Button
      // 
      this.DrawCrownArea_RightSide_Button.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.DrawCrownArea_RightSide_Button.Image = global::Zennorio.Properties.Resources.TreeCrown;
      this.DrawCrownArea_RightSide_Button.Location = new System.Drawing.Point(3, 3);
      this.DrawCrownArea_RightSide_Button.Name = "DrawCrownArea_RightSide_Button";
      this.DrawCrownArea_RightSide_Button.Padding = new System.Windows.Forms.Padding(0, 0, 1, 0);
      this.DrawCrownArea_RightSide_Button.Size = new System.Drawing.Size(24, 24);
      this.DrawCrownArea_RightSide_Button.TabIndex = 0;
      this.DrawCrownArea_RightSide_Button.UseVisualStyleBackColor = true;
      this.DrawCrownArea_RightSide_Button.Click += new System.EventHandler(this.DrawCrownArea_Button_Click);
      // 
      // ContextHelp_DrawCrownArea
      // 
      this.ContextHelp_DrawCrownArea.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_DrawCrownArea.AutoSize = true;
      this.ContextHelp_DrawCrownArea.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_DrawCrownArea.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_DrawCrownArea.HelpText = null;
      this.ContextHelp_DrawCrownArea.HelpTitle = null;
      this.ContextHelp_DrawCrownArea.Location = new System.Drawing.Point(31, 7);
      this.ContextHelp_DrawCrownArea.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_DrawCrownArea.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_DrawCrownArea.Name = "ContextHelp_DrawCrownArea";
      this.ContextHelp_DrawCrownArea.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_DrawCrownArea.TabIndex = 52;
      this.ContextHelp_DrawCrownArea.TabStop = false;
      // 
      // gBoxImageContainer
      // 
      this.gBoxImageContainer.Controls.Add(this.btnImgContainerExpand);
      this.gBoxImageContainer.Controls.Add(this.btnImgContainerCollapse);
      this.gBoxImageContainer.Dock = System.Windows.Forms.DockStyle.Top;
      this.gBoxImageContainer.Location = new System.Drawing.Point(3, 3);
      this.gBoxImageContainer.Name = "gBoxImageContainer";
      this.gBoxImageContainer.Size = new System.Drawing.Size(289, 190);
      this.gBoxImageContainer.TabIndex = 0;
      this.gBoxImageContainer.TabStop = false;
      this.gBoxImageContainer.Text = "Image Container:";
      this.gBoxImageContainer.SizeChanged += new System.EventHandler(this.gBoxImageContainer_SizeChanged);
      // 
      // btnImgContainerExpand
      // 
      this.btnImgContainerExpand.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnImgContainerExpand.Image = ((System.Drawing.Image)(resources.GetObject("btnImgContainerExpand.Image")));
      this.btnImgContainerExpand.Location = new System.Drawing.Point(99, 24);
      this.btnImgContainerExpand.Name = "btnImgContainerExpand";
      this.btnImgContainerExpand.Size = new System.Drawing.Size(23, 23);
      this.btnImgContainerExpand.TabIndex = 0;
      this.btnImgContainerExpand.UseVisualStyleBackColor = true;
      this.btnImgContainerExpand.Visible = false;
      this.btnImgContainerExpand.Click += new System.EventHandler(this.btnImgContainerExpand_Click);
      // 
      // btnImgContainerCollapse
      // 
      this.btnImgContainerCollapse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnImgContainerCollapse.Image = ((System.Drawing.Image)(resources.GetObject("btnImgContainerCollapse.Image")));
      this.btnImgContainerCollapse.Location = new System.Drawing.Point(99, 24);
      this.btnImgContainerCollapse.Name = "btnImgContainerCollapse";
      this.btnImgContainerCollapse.Padding = new System.Windows.Forms.Padding(0, 0, 2, 1);
      this.btnImgContainerCollapse.Size = new System.Drawing.Size(23, 23);
      this.btnImgContainerCollapse.TabIndex = 27;
      this.btnImgContainerCollapse.UseVisualStyleBackColor = true;
      this.btnImgContainerCollapse.Click += new System.EventHandler(this.btnImgContainerCollapse_Click);
      // 
      // ConfirmDrawnChanges_Button
      // 
      this.ConfirmDrawnChanges_Button.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.ConfirmDrawnChanges_Button.Location = new System.Drawing.Point(228, 187);
      this.ConfirmDrawnChanges_Button.Name = "ConfirmDrawnChanges_Button";
      this.ConfirmDrawnChanges_Button.Size = new System.Drawing.Size(96, 23);
      this.ConfirmDrawnChanges_Button.TabIndex = 107;
      this.ConfirmDrawnChanges_Button.Text = "OK";
      this.ConfirmDrawnChanges_Button.UseVisualStyleBackColor = true;
      this.ConfirmDrawnChanges_Button.Click += new System.EventHandler(this.ConfirmDrawnChanges_Button_Click);
      // 
      // tabPageLayerMap
      // 
      this.tabPageLayerMap.Controls.Add(this.LayerMap_Renderer);
      this.tabPageLayerMap.Location = new System.Drawing.Point(4, 22);
      this.tabPageLayerMap.Name = "tabPageLayerMap";
      this.tabPageLayerMap.Padding = new System.Windows.Forms.Padding(3);
      this.tabPageLayerMap.Size = new System.Drawing.Size(295, 719);
      this.tabPageLayerMap.TabIndex = 1;
      this.tabPageLayerMap.Text = "Layer Map";
      this.tabPageLayerMap.UseVisualStyleBackColor = true;
      this.tabPageLayerMap.SizeChanged += new System.EventHandler(this.tabPageLayerMap_SizeChanged);
      // 
      // LayerMap_Renderer
      // 
      this.LayerMap_Renderer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.LayerMap_Renderer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.LayerMap_Renderer.Controls.Add(this.ExportLayerMapImage_Button);
      this.LayerMap_Renderer.Location = new System.Drawing.Point(6, 6);
      this.LayerMap_Renderer.Name = "LayerMap_Renderer";
      this.LayerMap_Renderer.NeedsActivation = Zennorio.View.Gui.NeedsActivationPolicy.Halt;
      this.LayerMap_Renderer.RenderInterval = 35;
      this.LayerMap_Renderer.Size = new System.Drawing.Size(371, 707);
      this.LayerMap_Renderer.Stage = null;
      this.LayerMap_Renderer.TabIndex = 1;
      // 
      // ExportLayerMapImage_Button
      // 
      this.ExportLayerMapImage_Button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.ExportLayerMapImage_Button.BackColor = System.Drawing.Color.White;
      this.ExportLayerMapImage_Button.FlatAppearance.BorderSize = 0;
      this.ExportLayerMapImage_Button.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.ExportLayerMapImage_Button.Image = ((System.Drawing.Image)(resources.GetObject("ExportLayerMapImage_Button.Image")));
      this.ExportLayerMapImage_Button.Location = new System.Drawing.Point(341, 3);
      this.ExportLayerMapImage_Button.Name = "ExportLayerMapImage_Button";
      this.ExportLayerMapImage_Button.Size = new System.Drawing.Size(25, 25);
      this.ExportLayerMapImage_Button.TabIndex = 24;
      this.ExportLayerMapImage_Button.TabStop = false;
      this.ExportLayerMapImage_Button.UseVisualStyleBackColor = false;
      // 
      // contextMenuStripBg
      // 
      this.contextMenuStripBg.AutoSize = false;
      this.contextMenuStripBg.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemBgNormal,
            this.toolStripMenuItemBgGray,
            this.toolStripMenuItemBgSepia});
      this.contextMenuStripBg.Name = "contextMenuStripBg";
      this.contextMenuStripBg.Size = new System.Drawing.Size(27, 61);
      // 
      // toolStripMenuItemBgNormal
      // 
      this.toolStripMenuItemBgNormal.AutoSize = false;
      this.toolStripMenuItemBgNormal.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripMenuItemBgNormal.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemBgNormal.Image")));
      this.toolStripMenuItemBgNormal.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.toolStripMenuItemBgNormal.Name = "toolStripMenuItemBgNormal";
      this.toolStripMenuItemBgNormal.Size = new System.Drawing.Size(26, 19);
      this.toolStripMenuItemBgNormal.Click += new System.EventHandler(this.toolStripMenuItemBgNormal_Click);
      // 
      // toolStripMenuItemBgGray
      // 
      this.toolStripMenuItemBgGray.AutoSize = false;
      this.toolStripMenuItemBgGray.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemBgGray.Image")));
      this.toolStripMenuItemBgGray.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.toolStripMenuItemBgGray.Name = "toolStripMenuItemBgGray";
      this.toolStripMenuItemBgGray.Size = new System.Drawing.Size(26, 19);
      this.toolStripMenuItemBgGray.Click += new System.EventHandler(this.toolStripMenuItemBgGray_Click);
      // 
      // toolStripMenuItemBgSepia
      // 
      this.toolStripMenuItemBgSepia.AutoSize = false;
      this.toolStripMenuItemBgSepia.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemBgSepia.Image")));
      this.toolStripMenuItemBgSepia.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.toolStripMenuItemBgSepia.Name = "toolStripMenuItemBgSepia";
      this.toolStripMenuItemBgSepia.Size = new System.Drawing.Size(26, 19);
      this.toolStripMenuItemBgSepia.Click += new System.EventHandler(this.toolStripMenuItemBgSepia_Click);
      // 
      // columnHeader2
      // 
      this.columnHeader2.Width = 0;
      // 
      // columnHeader3
      // 
      this.columnHeader3.Text = "Layer name";
      this.columnHeader3.Width = 100;
      // 
      // columnHeader4
      // 
      this.columnHeader4.Text = "Height";
      this.columnHeader4.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.columnHeader4.Width = 67;
      // 
      // columnHeader5
      // 
      this.columnHeader5.Text = "Confidence Level";
      this.columnHeader5.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.columnHeader5.Width = UnitNumericMinimumWidth;
      // 
      // columnHeader6
      // 
      this.columnHeader6.Text = "Decayed area";
      this.columnHeader6.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.columnHeader6.Width = UnitNumericMinimumWidth;
      // 
      // columnHeader7
      // 
      this.columnHeader7.Text = "Decayed area";
      this.columnHeader7.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.columnHeader7.Width = 87;
      // 
      // columnHeader8
      // 
      this.columnHeader8.Text = "Inertia";
      this.columnHeader8.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.columnHeader8.Width = 89;
      // 
      // columnHeader9
      // 
      this.columnHeader9.Text = "M";
      this.columnHeader9.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      // 
      // columnHeader10
      // 
      this.columnHeader10.Text = "Max stress";
      this.columnHeader10.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.columnHeader10.Width = UnitNumericMinimumWidth;
      // 
      // contextMenuStripVisibility
      // 
      this.contextMenuStripVisibility.AutoSize = false;
      this.contextMenuStripVisibility.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemCrownAreaVisibility,
            this.toolStripMenuItemRefLengthVisibility,
            this.toolStripMenuItemTiltAngleVisibility});
      this.contextMenuStripVisibility.Name = "contextMenuStripVisibility";
      this.contextMenuStripVisibility.Size = new System.Drawing.Size(26, 61);
      // 
      // toolStripMenuItemCrownAreaVisibility
      // 
      this.toolStripMenuItemCrownAreaVisibility.AutoSize = false;
      this.toolStripMenuItemCrownAreaVisibility.Checked = true;
      this.toolStripMenuItemCrownAreaVisibility.CheckOnClick = true;
      this.toolStripMenuItemCrownAreaVisibility.CheckState = System.Windows.Forms.CheckState.Checked;
      this.toolStripMenuItemCrownAreaVisibility.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemCrownAreaVisibility.Image")));
      this.toolStripMenuItemCrownAreaVisibility.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.toolStripMenuItemCrownAreaVisibility.Name = "toolStripMenuItemCrownAreaVisibility";
      this.toolStripMenuItemCrownAreaVisibility.Size = new System.Drawing.Size(25, 19);
      this.toolStripMenuItemCrownAreaVisibility.CheckedChanged += new System.EventHandler(this.toolStripMenuItemCrownAreaVisibility_CheckedChanged);
      // 
      // toolStripMenuItemRefLengthVisibility
      // 
      this.toolStripMenuItemRefLengthVisibility.AutoSize = false;
      this.toolStripMenuItemRefLengthVisibility.Checked = true;
      this.toolStripMenuItemRefLengthVisibility.CheckOnClick = true;
      this.toolStripMenuItemRefLengthVisibility.CheckState = System.Windows.Forms.CheckState.Checked;
      this.toolStripMenuItemRefLengthVisibility.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemRefLengthVisibility.Image")));
      this.toolStripMenuItemRefLengthVisibility.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.toolStripMenuItemRefLengthVisibility.Name = "toolStripMenuItemRefLengthVisibility";
      this.toolStripMenuItemRefLengthVisibility.Size = new System.Drawing.Size(25, 19);
      this.toolStripMenuItemRefLengthVisibility.CheckedChanged += new System.EventHandler(this.toolStripMenuItemRefLengthVisibility_CheckedChanged);
      // 
      // toolStripMenuItemTiltAngleVisibility
      // 
      this.toolStripMenuItemTiltAngleVisibility.AutoSize = false;
      this.toolStripMenuItemTiltAngleVisibility.Checked = true;
      this.toolStripMenuItemTiltAngleVisibility.CheckOnClick = true;
      this.toolStripMenuItemTiltAngleVisibility.CheckState = System.Windows.Forms.CheckState.Checked;
      this.toolStripMenuItemTiltAngleVisibility.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemTiltAngleVisibility.Image")));
      this.toolStripMenuItemTiltAngleVisibility.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.toolStripMenuItemTiltAngleVisibility.Name = "toolStripMenuItemTiltAngleVisibility";
      this.toolStripMenuItemTiltAngleVisibility.Size = new System.Drawing.Size(25, 19);
      this.toolStripMenuItemTiltAngleVisibility.CheckedChanged += new System.EventHandler(this.toolStripMenuItemTiltAngleVisibility_CheckedChanged);
      // 
      // contextMenuStripZoom
      // 
      this.contextMenuStripZoom.AutoSize = false;
      this.contextMenuStripZoom.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemZoomIn,
            this.toolStripMenuItemZoomOut,
            this.toolStripMenuItemZoomOrig,
            this.toolStripMenuItemZoomFit});
      this.contextMenuStripZoom.Name = "contextMenuStripBg";
      this.contextMenuStripZoom.Size = new System.Drawing.Size(27, UnitNumericMinimumWidth);
      // 
      // toolStripMenuItemZoomIn
      // 
      this.toolStripMenuItemZoomIn.AutoSize = false;
      this.toolStripMenuItemZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.toolStripMenuItemZoomIn.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemZoomIn.Image")));
      this.toolStripMenuItemZoomIn.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.toolStripMenuItemZoomIn.Name = "toolStripMenuItemZoomIn";
      this.toolStripMenuItemZoomIn.Size = new System.Drawing.Size(26, 19);
      this.toolStripMenuItemZoomIn.Click += new System.EventHandler(this.toolStripMenuItemZoomIn_Click);
      // 
      // toolStripMenuItemZoomOut
      // 
      this.toolStripMenuItemZoomOut.AutoSize = false;
      this.toolStripMenuItemZoomOut.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemZoomOut.Image")));
      this.toolStripMenuItemZoomOut.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.toolStripMenuItemZoomOut.Name = "toolStripMenuItemZoomOut";
      this.toolStripMenuItemZoomOut.Size = new System.Drawing.Size(26, 19);
      this.toolStripMenuItemZoomOut.Click += new System.EventHandler(this.toolStripMenuItemZoomOut_Click);
      // 
      // toolStripMenuItemZoomOrig
      // 
      this.toolStripMenuItemZoomOrig.AutoSize = false;
      this.toolStripMenuItemZoomOrig.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemZoomOrig.Image")));
      this.toolStripMenuItemZoomOrig.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.toolStripMenuItemZoomOrig.Name = "toolStripMenuItemZoomOrig";
      this.toolStripMenuItemZoomOrig.Size = new System.Drawing.Size(26, 19);
      this.toolStripMenuItemZoomOrig.Click += new System.EventHandler(this.toolStripMenuItemZoomOrig_Click);
      // 
      // toolStripMenuItemZoomFit
      // 
      this.toolStripMenuItemZoomFit.AutoSize = false;
      this.toolStripMenuItemZoomFit.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMenuItemZoomFit.Image")));
      this.toolStripMenuItemZoomFit.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
      this.toolStripMenuItemZoomFit.Name = "toolStripMenuItemZoomFit";
      this.toolStripMenuItemZoomFit.Size = new System.Drawing.Size(26, 19);
      this.toolStripMenuItemZoomFit.Click += new System.EventHandler(this.toolStripMenuItemZoomFit_Click);
      // 
      // ButtonToolTips
      // 
      this.ButtonToolTips.AutomaticDelay = 0;
      this.ButtonToolTips.UseAnimation = false;
      this.ButtonToolTips.UseFading = false;
      // 
      // ContextHelp_EditorRotateCCW
      // 
      this.ContextHelp_EditorRotateCCW.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_EditorRotateCCW.AutoSize = true;
      this.ContextHelp_EditorRotateCCW.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_EditorRotateCCW.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_EditorRotateCCW.HelpText = null;
      this.ContextHelp_EditorRotateCCW.HelpTitle = null;
      this.ContextHelp_EditorRotateCCW.Location = new System.Drawing.Point(31, 7);
      this.ContextHelp_EditorRotateCCW.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
      this.ContextHelp_EditorRotateCCW.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_EditorRotateCCW.Name = "ContextHelp_EditorRotateCCW";
      this.ContextHelp_EditorRotateCCW.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_EditorRotateCCW.TabIndex = 57;
      this.ContextHelp_EditorRotateCCW.TabStop = false;
      // 
      // ContextHelp_EditorRotateCW
      // 
      this.ContextHelp_EditorRotateCW.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ContextHelp_EditorRotateCW.AutoSize = true;
      this.ContextHelp_EditorRotateCW.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ContextHelp_EditorRotateCW.BackColor = System.Drawing.Color.Red;
      this.ContextHelp_EditorRotateCW.HelpText = null;
      this.ContextHelp_EditorRotateCW.HelpTitle = null;
      this.ContextHelp_EditorRotateCW.Location = new System.Drawing.Point(31, 37);
      this.ContextHelp_EditorRotateCW.Margin = new System.Windows.Forms.Padding(0, 0, 3, 11);
      this.ContextHelp_EditorRotateCW.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
      this.ContextHelp_EditorRotateCW.Name = "ContextHelp_EditorRotateCW";
      this.ContextHelp_EditorRotateCW.Size = new System.Drawing.Size(16, 16);
      this.ContextHelp_EditorRotateCW.TabIndex = 58;
      this.ContextHelp_EditorRotateCW.TabStop = false;
      // 
      // EvaluationPanel
      // 
      this.Controls.Add(this.Splitter);
      this.Name = "EvaluationPanel";
      this.Size = new System.Drawing.Size(655, 750);
      this.Load += new System.EventHandler(this.EvaluationPanel_Load);
      this.SizeChanged += new System.EventHandler(this.EvaluationPanel_SizeChanged);
      this.Splitter.Panel1.ResumeLayout(false);
      this.Splitter.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.Splitter)).EndInit();
      this.Splitter.ResumeLayout(false);
      this.TableLayoutPanel_LeftSide.ResumeLayout(false);
      this.TableLayoutPanel_LeftSide.PerformLayout();
      this.panelTreeControls.ResumeLayout(false);
      this.panelTreeControls.PerformLayout();
      this.LeftSideControls_TableLayoutPanel.ResumeLayout(false);
      this.LeftSideControls_TableLayoutPanel.PerformLayout();
      this.smallLeftSideButtonsTableLayoutPanel.ResumeLayout(false);
      this.smallLeftSideButtonsTableLayoutPanel.PerformLayout();
      this.tiltAngleDisplayTableLayoutPanel.ResumeLayout(false);
      this.selectedLayerDetailsTableLayoutPanel.ResumeLayout(false);
      this.selectedLayerDetailsTableLayoutPanel.PerformLayout();
      this.tabControl.ResumeLayout(false);
      this.tabPageImgEditor.ResumeLayout(false);
      this.gBoxEditor.ResumeLayout(false);
      this.pictureBoxPanel.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
      this.panelEditorControls.ResumeLayout(false);
      this.EditorImageControls_RightSide_TableLayoutPanel.ResumeLayout(false);
      this.EditorImageControls_RightSide_TableLayoutPanel.PerformLayout();
      this.DrawControls_RightSide_TableLayoutPanel.ResumeLayout(false);
      this.DrawControls_RightSide_TableLayoutPanel.PerformLayout();
      this.gBoxImageContainer.ResumeLayout(false);
      this.tabPageLayerMap.ResumeLayout(false);
      this.LayerMap_Renderer.ResumeLayout(false);
      this.contextMenuStripBg.ResumeLayout(false);
      this.contextMenuStripVisibility.ResumeLayout(false);
      this.contextMenuStripZoom.ResumeLayout(false);
      this.ResumeLayout(false);

    }
  }
}
