/*
 * Shows a fixed-size dialog that asks the user for an email address before an error report is
 * sent. The constructor reads the stored address once. Load applies translated texts and fills the
 * text box. The Send button closes the dialog with DialogResult.OK. FormClosed runs on every
 * close, including closes without Send, and stores the typed address.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ArborSonic3DExtractor
{
    internal class ErrorReportForm : Form
    {
        private readonly string initialEmail;
        private System.ComponentModel.IContainer components;

        private Label Explanation_Label;
        private TableLayoutPanel Main_TableLayoutPanel;
        private Button Send_Button;
        private Label label2;
        private TextBox Email_TextBox;
        private Label PleaseEnterEmail_Label;

        public ErrorReportForm()
        {
            InitializeComponent();

            // Kept so that FormClosed can tell whether the user changed the address.
            initialEmail = CommandLineErrorReportBase.LoadEmailAddress();
        }

        private void ErrorReportForm_Load(object sender, EventArgs e)
        {
            LoadTranslations();

            Email_TextBox.Text = initialEmail;
        }

        /// <summary>
        /// If any translation lookup throws, the exception is swallowed and the remaining texts
        /// keep their designer English values.
        /// </summary>
        private void LoadTranslations()
        {
            try
            {
                Text = Zennorio.ArborSonic3D.Utils.CsvTranslations.Get("ErrorReportForm", "FormTitle");

                Explanation_Label.Text = Zennorio.ArborSonic3D.Utils.CsvTranslations.Get("ErrorReportForm", "Explanation_Label");
                PleaseEnterEmail_Label.Text = Zennorio.ArborSonic3D.Utils.CsvTranslations.Get("ErrorReportForm", "PleaseEnterEmail_Label");
                Send_Button.Text = Zennorio.ArborSonic3D.Utils.CsvTranslations.Get("ErrorReportForm", "Send_Button");
            }
            catch { }
        }

        private void Send_Button_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void ErrorReportForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            string text = Email_TextBox.Text;

            // The comparison is ordinal, so a case-only edit counts as a change. An empty or
            // whitespace-only entry never replaces the stored address.
            if (!string.Equals(initialEmail, text, StringComparison.Ordinal) && !string.IsNullOrWhiteSpace(text))
            {
                CommandLineErrorReportBase.SaveEmailAddress(text);
            }
        }

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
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
            this.Explanation_Label = new System.Windows.Forms.Label();
            this.Send_Button = new System.Windows.Forms.Button();
            this.Main_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.label2 = new System.Windows.Forms.Label();
            this.Email_TextBox = new System.Windows.Forms.TextBox();
            this.PleaseEnterEmail_Label = new System.Windows.Forms.Label();
            this.Main_TableLayoutPanel.SuspendLayout();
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
            this.Explanation_Label.Text = "Application error detected. Please send an error report to help us fix the issue." +
    "";
            // 
            // Send_Button
            // 
            this.Send_Button.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.Send_Button.AutoSize = true;
            this.Send_Button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Send_Button.Location = new System.Drawing.Point(444, 82);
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
            this.Main_TableLayoutPanel.Controls.Add(this.Send_Button, 1, 3);
            this.Main_TableLayoutPanel.Controls.Add(this.label2, 0, 2);
            this.Main_TableLayoutPanel.Controls.Add(this.Email_TextBox, 1, 2);
            this.Main_TableLayoutPanel.Controls.Add(this.PleaseEnterEmail_Label, 0, 1);
            this.Main_TableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Main_TableLayoutPanel.Location = new System.Drawing.Point(10, 10);
            this.Main_TableLayoutPanel.Name = "Main_TableLayoutPanel";
            this.Main_TableLayoutPanel.RowCount = 5;
            this.Main_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.Main_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.Main_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.Main_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.Main_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.Main_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.Main_TableLayoutPanel.Size = new System.Drawing.Size(564, 116);
            this.Main_TableLayoutPanel.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 52);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(35, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Email:";
            // 
            // Email_TextBox
            // 
            this.Email_TextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.Email_TextBox.Location = new System.Drawing.Point(44, 48);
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
            this.PleaseEnterEmail_Label.Location = new System.Drawing.Point(0, 21);
            this.PleaseEnterEmail_Label.Margin = new System.Windows.Forms.Padding(0, 5, 0, 10);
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
            this.ClientSize = new System.Drawing.Size(584, 136);
            this.Controls.Add(this.Main_TableLayoutPanel);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ErrorReportForm";
            this.Padding = new System.Windows.Forms.Padding(10, 10, 10, 10);
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Application Error";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ErrorReportForm_FormClosed);
            this.Load += new System.EventHandler(this.ErrorReportForm_Load);
            this.Main_TableLayoutPanel.ResumeLayout(false);
            this.Main_TableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();


        }
    }
}
