/*
 * Shows a modal dialog for an ArborSonic3DErrorReport. It lists any saved backup files, warns when
 * the error is fatal, and writes the email the user typed back into the report when the dialog
 * closes. Callers use the public static ShowDialog, which picks an owner form, moves onto that
 * form's thread if needed, and returns true only when the Send button set the result to OK. Error
 * must be set before showing, because its setter fills the controls.
 */
using Zennorio.ArborSonic3D.Utils;
using Zennorio.Log;
using System;
using System.Linq;
using System.Windows.Forms;

namespace Zennorio.Gui
{
    public partial class ErrorReportForm : Form
    {
        private ArborSonic3DErrorReport errorReport = null;

        public ErrorReportForm()
        {
            InitializeComponent();
        }

        private void ErrorReportForm_Load(object sender, EventArgs e)
        {
            LoadTranslations();
        }

        private void LoadTranslations()
        {
            // If any lookup throws, that entry and every later one keep their designer text.
            try
            {
                Text = CsvTranslations.Get("ErrorReportForm", "FormTitle");
                Explanation_Label.Text = CsvTranslations.Get("ErrorReportForm", "Explanation_Label");
                Backup_Label.Text = CsvTranslations.Get("ErrorReportForm", "Backup_Label");
                FatalError_Label.Text = CsvTranslations.Get("ErrorReportForm", "FatalError_Label");
                PleaseEnterEmail_Label.Text = CsvTranslations.Get("ErrorReportForm", "PleaseEnterEmail_Label");
                Send_Button.Text = CsvTranslations.Get("ErrorReportForm", "Send_Button");
            }
            catch
            {
                // do nothing
            }
        }

        public ArborSonic3DErrorReport Error
        {
            get { return errorReport; }
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));
                // Reassigning the same report does nothing, so the controls are not refilled.
                if (errorReport == value) return;

                errorReport = value;

                // With no backup files, both backup rows are hidden rather than showing the
                // designer placeholder text.
                if (errorReport.BackupFileNames.Length > 0)
                {
                    BackupDir_Label.Text = errorReport.BackupDirectoryPath;
                    BackupList_Label.Text = string.Join(Environment.NewLine, errorReport.BackupFileNames);

                    Backup_TableLayoutPanel.Visible = true;
                    BackupList_Label.Visible = true;
                }
                else
                {
                    Backup_TableLayoutPanel.Visible = false;
                    BackupList_Label.Visible = false;
                }

                Email_TextBox.Text = errorReport.EmailAddress;
                // A null IsFatalError counts as not fatal, so the exit warning stays hidden.
                FatalError_Label.Visible = errorReport.IsFatalError.GetValueOrDefault(false);
            }
        }

        private void Send_Button_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes the modal form; closing any other way gives a non-OK
            // result, so the static ShowDialog returns false.
            DialogResult = DialogResult.OK;
        }

        private void ErrorReportForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (Error != null)
            {
                // Runs on every close, including a cancel from the title bar, so an edited email
                // is saved even when the report is not sent.
                Error.EmailAddress = Email_TextBox.Text;
                Error.SaveContactInfo();
            }
        }

        public static bool ShowDialog(ArborSonic3DErrorReport errorReport, Form parentForm = null)
        {
            if (errorReport == null) return false;

            try
            {
                // With no parent given, the first open owner-less form with a live handle is used;
                // if none matches, the dialog shows without an owner.
                if (parentForm == null)
                    parentForm = FindMainForm();

                // make sure we run on the form thread
                DialogResult result;

                if (parentForm != null && parentForm.InvokeRequired)
                {
                    // Invoke blocks until the dialog closes on the owner's UI thread and passes
                    // its result back here.
                    result = (DialogResult)parentForm.Invoke(
                        new Func<DialogResult>(() => ShowDialog(parentForm, errorReport)));
                }
                else
                {
                    result = ShowDialog(parentForm, errorReport);
                }

                return (result == DialogResult.OK);
            }
            catch (Exception ex)
            {
                // cannot show error report form
                FLog.Error("Failed to show error report form!", ex);
                // Any failure to show the dialog is logged and reported as not sent.
                return false;
            }
        }

        private static DialogResult ShowDialog(Form parent, ArborSonic3DErrorReport report)
        {
            // The using block disposes the dialog after ShowDialog returns, because a form shown
            // modally is hidden, not disposed, on close.
            using (ErrorReportForm dlg = new ErrorReportForm())
            {
                if (parent != null)
                    dlg.Owner = parent;

                dlg.Error = report;

                return dlg.ShowDialog();
            }
        }

        internal static Form FindMainForm()
        {
            try
            {
                // Owner == null skips forms owned by another form, such as other dialogs.
                Form form = Application.OpenForms.OfType<Form>()
                    .Where(f => (f.Owner == null && f.IsHandleCreated && !f.IsDisposed))
                    .FirstOrDefault();
                return form;
            }
            catch
            {
                // ignore form errors
                return null;
            }
        }

        public static void ExitApp()
        {
            try
            {
                // Ends the process with exit code 1.
                Environment.Exit(1);
            }
            catch
            {
                // ignore program errors
            }
        }
    }
}
