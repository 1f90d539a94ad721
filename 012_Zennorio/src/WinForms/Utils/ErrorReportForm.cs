using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Zennorio.Translation3;
using Zennorio.Utils;

namespace Zennorio.WinForms.Utils
{
  /// <summary>
  /// Error report form used to notify users about application errors.
  /// </summary>
  internal partial class ErrorReportForm : Form
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ErrorReportForm"/> class.
    /// </summary>
    public ErrorReportForm()
    {
      this.InitializeComponent();
    }

    private void ErrorReportForm_Load(object sender, EventArgs e)
    {
      try
      {
        // Runs before the size lock because the auto-sized form grows to fit the translated texts.
        this.LoadTranslations();

        // Enforce size contract
        this.MaximumSize = this.Size;
        this.MinimumSize = this.Size;
      }
      catch (Exception ex)
      {
        WinFormsUtils.RaiseUnhandledException(ex);
      }
    }

    /// <summary>
    /// Loads translations for this texts of this form.
    /// </summary>
    private void LoadTranslations()
    {
      try
      {
        var t = WinFormsUtils.Translations.CurrentAssemblyTranslations;

        this.Text = t["ErrorReportForm", "FormTitle", true]; // Application Error

        this.Explanation_Label.Text = t["ErrorReportForm", "Explanation_Label", true]; // Application error detected. Please send an error report to help us fix the issue.

        this.FatalError_Label.Text = t["ErrorReportForm", "FatalError_Label", true]; // This error is irrecoverable. The application will exit.

        this.PleaseEnterEmail_Label.Text = t["ErrorReportForm", "PleaseEnterEmail_Label", true]; // Please enter your email, so we can contact you regarding this issue.

        this.Send_Button.Text = t["ErrorReportForm", "Send_Button", true]; // Send error report

        this.ShowDetails_Button.Text = t["ErrorReportForm", "ShowDetails_Button", true]; // Hide/Show details
      }
      catch (Exception ex)
      {
        // Failures are only logged, so any texts not yet replaced keep their designer defaults.
        ZennorioUtils.RaiseSilentErrorLog("Failed to load translations!", ex);
      }
    }

    /// <summary>
    /// Gets or sets the exception details.
    /// </summary>
    public string ExceptionDetails
    {
      get
      {
        return this._exceptionDetails;
      }
      set
      {
        this._exceptionDetails = value;
        // The details button appears only when there is non-blank text to show.
        this.ShowDetails_Button.Visible = !string.IsNullOrWhiteSpace(value);
      }
    }
    private string _exceptionDetails;

    /// <summary>
    /// Gets or sets the visibility of the fatal error label.
    /// </summary>
    public bool IsFatalErrorLabelVisible
    {
      get
      {
        return this.FatalError_Label.Visible;
      }
      set
      {
        this.FatalError_Label.Visible = value;
      }
    }

    /// <summary>
    /// Gets or sets the email.
    /// </summary>
    public string Email
    {
      get
      {
        return this.Email_TextBox.Text;
      }
      set
      {
        this.Email_TextBox.Text = value;
      }
    }

    /// <summary>
    /// Set a custom control inside the error report form.
    /// </summary>
    public void SetCustomControl(Control control)
    {
      if (control == null)
      {
        throw new ArgumentNullException(nameof(control));
      }

      control.Anchor = AnchorStyles.Left | AnchorStyles.Right;
      // Row 1 is left empty by the designer layout; the control spans both columns.
      this.Main_TableLayoutPanel.Controls.Add(control, 0, 1);
      this.Main_TableLayoutPanel.SetColumnSpan(control, 2);
    }

