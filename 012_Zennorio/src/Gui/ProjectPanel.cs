/*
 * Puts a row of tool buttons above a set of switchable panels and shows one panel at a time, like
 * tabs. AddPanel creates a toolbar button for each panel and registers the button's caption and
 * tooltip for translation, so SetupTranslation must run before any panel is added. A click on a
 * panel button goes through PanelButtonClick to SelectPanel. SelectPanel lets CheckPanelSelection
 * cancel the switch, then deactivates and hides the old panel and shows, highlights and activates
 * the new one. Activate and Deactivate pass this control's own active state on to whichever panel
 * is selected.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.OldCommon.Translation;

namespace Zennorio.Gui {
    internal partial class ProjectPanel : UserControl, IActivateable {
        private ITranslator translator;
        private EntryGroup entries;

        /// <summary>
        /// Pairs a hosted panel with the toolbar button that selects it. PanelButtonClick finds the
        /// pair by comparing the clicked button by reference.
        /// </summary>
        private class MyPanel {
            public Control Panel;
            public Button Button;
        }
        /// <summary>
        /// Gives a tooltip a settable property: each value written to ToolTipCaption goes straight
        /// to SetToolTip for Control. This lets a translation entry address the tooltip by that
        /// property name.
        /// </summary>
        internal class ToolTipHelper {
            public ToolTip ToolTip;
            public Control Control;
            public string ToolTipCaption {
                set { ToolTip.SetToolTip(Control, value); }
            }
        }
        private List<MyPanel> panels;
        private MyPanel selected_panel;

        // Constructor.
        public ProjectPanel() {
            InitializeComponent();
            panels = new List<MyPanel>();
        }
        public void SetupTranslation(ITranslator translator) {
            Ensure.IsNotNull(translator, "translation");
            this.translator = translator;
            entries = new EntryGroup(translator.GetCatalog("ProjectPanel"));
            SetupToolButtonTooltipTranslation(entries, ProjectSave_Button);
            SetupToolButtonTooltipTranslation(entries, ProjectSaveAs_Button);
            SetupToolButtonTooltipTranslation(entries, ProjectReport_Button);
        }
        /// <summary>
        /// Translation keys are built from the button name, so the save button's tooltip key is
        /// ProjectSave_Button_ToolTip.
        /// </summary>
        private void SetupToolButtonTooltipTranslation(EntryGroup entries, Button button)
        {
            ToolTipHelper tool_tip_helper = new ToolTipHelper { Control = button, ToolTip = ProjectToolTips };
            // Keeps the helper reachable from the button itself.
            button.Tag = tool_tip_helper;
            entries.Add(new PropertyEntry(tool_tip_helper, button.Name + "_ToolTip", "ToolTipCaption"));
        }
        /// <summary>
        /// Runs from Dispose. Setting translator to null makes any second call do nothing.
        /// </summary>
        private void TeardownTranslations() {
            if (translator != null) {
                translator = null;
                entries.Clear();
                entries = null;
            }
        }
        /// <summary>
        /// Handlers are attached directly to the button's Click, so they receive the button, not
        /// this panel, as sender.
        /// </summary>
        public event EventHandler SaveProject
        {
            add { ProjectSave_Button.Click += value; }
            remove { ProjectSave_Button.Click -= value; }
        }
        public event EventHandler SaveAsProject
        {
            add { ProjectSaveAs_Button.Click += value; }
            remove { ProjectSaveAs_Button.Click -= value; }
        }

        public SaveFileDialog ProjectSaveDialog
        {
            get { return ProjectSaveDialog_; }
        }

        // Tab switching.
        public event EventHandler PanelChanged;
        /// <summary>
        /// Receives the current panel (null before the first selection) and the requested one.
        /// Returning false cancels the switch and leaves everything unchanged.
        /// </summary>
        public Func<Control, Control, bool> CheckPanelSelection { get; set; }
        private void OnPanelChanged() {
            if (PanelChanged != null) PanelChanged(this, EventArgs.Empty);
        }
        /// <summary>
        /// Reselecting the panel already shown still runs the full cycle: it is deactivated,
        /// hidden, then shown and activated again. Every hosted panel must implement IActivateable,
        /// or the casts here throw.
        /// </summary>
        private void SelectPanel(MyPanel panel) {
            if (CheckPanelSelection != null
            && !CheckPanelSelection(selected_panel != null ? selected_panel.Panel : null, panel.Panel)) return;
            if (selected_panel != null) {
                ((IActivateable)selected_panel.Panel).Deactivate();
                selected_panel.Panel.Hide();
                selected_panel.Button.BackColor = Color.Transparent;
            }
            // An EvaluationPanel has its tree controls suspended while the switch happens. The
            // finally block resumes them and clears IsBeforeFirstShow even if showing or
            // activating throws.
            EvaluationPanel evaluation_panel = panel.Panel as EvaluationPanel;
            if (evaluation_panel != null) evaluation_panel.SuspendAndHideTreeControls();
            try {
                selected_panel = panel;
                // Sized again as AddPanel sizes it: Mono's anchor layout leaves hidden panels at
                // their old size.
                selected_panel.Panel.SetBounds(0, 32, this.ClientSize.Width, this.ClientSize.Height - 32);
                selected_panel.Panel.Show();
                selected_panel.Panel.Select();
                selected_panel.Button.BackColor = SystemColors.Highlight;
                // PanelChanged is raised before the new panel's Activate, so handlers see the
                // panel shown but not yet active.
                OnPanelChanged();
                ((IActivateable)selected_panel.Panel).Activate();
            }
            finally {
                if (evaluation_panel != null) {
                    evaluation_panel.ResumeAndShowTreeControls(false);
                    evaluation_panel.IsBeforeFirstShow = false;
                }
            }
        }
        private void PanelButtonClick(object sender, EventArgs e) {
            MyPanel panel = null;
            for (int i = 0; i < panels.Count; ++i) {
                if (panels[i].Button == sender) {
                    panel = panels[i];
                    break;
                }
            }
            // Only buttons created by AddPanel are wired to this handler, so this throws only if a
            // button is not in the panels list.
            if (panel == null) throw new ApplicationException("MyPanel not found.");
            SelectPanel(panel);
        }
        /// <summary>
        /// For an id such as Time, the button shows Time until it is translated, and its caption
        /// and tooltip use the keys Time_Text and Time_ToolTip. The panel is added hidden, and
        /// nothing is selected until SelectPanel runs.
        /// </summary>
        public void AddPanel(string id, Control panel) {
            MyPanel mypanel = new MyPanel();
            mypanel.Panel = panel;
            Button button = new Button();
            button.Font = new Font("Tahoma", 8.25F, FontStyle.Bold);
            button.Text = id;
            button.FlatStyle = FlatStyle.Flat;
            button.FlatAppearance.BorderSize = 0;
            button.FlatAppearance.CheckedBackColor = SystemColors.Highlight;
            button.BackColor = Color.Transparent;
            button.ForeColor = SystemColors.HighlightText;
            button.AutoSize = true;
            button.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            button.Dock = DockStyle.Left;
            button.Margin = new Padding(0);
            button.Click += new EventHandler(PanelButtonClick);
            button.Visible = true;
            ProjectTools.Controls.Add(button);
            mypanel.Button = button;

            ToolTipHelper helper = new ToolTipHelper{ ToolTip = ProjectToolTips, Control = button };
            entries.Add(new ControlEntry(button, id + "_Text"));
            entries.Add(new PropertyEntry(helper, id + "_ToolTip", "ToolTipCaption"));
            
            panel.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom);
            // The panel starts 32 pixels down, below the 30-pixel toolbar, and fills the rest. The
            // anchor keeps the shown panel sized with the control, and SelectPanel sizes a panel
            // again as it is shown. For example, at 473x276 the panel gets 473x244.
            panel.SetBounds(0, 32, this.ClientSize.Width, this.ClientSize.Height - 32);
            panel.Visible = false;
            this.Controls.Add(panel);
            panels.Add(mypanel);
        }
        /// <summary>
        /// Compares each registered panel by reference. A control that was never added selects
        /// nothing.
        /// </summary>
        public void SelectPanel(Control panel) {
            for (int i = 0; i != panels.Count; ++i) {
                if (panels[i].Panel == panel) SelectPanel(panels[i]);
            }
        }
        /// <summary>
        /// Reports the first visible registered panel rather than reading selected_panel, and
        /// returns null when no registered panel is visible.
        /// </summary>
        public Control SelectedPanel {
            get {
                foreach (MyPanel panel in panels) {
                    if (panel.Panel.Visible) return panel.Panel;
                }
                return null;
            }
            set { SelectPanel(value); }
        }

        // IActivateable.
        private bool is_active;
        public bool IsActive
        {
            get { return is_active; }
            set
            {
                if (value)
                {
                    Activate();
                }
                else
                {
                    Deactivate();
                }
            }
        }
        /// <summary>
        /// Guarded by is_active, so repeated calls neither activate the selected panel again nor
        /// raise IsActiveChanged twice.
        /// </summary>
        public void Activate() {
            if (!is_active) {
                is_active = true;
                if (selected_panel != null) ((IActivateable)selected_panel.Panel).Activate();
                OnActiveChanged();
            }
        }
        /// <summary>
        /// Mirrors Activate: the selected panel is deactivated and the event is raised only when
        /// the state actually changes.
        /// </summary>
        public void Deactivate() {
            if (is_active) {
                is_active = false;
                if (selected_panel != null) ((IActivateable)selected_panel.Panel).Deactivate();
                OnActiveChanged();
            }
        }
        private void OnActiveChanged()
        {
            if (IsActiveChanged != null)
                IsActiveChanged(this, EventArgs.Empty);
        }
        public event EventHandler IsActiveChanged;

        /// <summary>
        /// Forwards subscriptions to the report button's Click, in the same way SaveProject does.
        /// </summary>
        public event EventHandler LegacyReportClick {
            add { ProjectReport_Button.Click += value; }
            remove { ProjectReport_Button.Click -= value; }
        }
    }
}
