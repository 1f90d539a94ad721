/*
 * Shows a tree property template as a two-column table of labels and editor controls, and lets the
 * user open, create, edit and delete template XML files from a drop-down menu. The menus list the
 * *.xml files in the TreeProperties folder under the writable app directory; by default only those
 * for the translator's current language are listed. Opening goes through LoadListFromFullPath,
 * which builds a TreePropertyList and assigns CurrentList; that setter rebuilds the table with
 * ApplyListChanges, moves the event subscriptions to the new list, raises TemplateSwitched and
 * then disposes the old list. Selection is a row index shown by recoloring row backgrounds.
 * SetupTranslation must run before menu toggling or loading, since those paths read translator.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Gui;
using Zennorio.Log;
using Zennorio.OldCommon.Translation;

namespace Zennorio.TreeProperties
{
    public partial class TreePropertiesControl : UserControl
    {
        /// <summary>
        /// Raised by the CurrentList setter whenever the list reference changes, including the
        /// change to null during disposal.
        /// </summary>
        public event EventHandler TemplateSwitched;
        void OnTemplateSwitched() { if (TemplateSwitched != null) TemplateSwitched(this, EventArgs.Empty); }

        /// <summary>
        /// Raised by the SelectedIndex setter, and explicitly by ApplyListChanges when it resets
        /// the selection.
        /// </summary>
        public event EventHandler SelectedIndexChanged;
        void OnSelectedIndexChanged() { if (SelectedIndexChanged != null) SelectedIndexChanged(this, EventArgs.Empty); }

        /// <summary>
        /// Forwarded from the current list, and also raised for row 0 after a non-empty list is
        /// loaded.
        /// </summary>
        public event TreePropertyList.StatesChangedEventHandler StatesChanged;
        void RaiseStatesChanged(TreePropertyList.StatesChangedEventArgs e)
        {
            var handler = StatesChanged;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Moves the selection to the reporting row before forwarding, so subscribers already see
        /// the updated SelectedIndex.
        /// </summary>
        void OnProperties_StatesChanged(object sender, TreePropertyList.StatesChangedEventArgs e)
        {
            SelectedIndex = e.Index;
            RaiseStatesChanged(e);
        }
        /// <summary>
        /// Focus only moves the selection; unlike a state change it is not forwarded to
        /// subscribers.
        /// </summary>
        void OnProperties_GotFocus(object sender, TreePropertyList.StatesChangedEventArgs e) { SelectedIndex = e.Index; }

        /// <summary>
        /// Raised only through the IsDisplayingAllLists setter; toggling the menu item directly
        /// refills the menus without raising it.
        /// </summary>
        public event EventHandler ListsDisplayedChanged;
        void OnListsDisplayedChanged() { if (ListsDisplayedChanged != null) ListsDisplayedChanged(this, EventArgs.Empty); }

        private TreePropertyList properties;
        /// <summary>
        /// Set when the language filter is toggled while the menu is open; contextMenuStrip_Closing
        /// consumes it to cancel exactly one close.
        /// </summary>
        private bool bKeepMenuOpen;
        /// <summary>
        /// -1 means no row is selected; the SelectedIndex setter turns any negative value into -1.
        /// </summary>
        private int iSelectedIndex = -1;
        /// <summary>
        /// Both colors start equal, so a selected row looks no different until a caller sets
        /// SelectedBackgroundColor.
        /// </summary>
        private Color unselectedBgColor = SystemColors.Control;
        private Color selectedBgColor = SystemColors.Control;
        /// <summary>
        /// Background of separator labels; RecolorRow puts it back whenever a separator row is
        /// deselected.
        /// </summary>
        private readonly Color SeparatorBgColor = Color.LightGray;

        private Zennorio.OldCommon.Translation.ITranslator translator;
        private Zennorio.OldCommon.Translation.EntryGroup ctrl_entries, common_entries;
        /// <summary>
        /// Notifier entries hold the localized texts for the open and delete confirmation message
        /// boxes.
        /// </summary>
        private Zennorio.OldCommon.Translation.NotifierEntry fileOpeningTextEntry;
        private Zennorio.OldCommon.Translation.NotifierEntry fileOpeningCaptionEntry;
        private Zennorio.OldCommon.Translation.NotifierEntry fileDeletingTextEntry;
        private Zennorio.OldCommon.Translation.NotifierEntry fileDeletingCaptionEntry;


        /// <summary>
        /// IsInEditor starts false and is passed to every LoadTemplatesFrom call.
        /// </summary>
        public TreePropertiesControl()
        {
            InitializeComponent();

            IsInEditor = false;
        }

        public void SetupTranslation(Zennorio.OldCommon.Translation.ITranslator translator)
        {
            Ensure.IsNotNull(translator, "translator");
            this.translator = translator;

            // Menu verbs come from the shared "Common" catalog and everything else from
            // "TreeProperties"; the delete item uses the "Remove" key.
            ctrl_entries = new Zennorio.OldCommon.Translation.EntryGroup(translator.GetCatalog("TreeProperties"));
            common_entries = new Zennorio.OldCommon.Translation.EntryGroup(translator.GetCatalog("Common"));

            ctrl_entries.Add(new Zennorio.OldCommon.Translation.ControlEntry(Properties_Box));

            common_entries.Add(new Zennorio.OldCommon.Translation.ToolStripItemEntry(openToolStripMenuItem, "Open"));
            common_entries.Add(new Zennorio.OldCommon.Translation.ToolStripItemEntry(newToolStripMenuItem, "New"));
            common_entries.Add(new Zennorio.OldCommon.Translation.ToolStripItemEntry(editToolStripMenuItem, "Edit"));
            common_entries.Add(new Zennorio.OldCommon.Translation.ToolStripItemEntry(deleteToolStripMenuItem, "Remove"));
            ctrl_entries.Add(new Zennorio.OldCommon.Translation.ToolStripItemEntry(currentToolStripMenuItem, "CurrentLanguage_Menu"));

            ctrl_entries.Add(fileOpeningTextEntry = new Zennorio.OldCommon.Translation.NotifierEntry("FileOpening_MsgBoxText"));
            ctrl_entries.Add(fileOpeningCaptionEntry = new Zennorio.OldCommon.Translation.NotifierEntry("FileOpening_MsgBoxCaption"));
            ctrl_entries.Add(fileDeletingTextEntry = new Zennorio.OldCommon.Translation.NotifierEntry("FileDeleting_MsgBoxText"));
            ctrl_entries.Add(fileDeletingCaptionEntry = new Zennorio.OldCommon.Translation.NotifierEntry("FileDeleting_MsgBoxCaption"));

            // The handler is called once right after subscribing, so the filtered menus are filled
            // and a default template is switched to the current language immediately.
            this.translator.LanguageChanged += OnLanguageChanged;
            OnLanguageChanged(this.translator, EventArgs.Empty);

            // OnLanguageChanged refills the menus only while the filter is on, so the unfiltered
            // case is filled here.
            if (IsDisplayingAllLists)
                FillMenus(GetFilePaths(), false);
        }

        /// <summary>
        /// Detaches from LanguageChanged so later language changes no longer reach this control;
        /// calling it twice is harmless.
        /// </summary>
        void UnloadTranslations()
        {
            if (translator != null)
            {
                translator.LanguageChanged -= OnLanguageChanged;
                translator = null;
            }
        }

        /// <summary>
        /// When the current file is a default template, a language change loads the default
        /// template of the new language (the first match in sorted order), unless that is the one
        /// already shown: loading it again would flag the project as changed. The menu is refilled
        /// only under the language filter.
        /// </summary>
        void OnLanguageChanged(object sender, EventArgs e)
        {
            // Paths keep the sorted order of GetFilePaths, so the first default match is the
            // alphabetically first default file for the language.
            var filenames = GetFilePaths(translator.Language);

            if (currentToolStripMenuItem.Checked)
                FillMenus(filenames, true);

            if (TreePropertyList.IsDefaultPath(CurrentFilePath))
                foreach (var fn in filenames)
                    if (TreePropertyList.IsDefaultPath(fn))
                    {
                        // Full paths are compared with plain string equality.
                        if (fn != CurrentFilePath)
                            LoadListFromFullPath(fn);
                        break;
                    }
        }

        /// <summary>
        /// The setter works in a fixed order: unsubscribe the old list, store the new one, rebuild
        /// or clear the table, subscribe, raise TemplateSwitched, and dispose the old list last.
        /// </summary>
        public TreePropertyList CurrentList
        {
            get { return properties; }
            private set
            {
                // Assigning the same instance does nothing: no rebuild, no event, no disposal.
                if (properties == value) return;

                var old = properties;

                if (properties != null)
                {
                    properties.StatesChanged -= OnProperties_StatesChanged;
                    properties.GotFocus -= OnProperties_GotFocus;
                }

                properties = value;

                // ApplyListChanges reads properties.Count, so the null case clears the table by
                // hand and leaves one empty row.
                if (properties == null)
                {
                    tableLayoutPanel.Controls.Clear();
                    tableLayoutPanel.RowStyles.Clear();
                    tableLayoutPanel.RowCount = 1;
                }
                else
                {
                    // Passing false disposes the old labels and wrapper panels, which still host
                    // the outgoing list's controls.
                    ApplyListChanges(false, false);

                    properties.StatesChanged += OnProperties_StatesChanged;
                    properties.GotFocus += OnProperties_GotFocus;
                }

                OnTemplateSwitched();

                if (old != null)
                    old.Dispose();
            }
        }

        private string currfilepath;
        public string CurrentFilePath
        {
            get { return currfilepath; }
            private set { currfilepath = value; }
        }
        /// <summary>
        /// A null or empty path is returned as is rather than passed to Path.
        /// </summary>
        public string CurrentFileNameWithoutExtension
        {
            get
            {
                if (string.IsNullOrEmpty(CurrentFilePath))
                    return CurrentFilePath;

                return Path.GetFileNameWithoutExtension(CurrentFilePath);
            }
        }
        public string CurrentFileName
        {
            get
            {
                if (string.IsNullOrEmpty(CurrentFilePath))
                    return CurrentFilePath;

                return Path.GetFileName(CurrentFilePath);
            }
        }

        /// <summary>
        /// Looks up the file by name with extension, case-insensitively, among the Open menu's Tag
        /// paths. If it is not found under the language filter, the filter is switched off and the
        /// search repeated. If the file is found that way, the filter stays off, so the menu then
        /// lists all files. Otherwise the previous filter is restored and a default template is
        /// chosen instead. An XmlException gets a single retry after restoring the installed copy
        /// of the file.
        /// </summary>
        public void LoadListFrom(string sFileName)
        {
            Ensure.IsNotNullOrEmptyOrLengthy(sFileName, "sFileName");

            bool fileFound = false;
            string fullPath = null;

            var previousShowAll = IsDisplayingAllLists;

            // Runs at most twice: a second pass happens only after IsDisplayingAllLists has been
            // set true, which refills the menus with every file.
            while (true)
            {
                for (int i = 0; i < openToolStripMenuItem.DropDownItems.Count; ++i)
                {
                    var pathStr = (string)((ToolStripMenuItem)openToolStripMenuItem.DropDownItems[i]).Tag;
                    if (string.Equals(Path.GetFileName(pathStr), sFileName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        fileFound = true;
                        fullPath = pathStr;
                        break;
                    }
                }

                if (fileFound || IsDisplayingAllLists)
                    break;

                IsDisplayingAllLists = true;
            }

            if (!fileFound)
            {
                IsDisplayingAllLists = previousShowAll;

                // Under the filter, menu texts have the language code removed, so
                // "default.en-US.xml" shows as "default" and this picks the current language's
                // default.
                if (!IsDisplayingAllLists)
                {
                    var defaultListShortName = "default";

                    foreach (ToolStripItem item in openToolStripMenuItem.DropDownItems)
                    {
                        if (item.Text.StartsWith(defaultListShortName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            fullPath = (string)item.Tag;
                            break;
                        }
                    }
                }

                // Fallback: in the unfiltered menu the text is the name without ".xml", for
                // example "default.en-US", so all files are listed briefly to find it.
                if (string.IsNullOrEmpty(fullPath))
                {
                    IsDisplayingAllLists = true;

                    var defaultListFullName = "default.en-US";

                    foreach (ToolStripItem item in openToolStripMenuItem.DropDownItems)
                    {
                        if (item.Text.StartsWith(defaultListFullName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            fullPath = (string)item.Tag;
                            break;
                        }
                    }

                    IsDisplayingAllLists = previousShowAll;
                }
            }

            try
            {
                LoadListFromFullPath(fullPath);
            }
            catch (XmlException)
            {
                if (!TryCopyToAppDataOriginalOf(fullPath))
                    throw;

                LoadListFromFullPath(fullPath);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Copies the file of the same name from the TreeProperties folder next to the Program
        /// assembly over the failing path, overwriting it. Returns false if that file does not
        /// exist or if any step throws.
        /// </summary>
        private static bool TryCopyToAppDataOriginalOf(string filePathThatFailedToLoad)
        {
            try
            {
                var fileName = Path.GetFileName(filePathThatFailedToLoad);
                var treePropertiesPath = Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "TreeProperties", fileName);

                if (!File.Exists(treePropertiesPath))
                    return false;

                File.Copy(treePropertiesPath, filePathThatFailedToLoad, true);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool IsInEditor { get; set; }

        /// <summary>
        /// Parses the new file before touching the current list, so a load exception leaves the
        /// displayed list unchanged. Replacing a default template with another default one copies
        /// the values across without asking. Any other replacement asks Yes/No, and No keeps the
        /// current list.
        /// </summary>
        void LoadListFromFullPath(string sFilePath)
        {
            var newlist = new TreePropertyList(translator);
            newlist.LoadTemplatesFrom(sFilePath, IsInEditor);

            if (CurrentList != null)
            {
                var oldIsDefault = TreePropertyList.IsDefaultPath(CurrentFilePath);
                var newIsDefault = TreePropertyList.IsDefaultPath(sFilePath);

                if (oldIsDefault && newIsDefault)
                    newlist.CopyValuesFrom(CurrentList);

                else
                {
                    var res = MessageBox.Show(this, fileOpeningTextEntry.Text,
                                                    fileOpeningCaptionEntry.Text,
                                                    MessageBoxButtons.YesNo,
                                                    MessageBoxIcon.Question);

                    if (res == DialogResult.No)
                        return;
                }
            }

            // The path is set before the list so TemplateSwitched handlers already see the new
            // path.
            CurrentFilePath = sFilePath;
            CurrentList = newlist;

            // StatesChanged is raised directly for row 0 without selecting it; ApplyListChanges
            // has just reset SelectedIndex to -1.
            if ((CurrentList?.Count ?? 0) > 0)
                RaiseStatesChanged(new TreePropertyList.StatesChangedEventArgs(0, CurrentList[0]));
        }

        /// <summary>
        /// Loads from settings with no confirmation prompt and clears CurrentFilePath to null,
        /// since the list has no file.
        /// </summary>
        public void LoadListFrom(SettingArrayOfObjects array)
        {
            Ensure.IsNotNull(array, "array");

            var newlist = new TreePropertyList(translator);

            newlist.LoadTemplatesFrom(array, IsInEditor);

            CurrentFilePath = null;
            CurrentList = newlist;

            if ((CurrentList?.Count ?? 0) > 0)
                RaiseStatesChanged(new TreePropertyList.StatesChangedEventArgs(0, CurrentList[0]));
        }

        /// <summary>
        /// Shows an empty list and raises no StatesChanged, because there is no row 0.
        /// </summary>
        public void LoadListFrom()
        {
            var newlist = new TreePropertyList(translator);

            CurrentFilePath = null;
            CurrentList = newlist;
        }

        /// <summary>
        /// CurrentList must not be null; CurrentFilePath changes only if the save returns without
        /// throwing.
        /// </summary>
        public void SaveTemplateTo(string sFilePath)
        {
            CurrentList.SaveTemplateTo(sFilePath);
            CurrentFilePath = sFilePath;
        }

        /// <summary>
        /// True when the language-filter item is unchecked. The setter reuses the menu handler to
        /// flip and refill, so turning the filter on needs translator to be set.
        /// </summary>
        public bool IsDisplayingAllLists
        {
            get { return !currentToolStripMenuItem.Checked; }
            set
            {
                if (value != IsDisplayingAllLists)
                {
                    currentToolStripMenuItem_MouseDown(this, null);
                    OnListsDisplayedChanged();
                }
            }
        }

        /// <summary>
        /// Builds a fresh TableLayoutPanelEx that copies the old one's border style, autosize mode
        /// and column styles. It then adds one AutoSize row per property: a label in column 0 and,
        /// for non-separators, a padded Panel hosting AssociatedControl in column 1. Separators
        /// become bold gray labels spanning both columns. properties must not be null.
        /// </summary>
        public void ApplyListChanges(bool bPreserveIndex, bool preserveOldControls = true)
        {

            var newTblLay = new TableLayoutPanelEx();
            newTblLay.CellBorderStyle = tableLayoutPanel.CellBorderStyle;
            newTblLay.AutoSizeMode = tableLayoutPanel.AutoSizeMode;

            newTblLay.ColumnCount = tableLayoutPanel.ColumnCount;
            newTblLay.ColumnStyles.Clear();

            for (int i = 0; i < tableLayoutPanel.ColumnStyles.Count; ++i)
                newTblLay.ColumnStyles.Add(new ColumnStyle(tableLayoutPanel.ColumnStyles[i].SizeType, tableLayoutPanel.ColumnStyles[i].Width));

            // The scroll panel's layout is suspended while the old table is removed and disposed
            // and the new one is filled.
            panel.SuspendLayout();
            panel.Controls.Remove(tableLayoutPanel);
            var oldControls = tableLayoutPanel.Controls.Cast<Control>().ToList();
            tableLayoutPanel.Controls.Clear();
            tableLayoutPanel.Dispose();

            // Disposing a wrapper Panel also disposes the control it hosts. With the default true,
            // the same AssociatedControl instances are moved into the new wrappers instead.
            if (!preserveOldControls)
                oldControls.ForEach(c => c.Dispose());

            tableLayoutPanel = newTblLay;
            tableLayoutPanel.Controls.Clear();
            tableLayoutPanel.RowStyles.Clear();
            // An empty list still gets one row, keeping RowCount at 1 or more.
            tableLayoutPanel.RowCount = Math.Max(1, properties.Count);
            for (int i = 0; i < tableLayoutPanel.RowCount; ++i)
                tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            for (int i = 0; i < properties.Count; ++i)
            {
                var prop = properties[i];
                var label = new Label();
                label.Margin = new Padding(0, 0, 0, 0);
                label.Padding = new Padding(3, 0, 0, 0);
                label.AutoSize = true;
                label.Text = prop.Name;
                label.TextAlign = ContentAlignment.MiddleLeft;
                label.Dock = DockStyle.Fill;
                label.BackColor = UnselectedBackgroundColor;
                label.MouseDown += OnChildCtrl_MouseDown;
                tableLayoutPanel.Controls.Add(label, 0, i);

                if (prop.Type != TreePropertyType.Separator)
                {
                    var ctrl = prop.AssociatedControl;
                    ctrl.Dock = DockStyle.Fill;

                    // Inside this loop, panel is the local row wrapper; after the loop it again
                    // means the scroll panel field.
                    var panel = new Panel();

                    panel.Padding = new Padding(3, 3, 3, 3);
                    panel.Margin = new Padding(0, 0, 0, 0);
                    panel.Height = 24;
                    panel.Dock = DockStyle.Fill;
                    panel.BackColor = UnselectedBackgroundColor;
                    panel.MouseDown += OnChildCtrl_MouseDown;
                    panel.Controls.Add(ctrl);

                    tableLayoutPanel.Controls.Add(panel, 1, i);
                }
                else
                {
                    label.BackColor = SeparatorBgColor;
                    label.Margin = new Padding(3, 9, 3, 1);
                    label.Padding = new Padding(0, 3, 0, 3);
                    label.Font = new Font("Tahoma", 8.25f, FontStyle.Bold);
                    tableLayoutPanel.SetColumnSpan(label, 2);
                }
            }
            panel.Controls.Add(tableLayoutPanel);
            panel.ResumeLayout();

            // Select(0, 0) puts the caret at the start with no highlighted text in each editable
            // combo box after the rebuild.
            foreach (ITreeProperty itp in properties)
                if (itp.Type == TreePropertyType.EditableComboBox)
                    ((ComboBox)itp.AssociatedControl).Select(0, 0);

            // AutoSize is turned on briefly so the table computes its natural size. The width is
            // then matched to the scroll panel, and MinimumSize keeps the table from shrinking
            // below its content when OnPanelResize narrows it.
            tableLayoutPanel.AutoSize = true;
            var newsize = tableLayoutPanel.ClientSize;
            tableLayoutPanel.AutoSize = false;
            tableLayoutPanel.ClientSize = new Size(panel.ClientSize.Width, newsize.Height);
            tableLayoutPanel.MinimumSize = newsize;

            // The explicit raise notifies even when the index was already -1, which the
            // SelectedIndex setter alone would not report.
            if (!bPreserveIndex)
            {
                SelectedIndex = -1;
                OnSelectedIndexChanged();
            }
            else
                RecolorRow(iSelectedIndex, SelectedBackgroundColor);
        }

        /// <summary>
        /// Only the width follows the scroll panel; the height set by ApplyListChanges stays.
        /// </summary>
        void OnPanelResize(object sender, EventArgs e)
        {
            tableLayoutPanel.ClientSize = new Size(panel.ClientSize.Width, tableLayoutPanel.ClientSize.Height);
        }

        /// <summary>
        /// Labels and wrapper panels sit in row i for property i, so the row number indexes
        /// properties directly; separator labels work too.
        /// </summary>
        void OnChildCtrl_MouseDown(object sender, MouseEventArgs e)
        {
            int row = tableLayoutPanel.GetRow((Control)sender);
            OnProperties_GotFocus(this, new TreePropertyList.StatesChangedEventArgs(row, properties[row]));
        }

        private void btnMenu_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            // The menu opens at the mouse-up point, and only for the left button.
            contextMenuStrip.Show(btnMenu.PointToScreen(e.Location));
        }

        /// <summary>
        /// Flips the filter by hand and refills the menus. Under the filter only current-language
        /// files are listed, with the language code removed from their text. Toggling while the
        /// menu is open keeps it open.
        /// </summary>
        private void currentToolStripMenuItem_MouseDown(object sender, MouseEventArgs e)
        {
            currentToolStripMenuItem.Checked = !currentToolStripMenuItem.Checked;

            if (currentToolStripMenuItem.Checked)
                FillMenus(GetFilePaths(translator.Language), true);
            else
                FillMenus(GetFilePaths(), false);

            if (contextMenuStrip.Visible)
                bKeepMenuOpen = true;
        }

        /// <summary>
        /// Fills the Open, Edit and Delete submenus with parallel items that carry the same full
        /// path in Tag. Example: "oak.en-US.xml" gives "oak.en-US", and with bRemoveLanguageCode
        /// gives "oak". A parent item is disabled when it has no entries.
        /// </summary>
        private void FillMenus(string[] filePaths, bool bRemoveLanguageCode)
        {
            openToolStripMenuItem.DropDownItems.Clear();
            editToolStripMenuItem.DropDownItems.Clear();
            deleteToolStripMenuItem.DropDownItems.Clear();

            foreach (string filePath in filePaths)
            {
                string fileName = Path.GetFileNameWithoutExtension(filePath);
                if (bRemoveLanguageCode)
                    fileName = Path.GetFileNameWithoutExtension(fileName);

                ToolStripMenuItem item;
                item = new ToolStripMenuItem(fileName);
                item.Tag = filePath;
                item.Click += OpenMenuItem_Click;
                openToolStripMenuItem.DropDownItems.Add(item);

                item = new ToolStripMenuItem(fileName);
                item.Tag = filePath;
                item.Click += EditMenuItem_Click;
                editToolStripMenuItem.DropDownItems.Add(item);

                item = new ToolStripMenuItem(fileName);
                item.Tag = filePath;
                // System lists cannot be deleted; both "default" and "default.en-US" count as
                // system names.
                item.Enabled = !IsSystemList(fileName);
                item.Click += DeleteMenuItem_Click;
                deleteToolStripMenuItem.DropDownItems.Add(item);
            }

            openToolStripMenuItem.Enabled = (openToolStripMenuItem.DropDownItems.Count > 0);
            editToolStripMenuItem.Enabled = (editToolStripMenuItem.DropDownItems.Count > 0);
            deleteToolStripMenuItem.Enabled = (deleteToolStripMenuItem.DropDownItems.Count > 0);
        }

        private void OpenMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem itembutton = (ToolStripMenuItem)sender;
            LoadListFromFullPath((string)itembutton.Tag);
        }

        /// <summary>
        /// After the editor closes, Checked is flipped and the handler flips it back, so the filter
        /// state is kept and only the menus are refilled.
        /// </summary>
        private void NewMenuItem_Click(object sender, EventArgs e)
        {
            using (var editorForm = new TreePropertiesEditorForm())
            {
                editorForm.SetupTranslation(translator);
                editorForm.LoadNewTemplate();
                editorForm.ShowDialog(this);
                currentToolStripMenuItem.Checked = !currentToolStripMenuItem.Checked;
                currentToolStripMenuItem_MouseDown(null, null);
            }
        }

        private void EditMenuItem_Click(object sender, EventArgs e)
        {
            using (var editorForm = new TreePropertiesEditorForm())
            {
                editorForm.SetupTranslation(translator);
                // The editor receives only the file name, not the full path.
                editorForm.LoadTemplate(Path.GetFileName((string)((ToolStripMenuItem)sender).Tag));
                editorForm.ShowDialog(this);
                currentToolStripMenuItem.Checked = !currentToolStripMenuItem.Checked;
                currentToolStripMenuItem_MouseDown(null, null);
            }
        }

        /// <summary>
        /// Deletes the tagged file only after a Yes, then refreshes the menus without changing the
        /// filter. A list already loaded from that file stays displayed.
        /// </summary>
        private void DeleteMenuItem_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(this, fileDeletingTextEntry.Text, fileDeletingCaptionEntry.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                ToolStripMenuItem itembutton = (ToolStripMenuItem)sender;
                string filename = (string)itembutton.Tag;
                if (File.Exists(filename))
                    File.Delete(filename);

                currentToolStripMenuItem.Checked = !currentToolStripMenuItem.Checked;
                currentToolStripMenuItem_MouseDown(null, null);
            }
        }

        private void contextMenuStrip_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            // Cancels a single close after a filter toggle; the flag is cleared each time, so the
            // next close goes through.
            e.Cancel = bKeepMenuOpen;
            bKeepMenuOpen = false;
        }

        /// <summary>
        /// Showing the button moves the scroll panel down and shortens it by the button height plus
        /// 6, for example 28 + 6 = 34 pixels, and hiding it does the reverse. Setting the current
        /// value does nothing, so repeated sets do not accumulate.
        /// </summary>
        public bool MenuVisible
        {
            get { return btnMenu.Visible; }
            set
            {
                if (value != MenuVisible)
                {
                    btnMenu.Visible = value;
                    int space = btnMenu.Height + 6;
                    if (value)
                    {
                        panel.Top += space;
                        panel.Height -= space;
                    }
                    else
                    {
                        panel.Top -= space;
                        panel.Height += space;
                    }
                }
            }
        }

        public Color SelectedBackgroundColor
        {
            get { return selectedBgColor; }
            set
            {
                selectedBgColor = value;
                RecolorRow(iSelectedIndex, selectedBgColor);
            }
        }
        /// <summary>
        /// Recolors every row except the selected one; separator labels keep their gray through
        /// RecolorRow.
        /// </summary>
        public Color UnselectedBackgroundColor
        {
            get { return unselectedBgColor; }
            set
            {
                unselectedBgColor = value;
                SuspendLayout();
                tableLayoutPanel.SuspendLayout();
                for (int i = 0; i < tableLayoutPanel.RowCount; ++i)
                    if (i != iSelectedIndex)
                        RecolorRow(i, unselectedBgColor);
                ResumeLayout();
                tableLayoutPanel.ResumeLayout();
            }
        }

        /// <summary>
        /// Ignores the current value, and ignores a negative value when nothing is selected.
        /// Example: with row 2 selected, setting -5 restores row 2's colors, stores -1 and raises
        /// SelectedIndexChanged. The value is not checked against the row count.
        /// </summary>
        public int SelectedIndex
        {
            get { return iSelectedIndex; }
            set
            {
                if (value != iSelectedIndex && (value >= 0 || iSelectedIndex != -1))
                {
                    RecolorRow(iSelectedIndex, UnselectedBackgroundColor);
                    if (value < 0)
                        iSelectedIndex = -1;
                    else
                        iSelectedIndex = value;
                    RecolorRow(iSelectedIndex, SelectedBackgroundColor);
                    OnSelectedIndexChanged();
                }
            }
        }

        /// <summary>
        /// Does nothing for rows outside the table, including -1. When given the unselected color,
        /// a separator's label gets the separator gray instead; separators have no column-1
        /// control, so that cell is null and skipped.
        /// </summary>
        private void RecolorRow(int iRow, Color color)
        {
            if (0 <= iRow && iRow < tableLayoutPanel.RowCount)
            {
                var firstItem = tableLayoutPanel[0, iRow];
                var secondItem = tableLayoutPanel[1, iRow];

                if (firstItem != null)
                {
                    if (properties != null && properties.Count > iRow && properties[iRow] != null && properties[iRow].Type == TreePropertyType.Separator && color == UnselectedBackgroundColor)
                        firstItem.BackColor = SeparatorBgColor;
                    else
                        firstItem.BackColor = color;
                }
                if (secondItem != null)
                    secondItem.BackColor = color;
            }
        }

        /// <summary>
        /// Null when nothing is selected; otherwise indexes CurrentList by SelectedIndex.
        /// </summary>
        public ITreeProperty SelectedItem
        {
            get
            {
                if (SelectedIndex == -1)
                    return null;

                return CurrentList[SelectedIndex];
            }
        }

        /// <summary>
        /// Returns every *.xml file in the TreeProperties folder under the writable app directory,
        /// sorted by full path using case-insensitive invariant comparison.
        /// </summary>
        public static string[] GetFilePaths()
        {
            string templatesPath = Path.Combine(Program.AppPaths.WritableDir, "TreeProperties");

            string[] lsTemplateBuffer = Directory.GetFiles(templatesPath, "*.xml");
            List<string> lsTemplates = new List<string>(lsTemplateBuffer.Length);
            lsTemplates.AddRange(lsTemplateBuffer);
            lsTemplates.Sort(StringComparer.InvariantCultureIgnoreCase);

            return lsTemplates.ToArray();
        }

        /// <summary>
        /// Keeps only paths whose name without extension ends with the culture name. Example for
        /// en-US: "oak.en-US.xml" is kept and "oak.xml" is dropped. A null culture returns all
        /// paths.
        /// </summary>
        public static string[] GetFilePaths(CultureInfo culture)
        {
            var filenames = GetFilePaths();

            if (culture == null)
                return filenames;

            string cultureCode = culture.Name;

            List<string> lsatemplates = new List<string>(filenames.Length);
            lsatemplates.AddRange(filenames);

            int i = 0;
            while (i < lsatemplates.Count)
            {
                var filenameNoExt = Path.GetFileNameWithoutExtension(lsatemplates[i]);

                if (!filenameNoExt.EndsWith(cultureCode))
                    lsatemplates.RemoveAt(i);
                else
                    ++i;
            }

            return lsatemplates.ToArray();
        }

        /// <summary>
        /// Case-insensitive: true for exactly "default" or a name that starts with "default.". For
        /// example, "Default.en-US.xml" is true and "defaults.xml" is false.
        /// </summary>
        public static bool IsSystemList(string sFile)
        {
            sFile = Path.GetFileName(sFile);
            if (sFile.StartsWith("default", StringComparison.InvariantCultureIgnoreCase))
            {
                if (sFile.Length == "default".Length)
                    return true;
                else
                    return sFile["default".Length] == '.';
            }
            else
                return false;
        }

        /// <summary>
        /// Works only for a non-empty path that names a system list, and sets the date only when
        /// the second property is a DateTimeProperty. Returns false in every other case.
        /// </summary>
        public bool TrySetDefaultListDate(DateTime date)
        {
            var list = CurrentList;
            var path = CurrentFilePath;

            if (list == null || string.IsNullOrEmpty(path))
                return false;

            if (!IsSystemList(path))
                return false;

            if (list.Count >= 2 && list[1] is DateTimeProperty dtProp)
            {
                dtProp.Value = date;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Forces any open CheckComboBox popups of the current list to close. Failures are logged
        /// as a warning and not rethrown.
        /// </summary>
        public void HideCheckComboBoxDropDowns()
        {
            try
            {
                var properties = CurrentList;

                if (properties == null || properties.Count == 0)
                    return;

                var checkComboBoxCtrls = properties
                        .Select(property => (property?.AssociatedControl as CheckComboBox))
                        .Where(comboBox => comboBox != null)
                        .ToArray();

                foreach (CheckComboBox comboBox in checkComboBoxCtrls)
                    comboBox.ForceCloseDropDown();
            }
            catch (Exception e)
            {
                FLog.Warn("Failed to close tree properties check-combobox popups!", e);
            }
        }

        /// <summary>
        /// Setting CurrentList to null clears the table, raises TemplateSwitched and disposes the
        /// list before the designer components are disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnloadTranslations();
                CurrentList = null;

                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
