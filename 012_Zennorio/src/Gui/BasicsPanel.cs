/*
 * A WinForms panel that shows a project's basic data: a summary of changed project options, a GPS
 * location, a recent tree-species list, tree properties and free-text notes. The host first calls
 * SetupTranslation, then sets ProjectOptions, calls SetProjectGps and OnAddedToForm. Edits made
 * through the options and GPS dialogs update the panel and are reported through
 * ProjectOptionsChanged and GpsChanged, and typing in the notes box raises NotesChanged. The last
 * coordinate a user entered is kept in application settings and offered again in the GPS dialog.
 * Dispose detaches the translator and event subscribers, and OnTabClosed detaches the main form's
 * Resize handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;

using Zennorio.F3DModel;
using Zennorio.Log;
using Zennorio.Model.Units;
using Zennorio.TreeProperties;
using Zennorio.OldCommon.Translation;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.Gps;
using Zennorio.Taxonomy2;
using Zennorio.WinForms.Utils;
using Zennorio.Taxonomy2.WinForms;

namespace Zennorio.Gui
{
    internal class BasicsPanel : PanelBase
    {
        /// <summary>
        /// Null until SetupTranslation runs and again after UnloadTranslations;
        /// UpdateProjectOptionsChangesLabel passes it on as it is.
        /// </summary>
        private ITranslator translator;
        /// <summary>
        /// Binds control captions to keys in the "BasicsPanel" catalog.
        /// </summary>
        private EntryGroup form_entries;
        private ProjectOptions _projectOptions;

        /// <summary>
        /// Loaded once by the static constructor and shared by every instance; the GPS button shows
        /// the add image when there is no location and the edit image when there is one.
        /// </summary>
        private static readonly Image MapAddImage, MapEditImage;

        private ProjectLocations projectGps;
        /// <summary>
        /// Set only by SetProjectGps; LoadLastGps and SaveLastGps throw ArgumentNullException while
        /// it is null, so SetProjectGps must run before the GPS dialog is used.
        /// </summary>
        private IApplicationSettings appSettings;
        /// <summary>
        /// Kept so that OnTabClosed can remove the Resize handler added in OnAddedToForm.
        /// </summary>
        private MainForm mainForm;


        static BasicsPanel()
        {
            BasicsPanel.MapAddImage = BasicsPanel.LoadEmbeddedImage("Zennorio.Images.add.png");
            BasicsPanel.MapEditImage = BasicsPanel.LoadEmbeddedImage("Zennorio.Images.pencil.png");
        }

        public BasicsPanel()
        {
            InitializeComponent();
        }

        #region logic

        /// <summary>
        /// The options group box title comes from the "ProjectOptionsWindow" catalog rather than
        /// this panel's catalog, so it is set directly here and again in Translator_LanguageChanged
        /// instead of through form_entries.
        /// </summary>
        public void SetupTranslation(ITranslator translator)
        {
            Ensure.IsNotNull(translator, "translator");

            this.translator = translator;
            this.translator.LanguageChanged += this.Translator_LanguageChanged;

            form_entries = new EntryGroup(translator.GetCatalog("BasicsPanel"));
            form_entries.Add(new ControlEntry(TreeSpecies_GroupBox, "RecentList_Box"));
            form_entries.Add(new ControlEntry(Gps_LinkLabel, "GPS_LinkLabel"));
            form_entries.Add(new ControlEntry(notesGroupBox, "NotesBox"));
            this.SensorType_GroupBox.Text = this.translator.Get("ProjectOptionsWindow", "WindowTitle");

            this.treePropertiesControl.SetupTranslation(this.translator);
        }

        private void Translator_LanguageChanged(object sender, EventArgs e)
        {
            SensorType_GroupBox.Text = translator.Get("ProjectOptionsWindow", "WindowTitle");

            // The language change does not wait on the UI thread; the label may refresh a moment
            // later.
            WinFormsUtils.TryBeginInvokeIfRequired(this, () =>
            {
                UpdateProjectOptionsChangesLabel();

            }, false);
        }

        /// <summary>
        /// Does nothing when SetupTranslation never ran, because translator is still null.
        /// </summary>
        private void UnloadTranslations()
        {
            if (translator != null)
            {
                translator.LanguageChanged -= this.Translator_LanguageChanged;
                translator = null;

                form_entries.Clear();
                form_entries = null;
            }
        }

        /// <summary>
        /// The getter returns null until the first set; the setter rejects null, then refreshes the
        /// options summary label and the species selector from the new value.
        /// </summary>
        public ProjectOptions ProjectOptions
        {
            get
            {
                return _projectOptions;
            }
            set
            {
                _projectOptions = value ?? throw new ArgumentNullException("value");

                UpdateProjectOptionsChangesLabel();

                EnableOrDisableTreeSpeciesSelector();
            }
        }

        /// <summary>
        /// Checks IsDisposed because this can run from a BeginInvoke queued by a language change
        /// after the panel was closed.
        /// </summary>
        private void UpdateProjectOptionsChangesLabel()
        {
            if (this.IsDisposed)
            {
                return;
            }

            var units = Program.Registry.GetPrefered<IUnitsService>();
            this.CurrentProjectOptions_Label.Text = ProjectOptionsControl.GetChangedParametersList(units, translator, _projectOptions);
        }

        /// <summary>
        /// The nullable comparison is false when ProjectOptions is null, so the list stays enabled;
        /// it is disabled only when Sensors equals SensorParameters.Concrete.
        /// </summary>
        private void EnableOrDisableTreeSpeciesSelector()
        {
            var shouldDisable = (ProjectOptions?.Sensors == SensorParameters.Concrete);
            this.TaxonomyRecentListView.Enabled = !shouldDisable;
        }

        /// <summary>
        /// On Cancel the method returns before raising ProjectOptionsChanged; on OK, assigning
        /// through the property refreshes the label and selector before the event is raised.
        /// </summary>
        private void EditProjectOptions_Button_Click(object sender, EventArgs e)
        {
            using (var projectOptionsForm = new ProjectOptionsForm())
            {
                projectOptionsForm.Owner = this.FindForm();
                projectOptionsForm.Setup(Program.Registry);
                projectOptionsForm.Options = this.ProjectOptions;
                var dialogResult = projectOptionsForm.ShowDialog();
                if (dialogResult != DialogResult.OK)
                {
                    return;
                }

                this.ProjectOptions = projectOptionsForm.Options;
            }

            this.ProjectOptionsChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler ProjectOptionsChanged;
        public event EventHandler GpsChanged;

        /// <summary>
        /// Null hides the link and coordinate box and shows the add image. Otherwise the edit image
        /// is shown, the link's visited state is reset and the box shows the coordinate in Display
        /// format.
        /// </summary>
        public ProjectLocations ProjectGps
        {
            get { return this.projectGps; }
            private set
            {
                this.projectGps = value;
                if (projectGps == null)
                {
                    this.EditGps_Button.Image = BasicsPanel.MapAddImage;
                    this.Gps_LinkLabel.Visible = false;
                    this.Gps_TextBox.Visible = false;
                }
                else
                {
                    this.EditGps_Button.Image = BasicsPanel.MapEditImage;
                    this.Gps_LinkLabel.LinkVisited = false;
                    this.Gps_LinkLabel.Visible = true;
                    this.Gps_TextBox.Text = projectGps.ToString(GpsCoordinate.StringFormat.Display);
                    this.Gps_TextBox.Visible = true;
                }
            }
        }

        /// <summary>
        /// On a disposed panel it returns at once, so neither the settings nor the location is
        /// stored.
        /// </summary>
        public void SetProjectGps(ProjectLocations location, IApplicationSettings settings)
        {
            if (this.IsDisposed)
            {
                return;
            }

            this.appSettings = settings ?? throw new ArgumentNullException("settings");
            ProjectGps = location;
        }

        /// <summary>
        /// Replaces the project's map position with the user's coordinate, stores it as the last
        /// used GPS and then notifies subscribers.
        /// </summary>
        private void SetUserGps(GpsCoordinate userGps)
        {
            ProjectGps = this.ProjectGps.WithMap(userGps, null);

            SaveLastGps(userGps, this.appSettings);
            this.GpsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Gps_LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (!this.IsHandleCreated || this.IsDisposed)
            {
                return;
            }
            if (this.ProjectGps == null)
            {
                return;
            }

            var gps = this.ProjectGps.LastKnownGps;
            gps.ToRoundTrip(out string latStr, out string lonStr);
            var link = "http://maps.google.com/?q=" + latStr + "," + lonStr;

            TryOpenUrlInBrowser(link);
            this.Gps_LinkLabel.LinkVisited = true;
        }

        /// <summary>
        /// The dialog receives both the current project location and the last coordinate saved in
        /// settings, which may be null.
        /// </summary>
        private void EditGps_Button_Click(object sender, EventArgs e)
        {
            if (!this.IsHandleCreated || this.IsDisposed)
            {
                return;
            }
            using (var form = new EditGpsForm())
            {
                form.Owner = this.FindForm();

                form.SetupTranslation(this.translator);
                var last = BasicsPanel.LoadLastGps(this.appSettings);
                form.Initialize(this.ProjectGps, last);
                var result = form.ShowDialog();
                if (result != DialogResult.OK)
                {
                    return;
                }

                SetUserGps(form.UserGPS);
            }
        }

        #endregion logic

        #region gui logic

        /// <summary>
        /// GetManifestResourceStream returns null for an unknown resource name, and
        /// Image.FromStream then throws inside the static constructor.
        /// </summary>
        private static Image LoadEmbeddedImage(string resource)
        {
            using (Stream stream = typeof(BasicsPanel).Assembly.GetManifestResourceStream(resource))
            {
                return Image.FromStream(stream);
            }
        }

        /// <summary>
        /// A missing or empty setting yields null. Any other value is parsed in the same round-trip
        /// format that SaveLastGps writes.
        /// </summary>
        private static GpsCoordinate? LoadLastGps(IApplicationSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            var value = settings.ReadString((SettingPath)"/LastUsedData/LastGps", String.Empty);
            if (String.IsNullOrEmpty(value))
            {
                return null;
            }
            return GpsCoordinate.ParseRoundTrip(value);
        }

        /// <summary>
        /// A null coordinate leaves the stored value unchanged instead of clearing it.
        /// </summary>
        private static void SaveLastGps(GpsCoordinate? gps, IApplicationSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }
            if (gps == null)
            {
                return;
            }

            settings.Write((SettingPath)"/LastUsedData/LastGps", gps.Value.ToString(GpsCoordinate.StringFormat.RoundTrip));
        }

        /// <summary>
        /// UseShellExecute lets the operating system open the URL with its default handler. Any
        /// failure is logged at debug level and reported as false rather than thrown.
        /// </summary>
        private static bool TryOpenUrlInBrowser(string url)
        {
            try
            {
                var processStartInfo = new ProcessStartInfo(url) { UseShellExecute = true };
                Process.Start(processStartInfo);
                return true;
            }
            catch (Exception ex)
            {
                FLog.Debug("Failed to open url!", ex);
                return false;
            }
        }

        /// <summary>
        /// Pairs with OnTabClosed; the main form's Resize events drive ParentForm_Resize while the
        /// tab is open.
        /// </summary>
        internal void OnAddedToForm(MainForm form)
        {
            mainForm = form ?? throw new ArgumentNullException("form");
            mainForm.Resize += ParentForm_Resize;
        }


        /// <summary>
        /// mainForm is not cleared, so a second call removes a handler that is already gone, which
        /// has no effect.
        /// </summary>
        internal void OnTabClosed()
        {
            if (mainForm != null)
            {
                mainForm.Resize -= ParentForm_Resize;
            }
        }

        /// <summary>
        /// Ignores senders that are not forms and skips the work once either the form or the panel
        /// is disposed.
        /// </summary>
        private void ParentForm_Resize(object sender, EventArgs e)
        {
            var parentForm = sender as Form;
            if (parentForm == null)
            {
                return;
            }

            if (parentForm.IsDisposed || this.IsDisposed)
            {
                return;
            }

            // fixes a problem with overlapping CheckComboBox dropdown
            treePropertiesControl.HideCheckComboBoxDropDowns();
        }

        /// <summary>
        /// Setting Notes raises TextChanged and therefore NotesChanged, just as typing does.
        /// </summary>
        public string Notes
        {
            get { return notesTextBox.Text; }
            set { notesTextBox.Text = value; }
        }

        public event Action<BasicsPanel> NotesChanged;

        private void notesTextBox_TextChanged(object sender, EventArgs e)
        {
            this.NotesChanged?.Invoke(this);
        }

        /// <summary>
        /// Called from Dispose so that a disposed panel no longer holds references to former
        /// subscribers or calls them.
        /// </summary>
        private void ClearEventHandlers()
        {
            this.ProjectOptionsChanged = null;
            this.GpsChanged = null;
            this.NotesChanged = null;
        }


        #endregion gui logic

        #region auto-gen

        private IContainer components;

        /// <summary>
        ///   Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            // UnloadTranslations and ClearEventHandlers run whenever disposing; components is
            // disposed only if the designer created a container.
            if( disposing )
            {
                this.UnloadTranslations();
                this.ClearEventHandlers();
                components?.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Lays out a two-column table. The species list spans row 0, project options and GPS sit
        /// in the left column of rows 1 and 2, notes span rows 1 and 2 on the right, and tree
        /// properties span both columns in row 3. Layout is suspended while the controls are
        /// configured.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BasicsPanel));
            this.treePropertiesControl = new TreePropertiesControl();
            this.tableLayoutPanel = new TableLayoutPanel();
            this.TreeSpecies_GroupBox = new GroupBox();
            this.TaxonomyRecentListView = new Zennorio.Taxonomy2.WinForms.Taxonomy2RecentListView();
            this.SensorType_GroupBox = new GroupBox();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.EditProjectOptions_Button = new Button();
            this.CurrentProjectOptions_Label = new Label();
            this.Gps_GroupBox = new GroupBox();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.Gps_TextBox = new TextBox();
            this.EditGps_Button = new Button();
            this.Gps_LinkLabel = new LinkLabel();
            this.notesGroupBox = new GroupBox();
            this.notesTextBox = new TextBox();
            this.tableLayoutPanel.SuspendLayout();
            this.TreeSpecies_GroupBox.SuspendLayout();
            this.SensorType_GroupBox.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.Gps_GroupBox.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.notesGroupBox.SuspendLayout();
            this.SuspendLayout();
            //
            // treePropertiesControl
            //
            this.treePropertiesControl.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right;
            this.tableLayoutPanel.SetColumnSpan(this.treePropertiesControl, 2);
            this.treePropertiesControl.IsDisplayingAllLists = false;
            this.treePropertiesControl.IsInEditor = false;
            this.treePropertiesControl.Location = new Point(3, 206);
            this.treePropertiesControl.MenuVisible = true;
            this.treePropertiesControl.Name = "treePropertiesControl";
            this.treePropertiesControl.SelectedBackgroundColor = SystemColors.Control;
            this.treePropertiesControl.SelectedIndex = -1;
            this.treePropertiesControl.Size = new Size(298, 173);
            this.treePropertiesControl.TabIndex = 0;
            this.treePropertiesControl.UnselectedBackgroundColor = SystemColors.Control;
            //
            // tableLayoutPanel
            //
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel.Controls.Add(this.TreeSpecies_GroupBox, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.SensorType_GroupBox, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.treePropertiesControl, 0, 3);
            this.tableLayoutPanel.Controls.Add(this.Gps_GroupBox, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.notesGroupBox, 1, 1);
            this.tableLayoutPanel.Dock = DockStyle.Fill;
            this.tableLayoutPanel.Location = new Point(0, 4);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 5;
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 60F));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel.Size = new Size(304, 402);
            this.tableLayoutPanel.TabIndex = 3;
            //
            // TreeSpecies_GroupBox
            //
            this.TreeSpecies_GroupBox.AutoSize = true;
            this.TreeSpecies_GroupBox.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel.SetColumnSpan(this.TreeSpecies_GroupBox, 2);
            this.TreeSpecies_GroupBox.Controls.Add(this.TaxonomyRecentListView);
            this.TreeSpecies_GroupBox.Dock = DockStyle.Fill;
            this.TreeSpecies_GroupBox.Location = new Point(3, 3);
            this.TreeSpecies_GroupBox.Name = "TreeSpecies_GroupBox";
            this.TreeSpecies_GroupBox.Size = new Size(298, 54);
            this.TreeSpecies_GroupBox.TabIndex = 6;
            this.TreeSpecies_GroupBox.TabStop = false;
            this.TreeSpecies_GroupBox.Text = "Tree species:";
            //
            // TaxonomyRecentListView
            //
            this.TaxonomyRecentListView.Dock = DockStyle.Fill;
            this.TaxonomyRecentListView.Location = new Point(3, 17);
            this.TaxonomyRecentListView.Name = "TaxonomyRecentListView";
            this.TaxonomyRecentListView.Size = new Size(292, 34);
            this.TaxonomyRecentListView.TabIndex = 0;
            //
            // SensorType_GroupBox
            //
            this.SensorType_GroupBox.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.SensorType_GroupBox.Controls.Add(this.tableLayoutPanel2);
            this.SensorType_GroupBox.Dock = DockStyle.Fill;
            this.SensorType_GroupBox.Location = new Point(3, 63);
            this.SensorType_GroupBox.Name = "SensorType_GroupBox";
            this.SensorType_GroupBox.Size = new Size(146, 52);
            this.SensorType_GroupBox.TabIndex = 5;
            this.SensorType_GroupBox.TabStop = false;
            this.SensorType_GroupBox.Text = "Project options:";
            //
            // tableLayoutPanel2
            //
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel2.Controls.Add(this.EditProjectOptions_Button, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.CurrentProjectOptions_Label, 1, 0);
            this.tableLayoutPanel2.Dock = DockStyle.Fill;
            this.tableLayoutPanel2.Location = new Point(3, 17);
            this.tableLayoutPanel2.Margin = new Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel2.Size = new Size(140, 32);
            this.tableLayoutPanel2.TabIndex = 2;
            //
            // EditProjectOptions_Button
            //
            this.EditProjectOptions_Button.Anchor = AnchorStyles.Left;
            this.EditProjectOptions_Button.Image = (Image)resources.GetObject("EditProjectOptions_Button.Image");
            this.EditProjectOptions_Button.Location = new Point(3, 3);
            this.EditProjectOptions_Button.Name = "EditProjectOptions_Button";
            this.EditProjectOptions_Button.Size = new Size(26, 26);
            this.EditProjectOptions_Button.TabIndex = 0;
            this.EditProjectOptions_Button.UseVisualStyleBackColor = true;
            this.EditProjectOptions_Button.Click += new EventHandler(this.EditProjectOptions_Button_Click);
            //
            // CurrentProjectOptions_Label
            //
            this.CurrentProjectOptions_Label.Anchor = AnchorStyles.Left;
            this.CurrentProjectOptions_Label.AutoSize = true;
            this.CurrentProjectOptions_Label.Location = new Point(35, 9);
            this.CurrentProjectOptions_Label.Name = "CurrentProjectOptions_Label";
            this.CurrentProjectOptions_Label.Size = new Size(40, 13);
            this.CurrentProjectOptions_Label.TabIndex = 21;
            this.CurrentProjectOptions_Label.Text = "Normal";
            //
            // Gps_GroupBox
            //
            this.Gps_GroupBox.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Gps_GroupBox.Controls.Add(this.tableLayoutPanel1);
            this.Gps_GroupBox.Dock = DockStyle.Fill;
            this.Gps_GroupBox.Location = new Point(3, 121);
            this.Gps_GroupBox.Name = "Gps_GroupBox";
            this.Gps_GroupBox.Size = new Size(146, 79);
            this.Gps_GroupBox.TabIndex = 3;
            this.Gps_GroupBox.TabStop = false;
            this.Gps_GroupBox.Text = "GPS:";
            //
            // tableLayoutPanel1
            //
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Controls.Add(this.Gps_TextBox, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.EditGps_Button, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.Gps_LinkLabel, 1, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(3, 17);
            this.tableLayoutPanel1.Margin = new Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new Size(140, 59);
            this.tableLayoutPanel1.TabIndex = 2;
            //
            // Gps_TextBox
            //
            this.Gps_TextBox.Anchor = ((AnchorStyles.Left | AnchorStyles.Right)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right;
            this.tableLayoutPanel1.SetColumnSpan(this.Gps_TextBox, 2);
            this.Gps_TextBox.Location = new Point(3, 35);
            this.Gps_TextBox.Name = "Gps_TextBox";
            this.Gps_TextBox.ReadOnly = true;
            this.Gps_TextBox.Size = new Size(134, 21);
            this.Gps_TextBox.TabIndex = 1;
            this.Gps_TextBox.Visible = false;
            //
            // EditGps_Button
            //
            this.EditGps_Button.Anchor = AnchorStyles.Left;
            this.EditGps_Button.Location = new Point(3, 3);
            this.EditGps_Button.Name = "EditGps_Button";
            this.EditGps_Button.Size = new Size(26, 26);
            this.EditGps_Button.TabIndex = 0;
            this.EditGps_Button.UseVisualStyleBackColor = true;
            this.EditGps_Button.Click += new EventHandler(this.EditGps_Button_Click);
            //
            // Gps_LinkLabel
            //
            this.Gps_LinkLabel.Anchor = AnchorStyles.Left;
            this.Gps_LinkLabel.AutoSize = true;
            this.Gps_LinkLabel.Location = new Point(35, 9);
            this.Gps_LinkLabel.Name = "Gps_LinkLabel";
            this.Gps_LinkLabel.Size = new Size(98, 13);
            this.Gps_LinkLabel.TabIndex = 1;
            this.Gps_LinkLabel.TabStop = true;
            this.Gps_LinkLabel.Text = "Open in browser...";
            this.Gps_LinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.Gps_LinkLabel_LinkClicked);
            //
            // notesGroupBox
            //
            this.notesGroupBox.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.notesGroupBox.Controls.Add(this.notesTextBox);
            this.notesGroupBox.Dock = DockStyle.Fill;
            this.notesGroupBox.Location = new Point(155, 63);
            this.notesGroupBox.Name = "notesGroupBox";
            this.notesGroupBox.Padding = new Padding(6, 3, 6, 6);
            this.tableLayoutPanel.SetRowSpan(this.notesGroupBox, 2);
            this.notesGroupBox.Size = new Size(146, 137);
            this.notesGroupBox.TabIndex = 7;
            this.notesGroupBox.TabStop = false;
            this.notesGroupBox.Text = "Notes:";
            //
            // notesTextBox
            //
            this.notesTextBox.AcceptsReturn = true;
            this.notesTextBox.AcceptsTab = true;
            this.notesTextBox.Dock = DockStyle.Fill;
            this.notesTextBox.Location = new Point(6, 17);
            this.notesTextBox.MinimumSize = new Size(4, 21);
            this.notesTextBox.Multiline = true;
            this.notesTextBox.Name = "notesTextBox";
            this.notesTextBox.ScrollBars = ScrollBars.Vertical;
            this.notesTextBox.Size = new Size(134, 114);
            this.notesTextBox.TabIndex = 0;
            this.notesTextBox.TextChanged += new EventHandler(this.notesTextBox_TextChanged);
            //
            // BasicsPanel
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel);
            this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.Name = "BasicsPanel";
            this.Padding = new Padding(0, 4, 0, 0);
            this.Size = new Size(304, 406);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.TreeSpecies_GroupBox.ResumeLayout(false);
            this.SensorType_GroupBox.ResumeLayout(false);
            this.SensorType_GroupBox.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.Gps_GroupBox.ResumeLayout(false);
            this.Gps_GroupBox.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.notesGroupBox.ResumeLayout(false);
            this.notesGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Internal rather than private, so other classes in the assembly can reach this control
        /// and TaxonomyRecentListView directly.
        /// </summary>
        internal TreePropertiesControl treePropertiesControl;
        private TableLayoutPanel tableLayoutPanel;
        private GroupBox Gps_GroupBox;
        private TextBox Gps_TextBox;
        private TableLayoutPanel tableLayoutPanel1;
        private Button EditGps_Button;
        private LinkLabel Gps_LinkLabel;
        private GroupBox SensorType_GroupBox;
        private TableLayoutPanel tableLayoutPanel2;
        private Button EditProjectOptions_Button;
        private Label CurrentProjectOptions_Label;
        private GroupBox TreeSpecies_GroupBox;
        internal Taxonomy2RecentListView TaxonomyRecentListView;
        private GroupBox notesGroupBox;
        private TextBox notesTextBox;

        #endregion auto-gen

    }
}
