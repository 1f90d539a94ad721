/*
 * Lays out a layer list on the left and, on the right, an editor area split between a docked layer
 * control and a general editor box. A label for layers with no valid spatial data fills the same
 * space. The editor area starts hidden and is shown or hidden by ShowEditors and HideEditors. A
 * button flips the editor split between horizontal and vertical and remembers a splitter distance
 * for the other orientation. SetupTranslation registers the label and group box texts, and Dispose
 * tears them down.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Zennorio.OldCommon.Translation;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.Gui {
    internal partial class TimePanel : PanelBase, ITranslatable {
        /// <summary>
        /// Splitter distance saved for the orientation not currently shown. Zero means nothing has
        /// been saved yet.
        /// </summary>
        private int other_splitter_distance;
        private EntryGroup entries;

        public TimePanel() {
            InitializeComponent();
        }
        public void DockGeneralEditor(Control control) {
            control.Dock = DockStyle.Fill;
            // Leaves a 4-pixel gap on the right and bottom inside the group box.
            control.Padding = new Padding(0, 0, 4, 4);
            GeneralEditorBox.Controls.Add(control);
        }

        public void ShowEditors()
        {
            EditorSplitter.Show();
        }

        public void HideEditors()
        {
            EditorSplitter.Hide();
        }

        [Browsable(false)]
        public Orientation EditorSplitterOrientation
        {
            get { return EditorSplitter.Orientation; }
            set { EditorSplitter.Orientation = value; }
        }

        [Browsable(false)]
        public bool NoValidSpatialDataLabelVisible
        {
            set { NoValidSpatialData_Label.Visible = value; }
            get { return NoValidSpatialData_Label.Visible;  }
        }

        // Layer panel management.
        public void DockControl(Control control) {
            // The layer control fills Panel1, which sits above or beside GeneralEditorBox in
            // Panel2 depending on the orientation.
            control.Dock = DockStyle.Fill;
            EditorSplitter.Panel1.Controls.Add(control);
        }
        public void UndockControl(Control control) {
            EditorSplitter.Panel1.Controls.Remove(control);
        }

        // Event handlers.
        private void ChangeEditorSplitter(object sender, System.EventArgs e)
        {
            // Trace: the split starts horizontal at 114 with nothing saved. A click saves 114 and
            // switches to vertical, keeping the current distance because temp is 0. If the user
            // then drags the split to 130, the next click saves 130 and restores 114 in
            // horizontal.
            if (EditorSplitter.Orientation == System.Windows.Forms.Orientation.Vertical)
            {
                int temp = other_splitter_distance;
                other_splitter_distance = EditorSplitter.SplitterDistance;
                EditorSplitter.Orientation = System.Windows.Forms.Orientation.Horizontal;
                if (temp != 0) EditorSplitter.SplitterDistance = temp;
                SplitterButton.ImageKey = "Horizontal";
            }
            else
            {
                int temp = other_splitter_distance;
                other_splitter_distance = EditorSplitter.SplitterDistance;
                EditorSplitter.Orientation = System.Windows.Forms.Orientation.Vertical;
                if (temp != 0) EditorSplitter.SplitterDistance = temp;
                SplitterButton.ImageKey = "Vertical";
            }
        }
        /// <summary>
        /// Shared by both split containers, so the sender decides which one is tinted.
        /// </summary>
        private void Splitter_MouseEnter(object sender, System.EventArgs e) {
            ((SplitContainer)sender).BackColor = SystemColors.ControlDark;
        }
        private void Splitter_MouseLeave(object sender, System.EventArgs e) {
            ((SplitContainer)sender).BackColor = SystemColors.Control;
        }
        private void Splitter_MouseUp(object sender, MouseEventArgs e) {
            ((SplitContainer)sender).Panel1.Focus();
        }

        public void SetupTranslation(ITranslator translator) {
            Ensure.IsNotNull(translator, "translator");
            entries = new EntryGroup(translator.GetCatalog("TimePanel"));
            entries.Add(new ControlEntry(LayersLabel));
            entries.Add(new ControlEntry(GeneralEditorBox));
            entries.Add(new ControlEntry(NoValidSpatialData_Label));
        }
        /// <summary>
        /// Called from Dispose whether or not SetupTranslation ran. The null check makes that call,
        /// and any repeated call, do nothing.
        /// </summary>
        public void TeardownTranslation() {
            if (entries != null) {
                entries.Clear();
                entries = null;
            }
        }
    }
}
