/*
 * Lets the user edit one layer's sensor layout and plane height. The current layout is held in
 * sensorPositions and is swapped for the result of ReplaceWith or Clone whenever it changes.
 * Scheme and sensor count edits go through ChangeLayout. Grid edits pass CellValidating and then
 * UpdateRawDataValue, and caliper readings reuse UpdateRawDataValue. Each of these raises
 * SensorPositionsChanged only when the layout really differs. The updating counter is raised
 * around every write the code makes to the controls, so the change handlers ignore those writes.
 * SetSensorPositions is how the host pushes a layout in without an event coming back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.F3DModel;
using Zennorio.Model;
using Zennorio.Model.Units;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;
using Zennorio.Sound;
using Zennorio.View.Gui;
using Zennorio.WinForms.Utils;
using LayoutValue = Zennorio.Model.OuterExtSensorPositions.LayoutValue<double>;
using ProjectOptions = Zennorio.F3DModel.ProjectOptions;

namespace Zennorio.Gui
{
	/// <summary>
	/// The control of the spatial editor of one layer: plane height, position scheme, sensor count
	/// and the raw layout values (typed, or read from the Bluetooth caliper into the selected row),
	/// the sensor distances and the 2D/3D view of the layer. Every edit builds a new
	/// OuterExtSensorPositions and raises SensorPositionsChanged or PlaneHeightChanged.
	/// </summary>
	internal class OuterExtSpatialContentEditor : UserControl, IActivateable
	{
		/// <summary>
		/// Used only to fetch the application settings and registry that the caliper needs in
		/// SetupTranslation.
		/// </summary>
		private readonly IRegistry registry;
		private readonly IUnitsService unitsService;
		private ProjectOptions projectOptions;
		/// <summary>
		/// Null until SetSensorPositions supplies a layout or ChangeLayout builds one;
		/// UpdateRawDataValue and the caliper do nothing while it is null.
		/// </summary>
		private OuterExtSensorPositions sensorPositions;
		/// <summary>
		/// A counter rather than a flag, so a guarded section entered inside another one does not
		/// end the outer guard when it leaves.
		/// </summary>
		private int updating;
		private EntryGroup entries;

		private readonly TableLayoutPanel settingsTable;
		private readonly Label planeHeight_Label;
		private readonly ZennorioNumericUpDown planeHeight_NumericUpDown;
		private readonly Label scheme_Label;
		private readonly ComboBox scheme_ComboBox;
		private readonly Label sensorCount_Label;
		private readonly ZennorioNumericUpDown sensorCount_NumericUpDown;
		private readonly Button convertToIrregular_Button;
		private readonly Button exportImage_Button;
		private readonly BTCaliper caliper;
		private readonly DataGridView rawData_Grid;
		private readonly SensorDistancesDisplay sensorDistancesDisplay;
		private readonly SplitContainer splitter;

		public OuterExtSpatialContentEditor(IRegistry registry, IUnitsService unitsService, ProjectOptions projectOptions)
		{
			this.registry = registry ?? throw new ArgumentNullException(nameof(registry));
			this.unitsService = unitsService;
			this.projectOptions = projectOptions;

			planeHeight_Label = new Label { Name = "planeHeight_Label", Text = "Plane height (cm):", AutoSize = true, Anchor = AnchorStyles.Left };
			planeHeight_NumericUpDown = new ZennorioNumericUpDown { Minimum = -10000m, Maximum = 100000m, MaxDecimalPlaces = 1, Width = 80 };
			scheme_Label = new Label { Name = "scheme_Label", Text = "Position scheme:", AutoSize = true, Anchor = AnchorStyles.Left };
			scheme_ComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 110 };
			// The items are the enum values themselves, so SetSensorPositions can select
			// positions.Scheme directly and ChangeLayout can cast SelectedItem back.
			scheme_ComboBox.Items.AddRange(new object[] { OuterExtPositionScheme.Circle, OuterExtPositionScheme.Ellipse, OuterExtPositionScheme.Irregular, OuterExtPositionScheme.Irregular3 });
			sensorCount_Label = new Label { Name = "sensorCount_Label", Text = "Sensors:", AutoSize = true, Anchor = AnchorStyles.Left };
			sensorCount_NumericUpDown = new ZennorioNumericUpDown { Minimum = OuterExtSensorPositions.MinSensorCount, Maximum = OuterExtSensorPositions.MaxSensorCount, MaxDecimalPlaces = 0, Width = 60 };
			convertToIrregular_Button = new Button { Name = "convertToIrregular_Button", Text = "Convert to irregular", AutoSize = true };
			// Starts disabled until the host sets ExportImageEnabled.
			exportImage_Button = new Button { Name = "exportImage_Button", Text = "Export image", AutoSize = true, Enabled = false };
			caliper = new BTCaliper { Dock = DockStyle.Fill, Reader = new BtCaliperReader() };

			settingsTable = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2 };
			settingsTable.Controls.Add(planeHeight_Label, 0, 0);
			settingsTable.Controls.Add(planeHeight_NumericUpDown, 1, 0);
			settingsTable.Controls.Add(scheme_Label, 0, 1);
			settingsTable.Controls.Add(scheme_ComboBox, 1, 1);
			settingsTable.Controls.Add(sensorCount_Label, 0, 2);
			settingsTable.Controls.Add(sensorCount_NumericUpDown, 1, 2);
			settingsTable.Controls.Add(convertToIrregular_Button, 0, 3);
			settingsTable.Controls.Add(exportImage_Button, 1, 3);
			settingsTable.Controls.Add(caliper, 0, 4);
			settingsTable.SetColumnSpan(caliper, 2);

			// Single full-row selection keeps exactly one CurrentCell row, which is the row the
			// caliper writes into.
			rawData_Grid = new DataGridView
			{
				Dock = DockStyle.Fill,
				AllowUserToAddRows = false,
				AllowUserToDeleteRows = false,
				AllowUserToResizeRows = false,
				RowHeadersVisible = false,
				SelectionMode = DataGridViewSelectionMode.FullRowSelect,
				MultiSelect = false,
				AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
			};
			// Column 0 shows the name and stays read-only; column 1 (index 1) is the value column
			// that every handler below reads.
			rawData_Grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "RawDataName", HeaderText = "Distance", ReadOnly = true });
			rawData_Grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "RawDataValue", HeaderText = "Value (cm)" });
			sensorDistancesDisplay = new SensorDistancesDisplay { Dock = DockStyle.Bottom, Height = 80, UnitService = unitsService };

			Renderer = new StageTimerRenderPanel { Dock = DockStyle.Fill };

			// Panel1 keeps its 260 px width when the control is resized, so all extra space goes
			// to the renderer.
			splitter = new SplitContainer { Size = new Size(800, 600), Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel1, SplitterDistance = 260 };
			// The Fill grid is added before the Top table and the Bottom display, so those two
			// claim their edges first and the grid fills what is left.
			splitter.Panel1.Controls.Add(rawData_Grid);
			splitter.Panel1.Controls.Add(sensorDistancesDisplay);
			splitter.Panel1.Controls.Add(settingsTable);
			splitter.Panel2.Controls.Add(Renderer);
			Controls.Add(splitter);

			// Reports only user edits that hold a valid number; writes through PlaneHeightInCM run
			// with updating raised and stay silent.
			planeHeight_NumericUpDown.ValueChanged += (s, o, n) =>
			{
				if (updating == 0 && n.ValidNumber.HasValue)
					PlaneHeightChanged?.Invoke(this, EventArgs.Empty);
			};
			scheme_ComboBox.SelectedIndexChanged += (s, e) => ChangeLayout();
			// An invalid or empty count does not rebuild the layout, so partial typing keeps the
			// old positions.
			sensorCount_NumericUpDown.ValueChanged += (s, o, n) => { if (n.ValidNumber.HasValue) ChangeLayout(); };
			rawData_Grid.CellValidating += RawData_Grid_CellValidating;
			// Reads column 1 of the edited row; UpdateRawDataValue returns early when the value is
			// unchanged, so leaving a cell without editing it raises nothing.
			rawData_Grid.CellEndEdit += (s, e) => UpdateRawDataValue(e.RowIndex, rawData_Grid.Rows[e.RowIndex].Cells[1].Value);
			convertToIrregular_Button.Click += (s, e) => ConvertToIrregularSchemaRequest?.Invoke(this, EventArgs.Empty);
			exportImage_Button.Click += (s, e) => ExportImageClick?.Invoke(this, EventArgs.Empty);
			// Readings are handled through TryBeginInvokeIfRequired in Caliper_DataRead before the
			// grid is touched.
			caliper.DataRead += Caliper_DataRead;
		}

		public void SetupTranslation(ITranslator translator)
		{
			entries = new EntryGroup(translator.GetCatalog("OutExtSpatialContentEditor"));
			entries.Add(new ControlEntry(planeHeight_Label));
			entries.Add(new ControlEntry(scheme_Label));
			entries.Add(new ControlEntry(sensorCount_Label));
			entries.Add(new ControlEntry(convertToIrregular_Button));
			entries.Add(new ControlEntry(exportImage_Button));
			// Gives the caliper its own translation, plus the application settings fetched from
			// the registry.
			caliper.SetupTranslation(translator, registry.GetOne<IApplicationSettings>(), registry);
		}

		#region Properties and events used by the content editor

		public StageTimerRenderPanel Renderer { get; }

		public ISoundService SoundService { get; set; }

		public ProjectOptions ProjectOptions => projectOptions;

		public event EventHandler PlaneHeightChanged;
		public event EventHandler SensorPositionsChanged;
		public event EventHandler ExportImageClick;
		public event EventHandler ConvertToIrregularSchemaRequest;

		public double PlaneHeightInCM
		{
			// An empty box reads as 0 cm rather than null.
			get { return (double)(planeHeight_NumericUpDown.Value ?? 0m); }
			set
			{
				// Rounding to one decimal matches MaxDecimalPlaces, so 123.46 is shown as 123.5.
				updating++;
				try { planeHeight_NumericUpDown.Value = (decimal)Math.Round(value, 1); }
				finally { updating--; }
			}
		}

		public bool PlaneHeightReadOnly
		{
			get { return planeHeight_NumericUpDown.IsTextBoxReadOnly; }
			set { planeHeight_NumericUpDown.IsTextBoxReadOnly = value; }
		}

		public OuterExtSensorPositions SensorPositions => sensorPositions;

		public bool SensorPositionsReadOnly
		{
			get { return rawData_Grid.ReadOnly; }
			set
			{
				rawData_Grid.ReadOnly = value;
				// Column 0 is marked read-only again after the grid-wide flag is written, so names
				// stay uneditable when the grid becomes editable.
				rawData_Grid.Columns[0].ReadOnly = true;
				// Read-only mode also locks the scheme, count and convert controls; the caliper
				// handler checks rawData_Grid.ReadOnly as well.
				scheme_ComboBox.Enabled = sensorCount_NumericUpDown.Enabled = convertToIrregular_Button.Enabled = !value;
			}
		}

		public IList<LayoutValue> SensorDistances
		{
			get { return sensorDistancesDisplay.Distances; }
			set { sensorDistancesDisplay.Distances = value; }
		}

		public bool ExportImageEnabled
		{
			get { return exportImage_Button.Enabled; }
			set { exportImage_Button.Enabled = value; }
		}

		/// <summary>
		/// Takes the layout without raising SensorPositionsChanged; a null layout clears the scheme
		/// selection and the count box.
		/// </summary>
		public void SetSensorPositions(OuterExtSensorPositions positions, ProjectOptions options)
		{
			sensorPositions = positions;
			projectOptions = options;
			// Keeps the combo and count writes from reaching ChangeLayout, which would otherwise
			// rebuild the layout just received.
			updating++;
			try
			{
				scheme_ComboBox.SelectedItem = positions?.Scheme;
				sensorCount_NumericUpDown.Value = positions?.RegularSensorCount;
			}
			finally { updating--; }
			// Called after the guard is lowered, but it raises its own guard while it refills the
			// grid.
			EnsureRawDataTableShowsLatestData();
		}

		/// <summary>
		/// Fills the raw data table from SensorPositions again, keeping the selected row.
		/// </summary>
		public void EnsureRawDataTableShowsLatestData()
		{
			// The row is remembered before the grid is cleared; with no current cell it falls back
			// to row 0.
			int selected = rawData_Grid.CurrentCell?.RowIndex ?? 0;
			updating++;
			try
			{
				rawData_Grid.Rows.Clear();
				if (sensorPositions != null)
				{
					foreach (var lv in sensorPositions.RawData)
						rawData_Grid.Rows.Add(lv.Text, lv.Value);
				}
				// When the new table is shorter, for example row 7 was selected and only 5 rows
				// remain, no row is selected.
				if (selected >= 0 && selected < rawData_Grid.Rows.Count)
					rawData_Grid.CurrentCell = rawData_Grid.Rows[selected].Cells[1];
			}
			finally { updating--; }
		}

		public void StopCaliper()
		{
			caliper.Stop();
		}

		#endregion

		#region Editing

		private void ChangeLayout()
		{
			// Ignores programmatic writes, a missing scheme and an empty count box.
			if (updating != 0 || !(scheme_ComboBox.SelectedItem is OuterExtPositionScheme) || !sensorCount_NumericUpDown.Value.HasValue)
				return;
			var scheme = (OuterExtPositionScheme)scheme_ComboBox.SelectedItem;
			int count = (int)sensorCount_NumericUpDown.Value.Value;
			// The blind-sensor setting carries over from the old layout, and is false when there
			// is none.
			bool blind = sensorPositions?.HasBlindSensors ?? false;
			// Picking the scheme and count already in use does nothing, so existing values are not
			// reset.
			if (sensorPositions != null && sensorPositions.Scheme == scheme && sensorPositions.RegularSensorCount == count)
				return;

			// Values of the old layout are kept where the new layout has the same position.
			var raw = new double[OuterExtSensorPositions.RawDataCount(scheme, count, blind)];
			// Values are copied by index only when the scheme stays the same, up to the shorter of
			// the two lengths. Going from 8 to 10 sensors on the same scheme keeps the first
			// values and leaves the rest at 0; a scheme change starts from all zeros.
			if (sensorPositions != null && sensorPositions.Scheme == scheme)
			{
				for (int i = 0; i < raw.Length && i < sensorPositions.RawData.Count; i++)
					raw[i] = sensorPositions.RawData[i].Value;
			}
			sensorPositions = OuterExtSensorPositions.ReplaceWith(sensorPositions, scheme, count, raw, blind);
			// The grid is refilled before the event is raised, so handlers see the table match
			// SensorPositions.
			EnsureRawDataTableShowsLatestData();
			SensorPositionsChanged?.Invoke(this, EventArgs.Empty);
		}

		private void RawData_Grid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			// Only the value column is checked. Text that does not parse in the current culture,
			// an empty cell, or a negative number such as "-1" sets e.Cancel, which keeps the cell
			// in edit mode and plays the error sound.
			if (updating != 0 || e.ColumnIndex != 1)
				return;
			double d;
			if (!double.TryParse(Convert.ToString(e.FormattedValue), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out d) || d < 0)
			{
				e.Cancel = true;
				SoundService?.QueueForAsyncPlay(SoundService["error"]);
			}
		}

		private void UpdateRawDataValue(int rowIndex, object cellValue)
		{
			if (updating != 0 || sensorPositions == null)
				return;
			double d;
			// Parses with the current culture, which is the same culture the caliper handler uses
			// to format its reading.
			if (!double.TryParse(Convert.ToString(cellValue), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out d))
				return;
			var raw = sensorPositions.RawData;
			// Out-of-range rows and unchanged values end here without an event.
			if (rowIndex < 0 || rowIndex >= raw.Count || raw[rowIndex].Value == d)
				return;
			// Clone maps every raw value to itself except the one at rowIndex, which gets d.
			sensorPositions = sensorPositions.Clone(lv => raw.IndexOf(lv) == rowIndex ? d : lv.Value);
			SensorPositionsChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// A caliper reading (mm) goes into the selected row in cm, and the next row is selected.
		/// </summary>
		private void Caliper_DataRead(BtCaliperReader.CaliperMeasurement measurement)
		{
			// The body runs through TryBeginInvokeIfRequired, and it only runs while a layout
			// exists, the grid is editable and a row is selected.
			this.TryBeginInvokeIfRequired(() =>
			{
				if (sensorPositions == null || rawData_Grid.ReadOnly || rawData_Grid.CurrentCell == null)
					return;
				int row = rawData_Grid.CurrentCell.RowIndex;
				// Millimetres to centimetres: a reading of 123 mm becomes 12.3.
				double cm = measurement.LengthMM / 10.0;
				UpdateRawDataValue(row, cm.ToString(System.Globalization.CultureInfo.CurrentCulture));
				// UpdateRawDataValue changes only the model, so the grid is refilled to show the
				// new value.
				EnsureRawDataTableShowsLatestData();
				// Moves to the next row so that readings can be taken one after another; on the
				// last row the selection stays put.
				if (row + 1 < rawData_Grid.Rows.Count)
					rawData_Grid.CurrentCell = rawData_Grid.Rows[row + 1].Cells[1];
				SoundService?.QueueForAsyncPlay(SoundService["ding"]);
			});
		}

		#endregion

		#region IActivateable

		private bool is_active;

		public bool IsActive
		{
			get { return is_active; }
			set
			{
				if (value)
					Activate();
				else
					Deactivate();
			}
		}

		public void Activate()
		{
			if (is_active)
				return;
			is_active = true;
			IsActiveChanged?.Invoke(this, EventArgs.Empty);
		}

		public void Deactivate()
		{
			if (!is_active)
				return;
			is_active = false;
			// Deactivating stops the caliper; activating does not start it again.
			caliper.Stop();
			IsActiveChanged?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler IsActiveChanged;

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				entries?.Clear();
				// Releases the caliper's reader, which was created in the constructor.
				caliper.ReleaseReader();
			}
			base.Dispose(disposing);
		}
	}
}
