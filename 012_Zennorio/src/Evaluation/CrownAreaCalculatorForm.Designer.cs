namespace Zennorio.Evaluation
{
	partial class CrownAreaCalculatorForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CrownAreaCalculatorForm));
			this.tableLayoutPanelTop = new System.Windows.Forms.TableLayoutPanel();
			this.EllipseFactor_PictureBox = new System.Windows.Forms.PictureBox();
			this.Height_PictureBox = new System.Windows.Forms.PictureBox();
			this.CrownWidth_Label = new System.Windows.Forms.Label();
			this.Width_PictureBox = new System.Windows.Forms.PictureBox();
			this.Width_MUNumeric = new Zennorio.Gui.MeasurementUnitNumeric();
			this.CrownHeight_Label = new System.Windows.Forms.Label();
			this.Area_Label = new System.Windows.Forms.Label();
			this.AreaValue_Label = new System.Windows.Forms.Label();
			this.Height_MUNumeric = new Zennorio.Gui.MeasurementUnitNumeric();
			this.EllipseFactor_RadioButton = new System.Windows.Forms.RadioButton();
			this.TriangleFactor_RadioButton = new System.Windows.Forms.RadioButton();
			this.RectangleFactor_RadioButton = new System.Windows.Forms.RadioButton();
			this.CustomFactor_RadioButton = new System.Windows.Forms.RadioButton();
			this.TraingleFactor_PictureBox = new System.Windows.Forms.PictureBox();
			this.RectangleFactor_PictureBox = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.Factor_NumericUpDown = new Zennorio.WinForms.Utils.ZennorioNumericUpDown();
			this.tableLayoutPanelOkCancel = new System.Windows.Forms.TableLayoutPanel();
			this.Ok_Button = new System.Windows.Forms.Button();
			this.Cancel_Button = new System.Windows.Forms.Button();
			this.tableLayoutPanelTop.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.EllipseFactor_PictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Height_PictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Width_PictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.TraingleFactor_PictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.RectangleFactor_PictureBox)).BeginInit();
			this.tableLayoutPanelOkCancel.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanelTop
			// 
			this.tableLayoutPanelTop.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanelTop.AutoSize = true;
			this.tableLayoutPanelTop.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanelTop.ColumnCount = 3;
			this.tableLayoutPanelTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanelTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanelTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanelTop.Controls.Add(this.EllipseFactor_PictureBox, 1, 2);
			this.tableLayoutPanelTop.Controls.Add(this.Height_PictureBox, 1, 1);
			this.tableLayoutPanelTop.Controls.Add(this.CrownWidth_Label, 0, 0);
			this.tableLayoutPanelTop.Controls.Add(this.Width_PictureBox, 1, 0);
			this.tableLayoutPanelTop.Controls.Add(this.Width_MUNumeric, 2, 0);
			this.tableLayoutPanelTop.Controls.Add(this.CrownHeight_Label, 0, 1);
			this.tableLayoutPanelTop.Controls.Add(this.Area_Label, 0, 6);
			this.tableLayoutPanelTop.Controls.Add(this.AreaValue_Label, 2, 6);
			this.tableLayoutPanelTop.Controls.Add(this.Height_MUNumeric, 2, 1);
			this.tableLayoutPanelTop.Controls.Add(this.EllipseFactor_RadioButton, 0, 2);
			this.tableLayoutPanelTop.Controls.Add(this.TriangleFactor_RadioButton, 0, 3);
			this.tableLayoutPanelTop.Controls.Add(this.RectangleFactor_RadioButton, 0, 4);
			this.tableLayoutPanelTop.Controls.Add(this.CustomFactor_RadioButton, 0, 5);
			this.tableLayoutPanelTop.Controls.Add(this.TraingleFactor_PictureBox, 1, 3);
			this.tableLayoutPanelTop.Controls.Add(this.RectangleFactor_PictureBox, 1, 4);
			this.tableLayoutPanelTop.Controls.Add(this.label1, 2, 2);
			this.tableLayoutPanelTop.Controls.Add(this.label2, 2, 3);
			this.tableLayoutPanelTop.Controls.Add(this.label3, 2, 4);
			this.tableLayoutPanelTop.Controls.Add(this.Factor_NumericUpDown, 2, 5);
			this.tableLayoutPanelTop.Location = new System.Drawing.Point(10, 10);
			this.tableLayoutPanelTop.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanelTop.Name = "tableLayoutPanelTop";
			this.tableLayoutPanelTop.RowCount = 7;
			this.tableLayoutPanelTop.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanelTop.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanelTop.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanelTop.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanelTop.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanelTop.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanelTop.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanelTop.Size = new System.Drawing.Size(245, 173);
			this.tableLayoutPanelTop.TabIndex = 0;
			// 
			// EllipseFactor_PictureBox
			// 
			this.EllipseFactor_PictureBox.Image = ((System.Drawing.Image)(resources.GetObject("EllipseFactor_PictureBox.Image")));
			this.EllipseFactor_PictureBox.Location = new System.Drawing.Point(116, 56);
			this.EllipseFactor_PictureBox.Name = "EllipseFactor_PictureBox";
			this.EllipseFactor_PictureBox.Size = new System.Drawing.Size(16, 16);
			this.EllipseFactor_PictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.EllipseFactor_PictureBox.TabIndex = 14;
			this.EllipseFactor_PictureBox.TabStop = false;
			// 
			// Height_PictureBox
			// 
			this.Height_PictureBox.Image = ((System.Drawing.Image)(resources.GetObject("Height_PictureBox.Image")));
			this.Height_PictureBox.Location = new System.Drawing.Point(116, 30);
			this.Height_PictureBox.Name = "Height_PictureBox";
			this.Height_PictureBox.Size = new System.Drawing.Size(16, 16);
			this.Height_PictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.Height_PictureBox.TabIndex = 4;
			this.Height_PictureBox.TabStop = false;
			// 
			// CrownWidth_Label
			// 
			this.CrownWidth_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.CrownWidth_Label.AutoSize = true;
			this.CrownWidth_Label.Location = new System.Drawing.Point(0, 7);
			this.CrownWidth_Label.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
			this.CrownWidth_Label.Name = "CrownWidth_Label";
			this.CrownWidth_Label.Size = new System.Drawing.Size(71, 13);
			this.CrownWidth_Label.TabIndex = 0;
			this.CrownWidth_Label.Text = "Crown width:";
			// 
			// Width_PictureBox
			// 
			this.Width_PictureBox.Image = ((System.Drawing.Image)(resources.GetObject("Width_PictureBox.Image")));
			this.Width_PictureBox.Location = new System.Drawing.Point(116, 3);
			this.Width_PictureBox.Name = "Width_PictureBox";
			this.Width_PictureBox.Size = new System.Drawing.Size(16, 16);
			this.Width_PictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.Width_PictureBox.TabIndex = 1;
			this.Width_PictureBox.TabStop = false;
			// 
			// Width_MUNumeric
			// 
			this.Width_MUNumeric.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Width_MUNumeric.DecimalPlaces = 1;
			this.Width_MUNumeric.Dock = System.Windows.Forms.DockStyle.Left;
			this.Width_MUNumeric.Location = new System.Drawing.Point(138, 3);
			this.Width_MUNumeric.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.Width_MUNumeric.Name = "Width_MUNumeric";
			this.Width_MUNumeric.NumericSize = new System.Drawing.Size(71, 21);
			this.Width_MUNumeric.Size = new System.Drawing.Size(107, 21);
			this.Width_MUNumeric.TabIndex = 1;
			this.Width_MUNumeric.NullableValueChanged += new System.EventHandler(this.MeasurementNumericUpDown_NullableValueChanged);
			// 
			// CrownHeight_Label
			// 
			this.CrownHeight_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.CrownHeight_Label.AutoSize = true;
			this.CrownHeight_Label.Location = new System.Drawing.Point(0, 33);
			this.CrownHeight_Label.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
			this.CrownHeight_Label.Name = "CrownHeight_Label";
			this.CrownHeight_Label.Size = new System.Drawing.Size(75, 13);
			this.CrownHeight_Label.TabIndex = 2;
			this.CrownHeight_Label.Text = "Crown height:";
			// 
			// Area_Label
			// 
			this.Area_Label.AutoSize = true;
			this.Area_Label.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.Area_Label.Location = new System.Drawing.Point(0, 148);
			this.Area_Label.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
			this.Area_Label.Name = "Area_Label";
			this.Area_Label.Padding = new System.Windows.Forms.Padding(0, 12, 0, 0);
			this.Area_Label.Size = new System.Drawing.Size(98, 25);
			this.Area_Label.TabIndex = 12;
			this.Area_Label.Text = "Calculated area:";
			// 
			// AreaValue_Label
			// 
			this.AreaValue_Label.AutoSize = true;
			this.AreaValue_Label.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.AreaValue_Label.Location = new System.Drawing.Point(138, 148);
			this.AreaValue_Label.Name = "AreaValue_Label";
			this.AreaValue_Label.Padding = new System.Windows.Forms.Padding(0, 12, 0, 0);
			this.AreaValue_Label.Size = new System.Drawing.Size(14, 25);
			this.AreaValue_Label.TabIndex = 13;
			this.AreaValue_Label.Text = "0";
			// 
			// Height_MUNumeric
			// 
			this.Height_MUNumeric.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Height_MUNumeric.DecimalPlaces = 1;
			this.Height_MUNumeric.Dock = System.Windows.Forms.DockStyle.Left;
			this.Height_MUNumeric.Location = new System.Drawing.Point(138, 30);
			this.Height_MUNumeric.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
			this.Height_MUNumeric.Name = "Height_MUNumeric";
			this.Height_MUNumeric.NumericSize = new System.Drawing.Size(70, 20);
			this.Height_MUNumeric.Size = new System.Drawing.Size(106, 20);
			this.Height_MUNumeric.TabIndex = 3;
			this.Height_MUNumeric.NullableValueChanged += new System.EventHandler(this.MeasurementNumericUpDown_NullableValueChanged);
			// 
			// EllipseFactor_RadioButton
			// 
			this.EllipseFactor_RadioButton.AutoSize = true;
			this.EllipseFactor_RadioButton.Location = new System.Drawing.Point(13, 56);
			this.EllipseFactor_RadioButton.Margin = new System.Windows.Forms.Padding(13, 3, 3, 3);
			this.EllipseFactor_RadioButton.Name = "EllipseFactor_RadioButton";
			this.EllipseFactor_RadioButton.Size = new System.Drawing.Size(54, 17);
			this.EllipseFactor_RadioButton.TabIndex = 4;
			this.EllipseFactor_RadioButton.TabStop = true;
			this.EllipseFactor_RadioButton.Text = "Ellipse";
			this.EllipseFactor_RadioButton.UseVisualStyleBackColor = true;
			this.EllipseFactor_RadioButton.CheckedChanged += new System.EventHandler(this.Factor_Changed);
			// 
			// TriangleFactor_RadioButton
			// 
			this.TriangleFactor_RadioButton.AutoSize = true;
			this.TriangleFactor_RadioButton.Location = new System.Drawing.Point(13, 79);
			this.TriangleFactor_RadioButton.Margin = new System.Windows.Forms.Padding(13, 3, 3, 3);
			this.TriangleFactor_RadioButton.Name = "TriangleFactor_RadioButton";
			this.TriangleFactor_RadioButton.Size = new System.Drawing.Size(63, 17);
			this.TriangleFactor_RadioButton.TabIndex = 6;
			this.TriangleFactor_RadioButton.TabStop = true;
			this.TriangleFactor_RadioButton.Text = "Triangle";
			this.TriangleFactor_RadioButton.UseVisualStyleBackColor = true;
			this.TriangleFactor_RadioButton.CheckedChanged += new System.EventHandler(this.Factor_Changed);
			// 
			// RectangleFactor_RadioButton
			// 
			this.RectangleFactor_RadioButton.AutoSize = true;
			this.RectangleFactor_RadioButton.Location = new System.Drawing.Point(13, 102);
			this.RectangleFactor_RadioButton.Margin = new System.Windows.Forms.Padding(13, 3, 3, 3);
			this.RectangleFactor_RadioButton.Name = "RectangleFactor_RadioButton";
			this.RectangleFactor_RadioButton.Size = new System.Drawing.Size(73, 17);
			this.RectangleFactor_RadioButton.TabIndex = 8;
			this.RectangleFactor_RadioButton.TabStop = true;
			this.RectangleFactor_RadioButton.Text = "Rectangle";
			this.RectangleFactor_RadioButton.UseVisualStyleBackColor = true;
			this.RectangleFactor_RadioButton.CheckedChanged += new System.EventHandler(this.Factor_Changed);
			// 
			// CustomFactor_RadioButton
			// 
			this.CustomFactor_RadioButton.AutoSize = true;
			this.CustomFactor_RadioButton.Location = new System.Drawing.Point(13, 125);
			this.CustomFactor_RadioButton.Margin = new System.Windows.Forms.Padding(13, 3, 3, 3);
			this.CustomFactor_RadioButton.Name = "CustomFactor_RadioButton";
			this.CustomFactor_RadioButton.Size = new System.Drawing.Size(97, 17);
			this.CustomFactor_RadioButton.TabIndex = 10;
			this.CustomFactor_RadioButton.TabStop = true;
			this.CustomFactor_RadioButton.Text = "Custom factor:";
			this.CustomFactor_RadioButton.UseVisualStyleBackColor = true;
			this.CustomFactor_RadioButton.CheckedChanged += new System.EventHandler(this.Factor_Changed);
			// 
			// TraingleFactor_PictureBox
			// 
			this.TraingleFactor_PictureBox.Image = ((System.Drawing.Image)(resources.GetObject("TraingleFactor_PictureBox.Image")));
			this.TraingleFactor_PictureBox.Location = new System.Drawing.Point(116, 79);
			this.TraingleFactor_PictureBox.Name = "TraingleFactor_PictureBox";
			this.TraingleFactor_PictureBox.Size = new System.Drawing.Size(16, 16);
			this.TraingleFactor_PictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.TraingleFactor_PictureBox.TabIndex = 15;
			this.TraingleFactor_PictureBox.TabStop = false;
			// 
			// RectangleFactor_PictureBox
			// 
			this.RectangleFactor_PictureBox.Image = ((System.Drawing.Image)(resources.GetObject("RectangleFactor_PictureBox.Image")));
			this.RectangleFactor_PictureBox.Location = new System.Drawing.Point(116, 102);
			this.RectangleFactor_PictureBox.Name = "RectangleFactor_PictureBox";
			this.RectangleFactor_PictureBox.Size = new System.Drawing.Size(16, 16);
			this.RectangleFactor_PictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.RectangleFactor_PictureBox.TabIndex = 16;
			this.RectangleFactor_PictureBox.TabStop = false;
			// 
			// label1
			// 
			this.label1.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(138, 58);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(25, 13);
			this.label1.TabIndex = 5;
			this.label1.Text = "Pi/4";
			// 
			// label2
			// 
			this.label2.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(138, 81);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(23, 13);
			this.label2.TabIndex = 7;
			this.label2.Text = "1/2";
			// 
			// label3
			// 
			this.label3.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(138, 104);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(13, 13);
			this.label3.TabIndex = 9;
			this.label3.Text = "1";
			// 
			// Factor_NumericUpDown
			// 
			this.Factor_NumericUpDown.ButtonsOnRightSide = false;
			this.Factor_NumericUpDown.DefaultDecimalPlaces = 2;
			this.Factor_NumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
			this.Factor_NumericUpDown.Location = new System.Drawing.Point(138, 125);
			this.Factor_NumericUpDown.MaxDecimalPlaces = 2;
			this.Factor_NumericUpDown.Maximum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.Factor_NumericUpDown.Name = "Factor_NumericUpDown";
			this.Factor_NumericUpDown.Size = new System.Drawing.Size(85, 20);
			this.Factor_NumericUpDown.TabIndex = 11;
			this.Factor_NumericUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.Factor_NumericUpDown.ValueChanged += new System.Action<Zennorio.WinForms.Utils.ZennorioNumericUpDown, Zennorio.WinForms.Utils.ZennorioNumericUpDown.ValueSnapshot, Zennorio.WinForms.Utils.ZennorioNumericUpDown.ValueSnapshot>(this.Factor_NumericUpDown_ValueChanged);
			// 
			// tableLayoutPanelOkCancel
			// 
			this.tableLayoutPanelOkCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanelOkCancel.AutoSize = true;
			this.tableLayoutPanelOkCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanelOkCancel.ColumnCount = 3;
			this.tableLayoutPanelOkCancel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanelOkCancel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanelOkCancel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanelOkCancel.Controls.Add(this.Ok_Button, 1, 0);
			this.tableLayoutPanelOkCancel.Controls.Add(this.Cancel_Button, 2, 0);
			this.tableLayoutPanelOkCancel.Location = new System.Drawing.Point(145, 189);
			this.tableLayoutPanelOkCancel.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanelOkCancel.Name = "tableLayoutPanelOkCancel";
			this.tableLayoutPanelOkCancel.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.tableLayoutPanelOkCancel.RowCount = 1;
			this.tableLayoutPanelOkCancel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanelOkCancel.Size = new System.Drawing.Size(110, 37);
			this.tableLayoutPanelOkCancel.TabIndex = 1;
			// 
			// Ok_Button
			// 
			this.Ok_Button.AutoSize = true;
			this.Ok_Button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Ok_Button.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Ok_Button.Location = new System.Drawing.Point(0, 8);
			this.Ok_Button.Margin = new System.Windows.Forms.Padding(0, 0, 6, 0);
			this.Ok_Button.Name = "Ok_Button";
			this.Ok_Button.Padding = new System.Windows.Forms.Padding(6, 3, 6, 3);
			this.Ok_Button.Size = new System.Drawing.Size(43, 29);
			this.Ok_Button.TabIndex = 0;
			this.Ok_Button.Text = "&OK";
			this.Ok_Button.UseVisualStyleBackColor = true;
			this.Ok_Button.Click += new System.EventHandler(this.Ok_Button_Click);
			// 
			// Cancel_Button
			// 
			this.Cancel_Button.AutoSize = true;
			this.Cancel_Button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Cancel_Button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel_Button.Location = new System.Drawing.Point(49, 8);
			this.Cancel_Button.Margin = new System.Windows.Forms.Padding(0);
			this.Cancel_Button.Name = "Cancel_Button";
			this.Cancel_Button.Padding = new System.Windows.Forms.Padding(6, 3, 6, 3);
			this.Cancel_Button.Size = new System.Drawing.Size(61, 29);
			this.Cancel_Button.TabIndex = 1;
			this.Cancel_Button.Text = "&Cancel";
			this.Cancel_Button.UseVisualStyleBackColor = true;
			this.Cancel_Button.Click += new System.EventHandler(this.Cancel_Button_Click);
			// 
			// CrownAreaCalculatorForm
			// 
			this.AcceptButton = this.Ok_Button;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.CancelButton = this.Cancel_Button;
			this.ClientSize = new System.Drawing.Size(265, 236);
			this.Controls.Add(this.tableLayoutPanelOkCancel);
			this.Controls.Add(this.tableLayoutPanelTop);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CrownAreaCalculatorForm";
			this.Padding = new System.Windows.Forms.Padding(10);
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Crown Area Calculator";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CrownAreaCalculatorForm_KeyDown);
			this.tableLayoutPanelTop.ResumeLayout(false);
			this.tableLayoutPanelTop.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.EllipseFactor_PictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Height_PictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Width_PictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.TraingleFactor_PictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.RectangleFactor_PictureBox)).EndInit();
			this.tableLayoutPanelOkCancel.ResumeLayout(false);
			this.tableLayoutPanelOkCancel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanelTop;
		private Zennorio.Gui.MeasurementUnitNumeric Height_MUNumeric;
		private System.Windows.Forms.PictureBox Height_PictureBox;
		private System.Windows.Forms.Label CrownWidth_Label;
		private System.Windows.Forms.PictureBox Width_PictureBox;
		private Zennorio.Gui.MeasurementUnitNumeric Width_MUNumeric;
		private System.Windows.Forms.Label CrownHeight_Label;
		private System.Windows.Forms.Label Area_Label;
		private System.Windows.Forms.Label AreaValue_Label;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanelOkCancel;
		private System.Windows.Forms.Button Ok_Button;
		private System.Windows.Forms.Button Cancel_Button;
		private System.Windows.Forms.RadioButton EllipseFactor_RadioButton;
		private System.Windows.Forms.RadioButton TriangleFactor_RadioButton;
		private System.Windows.Forms.RadioButton RectangleFactor_RadioButton;
		private System.Windows.Forms.RadioButton CustomFactor_RadioButton;
		private System.Windows.Forms.PictureBox EllipseFactor_PictureBox;
		private System.Windows.Forms.PictureBox TraingleFactor_PictureBox;
		private System.Windows.Forms.PictureBox RectangleFactor_PictureBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private Zennorio.WinForms.Utils.ZennorioNumericUpDown Factor_NumericUpDown;
	}
}
