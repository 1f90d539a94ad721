namespace Zennorio.Gui {
    partial class ProjectPanel {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                TeardownTranslations();
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProjectPanel));
            this.ProjectTools = new System.Windows.Forms.FlowLayoutPanel();
            this.ProjectSave_Button = new System.Windows.Forms.Button();
            this.ProjectSaveAs_Button = new System.Windows.Forms.Button();
            this.LayerStatusIcons = new System.Windows.Forms.ImageList(this.components);
            this.ProjectToolTips = new System.Windows.Forms.ToolTip(this.components);
            this.ProjectSaveDialog_ = new System.Windows.Forms.SaveFileDialog();
            this.ProjectReport_Button = new System.Windows.Forms.Button();
            this.ProjectTools.SuspendLayout();
            this.SuspendLayout();
            // 
            // ProjectTools
            // 
            this.ProjectTools.BackColor = System.Drawing.Color.Gray;
            this.ProjectTools.Controls.Add(this.ProjectSave_Button);
            this.ProjectTools.Controls.Add(this.ProjectSaveAs_Button);
            this.ProjectTools.Controls.Add(this.ProjectReport_Button);
            this.ProjectTools.Dock = System.Windows.Forms.DockStyle.Top;
            this.ProjectTools.Location = new System.Drawing.Point(0, 0);
            this.ProjectTools.Name = "ProjectTools";
            this.ProjectTools.Size = new System.Drawing.Size(473, 30);
            this.ProjectTools.TabIndex = 0;
            // 
            // ProjectSave_Button
            // 
            this.ProjectSave_Button.FlatAppearance.BorderSize = 0;
            this.ProjectSave_Button.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ProjectSave_Button.Image = ((System.Drawing.Image)(resources.GetObject("ProjectSave_Button.Image")));
            this.ProjectSave_Button.Location = new System.Drawing.Point(0, 0);
            this.ProjectSave_Button.Margin = new System.Windows.Forms.Padding(0);
            this.ProjectSave_Button.Name = "ProjectSave_Button";
            this.ProjectSave_Button.Size = new System.Drawing.Size(30, 30);
            this.ProjectSave_Button.TabIndex = 4;
            this.ProjectToolTips.SetToolTip(this.ProjectSave_Button, "Save project");
            this.ProjectSave_Button.UseVisualStyleBackColor = true;
            // 
            // ProjectSaveAs_Button
            // 
            this.ProjectSaveAs_Button.FlatAppearance.BorderSize = 0;
            this.ProjectSaveAs_Button.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ProjectSaveAs_Button.Image = ((System.Drawing.Image)(resources.GetObject("ProjectSaveAs_Button.Image")));
            this.ProjectSaveAs_Button.Location = new System.Drawing.Point(30, 0);
            this.ProjectSaveAs_Button.Margin = new System.Windows.Forms.Padding(0, 0, 15, 0);
            this.ProjectSaveAs_Button.Name = "ProjectSaveAs_Button";
            this.ProjectSaveAs_Button.Size = new System.Drawing.Size(30, 30);
            this.ProjectSaveAs_Button.TabIndex = 5;
            this.ProjectToolTips.SetToolTip(this.ProjectSaveAs_Button, "Save projectr to a different file...");
            this.ProjectSaveAs_Button.UseVisualStyleBackColor = true;
            // 
            // LayerStatusIcons
            // 
            this.LayerStatusIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("LayerStatusIcons.ImageStream")));
            this.LayerStatusIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.LayerStatusIcons.Images.SetKeyName(0, "Yellow");
            this.LayerStatusIcons.Images.SetKeyName(1, "Black");
            this.LayerStatusIcons.Images.SetKeyName(2, "Blue");
            this.LayerStatusIcons.Images.SetKeyName(3, "Green");
            this.LayerStatusIcons.Images.SetKeyName(4, "Orange");
            this.LayerStatusIcons.Images.SetKeyName(5, "Pink");
            this.LayerStatusIcons.Images.SetKeyName(6, "Purple");
            this.LayerStatusIcons.Images.SetKeyName(7, "Red");
            this.LayerStatusIcons.Images.SetKeyName(8, "White");
            // 
            // ProjectToolTips
            // 
            this.ProjectToolTips.UseAnimation = false;
            this.ProjectToolTips.UseFading = false;
            // 
            // ProjectSaveDialog_
            // 
            this.ProjectSaveDialog_.DefaultExt = "f3d";
            this.ProjectSaveDialog_.Filter = "ArborSonic 3D projects (*.f3d)|*.f3d|All files (*.*)|*.*";
            this.ProjectSaveDialog_.Title = "Save Project";
            // 
            // ProjectReport_Button
            // 
            this.ProjectReport_Button.FlatAppearance.BorderSize = 0;
            this.ProjectReport_Button.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ProjectReport_Button.Image = ((System.Drawing.Image)(resources.GetObject("ProjectReport_Button.Image")));
            this.ProjectReport_Button.Location = new System.Drawing.Point(75, 0);
            this.ProjectReport_Button.Margin = new System.Windows.Forms.Padding(0, 0, 15, 0);
            this.ProjectReport_Button.Name = "ProjectReport_Button";
            this.ProjectReport_Button.Size = new System.Drawing.Size(30, 30);
            this.ProjectReport_Button.TabIndex = 7;
            this.ProjectToolTips.SetToolTip(this.ProjectReport_Button, "Save project");
            this.ProjectReport_Button.UseVisualStyleBackColor = true;
            // 
            // ProjectPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.ProjectTools);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ProjectPanel";
            this.Size = new System.Drawing.Size(473, 276);
            this.ProjectTools.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.FlowLayoutPanel ProjectTools;
        private System.Windows.Forms.ImageList LayerStatusIcons;
        private System.Windows.Forms.ToolTip ProjectToolTips;
        private System.Windows.Forms.Button ProjectSave_Button;
        private System.Windows.Forms.Button ProjectSaveAs_Button;
        private System.Windows.Forms.SaveFileDialog ProjectSaveDialog_;
        private System.Windows.Forms.Button ProjectReport_Button;
    }
}
