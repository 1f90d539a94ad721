/*
 * Shows a small modal dialog where the user picks or types a template name for saving tree
 * properties, and turns that choice into a full file path. SetupTranslation must run first:
 * LoadFileNames asserts a translator, and btnOK_Click reads the message-box entries that
 * SetupTranslation creates. LoadFileNames fills the combo box from
 * TreePropertiesControl.GetFilePaths, either with every template or only with those for the
 * translator's language, and preselects the current template. btnOK_Click, also reached by
 * pressing Return in the combo box, validates the typed name and sets DialogResult to OK only when
 * the name passes. The caller then reads FilePath, which rebuilds the file name using the same
 * all-or-language rule, stored in bDisplaysAll.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.OldCommon.Translation;

namespace Zennorio.TreeProperties
{
    public class TreePropertiesEditorSaveAsForm : Form
    {
        public TreePropertiesEditorSaveAsForm()
        {
            InitializeComponent();
        }

        #region Methods

        /// <summary>
        /// Stores the translator and binds captions to catalog entries: the group box uses the
        /// "TreeProperties" catalog, and OK and Cancel use "Common". The six NotifierEntry fields
        /// are kept so btnOK_Click can read their text when it shows warnings.
        /// </summary>
        public void SetupTranslation(ITranslator translator)
        {
            Ensure.IsNotNull(translator, "translator");
            this.translator = translator;

            this.form_entries = new EntryGroup(translator.GetCatalog("TreeProperties"));
            this.common_entries = new EntryGroup(translator.GetCatalog("Common"));

            this.Text = common_entries.Catalog.GetText("SaveAs");
            this.form_entries.Add(new ControlEntry(this.groupBox1, "FileName_Box"));
            this.common_entries.Add(new ControlEntry(this.btnOK, "OK"));
            this.common_entries.Add(new ControlEntry(this.btnCancel, "Cancel"));

            this.form_entries.Add(this.invalidNameTextEntry = new NotifierEntry("InvalidFileName_MsgBoxText"));
            this.form_entries.Add(this.invalidNameCaptionEntry = new NotifierEntry("InvalidFileName_MsgBoxCaption"));
            this.form_entries.Add(this.protectedFileTextEntry = new NotifierEntry("ProtectedFile_MsgBoxText"));
            this.form_entries.Add(this.protectedFileCaptionEntry = new NotifierEntry("ProtectedFile_MsgBoxCaption"));
            this.form_entries.Add(this.fileExistsTextEntry = new NotifierEntry("FileExists_MsgBoxText"));
            this.form_entries.Add(this.fileExistsCaptionEntry = new NotifierEntry("FileExists_MsgBoxCaption"));
        }

        /// <summary>
        /// Called from Dispose. The null check makes it harmless on a form that was never set up or
        /// has already been unloaded.
        /// </summary>
        void UnloadTranslations()
        {
            if (this.translator != null)
            {
                this.translator = null;
                this.form_entries.Clear();
                this.form_entries = null;
                this.common_entries.Clear();
                this.common_entries = null;
            }
        }

        /// <summary>
        /// With bAll false, only the translator's language files are listed, and two extensions are
        /// stripped. For example, a path ending in Oak.en.xml becomes "Oak", matching the
        /// name.language.xml form that FilePath builds.
        /// </summary>
        public void LoadFileNames(bool bAll, string sCurrentTemplatePath)
        {
            Ensure.IsNotNull(this.translator, "this.translator");

            // Remembered so that FilePath later adds or omits the language part using the same
            // rule as the list.
            this.bDisplaysAll = bAll;

            this.coBoxFileName.Text = string.Empty;
            this.coBoxFileName.Items.Clear();

            if (bAll)
            {
                string[] paths = TreePropertiesControl.GetFilePaths();
                foreach (string s in paths)
                    this.coBoxFileName.Items.Add(Path.GetFileNameWithoutExtension(s));
            }
            else
            {
                string[] paths = TreePropertiesControl.GetFilePaths(this.translator.Language);
                foreach (string s in paths)
                    this.coBoxFileName.Items.Add(Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(s)));
            }
            // When no templates exist, the text stays empty and nothing is selected.
            if (this.coBoxFileName.Items.Count == 0)
                return;

            // The current path is stripped the same way as the list items so that the two can be
            // compared. A null path yields null, matches nothing, and falls through to selecting
            // the first item.
            sCurrentTemplatePath = Path.GetFileNameWithoutExtension(sCurrentTemplatePath);
            if (!bAll)
                sCurrentTemplatePath = Path.GetFileNameWithoutExtension(sCurrentTemplatePath);

            for (int i = 0; i < this.coBoxFileName.Items.Count; i++)
            {
                // The comparison ignores case, and the first match wins. If nothing matches, the
                // first item is selected below.
                if (string.Equals((string)this.coBoxFileName.Items[i], sCurrentTemplatePath, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.coBoxFileName.SelectedIndex = i;
                    return;
                }
            }
            this.coBoxFileName.SelectedIndex = 0;
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// The checks run in order: an empty name or invalid characters, then a protected name,
        /// then an existing name, which prompts to overwrite. Each early return leaves DialogResult
        /// unset, so the dialog stays open for another try.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            string sFileName = this.TextEntered;
            // Path.GetInvalidFileNameChars includes path separators, so a name like "a/b" is
            // rejected here rather than producing a nested path.
            if (string.IsNullOrEmpty(sFileName) || sFileName.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                MessageBox.Show(this, this.invalidNameTextEntry.Text, this.invalidNameCaptionEntry.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // Names that TreePropertiesControl.IsSystemList reports are refused outright, with no
            // overwrite prompt.
            if (TreePropertiesControl.IsSystemList(sFileName))
            {
                MessageBox.Show(this, this.protectedFileTextEntry.Text, this.protectedFileCaptionEntry.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // Existence is judged against the combo box items, not the disk. In language mode,
            // only names for the current language trigger the overwrite question.
            if (IsCoBoxItem(sFileName))
            {
                if (MessageBox.Show(this, this.fileExistsTextEntry.Text, this.fileExistsCaptionEntry.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    return;
            }
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Trimmed, so " Oak " is validated and saved as "Oak".
        /// </summary>
        string TextEntered
        {
            get { return this.coBoxFileName.Text.Trim(); }
        }

        /// <summary>
        /// Example: typing "Oak" gives WritableDir\TreeProperties\Oak.xml in all-files mode, or
        /// Oak.&lt;language name&gt;.xml otherwise. The language branch reads the translator, so it
        /// needs SetupTranslation and must run before disposal.
        /// </summary>
        public string FilePath
        {
            get
            {
                string sTemplatesDir = Path.Combine(Program.AppPaths.WritableDir, "TreeProperties");
                if (this.bDisplaysAll)
                    return Path.Combine(sTemplatesDir, this.TextEntered + ".xml");
                return Path.Combine(sTemplatesDir, this.TextEntered + '.' + this.translator.Language.Name + ".xml");
            }
        }

        /// <summary>
        /// A case-insensitive linear scan over the current items.
        /// </summary>
        bool IsCoBoxItem(string sText)
        {
            foreach (string s in this.coBoxFileName.Items)
            {
                if (string.Equals(s, sText, StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Return routes through the same validation as clicking OK.
        /// </summary>
        private void coBoxFileName_KeyDown(object sender, KeyEventArgs e)
        {
            Keys key = e.KeyCode;
            if (key == Keys.Return)
                btnOK_Click(this.btnOK, EventArgs.Empty);
        }

        #endregion

        #region Variables
        bool bDisplaysAll;

        ITranslator translator;
        EntryGroup form_entries, common_entries;
        NotifierEntry invalidNameTextEntry, invalidNameCaptionEntry, protectedFileTextEntry, protectedFileCaptionEntry, fileExistsTextEntry, fileExistsCaptionEntry;
        #endregion

        #region Disposal

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Translations are released only on an explicit dispose, alongside the designer
            // components.
            if (disposing)
            {
                UnloadTranslations();
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox coBoxFileName;
        private System.Windows.Forms.Button btnOK;
        /// <summary>
        /// btnCancel closes the dialog through the DialogResult set in the designer; it has no
        /// Click handler.
        /// </summary>
        private System.Windows.Forms.Button btnCancel;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.coBoxFileName = new System.Windows.Forms.ComboBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.coBoxFileName);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(260, 53);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "File name:";
            // 
            // coBoxFileName
            // 
            this.coBoxFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.coBoxFileName.FormattingEnabled = true;
            this.coBoxFileName.Location = new System.Drawing.Point(6, 19);
            this.coBoxFileName.Name = "coBoxFileName";
            this.coBoxFileName.Size = new System.Drawing.Size(248, 21);
            this.coBoxFileName.TabIndex = 0;
            this.coBoxFileName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.coBoxFileName_KeyDown);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(116, 71);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(197, 71);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // TreePropertiesEditorSaveAsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 101);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TreePropertiesEditorSaveAsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Save As...";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
