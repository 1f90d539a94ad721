/*
 * Edits a 32-channel mapping in a grid against a working copy of a stored mixer.
 * SetInitialMappings copies the stored mixer and fills the grid. Cell edits are checked in
 * CellValidating and written into the copy in CellValueChanged, which then queues a redraw.
 * ApplyChanges writes the copy back, while DiscardChanges and the Reset button rebuild the grid
 * from a fresh or reset copy. HasPendingChanges and ApplyChanges need SetInitialMappings first,
 * because the stored mixer starts as null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.OldCommon.Translation;
using Zennorio.SerialPort.BrabeLor;

namespace Zennorio.TimeRowReaders {
	public partial class TimeRowReaderChannelMixerControl : UserControl, ITranslatable {
		private EntryGroup tr_group;
		private ChannelMixer newChannelMixer = new ChannelMixer();
		private TimeRowReaderChannelMixer oldChannelMixer;

		/// <summary>
		/// A counter rather than a flag, so nested suppression (Reset_Button_Click calling
		/// PopulateDataGridView) stays on until the outermost caller decrements it back to 0.
		/// </summary>
		private int ignoreEvents = 0;

		public TimeRowReaderChannelMixerControl() {
			InitializeComponent();
		}

		public void SetupTranslation(ITranslator translator) {
			Ensure.IsNotNull(translator, "translator");

			tr_group = new EntryGroup(translator.GetCatalog("TimeRowReaderChannelMixerEditor"));

			tr_group.Add(new ControlEntry(ChannelMixerHelp_Label));
			tr_group.Add(new DataGridViewColumnEntry(ChannelColumn));

			// The button caption is built here with an arrow prefix instead of going through the
			// entry group.
			Reset_Button.Text = "▲   " + translator.GetCatalog("TimeRowReaderChannelMixerEditor").GetTextWithFallback("Reset_Button", translator.Language);
		}

		public void TeardownTranslation() {
			if (tr_group != null) {
				tr_group.Clear();
				tr_group = null;
			}
		}

		public void SetInitialMappings(TimeRowReaderChannelMixer oldSchoolChannelMixer) {
			ignoreEvents++;
			oldChannelMixer = oldSchoolChannelMixer ?? throw new ArgumentNullException("oldSchoolChannelMixer");
			newChannelMixer = oldChannelMixer.CreateCopy();
			PopulateDataGridView();
			ignoreEvents--;
		}

		[System.ComponentModel.Browsable(false)]
		public bool HasPendingChanges {
			get {
				// Any single differing channel, compared position by position, counts as a pending
				// change.
				int[] oldValues = oldChannelMixer.CreateCopy().GetAllMappings();
				int[] newValues = newChannelMixer.GetAllMappings();
				return !oldValues.SequenceEqual(newValues);
			}
		}

		public void ApplyChanges() {
			oldChannelMixer.SetMappingsTo(newChannelMixer);
		}

		/// <summary>
		/// Resets the pending copy to the stored mappings and redraws the grid from it.
		/// </summary>
		public void DiscardChanges() {
			// Without stored mappings the grid is redrawn from whatever working copy already
			// exists.
			if (oldChannelMixer != null) newChannelMixer = oldChannelMixer.CreateCopy();
			PopulateDataGridView();
		}

		private void PopulateDataGridView() {
			DataGridViewCellStyle normal = this.ChannelMixer_Grid.DefaultCellStyle;

			DataGridViewCellStyle mismatch = new DataGridViewCellStyle(normal);
			// Cell colour precedence below is disabled first, then mismatch, then normal.
			mismatch.BackColor = mismatch.SelectionBackColor = System.Drawing.Color.LightSkyBlue;

			DataGridViewCellStyle disabled = new DataGridViewCellStyle(normal);
			disabled.BackColor = disabled.SelectionBackColor = System.Drawing.Color.LightGray;

			ignoreEvents++;
			ChannelMixer_Grid.SuspendLayout();
			// The focused row is remembered so that, after the rows are rebuilt, the same row gets
			// focus back.
			int currentRowIndex = (this.ChannelMixer_Grid.CurrentCell?.RowIndex) ?? -1;
			bool rowsCleared = true;
			try {
				ChannelMixer_Grid.Rows.Clear();
			} catch (InvalidOperationException) {
				// Since there's weird stuff in the Designer for this DataGridView, apparently this can
				// throw an InvalidOperationException.
				rowsCleared = false;
			}
			if (rowsCleared) {
				ChannelMixer_Grid.Rows.Add(32);
				ChannelMixer_Grid.CurrentCell = null;
				for (int i = 0; i < 32; i++) {
					// Row i shows channel i+1, and the Tag keeps that number for the change
					// handler. For example, row 4 is labelled "5 →", and if channel 5 maps to 7
					// the cell turns light blue.
					int displayedChannel = i + 1;
					int mappedChannel = newChannelMixer.GetMapping(displayedChannel);
					bool isMismatch = displayedChannel != mappedChannel;
					string rowLabelText = string.Format(CultureInfo.InvariantCulture, "{0} →", displayedChannel);
					string mappedChannelStr = mappedChannel.ToString(CultureInfo.InvariantCulture);

					DataGridViewRow currRow = ChannelMixer_Grid.Rows[i];
					DataGridViewCell cell = currRow.Cells[0];

					currRow.HeaderCell.Value = rowLabelText;

					cell.ValueType = typeof(string);
					cell.Value = mappedChannelStr;

					currRow.Tag = displayedChannel;

					if (newChannelMixer.IsDisabled(displayedChannel)) {
						cell.Style = disabled;
					} else if (isMismatch) {
						cell.Style = mismatch;
					} else {
						cell.Style = normal;
					}
				}
				try {
					if (currentRowIndex != -1) {
						DataGridViewCell cell = ChannelMixer_Grid.Rows[currentRowIndex].Cells[0];
						if (ChannelMixer_Grid.CurrentCell != cell) {
							ChannelMixer_Grid.CurrentCell = cell;
						}
						// Reopening the editor lets the user keep typing in the same row after
						// each redraw.
						ChannelMixer_Grid.BeginEdit(false);
					} else {
						ChannelMixer_Grid.ClearSelection();
						ChannelMixer_Grid.CurrentCell = null;
					}
				} catch (InvalidOperationException) { }
			}
			ChannelMixer_Grid.ResumeLayout();
			ignoreEvents--;
		}

		private void ChannelMixer_Grid_CellValueChanged(object sender, DataGridViewCellEventArgs e) {
			if (this.IsDisposed || !this.IsHandleCreated) return;
			if (ChannelMixer_Grid?.Rows == null || e == null) return;
			if (ignoreEvents != 0) return;
			// Every guard above returns quietly, so late or malformed events after disposal or
			// during a rebuild leave the mapping unchanged.
			if (e.RowIndex < 0 || ChannelMixer_Grid.Rows.Count <= e.RowIndex) return;
			if (newChannelMixer == null) throw new InvalidOperationException("newChannelMixer is null!");

			DataGridViewRow row = ChannelMixer_Grid.Rows[e.RowIndex];
			if (row?.Cells == null || row.Cells.Count == 0 || row.Cells[0]?.Value == null || row.Tag == null) return;

			int ch = (int)row.Tag;
			bool success = int.TryParse(row.Cells[0].Value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int val_i);
			if (!success) return;
			// The value is clamped to 0..32 even though validation already rejects anything
			// outside it. For example, 40 would become 32 and -3 would become 0.
			val_i = Math.Min(32, Math.Max(0, val_i));

			// The redraw waits until the grid has committed the edit and moved to the next cell:
			// rebuilding the rows in here pulls the cells from under that move.
			ignoreEvents++;
			newChannelMixer.SetMapping(ch, val_i);

			BeginInvoke((Action)PopulateDataGridView);
			ignoreEvents--;
		}

		private void ChannelMixerGrid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e) {
			if (ignoreEvents != 0) return;
			e.Cancel = false;

			int? val_i = null;
			// FormattedValue may arrive as an int or a string. Any other type, or text that is not
			// an integer, leaves the value null and cancels the edit, which keeps focus in the
			// cell. For example, "12" passes, while "33" or "abc" is rejected.
			if (e.FormattedValue is int val_j) {
				val_i = val_j;
			} else if (e.FormattedValue is string str) {
				bool success = int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out int val_k);
				if (success) {
					val_i = val_k;
				}
			}

			if (val_i == null || val_i < 0 || val_i > 32) {
				e.Cancel = true;
			}
		}

		private void Reset_Button_Click(object sender, EventArgs e) {
			// Suppression covers the reset and redraw so that the rebuilt cells do not feed back
			// into the working copy.
			ignoreEvents++;
			newChannelMixer.Reset();
			PopulateDataGridView();
			ignoreEvents--;
			// After a reset, the nearest SerialPortTimeRowReaderConfig ancestor is told to hide
			// the mixer. Nothing is called if the control is hosted elsewhere.
			FindParent<SerialPortTimeRowReaderConfig>()?.ToggleChannelMixer(false);
		}

		/// <summary>
		/// Walks up the Parent chain and returns the nearest ancestor of type T, or null once the
		/// top is reached.
		/// </summary>
		private T FindParent<T>() where T : Control {
			var parent = Parent;
			while (true) {
				if (parent == null) return null;
				if (parent is T t) return t;
				parent = parent.Parent;
			}
		}
	}
}
