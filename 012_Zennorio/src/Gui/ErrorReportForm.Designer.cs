namespace Zennorio.Gui
{
    partial class ErrorReportForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.Explanation_Label = new System.Windows.Forms.Label();
            this.FatalError_Label = new System.Windows.Forms.Label();
            this.Send_Button = new System.Windows.Forms.Button();
            this.Main_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.label2 = new System.Windows.Forms.Label();
            this.Email_TextBox = new System.Windows.Forms.TextBox();
            this.Backup_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.Backup_Label = new System.Windows.Forms.Label();
            this.BackupDir_Label = new System.Windows.Forms.Label();
            this.BackupList_Label = new System.Windows.Forms.Label();
            this.PleaseEnterEmail_Label = new System.Windows.Forms.Label();
            this.Main_TableLayoutPanel.SuspendLayout();
            this.Backup_TableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // Explanation_Label
            // 
            this.Explanation_Label.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.Explanation_Label.AutoSize = true;
            this.Main_TableLayoutPanel.SetColumnSpan(this.Explanation_Label, 2);
            this.Explanation_Label.Location = new System.Drawing.Point(0, 0);
            this.Explanation_Label.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.Explanation_Label.Name = "Explanation_Label";
            this.Explanation_Label.Size = new System.Drawing.Size(564, 13);
            this.Explanation_Label.TabIndex = 0;
            this.Explanation_Label.Text = "Application error detected. Please send an error report to help us fix the issue" +
    ".";
            // 
            // FatalError_Label
            // 
            this.FatalError_Label.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.FatalError_Label.AutoSize = true;
            this.Main_TableLayoutPanel.SetColumnSpan(this.FatalError_Label, 2);
            this.FatalError_Label.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.FatalError_Label.Location = new System.Drawing.Point(0, 158);
            this.FatalError_Label.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.FatalError_Label.Name = "FatalError_Label";
            this.FatalError_Label.Size = new System.Drawing.Size(564, 14);
            this.FatalError_Label.TabIndex = 1;
            this.FatalError_Label.Text = "This error is irrecoverable. The application will exit.";
            this.FatalError_Label.Visible = false;
            // 
            // Send_Button
            // 
            this.Send_Button.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.Send_Button.AutoSize = true;
            this.Send_Button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Send_Button.Location = new System.Drawing.Point(444, 243);
            this.Send_Button.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.Send_Button.Name = "Send_Button";
            this.Send_Button.Padding = new System.Windows.Forms.Padding(8, 4, 8, 4);
            this.Send_Button.Size = new System.Drawing.Size(117, 31);
            this.Send_Button.TabIndex = 6;
            this.Send_Button.Text = "Send error report";
            this.Send_Button.UseVisualStyleBackColor = true;
            this.Send_Button.Click += new System.EventHandler(this.Send_Button_Click);
            // 
            // Main_TableLayoutPanel
            // 
            this.Main_TableLayoutPanel.AutoSize = true;
            this.Main_TableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Main_TableLayoutPanel.BackColor = System.Drawing.SystemColors.Control;
            this.Main_TableLayoutPanel.ColumnCount = 2;
            this.Main_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.Main_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.Main_TableLayoutPanel.Controls.Add(this.Explanation_Label, 0, 0);
            this.Main_TableLayoutPanel.Controls.Add(this.FatalError_Label, 0, 3);
            this.Main_TableLayoutPanel.Controls.Add(this.Send_Button, 1, 6);
            this.Main_TableLayoutPanel.Controls.Add(this.label2, 0, 5);
            this.Main_TableLayoutPanel.Controls.Add(this.Email_TextBox, 1, 5);
            this.Main_TableLayoutPanel.Controls.Add(this.Backup_TableLayoutPanel, 0, 1);
            this.Main_TableLayoutPanel.Controls.Add(this.BackupList_Label, 0, 2);
            this.Main_TableLayoutPanel.Controls.Add(this.PleaseEnterEmail_Label, 0, 4);
            this.Main_TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Main_TableLayoutPanel.Location = new System.Drawing.Point(10, 10);
            this.Main_TableLayoutPanel.Name = "Main_TableLayoutPanel";
            this.Main_TableLayoutPanel.RowCount = 8;
            this.Main_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.Main_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.Main_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.Main_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.Main_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.Main_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.Main_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.Main_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.Main_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.Main_TableLayoutPanel.Size = new System.Drawing.Size(564, 278);
            this.Main_TableLayoutPanel.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 213);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(35, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Email:";
            // 
            // Email_TextBox
            // 
            this.Email_TextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.Email_TextBox.Location = new System.Drawing.Point(44, 209);
            this.Email_TextBox.Name = "Email_TextBox";
            this.Email_TextBox.Size = new System.Drawing.Size(517, 21);
            this.Email_TextBox.TabIndex = 7;
            // 
            // Backup_TableLayoutPanel
            // 
            this.Backup_TableLayoutPanel.AutoSize = true;
            this.Backup_TableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Backup_TableLayoutPanel.ColumnCount = 2;
            this.Main_TableLayoutPanel.SetColumnSpan(this.Backup_TableLayoutPanel, 2);
            this.Backup_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.Backup_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.Backup_TableLayoutPanel.Controls.Add(this.Backup_Label, 0, 0);
            this.Backup_TableLayoutPanel.Controls.Add(this.BackupDir_Label, 1, 0);
            this.Backup_TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Backup_TableLayoutPanel.Location = new System.Drawing.Point(0, 26);
            this.Backup_TableLayoutPanel.Margin = new System.Windows.Forms.Padding(0, 10, 0, 5);
            this.Backup_TableLayoutPanel.Name = "Backup_TableLayoutPanel";
            this.Backup_TableLayoutPanel.RowCount = 1;
            this.Backup_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.Backup_TableLayoutPanel.Size = new System.Drawing.Size(564, 13);
            this.Backup_TableLayoutPanel.TabIndex = 10;
            // 
            // Backup_Label
            // 
            this.Backup_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.Backup_Label.AutoSize = true;
            this.Backup_Label.Location = new System.Drawing.Point(3, 0);
            this.Backup_Label.Name = "Backup_Label";
            this.Backup_Label.Size = new System.Drawing.Size(240, 13);
            this.Backup_Label.TabIndex = 9;
            this.Backup_Label.Text = "A backup of current projects has been saved to:";
            // 
            // BackupDir_Label
            // 
            this.BackupDir_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.BackupDir_Label.AutoSize = true;
            this.BackupDir_Label.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.BackupDir_Label.Location = new System.Drawing.Point(249, 0);
            this.BackupDir_Label.Name = "BackupDir_Label";
            this.BackupDir_Label.Size = new System.Drawing.Size(95, 13);
            this.BackupDir_Label.TabIndex = 10;
            this.BackupDir_Label.Text = "backup dir path";
            // 
            // BackupList_Label
            // 
            this.BackupList_Label.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.BackupList_Label.AutoSize = true;
            this.Main_TableLayoutPanel.SetColumnSpan(this.BackupList_Label, 2);
            this.BackupList_Label.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.BackupList_Label.Location = new System.Drawing.Point(30, 44);
            this.BackupList_Label.Margin = new System.Windows.Forms.Padding(30, 0, 3, 10);
            this.BackupList_Label.Name = "BackupList_Label";
            this.BackupList_Label.Size = new System.Drawing.Size(103, 104);
            this.BackupList_Label.TabIndex = 11;
            this.BackupList_Label.Text = "backup file name\r\nbackup file name\r\nbackup file name\r\nbackup file name\r\nbac" +
    "kup file name\r\nbackup file name\r\nbackup file name\r\nbackup file name";
            // 
            // PleaseEnterEmail_Label
            // 
            this.PleaseEnterEmail_Label.AutoSize = true;
            this.Main_TableLayoutPanel.SetColumnSpan(this.PleaseEnterEmail_Label, 2);
            this.PleaseEnterEmail_Label.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.PleaseEnterEmail_Label.ForeColor = System.Drawing.Color.Red;
            this.PleaseEnterEmail_Label.Location = new System.Drawing.Point(0, 182);
            this.PleaseEnterEmail_Label.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.PleaseEnterEmail_Label.Name = "PleaseEnterEmail_Label";
            this.PleaseEnterEmail_Label.Size = new System.Drawing.Size(424, 14);
            this.PleaseEnterEmail_Label.TabIndex = 12;
            this.PleaseEnterEmail_Label.Text = "Please enter your email, so we can contact you regarding this issue.";
            // 
            // ErrorReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(584, 298);
            this.Controls.Add(this.Main_TableLayoutPanel);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ErrorReportForm";
            this.Padding = new System.Windows.Forms.Padding(10);
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Application Error";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ErrorReportForm_FormClosed);
            this.Load += new System.EventHandler(this.ErrorReportForm_Load);
            this.Main_TableLayoutPanel.ResumeLayout(false);
            this.Main_TableLayoutPanel.PerformLayout();
            this.Backup_TableLayoutPanel.ResumeLayout(false);
            this.Backup_TableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.Label Explanation_Label;
        private System.Windows.Forms.Label FatalError_Label;
        private System.Windows.Forms.TableLayoutPanel Main_TableLayoutPanel;
        private System.Windows.Forms.Button Send_Button;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox Email_TextBox;
        private System.Windows.Forms.TableLayoutPanel Backup_TableLayoutPanel;
        private System.Windows.Forms.Label Backup_Label;
        private System.Windows.Forms.Label BackupDir_Label;
        private System.Windows.Forms.Label BackupList_Label;
        private System.Windows.Forms.Label PleaseEnterEmail_Label;
    }
}
