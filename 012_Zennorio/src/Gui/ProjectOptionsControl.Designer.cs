namespace Zennorio.Gui
{
    partial class ProjectOptionsControl
    {
        private global::System.ComponentModel.IContainer components;

        private global::System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private global::System.Windows.Forms.GroupBox MeasurementParameters_GroupBox;
        private System.Windows.Forms.GroupBox SensorType_GroupBox;
        private global::System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private global::System.Windows.Forms.Label RelTimeError_Label;
        private global::System.Windows.Forms.Label AutoFilterLimit_Label;
        private global::System.Windows.Forms.Label MinGoodRowCount_Label;
        private global::System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
        private global::System.Windows.Forms.Label AutoFilterLimit_Unit_Label;
        private global::System.Windows.Forms.TableLayoutPanel tableLayoutPanel6;
        private global::System.Windows.Forms.Label RelTimeError_Unit_Label;
        private global::System.Windows.Forms.TableLayoutPanel SensorType_TableLayoutPanel;
        private global::System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private global::System.Windows.Forms.RadioButton Normal_RadioButton;
        private global::System.Windows.Forms.RadioButton Long_RadioButton;
        private global::System.Windows.Forms.RadioButton Concrete_RadioButton;
        private global::System.Windows.Forms.RadioButton Custom_RadioButton;
        private global::System.Windows.Forms.Label MinT0_Label;
        private global::System.Windows.Forms.Label MaxT0_Label;
        private global::System.Windows.Forms.Label MaxVelocity_Label;
        private global::System.Windows.Forms.Label MinT0Value_Label;
        private global::System.Windows.Forms.Label MaxT0Value_Label;
        private global::System.Windows.Forms.Label MaxVelocityValue_Label;
        private global::System.Windows.Forms.TableLayoutPanel MinT0_TableLayoutPanel;
        private global::System.Windows.Forms.Label MinT0_Unit_Label;
        private global::System.Windows.Forms.TableLayoutPanel MaxT0_TableLayoutPanel;
        private global::System.Windows.Forms.Label MaxT0_Unit_Label;
        private MeasurementUnitNumeric MaxVelocity_MeasurementUnitNumeric;
        private ContextHelpControl RelTimeError_ContextHelp;
        private ContextHelpControl AutoFilterLimit_ContextHelp;
        private ContextHelpControl MinGoodRowCount_ContextHelp;
        private ContextHelpControl MaxVelocity_ContextHelp;
        private ContextHelpControl MinT0_ContextHelp;
        private ContextHelpControl MaxT0_ContextHelp;
        private WinForms.Utils.ZennorioNumericUpDown MaxT0_NumericUpDown;
        private WinForms.Utils.ZennorioNumericUpDown MinT0_NumericUpDown;
        private WinForms.Utils.ZennorioNumericUpDown AutoFilterLimit_NumericUpDown;
        private WinForms.Utils.ZennorioNumericUpDown RelTimeError_NumericUpDown;
        private WinForms.Utils.ZennorioNumericUpDown MinGoodRowCount_NumericUpDown;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseTranslations();

                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.MeasurementParameters_GroupBox = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.RelTimeError_ContextHelp = new Zennorio.Gui.ContextHelpControl();
            this.RelTimeError_Label = new System.Windows.Forms.Label();
            this.MinGoodRowCount_Label = new System.Windows.Forms.Label();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.AutoFilterLimit_Unit_Label = new System.Windows.Forms.Label();
            this.AutoFilterLimit_NumericUpDown = new Zennorio.WinForms.Utils.ZennorioNumericUpDown();
            this.AutoFilterLimit_Label = new System.Windows.Forms.Label();
            this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
            this.RelTimeError_Unit_Label = new System.Windows.Forms.Label();
            this.RelTimeError_NumericUpDown = new Zennorio.WinForms.Utils.ZennorioNumericUpDown();
            this.AutoFilterLimit_ContextHelp = new Zennorio.Gui.ContextHelpControl();
            this.MinGoodRowCount_ContextHelp = new Zennorio.Gui.ContextHelpControl();
            this.MinGoodRowCount_NumericUpDown = new Zennorio.WinForms.Utils.ZennorioNumericUpDown();
            this.SensorType_GroupBox = new System.Windows.Forms.GroupBox();
            this.SensorType_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.MaxVelocity_MeasurementUnitNumeric = new Zennorio.Gui.MeasurementUnitNumeric();
            this.MaxT0_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.MaxT0_Unit_Label = new System.Windows.Forms.Label();
            this.MaxT0_NumericUpDown = new Zennorio.WinForms.Utils.ZennorioNumericUpDown();
            this.MinT0_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.MinT0_Unit_Label = new System.Windows.Forms.Label();
            this.MinT0_NumericUpDown = new Zennorio.WinForms.Utils.ZennorioNumericUpDown();
            this.MaxVelocityValue_Label = new System.Windows.Forms.Label();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.Normal_RadioButton = new System.Windows.Forms.RadioButton();
            this.Long_RadioButton = new System.Windows.Forms.RadioButton();
            this.Concrete_RadioButton = new System.Windows.Forms.RadioButton();
            this.Custom_RadioButton = new System.Windows.Forms.RadioButton();
            this.MinT0_Label = new System.Windows.Forms.Label();
            this.MaxT0_Label = new System.Windows.Forms.Label();
            this.MaxVelocity_Label = new System.Windows.Forms.Label();
            this.MinT0Value_Label = new System.Windows.Forms.Label();
            this.MaxT0Value_Label = new System.Windows.Forms.Label();
            this.MaxVelocity_ContextHelp = new Zennorio.Gui.ContextHelpControl();
            this.MinT0_ContextHelp = new Zennorio.Gui.ContextHelpControl();
            this.MaxT0_ContextHelp = new Zennorio.Gui.ContextHelpControl();
            this.tableLayoutPanel1.SuspendLayout();
            this.MeasurementParameters_GroupBox.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.tableLayoutPanel6.SuspendLayout();
            this.SensorType_GroupBox.SuspendLayout();
            this.SensorType_TableLayoutPanel.SuspendLayout();
            this.MaxT0_TableLayoutPanel.SuspendLayout();
            this.MinT0_TableLayoutPanel.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100.0F));
            this.tableLayoutPanel1.Controls.Add(this.MeasurementParameters_GroupBox, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.SensorType_GroupBox, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(304, 243);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // MeasurementParameters_GroupBox
            // 
            this.MeasurementParameters_GroupBox.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.MeasurementParameters_GroupBox.Controls.Add(this.tableLayoutPanel3);
            this.MeasurementParameters_GroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MeasurementParameters_GroupBox.Location = new System.Drawing.Point(3, 3);
            this.MeasurementParameters_GroupBox.Name = "MeasurementParameters_GroupBox";
            this.MeasurementParameters_GroupBox.Size = new System.Drawing.Size(298, 97);
            this.MeasurementParameters_GroupBox.TabIndex = 0;
            this.MeasurementParameters_GroupBox.TabStop = false;
            this.MeasurementParameters_GroupBox.Text = "Measurement parameters:";
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.AutoSize = true;
            this.tableLayoutPanel3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel3.ColumnCount = 3;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100.0F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel3.Controls.Add(this.RelTimeError_ContextHelp, 2, 2);
            this.tableLayoutPanel3.Controls.Add(this.RelTimeError_Label, 0, 2);
            this.tableLayoutPanel3.Controls.Add(this.MinGoodRowCount_Label, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel5, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.AutoFilterLimit_Label, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel6, 1, 2);
            this.tableLayoutPanel3.Controls.Add(this.AutoFilterLimit_ContextHelp, 2, 0);
            this.tableLayoutPanel3.Controls.Add(this.MinGoodRowCount_ContextHelp, 2, 1);
            this.tableLayoutPanel3.Controls.Add(this.MinGoodRowCount_NumericUpDown, 1, 1);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 3;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(292, 78);
            this.tableLayoutPanel3.TabIndex = 0;
            // 
            // RelTimeError_ContextHelp
            // 
            this.RelTimeError_ContextHelp.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.RelTimeError_ContextHelp.AutoSize = true;
            this.RelTimeError_ContextHelp.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.RelTimeError_ContextHelp.BackColor = System.Drawing.Color.Red;
            this.RelTimeError_ContextHelp.HelpText = "";
            this.RelTimeError_ContextHelp.HelpTitle = "";
            this.RelTimeError_ContextHelp.Location = new System.Drawing.Point(273, 57);
            this.RelTimeError_ContextHelp.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
            this.RelTimeError_ContextHelp.Name = "RelTimeError_ContextHelp";
            this.RelTimeError_ContextHelp.Size = new System.Drawing.Size(16, 16);
            this.RelTimeError_ContextHelp.TabIndex = 7;
            this.RelTimeError_ContextHelp.TabStop = false;
            // 
            // RelTimeError_Label
            // 
            this.RelTimeError_Label.AutoSize = true;
            this.RelTimeError_Label.Location = new System.Drawing.Point(3, 59);
            this.RelTimeError_Label.Margin = new System.Windows.Forms.Padding(3, 7, 3, 0);
            this.RelTimeError_Label.Name = "RelTimeError_Label";
            this.RelTimeError_Label.Size = new System.Drawing.Size(121, 13);
            this.RelTimeError_Label.TabIndex = 5;
            this.RelTimeError_Label.Text = "Rel. time error threshold:";
            // 
            // MinGoodRowCount_Label
            // 
            this.MinGoodRowCount_Label.AutoSize = true;
            this.MinGoodRowCount_Label.Location = new System.Drawing.Point(3, 33);
            this.MinGoodRowCount_Label.Margin = new System.Windows.Forms.Padding(3, 7, 3, 0);
            this.MinGoodRowCount_Label.Name = "MinGoodRowCount_Label";
            this.MinGoodRowCount_Label.Size = new System.Drawing.Size(107, 13);
            this.MinGoodRowCount_Label.TabIndex = 4;
            this.MinGoodRowCount_Label.Text = "Min. good row count:";
            // 
            // tableLayoutPanel5
            // 
            this.tableLayoutPanel5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel5.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel5.ColumnCount = 2;
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100.0F));
            this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel5.Controls.Add(this.AutoFilterLimit_Unit_Label, 1, 0);
            this.tableLayoutPanel5.Controls.Add(this.AutoFilterLimit_NumericUpDown, 0, 0);
            this.tableLayoutPanel5.Location = new System.Drawing.Point(127, 0);
            this.tableLayoutPanel5.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            this.tableLayoutPanel5.RowCount = 1;
            this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel5.Size = new System.Drawing.Size(143, 26);
            this.tableLayoutPanel5.TabIndex = 0;
            // 
            // AutoFilterLimit_Unit_Label
            // 
            this.AutoFilterLimit_Unit_Label.AutoSize = true;
            this.AutoFilterLimit_Unit_Label.Location = new System.Drawing.Point(122, 7);
            this.AutoFilterLimit_Unit_Label.Margin = new System.Windows.Forms.Padding(3, 7, 3, 0);
            this.AutoFilterLimit_Unit_Label.Name = "AutoFilterLimit_Unit_Label";
            this.AutoFilterLimit_Unit_Label.Size = new System.Drawing.Size(18, 13);
            this.AutoFilterLimit_Unit_Label.TabIndex = 1;
            this.AutoFilterLimit_Unit_Label.Text = "μs";
            // 
            // AutoFilterLimit_NumericUpDown
            // 
            this.AutoFilterLimit_NumericUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.AutoFilterLimit_NumericUpDown.ButtonsOnRightSide = false;
            this.AutoFilterLimit_NumericUpDown.Location = new System.Drawing.Point(3, 3);
            this.AutoFilterLimit_NumericUpDown.MaxDecimalPlaces = 0;
            this.AutoFilterLimit_NumericUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.AutoFilterLimit_NumericUpDown.Name = "AutoFilterLimit_NumericUpDown";
            this.AutoFilterLimit_NumericUpDown.Size = new System.Drawing.Size(113, 20);
            this.AutoFilterLimit_NumericUpDown.TabIndex = 0;
            this.AutoFilterLimit_NumericUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.AutoFilterLimit_ContextHelp.Anchor = System.Windows.Forms.AnchorStyles.Right;
            // 
            // AutoFilterLimit_Label
            // 
            this.AutoFilterLimit_Label.AutoSize = true;
            this.AutoFilterLimit_Label.Location = new System.Drawing.Point(3, 7);
            this.AutoFilterLimit_Label.Margin = new System.Windows.Forms.Padding(3, 7, 3, 0);
            this.AutoFilterLimit_Label.Name = "AutoFilterLimit_Label";
            this.AutoFilterLimit_Label.Size = new System.Drawing.Size(74, 13);
            this.AutoFilterLimit_Label.TabIndex = 3;
            this.AutoFilterLimit_Label.Text = "Auto filter limit:";
            // 
            // tableLayoutPanel6
            // 
            this.tableLayoutPanel6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel6.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel6.ColumnCount = 2;
            this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100.0F));
            this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel6.Controls.Add(this.RelTimeError_Unit_Label, 1, 0);
            this.tableLayoutPanel6.Controls.Add(this.RelTimeError_NumericUpDown, 0, 0);
            this.tableLayoutPanel6.Location = new System.Drawing.Point(127, 52);
            this.tableLayoutPanel6.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel6.Name = "tableLayoutPanel6";
            this.tableLayoutPanel6.RowCount = 1;
            this.tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel6.Size = new System.Drawing.Size(143, 26);
            this.tableLayoutPanel6.TabIndex = 2;
            // 
            // RelTimeError_Unit_Label
            // 
            this.RelTimeError_Unit_Label.AutoSize = true;
            this.RelTimeError_Unit_Label.Location = new System.Drawing.Point(125, 7);
            this.RelTimeError_Unit_Label.Margin = new System.Windows.Forms.Padding(3, 7, 3, 0);
            this.RelTimeError_Unit_Label.Name = "RelTimeError_Unit_Label";
            this.RelTimeError_Unit_Label.Size = new System.Drawing.Size(15, 13);
            this.RelTimeError_Unit_Label.TabIndex = 1;
            this.RelTimeError_Unit_Label.Text = "%";
            // 
            // RelTimeError_NumericUpDown
            // 
            this.RelTimeError_NumericUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.RelTimeError_NumericUpDown.ButtonsOnRightSide = false;
            this.RelTimeError_NumericUpDown.Location = new System.Drawing.Point(3, 3);
            this.RelTimeError_NumericUpDown.MaxDecimalPlaces = 0;
            this.RelTimeError_NumericUpDown.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.RelTimeError_NumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.RelTimeError_NumericUpDown.Name = "RelTimeError_NumericUpDown";
            this.RelTimeError_NumericUpDown.Size = new System.Drawing.Size(116, 20);
            this.RelTimeError_NumericUpDown.TabIndex = 0;
            this.RelTimeError_NumericUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.RelTimeError_NumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.AutoFilterLimit_ContextHelp.AutoSize = true;
            this.AutoFilterLimit_ContextHelp.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.AutoFilterLimit_ContextHelp.BackColor = System.Drawing.Color.Red;
            this.AutoFilterLimit_ContextHelp.HelpText = "";
            this.AutoFilterLimit_ContextHelp.HelpTitle = "";
            this.AutoFilterLimit_ContextHelp.Location = new System.Drawing.Point(273, 5);
            this.AutoFilterLimit_ContextHelp.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
            this.AutoFilterLimit_ContextHelp.Name = "AutoFilterLimit_ContextHelp";
            this.AutoFilterLimit_ContextHelp.Size = new System.Drawing.Size(16, 16);
            this.AutoFilterLimit_ContextHelp.TabIndex = 25;
            this.AutoFilterLimit_ContextHelp.TabStop = false;
            this.MinGoodRowCount_ContextHelp.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.MinGoodRowCount_ContextHelp.AutoSize = true;
            this.MinGoodRowCount_ContextHelp.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.MinGoodRowCount_ContextHelp.BackColor = System.Drawing.Color.Red;
            this.MinGoodRowCount_ContextHelp.HelpText = "";
            this.MinGoodRowCount_ContextHelp.HelpTitle = "";
            this.MinGoodRowCount_ContextHelp.Location = new System.Drawing.Point(273, 31);
            this.MinGoodRowCount_ContextHelp.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
            this.MinGoodRowCount_ContextHelp.Name = "MinGoodRowCount_ContextHelp";
            this.MinGoodRowCount_ContextHelp.Size = new System.Drawing.Size(16, 16);
            this.MinGoodRowCount_ContextHelp.TabIndex = 6;
            this.MinGoodRowCount_ContextHelp.TabStop = false;
            // 
            // MinGoodRowCount_NumericUpDown
            // 
            this.MinGoodRowCount_NumericUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MinGoodRowCount_NumericUpDown.ButtonsOnRightSide = false;
            this.MinGoodRowCount_NumericUpDown.Location = new System.Drawing.Point(130, 29);
            this.MinGoodRowCount_NumericUpDown.MaxDecimalPlaces = 0;
            this.MinGoodRowCount_NumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.MinGoodRowCount_NumericUpDown.Name = "MinGoodRowCount_NumericUpDown";
            this.MinGoodRowCount_NumericUpDown.Size = new System.Drawing.Size(137, 20);
            this.MinGoodRowCount_NumericUpDown.TabIndex = 1;
            this.MinGoodRowCount_NumericUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.MinGoodRowCount_NumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // SensorType_GroupBox
            // 
            this.SensorType_GroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.SensorType_GroupBox.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.SensorType_GroupBox.Controls.Add(this.SensorType_TableLayoutPanel);
            this.SensorType_GroupBox.Location = new System.Drawing.Point(3, 106);
            this.SensorType_GroupBox.Name = "SensorType_GroupBox";
            this.SensorType_GroupBox.Size = new System.Drawing.Size(298, 133);
            this.SensorType_GroupBox.TabIndex = 1;
            this.SensorType_GroupBox.TabStop = false;
            this.SensorType_GroupBox.Text = "Sensor type:";
            // 
            // SensorType_TableLayoutPanel
            // 
            this.SensorType_TableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.SensorType_TableLayoutPanel.AutoSize = true;
            this.SensorType_TableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.SensorType_TableLayoutPanel.ColumnCount = 4;
            this.SensorType_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.SensorType_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.SensorType_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.SensorType_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.SensorType_TableLayoutPanel.Controls.Add(this.MaxVelocity_MeasurementUnitNumeric, 2, 3);
            this.SensorType_TableLayoutPanel.Controls.Add(this.MaxT0_TableLayoutPanel, 2, 2);
            this.SensorType_TableLayoutPanel.Controls.Add(this.MinT0_TableLayoutPanel, 2, 1);
            this.SensorType_TableLayoutPanel.Controls.Add(this.MaxVelocityValue_Label, 1, 3);
            this.SensorType_TableLayoutPanel.Controls.Add(this.flowLayoutPanel1, 0, 0);
            this.SensorType_TableLayoutPanel.Controls.Add(this.MinT0_Label, 0, 1);
            this.SensorType_TableLayoutPanel.Controls.Add(this.MaxT0_Label, 0, 2);
            this.SensorType_TableLayoutPanel.Controls.Add(this.MaxVelocity_Label, 0, 3);
            this.SensorType_TableLayoutPanel.Controls.Add(this.MinT0Value_Label, 1, 1);
            this.SensorType_TableLayoutPanel.Controls.Add(this.MaxT0Value_Label, 1, 2);
            this.SensorType_TableLayoutPanel.Controls.Add(this.MaxVelocity_ContextHelp, 3, 3);
            this.SensorType_TableLayoutPanel.Controls.Add(this.MinT0_ContextHelp, 3, 1);
            this.SensorType_TableLayoutPanel.Controls.Add(this.MaxT0_ContextHelp, 3, 2);
            this.SensorType_TableLayoutPanel.Location = new System.Drawing.Point(3, 16);
            this.SensorType_TableLayoutPanel.Name = "SensorType_TableLayoutPanel";
            this.SensorType_TableLayoutPanel.RowCount = 4;
            this.SensorType_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.SensorType_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.SensorType_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.SensorType_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.SensorType_TableLayoutPanel.Size = new System.Drawing.Size(291, 118);
            this.SensorType_TableLayoutPanel.TabIndex = 0;
            // 
            // MaxVelocity_MeasurementUnitNumeric
            // 
            this.MaxVelocity_MeasurementUnitNumeric.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MaxVelocity_MeasurementUnitNumeric.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.MaxVelocity_MeasurementUnitNumeric.Location = new System.Drawing.Point(187, 93);
            this.MaxVelocity_MeasurementUnitNumeric.Margin = new System.Windows.Forms.Padding(3, 3, 0, 0);
            this.MaxVelocity_MeasurementUnitNumeric.MaximumInSI = 9999D;
            this.MaxVelocity_MeasurementUnitNumeric.MinimumInSI = 1D;
            this.MaxVelocity_MeasurementUnitNumeric.Name = "MaxVelocity_MeasurementUnitNumeric";
            this.MaxVelocity_MeasurementUnitNumeric.NumericSize = new System.Drawing.Size(57, 21);
            this.MaxVelocity_MeasurementUnitNumeric.Size = new System.Drawing.Size(82, 21);
            this.MaxVelocity_MeasurementUnitNumeric.TabIndex = 3;
            // 
            // MaxT0_TableLayoutPanel
            // 
            this.MaxT0_TableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MaxT0_TableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.MaxT0_TableLayoutPanel.ColumnCount = 2;
            this.MaxT0_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100.0F));
            this.MaxT0_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.MaxT0_TableLayoutPanel.Controls.Add(this.MaxT0_Unit_Label, 1, 0);
            this.MaxT0_TableLayoutPanel.Controls.Add(this.MaxT0_NumericUpDown, 0, 0);
            this.MaxT0_TableLayoutPanel.Location = new System.Drawing.Point(184, 62);
            this.MaxT0_TableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.MaxT0_TableLayoutPanel.Name = "MaxT0_TableLayoutPanel";
            this.MaxT0_TableLayoutPanel.RowCount = 1;
            this.MaxT0_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.MaxT0_TableLayoutPanel.Size = new System.Drawing.Size(85, 26);
            this.MaxT0_TableLayoutPanel.TabIndex = 2;
            // 
            // MaxT0_Unit_Label
            // 
            this.MaxT0_Unit_Label.AutoSize = true;
            this.MaxT0_Unit_Label.Location = new System.Drawing.Point(64, 7);
            this.MaxT0_Unit_Label.Margin = new System.Windows.Forms.Padding(3, 7, 3, 0);
            this.MaxT0_Unit_Label.Name = "MaxT0_Unit_Label";
            this.MaxT0_Unit_Label.Size = new System.Drawing.Size(18, 13);
            this.MaxT0_Unit_Label.TabIndex = 1;
            this.MaxT0_Unit_Label.Text = "μs";
            // 
            // MaxT0_NumericUpDown
            // 
            this.MaxT0_NumericUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.MaxT0_NumericUpDown.ButtonsOnRightSide = false;
            this.MaxT0_NumericUpDown.Location = new System.Drawing.Point(3, 3);
            this.MaxT0_NumericUpDown.MaxDecimalPlaces = 0;
            this.MaxT0_NumericUpDown.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.MaxT0_NumericUpDown.MinimumSize = new System.Drawing.Size(57, 0);
            this.MaxT0_NumericUpDown.Name = "MaxT0_NumericUpDown";
            this.MaxT0_NumericUpDown.Size = new System.Drawing.Size(57, 20);
            this.MaxT0_NumericUpDown.TabIndex = 0;
            this.MaxT0_NumericUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // MinT0_TableLayoutPanel
            // 
            this.MinT0_TableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MinT0_TableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.MinT0_TableLayoutPanel.ColumnCount = 2;
            this.MinT0_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100.0F));
            this.MinT0_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.MinT0_TableLayoutPanel.Controls.Add(this.MinT0_Unit_Label, 1, 0);
            this.MinT0_TableLayoutPanel.Controls.Add(this.MinT0_NumericUpDown, 0, 0);
            this.MinT0_TableLayoutPanel.Location = new System.Drawing.Point(184, 34);
            this.MinT0_TableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.MinT0_TableLayoutPanel.Name = "MinT0_TableLayoutPanel";
            this.MinT0_TableLayoutPanel.RowCount = 1;
            this.MinT0_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.MinT0_TableLayoutPanel.Size = new System.Drawing.Size(85, 26);
            this.MinT0_TableLayoutPanel.TabIndex = 1;
            // 
            // MinT0_Unit_Label
            // 
            this.MinT0_Unit_Label.AutoSize = true;
            this.MinT0_Unit_Label.Location = new System.Drawing.Point(64, 7);
            this.MinT0_Unit_Label.Margin = new System.Windows.Forms.Padding(3, 7, 3, 0);
            this.MinT0_Unit_Label.Name = "MinT0_Unit_Label";
            this.MinT0_Unit_Label.Size = new System.Drawing.Size(18, 13);
            this.MinT0_Unit_Label.TabIndex = 1;
            this.MinT0_Unit_Label.Text = "μs";
            // 
            // MinT0_NumericUpDown
            // 
            this.MinT0_NumericUpDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.MinT0_NumericUpDown.ButtonsOnRightSide = false;
            this.MinT0_NumericUpDown.Location = new System.Drawing.Point(3, 3);
            this.MinT0_NumericUpDown.MaxDecimalPlaces = 0;
            this.MinT0_NumericUpDown.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.MinT0_NumericUpDown.MinimumSize = new System.Drawing.Size(57, 0);
            this.MinT0_NumericUpDown.Name = "MinT0_NumericUpDown";
            this.MinT0_NumericUpDown.Size = new System.Drawing.Size(57, 20);
            this.MinT0_NumericUpDown.TabIndex = 0;
            this.MinT0_NumericUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // MaxVelocityValue_Label
            // 
            this.MaxVelocityValue_Label.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.MaxVelocityValue_Label.AutoSize = true;
            this.MaxVelocityValue_Label.Location = new System.Drawing.Point(129, 97);
            this.MaxVelocityValue_Label.Margin = new System.Windows.Forms.Padding(3, 7, 3, 8);
            this.MaxVelocityValue_Label.Name = "MaxVelocityValue_Label";
            this.MaxVelocityValue_Label.Size = new System.Drawing.Size(52, 13);
            this.MaxVelocityValue_Label.TabIndex = 9;
            this.MaxVelocityValue_Label.Text = "3000 m/s";
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.SensorType_TableLayoutPanel.SetColumnSpan(this.flowLayoutPanel1, 4);
            this.flowLayoutPanel1.Controls.Add(this.Normal_RadioButton);
            this.flowLayoutPanel1.Controls.Add(this.Long_RadioButton);
            this.flowLayoutPanel1.Controls.Add(this.Concrete_RadioButton);
            this.flowLayoutPanel1.Controls.Add(this.Custom_RadioButton);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 3);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0, 3, 3, 8);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(288, 23);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // Normal_RadioButton
            // 
            this.Normal_RadioButton.AutoSize = true;
            this.Normal_RadioButton.Checked = true;
            this.Normal_RadioButton.Location = new System.Drawing.Point(6, 3);
            this.Normal_RadioButton.Margin = new System.Windows.Forms.Padding(6, 3, 6, 3);
            this.Normal_RadioButton.Name = "Normal_RadioButton";
            this.Normal_RadioButton.Size = new System.Drawing.Size(58, 17);
            this.Normal_RadioButton.TabIndex = 0;
            this.Normal_RadioButton.TabStop = true;
            this.Normal_RadioButton.Text = "Normal";
            this.Normal_RadioButton.UseVisualStyleBackColor = true;
            // 
            // Long_RadioButton
            // 
            this.Long_RadioButton.AutoSize = true;
            this.Long_RadioButton.Location = new System.Drawing.Point(76, 3);
            this.Long_RadioButton.Margin = new System.Windows.Forms.Padding(6, 3, 6, 3);
            this.Long_RadioButton.Name = "Long_RadioButton";
            this.Long_RadioButton.Size = new System.Drawing.Size(49, 17);
            this.Long_RadioButton.TabIndex = 1;
            this.Long_RadioButton.Text = "Long";
            this.Long_RadioButton.UseVisualStyleBackColor = true;
            // 
            // Concrete_RadioButton
            // 
            this.Concrete_RadioButton.AutoSize = true;
            this.Concrete_RadioButton.Location = new System.Drawing.Point(137, 3);
            this.Concrete_RadioButton.Margin = new System.Windows.Forms.Padding(6, 3, 6, 3);
            this.Concrete_RadioButton.Name = "Concrete_RadioButton";
            this.Concrete_RadioButton.Size = new System.Drawing.Size(68, 17);
            this.Concrete_RadioButton.TabIndex = 2;
            this.Concrete_RadioButton.Text = "Concrete";
            this.Concrete_RadioButton.UseVisualStyleBackColor = true;
            // 
            // Custom_RadioButton
            // 
            this.Custom_RadioButton.AutoSize = true;
            this.Custom_RadioButton.Location = new System.Drawing.Point(217, 3);
            this.Custom_RadioButton.Margin = new System.Windows.Forms.Padding(6, 3, 6, 3);
            this.Custom_RadioButton.Name = "Custom_RadioButton";
            this.Custom_RadioButton.Size = new System.Drawing.Size(60, 17);
            this.Custom_RadioButton.TabIndex = 3;
            this.Custom_RadioButton.Text = "Custom";
            this.Custom_RadioButton.UseVisualStyleBackColor = true;
            // 
            // MinT0_Label
            // 
            this.MinT0_Label.AutoSize = true;
            this.MinT0_Label.Location = new System.Drawing.Point(3, 41);
            this.MinT0_Label.Margin = new System.Windows.Forms.Padding(3, 7, 3, 0);
            this.MinT0_Label.Name = "MinT0_Label";
            this.MinT0_Label.Size = new System.Drawing.Size(67, 13);
            this.MinT0_Label.TabIndex = 4;
            this.MinT0_Label.Text = "Minimum T0:";
            // 
            // MaxT0_Label
            // 
            this.MaxT0_Label.AutoSize = true;
            this.MaxT0_Label.Location = new System.Drawing.Point(3, 69);
            this.MaxT0_Label.Margin = new System.Windows.Forms.Padding(3, 7, 3, 0);
            this.MaxT0_Label.Name = "MaxT0_Label";
            this.MaxT0_Label.Size = new System.Drawing.Size(70, 13);
            this.MaxT0_Label.TabIndex = 5;
            this.MaxT0_Label.Text = "Maximum T0:";
            // 
            // MaxVelocity_Label
            // 
            this.MaxVelocity_Label.AutoSize = true;
            this.MaxVelocity_Label.Location = new System.Drawing.Point(3, 97);
            this.MaxVelocity_Label.Margin = new System.Windows.Forms.Padding(3, 7, 3, 0);
            this.MaxVelocity_Label.Name = "MaxVelocity_Label";
            this.MaxVelocity_Label.Size = new System.Drawing.Size(93, 13);
            this.MaxVelocity_Label.TabIndex = 6;
            this.MaxVelocity_Label.Text = "Maximum velocity:";
            // 
            // MinT0Value_Label
            // 
            this.MinT0Value_Label.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.MinT0Value_Label.AutoSize = true;
            this.MinT0Value_Label.Location = new System.Drawing.Point(148, 41);
            this.MinT0Value_Label.Margin = new System.Windows.Forms.Padding(3, 7, 3, 8);
            this.MinT0Value_Label.Name = "MinT0Value_Label";
            this.MinT0Value_Label.Size = new System.Drawing.Size(33, 13);
            this.MinT0Value_Label.TabIndex = 7;
            this.MinT0Value_Label.Text = "20 μs";
            // 
            // MaxT0Value_Label
            // 
            this.MaxT0Value_Label.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.MaxT0Value_Label.AutoSize = true;
            this.MaxT0Value_Label.Location = new System.Drawing.Point(148, 69);
            this.MaxT0Value_Label.Margin = new System.Windows.Forms.Padding(3, 7, 3, 8);
            this.MaxT0Value_Label.Name = "MaxT0Value_Label";
            this.MaxT0Value_Label.Size = new System.Drawing.Size(33, 13);
            this.MaxT0Value_Label.TabIndex = 8;
            this.MaxT0Value_Label.Text = "35 μs";
            // 
            // MaxVelocity_ContextHelp
            // 
            this.MaxVelocity_ContextHelp.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.MaxVelocity_ContextHelp.AutoSize = true;
            this.MaxVelocity_ContextHelp.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.MaxVelocity_ContextHelp.BackColor = System.Drawing.Color.Red;
            this.MaxVelocity_ContextHelp.HelpText = "";
            this.MaxVelocity_ContextHelp.HelpTitle = "";
            this.MaxVelocity_ContextHelp.Location = new System.Drawing.Point(272, 96);
            this.MaxVelocity_ContextHelp.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
            this.MaxVelocity_ContextHelp.Name = "MaxVelocity_ContextHelp";
            this.MaxVelocity_ContextHelp.Size = new System.Drawing.Size(16, 16);
            this.MaxVelocity_ContextHelp.TabIndex = 10;
            this.MaxVelocity_ContextHelp.TabStop = false;
            // 
            // MinT0_ContextHelp
            // 
            this.MinT0_ContextHelp.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.MinT0_ContextHelp.AutoSize = true;
            this.MinT0_ContextHelp.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.MinT0_ContextHelp.BackColor = System.Drawing.Color.Red;
            this.MinT0_ContextHelp.HelpText = "";
            this.MinT0_ContextHelp.HelpTitle = "";
            this.MinT0_ContextHelp.Location = new System.Drawing.Point(272, 40);
            this.MinT0_ContextHelp.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
            this.MinT0_ContextHelp.Name = "MinT0_ContextHelp";
            this.MinT0_ContextHelp.Size = new System.Drawing.Size(16, 16);
            this.MinT0_ContextHelp.TabIndex = 11;
            this.MinT0_ContextHelp.TabStop = false;
            // 
            // MaxT0_ContextHelp
            // 
            this.MaxT0_ContextHelp.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.MaxT0_ContextHelp.AutoSize = true;
            this.MaxT0_ContextHelp.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.MaxT0_ContextHelp.BackColor = System.Drawing.Color.Red;
            this.MaxT0_ContextHelp.HelpText = "";
            this.MaxT0_ContextHelp.HelpTitle = "";
            this.MaxT0_ContextHelp.Location = new System.Drawing.Point(272, 68);
            this.MaxT0_ContextHelp.Mode = Zennorio.Gui.ContextHelpControl.HelpMode.ShowToolTip;
            this.MaxT0_ContextHelp.Name = "MaxT0_ContextHelp";
            this.MaxT0_ContextHelp.Size = new System.Drawing.Size(16, 16);
            this.MaxT0_ContextHelp.TabIndex = 12;
            this.MaxT0_ContextHelp.TabStop = false;
            // 
            // ProjectOptionsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ProjectOptionsControl";
            this.Size = new System.Drawing.Size(304, 243);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.MeasurementParameters_GroupBox.ResumeLayout(false);
            this.MeasurementParameters_GroupBox.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanel5.PerformLayout();
            this.tableLayoutPanel6.ResumeLayout(false);
            this.tableLayoutPanel6.PerformLayout();
            this.SensorType_GroupBox.ResumeLayout(false);
            this.SensorType_GroupBox.PerformLayout();
            this.SensorType_TableLayoutPanel.ResumeLayout(false);
            this.SensorType_TableLayoutPanel.PerformLayout();
            this.MaxT0_TableLayoutPanel.ResumeLayout(false);
            this.MaxT0_TableLayoutPanel.PerformLayout();
            this.MinT0_TableLayoutPanel.ResumeLayout(false);
            this.MinT0_TableLayoutPanel.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
