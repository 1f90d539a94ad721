namespace Zennorio.Gps
{
	partial class EditGpsForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
		private System.Windows.Forms.TextBox Gps_TextBox;
		private System.Windows.Forms.TableLayoutPanel OkCancel_TableLayoutPanel;
		private System.Windows.Forms.Button OK_Button;
		private System.Windows.Forms.Button Cancel_Button;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.TableLayoutPanel ConnectionError_TableLayoutPanel;
		private System.Windows.Forms.Label ConnectionError_Label;
		private System.Windows.Forms.Button ConnectionError_Button;
		private System.Windows.Forms.GroupBox Map_GroupBox;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton ZoomIn_ToolStripButton;
		private System.Windows.Forms.ToolStripButton ZoomOut_ToolStripButton;
		private System.Windows.Forms.Button LoadGpsFrom_Button;
		private System.Windows.Forms.ContextMenuStrip LoadGpsFrom_ContextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem Android_ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem BatteryBox_ToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem Cancel_ToolStripMenuItem;
		private System.Windows.Forms.LinkLabel osmContributorsLinkLabel;

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditGpsForm));
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.osmContributorsLinkLabel = new System.Windows.Forms.LinkLabel();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.LoadGpsFrom_Button = new System.Windows.Forms.Button();
			this.Gps_TextBox = new System.Windows.Forms.TextBox();
			this.ConnectionError_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.ConnectionError_Label = new System.Windows.Forms.Label();
			this.ConnectionError_Button = new System.Windows.Forms.Button();
			this.Map_GroupBox = new System.Windows.Forms.GroupBox();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.ZoomIn_ToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.ZoomOut_ToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.OkCancel_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.OK_Button = new System.Windows.Forms.Button();
			this.Cancel_Button = new System.Windows.Forms.Button();
			this.LoadGpsFrom_ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.Android_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.BatteryBox_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.Cancel_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tableLayoutPanel.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.ConnectionError_TableLayoutPanel.SuspendLayout();
			this.Map_GroupBox.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.OkCancel_TableLayoutPanel.SuspendLayout();
			this.LoadGpsFrom_ContextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel.ColumnCount = 2;
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.Controls.Add(this.osmContributorsLinkLabel, 0, 3);
			this.tableLayoutPanel.Controls.Add(this.groupBox1, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.ConnectionError_TableLayoutPanel, 0, 1);
			this.tableLayoutPanel.Controls.Add(this.Map_GroupBox, 0, 2);
			this.tableLayoutPanel.Controls.Add(this.OkCancel_TableLayoutPanel, 1, 3);
			this.tableLayoutPanel.Location = new System.Drawing.Point(12, 12);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.RowCount = 4;
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel.Size = new System.Drawing.Size(560, 637);
			this.tableLayoutPanel.TabIndex = 3;
			// 
			// osmContributorsLinkLabel
			// 
			this.osmContributorsLinkLabel.AutoSize = true;
			this.osmContributorsLinkLabel.LinkArea = new System.Windows.Forms.LinkArea(2, 13);
			this.osmContributorsLinkLabel.Location = new System.Drawing.Point(3, 592);
			this.osmContributorsLinkLabel.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.osmContributorsLinkLabel.Name = "osmContributorsLinkLabel";
			this.osmContributorsLinkLabel.Size = new System.Drawing.Size(95, 17);
			this.osmContributorsLinkLabel.TabIndex = 13;
			this.osmContributorsLinkLabel.TabStop = true;
			this.osmContributorsLinkLabel.Text = "© OpenStreetMap";
			this.osmContributorsLinkLabel.UseCompatibleTextRendering = true;
			this.osmContributorsLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.osmContributorsLinkLabel_LinkClicked);
			// 
			// groupBox1
			// 
			this.groupBox1.AutoSize = true;
			this.groupBox1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel.SetColumnSpan(this.groupBox1, 2);
			this.groupBox1.Controls.Add(this.tableLayoutPanel1);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox1.Location = new System.Drawing.Point(3, 3);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(554, 80);
			this.groupBox1.TabIndex = 9;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "GPS:";
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.LoadGpsFrom_Button, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.Gps_TextBox, 0, 0);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 16);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(548, 61);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// LoadGpsFrom_Button
			// 
			this.LoadGpsFrom_Button.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.LoadGpsFrom_Button.AutoSize = true;
			this.LoadGpsFrom_Button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.LoadGpsFrom_Button.Location = new System.Drawing.Point(427, 29);
			this.LoadGpsFrom_Button.Name = "LoadGpsFrom_Button";
			this.LoadGpsFrom_Button.Padding = new System.Windows.Forms.Padding(10, 3, 10, 3);
			this.LoadGpsFrom_Button.Size = new System.Drawing.Size(118, 29);
			this.LoadGpsFrom_Button.TabIndex = 11;
			this.LoadGpsFrom_Button.Text = "Load GPS from...";
			this.LoadGpsFrom_Button.UseVisualStyleBackColor = true;
			this.LoadGpsFrom_Button.Click += new System.EventHandler(this.LoadGpsFrom_Button_Click);
			// 
			// Gps_TextBox
			// 
			this.Gps_TextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.Gps_TextBox.Location = new System.Drawing.Point(3, 3);
			this.Gps_TextBox.Name = "Gps_TextBox";
			this.Gps_TextBox.Size = new System.Drawing.Size(542, 20);
			this.Gps_TextBox.TabIndex = 8;
			this.Gps_TextBox.TextChanged += new System.EventHandler(this.Gps_TextBox_TextChanged);
			this.Gps_TextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Gps_TextBox_KeyDown);
			// 
			// ConnectionError_TableLayoutPanel
			// 
			this.ConnectionError_TableLayoutPanel.AutoSize = true;
			this.ConnectionError_TableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ConnectionError_TableLayoutPanel.ColumnCount = 2;
			this.tableLayoutPanel.SetColumnSpan(this.ConnectionError_TableLayoutPanel, 2);
			this.ConnectionError_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.ConnectionError_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.ConnectionError_TableLayoutPanel.Controls.Add(this.ConnectionError_Label, 0, 0);
			this.ConnectionError_TableLayoutPanel.Controls.Add(this.ConnectionError_Button, 1, 0);
			this.ConnectionError_TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ConnectionError_TableLayoutPanel.Location = new System.Drawing.Point(3, 92);
			this.ConnectionError_TableLayoutPanel.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
			this.ConnectionError_TableLayoutPanel.Name = "ConnectionError_TableLayoutPanel";
			this.ConnectionError_TableLayoutPanel.RowCount = 1;
			this.ConnectionError_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.ConnectionError_TableLayoutPanel.Size = new System.Drawing.Size(554, 35);
			this.ConnectionError_TableLayoutPanel.TabIndex = 10;
			// 
			// ConnectionError_Label
			// 
			this.ConnectionError_Label.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.ConnectionError_Label.AutoSize = true;
			this.ConnectionError_Label.ForeColor = System.Drawing.Color.Firebrick;
			this.ConnectionError_Label.Location = new System.Drawing.Point(257, 11);
			this.ConnectionError_Label.Name = "ConnectionError_Label";
			this.ConnectionError_Label.Size = new System.Drawing.Size(145, 13);
			this.ConnectionError_Label.TabIndex = 0;
			this.ConnectionError_Label.Text = "Map service connection error";
			// 
			// ConnectionError_Button
			// 
			this.ConnectionError_Button.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.ConnectionError_Button.AutoSize = true;
			this.ConnectionError_Button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ConnectionError_Button.Location = new System.Drawing.Point(408, 3);
			this.ConnectionError_Button.Name = "ConnectionError_Button";
			this.ConnectionError_Button.Padding = new System.Windows.Forms.Padding(10, 3, 10, 3);
			this.ConnectionError_Button.Size = new System.Drawing.Size(143, 29);
			this.ConnectionError_Button.TabIndex = 1;
			this.ConnectionError_Button.Text = "Copy error to clipboard";
			this.ConnectionError_Button.UseVisualStyleBackColor = true;
			this.ConnectionError_Button.Click += new System.EventHandler(this.ConnectionError_Button_Click);
			// 
			// Map_GroupBox
			// 
			this.tableLayoutPanel.SetColumnSpan(this.Map_GroupBox, 2);
			this.Map_GroupBox.Controls.Add(this.toolStrip1);
			this.Map_GroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Map_GroupBox.Location = new System.Drawing.Point(3, 136);
			this.Map_GroupBox.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
			this.Map_GroupBox.Name = "Map_GroupBox";
			this.Map_GroupBox.Size = new System.Drawing.Size(554, 453);
			this.Map_GroupBox.TabIndex = 11;
			this.Map_GroupBox.TabStop = false;
			this.Map_GroupBox.Text = "Map:";
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ZoomIn_ToolStripButton,
            this.ZoomOut_ToolStripButton});
			this.toolStrip1.Location = new System.Drawing.Point(3, 16);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(548, 25);
			this.toolStrip1.TabIndex = 0;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// ZoomIn_ToolStripButton
			// 
			this.ZoomIn_ToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.ZoomIn_ToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("ZoomIn_ToolStripButton.Image")));
			this.ZoomIn_ToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.ZoomIn_ToolStripButton.Name = "ZoomIn_ToolStripButton";
			this.ZoomIn_ToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.ZoomIn_ToolStripButton.Click += new System.EventHandler(this.ZoomIn_ToolStripButton_Click);
			// 
			// ZoomOut_ToolStripButton
			// 
			this.ZoomOut_ToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.ZoomOut_ToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("ZoomOut_ToolStripButton.Image")));
			this.ZoomOut_ToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.ZoomOut_ToolStripButton.Name = "ZoomOut_ToolStripButton";
			this.ZoomOut_ToolStripButton.Size = new System.Drawing.Size(23, 22);
			this.ZoomOut_ToolStripButton.Click += new System.EventHandler(this.ZoomOut_ToolStripButton_Click);
			// 
			// OkCancel_TableLayoutPanel
			// 
			this.OkCancel_TableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.OkCancel_TableLayoutPanel.AutoSize = true;
			this.OkCancel_TableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.OkCancel_TableLayoutPanel.ColumnCount = 2;
			this.OkCancel_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.OkCancel_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.OkCancel_TableLayoutPanel.Controls.Add(this.OK_Button, 0, 0);
			this.OkCancel_TableLayoutPanel.Controls.Add(this.Cancel_Button, 1, 0);
			this.OkCancel_TableLayoutPanel.Location = new System.Drawing.Point(426, 602);
			this.OkCancel_TableLayoutPanel.Margin = new System.Windows.Forms.Padding(0, 10, 0, 0);
			this.OkCancel_TableLayoutPanel.Name = "OkCancel_TableLayoutPanel";
			this.OkCancel_TableLayoutPanel.RowCount = 1;
			this.OkCancel_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.OkCancel_TableLayoutPanel.Size = new System.Drawing.Size(134, 35);
			this.OkCancel_TableLayoutPanel.TabIndex = 2;
			// 
			// OK_Button
			// 
			this.OK_Button.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.OK_Button.AutoSize = true;
			this.OK_Button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.OK_Button.Location = new System.Drawing.Point(3, 3);
			this.OK_Button.Name = "OK_Button";
			this.OK_Button.Padding = new System.Windows.Forms.Padding(10, 3, 10, 3);
			this.OK_Button.Size = new System.Drawing.Size(52, 29);
			this.OK_Button.TabIndex = 0;
			this.OK_Button.Text = "OK";
			this.OK_Button.UseVisualStyleBackColor = true;
			this.OK_Button.Click += new System.EventHandler(this.OK_Button_Click);
			// 
			// Cancel_Button
			// 
			this.Cancel_Button.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.Cancel_Button.AutoSize = true;
			this.Cancel_Button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Cancel_Button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel_Button.Location = new System.Drawing.Point(61, 3);
			this.Cancel_Button.Name = "Cancel_Button";
			this.Cancel_Button.Padding = new System.Windows.Forms.Padding(10, 3, 10, 3);
			this.Cancel_Button.Size = new System.Drawing.Size(70, 29);
			this.Cancel_Button.TabIndex = 1;
			this.Cancel_Button.Text = "Cancel";
			this.Cancel_Button.UseVisualStyleBackColor = true;
			// 
			// LoadGpsFrom_ContextMenuStrip
			// 
			this.LoadGpsFrom_ContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Android_ToolStripMenuItem,
            this.BatteryBox_ToolStripMenuItem,
            this.toolStripSeparator1,
            this.Cancel_ToolStripMenuItem});
			this.LoadGpsFrom_ContextMenuStrip.Name = "LoadGpsFrom_ContextMenuStrip";
			this.LoadGpsFrom_ContextMenuStrip.Size = new System.Drawing.Size(134, 76);
			// 
			// Android_ToolStripMenuItem
			// 
			this.Android_ToolStripMenuItem.Name = "Android_ToolStripMenuItem";
			this.Android_ToolStripMenuItem.Size = new System.Drawing.Size(133, 22);
			this.Android_ToolStripMenuItem.Text = "Android";
			this.Android_ToolStripMenuItem.Click += new System.EventHandler(this.Android_ToolStripMenuItem_Click);
			// 
			// BatteryBox_ToolStripMenuItem
			// 
			this.BatteryBox_ToolStripMenuItem.Name = "BatteryBox_ToolStripMenuItem";
			this.BatteryBox_ToolStripMenuItem.Size = new System.Drawing.Size(133, 22);
			this.BatteryBox_ToolStripMenuItem.Text = "Battery box";
			this.BatteryBox_ToolStripMenuItem.Click += new System.EventHandler(this.BatteryBox_ToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(130, 6);
			// 
			// Cancel_ToolStripMenuItem
			// 
			this.Cancel_ToolStripMenuItem.Name = "Cancel_ToolStripMenuItem";
			this.Cancel_ToolStripMenuItem.Size = new System.Drawing.Size(133, 22);
			this.Cancel_ToolStripMenuItem.Text = "Cancel";
			this.Cancel_ToolStripMenuItem.Click += new System.EventHandler(this.Cancel_ToolStripMenuItem_Click);
			// 
			// EditGpsForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(584, 661);
			this.Controls.Add(this.tableLayoutPanel);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(300, 300);
			this.Name = "EditGpsForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "GPS";
			this.Load += new System.EventHandler(this.EditGpsForm_Load);
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ConnectionError_TableLayoutPanel.ResumeLayout(false);
			this.ConnectionError_TableLayoutPanel.PerformLayout();
			this.Map_GroupBox.ResumeLayout(false);
			this.Map_GroupBox.PerformLayout();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.OkCancel_TableLayoutPanel.ResumeLayout(false);
			this.OkCancel_TableLayoutPanel.PerformLayout();
			this.LoadGpsFrom_ContextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
