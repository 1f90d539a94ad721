namespace Zennorio.TreeProperties
{
  partial class NewTreePropertyForm
  {
    /// <summary>
    /// Designer variable used to keep track of non-visual components.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Disposes resources used by the form.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
      this.groupBoxProperty = new System.Windows.Forms.GroupBox();
      this.labelType = new System.Windows.Forms.Label();
      this.labelName = new System.Windows.Forms.Label();
      this.tBoxName = new System.Windows.Forms.TextBox();
      this.coBoxType = new Zennorio.Gui.ComboBoxEx();
      this.groupBoxPosition = new System.Windows.Forms.GroupBox();
      this.rBtnAfter = new System.Windows.Forms.RadioButton();
      this.rBtnBefore = new System.Windows.Forms.RadioButton();
      this.rBtnLast = new System.Windows.Forms.RadioButton();
      this.rBtnFirst = new System.Windows.Forms.RadioButton();
      this.btnOK = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      this.groupBoxProperty.SuspendLayout();
      this.groupBoxPosition.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBoxProperty
      // 
      this.groupBoxProperty.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.groupBoxProperty.Controls.Add(this.labelType);
      this.groupBoxProperty.Controls.Add(this.labelName);
      this.groupBoxProperty.Controls.Add(this.tBoxName);
      this.groupBoxProperty.Controls.Add(this.coBoxType);
      this.groupBoxProperty.Location = new System.Drawing.Point(12, 12);
      this.groupBoxProperty.Name = "groupBoxProperty";
      this.groupBoxProperty.Size = new System.Drawing.Size(245, 79);
      this.groupBoxProperty.TabIndex = 0;
      this.groupBoxProperty.TabStop = false;
      this.groupBoxProperty.Text = "Property:";
      // 
      // labelType
      // 
      this.labelType.AutoSize = true;
      this.labelType.Location = new System.Drawing.Point(6, 48);
      this.labelType.Name = "labelType";
      this.labelType.Size = new System.Drawing.Size(34, 13);
      this.labelType.TabIndex = 6;
      this.labelType.Text = "Type:";
      // 
      // labelName
      // 
      this.labelName.AutoSize = true;
      this.labelName.Location = new System.Drawing.Point(6, 22);
      this.labelName.Name = "labelName";
      this.labelName.Size = new System.Drawing.Size(38, 13);
      this.labelName.TabIndex = 2;
      this.labelName.Text = "Name:";
      // 
      // tBoxName
      // 
      this.tBoxName.Location = new System.Drawing.Point(60, 19);
      this.tBoxName.Name = "tBoxName";
      this.tBoxName.Size = new System.Drawing.Size(179, 20);
      this.tBoxName.TabIndex = 1;
      // 
      // coBoxType
      // 
      this.coBoxType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.coBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.coBoxType.FormattingEnabled = true;
      this.coBoxType.Location = new System.Drawing.Point(60, 45);
      this.coBoxType.Name = "coBoxType";
      this.coBoxType.Size = new System.Drawing.Size(179, 21);
      this.coBoxType.TabIndex = 0;
      // 
      // groupBoxPosition
      // 
      this.groupBoxPosition.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
      this.groupBoxPosition.Controls.Add(this.rBtnAfter);
      this.groupBoxPosition.Controls.Add(this.rBtnBefore);
      this.groupBoxPosition.Controls.Add(this.rBtnLast);
      this.groupBoxPosition.Controls.Add(this.rBtnFirst);
      this.groupBoxPosition.Location = new System.Drawing.Point(12, 97);
      this.groupBoxPosition.Name = "groupBoxPosition";
      this.groupBoxPosition.Size = new System.Drawing.Size(245, 115);
      this.groupBoxPosition.TabIndex = 1;
      this.groupBoxPosition.TabStop = false;
      this.groupBoxPosition.Text = "Position:";
      // 
      // rBtnAfter
      // 
      this.rBtnAfter.AutoSize = true;
      this.rBtnAfter.Location = new System.Drawing.Point(23, 65);
      this.rBtnAfter.Name = "rBtnAfter";
      this.rBtnAfter.Size = new System.Drawing.Size(92, 17);
      this.rBtnAfter.TabIndex = 6;
      this.rBtnAfter.TabStop = true;
      this.rBtnAfter.Text = "After Selected";
      this.rBtnAfter.UseVisualStyleBackColor = true;
      // 
      // rBtnBefore
      // 
      this.rBtnBefore.AutoSize = true;
      this.rBtnBefore.Location = new System.Drawing.Point(105, 88);
      this.rBtnBefore.Name = "rBtnBefore";
      this.rBtnBefore.Size = new System.Drawing.Size(101, 17);
      this.rBtnBefore.TabIndex = 5;
      this.rBtnBefore.TabStop = true;
      this.rBtnBefore.Text = "Before Selected";
      this.rBtnBefore.UseVisualStyleBackColor = true;
      // 
      // rBtnLast
      // 
      this.rBtnLast.AutoSize = true;
      this.rBtnLast.Checked = true;
      this.rBtnLast.Location = new System.Drawing.Point(50, 42);
      this.rBtnLast.Name = "rBtnLast";
      this.rBtnLast.Size = new System.Drawing.Size(45, 17);
      this.rBtnLast.TabIndex = 4;
      this.rBtnLast.TabStop = true;
      this.rBtnLast.Text = "Last";
      this.rBtnLast.UseVisualStyleBackColor = true;
      // 
      // rBtnFirst
      // 
      this.rBtnFirst.AutoSize = true;
      this.rBtnFirst.Location = new System.Drawing.Point(153, 19);
      this.rBtnFirst.Name = "rBtnFirst";
      this.rBtnFirst.Size = new System.Drawing.Size(44, 17);
      this.rBtnFirst.TabIndex = 3;
      this.rBtnFirst.Text = "First";
      this.rBtnFirst.UseVisualStyleBackColor = true;
      // 
      // btnOK
      // 
      this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnOK.Location = new System.Drawing.Point(101, 226);
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new System.Drawing.Size(75, 23);
      this.btnOK.TabIndex = 3;
      this.btnOK.Text = "OK";
      this.btnOK.UseVisualStyleBackColor = true;
      this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
      // 
      // btnCancel
      // 
      this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point(182, 226);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(75, 23);
      this.btnCancel.TabIndex = 4;
      this.btnCancel.Text = "Cancel";
      this.btnCancel.UseVisualStyleBackColor = true;
      // 
      // NewTreePropertyForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(269, 261);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.groupBoxPosition);
      this.Controls.Add(this.groupBoxProperty);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.Name = "NewTreePropertyForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "NewTreePropertyForm";
      this.groupBoxProperty.ResumeLayout(false);
      this.groupBoxProperty.PerformLayout();
      this.groupBoxPosition.ResumeLayout(false);
      this.groupBoxPosition.PerformLayout();
      this.ResumeLayout(false);
    }

    private System.Windows.Forms.GroupBox groupBoxProperty;
    private Zennorio.Gui.ComboBoxEx coBoxType;
    private System.Windows.Forms.GroupBox groupBoxPosition;
    private System.Windows.Forms.RadioButton rBtnLast;
    private System.Windows.Forms.RadioButton rBtnFirst;
    private System.Windows.Forms.Button btnOK;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.Label labelType;
    private System.Windows.Forms.Label labelName;
    private System.Windows.Forms.TextBox tBoxName;
    private System.Windows.Forms.RadioButton rBtnAfter;
    private System.Windows.Forms.RadioButton rBtnBefore;
  }
}
