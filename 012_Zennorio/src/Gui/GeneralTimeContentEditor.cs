/*
 * A Windows Forms control that shows a square sensor-to-sensor time matrix taken from a
 * TimeContent. It can show either average times with their standard deviation, in absolute µs or
 * in percent, or regularized times. Beside the matrix it shows a one-column table of symmetry
 * differences and a time-correction label. SetContent subscribes to six change events on the
 * content, and these events and the option controls all lead to UpdateDataDisplayed, which refills
 * both grids. Two shared switches pick the matrix every accessor reads: the combo box index (0 is
 * auto-filtered, anything else unfiltered) and IncludeBlindRows (Full or Regular matrix).
 * SetupTranslation must run before the first paint, because OnPaint adds the control texts to the
 * entry group it creates.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Content;
using Zennorio.Model.Math;
using Zennorio.OldCommon.Translation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Zennorio.Gui
{
    class GeneralTimeContentEditor : UserControl
    {

        /// <summary>
        /// The content currently shown, or null when none is set. While it is non-null,
        /// content_Changed is subscribed to its six change sources, and SetContent and Dispose
        /// unsubscribe it again.
        /// </summary>
        private Content.TimeContent content;

        /// <summary>
        /// Chooses between the Full and Regular variant of every matrix this control reads. It
        /// starts true and is forced back to true whenever the blind-sensor check box is hidden, so
        /// the Regular variant is only used while the layout reports blind sensors and the box is
        /// unchecked.
        /// </summary>
        public bool IncludeBlindRows { get; private set; } = true;

        /// <summary>
        /// Relative error threshold in percent, copied from the project options on each
        /// UpdateDataDisplayed before the cells are coloured. SetCellBgColour compares against it.
        /// </summary>
        private double dRelTimeErrorThreshold;
        private Zennorio.OldCommon.Translation.ITranslator translator;
        private EntryGroup entries;
        /// <summary>
        /// Translated header for the symmetry-difference column. Its TextChanged handler writes
        /// into both the template column and the first grid column, because the grid column can
        /// differ from the template.
        /// </summary>
        private OldCommon.Translation.NotifierEntry symm_diff_header_entry;
        /// <summary>
        /// Message shown after the matrix has been copied to the clipboard.
        /// </summary>
        private OldCommon.Translation.NotifierEntry copyMatrixEntry;
        /// <summary>
        /// Text of the combo box item at index 1. Selecting it makes ShowAutoFiltered false, so
        /// every accessor reads the Unfiltered matrices.
        /// </summary>
        private OldCommon.Translation.NotifierEntry rawMeasurementsEntry;
        /// <summary>
        /// Text of the combo box item at index 0. Selecting it makes ShowAutoFiltered true.
        /// </summary>
        private OldCommon.Translation.NotifierEntry autoFilteredMeasurementsEntry;
        /// <summary>
        /// Shared format that centres row header text both ways when SymmTimeTable_CellPainting
        /// draws it itself.
        /// </summary>
        private static readonly StringFormat SymmTableCellFormat = new StringFormat()
        {
            Alignment = StringAlignment.Center,
            LineAlignment = StringAlignment.Center,
        };
        /// <summary>
        /// Guards FinishSetupTranslationIfRequired so the control entries are added only once, on
        /// the first paint.
        /// </summary>
        private bool translationSetupFinished;



        /// <summary>
        /// The three constants below build the tooltip header line, in the form "🔨 from --&gt; to
        /// 🕑".
        /// </summary>
        private const string hammer = "🔨";
        private const string clock = "🕑";
        private const string rightArrow = "-->";

        private IContainer components;
        private Label TimeCorrection_Label;
        private Label TimeCorrectionValue_Label;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel TableLayoutPanel;
        private CustomDataGridView SymmTime_Table;
        private DataGridView SymmDifferences_Table;
        private DataGridViewTextBoxColumn SymmDiffColumn;
        private FlowLayoutPanel flowLayoutPanel;
        private Button CopyToClipboard_Button;
        private TableLayoutPanel tableLayoutPanel2;
        private RadioButton RegTime_RadioButton;
        private RadioButton AvgTime_RadioButton;
        private Label StdDeviation_Label;
        private RadioButton StdDevAbsoluteValues_RadioButton;
        private RadioButton StdDevRelativeValues_RadioButton;
        private ComboBox AvgTimeFiltering_ComboBox;
        private CheckBox IncludeBlindSensors_CheckBox;



        /// <summary>
        /// Initializes a new instance of the <see cref="GeneralTimeContentEditor"/> class.
        /// </summary>
        public GeneralTimeContentEditor()
        {
            // Setting Checked raises AvgTimeButton_Checked, which enables the deviation options
            // and calls UpdateDataDisplayed. With no content yet, that call only clears the tables
            // and shows "-".
            InitializeComponent();
            this.AvgTime_RadioButton.Checked = true;
        }

        /// <summary>
        /// Creates the entry group for this control's catalog and registers the entries whose text
        /// is applied in code: the column header, the copy message and the two combo items. It then
        /// fills the combo box once and subscribes to language changes. A null translator throws
        /// ArgumentNullException before anything is stored.
        /// </summary>
        public void SetupTranslation(Zennorio.OldCommon.Translation.ITranslator translator)
        {
            this.translator = translator ?? throw new System.ArgumentNullException(nameof(translator));

            entries = new EntryGroup(translator.GetCatalog("GeneralTimeContentEditor"));

            // The column header must follow language changes, including for columns that
            // UpdateSymmDifferencesTable adds later. It does this by listening to the entry's
            // TextChanged event rather than reading the text once.
            symm_diff_header_entry = new OldCommon.Translation.NotifierEntry("SymmDifferences_Label");

            symm_diff_header_entry.TextChanged += (s, e) =>
            {
                SymmDiffColumn.HeaderText = symm_diff_header_entry.Text;
                // The grid can have zero columns after UpdateDataDisplayed has cleared them, so
                // Columns[0] is only touched when a column exists.
                if (SymmDifferences_Table.Columns.Count != 0)
                {
                    SymmDifferences_Table.Columns[0].HeaderText = symm_diff_header_entry.Text;
                }
            };

            entries.Add(symm_diff_header_entry);

            copyMatrixEntry = new OldCommon.Translation.NotifierEntry("TimeMatrixCopy_Dialog_Message");
            entries.Add(copyMatrixEntry);

            rawMeasurementsEntry = new OldCommon.Translation.NotifierEntry("ComboBoxItem_RawMeasurements");
            autoFilteredMeasurementsEntry = new OldCommon.Translation.NotifierEntry("ComboBoxItem_AutoFilteredMeasurements");
            entries.Add(rawMeasurementsEntry);
            entries.Add(autoFilteredMeasurementsEntry);


            // The handler is called directly first so the combo box gets its items now. The
            // subscription that follows only covers later language switches.
            Translator_LanguageChanged(translator, EventArgs.Empty);
            this.translator.LanguageChanged += Translator_LanguageChanged;
        }

        /// <summary>
        /// Adds the static control texts to the entry group the first time the control paints. This
        /// needs entries to be non-null, so SetupTranslation has to be called before the control is
        /// first shown.
        /// </summary>
        private void FinishSetupTranslationIfRequired()
        {
            if (translationSetupFinished)
            {
                return;
            }
            translationSetupFinished = true;

            entries.Add(new ControlEntry(this.AvgTime_RadioButton));
            entries.Add(new ControlEntry(this.RegTime_RadioButton));
            entries.Add(new ControlEntry(this.StdDeviation_Label));
            entries.Add(new ControlEntry(this.StdDevRelativeValues_RadioButton));
            entries.Add(new ControlEntry(this.StdDevAbsoluteValues_RadioButton));
            entries.Add(new ControlEntry(this.TimeCorrection_Label));
            entries.Add(new ControlEntry(this.IncludeBlindSensors_CheckBox));
        }

        /// <summary>
        /// Completes the translation setup before base painting, so the control texts are
        /// registered by the time the first frame is drawn.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            FinishSetupTranslationIfRequired();
            base.OnPaint(e);
        }

        /// <summary>
        /// Rebuilds the two combo items with the current language while keeping the selected
        /// position. Before the first fill the index is -1, and it then defaults to 1 (raw
        /// measurements). Setting SelectedIndex raises SelectedIndexChanged and thus
        /// UpdateDataDisplayed. The item order must stay auto-filtered first, because
        /// ShowAutoFiltered tests for index 0.
        /// </summary>
        private void Translator_LanguageChanged(object sender, EventArgs e)
        {
            int selectedIndex = AvgTimeFiltering_ComboBox.SelectedIndex;
            AvgTimeFiltering_ComboBox.SuspendLayout();
            AvgTimeFiltering_ComboBox.Items.Clear();
            AvgTimeFiltering_ComboBox.Items.Add(autoFilteredMeasurementsEntry.Text);
            AvgTimeFiltering_ComboBox.Items.Add(rawMeasurementsEntry.Text);
            AvgTimeFiltering_ComboBox.SelectedIndex = selectedIndex == -1 ? 1 : selectedIndex;
            SetWidthFromItems(AvgTimeFiltering_ComboBox);
            AvgTimeFiltering_ComboBox.ResumeLayout();
        }

        /// <summary>
        /// Clears and drops the entry group and unsubscribes from the translator. Each step is
        /// guarded, so calling it when setup never ran does nothing.
        /// </summary>
        private void TeardownTranslation()
        {
            if (entries != null)
            {
                entries.Clear();
                entries = null;
            }
            if (translator != null)
            {
                translator.LanguageChanged -= Translator_LanguageChanged;
                translator = null;
            }
        }

        /// <summary>
        /// Widens the combo box and its drop-down to fit the longest item text. Both widths only
        /// ever grow: a shorter translation leaves the earlier width in place.
        /// </summary>
        private static void SetWidthFromItems(System.Windows.Forms.ComboBox comboBox)
        {
            var items = comboBox.Items.Cast<object>().Select(obj => comboBox.GetItemText(obj)).ToArray();
            int maxWidth = GetMaxWidth(comboBox.Font, items);

            if (comboBox.Width < maxWidth)
            {
                comboBox.Width = maxWidth;
            }
            if (comboBox.DropDownWidth < maxWidth)
            {
                comboBox.DropDownWidth = maxWidth;
            }
        }

        /// <summary>
        /// Width is the widest measured text plus 8 pixels plus the system scroll bar width. For
        /// example, texts measuring 120 and 150 with a 17-pixel scroll bar give 150 + 8 + 17 = 175.
        /// An empty or null item list throws ArgumentException.
        /// </summary>
        private static int GetMaxWidth(Font font, string[] items)
        {
            if (items == null || items.Length == 0)
            {
                throw new ArgumentException("No items!");
            }

            return items.Select(text => TextRenderer.MeasureText(text, font).Width).Max() + 8 +
                SystemInformation.VerticalScrollBarWidth;
        }

        // ReSharper disable once MemberCanBePrivate.Global - Used from external code
        public void SetContent(TimeContent content, IApplicationSettings appSettings)
        {
            // Unsubscribes from the previous content first, so events from an old content cannot
            // refresh this control after a switch.
            if (this.content != null)
            {
                this.content.AvgTimes.Changed -= content_Changed;
                this.content.StdDeviations.Changed -= content_Changed;
                this.content.SymmDifferences.Changed -= content_Changed;
                this.content.RegularizedTimes.Changed -= content_Changed;
                this.content.SensorLayout.Changed -= content_Changed;
                this.content.ProjectOptions.Changed -= content_Changed;
            }

            // A null content hides the control and leaves no subscriptions behind, and no settings
            // check is made on this path.
            if (content == null)
            {
                this.content = null;
                this.Visible = false;
                return;
            }

            // The settings argument is only checked for null here and is not stored.
            Ensure.IsNotDisposed(content, nameof(content));
            Ensure.IsNotNull(appSettings, nameof(appSettings));

            this.content = content;
            this.content.AvgTimes.Changed += content_Changed;
            this.content.StdDeviations.Changed += content_Changed;
            this.content.SymmDifferences.Changed += content_Changed;
            this.content.RegularizedTimes.Changed += content_Changed;
            this.content.SensorLayout.Changed += content_Changed;
            this.content.ProjectOptions.Changed += content_Changed;

            // Calls the handler directly so the blind-sensor check box and the tables reflect the
            // new content at once, before the control is made visible.
            content_Changed(this, EventArgs.Empty);

            this.Visible = true;
        }

        /// <summary>
        /// Shared handler for all six content change events. The check box is shown only when the
        /// layout and its value are valid and report blind sensors; hiding it also resets the
        /// blind-row choice. The tables are then refilled.
        /// </summary>
        private void content_Changed(object sender, EventArgs e)
        {
            IncludeBlindSensors_CheckBox.Visible =
                content.SensorLayout.IsValid &&
                content.SensorLayout.Value.IsValid &&
                content.SensorLayout.Value.HasBlindSensors;

            if (!IncludeBlindSensors_CheckBox.Visible)
            {
                // The handler is detached while Checked is set to true so that this reset does not
                // trigger an extra UpdateDataDisplayed before the one below.
                IncludeBlindSensors_CheckBox.CheckedChanged -= IncludeBlindSensors_CheckBox_CheckedChanged;
                IncludeBlindSensors_CheckBox.Checked = true;
                IncludeBlindSensors_CheckBox.CheckedChanged += IncludeBlindSensors_CheckBox_CheckedChanged;

                IncludeBlindRows = true;
            }

            UpdateDataDisplayed();
        }

        private void IncludeBlindSensors_CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            IncludeBlindRows = IncludeBlindSensors_CheckBox.Checked;

            UpdateDataDisplayed();
        }

        // ReSharper disable once MemberCanBePrivate.Global - Used from external code
        public bool ShowAutoFiltered => AvgTimeFiltering_ComboBox.SelectedIndex == 0;

        /// <summary>
        /// True when the auto-filtered average matrix has fewer Regular than Full columns, meaning
        /// the Full variant carries additional blind columns. It throws InvalidOperationException
        /// while the average times are invalid.
        /// </summary>
        public bool HasBlindSensors
        {
            get
            {
                if (!content.AvgTimes.IsValid)
                {
                    throw new InvalidOperationException();
                }

                return
                    content.AvgTimes.Value.AutoFiltered.Matrix.Regular.ColumnCount != content.AvgTimes.Value.AutoFiltered.Matrix.Full.ColumnCount;
            }
        }

        // ReSharper disable once MemberCanBePrivate.Global - Used from external code
        public Model.TimeRows.NullableRow[][] GetSortedTimeRows(bool blindRows)
        {
            if (!content.AvgTimes.IsValid)
            {
                throw new InvalidOperationException();
            }

            var matrix = ShowAutoFiltered
                ? content.AvgTimes.Value.AutoFiltered.TimeRows
                : content.AvgTimes.Value.Unfiltered.TimeRows;

            return blindRows ? matrix.Full : matrix.Regular;
        }

        /// <summary>
        /// Gets the current average times matrix.
        /// </summary>
        /// <value>
        /// The current average times matrix.
        /// </value>
        public IMatrix AvgTimes
        {
            // Throws InvalidOperationException while the average times are invalid. Otherwise it
            // picks the auto-filtered or unfiltered matrix from the combo box, then Full or
            // Regular from IncludeBlindRows.
            get
            {
                if (!content.AvgTimes.IsValid)
                {
                    throw new InvalidOperationException();
                }

                var matrix = ShowAutoFiltered
                    ? content.AvgTimes.Value.AutoFiltered.Matrix
                    : content.AvgTimes.Value.Unfiltered.Matrix;

                return IncludeBlindRows ? matrix.Full : matrix.Regular;
            }
        }

        /// <summary>
        /// Gets the current std. deviations matrix.
        /// </summary>
        /// <value>
        /// The current std. deviations matrix.
        /// </value>
        public IMatrix StdDeviations
        {
            // Uses the same two-step choice as AvgTimes on the deviation data, so both return
            // matching variants for the same switch settings.
            get
            {
                if (!content.StdDeviations.IsValid)
                {
                    throw new InvalidOperationException();
                }

                var matrix = ShowAutoFiltered
                    ? content.StdDeviations.Value.AutoFiltered.Matrix
                    : content.StdDeviations.Value.Unfiltered.Matrix;

                return IncludeBlindRows ? matrix.Full : matrix.Regular;
            }
        }

        public IMatrix RegularizedTimes
        {
            // Regularized times have no filtered variant, so only IncludeBlindRows decides which
            // matrix is returned.
            get
            {
                if (!content.RegularizedTimes.IsValid)
                {
                    throw new InvalidOperationException();
                }

                return IncludeBlindRows
                    ? content.RegularizedTimes.Value.Full
                    : content.RegularizedTimes.Value.Regular;
            }
        }

        public IMatrix SymmDifferences
        {
            // Uses the same filter and blind-row choice as AvgTimes, so the difference column
            // lines up with the average matrix rows.
            get
            {
                if (!content.SymmDifferences.IsValid)
                {
                    throw new InvalidOperationException();
                }

                var matrix = ShowAutoFiltered
                    ? content.SymmDifferences.Value.AutoFiltered.Matrix
                    : content.SymmDifferences.Value.Unfiltered.Matrix;

                return IncludeBlindRows ? matrix.Full : matrix.Regular;
            }
        }

        /// <summary>
        /// Central refresh point. With valid content it reads the threshold first, because the cell
        /// colouring below depends on it. It then updates the correction label and the time matrix.
        /// The difference table is only filled in average mode and is emptied in regularized mode.
        /// With null or invalid content, both grids are emptied and the label shows "-".
        /// </summary>
        public void UpdateDataDisplayed()
        {
            bool bDisplayAvgTime = this.AvgTime_RadioButton.Checked;

            if (content?.IsValid ?? false)
            {
                dRelTimeErrorThreshold = content.ProjectOptions.Value.RelTimeErrorThreshold;

                UpdateTimeCorrection();
                UpdateSymmTimeTable(bDisplayAvgTime);

                if (bDisplayAvgTime)
                {
                    UpdateSymmDifferencesTable();
                }
                else
                {
                    SymmDifferences_Table.Rows.Clear();
                    SymmDifferences_Table.Columns.Clear();
                }
            }
            else
            {
                this.TimeCorrectionValue_Label.Text = "-";
                this.SymmTime_Table.Rows.Clear();
                this.SymmTime_Table.Columns.Clear();
                this.SymmDifferences_Table.Rows.Clear();
                this.SymmDifferences_Table.Columns.Clear();
            }
        }

        /// <summary>
        /// Formats the correction with at most one decimal, so 12.34 becomes "12.3 μs" and 12.0
        /// becomes "12 μs". The value label is then right-aligned to the matrix's right edge, and
        /// the caption is placed directly to its left.
        /// </summary>
        private void UpdateTimeCorrection()
        {
            this.TimeCorrectionValue_Label.Text = $"{content.TimeCorrection.Value:0.#} μs";
            this.TimeCorrectionValue_Label.Left = this.SymmTime_Table.Right - this.TimeCorrectionValue_Label.Width;
            this.TimeCorrection_Label.Left = this.TimeCorrectionValue_Label.Left - this.TimeCorrection_Label.Width;
        }

        /// <summary>
        /// Refills the time matrix grid in place. Auto-sizing is switched off while cells are
        /// written so the grid does not resize after every cell. The previous modes are restored in
        /// finally, including after the early return below.
        /// </summary>
        private void UpdateSymmTimeTable(bool bDisplayAvgTime)
        {
            SymmTime_Table.SuspendLayout();

            var oldAutoSizeRowsMode = SymmTime_Table.AutoSizeRowsMode;
            var oldAutoSizeColumnsMode = SymmTime_Table.AutoSizeColumnsMode;
            var oldRowHeadersWidthSizeMode = SymmTime_Table.RowHeadersWidthSizeMode;
            var oldColumnHeadersHeightSizeMode = SymmTime_Table.ColumnHeadersHeightSizeMode;
            try
            {
                SymmTime_Table.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
                SymmTime_Table.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
                SymmTime_Table.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
                SymmTime_Table.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;

                IMatrix displayMatrix;
                if (bDisplayAvgTime)
                {
                    // When one matrix has half the columns or rows of the other (for example, 8
                    // average columns against 16 deviation columns), the method leaves the grid as
                    // it is and returns. Otherwise, the two Ensure calls that follow require the
                    // average and deviation matrices to have equal sizes before any cell is
                    // written.
                    if(AvgTimes.ColumnCount == (StdDeviations.ColumnCount / 2)
                        || (AvgTimes.ColumnCount / 2) == StdDeviations.ColumnCount
                        || AvgTimes.RowCount == (StdDeviations.RowCount / 2)
                        || (AvgTimes.RowCount / 2) == StdDeviations.RowCount)
                    {
                        return;
                    }

                    Ensure.AreEqual(AvgTimes.ColumnCount, "this.AvgTimes.ColumnCount", StdDeviations.ColumnCount, "this.StdDeviations.ColumnCount");
                    Ensure.AreEqual(AvgTimes.RowCount, "this.AvgTimes.ColumnCount", StdDeviations.RowCount, "this.StdDeviations.RowCount");
                    displayMatrix = AvgTimes;
                }
                else
                {
                    displayMatrix = this.RegularizedTimes;
                }


                // Existing columns and rows are reused. The grid is grown or trimmed from the end
                // until its size matches the matrix, instead of being rebuilt.
                while (this.SymmTime_Table.Columns.Count < displayMatrix.ColumnCount)
                {
                    var dataGridViewColumn = new DataGridViewColumn();
                    dataGridViewColumn.CellTemplate = new DataGridViewTextBoxCell();
                    dataGridViewColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                    dataGridViewColumn.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                    this.SymmTime_Table.Columns.Add(dataGridViewColumn);
                }
                while (this.SymmTime_Table.Columns.Count > displayMatrix.ColumnCount)
                {
                    this.SymmTime_Table.Columns.RemoveAt(SymmTime_Table.Columns.Count - 1);
                }

                while (this.SymmTime_Table.Rows.Count < displayMatrix.RowCount)
                {
                    this.SymmTime_Table.Rows.Add();
                }
                while (this.SymmTime_Table.Rows.Count > displayMatrix.RowCount)
                {
                    this.SymmTime_Table.Rows.RemoveAt(this.SymmTime_Table.Rows.Count - 1);
                }

                // Column and row headers share one naming scheme from GetSensorName, so the matrix
                // reads the same way across and down.
                for (int iSens = 0; iSens < this.SymmTime_Table.ColumnCount; iSens++)
                {
                    this.SymmTime_Table.Columns[iSens].HeaderText = GetSensorName(iSens, out bool isBlind, out int index);
                }
                for (int iSens = 0; iSens < this.SymmTime_Table.RowCount; iSens++)
                {
                    this.SymmTime_Table.Rows[iSens].HeaderCell.Value = GetSensorName(iSens, out bool isBlind, out int index);
                }

                if (bDisplayAvgTime)
                {
                    // Each cell shows "avg±dev", either in µs or in percent. Both branches also
                    // colour the cell by the relative error and attach the tooltip listing the
                    // single time values.
                    if (this.StdDevAbsoluteValues_RadioButton.Checked)
                    {
                        for (int iRow = 0; iRow < this.SymmTime_Table.RowCount; iRow++)
                        {
                            var row = this.SymmTime_Table.Rows[iRow];

                            for (int iCol = 0; iCol < this.SymmTime_Table.ColumnCount; iCol++)
                            {
                                var cell = row.Cells[iCol];

                                cell.Value = ToAbsoluteAvgTime(content, iRow, iCol, true, IncludeBlindRows, this.ShowAutoFiltered);
                                SetCellBgColour(cell, content, iRow, iCol);
                                cell.ToolTipText = GetTimeMatrixTooltip(iRow, iCol);
                            }
                        }
                    }
                    else
                    {
                        for (int iRow = 0; iRow < this.SymmTime_Table.Rows.Count; iRow++)
                        {
                            DataGridViewRow row = this.SymmTime_Table.Rows[iRow];

                            for (int iCol = 0; iCol < this.SymmTime_Table.Columns.Count; iCol++)
                            {
                                DataGridViewCell cell = row.Cells[iCol];

                                cell.Value = ToRelativeAvgTime(content, iRow, iCol, true, IncludeBlindRows, this.ShowAutoFiltered);
                                SetCellBgColour(cell, content, iRow, iCol);
                                cell.ToolTipText = GetTimeMatrixTooltip(iRow, iCol);
                            }
                        }
                    }
                }
                else
                {
                    for (int iRow = 0; iRow < this.SymmTime_Table.Rows.Count; iRow++)
                    {
                        DataGridViewRow row = this.SymmTime_Table.Rows[iRow];

                        for (int iCol = 0; iCol < this.SymmTime_Table.Columns.Count; iCol++)
                        {
                            DataGridViewCell cell = row.Cells[iCol];

                            cell.Value = ToRegTime(content, iRow, iCol, true, IncludeBlindRows);
                            // Regularized cells get no threshold colouring and no tooltip. A white
                            // background is set explicitly to overwrite colours left over from
                            // average mode.
                            cell.Style.BackColor = Color.White;
                            cell.ToolTipText = null;
                        }
                    }
                }
                // A single resize after all cells are written fits every column to its widest
                // content.
                SymmTime_Table.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
            }
            finally
            {
                SymmTime_Table.AutoSizeRowsMode = oldAutoSizeRowsMode;
                SymmTime_Table.AutoSizeColumnsMode = oldAutoSizeColumnsMode;
                SymmTime_Table.RowHeadersWidthSizeMode = oldRowHeadersWidthSizeMode;
                SymmTime_Table.ColumnHeadersHeightSizeMode = oldColumnHeadersHeightSizeMode;
                SymmTime_Table.ResumeLayout();
            }
        }

        /// <summary>
        /// Maps a grid index to a sensor label and its index in the sensor arrays. With blind rows
        /// shown and blind sensors present, regular and blind entries alternate: index 2 is sensor
        /// "2" (array index 1) and index 3 is its blind partner "L2". Without blind rows, index n
        /// is simply "n+1".
        /// </summary>
        private string GetSensorName(int timeRowIndex, out bool isBlindSensor, out int arrayIndex)
        {
            if (IncludeBlindRows)
            {
                isBlindSensor = HasBlindSensors && timeRowIndex % 2 == 1;
                arrayIndex = HasBlindSensors ? (timeRowIndex / 2) : timeRowIndex;
            }
            else
            {
                isBlindSensor = false;
                arrayIndex = timeRowIndex;
            }
            return (isBlindSensor ? "L" : string.Empty) + (arrayIndex + 1).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Colours the cell by relative deviation in percent, rounded. For example, std 22 over
        /// average 400 gives 5.5, which rounds to 6; with a threshold of 5 the cell turns
        /// LightCoral, while 18 over 400 gives 4.5, which rounds to 4 and stays white.
        /// </summary>
        private void SetCellBgColour(DataGridViewCell cell, TimeContent content, int row_index, int col_index)
        {
            double dRelErrorComponent = GetRelativeComponent(content, row_index, col_index, IncludeBlindRows, ShowAutoFiltered);

            if (Math.Round(dRelErrorComponent) >= dRelTimeErrorThreshold)
            {
                cell.Style.BackColor = Color.LightCoral;
            }
            else
            {
                cell.Style.BackColor = Color.White;
            }
        }

        /// <summary>
        /// Tooltip for an average-time cell. There is none on the diagonal or in regularized mode.
        /// Otherwise the tooltip is a header naming sender and receiver, followed by one line per
        /// single measurement.
        /// </summary>
        private string GetTimeMatrixTooltip(int row, int col)
        {
            if (row == col)
            {
                return null;
            }

            if (this.RegTime_RadioButton.Checked)
            {
                return null;
            }

            var from_sensor_name = GetSensorName(row, out bool from_blind, out int arrayIndex);
            var to_sensor_name = GetSensorName(col, out bool to_blind, out arrayIndex);

            var allRows = this.AvgTimeFiltering_ComboBox.SelectedIndex != 0;
            var values = GetTimeRowValues(row, col, allRows)
                .Select(i => $"{i.ToString(CultureInfo.InvariantCulture)} μs")
                .ToArray();

            // Values are left-padded to the longest string so the numbers line up on the right.
            // For example, "95 μs" and "1023 μs" become "  95 μs" and "1023 μs".
            var maxLen = (values.Length == 0) ? 0 : values.Max(str => str.Length);

            var aligned = values
                .Select(str => str.PadLeft(maxLen))
                .ToArray();

            var header = $"{hammer} {from_sensor_name} {rightArrow} {to_sensor_name} {clock}";
            return string.Join(Environment.NewLine, new[] { header }.Concat(aligned).ToArray());
        }

        /// <summary>
        /// Collects the rounded single time values measured from the row sensor to the column
        /// sensor. An empty array is returned when the content is not row based, has no rows or row
        /// infos, or when the receiving column is a blind sensor.
        /// </summary>
        private int[] GetTimeRowValues(int from_row, int to_col, bool allRows)
        {
            bool from_blind;
            int from_idx;

            this.GetSensorName(from_row, out from_blind, out from_idx);

            bool to_blind;
            int to_idx;
            this.GetSensorName(to_col, out to_blind, out to_idx);

            var timeRows = (this.content as RowBasedTimeContent)?.TimeRows?.Value;
            var infos = (this.content as RowBasedTimeContent)?.TimeRowInfos?.Value;
            if (timeRows == null || timeRows.Count == 0 || infos == null)
            {
                return new int[0];
            }

            // Column "to" is the one we are receiving, not sending on.
            // So we cannot look through the time rows, which represents only sent on rows.
            if (to_blind)
            {
                return new int[0];
            }

            // The row sensor's time rows are taken from the same filter and blind-row choice as
            // the grid. Only rows whose blindness matches the row sensor and that have a value at
            // the receiver's array index are kept.
            var relevantRows = this.GetSortedTimeRows(IncludeBlindRows)[from_row]
                // Need to filter on "isBlind", as blind and non-blind rows may 
                // have identical Sender,Shooter pairs.
                .Where(r => r.IsBlindRow.Equals(from_blind) && r.Data[to_idx].HasValue)
                .ToArray();

            // Values are rounded to whole µs, so 412.6 becomes 413.
            return relevantRows
                .Select(r => (int)Math.Round(r.Data[to_idx].Value))
                .ToArray();
        }

        /// <summary>
        /// Fills the one-column difference table. Columns are only ever added, never removed, here.
        /// </summary>
        private void UpdateSymmDifferencesTable()
        {
            while (this.SymmDifferences_Table.Columns.Count < this.SymmDifferences.ColumnCount)
            {
                var dataGridViewColumn = new DataGridViewColumn();
                dataGridViewColumn.CellTemplate = new DataGridViewTextBoxCell();
                dataGridViewColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                dataGridViewColumn.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;

                this.SymmDifferences_Table.Columns.Add(dataGridViewColumn);

                // Raising TextChanged after each added column makes the header handler apply the
                // translated text to the new column.
                symm_diff_header_entry.RaiseTextChanged();
            }
            while (this.SymmDifferences_Table.Rows.Count < this.SymmDifferences.RowCount)
            {
                this.SymmDifferences_Table.Rows.Add();
            }
            // Rows are trimmed from the end so the table has exactly as many rows as the
            // difference matrix.
            while (this.SymmDifferences_Table.Rows.Count > this.SymmDifferences.RowCount)
            {
                this.SymmDifferences_Table.Rows.RemoveAt(this.SymmDifferences_Table.Rows.Count - 1);
            }

            for (int iRow = 0; iRow < this.SymmDifferences_Table.Rows.Count; iRow++)
            {
                DataGridViewRow row = this.SymmDifferences_Table.Rows[iRow];

                for (int iCol = 0; iCol < this.SymmDifferences_Table.Columns.Count; iCol++)
                {
                    double dSymmDifference = this.SymmDifferences[iRow, iCol];

                    DataGridViewCell cell = row.Cells[iCol];
                    cell.ToolTipText = null;
                    // A NaN difference is shown as an empty cell. Other values are rounded to
                    // whole numbers, so 3.6 shows "4".
                    if (double.IsNaN(dSymmDifference))
                    {
                        cell.Value = string.Empty;
                    }
                    else
                    {
                        cell.Value = string.Format("{0:F0}", this.SymmDifferences[iRow, iCol]);
                    }
                }
            }
        }

        /// <summary>
        /// Formats one average-time cell as the rounded average and deviation. For example, average
        /// 400.4 and deviation 12.6 give "400±13µs", or "400±13" without the unit. Indices are
        /// checked to be non-negative and below the size of both chosen matrices, and diagonal
        /// cells return an empty string.
        /// </summary>
        public static string ToAbsoluteAvgTime(TimeContent content, int row_index, int col_index, bool bAppendUnit, bool includeBlindRows, bool autoFilter)
        {
            Ensure.IsNotNull(content, nameof(content));
            Ensure.IsNonNegative(row_index, nameof(row_index));
            Ensure.IsNonNegative(col_index, nameof(col_index));

            var averageMatrices = autoFilter
                ? content.AvgTimes.Value.AutoFiltered.Matrix
                : content.AvgTimes.Value.Unfiltered.Matrix;

            IMatrix avgMatrix = includeBlindRows ? averageMatrices.Full : averageMatrices.Regular;

            Ensure.IsLessThan(row_index, nameof(row_index), avgMatrix.RowCount, "avgMatrix.RowCount");
            Ensure.IsLessThan(col_index, nameof(col_index), avgMatrix.ColumnCount, "avgMatrix.ColumnCount");

            var stdDevMatrices = autoFilter
                ? content.StdDeviations.Value.AutoFiltered.Matrix
                : content.StdDeviations.Value.Unfiltered.Matrix;

            IMatrix stdMatrix = includeBlindRows ? stdDevMatrices.Full : stdDevMatrices.Regular;

            Ensure.IsLessThan(row_index, nameof(row_index), stdMatrix.RowCount, "stdMatrix.RowCount");
            Ensure.IsLessThan(col_index, nameof(col_index), stdMatrix.ColumnCount, "stdMatrix.ColumnCount");

            // Use tighter grasp.
            if (col_index != row_index)
            {
                if (bAppendUnit)
                {
                    return $"{avgMatrix[row_index, col_index]:F0}±{stdMatrix[row_index, col_index]:F0}µs";
                }
                else
                {
                    return $"{avgMatrix[row_index, col_index]:F0}±{stdMatrix[row_index, col_index]:F0}";
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Relative deviation in percent at one cell, computed as deviation * 100 / average. For
        /// example, 12 over 400 gives 3. This method has no index checks and no guard for a zero
        /// average; callers supply those.
        /// </summary>
        private static double GetRelativeComponent(TimeContent content, int row_index, int col_index, bool includeBlindRows, bool autoFilter)
        {
            var averageMatrices = autoFilter
                ? content.AvgTimes.Value.AutoFiltered.Matrix
                : content.AvgTimes.Value.Unfiltered.Matrix;

            IMatrix avgMatrix = includeBlindRows ? averageMatrices.Full : averageMatrices.Regular;

            var stdDevMatrices = autoFilter
                ? content.StdDeviations.Value.AutoFiltered.Matrix
                : content.StdDeviations.Value.Unfiltered.Matrix;

            IMatrix stdMatrix = includeBlindRows ? stdDevMatrices.Full : stdDevMatrices.Regular;

            return stdMatrix[row_index, col_index] * 100 / avgMatrix[row_index, col_index];
        }

        /// <summary>
        /// Formats one cell as the average with its relative deviation. For example, average 400
        /// and deviation 12 give "400±3%". A zero average short-circuits to "0±0%" so that no
        /// division by zero is formatted, and diagonal cells return an empty string.
        /// </summary>
        public static string ToRelativeAvgTime(TimeContent content, int row_index, int col_index, bool bAppendUnit, bool includeBlindRows, bool autoFilter)
        {
            Ensure.IsNotNull(content, nameof(content));
            Ensure.IsNonNegative(row_index, nameof(row_index));
            Ensure.IsNonNegative(col_index, nameof(col_index));


            var averageMatrices = autoFilter
                ? content.AvgTimes.Value.AutoFiltered.Matrix
                : content.AvgTimes.Value.Unfiltered.Matrix;

            IMatrix avgMatrix = includeBlindRows ? averageMatrices.Full : averageMatrices.Regular;

            Ensure.IsLessThan(row_index, nameof(row_index), avgMatrix.RowCount, "avgMatrix.RowCount");
            Ensure.IsLessThan(col_index, nameof(col_index), avgMatrix.ColumnCount, "avgMatrix.ColumnCount");

            var stdDevMatrices = autoFilter
                ? content.StdDeviations.Value.AutoFiltered.Matrix
                : content.StdDeviations.Value.Unfiltered.Matrix;

            IMatrix stdMatrix = includeBlindRows ? stdDevMatrices.Full : stdDevMatrices.Regular;

            Ensure.IsLessThan(row_index, nameof(row_index), stdMatrix.RowCount, "stdMatrix.RowCount");
            Ensure.IsLessThan(col_index, nameof(col_index), stdMatrix.ColumnCount, "stdMatrix.ColumnCount");

            // Use tighter grasp.
            if (col_index != row_index)
            {
                if (bAppendUnit)
                {
                    if (avgMatrix[row_index, col_index] == 0)
                    {
                        return $"{avgMatrix[row_index, col_index]:F0}±{0}%";
                    }
                    else
                    {
                        return $"{avgMatrix[row_index, col_index]:F0}±{GetRelativeComponent(content, row_index, col_index, includeBlindRows, autoFilter):F0}%";
                    }
                }
                else
                {
                    if (avgMatrix[row_index, col_index] == 0)
                    {
                        return $"{avgMatrix[row_index, col_index]:F0}±{0}";
                    }
                    else
                    {
                        return $"{avgMatrix[row_index, col_index]:F0}±{GetRelativeComponent(content, row_index, col_index, includeBlindRows, autoFilter):F0}";
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Formats a regularized time rounded to whole µs. For example, 512.7 gives "513µs".
        /// Diagonal cells are empty.
        /// </summary>
        public static string ToRegTime(TimeContent content, int row_index, int col_index, bool bAppendUnit, bool includeBlindRows)
        {
            Ensure.IsNotNull(content, nameof(content));
            Ensure.IsNonNegative(row_index, nameof(row_index));
            Ensure.IsNonNegative(col_index, nameof(col_index));

            IMatrix regMatrix = includeBlindRows ?
                content.RegularizedTimes.Value.Full
                : content.RegularizedTimes.Value.Regular;

            Ensure.IsLessThan(row_index, nameof(row_index), regMatrix.RowCount, "regMatrix.RowCount");
            Ensure.IsLessThan(col_index, nameof(col_index), regMatrix.ColumnCount, "regMatrix.ColumnCount");

            // Use tighter grasp.
            if (col_index != row_index)
            {
                if (bAppendUnit)
                {
                    return $"{regMatrix[row_index, col_index]:F0}µs";
                }
                else
                {
                    return $"{regMatrix[row_index, col_index]:F0}";
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Shared by both deviation display buttons. Switching between them raises this handler for
        /// the button losing the check and for the one gaining it, so the display is refreshed
        /// twice.
        /// </summary>
        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            UpdateDataDisplayed();
        }

        /// <summary>
        /// Draws row header text centred and without the default row glyph. ColumnIndex -1 selects
        /// the header column, and RowIndex &gt; -1 leaves the top-left corner cell to default
        /// painting.
        /// </summary>
        private void SymmTimeTable_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.ColumnIndex == -1 && e.RowIndex > -1)
            {
                e.PaintBackground(e.CellBounds, true);

                // Draw row string.
                string rowHeaderValue = this.SymmTime_Table.Rows[e.RowIndex].HeaderCell.Value?.ToString() ?? string.Empty;

                // Setting Handled stops the grid from painting the default header content over
                // this text.
                e.Graphics.DrawString(rowHeaderValue, e.CellStyle.Font, Brushes.Black, e.CellBounds, SymmTableCellFormat);
                e.Handled = true;
            }
        }

        /// <summary>
        /// The Checked test makes only the button that became checked act, because CheckedChanged
        /// also fires on the button being unchecked. Regularized times have neither deviation nor
        /// filter, so those controls are disabled.
        /// </summary>
        private void RegTimeButton_Checked(object sender, EventArgs e)
        {
            if (RegTime_RadioButton.Checked)
            {
                this.StdDeviation_Label.Enabled = false;
                this.StdDevAbsoluteValues_RadioButton.Enabled = false;
                this.StdDevRelativeValues_RadioButton.Enabled = false;
                this.AvgTimeFiltering_ComboBox.Enabled = false;
                UpdateDataDisplayed();
            }
        }

        /// <summary>
        /// Re-enables the deviation and filter controls for average mode, again acting only on the
        /// newly checked button.
        /// </summary>
        private void AvgTimeButton_Checked(object sender, EventArgs e)
        {
            if (AvgTime_RadioButton.Checked)
            {
                this.StdDeviation_Label.Enabled = true;
                this.StdDevAbsoluteValues_RadioButton.Enabled = true;
                this.StdDevRelativeValues_RadioButton.Enabled = true;
                this.AvgTimeFiltering_ComboBox.Enabled = true;
                UpdateDataDisplayed();
            }
        }

        private void AvgTimeFiltering_ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.UpdateDataDisplayed();
        }

        /// <summary>
        /// Copies the matrix as tab-separated text and confirms with a message box. An empty grid
        /// gives empty text, and then nothing is copied and no message is shown. Any exception, for
        /// example from the clipboard, ends the handler without a message.
        /// </summary>
        private void CopyToClipboard_Button_Click(object sender, EventArgs e)
        {
            try
            {
                string text = ConvertSymmTableToTSV();
                if (string.IsNullOrEmpty(text))
                {
                    return;
                }

                Clipboard.SetText(text);

                MessageBox.Show(this.FindForm(), copyMatrixEntry.Text, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Produces one tab-separated line per grid row, without headers. Only the leading digits
        /// of each cell are kept, so "400±3%" becomes "400", and diagonal cells stay empty fields.
        /// </summary>
        private string ConvertSymmTableToTSV()
        {
            if (this.SymmTime_Table.RowCount == 0 || this.SymmTime_Table.ColumnCount == 0)
            {
                return string.Empty;
            }

            var sb = new StringBuilder();

            for (int r = 0; r < this.SymmTime_Table.RowCount; r++)
            {
                DataGridViewRow row = this.SymmTime_Table.Rows[r];

                for (int c = 0; c < this.SymmTime_Table.ColumnCount; c++)
                {
                    if (c != 0)
                    {
                        sb.Append('\t');
                    }
                    string cellString = (string)row.Cells[c].Value;
                    if (!string.IsNullOrEmpty(cellString))
                    {
                        AddIntegerFromStringStart(cellString);
                    }
                }
                sb.AppendLine();
            }

            return sb.ToString();

            // Appends the characters before the first non-digit after trimming leading whitespace.
            // For example, "  512µs" appends "512".
            void AddIntegerFromStringStart(string str)
            {
                str = str.TrimStart();
                int idx = 0;
                for (int i = 0; i < str.Length; i++)
                {
                    if (!char.IsDigit(str, i))
                    {
                        idx = i;
                        break;
                    }
                }
                sb.Append(str, 0, idx);
            }
        }

        /// <summary>
        /// Detaches from the content's six change events and from the translator before disposing
        /// child components, so neither can call back into a disposed control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (content != null)
                {
                    content.AvgTimes.Changed -= content_Changed;
                    content.StdDeviations.Changed -= content_Changed;
                    content.SymmDifferences.Changed -= content_Changed;
                    content.RegularizedTimes.Changed -= content_Changed;
                    content.SensorLayout.Changed -= content_Changed;
                    content.ProjectOptions.Changed -= content_Changed;
                    content = null;
                }
                TeardownTranslation();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region General

        /// <summary>
        /// Creates the child controls, nests them in the layout panels, sets their initial texts,
        /// sizes and grid styles, and attaches the event handlers used above.
        /// </summary>
        private void InitializeComponent()
        {
            var dataGridViewCellStyle1 = new DataGridViewCellStyle();
            var dataGridViewCellStyle2 = new DataGridViewCellStyle();
            var dataGridViewCellStyle3 = new DataGridViewCellStyle();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(GeneralTimeContentEditor));
            this.TimeCorrection_Label = new Label();
            this.TimeCorrectionValue_Label = new Label();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.TableLayoutPanel = new TableLayoutPanel();
            this.SymmTime_Table = new CustomDataGridView();
            this.SymmDifferences_Table = new DataGridView();
            this.SymmDiffColumn = new DataGridViewTextBoxColumn();
            this.flowLayoutPanel = new FlowLayoutPanel();
            this.CopyToClipboard_Button = new Button();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.RegTime_RadioButton = new RadioButton();
            this.AvgTime_RadioButton = new RadioButton();
            this.StdDeviation_Label = new Label();
            this.StdDevAbsoluteValues_RadioButton = new RadioButton();
            this.StdDevRelativeValues_RadioButton = new RadioButton();
            this.AvgTimeFiltering_ComboBox = new ComboBox();
            this.IncludeBlindSensors_CheckBox = new CheckBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.TableLayoutPanel.SuspendLayout();
            ((ISupportInitialize)(this.SymmTime_Table)).BeginInit();
            ((ISupportInitialize)(this.SymmDifferences_Table)).BeginInit();
            this.flowLayoutPanel.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // TimeCorrection_Label
            // 
            this.TimeCorrection_Label.Anchor = AnchorStyles.Right;
            this.TimeCorrection_Label.AutoSize = true;
            this.TimeCorrection_Label.Location = new Point(8, 0);
            this.TimeCorrection_Label.Margin = new Padding(0);
            this.TimeCorrection_Label.Name = "TimeCorrection_Label";
            this.TimeCorrection_Label.Size = new Size(83, 13);
            this.TimeCorrection_Label.TabIndex = 8;
            this.TimeCorrection_Label.Text = "Time correction:";
            // 
            // TimeCorrectionValue_Label
            // 
            this.TimeCorrectionValue_Label.Anchor = AnchorStyles.Right;
            this.TimeCorrectionValue_Label.AutoSize = true;
            this.TimeCorrectionValue_Label.Location = new Point(91, 0);
            this.TimeCorrectionValue_Label.Margin = new Padding(0, 0, 3, 0);
            this.TimeCorrectionValue_Label.Name = "TimeCorrectionValue_Label";
            this.TimeCorrectionValue_Label.Size = new Size(10, 13);
            this.TimeCorrectionValue_Label.TabIndex = 9;
            this.TimeCorrectionValue_Label.Text = "-";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.TimeCorrection_Label, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.TimeCorrectionValue_Label, 1, 0);
            this.tableLayoutPanel1.Location = new Point(793, 5);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new Size(104, 13);
            this.tableLayoutPanel1.TabIndex = 17;
            // 
            // TableLayoutPanel
            // 
            this.TableLayoutPanel.AutoSize = true;
            this.TableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.TableLayoutPanel.ColumnCount = 2;
            this.TableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.TableLayoutPanel.Controls.Add(this.flowLayoutPanel, 0, 0);
            this.TableLayoutPanel.Controls.Add(this.SymmTime_Table, 0, 1);
            this.TableLayoutPanel.Controls.Add(this.SymmDifferences_Table, 1, 1);
            this.TableLayoutPanel.Controls.Add(this.tableLayoutPanel1, 1, 0);
            this.TableLayoutPanel.Dock = DockStyle.Fill;
            this.TableLayoutPanel.GrowStyle = TableLayoutPanelGrowStyle.FixedSize;
            this.TableLayoutPanel.Location = new Point(0, 0);
            this.TableLayoutPanel.Name = "TableLayoutPanel";
            this.TableLayoutPanel.RowCount = 2;
            this.TableLayoutPanel.RowStyles.Add(new RowStyle());
            this.TableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.TableLayoutPanel.Size = new Size(900, 204);
            this.TableLayoutPanel.TabIndex = 18;
            // 
            // SymmTime_Table
            // 
            this.SymmTime_Table.AllowUserToAddRows = false;
            this.SymmTime_Table.AllowUserToDeleteRows = false;
            this.SymmTime_Table.AllowUserToResizeColumns = false;
            this.SymmTime_Table.AllowUserToResizeRows = false;
            this.SymmTime_Table.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            this.SymmTime_Table.BackgroundColor = SystemColors.Window;
            this.SymmTime_Table.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.SymmTime_Table.Dock = DockStyle.Fill;
            this.SymmTime_Table.Location = new Point(3, 26);
            this.SymmTime_Table.Name = "SymmTime_Table";
            this.SymmTime_Table.ReadOnly = true;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            dataGridViewCellStyle1.ForeColor = SystemColors.WindowText;
            dataGridViewCellStyle1.Format = "N0";
            dataGridViewCellStyle1.NullValue = null;
            dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.False;
            this.SymmTime_Table.RowHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.SymmTime_Table.RowHeadersWidth = 32;
            this.SymmTime_Table.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.SymmTime_Table.RowsDefaultCellStyle = dataGridViewCellStyle2;
            this.SymmTime_Table.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.SymmTime_Table.ShowEditingIcon = false;
            this.SymmTime_Table.Size = new Size(784, 175);
            this.SymmTime_Table.TabIndex = 8;
            this.SymmTime_Table.CellPainting += this.SymmTimeTable_CellPainting;
            // 
            // SymmDifferences_Table
            // 
            this.SymmDifferences_Table.AllowUserToAddRows = false;
            this.SymmDifferences_Table.AllowUserToDeleteRows = false;
            this.SymmDifferences_Table.AllowUserToResizeColumns = false;
            this.SymmDifferences_Table.AllowUserToResizeRows = false;
            this.SymmDifferences_Table.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.SymmDifferences_Table.BackgroundColor = SystemColors.Window;
            this.SymmDifferences_Table.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.SymmDifferences_Table.Columns.AddRange(new DataGridViewColumn[] {
            this.SymmDiffColumn});
            this.SymmDifferences_Table.Dock = DockStyle.Fill;
            this.SymmDifferences_Table.Location = new Point(793, 26);
            this.SymmDifferences_Table.MultiSelect = false;
            this.SymmDifferences_Table.Name = "SymmDifferences_Table";
            this.SymmDifferences_Table.ReadOnly = true;
            this.SymmDifferences_Table.RowHeadersVisible = false;
            this.SymmDifferences_Table.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.SymmDifferences_Table.RowsDefaultCellStyle = dataGridViewCellStyle3;
            this.SymmDifferences_Table.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.SymmDifferences_Table.Size = new Size(104, 175);
            this.SymmDifferences_Table.TabIndex = 9;
            // 
            // SymmDiffColumn
            // 
            this.SymmDiffColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.SymmDiffColumn.HeaderText = "Symm. Diff.";
            this.SymmDiffColumn.Name = "SymmDiffColumn";
            this.SymmDiffColumn.ReadOnly = true;
            // 
            // flowLayoutPanel
            // 
            this.flowLayoutPanel.Anchor = AnchorStyles.Left;
            this.flowLayoutPanel.AutoSize = true;
            this.flowLayoutPanel.Controls.Add(this.CopyToClipboard_Button);
            this.flowLayoutPanel.Controls.Add(this.tableLayoutPanel2);
            this.flowLayoutPanel.Controls.Add(this.StdDeviation_Label);
            this.flowLayoutPanel.Controls.Add(this.StdDevAbsoluteValues_RadioButton);
            this.flowLayoutPanel.Controls.Add(this.StdDevRelativeValues_RadioButton);
            this.flowLayoutPanel.Controls.Add(this.AvgTimeFiltering_ComboBox);
            this.flowLayoutPanel.Controls.Add(this.IncludeBlindSensors_CheckBox);
            this.flowLayoutPanel.Location = new Point(0, 0);
            this.flowLayoutPanel.Margin = new Padding(0);
            this.flowLayoutPanel.Name = "flowLayoutPanel";
            this.flowLayoutPanel.Size = new Size(790, 23);
            this.flowLayoutPanel.TabIndex = 21;
            // 
            // CopyToClipboard_Button
            // 
            this.CopyToClipboard_Button.Anchor = AnchorStyles.Left;
            this.CopyToClipboard_Button.FlatAppearance.BorderSize = 0;
            this.CopyToClipboard_Button.Image = (Image)resources.GetObject("CopyToClipboard_Button.Image");
            this.CopyToClipboard_Button.Location = new Point(0, 0);
            this.CopyToClipboard_Button.Margin = new Padding(0, 0, 3, 0);
            this.CopyToClipboard_Button.Name = "CopyToClipboard_Button";
            this.CopyToClipboard_Button.Size = new Size(23, 23);
            this.CopyToClipboard_Button.TabIndex = 18;
            this.CopyToClipboard_Button.UseVisualStyleBackColor = true;
            this.CopyToClipboard_Button.Click += this.CopyToClipboard_Button_Click;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel2.Controls.Add(this.RegTime_RadioButton, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.AvgTime_RadioButton, 1, 0);
            this.tableLayoutPanel2.Dock = DockStyle.Fill;
            this.tableLayoutPanel2.Location = new Point(26, 0);
            this.tableLayoutPanel2.Margin = new Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel2.Size = new Size(204, 23);
            this.tableLayoutPanel2.TabIndex = 19;
            // 
            // RegTime_RadioButton
            // 
            this.RegTime_RadioButton.Appearance = Appearance.Button;
            this.RegTime_RadioButton.AutoSize = true;
            this.RegTime_RadioButton.Dock = DockStyle.Top;
            this.RegTime_RadioButton.Location = new Point(0, 0);
            this.RegTime_RadioButton.Margin = new Padding(0, 0, 3, 0);
            this.RegTime_RadioButton.Name = "RegTime_RadioButton";
            this.RegTime_RadioButton.Size = new Size(99, 23);
            this.RegTime_RadioButton.TabIndex = 1;
            this.RegTime_RadioButton.TabStop = true;
            this.RegTime_RadioButton.Text = "Regularized Time";
            this.RegTime_RadioButton.TextAlign = ContentAlignment.MiddleCenter;
            this.RegTime_RadioButton.UseVisualStyleBackColor = true;
            this.RegTime_RadioButton.CheckedChanged += this.RegTimeButton_Checked;
            // 
            // AvgTime_RadioButton
            // 
            this.AvgTime_RadioButton.Appearance = Appearance.Button;
            this.AvgTime_RadioButton.AutoSize = true;
            this.AvgTime_RadioButton.Dock = DockStyle.Top;
            this.AvgTime_RadioButton.Location = new Point(102, 0);
            this.AvgTime_RadioButton.Margin = new Padding(0, 0, 3, 0);
            this.AvgTime_RadioButton.Name = "AvgTime_RadioButton";
            this.AvgTime_RadioButton.Size = new Size(99, 23);
            this.AvgTime_RadioButton.TabIndex = 0;
            this.AvgTime_RadioButton.TabStop = true;
            this.AvgTime_RadioButton.Text = "Average Time";
            this.AvgTime_RadioButton.TextAlign = ContentAlignment.MiddleCenter;
            this.AvgTime_RadioButton.UseVisualStyleBackColor = true;
            this.AvgTime_RadioButton.CheckedChanged += this.AvgTimeButton_Checked;
            // 
            // StdDeviation_Label
            // 
            this.StdDeviation_Label.Anchor = AnchorStyles.Left;
            this.StdDeviation_Label.AutoSize = true;
            this.StdDeviation_Label.Location = new Point(230, 5);
            this.StdDeviation_Label.Margin = new Padding(0, 0, 3, 0);
            this.StdDeviation_Label.Name = "StdDeviation_Label";
            this.StdDeviation_Label.Size = new Size(55, 13);
            this.StdDeviation_Label.TabIndex = 20;
            this.StdDeviation_Label.Text = "Std. Dev.:";
            // 
            // StdDevAbsoluteValues_RadioButton
            // 
            this.StdDevAbsoluteValues_RadioButton.Anchor = AnchorStyles.Left;
            this.StdDevAbsoluteValues_RadioButton.AutoSize = true;
            this.StdDevAbsoluteValues_RadioButton.Location = new Point(291, 3);
            this.StdDevAbsoluteValues_RadioButton.Margin = new Padding(3, 0, 3, 0);
            this.StdDevAbsoluteValues_RadioButton.Name = "StdDevAbsoluteValues_RadioButton";
            this.StdDevAbsoluteValues_RadioButton.Size = new Size(114, 17);
            this.StdDevAbsoluteValues_RadioButton.TabIndex = 21;
            this.StdDevAbsoluteValues_RadioButton.Text = "Absolut values (µs)";
            this.StdDevAbsoluteValues_RadioButton.UseVisualStyleBackColor = true;
            this.StdDevAbsoluteValues_RadioButton.CheckedChanged += this.RadioButton_CheckedChanged;
            // 
            // StdDevRelativeValues_RadioButton
            // 
            this.StdDevRelativeValues_RadioButton.Anchor = AnchorStyles.Left;
            this.StdDevRelativeValues_RadioButton.AutoSize = true;
            this.StdDevRelativeValues_RadioButton.Checked = true;
            this.StdDevRelativeValues_RadioButton.Location = new Point(411, 3);
            this.StdDevRelativeValues_RadioButton.Margin = new Padding(3, 0, 3, 0);
            this.StdDevRelativeValues_RadioButton.Name = "StdDevRelativeValues_RadioButton";
            this.StdDevRelativeValues_RadioButton.Size = new Size(115, 17);
            this.StdDevRelativeValues_RadioButton.TabIndex = 22;
            this.StdDevRelativeValues_RadioButton.TabStop = true;
            this.StdDevRelativeValues_RadioButton.Text = "Relative values (%)";
            this.StdDevRelativeValues_RadioButton.UseVisualStyleBackColor = true;
            this.StdDevRelativeValues_RadioButton.CheckedChanged += this.RadioButton_CheckedChanged;
            // 
            // AvgTimeFiltering_ComboBox
            // 
            this.AvgTimeFiltering_ComboBox.Anchor = AnchorStyles.Left;
            this.AvgTimeFiltering_ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.AvgTimeFiltering_ComboBox.FormattingEnabled = true;
            this.AvgTimeFiltering_ComboBox.Location = new Point(532, 1);
            this.AvgTimeFiltering_ComboBox.Margin = new Padding(3, 0, 3, 0);
            this.AvgTimeFiltering_ComboBox.Name = "AvgTimeFiltering_ComboBox";
            this.AvgTimeFiltering_ComboBox.Size = new Size(121, 21);
            this.AvgTimeFiltering_ComboBox.TabIndex = 23;
            this.AvgTimeFiltering_ComboBox.SelectedIndexChanged += this.AvgTimeFiltering_ComboBox_SelectedIndexChanged;
            // 
            // IncludeBlindSensors_CheckBox
            // 
            this.IncludeBlindSensors_CheckBox.Anchor = AnchorStyles.Left;
            this.IncludeBlindSensors_CheckBox.AutoSize = true;
            this.IncludeBlindSensors_CheckBox.Checked = true;
            this.IncludeBlindSensors_CheckBox.CheckState = CheckState.Checked;
            this.IncludeBlindSensors_CheckBox.Location = new Point(662, 2);
            this.IncludeBlindSensors_CheckBox.Margin = new Padding(6, 0, 3, 0);
            this.IncludeBlindSensors_CheckBox.Name = "IncludeBlindSensors_CheckBox";
            this.IncludeBlindSensors_CheckBox.Padding = new Padding(0, 2, 0, 0);
            this.IncludeBlindSensors_CheckBox.Size = new Size(125, 19);
            this.IncludeBlindSensors_CheckBox.TabIndex = 24;
            this.IncludeBlindSensors_CheckBox.Text = "Include blind sensors";
            this.IncludeBlindSensors_CheckBox.UseVisualStyleBackColor = true;
            this.IncludeBlindSensors_CheckBox.CheckedChanged += this.IncludeBlindSensors_CheckBox_CheckedChanged;
            // 
            // GeneralTimeContentEditor
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.TableLayoutPanel);
            this.Name = "GeneralTimeContentEditor";
            this.Size = new Size(900, 204);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.TableLayoutPanel.ResumeLayout(false);
            this.TableLayoutPanel.PerformLayout();
            ((ISupportInitialize)(this.SymmTime_Table)).EndInit();
            ((ISupportInitialize)(this.SymmDifferences_Table)).EndInit();
            this.flowLayoutPanel.ResumeLayout(false);
            this.flowLayoutPanel.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
