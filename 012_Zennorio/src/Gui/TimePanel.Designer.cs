namespace Zennorio.Gui {
    partial class TimePanel {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing) {
            if (disposing) {
                TeardownTranslation();
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimePanel));
            this.Splitter = new System.Windows.Forms.SplitContainer();
            this.SplitterButton = new System.Windows.Forms.Button();
            this.SplitterIcons = new System.Windows.Forms.ImageList(this.components);
            this.LayerList = new LayerList();
            this.LayersLabel = new System.Windows.Forms.Label();
            this.EditorSplitter = new System.Windows.Forms.SplitContainer();
            this.GeneralEditorBox = new System.Windows.Forms.GroupBox();
            this.NoValidSpatialData_Label = new System.Windows.Forms.Label();
            this.Splitter.Panel1.SuspendLayout();
            this.Splitter.Panel2.SuspendLayout();
            this.Splitter.SuspendLayout();
            this.EditorSplitter.Panel2.SuspendLayout();
            this.EditorSplitter.SuspendLayout();
            this.SuspendLayout();
            // 
            // Splitter
            // 
            this.Splitter.BackColor = System.Drawing.SystemColors.Control;
            this.Splitter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Splitter.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.Splitter.Location = new System.Drawing.Point(0, 0);
            this.Splitter.Name = "Splitter";
            this.Splitter.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.Splitter.Panel1.Controls.Add(this.SplitterButton);
            this.Splitter.Panel1.Controls.Add(this.LayerList);
            this.Splitter.Panel1.Controls.Add(this.LayersLabel);
            this.Splitter.Panel1MinSize = 140;
            this.Splitter.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.Splitter.Panel2.Controls.Add(this.EditorSplitter);
            this.Splitter.Panel2.Controls.Add(this.NoValidSpatialData_Label);
            this.Splitter.Panel2MinSize = 100;
            this.Splitter.Size = new System.Drawing.Size(428, 231);
            this.Splitter.SplitterDistance = 162;
            this.Splitter.SplitterWidth = 8;
            this.Splitter.TabIndex = 0;
            this.Splitter.MouseEnter += new System.EventHandler(this.Splitter_MouseEnter);
            this.Splitter.MouseLeave += new System.EventHandler(this.Splitter_MouseLeave);
            this.Splitter.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Splitter_MouseUp);
            // 
            // SplitterButton
            // 
            this.SplitterButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.SplitterButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.SplitterButton.ImageKey = "Horizontal";
            this.SplitterButton.ImageList = this.SplitterIcons;
            this.SplitterButton.Location = new System.Drawing.Point(139, 1);
            this.SplitterButton.Name = "SplitterButton";
            this.SplitterButton.Size = new System.Drawing.Size(23, 23);
            this.SplitterButton.TabIndex = 4;
            this.SplitterButton.UseVisualStyleBackColor = true;
            this.SplitterButton.Click += new System.EventHandler(this.ChangeEditorSplitter);
            // 
            // SplitterIcons
            // 
            this.SplitterIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("SplitterIcons.ImageStream")));
            this.SplitterIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.SplitterIcons.Images.SetKeyName(0, "Vertical");
            this.SplitterIcons.Images.SetKeyName(1, "Horizontal");
            // 
            // LayerList
            // 
            this.LayerList.AutoSelect = true;
            this.LayerList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LayerList.Items = null;
            this.LayerList.Location = new System.Drawing.Point(0, 24);
            this.LayerList.Name = "LayerList";
            this.LayerList.NameFont = new System.Drawing.Font("Tahoma", 10F);
            this.LayerList.SelectedIndex = -1;
            this.LayerList.Size = new System.Drawing.Size(162, 207);
            this.LayerList.TabIndex = 0;
            // 
            // LayersLabel
            // 
            this.LayersLabel.AutoSize = true;
            this.LayersLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.LayersLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.LayersLabel.Location = new System.Drawing.Point(0, 0);
            this.LayersLabel.Margin = new System.Windows.Forms.Padding(0);
            this.LayersLabel.Name = "LayersLabel";
            this.LayersLabel.Padding = new System.Windows.Forms.Padding(3, 1, 0, 7);
            this.LayersLabel.Size = new System.Drawing.Size(55, 24);
            this.LayersLabel.TabIndex = 3;
            this.LayersLabel.Text = "Layers";
            // 
            // EditorSplitter
            // 
            this.EditorSplitter.BackColor = System.Drawing.SystemColors.Control;
            this.EditorSplitter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.EditorSplitter.Location = new System.Drawing.Point(0, 0);
            this.EditorSplitter.Name = "EditorSplitter";
            this.EditorSplitter.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.EditorSplitter.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.EditorSplitter.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.EditorSplitter.Panel2.Controls.Add(this.GeneralEditorBox);
            this.EditorSplitter.Size = new System.Drawing.Size(258, 231);
            this.EditorSplitter.SplitterDistance = 114;
            this.EditorSplitter.SplitterWidth = 8;
            this.EditorSplitter.TabIndex = 0;
            this.EditorSplitter.Visible = false;
            this.EditorSplitter.MouseEnter += new System.EventHandler(this.Splitter_MouseEnter);
            this.EditorSplitter.MouseLeave += new System.EventHandler(this.Splitter_MouseLeave);
            this.EditorSplitter.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Splitter_MouseUp);
            // 
            // GeneralEditorBox
            // 
            this.GeneralEditorBox.BackColor = System.Drawing.SystemColors.Control;
            this.GeneralEditorBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GeneralEditorBox.Location = new System.Drawing.Point(0, 0);
            this.GeneralEditorBox.Name = "GeneralEditorBox";
            this.GeneralEditorBox.Size = new System.Drawing.Size(258, 109);
            this.GeneralEditorBox.TabIndex = 0;
            this.GeneralEditorBox.TabStop = false;
            this.GeneralEditorBox.Text = "Processed Times";
            // 
            // NoValidSpatialData_Label
            // 
            this.NoValidSpatialData_Label.Dock = System.Windows.Forms.DockStyle.Fill;
            this.NoValidSpatialData_Label.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.NoValidSpatialData_Label.Location = new System.Drawing.Point(0, 0);
            this.NoValidSpatialData_Label.Name = "NoValidSpatialData_Label";
            this.NoValidSpatialData_Label.Size = new System.Drawing.Size(258, 231);
            this.NoValidSpatialData_Label.TabIndex = 1;
            this.NoValidSpatialData_Label.Text = "There is no valid Spatial data for this layer.";
            this.NoValidSpatialData_Label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.NoValidSpatialData_Label.Visible = false;
            // 
            // TimePanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Splitter);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.Name = "TimePanel";
            this.Size = new System.Drawing.Size(428, 231);
            this.Splitter.Panel1.ResumeLayout(false);
            this.Splitter.Panel1.PerformLayout();
            this.Splitter.Panel2.ResumeLayout(false);
            this.Splitter.ResumeLayout(false);
            this.EditorSplitter.Panel2.ResumeLayout(false);
            this.EditorSplitter.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        internal LayerList LayerList;
        private System.Windows.Forms.Label LayersLabel;
        private System.Windows.Forms.SplitContainer EditorSplitter;
        private System.Windows.Forms.SplitContainer Splitter;
        private System.Windows.Forms.GroupBox GeneralEditorBox;
        private System.Windows.Forms.Label NoValidSpatialData_Label;
        private System.Windows.Forms.Button SplitterButton;
        private System.Windows.Forms.ImageList SplitterIcons;
    }
}
