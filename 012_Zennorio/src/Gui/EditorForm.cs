/*
 * Shows a swappable editor control in a dialog with OK and Cancel buttons. Setting Editor takes
 * the old editor's control out of the layout table and docks the new one to fill it. OK is enabled
 * only while an editor is attached. OK applies the editor's changes and then closes the dialog
 * with an OK result, while Cancel closes it without applying anything.
 */
using System;
using System.Windows.Forms;

namespace Zennorio.Gui {
    class EditorForm : Form {
        IEditor editor;

        public EditorForm() {
            InitializeComponent();
        }
        
        public IEditor Editor {
            get { return editor; }
            set {
                // Assigning the same editor again returns early, so its control is not removed and
                // added back.
                if (editor == value)
                    return;

                if (editor != null) {
                    LayoutPanel.Controls.Remove(editor.Control);
                    Ok_Button.Enabled = false;
                }

                editor = value;

                if (editor != null) {
                    // Added without a cell, the control takes the first free cell, row 0, which
                    // the 100% row style stretches above the button row.
                    LayoutPanel.Controls.Add(editor.Control);
                    editor.Control.Dock = DockStyle.Fill;
                    Ok_Button.Enabled = true;
                }
            }
        }

        public string OkButtonText {
            get { return Ok_Button.Text; }
            set { Ok_Button.Text = value; }
        }

        void Ok_Button_Click(object sender, EventArgs e) {
            // Changes are applied before DialogResult is set, so the dialog closes only after
            // ApplyChanges returns; an exception here leaves it open.
            editor.ApplyChanges();
            DialogResult = DialogResult.OK;
        }

        #region Winforms generated code

        System.ComponentModel.IContainer components;
        System.Windows.Forms.TableLayoutPanel LayoutPanel;
        System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        System.Windows.Forms.Button Ok_Button;
        System.Windows.Forms.Button Cancel_Button;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            LayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            Ok_Button = new System.Windows.Forms.Button();
            Cancel_Button = new System.Windows.Forms.Button();
            LayoutPanel.SuspendLayout();
            flowLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // LayoutPanel
            // 
            LayoutPanel.AutoSize = true;
            LayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            LayoutPanel.ColumnCount = 1;
            LayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            LayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            LayoutPanel.Controls.Add(flowLayoutPanel1, 0, 1);
            LayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            LayoutPanel.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            LayoutPanel.Location = new System.Drawing.Point(0, 0);
            LayoutPanel.Name = "LayoutPanel";
            LayoutPanel.Padding = new System.Windows.Forms.Padding(6);
            LayoutPanel.RowCount = 2;
            LayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            LayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            LayoutPanel.Size = new System.Drawing.Size(284, 195);
            LayoutPanel.TabIndex = 0;
            // 
            // flowLayoutPanel1
            // 
            flowLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            flowLayoutPanel1.AutoSize = true;
            flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            flowLayoutPanel1.Controls.Add(Ok_Button);
            flowLayoutPanel1.Controls.Add(Cancel_Button);
            flowLayoutPanel1.Location = new System.Drawing.Point(178, 162);
            flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            flowLayoutPanel1.Name = "flowLayoutPanel1";
            flowLayoutPanel1.Size = new System.Drawing.Size(100, 27);
            flowLayoutPanel1.TabIndex = 0;
            // 
            // Ok_Button
            // 
            Ok_Button.AutoSize = true;
            Ok_Button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            Ok_Button.Enabled = false;
            Ok_Button.Location = new System.Drawing.Point(0, 0);
            Ok_Button.Margin = new System.Windows.Forms.Padding(0);
            Ok_Button.Name = "Ok_Button";
            Ok_Button.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            Ok_Button.Size = new System.Drawing.Size(38, 27);
            Ok_Button.TabIndex = 0;
            Ok_Button.Text = "&OK";
            Ok_Button.UseVisualStyleBackColor = true;
            Ok_Button.Click += Ok_Button_Click;
            // 
            // Cancel_Button
            // 
            Cancel_Button.AutoSize = true;
            Cancel_Button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            Cancel_Button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Cancel_Button.Location = new System.Drawing.Point(44, 0);
            Cancel_Button.Margin = new System.Windows.Forms.Padding(6, 0, 0, 0);
            Cancel_Button.Name = "Cancel_Button";
            Cancel_Button.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            Cancel_Button.Size = new System.Drawing.Size(56, 27);
            Cancel_Button.TabIndex = 1;
            Cancel_Button.Text = "&Cancel";
            Cancel_Button.UseVisualStyleBackColor = true;
            // 
            // EditorForm
            // 
            AcceptButton = Ok_Button;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoSize = true;
            AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            CancelButton = Cancel_Button;
            ClientSize = new System.Drawing.Size(284, 195);
            Controls.Add(LayoutPanel);
            Name = "EditorForm";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Editor";
            LayoutPanel.ResumeLayout(false);
            LayoutPanel.PerformLayout();
            flowLayoutPanel1.ResumeLayout(false);
            flowLayoutPanel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion
    }
}
