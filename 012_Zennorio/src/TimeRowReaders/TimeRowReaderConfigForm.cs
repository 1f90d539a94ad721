/*
 * Shows a modal dialog for editing one time-row reader's settings and, where device recordings
 * exist, for opening a diagnostics view of them. DialogEdit is the only way to build the form. It
 * wires up translation, hosts the reader's own editor control (if it has one), and scans the
 * extraction directory for recordings. OK pushes the editor's pending changes to the reader.
 * Closing without OK cancels the editor when it supports cancelling. Dispose releases the editor
 * and the translation entries.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Gui;
using Zennorio.Log;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;
using Zennorio.SerialPort;


namespace Zennorio.TimeRowReaders
{
   public class TimeRowReaderConfigForm : Form, ITranslatable
   {
      //
      // Creation/destruction
      //

      private TimeRowReaderConfigForm()
      {
         InitializeComponent();
      }


      /// <summary>
      /// The reader is loaded before ExtractionDirPath is set. extractionDirPath is not checked and
      /// may be null, in which case no recordings directory is built.
      /// </summary>
      public static TimeRowReaderConfigForm DialogEdit(IRegistry registry, ITimeRowReader reader, string extractionDirPath)
      {
         Ensure.IsNotNull(registry, nameof(registry));
         Ensure.IsNotNull(reader, nameof(reader));

         var form = new TimeRowReaderConfigForm();
         {
            form.registry = registry;
            form.SetupTranslation(registry.GetPrefered<ITranslator>());
            form.AcceptButton = form.Ok_Button;

            form.reader = reader;
            form.LoadReader();

            form.ExtractionDirPath = extractionDirPath;
         }

         return form;
      }

      protected override void Dispose(bool disposing)
      {
         // Teardown runs only on explicit disposal, not from the finalizer path where disposing is
         // false.
         if (disposing)
         {
            UnloadReader();
            TeardownTranslation();

            if (components != null)
            {
               components.Dispose();
            }
         }

         base.Dispose(disposing);
      }


      //
      // Event handling
      //

      private void TimeRowReaderConfigForm_FormClosed(object sender, FormClosedEventArgs e)
      {
         // TeardownTranslation clears this group again on dispose. Its null check keeps the second
         // pass harmless.
         form_entries.Clear();

         if (reader_editor is ICancellable cancellable)
         {
            cancellable.Cancel();
         }
      }


      private void UpdateButton_Click(object sender, EventArgs e)
      {
         // The grid cell is reset only when EndEdit reports that a pending edit was committed. If
         // the reset throws InvalidOperationException, the click is dropped and the dialog stays
         // open without applying anything.
         if (reader_editor is SerialPortTimeRowReaderConfig config &&
            config.ChannelMixer_Editor?.ChannelMixer_Grid?.EndEdit() == true)
         {
            // Avoid InvalidOperationException hopefully caused by a
            // DataGridViewComboBoxCell that is not supposed to handle
            // edit cancelation in some way or other
            try
            {
               config.ChannelMixer_Editor.ChannelMixer_Grid.CurrentCell = null;
            }
            catch (InvalidOperationException)
            {
               return;
            }
         }

         if (reader_editor != null)
         {
            // If ApplyChanges throws, DialogResult is never set, so the modal dialog stays open
            // for the user to correct the input.
            try
            {
               reader_editor.ApplyChanges();

               DialogResult = DialogResult.OK;
            }
            catch // Object was in invalid state, probably the user didn't select device...
            {
            }
         }
      }


      //
      // Implementation
      //

      private void LoadReader()
      {
         // Only readers with a custom editor get one hosted; the others show the designer-hidden
         // NoSettings_Label. AutoApplyChanges is turned off so edits reach the reader only through
         // ApplyChanges on OK. The editor takes cell (0, 0) in place of the label.
         if (reader.ConfigMethod == ConfigMethod.CustomEditor)
         {
            reader_editor = reader.GetConfigEditor(registry);
            reader_editor.AutoApplyChanges = false;
            reader_editor.Control.Dock = DockStyle.Fill;
            reader_editor.Control.Padding = new Padding(4);

            Main_TableLayoutPanel.Controls.Remove(NoSettings_Label);
            Main_TableLayoutPanel.Controls.Add(reader_editor.Control, 0, 0);
         }
         else
         {
            NoSettings_Label.Show();
         }
      }

      private void UnloadReader()
      {
         // The control is removed from the panel before the editor is disposed. reader_editor is
         // cleared so a repeated call does nothing.
         if (reader_editor != null)
         {
            Main_TableLayoutPanel.Controls.Remove(reader_editor.Control);
            reader_editor.Dispose();
            reader_editor = null;
         }

         if (reader != null)
         {
            reader = null;
         }
      }



      //
      // ITranslatable
      //

      public void SetupTranslation(ITranslator _translator)
      {
         // Texts come from two catalogs, one form-specific and one shared. The diagnostics button
         // text is set once here rather than through an entry group.
         translator = _translator ?? throw new ArgumentNullException(nameof(_translator));
         form_entries = new EntryGroup(translator.GetCatalog("TimeReaderConfigForm"));
         form_entries.Add(new ControlEntry(this, "FormTitle"));
         form_entries.Add(new ControlEntry(NoSettings_Label));

         common_entries = new EntryGroup(translator.GetCatalog("Common"));
         common_entries.Add(new ControlEntry(Ok_Button, "OK"));
         common_entries.Add(new ControlEntry(Cancel_Button, "Cancel"));

         ShowRecordings_Button.Text = translator.GetCatalog("DeviceDiagnosticsForm").
            GetTextWithFallback("FormTitle", translator.Language) + "...";
      }


      public void TeardownTranslation()
      {
         if (form_entries != null)
         {
            form_entries.Clear();
            form_entries = null;
         }

         if (common_entries != null)
         {
            common_entries.Clear();
            common_entries = null;
         }

         translator = null;
      }


      private void Cancel_Button_Click(object sender, EventArgs e)
      {
         // Validation is disabled so that invalid input cannot block closing the dialog.
         AutoValidate = AutoValidate.Disable;
         Close();
      }

      public string ExtractionDirPath
      {
         get => extractionDirPath;
         set
         {
            extractionDirPath = value;

            // For example, a value of "extract" gives "extract/recordings" for the file scan. The
            // recordings themselves are parsed from the extraction directory, not from that
            // subfolder.
            string recordingsDirPath = value == null ? null : Path.Combine(extractionDirPath, "recordings");

            string[] recordingFilePaths = BinarySerialLogFile.GetRecordingFilePaths(recordingsDirPath);
            bool haveRecordingFiles = (recordingFilePaths?.Length ?? 0) != 0;

            recordings = haveRecordingFiles ? DeviceDiagnosticsForm.RecordingCollection.Parse(extractionDirPath) : null;

            int nonEmptyRecordingsCount = recordings?.NonEmptyBlockCount ?? 0;

            // Enabled depends on files being present, while visibility needs at least one
            // non-empty block. Files whose blocks are all empty leave the button enabled but
            // hidden.
            ShowRecordings_Button.Enabled = haveRecordingFiles;
            if (nonEmptyRecordingsCount >= 1)
            {
               ShowRecordings_Button.Show();
            }
            else
            {
               ShowRecordings_Button.Hide();
            }
         }
      }

      private void ShowRecordings_Button_Click(object sender, EventArgs e)
      {
         using (var deviceDiagnosticsForm = new DeviceDiagnosticsForm())
         {
            deviceDiagnosticsForm.SetupTranslation(translator);
            deviceDiagnosticsForm.LoadRecordings(recordings);
            _ = deviceDiagnosticsForm.ShowDialog(this);
            // Once the diagnostics dialog returns, this configuration dialog closes as well,
            // whatever the user did there.
            Close();
         }
      }

      protected override void OnActivated(EventArgs e)
      {
         base.OnActivated(e);
         try
         {
            // Activation can arrive while the form is being torn down, so the quick search runs
            // only on a live, created window.
            if (IsDisposed || !IsHandleCreated)
               return;
            if (reader_editor is SerialPortTimeRowReaderConfig cfg)
            {
               // The search reruns on every activation. Failures are only logged so that they
               // cannot break activation.
               cfg.PerformQuickSearch();
            }
         }
         catch (Exception ex)
         {
            FLog.Error("Failed to update serialPort comboBox on TimeRowReaderConfigForm!", ex);
         }
      }


      //
      // Designer
      //

      private void InitializeComponent()
      {
         ComponentResourceManager resources = new ComponentResourceManager(typeof(TimeRowReaderConfigForm));
         Ok_Button = new Button();
         Cancel_Button = new Button();
         Main_TableLayoutPanel = new TableLayoutPanel();
         NoSettings_Label = new Label();
         Bottom_TableLayoutPanel = new TableLayoutPanel();
         ShowRecordings_Button = new Button();
         Main_TableLayoutPanel.SuspendLayout();
         Bottom_TableLayoutPanel.SuspendLayout();
         SuspendLayout();
         //
         // Ok_Button
         //
         Ok_Button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
         Ok_Button.AutoSize = true;
         Ok_Button.AutoSizeMode = AutoSizeMode.GrowAndShrink;
         Ok_Button.ImageAlign = ContentAlignment.MiddleLeft;
         Ok_Button.Location = new Point(342, 0);
         Ok_Button.Margin = new Padding(0, 0, 6, 0);
         Ok_Button.Name = "Ok_Button";
         Ok_Button.Padding = new Padding(6, 3, 6, 3);
         Ok_Button.Size = new Size(43, 29);
         Ok_Button.TabIndex = 3;
         Ok_Button.Text = "OK";
         Ok_Button.UseVisualStyleBackColor = true;
         Ok_Button.Click += new EventHandler(UpdateButton_Click);
         //
         // Cancel_Button
         //
         Cancel_Button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
         Cancel_Button.AutoSize = true;
         Cancel_Button.AutoSizeMode = AutoSizeMode.GrowAndShrink;
         Cancel_Button.CausesValidation = false;
         Cancel_Button.DialogResult = DialogResult.Cancel;
         Cancel_Button.Location = new Point(391, 0);
         Cancel_Button.Margin = new Padding(0);
         Cancel_Button.Name = "Cancel_Button";
         Cancel_Button.Padding = new Padding(6, 3, 6, 3);
         Cancel_Button.Size = new Size(61, 29);
         Cancel_Button.TabIndex = 4;
         Cancel_Button.Text = "Cancel";
         Cancel_Button.UseVisualStyleBackColor = true;
         Cancel_Button.Click += new EventHandler(Cancel_Button_Click);
         //
         // Main_TableLayoutPanel
         //
         Main_TableLayoutPanel.AutoSize = true;
         Main_TableLayoutPanel.ColumnCount = 1;
         Main_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
         Main_TableLayoutPanel.Controls.Add(NoSettings_Label, 0, 0);
         Main_TableLayoutPanel.Controls.Add(Bottom_TableLayoutPanel, 0, 1);
         Main_TableLayoutPanel.Dock = DockStyle.Fill;
         Main_TableLayoutPanel.Location = new Point(0, 0);
         Main_TableLayoutPanel.Name = "Main_TableLayoutPanel";
         Main_TableLayoutPanel.Padding = new Padding(10);
         Main_TableLayoutPanel.RowCount = 2;
         Main_TableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
         Main_TableLayoutPanel.RowStyles.Add(new RowStyle());
         Main_TableLayoutPanel.Size = new Size(484, 561);
         Main_TableLayoutPanel.TabIndex = 5;
         //
         // NoSettings_Label
         //
         NoSettings_Label.Dock = DockStyle.Fill;
         NoSettings_Label.Font = new Font("Tahoma", 8.25F, FontStyle.Italic, GraphicsUnit.Point, ((byte)(238)));
         NoSettings_Label.Location = new Point(13, 10);
         NoSettings_Label.Name = "NoSettings_Label";
         NoSettings_Label.Size = new Size(458, 500);
         NoSettings_Label.TabIndex = 1;
         NoSettings_Label.Text = "No Settings";
         NoSettings_Label.TextAlign = ContentAlignment.MiddleCenter;
         NoSettings_Label.Visible = false;
         //
         // Bottom_TableLayoutPanel
         //
         Bottom_TableLayoutPanel.AutoSize = true;
         Bottom_TableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
         Bottom_TableLayoutPanel.ColumnCount = 4;
         Bottom_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
         Bottom_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
         Bottom_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
         Bottom_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
         Bottom_TableLayoutPanel.Controls.Add(ShowRecordings_Button, 0, 0);
         Bottom_TableLayoutPanel.Controls.Add(Cancel_Button, 3, 0);
         Bottom_TableLayoutPanel.Controls.Add(Ok_Button, 2, 0);
         Bottom_TableLayoutPanel.Dock = DockStyle.Fill;
         Bottom_TableLayoutPanel.Location = new Point(16, 522);
         Bottom_TableLayoutPanel.Margin = new Padding(6, 12, 6, 0);
         Bottom_TableLayoutPanel.Name = "Bottom_TableLayoutPanel";
         Bottom_TableLayoutPanel.RowCount = 1;
         Bottom_TableLayoutPanel.RowStyles.Add(new RowStyle());
         Bottom_TableLayoutPanel.Size = new Size(452, 29);
         Bottom_TableLayoutPanel.TabIndex = 3;
         //
         // ShowRecordings_Button
         //
         ShowRecordings_Button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
         ShowRecordings_Button.AutoSize = true;
         ShowRecordings_Button.AutoSizeMode = AutoSizeMode.GrowAndShrink;
         ShowRecordings_Button.Image = ((Image)(resources.GetObject("ShowRecordings_Button.Image")));
         ShowRecordings_Button.ImageAlign = ContentAlignment.MiddleLeft;
         ShowRecordings_Button.Location = new Point(0, 0);
         ShowRecordings_Button.Margin = new Padding(0);
         ShowRecordings_Button.Name = "ShowRecordings_Button";
         ShowRecordings_Button.Padding = new Padding(6, 3, 6, 3);
         ShowRecordings_Button.Size = new Size(145, 29);
         ShowRecordings_Button.TabIndex = 5;
         ShowRecordings_Button.Text = "Device diagnostics...";
         ShowRecordings_Button.TextAlign = ContentAlignment.MiddleRight;
         ShowRecordings_Button.TextImageRelation = TextImageRelation.ImageBeforeText;
         ShowRecordings_Button.UseVisualStyleBackColor = true;
         ShowRecordings_Button.Click += new EventHandler(ShowRecordings_Button_Click);
         //
         // TimeRowReaderConfigForm
         //
         AcceptButton = Ok_Button;
         AutoScaleDimensions = new SizeF(6F, 13F);
         AutoScaleMode = AutoScaleMode.Font;
         AutoSize = true;
         AutoSizeMode = AutoSizeMode.GrowAndShrink;
         AutoValidate = AutoValidate.Disable;
         CancelButton = Cancel_Button;
         ClientSize = new Size(484, 561);
         Controls.Add(Main_TableLayoutPanel);
         Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
         MaximizeBox = false;
         MinimizeBox = false;
         MinimumSize = new Size(480, 150);
         Name = "TimeRowReaderConfigForm";
         ShowInTaskbar = false;
         StartPosition = FormStartPosition.CenterParent;
         Text = "Reader configuration";
         FormClosed += new FormClosedEventHandler(TimeRowReaderConfigForm_FormClosed);
         Main_TableLayoutPanel.ResumeLayout(false);
         Main_TableLayoutPanel.PerformLayout();
         Bottom_TableLayoutPanel.ResumeLayout(false);
         Bottom_TableLayoutPanel.PerformLayout();
         ResumeLayout(false);
         PerformLayout();
      }


      //
      // Fields
      //

      private IRegistry registry;
      private ITimeRowReader reader;
      /// <summary>
      /// Null when the reader has no custom editor, or after UnloadReader.
      /// </summary>
      private IEditor reader_editor;
      private ITranslator translator;
      private EntryGroup form_entries;
      private EntryGroup common_entries;
      private string extractionDirPath;
      /// <summary>
      /// Null when no recording files were found.
      /// </summary>
      private DeviceDiagnosticsForm.RecordingCollection recordings;

      private IContainer components;
      private Button Ok_Button;
      private Button Cancel_Button;
      private TableLayoutPanel Main_TableLayoutPanel;
      private Label NoSettings_Label;
      private TableLayoutPanel Bottom_TableLayoutPanel;
      private Button ShowRecordings_Button;
   }
}
