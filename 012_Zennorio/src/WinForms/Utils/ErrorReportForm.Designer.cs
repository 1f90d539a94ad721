namespace Zennorio.WinForms.Utils
{
  partial class ErrorReportForm {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
      if (disposing && (this.components != null)) {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.Explanation_Label = new System.Windows.Forms.Label();
      this.FatalError_Label = new System.Windows.Forms.Label();
      this.Main_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.label2 = new System.Windows.Forms.Label();
      this.Email_TextBox = new System.Windows.Forms.TextBox();
      this.PleaseEnterEmail_Label = new System.Windows.Forms.Label();
      this.buttonsPanel = new System.Windows.Forms.Panel();
      this.ShowDetails_Button = new System.Windows.Forms.Button();
      this.Send_Button = new System.Windows.Forms.Button();
      this.Main_TableLayoutPanel.SuspendLayout();
      this.buttonsPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // Explanation_Label
      // 
      this.Explanation_Label.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.Explanation_Label.AutoSize = true;
      this.Main_TableLayoutPanel.SetColumnSpan(this.Explanation_Label, 2);
      this.Explanation_Label.Location = new System.Drawing.Point(0, 0);
      this.Explanation_Label.Margin = new System.Windows.Forms.Padding(0, 0, 0, 3);
      this.Explanation_Label.Name = "Explanation_Label";
      this.Explanation_Label.Size = new System.Drawing.Size(564, 13);
      this.Explanation_Label.TabIndex = 0;
      this.Explanation_Label.Text = "Application error detected. Please send an error report to help us fix the issue.";
      // 
      // FatalError_Label
      // 
      this.FatalError_Label.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.FatalError_Label.AutoSize = true;
      this.Main_TableLayoutPanel.SetColumnSpan(this.FatalError_Label, 2);
      this.FatalError_Label.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      this.FatalError_Label.Location = new System.Drawing.Point(0, 22);
      this.FatalError_Label.Margin = new System.Windows.Forms.Padding(0, 6, 0, 0);
      this.FatalError_Label.Name = "FatalError_Label";
      this.FatalError_Label.Size = new System.Drawing.Size(564, 14);
      this.FatalError_Label.TabIndex = 1;
      this.FatalError_Label.Text = "This error is irrecoverable. The application will exit.";
      this.FatalError_Label.Visible = false;
      // 
      // Main_TableLayoutPanel
      // 
      this.Main_TableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.Main_TableLayoutPanel.AutoSize = true;
      this.Main_TableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.Main_TableLayoutPanel.BackColor = System.Drawing.SystemColors.Control;
      this.Main_TableLayoutPanel.ColumnCount = 2;
      this.Main_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.Main_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.Main_TableLayoutPanel.Controls.Add(this.Explanation_Label, 0, 0);
      this.Main_TableLayoutPanel.Controls.Add(this.FatalError_Label, 0, 2);
      this.Main_TableLayoutPanel.Controls.Add(this.label2, 0, 4);
      this.Main_TableLayoutPanel.Controls.Add(this.Email_TextBox, 1, 4);
      this.Main_TableLayoutPanel.Controls.Add(this.PleaseEnterEmail_Label, 0, 3);
      this.Main_TableLayoutPanel.Controls.Add(this.buttonsPanel, 0, 5);
      this.Main_TableLayoutPanel.Location = new System.Drawing.Point(10, 10);
      this.Main_TableLayoutPanel.Name = "Main_TableLayoutPanel";
      this.Main_TableLayoutPanel.RowCount = 6;
      this.Main_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.Main_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.Main_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.Main_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.Main_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.Main_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.Main_TableLayoutPanel.Size = new System.Drawing.Size(564, 138);
      this.Main_TableLayoutPanel.TabIndex = 1;
      // 
      // label2
      // 
      this.label2.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(3, 77);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(35, 13);
      this.label2.TabIndex = 3;
      this.label2.Text = "Email:";
      // 
      // Email_TextBox
      // 
      this.Email_TextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.Email_TextBox.Location = new System.Drawing.Point(44, 73);
      this.Email_TextBox.Name = "Email_TextBox";
      this.Email_TextBox.Size = new System.Drawing.Size(517, 21);
      this.Email_TextBox.TabIndex = 7;
      // 
      // PleaseEnterEmail_Label
      // 
      this.PleaseEnterEmail_Label.AutoSize = true;
      this.Main_TableLayoutPanel.SetColumnSpan(this.PleaseEnterEmail_Label, 2);
      this.PleaseEnterEmail_Label.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      this.PleaseEnterEmail_Label.ForeColor = System.Drawing.Color.Red;
      this.PleaseEnterEmail_Label.Location = new System.Drawing.Point(0, 46);
      this.PleaseEnterEmail_Label.Margin = new System.Windows.Forms.Padding(0, 10, 0, 10);
      this.PleaseEnterEmail_Label.Name = "PleaseEnterEmail_Label";
      this.PleaseEnterEmail_Label.Size = new System.Drawing.Size(424, 14);
      this.PleaseEnterEmail_Label.TabIndex = 12;
      this.PleaseEnterEmail_Label.Text = "Please enter your email, so we can contact you regarding this issue.";
      // 
      // buttonsPanel
      // 
      this.buttonsPanel.AutoSize = true;
      this.buttonsPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.Main_TableLayoutPanel.SetColumnSpan(this.buttonsPanel, 2);
      this.buttonsPanel.Controls.Add(this.ShowDetails_Button);
      this.buttonsPanel.Controls.Add(this.Send_Button);
      this.buttonsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.buttonsPanel.Location = new System.Drawing.Point(0, 97);
      this.buttonsPanel.Margin = new System.Windows.Forms.Padding(0);
      this.buttonsPanel.Name = "buttonsPanel";
      this.buttonsPanel.Size = new System.Drawing.Size(564, 41);
      this.buttonsPanel.TabIndex = 13;
      // 
      // ShowDetails_Button
      // 
      this.ShowDetails_Button.AutoSize = true;
      this.ShowDetails_Button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ShowDetails_Button.Location = new System.Drawing.Point(3, 10);
      this.ShowDetails_Button.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
      this.ShowDetails_Button.Name = "ShowDetails_Button";
      this.ShowDetails_Button.Padding = new System.Windows.Forms.Padding(8, 4, 8, 4);
      this.ShowDetails_Button.Size = new System.Drawing.Size(93, 31);
      this.ShowDetails_Button.TabIndex = 8;
      this.ShowDetails_Button.Text = "Show details";
      this.ShowDetails_Button.UseVisualStyleBackColor = true;
      this.ShowDetails_Button.Click += new System.EventHandler(this.ShowDetails_Button_Click);
      // 
      // Send_Button
      // 
      this.Send_Button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.Send_Button.AutoSize = true;
      this.Send_Button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.Send_Button.Location = new System.Drawing.Point(444, 10);
      this.Send_Button.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
      this.Send_Button.Name = "Send_Button";
      this.Send_Button.Padding = new System.Windows.Forms.Padding(8, 4, 8, 4);
      this.Send_Button.Size = new System.Drawing.Size(117, 31);
      this.Send_Button.TabIndex = 7;
      this.Send_Button.Text = "Send error report";
      this.Send_Button.UseVisualStyleBackColor = true;
      this.Send_Button.Click += new System.EventHandler(this.Send_Button_Click);
      // 
      // ErrorReportForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSize = true;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ClientSize = new System.Drawing.Size(584, 156);
      this.Controls.Add(this.Main_TableLayoutPanel);
      this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ErrorReportForm";
      this.Padding = new System.Windows.Forms.Padding(10);
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Application Error";
      this.Load += new System.EventHandler(this.ErrorReportForm_Load);
      this.Main_TableLayoutPanel.ResumeLayout(false);
      this.Main_TableLayoutPanel.PerformLayout();
      this.buttonsPanel.ResumeLayout(false);
      this.buttonsPanel.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    private System.Windows.Forms.Label Explanation_Label;
    private System.Windows.Forms.Label FatalError_Label;
    private System.Windows.Forms.TableLayoutPanel Main_TableLayoutPanel;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox Email_TextBox;
    private System.Windows.Forms.Label PleaseEnterEmail_Label;
    private System.Windows.Forms.Panel buttonsPanel;
    private System.Windows.Forms.Button ShowDetails_Button;
    private System.Windows.Forms.Button Send_Button;
  }
}
