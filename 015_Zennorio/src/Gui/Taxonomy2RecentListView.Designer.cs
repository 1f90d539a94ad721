namespace Zennorio.Taxonomy2.WinForms
{
    partial class Taxonomy2RecentListView
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Taxonomy2RecentListView));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.FindTreeSpecies_Button = new System.Windows.Forms.Button();
            this.RecentSpecies_ComboBox = new System.Windows.Forms.ComboBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.FindTreeSpecies_Button, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.RecentSpecies_ComboBox, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(264, 32);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // FindTreeSpecies_Button
            // 
            this.FindTreeSpecies_Button.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.FindTreeSpecies_Button.Image = ((System.Drawing.Image)(resources.GetObject("FindTreeSpecies_Button.Image")));
            this.FindTreeSpecies_Button.Location = new System.Drawing.Point(233, 3);
            this.FindTreeSpecies_Button.Name = "FindTreeSpecies_Button";
            this.FindTreeSpecies_Button.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.FindTreeSpecies_Button.Size = new System.Drawing.Size(28, 26);
            this.FindTreeSpecies_Button.TabIndex = 2;
            this.FindTreeSpecies_Button.UseVisualStyleBackColor = true;
            this.FindTreeSpecies_Button.Click += new System.EventHandler(this.FindTreeSpecies_Button_Click);
            // 
            // RecentSpecies_ComboBox
            // 
            this.RecentSpecies_ComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))));
            this.RecentSpecies_ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.RecentSpecies_ComboBox.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.RecentSpecies_ComboBox.FormattingEnabled = true;
            this.RecentSpecies_ComboBox.Location = new System.Drawing.Point(3, 5);
            this.RecentSpecies_ComboBox.Name = "RecentSpecies_ComboBox";
            this.RecentSpecies_ComboBox.Size = new System.Drawing.Size(224, 21);
            this.RecentSpecies_ComboBox.TabIndex = 0;
            this.RecentSpecies_ComboBox.SelectedIndexChanged += new System.EventHandler(this.RecentSpecies_ComboBox_SelectedIndexChanged);
            this.RecentSpecies_ComboBox.SizeChanged += new System.EventHandler(this.RecentSpecies_ComboBox_SizeChanged);
            // 
            // Taxonomy2RecentListView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "Taxonomy2RecentListView";
            this.Size = new System.Drawing.Size(264, 32);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.ComboBox RecentSpecies_ComboBox;
        private System.Windows.Forms.Button FindTreeSpecies_Button;
    }
}
