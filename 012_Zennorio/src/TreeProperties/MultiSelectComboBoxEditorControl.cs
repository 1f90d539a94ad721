/*
 * Edits a list of checkable text rows in a five-column table (check box, text, delete, up, down)
 * with an add button below it. The Selection setter rebuilds every row through Clear and
 * InsertNewControls, and the getter reads the rows back. The add, delete, up and down buttons
 * change rows in place, then refresh button states with UpdateButtons and height with UpdateSize.
 * Every edit, whether a check, a text change or a row change, is passed on as SelectionChanged.
 */
using Zennorio.Gui;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Zennorio.TreeProperties
{
    public partial class MultiSelectComboBoxEditorControl : UserControl
    {
        /// <summary>
        /// Shared by all instances and read only when a row's buttons are created, so they should
        /// be assigned before Selection is set or rows are added.
        /// </summary>
        public static Image Delete;
        public static Image Up;
        public static Image Down;

        public MultiSelectComboBoxEditorControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Unhooks the handlers InsertNewControls attached to row iRow, so controls taken out of
        /// the table no longer raise SelectionChanged; it expects each of the five cells to hold
        /// the control type it casts to.
        /// </summary>
        private void RemoveEventHandlers(int iRow)
        {
            var chkCol = (CheckBox)tableLayoutPanel[0, iRow];
            chkCol.CheckedChanged -= OnSelectionChanged;
            var txtCol = (TextBox)tableLayoutPanel[1, iRow];
            txtCol.TextChanged -= OnSelectionChanged;
            var btnDel = (Button)tableLayoutPanel[2, iRow];
            btnDel.Click -= btnRem_Click;
            var btnUp = (Button)tableLayoutPanel[3, iRow];
            btnUp.Click -= btnUp_Click;
            var btnDn = (Button)tableLayoutPanel[4, iRow];
            btnDn.Click -= btnDown_Click;
        }
        private void Clear()
        {
            // An empty cell (0,0) means no rows have been built yet, as after construction, so
            // there is nothing to unhook.
            if (tableLayoutPanel[0, 0] != null)
            {
                for (int r = 0; r < tableLayoutPanel.RowCount; r++)
                {
                    RemoveEventHandlers(r);
                }
            }
            tableLayoutPanel.Controls.Clear();
            // Leaves a single AutoSize row with no controls; callers must refill it.
            tableLayoutPanel.RowCount = 1;
            tableLayoutPanel.RowStyles[0].SizeType = SizeType.AutoSize;
        }

        /// <summary>
        /// setting/ getting list of each item with whether it is checked
        /// </summary>
        public IEnumerable<KeyValuePair<bool, string>> Selection
        {
            // Reads rows lazily from top to bottom and skips rows whose text is empty or only
            // whitespace, but yields the untrimmed text, e.g. " a " yields (checked, " a ") while
            // "  " yields nothing.
            get
            {
                for (int r = 0; r < tableLayoutPanel.RowCount; r++)
                {
                    var chkCol = (CheckBox)tableLayoutPanel[0, r];
                    var txtCol = (TextBox)tableLayoutPanel[1, r];
                    var s = txtCol.Text.Trim();
                    if (!string.IsNullOrEmpty(s))
                    {
                        yield return new KeyValuePair<bool, string>(chkCol.Checked, txtCol.Text);
                    }
                }
            }
            set
            {
                // Copying into a list means the input is enumerated once and can be counted; null
                // counts as empty.
                List<KeyValuePair<bool, string>> strs = new List<KeyValuePair<bool, string>>();
                if (value != null)
                    strs.AddRange(value);

                SuspendLayout();
                tableLayoutPanel.SuspendLayout();
                Clear();
                if (strs.Count == 0)
                {
                    // With no items one blank, unchecked row is still shown so there is always a
                    // row to type into.
                    tableLayoutPanel.RowCount = 1;
                    InsertNewControls(0, false, String.Empty);
                }
                else
                {
                    // Needs one AutoSize style per row, e.g. three items give RowCount 3 and three
                    // styles.
                    tableLayoutPanel.RowCount = strs.Count;
                    tableLayoutPanel.RowStyles.Clear();
                    for (int i = 0; i < strs.Count; i++)
                        tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                    for (int i = 0; i < strs.Count; i++)
                        this.InsertNewControls(i, strs[i].Key, strs[i].Value);
                }
                UpdateSize();
                ResumeLayout();
                tableLayoutPanel.ResumeLayout();
            }
        }

        /// <summary>
        /// RowCount must already include iRow, because UpdateButtons compares iRow against it.
        /// </summary>
        private void InsertNewControls(int iRow, bool bChecked, string sText)
        {
            var chkCol = new CheckBox();
            chkCol.CheckAlign = ContentAlignment.MiddleCenter;
            chkCol.Margin = new Padding(3, 4, 0, 0);
            chkCol.Checked = bChecked;
            chkCol.CheckedChanged += OnSelectionChanged;
            var txtCol = new TextBox();
            txtCol.Dock = DockStyle.Fill;
            txtCol.Margin = new Padding(2, 6, 1, 0);
            txtCol.MinimumSize = new Size(60, 18);
            txtCol.Text = sText;
            txtCol.TextChanged += OnSelectionChanged;
            var btnDel = new Button();
            btnDel.Size = new Size(26, 26);
            btnDel.BackColor = SystemColors.Control;
            btnDel.Image = Delete;
            btnDel.Click += btnRem_Click;
            var btnUp = new Button();
            btnUp.Size = new Size(26, 26);
            btnUp.BackColor = SystemColors.Control;
            btnUp.Image = Up;
            btnUp.Click += btnUp_Click;
            var btnDn = new Button();
            btnDn.Size = new Size(26, 26);
            btnDn.BackColor = SystemColors.Control;
            btnDn.Image = Down;
            btnDn.Click += btnDown_Click;
            tableLayoutPanel.Controls.Add(chkCol, 0, iRow);
            tableLayoutPanel.Controls.Add(txtCol, 1, iRow);
            tableLayoutPanel.Controls.Add(btnDel, 2, iRow);
            tableLayoutPanel.Controls.Add(btnUp, 3, iRow);
            tableLayoutPanel.Controls.Add(btnDn, 4, iRow);
            UpdateButtons(iRow);
        }
        /// <summary>
        /// Delete is enabled only when there is more than one row, Up on every row but the first,
        /// Down on every row but the last; with three rows, row 0 gets Delete and Down but not Up.
        /// </summary>
        private void UpdateButtons(int iRow)
        {
            var btnDel = (Button)tableLayoutPanel[2, iRow];
            btnDel.Enabled = tableLayoutPanel.RowCount > 1;
            var btnUp = (Button)tableLayoutPanel[3, iRow];
            btnUp.Enabled = iRow != 0;
            var btnDn = (Button)tableLayoutPanel[4, iRow];
            btnDn.Enabled = iRow != tableLayoutPanel.RowCount - 1;
        }
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }

        public event EventHandler SelectionChanged;

        /// <summary>
        /// Refreshes the row just above the removed one and row 0, the rows whose first, last or
        /// only status can change, e.g. removing row 2 of 3 should leave row 1's Down disabled.
        /// </summary>
        private void btnRem_Click(object sender, EventArgs e)
        {
            int r = tableLayoutPanel.GetRow((Button)sender);
            SuspendLayout();
            tableLayoutPanel.SuspendLayout();
            RemoveEventHandlers(r);
            tableLayoutPanel.RemoveRow(r);
            UpdateButtons(Math.Max(0, r - 1));
            UpdateButtons(0);
            UpdateSize();
            ResumeLayout();
            tableLayoutPanel.ResumeLayout();
            OnSelectionChanged(this, EventArgs.Empty);
        }
        private void btnUp_Click(object sender, EventArgs e)
        {
            // The neighbour row always exists, since UpdateButtons disables Up on row 0 and Down
            // on the last row.
            int r = tableLayoutPanel.GetRow((Button)sender);
            SwitchRows(r, r - 1);
            OnSelectionChanged(this, EventArgs.Empty);
        }
        private void btnDown_Click(object sender, EventArgs e)
        {
            int r = tableLayoutPanel.GetRow((Button)sender);
            SwitchRows(r, r + 1);
            OnSelectionChanged(this, EventArgs.Empty);
        }
        /// <summary>
        /// The target cell's control is saved before the source moves into that row, because after
        /// the move the cell lookup no longer picks it out; both rows' buttons are then recomputed.
        /// </summary>
        private void SwitchRows(int iFrom, int iTo)
        {
            SuspendLayout();
            tableLayoutPanel.SuspendLayout();
            Control swap;
            for (int c = 0; c < tableLayoutPanel.ColumnCount; c++)
            {
                swap = tableLayoutPanel[c, iTo];
                tableLayoutPanel.SetRow(tableLayoutPanel[c, iFrom], iTo);
                tableLayoutPanel.SetRow(swap, iFrom);
            }
            UpdateButtons(iFrom);
            UpdateButtons(iTo);
            ResumeLayout();
            tableLayoutPanel.ResumeLayout();
        }
        private void btnAdd_Click(object sender, EventArgs e)
        {
            SuspendLayout();
            tableLayoutPanel.SuspendLayout();
            // After adding a row, the previous last row is refreshed, so going from one row to two
            // enables Down and Delete on row 0.
            tableLayoutPanel.RowCount++;
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            InsertNewControls(tableLayoutPanel.RowCount - 1, false, String.Empty);
            UpdateButtons(tableLayoutPanel.RowCount - 2);
            UpdateSize();
            ResumeLayout();
            tableLayoutPanel.ResumeLayout();
            OnSelectionChanged(this, EventArgs.Empty);
        }
        /// <summary>
        /// Turns AutoSize on briefly to measure the table's natural height, then fixes the table
        /// and panel to that height at this control's width; this control becomes the panel height
        /// plus the add button plus 4, e.g. 120 + 26 + 4 = 150.
        /// </summary>
        private void UpdateSize()
        {
            tableLayoutPanel.AutoSize = true;
            var size = tableLayoutPanel.ClientSize;
            tableLayoutPanel.AutoSize = false;
            tableLayoutPanel.ClientSize = new Size(ClientSize.Width, size.Height);
            panel.ClientSize = new Size(ClientSize.Width, size.Height);
            ClientSize = new Size(ClientSize.Width, panel.Height + btnAdd.Height + 4);
        }
    }
}
