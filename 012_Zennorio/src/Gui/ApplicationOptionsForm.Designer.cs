namespace Zennorio.Gui
{
	partial class ApplicationOptionsForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ApplicationOptionsForm));
			this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
			this.numericUpDown2 = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.tableLayoutPanel12 = new System.Windows.Forms.TableLayoutPanel();
			this.Ok_Button = new System.Windows.Forms.Button();
			this.Cancel_Button = new System.Windows.Forms.Button();
			this.Category_TabControl = new System.Windows.Forms.TabControl();
			this.Account_TabPage = new System.Windows.Forms.TabPage();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.ProjectRecovery_GroupBox = new System.Windows.Forms.GroupBox();
			this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
			this.OpenRecoveryFolder_Button = new System.Windows.Forms.Button();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.MaxDiskSpace_Label = new System.Windows.Forms.Label();
			this.MaxRecoverySize_NumericUpDown = new Zennorio.WinForms.Utils.ZennorioNumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.ProjectRecoveryExplanation_Label = new System.Windows.Forms.Label();
			this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
			this.RecoveryDirSize_Label = new System.Windows.Forms.Label();
			this.FreeSpace_Label = new System.Windows.Forms.Label();
			this.FreeSpaceValue_Label = new System.Windows.Forms.Label();
			this.RecoveryDirSizeValue_Label = new System.Windows.Forms.Label();
			this.Ui_TabPage = new System.Windows.Forms.TabPage();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.Ui_SoftwareRenderOnly_CheckBox = new System.Windows.Forms.CheckBox();
			this.ImageContainerSizeLimit_Label = new System.Windows.Forms.Label();
			this.Units_Label = new System.Windows.Forms.Label();
			this.Language_Label = new System.Windows.Forms.Label();
			this.ContextHelp_Ui_Language = new ContextHelpControl();
			this.Units_ComboBox = new System.Windows.Forms.ComboBox();
			this.Language_ComboBox = new System.Windows.Forms.ComboBox();
			this.ContextHelp_Ui_MeasurementSystem = new ContextHelpControl();
			this.ContextHelp_Ui_SoftwareRenderOnly = new ContextHelpControl();
			this.ImageContainerSizeLimit_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.ResetImageContainerSizeLimit_Button = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.ImageContainerSizeLimit_NumericUpDown = new Zennorio.WinForms.Utils.ZennorioNumericUpDown();
			this.ImageContainerSizeLimit_ContextHelpControl = new ContextHelpControl();
			this.Reader_TabPage = new System.Windows.Forms.TabPage();
			this.tableLayoutPanel16 = new System.Windows.Forms.TableLayoutPanel();
			this.SerialPortDiagnostics_Button = new System.Windows.Forms.Button();
			this.ReaderConfig_Button = new System.Windows.Forms.Button();
			this.ReaderConfig_Label = new System.Windows.Forms.Label();
			this.PortDiagnostics_Label = new System.Windows.Forms.Label();
			this.SelectReader_Label = new System.Windows.Forms.Label();
			this.SelectReader_ComboBox = new System.Windows.Forms.ComboBox();
			this.ContextHelp_ReaderDevice_ReaderConfig = new ContextHelpControl();
			this.ContextHelp_ReaderDevice_PortDiagnostics = new ContextHelpControl();
			this.FilterDiagnosticsPorts_CheckBox = new System.Windows.Forms.CheckBox();
			this.Caliper_TabPage = new System.Windows.Forms.TabPage();
			this.tableLayoutPanel11 = new System.Windows.Forms.TableLayoutPanel();
			this.BtCaliper_SerialPort_Label = new System.Windows.Forms.Label();
			this.BtCaliper_SerialPort_ComboBox = new SerialPortComboBox();
			this.findBluetoothCaliperButton = new System.Windows.Forms.Button();
			this.ContextHelp_CaliperDevice_BluetoothSerialPortSelection = new ContextHelpControl();
			this.RefreshSerialPorts_Button = new System.Windows.Forms.Button();
			this.NewProjects_TabPage = new System.Windows.Forms.TabPage();
			this.tableLayoutPanel19 = new System.Windows.Forms.TableLayoutPanel();
			this.ResetAdvancedToDefault_Button = new System.Windows.Forms.Button();
			this.Advanced_ProjectOptionsControl = new ProjectOptionsControl();
			this.NewProjectParams_Label = new System.Windows.Forms.Label();
			this.tableLayoutPanel10 = new System.Windows.Forms.TableLayoutPanel();
			this.Debug_TabPage = new System.Windows.Forms.TabPage();
			this.UnlockVelocityLimits_CheckBox = new System.Windows.Forms.CheckBox();
			this.tableLayoutPanel5.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown2)).BeginInit();
			this.tableLayoutPanel12.SuspendLayout();
			this.Category_TabControl.SuspendLayout();
			this.Account_TabPage.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.ProjectRecovery_GroupBox.SuspendLayout();
			this.tableLayoutPanel4.SuspendLayout();
			this.flowLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel6.SuspendLayout();
			this.Ui_TabPage.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.ImageContainerSizeLimit_TableLayoutPanel.SuspendLayout();
			this.Reader_TabPage.SuspendLayout();
			this.tableLayoutPanel16.SuspendLayout();
			this.Caliper_TabPage.SuspendLayout();
			this.tableLayoutPanel11.SuspendLayout();
			this.NewProjects_TabPage.SuspendLayout();
			this.tableLayoutPanel19.SuspendLayout();
			this.tableLayoutPanel10.SuspendLayout();
			this.Debug_TabPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel5
			// 
			this.tableLayoutPanel5.AutoSize = true;
			this.tableLayoutPanel5.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel5.ColumnCount = 2;
			this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel5.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel5.Controls.Add(this.numericUpDown2, 1, 0);
			this.tableLayoutPanel5.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel5.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel5.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel5.Name = "tableLayoutPanel5";
			this.tableLayoutPanel5.RowCount = 1;
			this.tableLayoutPanel5.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel5.Size = new System.Drawing.Size(200, 100);
			this.tableLayoutPanel5.TabIndex = 0;
			// 
			// numericUpDown2
			// 
			this.numericUpDown2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.numericUpDown2.Location = new System.Drawing.Point(122, 3);
			this.numericUpDown2.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
			this.numericUpDown2.Name = "numericUpDown2";
			this.numericUpDown2.Size = new System.Drawing.Size(75, 20);
			this.numericUpDown2.TabIndex = 4;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(3, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(34, 20);
			this.label2.TabIndex = 2;
			this.label2.Text = "Auto Filter Limit:";
			// 
			// tableLayoutPanel12
			// 
			this.tableLayoutPanel12.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel12.AutoSize = true;
			this.tableLayoutPanel12.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel12.ColumnCount = 3;
			this.tableLayoutPanel12.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel12.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel12.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel12.Controls.Add(this.Ok_Button, 1, 0);
			this.tableLayoutPanel12.Controls.Add(this.Cancel_Button, 2, 0);
			this.tableLayoutPanel12.Location = new System.Drawing.Point(458, 316);
			this.tableLayoutPanel12.Margin = new System.Windows.Forms.Padding(3, 3, 6, 6);
			this.tableLayoutPanel12.Name = "tableLayoutPanel12";
			this.tableLayoutPanel12.RowCount = 1;
			this.tableLayoutPanel12.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel12.Size = new System.Drawing.Size(120, 29);
			this.tableLayoutPanel12.TabIndex = 6;
			// 
			// Ok_Button
			// 
			this.Ok_Button.AutoSize = true;
			this.Ok_Button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Ok_Button.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Ok_Button.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Ok_Button.Location = new System.Drawing.Point(0, 0);
			this.Ok_Button.Margin = new System.Windows.Forms.Padding(0);
			this.Ok_Button.Name = "Ok_Button";
			this.Ok_Button.Padding = new System.Windows.Forms.Padding(10, 3, 10, 3);
			this.Ok_Button.Size = new System.Drawing.Size(51, 29);
			this.Ok_Button.TabIndex = 26;
			this.Ok_Button.Text = "&OK";
			this.Ok_Button.UseVisualStyleBackColor = true;
			// 
			// Cancel_Button
			// 
			this.Cancel_Button.AutoSize = true;
			this.Cancel_Button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Cancel_Button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel_Button.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Cancel_Button.Location = new System.Drawing.Point(59, 0);
			this.Cancel_Button.Margin = new System.Windows.Forms.Padding(8, 0, 0, 0);
			this.Cancel_Button.Name = "Cancel_Button";
			this.Cancel_Button.Padding = new System.Windows.Forms.Padding(6, 3, 6, 3);
			this.Cancel_Button.Size = new System.Drawing.Size(61, 29);
			this.Cancel_Button.TabIndex = 27;
			this.Cancel_Button.Text = "&Cancel";
			this.Cancel_Button.UseVisualStyleBackColor = true;
			// 
			// Category_TabControl
			// 
			this.Category_TabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.Category_TabControl.Controls.Add(this.Account_TabPage);
			this.Category_TabControl.Controls.Add(this.Ui_TabPage);
			this.Category_TabControl.Controls.Add(this.Reader_TabPage);
			this.Category_TabControl.Controls.Add(this.Caliper_TabPage);
			this.Category_TabControl.Controls.Add(this.NewProjects_TabPage);
			this.Category_TabControl.Controls.Add(this.Debug_TabPage);
			this.Category_TabControl.Location = new System.Drawing.Point(4, 4);
			this.Category_TabControl.Margin = new System.Windows.Forms.Padding(4);
			this.Category_TabControl.Multiline = true;
			this.Category_TabControl.Name = "Category_TabControl";
			this.Category_TabControl.SelectedIndex = 0;
			this.Category_TabControl.Size = new System.Drawing.Size(576, 305);
			this.Category_TabControl.TabIndex = 1;
			this.Category_TabControl.SelectedIndexChanged += new System.EventHandler(this.Category_TabControl_SelectedIndexChanged);
			// 
			// Account_TabPage
			// 
			this.Account_TabPage.Controls.Add(this.tableLayoutPanel2);
			this.Account_TabPage.Location = new System.Drawing.Point(4, 22);
			this.Account_TabPage.Name = "Account_TabPage";
			this.Account_TabPage.Padding = new System.Windows.Forms.Padding(3);
			this.Account_TabPage.Size = new System.Drawing.Size(568, 279);
			this.Account_TabPage.TabIndex = 5;
			this.Account_TabPage.Text = "User data";
			this.Account_TabPage.UseVisualStyleBackColor = true;
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.AutoSize = true;
			this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel2.ColumnCount = 1;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.Controls.Add(this.ProjectRecovery_GroupBox, 0, 0);
			this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.Padding = new System.Windows.Forms.Padding(3, 0, 3, 0);
			this.tableLayoutPanel2.RowCount = 1;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel2.Size = new System.Drawing.Size(562, 273);
			this.tableLayoutPanel2.TabIndex = 0;
			// 
			// ProjectRecovery_GroupBox
			// 
			this.ProjectRecovery_GroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.ProjectRecovery_GroupBox.AutoSize = true;
			this.ProjectRecovery_GroupBox.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ProjectRecovery_GroupBox.Controls.Add(this.tableLayoutPanel4);
			this.ProjectRecovery_GroupBox.Location = new System.Drawing.Point(6, 3);
			this.ProjectRecovery_GroupBox.Name = "ProjectRecovery_GroupBox";
			this.ProjectRecovery_GroupBox.Size = new System.Drawing.Size(550, 133);
			this.ProjectRecovery_GroupBox.TabIndex = 1;
			this.ProjectRecovery_GroupBox.TabStop = false;
			this.ProjectRecovery_GroupBox.Text = "Project recovery";
			// 
			// tableLayoutPanel4
			// 
			this.tableLayoutPanel4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel4.AutoSize = true;
			this.tableLayoutPanel4.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel4.ColumnCount = 2;
			this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel4.Controls.Add(this.OpenRecoveryFolder_Button, 0, 0);
			this.tableLayoutPanel4.Controls.Add(this.flowLayoutPanel1, 0, 1);
			this.tableLayoutPanel4.Controls.Add(this.ProjectRecoveryExplanation_Label, 0, 2);
			this.tableLayoutPanel4.Controls.Add(this.tableLayoutPanel6, 1, 0);
			this.tableLayoutPanel4.Location = new System.Drawing.Point(3, 17);
			this.tableLayoutPanel4.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel4.Name = "tableLayoutPanel4";
			this.tableLayoutPanel4.RowCount = 3;
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel4.Size = new System.Drawing.Size(544, 99);
			this.tableLayoutPanel4.TabIndex = 8;
			// 
			// OpenRecoveryFolder_Button
			// 
			this.OpenRecoveryFolder_Button.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.OpenRecoveryFolder_Button.AutoSize = true;
			this.OpenRecoveryFolder_Button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.OpenRecoveryFolder_Button.Location = new System.Drawing.Point(3, 3);
			this.OpenRecoveryFolder_Button.Name = "OpenRecoveryFolder_Button";
			this.OpenRecoveryFolder_Button.Padding = new System.Windows.Forms.Padding(15, 3, 15, 3);
			this.OpenRecoveryFolder_Button.Size = new System.Drawing.Size(162, 29);
			this.OpenRecoveryFolder_Button.TabIndex = 2;
			this.OpenRecoveryFolder_Button.Text = "Open recovery folder...";
			this.OpenRecoveryFolder_Button.UseVisualStyleBackColor = true;
			this.OpenRecoveryFolder_Button.Click += new System.EventHandler(this.OpenRecoveryFolder_Button_Click);
			// 
			// flowLayoutPanel1
			// 
			this.flowLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.flowLayoutPanel1.AutoSize = true;
			this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel4.SetColumnSpan(this.flowLayoutPanel1, 2);
			this.flowLayoutPanel1.Controls.Add(this.MaxDiskSpace_Label);
			this.flowLayoutPanel1.Controls.Add(this.MaxRecoverySize_NumericUpDown);
			this.flowLayoutPanel1.Controls.Add(this.label4);
			this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 41);
			this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0, 6, 0, 6);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			this.flowLayoutPanel1.Size = new System.Drawing.Size(347, 26);
			this.flowLayoutPanel1.TabIndex = 9;
			// 
			// MaxDiskSpace_Label
			// 
			this.MaxDiskSpace_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.MaxDiskSpace_Label.AutoSize = true;
			this.MaxDiskSpace_Label.Location = new System.Drawing.Point(3, 6);
			this.MaxDiskSpace_Label.Name = "MaxDiskSpace_Label";
			this.MaxDiskSpace_Label.Size = new System.Drawing.Size(233, 13);
			this.MaxDiskSpace_Label.TabIndex = 1;
			this.MaxDiskSpace_Label.Text = "Maximum disk space used for project recovery:";
			// 
			// MaxRecoverySize_NumericUpDown
			// 
			this.MaxRecoverySize_NumericUpDown.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.MaxRecoverySize_NumericUpDown.Location = new System.Drawing.Point(242, 3);
			this.MaxRecoverySize_NumericUpDown.MaxDecimalPlaces = 0;
			this.MaxRecoverySize_NumericUpDown.Maximum = new decimal(new int[] { 99999, 0, 0, 0 });
			this.MaxRecoverySize_NumericUpDown.Minimum = new decimal(new int[] { 10, 0, 0, 0 });
			this.MaxRecoverySize_NumericUpDown.MinimumSize = new System.Drawing.Size(57, 0);
			this.MaxRecoverySize_NumericUpDown.Name = "MaxRecoverySize_NumericUpDown";
			this.MaxRecoverySize_NumericUpDown.Size = new System.Drawing.Size(75, 20);
			this.MaxRecoverySize_NumericUpDown.TabIndex = 3;
			this.MaxRecoverySize_NumericUpDown.Value = new decimal(new int[] { 512, 0, 0, 0 });
			// 
			// label4
			// 
			this.label4.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(323, 6);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(21, 13);
			this.label4.TabIndex = 3;
			this.label4.Text = "MB";
			// 
			// ProjectRecoveryExplanation_Label
			// 
			this.ProjectRecoveryExplanation_Label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.ProjectRecoveryExplanation_Label.AutoSize = true;
			this.tableLayoutPanel4.SetColumnSpan(this.ProjectRecoveryExplanation_Label, 2);
			this.ProjectRecoveryExplanation_Label.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.ProjectRecoveryExplanation_Label.Location = new System.Drawing.Point(3, 73);
			this.ProjectRecoveryExplanation_Label.Name = "ProjectRecoveryExplanation_Label";
			this.ProjectRecoveryExplanation_Label.Size = new System.Drawing.Size(538, 26);
			this.ProjectRecoveryExplanation_Label.TabIndex = 0;
			this.ProjectRecoveryExplanation_Label.Text = "Copies of open projects are periodically saved into the recovery folder. You can restore lost measurements from this folder.\r\n";
			// 
			// tableLayoutPanel6
			// 
			this.tableLayoutPanel6.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.tableLayoutPanel6.AutoSize = true;
			this.tableLayoutPanel6.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel6.ColumnCount = 2;
			this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel6.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel6.Controls.Add(this.RecoveryDirSize_Label, 0, 1);
			this.tableLayoutPanel6.Controls.Add(this.FreeSpace_Label, 0, 0);
			this.tableLayoutPanel6.Controls.Add(this.FreeSpaceValue_Label, 1, 0);
			this.tableLayoutPanel6.Controls.Add(this.RecoveryDirSizeValue_Label, 1, 1);
			this.tableLayoutPanel6.Location = new System.Drawing.Point(358, 3);
			this.tableLayoutPanel6.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel6.Name = "tableLayoutPanel6";
			this.tableLayoutPanel6.RowCount = 2;
			this.tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel6.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel6.Size = new System.Drawing.Size(186, 29);
			this.tableLayoutPanel6.TabIndex = 11;
			// 
			// RecoveryDirSize_Label
			// 
			this.RecoveryDirSize_Label.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.RecoveryDirSize_Label.AutoSize = true;
			this.RecoveryDirSize_Label.Location = new System.Drawing.Point(3, 16);
			this.RecoveryDirSize_Label.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.RecoveryDirSize_Label.Name = "RecoveryDirSize_Label";
			this.RecoveryDirSize_Label.Size = new System.Drawing.Size(109, 13);
			this.RecoveryDirSize_Label.TabIndex = 8;
			this.RecoveryDirSize_Label.Text = "Recovery folder size:";
			// 
			// FreeSpace_Label
			// 
			this.FreeSpace_Label.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.FreeSpace_Label.AutoSize = true;
			this.FreeSpace_Label.Location = new System.Drawing.Point(3, 0);
			this.FreeSpace_Label.Name = "FreeSpace_Label";
			this.FreeSpace_Label.Size = new System.Drawing.Size(109, 13);
			this.FreeSpace_Label.TabIndex = 7;
			this.FreeSpace_Label.Text = "Free space available:";
			// 
			// FreeSpaceValue_Label
			// 
			this.FreeSpaceValue_Label.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.FreeSpaceValue_Label.AutoSize = true;
			this.FreeSpaceValue_Label.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.FreeSpaceValue_Label.Location = new System.Drawing.Point(118, 0);
			this.FreeSpaceValue_Label.Name = "FreeSpaceValue_Label";
			this.FreeSpaceValue_Label.Size = new System.Drawing.Size(65, 13);
			this.FreeSpaceValue_Label.TabIndex = 9;
			this.FreeSpaceValue_Label.Text = "12,345 MB";
			// 
			// RecoveryDirSizeValue_Label
			// 
			this.RecoveryDirSizeValue_Label.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.RecoveryDirSizeValue_Label.AutoSize = true;
			this.RecoveryDirSizeValue_Label.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.RecoveryDirSizeValue_Label.Location = new System.Drawing.Point(118, 16);
			this.RecoveryDirSizeValue_Label.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.RecoveryDirSizeValue_Label.Name = "RecoveryDirSizeValue_Label";
			this.RecoveryDirSizeValue_Label.Size = new System.Drawing.Size(65, 13);
			this.RecoveryDirSizeValue_Label.TabIndex = 10;
			this.RecoveryDirSizeValue_Label.Text = "12,345 MB";
			// 
			// Ui_TabPage
			// 
			this.Ui_TabPage.AutoScroll = true;
			this.Ui_TabPage.Controls.Add(this.tableLayoutPanel1);
			this.Ui_TabPage.Location = new System.Drawing.Point(4, 22);
			this.Ui_TabPage.Name = "Ui_TabPage";
			this.Ui_TabPage.Padding = new System.Windows.Forms.Padding(3);
			this.Ui_TabPage.Size = new System.Drawing.Size(568, 279);
			this.Ui_TabPage.TabIndex = 0;
			this.Ui_TabPage.Text = "User interface";
			this.Ui_TabPage.UseVisualStyleBackColor = true;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.Ui_SoftwareRenderOnly_CheckBox, 0, 4);
			this.tableLayoutPanel1.Controls.Add(this.ImageContainerSizeLimit_Label, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.Units_Label, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.Language_Label, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.ContextHelp_Ui_Language, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.Units_ComboBox, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.Language_ComboBox, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.ContextHelp_Ui_MeasurementSystem, 2, 1);
			this.tableLayoutPanel1.Controls.Add(this.ContextHelp_Ui_SoftwareRenderOnly, 2, 4);
			this.tableLayoutPanel1.Controls.Add(this.ImageContainerSizeLimit_TableLayoutPanel, 1, 3);
			this.tableLayoutPanel1.Controls.Add(this.ImageContainerSizeLimit_ContextHelpControl, 2, 3);
			this.tableLayoutPanel1.Location = new System.Drawing.Point(6, 6);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 5;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(562, 263);
			this.tableLayoutPanel1.TabIndex = 6;
			// 
			// Ui_SoftwareRenderOnly_CheckBox
			// 
			this.Ui_SoftwareRenderOnly_CheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.Ui_SoftwareRenderOnly_CheckBox.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.Ui_SoftwareRenderOnly_CheckBox, 2);
			this.Ui_SoftwareRenderOnly_CheckBox.Location = new System.Drawing.Point(3, 243);
			this.Ui_SoftwareRenderOnly_CheckBox.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
			this.Ui_SoftwareRenderOnly_CheckBox.Name = "Ui_SoftwareRenderOnly_CheckBox";
			this.Ui_SoftwareRenderOnly_CheckBox.Size = new System.Drawing.Size(204, 17);
			this.Ui_SoftwareRenderOnly_CheckBox.TabIndex = 25;
			this.Ui_SoftwareRenderOnly_CheckBox.Text = "Software render only (needs restart)";
			this.Ui_SoftwareRenderOnly_CheckBox.UseVisualStyleBackColor = true;
			// 
			// ImageContainerSizeLimit_Label
			// 
			this.ImageContainerSizeLimit_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.ImageContainerSizeLimit_Label.AutoSize = true;
			this.ImageContainerSizeLimit_Label.Location = new System.Drawing.Point(3, 212);
			this.ImageContainerSizeLimit_Label.Name = "ImageContainerSizeLimit_Label";
			this.ImageContainerSizeLimit_Label.Size = new System.Drawing.Size(166, 13);
			this.ImageContainerSizeLimit_Label.TabIndex = 1;
			this.ImageContainerSizeLimit_Label.Text = "Image Container import size limit:";
			// 
			// Units_Label
			// 
			this.Units_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.Units_Label.AutoSize = true;
			this.Units_Label.Location = new System.Drawing.Point(3, 34);
			this.Units_Label.Name = "Units_Label";
			this.Units_Label.Size = new System.Drawing.Size(127, 13);
			this.Units_Label.TabIndex = 0;
			this.Units_Label.Text = "System of measurement:";
			// 
			// Language_Label
			// 
			this.Language_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.Language_Label.AutoSize = true;
			this.Language_Label.Location = new System.Drawing.Point(3, 7);
			this.Language_Label.Name = "Language_Label";
			this.Language_Label.Size = new System.Drawing.Size(58, 13);
			this.Language_Label.TabIndex = 0;
			this.Language_Label.Text = "Language:";
			// 
			// ContextHelp_Ui_Language
			// 
			this.ContextHelp_Ui_Language.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.ContextHelp_Ui_Language.AutoSize = true;
			this.ContextHelp_Ui_Language.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ContextHelp_Ui_Language.BackColor = System.Drawing.Color.Red;
			this.ContextHelp_Ui_Language.HelpText = "";
			this.ContextHelp_Ui_Language.HelpTitle = "";
			this.ContextHelp_Ui_Language.Location = new System.Drawing.Point(543, 5);
			this.ContextHelp_Ui_Language.Mode = ContextHelpControl.HelpMode.ShowToolTip;
			this.ContextHelp_Ui_Language.Name = "ContextHelp_Ui_Language";
			this.ContextHelp_Ui_Language.Size = new System.Drawing.Size(16, 16);
			this.ContextHelp_Ui_Language.TabIndex = 2;
			this.ContextHelp_Ui_Language.TabStop = false;
			// 
			// Units_ComboBox
			// 
			this.Units_ComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.Units_ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Units_ComboBox.FormattingEnabled = true;
			this.Units_ComboBox.Location = new System.Drawing.Point(175, 30);
			this.Units_ComboBox.Name = "Units_ComboBox";
			this.Units_ComboBox.Size = new System.Drawing.Size(362, 21);
			this.Units_ComboBox.TabIndex = 5;
			// 
			// Language_ComboBox
			// 
			this.Language_ComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.Language_ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Language_ComboBox.FormattingEnabled = true;
			this.Language_ComboBox.Location = new System.Drawing.Point(175, 3);
			this.Language_ComboBox.Name = "Language_ComboBox";
			this.Language_ComboBox.Size = new System.Drawing.Size(362, 21);
			this.Language_ComboBox.TabIndex = 4;
			// 
			// ContextHelp_Ui_MeasurementSystem
			// 
			this.ContextHelp_Ui_MeasurementSystem.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.ContextHelp_Ui_MeasurementSystem.AutoSize = true;
			this.ContextHelp_Ui_MeasurementSystem.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ContextHelp_Ui_MeasurementSystem.BackColor = System.Drawing.Color.Red;
			this.ContextHelp_Ui_MeasurementSystem.HelpText = "";
			this.ContextHelp_Ui_MeasurementSystem.HelpTitle = "";
			this.ContextHelp_Ui_MeasurementSystem.Location = new System.Drawing.Point(543, 32);
			this.ContextHelp_Ui_MeasurementSystem.Mode = ContextHelpControl.HelpMode.ShowToolTip;
			this.ContextHelp_Ui_MeasurementSystem.Name = "ContextHelp_Ui_MeasurementSystem";
			this.ContextHelp_Ui_MeasurementSystem.Size = new System.Drawing.Size(16, 16);
			this.ContextHelp_Ui_MeasurementSystem.TabIndex = 2;
			this.ContextHelp_Ui_MeasurementSystem.TabStop = false;
			// 
			// ContextHelp_Ui_SoftwareRenderOnly
			// 
			this.ContextHelp_Ui_SoftwareRenderOnly.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.ContextHelp_Ui_SoftwareRenderOnly.AutoSize = true;
			this.ContextHelp_Ui_SoftwareRenderOnly.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ContextHelp_Ui_SoftwareRenderOnly.BackColor = System.Drawing.Color.Red;
			this.ContextHelp_Ui_SoftwareRenderOnly.HelpText = "";
			this.ContextHelp_Ui_SoftwareRenderOnly.HelpTitle = "";
			this.ContextHelp_Ui_SoftwareRenderOnly.Location = new System.Drawing.Point(543, 244);
			this.ContextHelp_Ui_SoftwareRenderOnly.Mode = ContextHelpControl.HelpMode.ShowToolTip;
			this.ContextHelp_Ui_SoftwareRenderOnly.Name = "ContextHelp_Ui_SoftwareRenderOnly";
			this.ContextHelp_Ui_SoftwareRenderOnly.Size = new System.Drawing.Size(16, 16);
			this.ContextHelp_Ui_SoftwareRenderOnly.TabIndex = 26;
			this.ContextHelp_Ui_SoftwareRenderOnly.TabStop = false;
			// 
			// ImageContainerSizeLimit_TableLayoutPanel
			// 
			this.ImageContainerSizeLimit_TableLayoutPanel.AutoSize = true;
			this.ImageContainerSizeLimit_TableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ImageContainerSizeLimit_TableLayoutPanel.ColumnCount = 4;
			this.ImageContainerSizeLimit_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.ImageContainerSizeLimit_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
			this.ImageContainerSizeLimit_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.ImageContainerSizeLimit_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.ImageContainerSizeLimit_TableLayoutPanel.Controls.Add(this.ResetImageContainerSizeLimit_Button, 3, 0);
			this.ImageContainerSizeLimit_TableLayoutPanel.Controls.Add(this.label3, 2, 0);
			this.ImageContainerSizeLimit_TableLayoutPanel.Controls.Add(this.ImageContainerSizeLimit_NumericUpDown, 1, 0);
			this.ImageContainerSizeLimit_TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.ImageContainerSizeLimit_TableLayoutPanel.Location = new System.Drawing.Point(172, 204);
			this.ImageContainerSizeLimit_TableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
			this.ImageContainerSizeLimit_TableLayoutPanel.Name = "ImageContainerSizeLimit_TableLayoutPanel";
			this.ImageContainerSizeLimit_TableLayoutPanel.RowCount = 1;
			this.ImageContainerSizeLimit_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.ImageContainerSizeLimit_TableLayoutPanel.Size = new System.Drawing.Size(368, 29);
			this.ImageContainerSizeLimit_TableLayoutPanel.TabIndex = 27;
			// 
			// ResetImageContainerSizeLimit_Button
			// 
			this.ResetImageContainerSizeLimit_Button.AutoSize = true;
			this.ResetImageContainerSizeLimit_Button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ResetImageContainerSizeLimit_Button.Dock = System.Windows.Forms.DockStyle.Left;
			this.ResetImageContainerSizeLimit_Button.Location = new System.Drawing.Point(113, 0);
			this.ResetImageContainerSizeLimit_Button.Margin = new System.Windows.Forms.Padding(8, 0, 0, 0);
			this.ResetImageContainerSizeLimit_Button.Name = "ResetImageContainerSizeLimit_Button";
			this.ResetImageContainerSizeLimit_Button.Padding = new System.Windows.Forms.Padding(6, 3, 6, 3);
			this.ResetImageContainerSizeLimit_Button.Size = new System.Drawing.Size(57, 29);
			this.ResetImageContainerSizeLimit_Button.TabIndex = 30;
			this.ResetImageContainerSizeLimit_Button.Text = "Reset";
			this.ResetImageContainerSizeLimit_Button.UseVisualStyleBackColor = true;
			this.ResetImageContainerSizeLimit_Button.Click += new System.EventHandler(this.ResetImageContainerSizeLimit_Button_Click);
			// 
			// label3
			// 
			this.label3.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(83, 8);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(19, 13);
			this.label3.TabIndex = 2;
			this.label3.Text = "px";
			// 
			// ImageContainerSizeLimit_NumericUpDown
			// 
			this.ImageContainerSizeLimit_NumericUpDown.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.ImageContainerSizeLimit_NumericUpDown.Increment = new decimal(new int[] { 50, 0, 0, 0 });
			this.ImageContainerSizeLimit_NumericUpDown.Location = new System.Drawing.Point(3, 4);
			this.ImageContainerSizeLimit_NumericUpDown.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
			this.ImageContainerSizeLimit_NumericUpDown.Minimum = new decimal(new int[] { 1000, 0, 0, 0 });
			this.ImageContainerSizeLimit_NumericUpDown.Name = "ImageContainerSizeLimit_NumericUpDown";
			this.ImageContainerSizeLimit_NumericUpDown.Size = new System.Drawing.Size(74, 20);
			this.ImageContainerSizeLimit_NumericUpDown.TabIndex = 29;
			this.ImageContainerSizeLimit_NumericUpDown.Value = new decimal(new int[] { 1200, 0, 0, 0 });
			// 
			// ImageContainerSizeLimit_ContextHelpControl
			// 
			this.ImageContainerSizeLimit_ContextHelpControl.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.ImageContainerSizeLimit_ContextHelpControl.AutoSize = true;
			this.ImageContainerSizeLimit_ContextHelpControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ImageContainerSizeLimit_ContextHelpControl.BackColor = System.Drawing.Color.Red;
			this.ImageContainerSizeLimit_ContextHelpControl.HelpText = "";
			this.ImageContainerSizeLimit_ContextHelpControl.HelpTitle = "";
			this.ImageContainerSizeLimit_ContextHelpControl.Location = new System.Drawing.Point(543, 210);
			this.ImageContainerSizeLimit_ContextHelpControl.Mode = ContextHelpControl.HelpMode.ShowToolTip;
			this.ImageContainerSizeLimit_ContextHelpControl.Name = "ImageContainerSizeLimit_ContextHelpControl";
			this.ImageContainerSizeLimit_ContextHelpControl.Size = new System.Drawing.Size(16, 16);
			this.ImageContainerSizeLimit_ContextHelpControl.TabIndex = 28;
			this.ImageContainerSizeLimit_ContextHelpControl.TabStop = false;
			// 
			// Reader_TabPage
			// 
			this.Reader_TabPage.AutoScroll = true;
			this.Reader_TabPage.Controls.Add(this.tableLayoutPanel16);
			this.Reader_TabPage.Location = new System.Drawing.Point(4, 22);
			this.Reader_TabPage.Name = "Reader_TabPage";
			this.Reader_TabPage.Padding = new System.Windows.Forms.Padding(3);
			this.Reader_TabPage.Size = new System.Drawing.Size(568, 279);
			this.Reader_TabPage.TabIndex = 1;
			this.Reader_TabPage.Text = "Reader device";
			this.Reader_TabPage.UseVisualStyleBackColor = true;
			// 
			// tableLayoutPanel16
			// 
			this.tableLayoutPanel16.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel16.ColumnCount = 4;
			this.tableLayoutPanel16.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel16.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel16.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel16.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel16.Controls.Add(this.SerialPortDiagnostics_Button, 2, 2);
			this.tableLayoutPanel16.Controls.Add(this.ReaderConfig_Button, 2, 1);
			this.tableLayoutPanel16.Controls.Add(this.ReaderConfig_Label, 0, 1);
			this.tableLayoutPanel16.Controls.Add(this.PortDiagnostics_Label, 0, 2);
			this.tableLayoutPanel16.Controls.Add(this.SelectReader_Label, 0, 0);
			this.tableLayoutPanel16.Controls.Add(this.SelectReader_ComboBox, 1, 0);
			this.tableLayoutPanel16.Controls.Add(this.ContextHelp_ReaderDevice_ReaderConfig, 3, 1);
			this.tableLayoutPanel16.Controls.Add(this.ContextHelp_ReaderDevice_PortDiagnostics, 3, 2);
			this.tableLayoutPanel16.Controls.Add(this.FilterDiagnosticsPorts_CheckBox, 1, 2);
			this.tableLayoutPanel16.Location = new System.Drawing.Point(6, 6);
			this.tableLayoutPanel16.Name = "tableLayoutPanel16";
			this.tableLayoutPanel16.Padding = new System.Windows.Forms.Padding(0, 0, 3, 3);
			this.tableLayoutPanel16.RowCount = 3;
			this.tableLayoutPanel16.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel16.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel16.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel16.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel16.Size = new System.Drawing.Size(566, 79);
			this.tableLayoutPanel16.TabIndex = 1;
			// 
			// SerialPortDiagnostics_Button
			// 
			this.SerialPortDiagnostics_Button.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.SerialPortDiagnostics_Button.Image = ((System.Drawing.Image)(resources.GetObject("SerialPortDiagnostics_Button.Image")));
			this.SerialPortDiagnostics_Button.Location = new System.Drawing.Point(515, 50);
			this.SerialPortDiagnostics_Button.Margin = new System.Windows.Forms.Padding(0);
			this.SerialPortDiagnostics_Button.Name = "SerialPortDiagnostics_Button";
			this.SerialPortDiagnostics_Button.Size = new System.Drawing.Size(26, 26);
			this.SerialPortDiagnostics_Button.TabIndex = 9;
			this.SerialPortDiagnostics_Button.UseVisualStyleBackColor = true;
			this.SerialPortDiagnostics_Button.Click += new System.EventHandler(this.SerialPortDiagnostics_Button_Click);
			// 
			// ReaderConfig_Button
			// 
			this.ReaderConfig_Button.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.ReaderConfig_Button.Image = ((System.Drawing.Image)(resources.GetObject("ReaderConfig_Button.Image")));
			this.ReaderConfig_Button.Location = new System.Drawing.Point(515, 24);
			this.ReaderConfig_Button.Margin = new System.Windows.Forms.Padding(0);
			this.ReaderConfig_Button.Name = "ReaderConfig_Button";
			this.ReaderConfig_Button.Size = new System.Drawing.Size(26, 26);
			this.ReaderConfig_Button.TabIndex = 7;
			this.ReaderConfig_Button.UseVisualStyleBackColor = true;
			this.ReaderConfig_Button.Click += new System.EventHandler(this.ReaderConfig_Button_Click);
			// 
			// ReaderConfig_Label
			// 
			this.ReaderConfig_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.ReaderConfig_Label.AutoSize = true;
			this.ReaderConfig_Label.Location = new System.Drawing.Point(3, 30);
			this.ReaderConfig_Label.Name = "ReaderConfig_Label";
			this.ReaderConfig_Label.Size = new System.Drawing.Size(108, 13);
			this.ReaderConfig_Label.TabIndex = 4;
			this.ReaderConfig_Label.Text = "Reader configuration";
			// 
			// PortDiagnostics_Label
			// 
			this.PortDiagnostics_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.PortDiagnostics_Label.AutoSize = true;
			this.PortDiagnostics_Label.Location = new System.Drawing.Point(3, 56);
			this.PortDiagnostics_Label.Name = "PortDiagnostics_Label";
			this.PortDiagnostics_Label.Size = new System.Drawing.Size(84, 13);
			this.PortDiagnostics_Label.TabIndex = 6;
			this.PortDiagnostics_Label.Text = "Port Diagnostics";
			// 
			// SelectReader_Label
			// 
			this.SelectReader_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.SelectReader_Label.AutoSize = true;
			this.SelectReader_Label.Location = new System.Drawing.Point(3, 5);
			this.SelectReader_Label.Name = "SelectReader_Label";
			this.SelectReader_Label.Size = new System.Drawing.Size(115, 13);
			this.SelectReader_Label.TabIndex = 0;
			this.SelectReader_Label.Text = "Select reader (DEBUG)";
			// 
			// SelectReader_ComboBox
			// 
			this.SelectReader_ComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel16.SetColumnSpan(this.SelectReader_ComboBox, 3);
			this.SelectReader_ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.SelectReader_ComboBox.FormattingEnabled = true;
			this.SelectReader_ComboBox.Location = new System.Drawing.Point(121, 0);
			this.SelectReader_ComboBox.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
			this.SelectReader_ComboBox.Name = "SelectReader_ComboBox";
			this.SelectReader_ComboBox.Size = new System.Drawing.Size(442, 21);
			this.SelectReader_ComboBox.TabIndex = 6;
			// 
			// ContextHelp_ReaderDevice_ReaderConfig
			// 
			this.ContextHelp_ReaderDevice_ReaderConfig.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.ContextHelp_ReaderDevice_ReaderConfig.AutoSize = true;
			this.ContextHelp_ReaderDevice_ReaderConfig.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ContextHelp_ReaderDevice_ReaderConfig.BackColor = System.Drawing.Color.Red;
			this.ContextHelp_ReaderDevice_ReaderConfig.HelpText = "";
			this.ContextHelp_ReaderDevice_ReaderConfig.HelpTitle = "";
			this.ContextHelp_ReaderDevice_ReaderConfig.Location = new System.Drawing.Point(544, 29);
			this.ContextHelp_ReaderDevice_ReaderConfig.Mode = ContextHelpControl.HelpMode.ShowToolTip;
			this.ContextHelp_ReaderDevice_ReaderConfig.Name = "ContextHelp_ReaderDevice_ReaderConfig";
			this.ContextHelp_ReaderDevice_ReaderConfig.Size = new System.Drawing.Size(16, 16);
			this.ContextHelp_ReaderDevice_ReaderConfig.TabIndex = 11;
			this.ContextHelp_ReaderDevice_ReaderConfig.TabStop = false;
			// 
			// ContextHelp_ReaderDevice_PortDiagnostics
			// 
			this.ContextHelp_ReaderDevice_PortDiagnostics.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.ContextHelp_ReaderDevice_PortDiagnostics.AutoSize = true;
			this.ContextHelp_ReaderDevice_PortDiagnostics.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ContextHelp_ReaderDevice_PortDiagnostics.BackColor = System.Drawing.Color.Red;
			this.ContextHelp_ReaderDevice_PortDiagnostics.HelpText = "";
			this.ContextHelp_ReaderDevice_PortDiagnostics.HelpTitle = "";
			this.ContextHelp_ReaderDevice_PortDiagnostics.Location = new System.Drawing.Point(544, 55);
			this.ContextHelp_ReaderDevice_PortDiagnostics.Mode = ContextHelpControl.HelpMode.ShowToolTip;
			this.ContextHelp_ReaderDevice_PortDiagnostics.Name = "ContextHelp_ReaderDevice_PortDiagnostics";
			this.ContextHelp_ReaderDevice_PortDiagnostics.Size = new System.Drawing.Size(16, 16);
			this.ContextHelp_ReaderDevice_PortDiagnostics.TabIndex = 11;
			this.ContextHelp_ReaderDevice_PortDiagnostics.TabStop = false;
			// 
			// FilterDiagnosticsPorts_CheckBox
			// 
			this.FilterDiagnosticsPorts_CheckBox.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.FilterDiagnosticsPorts_CheckBox.AutoSize = true;
			this.FilterDiagnosticsPorts_CheckBox.Checked = true;
			this.FilterDiagnosticsPorts_CheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.FilterDiagnosticsPorts_CheckBox.Location = new System.Drawing.Point(384, 55);
			this.FilterDiagnosticsPorts_CheckBox.Margin = new System.Windows.Forms.Padding(3, 4, 6, 3);
			this.FilterDiagnosticsPorts_CheckBox.Name = "FilterDiagnosticsPorts_CheckBox";
			this.FilterDiagnosticsPorts_CheckBox.Size = new System.Drawing.Size(125, 17);
			this.FilterDiagnosticsPorts_CheckBox.TabIndex = 8;
			this.FilterDiagnosticsPorts_CheckBox.Text = "Applicable ports only";
			this.FilterDiagnosticsPorts_CheckBox.UseVisualStyleBackColor = true;
			// 
			// Caliper_TabPage
			// 
			this.Caliper_TabPage.AutoScroll = true;
			this.Caliper_TabPage.Controls.Add(this.tableLayoutPanel11);
			this.Caliper_TabPage.Location = new System.Drawing.Point(4, 22);
			this.Caliper_TabPage.Name = "Caliper_TabPage";
			this.Caliper_TabPage.Padding = new System.Windows.Forms.Padding(3);
			this.Caliper_TabPage.Size = new System.Drawing.Size(568, 279);
			this.Caliper_TabPage.TabIndex = 2;
			this.Caliper_TabPage.Text = "Caliper device";
			this.Caliper_TabPage.UseVisualStyleBackColor = true;
			// 
			// tableLayoutPanel11
			// 
			this.tableLayoutPanel11.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel11.ColumnCount = 4;
			this.tableLayoutPanel11.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel11.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel11.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel11.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel11.Controls.Add(this.BtCaliper_SerialPort_Label, 0, 0);
			this.tableLayoutPanel11.Controls.Add(this.BtCaliper_SerialPort_ComboBox, 1, 0);
			this.tableLayoutPanel11.Controls.Add(this.findBluetoothCaliperButton, 1, 1);
			this.tableLayoutPanel11.Controls.Add(this.ContextHelp_CaliperDevice_BluetoothSerialPortSelection, 3, 0);
			this.tableLayoutPanel11.Controls.Add(this.RefreshSerialPorts_Button, 2, 0);
			this.tableLayoutPanel11.Location = new System.Drawing.Point(6, 6);
			this.tableLayoutPanel11.Name = "tableLayoutPanel11";
			this.tableLayoutPanel11.RowCount = 2;
			this.tableLayoutPanel11.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel11.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel11.Size = new System.Drawing.Size(566, 61);
			this.tableLayoutPanel11.TabIndex = 8;
			// 
			// BtCaliper_SerialPort_Label
			// 
			this.BtCaliper_SerialPort_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.BtCaliper_SerialPort_Label.AutoSize = true;
			this.BtCaliper_SerialPort_Label.Location = new System.Drawing.Point(3, 7);
			this.BtCaliper_SerialPort_Label.Margin = new System.Windows.Forms.Padding(3, 0, 10, 0);
			this.BtCaliper_SerialPort_Label.Name = "BtCaliper_SerialPort_Label";
			this.BtCaliper_SerialPort_Label.Size = new System.Drawing.Size(108, 13);
			this.BtCaliper_SerialPort_Label.TabIndex = 12;
			this.BtCaliper_SerialPort_Label.Text = "Bluetooth serial port:";
			// 
			// BtCaliper_SerialPort_ComboBox
			// 
			this.BtCaliper_SerialPort_ComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.BtCaliper_SerialPort_ComboBox.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.BtCaliper_SerialPort_ComboBox.Location = new System.Drawing.Point(131, 3);
			this.BtCaliper_SerialPort_ComboBox.Margin = new System.Windows.Forms.Padding(10, 3, 3, 3);
			this.BtCaliper_SerialPort_ComboBox.Name = "BtCaliper_SerialPort_ComboBox";
			this.BtCaliper_SerialPort_ComboBox.SelectedIndex = -1;
			this.BtCaliper_SerialPort_ComboBox.ShowProgressBar = false;
			this.BtCaliper_SerialPort_ComboBox.Size = new System.Drawing.Size(382, 22);
			this.BtCaliper_SerialPort_ComboBox.TabIndex = 10;
			// 
			// findBluetoothCaliperButton
			// 
			this.findBluetoothCaliperButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.findBluetoothCaliperButton.AutoSize = true;
			this.findBluetoothCaliperButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.findBluetoothCaliperButton.Location = new System.Drawing.Point(420, 33);
			this.findBluetoothCaliperButton.Name = "findBluetoothCaliperButton";
			this.findBluetoothCaliperButton.Padding = new System.Windows.Forms.Padding(15, 0, 15, 0);
			this.findBluetoothCaliperButton.Size = new System.Drawing.Size(93, 23);
			this.findBluetoothCaliperButton.TabIndex = 12;
			this.findBluetoothCaliperButton.Text = "Bluetooth";
			this.findBluetoothCaliperButton.UseVisualStyleBackColor = true;
			// 
			// ContextHelp_CaliperDevice_BluetoothSerialPortSelection
			// 
			this.ContextHelp_CaliperDevice_BluetoothSerialPortSelection.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.ContextHelp_CaliperDevice_BluetoothSerialPortSelection.AutoSize = true;
			this.ContextHelp_CaliperDevice_BluetoothSerialPortSelection.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ContextHelp_CaliperDevice_BluetoothSerialPortSelection.BackColor = System.Drawing.Color.Red;
			this.ContextHelp_CaliperDevice_BluetoothSerialPortSelection.HelpText = "";
			this.ContextHelp_CaliperDevice_BluetoothSerialPortSelection.HelpTitle = "";
			this.ContextHelp_CaliperDevice_BluetoothSerialPortSelection.Location = new System.Drawing.Point(547, 6);
			this.ContextHelp_CaliperDevice_BluetoothSerialPortSelection.Mode = ContextHelpControl.HelpMode.ShowToolTip;
			this.ContextHelp_CaliperDevice_BluetoothSerialPortSelection.Name = "ContextHelp_CaliperDevice_BluetoothSerialPortSelection";
			this.ContextHelp_CaliperDevice_BluetoothSerialPortSelection.Size = new System.Drawing.Size(16, 16);
			this.ContextHelp_CaliperDevice_BluetoothSerialPortSelection.TabIndex = 14;
			this.ContextHelp_CaliperDevice_BluetoothSerialPortSelection.TabStop = false;
			// 
			// RefreshSerialPorts_Button
			// 
			this.RefreshSerialPorts_Button.AutoSize = true;
			this.RefreshSerialPorts_Button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.RefreshSerialPorts_Button.Image = ((System.Drawing.Image)(resources.GetObject("RefreshSerialPorts_Button.Image")));
			this.RefreshSerialPorts_Button.Location = new System.Drawing.Point(519, 3);
			this.RefreshSerialPorts_Button.Name = "RefreshSerialPorts_Button";
			this.RefreshSerialPorts_Button.Size = new System.Drawing.Size(22, 22);
			this.RefreshSerialPorts_Button.TabIndex = 11;
			this.RefreshSerialPorts_Button.UseVisualStyleBackColor = true;
			this.RefreshSerialPorts_Button.Click += new System.EventHandler(this.RefreshSerialPorts_Button_Click);
			// 
			// NewProjects_TabPage
			// 
			this.NewProjects_TabPage.AutoScroll = true;
			this.NewProjects_TabPage.Controls.Add(this.tableLayoutPanel19);
			this.NewProjects_TabPage.Location = new System.Drawing.Point(4, 22);
			this.NewProjects_TabPage.Name = "NewProjects_TabPage";
			this.NewProjects_TabPage.Padding = new System.Windows.Forms.Padding(3);
			this.NewProjects_TabPage.Size = new System.Drawing.Size(568, 279);
			this.NewProjects_TabPage.TabIndex = 4;
			this.NewProjects_TabPage.Text = "New projects";
			this.NewProjects_TabPage.UseVisualStyleBackColor = true;
			// 
			// tableLayoutPanel19
			// 
			this.tableLayoutPanel19.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel19.ColumnCount = 2;
			this.tableLayoutPanel19.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel19.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel19.Controls.Add(this.ResetAdvancedToDefault_Button, 1, 0);
			this.tableLayoutPanel19.Controls.Add(this.Advanced_ProjectOptionsControl, 0, 1);
			this.tableLayoutPanel19.Controls.Add(this.NewProjectParams_Label, 0, 0);
			this.tableLayoutPanel19.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel19.Location = new System.Drawing.Point(3, 3);
			this.tableLayoutPanel19.Name = "tableLayoutPanel19";
			this.tableLayoutPanel19.RowCount = 2;
			this.tableLayoutPanel19.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel19.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel19.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel19.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel19.Size = new System.Drawing.Size(562, 273);
			this.tableLayoutPanel19.TabIndex = 0;
			// 
			// ResetAdvancedToDefault_Button
			// 
			this.ResetAdvancedToDefault_Button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.ResetAdvancedToDefault_Button.AutoSize = true;
			this.ResetAdvancedToDefault_Button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ResetAdvancedToDefault_Button.Location = new System.Drawing.Point(448, 3);
			this.ResetAdvancedToDefault_Button.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.ResetAdvancedToDefault_Button.Name = "ResetAdvancedToDefault_Button";
			this.ResetAdvancedToDefault_Button.Padding = new System.Windows.Forms.Padding(8, 2, 8, 2);
			this.ResetAdvancedToDefault_Button.Size = new System.Drawing.Size(111, 27);
			this.ResetAdvancedToDefault_Button.TabIndex = 28;
			this.ResetAdvancedToDefault_Button.Text = "Reset to default";
			this.ResetAdvancedToDefault_Button.UseVisualStyleBackColor = true;
			this.ResetAdvancedToDefault_Button.Click += new System.EventHandler(this.ResetAdvancedToDefault_Button_Click);
			// 
			// Advanced_ProjectOptionsControl
			// 
			this.Advanced_ProjectOptionsControl.AutoSize = true;
			this.Advanced_ProjectOptionsControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel19.SetColumnSpan(this.Advanced_ProjectOptionsControl, 2);
			this.Advanced_ProjectOptionsControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Advanced_ProjectOptionsControl.Location = new System.Drawing.Point(3, 30);
			this.Advanced_ProjectOptionsControl.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
			this.Advanced_ProjectOptionsControl.Name = "Advanced_ProjectOptionsControl";
			this.Advanced_ProjectOptionsControl.Size = new System.Drawing.Size(556, 243);
			this.Advanced_ProjectOptionsControl.TabIndex = 26;
			// 
			// NewProjectParams_Label
			// 
			this.NewProjectParams_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.NewProjectParams_Label.AutoSize = true;
			this.NewProjectParams_Label.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.NewProjectParams_Label.Location = new System.Drawing.Point(10, 8);
			this.NewProjectParams_Label.Margin = new System.Windows.Forms.Padding(10, 3, 3, 3);
			this.NewProjectParams_Label.Name = "NewProjectParams_Label";
			this.NewProjectParams_Label.Size = new System.Drawing.Size(144, 13);
			this.NewProjectParams_Label.TabIndex = 27;
			this.NewProjectParams_Label.Text = "New project parameters";
			// 
			// tableLayoutPanel10
			// 
			this.tableLayoutPanel10.AutoSize = true;
			this.tableLayoutPanel10.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel10.ColumnCount = 1;
			this.tableLayoutPanel10.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel10.Controls.Add(this.tableLayoutPanel12, 0, 1);
			this.tableLayoutPanel10.Controls.Add(this.Category_TabControl, 0, 0);
			this.tableLayoutPanel10.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel10.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel10.Name = "tableLayoutPanel10";
			this.tableLayoutPanel10.RowCount = 2;
			this.tableLayoutPanel10.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel10.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel10.Size = new System.Drawing.Size(584, 351);
			this.tableLayoutPanel10.TabIndex = 10;
			// 
			// Debug_TabPage
			// 
			this.Debug_TabPage.Controls.Add(this.UnlockVelocityLimits_CheckBox);
			this.Debug_TabPage.Location = new System.Drawing.Point(4, 22);
			this.Debug_TabPage.Name = "Debug_TabPage";
			this.Debug_TabPage.Padding = new System.Windows.Forms.Padding(3);
			this.Debug_TabPage.Size = new System.Drawing.Size(568, 279);
			this.Debug_TabPage.TabIndex = 6;
			this.Debug_TabPage.Text = "Debug";
			this.Debug_TabPage.UseVisualStyleBackColor = true;
			// 
			// UnlockVelocityLimits_CheckBox
			// 
			this.UnlockVelocityLimits_CheckBox.AutoSize = true;
			this.UnlockVelocityLimits_CheckBox.Location = new System.Drawing.Point(11, 11);
			this.UnlockVelocityLimits_CheckBox.Name = "UnlockVelocityLimits_CheckBox";
			this.UnlockVelocityLimits_CheckBox.Size = new System.Drawing.Size(123, 17);
			this.UnlockVelocityLimits_CheckBox.TabIndex = 0;
			this.UnlockVelocityLimits_CheckBox.Text = "Unlock velocity limits";
			this.UnlockVelocityLimits_CheckBox.UseVisualStyleBackColor = true;
			// 
			// ApplicationOptionsForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ClientSize = new System.Drawing.Size(584, 351);
			this.Controls.Add(this.tableLayoutPanel10);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ApplicationOptionsForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Options";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ApplicationOptionsForm_FormClosed);
			this.tableLayoutPanel5.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericUpDown2)).EndInit();
			this.tableLayoutPanel12.ResumeLayout(false);
			this.tableLayoutPanel12.PerformLayout();
			this.Category_TabControl.ResumeLayout(false);
			this.Account_TabPage.ResumeLayout(false);
			this.Account_TabPage.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.ProjectRecovery_GroupBox.ResumeLayout(false);
			this.ProjectRecovery_GroupBox.PerformLayout();
			this.tableLayoutPanel4.ResumeLayout(false);
			this.tableLayoutPanel4.PerformLayout();
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.tableLayoutPanel6.ResumeLayout(false);
			this.tableLayoutPanel6.PerformLayout();
			this.Ui_TabPage.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ImageContainerSizeLimit_TableLayoutPanel.ResumeLayout(false);
			this.ImageContainerSizeLimit_TableLayoutPanel.PerformLayout();
			this.Reader_TabPage.ResumeLayout(false);
			this.tableLayoutPanel16.ResumeLayout(false);
			this.tableLayoutPanel16.PerformLayout();
			this.Caliper_TabPage.ResumeLayout(false);
			this.tableLayoutPanel11.ResumeLayout(false);
			this.tableLayoutPanel11.PerformLayout();
			this.NewProjects_TabPage.ResumeLayout(false);
			this.tableLayoutPanel19.ResumeLayout(false);
			this.tableLayoutPanel19.PerformLayout();
			this.tableLayoutPanel10.ResumeLayout(false);
			this.tableLayoutPanel10.PerformLayout();
			this.Debug_TabPage.ResumeLayout(false);
			this.Debug_TabPage.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
		private System.Windows.Forms.NumericUpDown numericUpDown2;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel12;
		private System.Windows.Forms.Button Ok_Button;
		private System.Windows.Forms.Button Cancel_Button;
		private System.Windows.Forms.TabControl Category_TabControl;
		private System.Windows.Forms.TabPage Ui_TabPage;
		private System.Windows.Forms.TabPage Reader_TabPage;
		private System.Windows.Forms.TabPage Caliper_TabPage;
		private System.Windows.Forms.TabPage NewProjects_TabPage;
		private System.Windows.Forms.Label Units_Label;
		private System.Windows.Forms.ComboBox Units_ComboBox;
		private System.Windows.Forms.Label Language_Label;
		private System.Windows.Forms.ComboBox Language_ComboBox;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel16;
		private System.Windows.Forms.Button SerialPortDiagnostics_Button;
		private System.Windows.Forms.Button ReaderConfig_Button;
		private System.Windows.Forms.Label ReaderConfig_Label;
		private System.Windows.Forms.Label PortDiagnostics_Label;
		private System.Windows.Forms.Label SelectReader_Label;
		private System.Windows.Forms.ComboBox SelectReader_ComboBox;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel10;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel11;
		private System.Windows.Forms.Label BtCaliper_SerialPort_Label;
		private SerialPortComboBox BtCaliper_SerialPort_ComboBox;
		private ContextHelpControl ContextHelp_Ui_MeasurementSystem;
		private ContextHelpControl ContextHelp_Ui_Language;
		private ContextHelpControl ContextHelp_ReaderDevice_ReaderConfig;
		private ContextHelpControl ContextHelp_ReaderDevice_PortDiagnostics;
		private ContextHelpControl ContextHelp_CaliperDevice_BluetoothSerialPortSelection;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel19;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.TabPage Account_TabPage;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.Button findBluetoothCaliperButton;
		private System.Windows.Forms.Button RefreshSerialPorts_Button;
		private System.Windows.Forms.CheckBox FilterDiagnosticsPorts_CheckBox;
		private System.Windows.Forms.GroupBox ProjectRecovery_GroupBox;
		private System.Windows.Forms.Button OpenRecoveryFolder_Button;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label MaxDiskSpace_Label;
		private System.Windows.Forms.Label ProjectRecoveryExplanation_Label;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel6;
		private System.Windows.Forms.Label RecoveryDirSize_Label;
		private System.Windows.Forms.Label FreeSpace_Label;
		private System.Windows.Forms.Label FreeSpaceValue_Label;
		private System.Windows.Forms.Label RecoveryDirSizeValue_Label;
		private ProjectOptionsControl Advanced_ProjectOptionsControl;
		private System.Windows.Forms.Label NewProjectParams_Label;
		private System.Windows.Forms.CheckBox Ui_SoftwareRenderOnly_CheckBox;
		private ContextHelpControl ContextHelp_Ui_SoftwareRenderOnly;
		private System.Windows.Forms.Button ResetAdvancedToDefault_Button;
		private Zennorio.WinForms.Utils.ZennorioNumericUpDown MaxRecoverySize_NumericUpDown;
		private System.Windows.Forms.TableLayoutPanel ImageContainerSizeLimit_TableLayoutPanel;
		private System.Windows.Forms.Label ImageContainerSizeLimit_Label;
		private System.Windows.Forms.Button ResetImageContainerSizeLimit_Button;
		private System.Windows.Forms.Label label3;
		private Zennorio.WinForms.Utils.ZennorioNumericUpDown ImageContainerSizeLimit_NumericUpDown;
		private ContextHelpControl ImageContainerSizeLimit_ContextHelpControl;
		private System.Windows.Forms.TabPage Debug_TabPage;
		private System.Windows.Forms.CheckBox UnlockVelocityLimits_CheckBox;
	}
}