    /// <summary>
    /// Shows the message box as a dialog. Returns TRUE if user clicks on OK button, otherwise false.
    /// </summary>
    /// <param name="parentForm">The parent form.</param>
    /// <returns></returns>
    public bool ShowDialog(Form parentForm = null)
    {
      DialogResult res;
      if (parentForm == null)
      {
        parentForm = WinFormsUtils.FindMainForm();
      }

      this.Owner = parentForm;
      // Shown directly without an owner or on the owner's thread, otherwise marshalled onto the
      // owner's thread.
      if (parentForm == null || !parentForm.InvokeRequired)
      {
        res = base.ShowDialog(parentForm);
      }
      else
      {
        // Stays Cancel, so the method returns false, if the invoke never runs the dialog.
        res = DialogResult.Cancel;
        WinFormsUtils.TryInvoke(parentForm, () => { res = base.ShowDialog(parentForm); });
      }
      return res == DialogResult.OK;
    }

    private void Send_Button_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.OK;
    }

    private void ShowDetails_Button_Click(object sender, EventArgs e)
    {
      try
      {
        if (string.IsNullOrWhiteSpace(this.ExceptionDetails))
        {
          return;
        }

        // Details go in the row right below the email box. With the designer layout the email box
        // sits in row 4, so the text box lands in row 5 and the buttons panel moves from row 5 to
        // row 6.
        var newRowIndex = this.Main_TableLayoutPanel.GetRow(this.Email_TextBox) + 1;
        var elementsBelow = this.Main_TableLayoutPanel.Controls
          .OfType<Control>()
          .Select(ctrl => (ctrl: ctrl, row: this.Main_TableLayoutPanel.GetRow(ctrl)))
          .Where(t => t.row >= newRowIndex)
          .ToList();

        // For new row
        this.Main_TableLayoutPanel.RowStyles.Insert(newRowIndex, new RowStyle(SizeType.AutoSize));
        // For remaining rows
        elementsBelow.ForEach(t => this.Main_TableLayoutPanel.SetRow(t.ctrl, t.row + 1));

        // A zero MaximumSize means no limit; the size lock set at load must be lifted before the
        // form can grow.
        this.MaximumSize = new Size(0, 0);
        this.MinimumSize = new Size(this.Width, this.Height + 80);

        var textbox = new TextBox
        {
          Dock = DockStyle.Fill,
          Text = this.ExceptionDetails,
          ReadOnly = true,
          Multiline = true,
          ScrollBars = ScrollBars.Vertical,
          Height = 140,
        };
        // An explicit empty selection keeps the whole text from being highlighted when the box
        // takes focus.
        textbox.Select(0, 0);
        textbox.Font = new Font(FontFamily.GenericMonospace, 8f);

        this.Main_TableLayoutPanel.Controls.Add(textbox, 0, newRowIndex);
        this.Main_TableLayoutPanel.SetColumnSpan(textbox, 2);

        var originalSize = this.Size;
        // Turned off before setting Size, otherwise the GrowAndShrink auto-size would snap the
        // form back to its content.
        this.AutoSize = false;
        this.FormBorderStyle = FormBorderStyle.Sizable;
        this.SizeGripStyle = SizeGripStyle.Show;
        this.Main_TableLayoutPanel.Dock = DockStyle.Fill;
        // The details row now takes all spare height, so resizing the window grows only the text
        // box.
        this.Main_TableLayoutPanel.RowStyles[newRowIndex] = new RowStyle(SizeType.Percent, 100f);
        // Never shrinks the form, only enlarges it to at least 700 x 620.
        this.Size = new Size(Math.Max(700, originalSize.Width), Math.Max(620, originalSize.Height));

        // restore location
        WindowRect.From(this).ApplyTo(this);
      }
      catch (Exception ex)
      {
        ZennorioUtils.RaiseSilentErrorLog("Show details button handler failed!", ex);
      }
      finally
      {
        // hide show details button permanently
        try { this.ShowDetails_Button.Visible = false; } catch (Exception ex) { ZennorioUtils.RaiseSilentErrorLog("Failed to hide Show details button!", ex); }
      }
    }
  }
}
