/*
 * Shows a reader device's connection state and a list of time rows with one column per regular
 * sensor, and lets the user record rows in normal or blind mode. It neither opens devices nor
 * stores rows. The owner handles its events (start, stop, configure, remove rows, blind hit index
 * changes) and pushes state back through the ReaderState_* methods, AddOrReplaceRow, RemoveRow and
 * SetGoodRowCount. SetRegularSensorCount must run before rows are added or counts are set, because
 * it builds the sensor columns and sizes the per-sensor count lists. Good-row counts per sensor
 * drive the header badges, decide whether blind recording is allowed, and choose which blind
 * sensor auto-advance selects next.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Model;
using static Zennorio.Model.TimeRows;
using Zennorio.OldCommon.Translation;
using Zennorio.Sound;
using Zennorio.TimeRowReaders;
using System.Linq;

namespace Zennorio.Gui
{
	internal class RowBasedTimeContentEditor : UserControl, IActivateable
	{
		/// <summary>
		/// Stored in each ListViewItem's Tag. It pairs the row with a flag that tells whether the
		/// item currently holds the blind-indicator sub-item at position 1. When it does, sensor
		/// values start at sub-item 2 instead of 1.
		/// </summary>
		private class RowData
		{
			internal RowData(Row row, bool hasBlindRowIndicatorColumn)
			{
				Row = row ?? throw new ArgumentNullException(nameof(row));
				HasBlindRowIndicatorColumn = hasBlindRowIndicatorColumn;
			}

			internal Row Row { get; }
			/// <summary>
			/// Settable because UpdateBlindRowIndicator flips it whenever it inserts or removes the
			/// indicator sub-item.
			/// </summary>
			internal bool HasBlindRowIndicatorColumn { get; set; }
		}

		#region Translation

		/// <summary>
		/// Created in SetupTranslation and cleared on dispose. The Get...Title/Message methods read
		/// its catalog, so they fail with a NullReferenceException before SetupTranslation or after
		/// disposal.
		/// </summary>
		private EntryGroup entries;
		private ITranslator translator;
		private ISoundService soundService;

		/// <summary>
		/// Each entry's TextChanged is wired to UpdateDeviceStateLabel, so a language change
		/// rewrites the state label for the current reader_state.
		/// </summary>
		private NotifierEntry device_inactive_entry;
		private NotifierEntry device_activating_entry;
		private NotifierEntry device_active_entry;
		private NotifierEntry btRadioOffEntry;

		#endregion

		#region Ready-you-state

		/// <summary>
		/// Records what ReaderState_Label currently shows. The setters use it to skip repeated
		/// updates, and UpdateDeviceStateLabel uses it to rebuild the text. None is the default
		/// until the constructor calls ReaderState_Inactive.
		/// </summary>
		private enum ReaderState
		{
			None,
			Inactive,
			Activating,
			Active,
			ReadError,
			BtRadioOff
		}

		#endregion

		#region Reader-related

		/// <summary>
		/// Sent with the configure, start and stop events so the owner can tell which UI action or
		/// state change raised the request.
		/// </summary>
		internal enum EventSource
		{
			StartButton,
			StopButton,
			WrenchButton,
			TabChange,
			EnabledChange
		}
		
		private bool read_only;
		private ReaderState reader_state;
		/// <summary>
		/// Kept so UpdateDeviceStateLabel can rebuild the activating or active text after a
		/// translation change; emptied when the state becomes Inactive.
		/// </summary>
		private string connection_name;
		private TimeRowReaderChannelMixer channelMixer;
		#endregion
		
		#region Row-list-related

		/// <summary>
		/// Used only by the owner-drawn column headers. They are derived from RowList's font and
		/// colour and rebuilt when either changes.
		/// </summary>
		private Brush row_list_text_brush;
		private Font row_list_text_font;
		private Font row_list_counter_font;
		
		#endregion

		#region Active
		
		private bool is_active;
		
		#endregion

		/// <summary>
		/// Order matters. InitializeComponent creates every control used below, and
		/// SetupTextEntries must run before ReaderState_Inactive reads device_inactive_entry. Since
		/// reader_state starts as None, ReaderState_Inactive passes its guard and writes the label.
		/// ReadOnly = true changes read_only from false, so the setter runs and disables the reader
		/// and row-tool controls. ChannelMixer = null hides the mixer warning.
		/// </summary>
		public RowBasedTimeContentEditor()
		{
			InitializeComponent();

			// The keys "Green" and "Red" are the ImageKey values UpdateRowItemState assigns to
			// good and bad rows.
			RowState_Icons.Images.Add("Green", EmbeddedResource.AsImage(System.Reflection.Assembly.GetExecutingAssembly(), "Zennorio.Images.Green.bmp"));
			RowState_Icons.Images.Add("Red", EmbeddedResource.AsImage(System.Reflection.Assembly.GetExecutingAssembly(), "Zennorio.Images.Red.bmp"));

			RowList.ShowItemToolTips = true;
			SetupRowListDrawingObjects();

			SetupTextEntries();

			ReaderState_Inactive();
			ReadOnly = true;
			ChannelMixer = null;
		}

		/// <summary>
		/// Builds the four state-label entries with their catalog keys and default texts. They are
		/// added to the translation group only later, in SetupTranslation.
		/// </summary>
		private void SetupTextEntries()
		{
			device_activating_entry = new NotifierEntry("DeviceActivating_Label", "Opening device ({0})");
			device_activating_entry.TextChanged += UpdateDeviceStateLabel;
			device_active_entry = new NotifierEntry("DeviceActive_Label", "Reading device ({0})");
			device_active_entry.TextChanged += UpdateDeviceStateLabel;
			device_inactive_entry = new NotifierEntry("DeviceInactive_Label", "Device inactive");
			device_inactive_entry.TextChanged += UpdateDeviceStateLabel;
			btRadioOffEntry = new NotifierEntry("BluetoothRadioOff_Label", "Please turn on Bluetooth");
			btRadioOffEntry.TextChanged += UpdateDeviceStateLabel;
		}

		/// <summary>
		/// Must run before anything that uses entries, translator or soundService: the remove-row
		/// message getters, tooltips for rows with errors, the channel mixer warning and
		/// blind-sensor sounds. The local AddToolTip gives an image-only button a ToolTipHelper
		/// through its Tag and registers that helper's ToolTipCaption for translation under
		/// "&lt;ButtonName&gt;_ToolTip".
		/// </summary>
		public void SetupTranslation(ITranslator t, ISoundService service)
		{
			void AddToolTip(Button button)
			{
				var helper = new ProjectPanel.ToolTipHelper
				{
					Control = button,
					ToolTip = toolTip
				};
				button.Tag = helper;
				entries.Add(new PropertyEntry(helper, button.Name + "_ToolTip", "ToolTipCaption"));
			}

			translator = t ?? throw new ArgumentNullException(nameof(t));
			entries = new EntryGroup(translator.GetCatalog("RowBasedTimeContentEditor"));
			entries.Add(new ControlEntry(ReaderBox));
			entries.Add(new ControlEntry(RowBox));
			entries.Add(new ControlEntry(StartReaderButton));
			entries.Add(new ControlEntry(StopReaderButton));
			entries.Add(new ControlEntry(RestartBluetoothButton));
			entries.Add(new ControlEntry(RemoveBadRowsButton));
			entries.Add(new ControlEntry(RemoveSelectedRowsButton));
			entries.Add(new ControlEntry(RemoveAllRowsButton));

			entries.Add(new ControlEntry(RecordNormalRadioButton));
			entries.Add(new ControlEntry(RecordBlindRadioButton));

			AddToolTip(OverwriteBlindHitIndex_Button);
			AddToolTip(RemoveBlindHitIndex_Button);

			entries.Add(new ControlEntry(AutoAdvance_CheckBox));

			entries.Add(device_activating_entry);
			entries.Add(device_active_entry);
			entries.Add(device_inactive_entry);
			entries.Add(btRadioOffEntry);

			// soundService is assigned last, so a null service throws only after the translation
			// entries have already been filled.
			soundService = service ?? throw new ArgumentNullException(nameof(service));
		}

		private void TeardownTranslations()
		{
			// Does nothing when SetupTranslation never ran or teardown has already happened.
			if (entries != null)
			{
				entries.Clear();
				entries = null;
			}
		}

		#region Strings for external usage

		/// <summary>
		/// Both RemoveSelectedRows title getters read the same catalog key.
		/// </summary>
		internal string GetRemoveSelectedRowsTitle() { return entries.Catalog.GetText("RemoveSelectedRows_Title"); }
		internal string GetRemoveSelectedRowsMessage() { return entries.Catalog.GetText("RemoveSelectedRows_Message"); }

		internal string GetRemoveSelectedRowsNoneSelectedTitle() { return entries.Catalog.GetText("RemoveSelectedRows_Title"); }
		internal string GetRemoveSelectedRowsNoneSelectedMessage() { return entries.Catalog.GetText("RemoveSelectedRows_NoneSelected_Message"); }

		internal string GetRemoveAllRowsTitle() { return entries.Catalog.GetText("RemoveAllRows_Title"); }
		internal string GetRemoveAllRowsMessage() { return entries.Catalog.GetText("RemoveAllRows_Message"); }

		#endregion
		
		#region Device Reader

		/// <summary>
		/// Only a real change does anything. Turning read-only on first raises RequestReaderStop
		/// with EnabledChange and then disables the wrench, Start and the row tools. Stop is
		/// disabled in both directions, so after leaving read-only only Start and the wrench are
		/// usable until SetStartStopConfigButtons is called.
		/// </summary>
		public bool ReadOnly
		{
			get { return read_only; }
			set
			{
				if (read_only != value)
				{
					read_only = value;
					if (read_only)
					{
						// This may happen if the project is loaded while a reader is open.
						OnRequestReaderStop(EventSource.EnabledChange);
					}
					ReaderConfigButton.Enabled = !read_only;
					StartReaderButton.Enabled = !read_only;
					StopReaderButton.Enabled = false;
					RowTools_TableLayoutPanel.Enabled = !read_only;
				}
			}
		}
		
		/// <summary>
		/// Raised only by the wrench button, always with EventSource.WrenchButton.
		/// </summary>
		public event EventHandler<EventSource> ReaderConfigure;
		void ReaderConfigButton_Clicked(object sender, EventArgs e)
		{
			ReaderConfigure?.Invoke(this, EventSource.WrenchButton);
		}

		public event EventHandler<EventSource> RequestReaderStart;
		private void OnRequestReaderStart(EventSource eventSource)
		{
			RequestReaderStart?.Invoke(this, eventSource);
		}

		public event EventHandler<EventSource> RequestReaderStop;
		private void OnRequestReaderStop(EventSource eventSource)
		{
			RequestReaderStop?.Invoke(this, eventSource);
		}

		public event EventHandler RestartBluetoothButtonClicked;

		/// <summary>
		/// Start and Stop always get opposite states. The wrench is enabled here regardless of
		/// ReadOnly.
		/// </summary>
		public void SetStartStopConfigButtons(bool canStart)
		{
			ReaderConfigButton.Enabled = true;
			StartReaderButton.Enabled = canStart;
			StopReaderButton.Enabled = !canStart;
		}

		/// <summary>
		/// Ignored while already Activating, even when the connection name differs, so the first
		/// name stays. The label is the entry's text, a space and the name.
		/// </summary>
		public void ReaderState_Activating(string sConnectionName)
		{
			if (reader_state != ReaderState.Activating)
			{
				connection_name = sConnectionName;
				ReaderState_Label.Text = device_activating_entry.Text + " " + sConnectionName;
				ReaderState_Label.Status = StatusLabel.StatusOption.Warning;
				reader_state = ReaderState.Activating;
			}
		}
		
		/// <summary>
		/// Has no guard, so it always rewrites the label, using text from CsvTranslations instead
		/// of an entry. It records the state as Activating. As a result, a translation change later
		/// shows the activating text, and a following ReaderState_Activating call is skipped by its
		/// guard.
		/// </summary>
		public void ReaderState_Disconnecting(string sConnectionName)
		{
			connection_name = sConnectionName;
			var label1 = CsvTranslations.Get("RowBasedTimeContentEditor", "DeviceDisconnecting_Label");
			ReaderState_Label.Text = label1 + " " + sConnectionName;
			ReaderState_Label.Status = StatusLabel.StatusOption.Warning;
			reader_state = ReaderState.Activating;
		}

		public void ReaderState_Active(string sConnectionName)
		{
			if (reader_state != ReaderState.Active)
			{
				connection_name = sConnectionName;
				ReaderState_Label.Text = device_active_entry.Text + " " + sConnectionName;
				ReaderState_Label.Status = StatusLabel.StatusOption.OK;
				reader_state = ReaderState.Active;
			}
		}

		public void ReaderState_Inactive()
		{
			if (reader_state != ReaderState.Inactive)
			{
				connection_name = string.Empty;
				ReaderState_Label.Text = device_inactive_entry.Text;
				ReaderState_Label.Status = StatusLabel.StatusOption.Disabled;
				reader_state = ReaderState.Inactive;
			}
		}

		/// <summary>
		/// Uses a fixed English text. UpdateDeviceStateLabel has no ReadError case, so a language
		/// change leaves this label as it is.
		/// </summary>
		public void ReaderState_Error()
		{
			if (reader_state != ReaderState.ReadError)
			{
				ReaderState_Label.Text = "Read error";
				ReaderState_Label.Status = StatusLabel.StatusOption.Error;
				reader_state = ReaderState.ReadError;
			}
		}

		public void ReaderState_BtRadioOff()
		{
			if (reader_state != ReaderState.BtRadioOff)
			{
				ReaderState_Label.Text = btRadioOffEntry.Text;
				ReaderState_Label.Status = StatusLabel.StatusOption.Error;
				reader_state = ReaderState.BtRadioOff;
			}
		}

		/// <summary>
		/// Runs whenever any state entry's translation changes. It rewrites only the label text for
		/// the current state and leaves Status unchanged.
		/// </summary>
		private void UpdateDeviceStateLabel(object sender, EventArgs e)
		{
			switch (reader_state)
			{
				case ReaderState.None:
					ReaderState_Label.Text = string.Empty;
					break;
				case ReaderState.Inactive:
					ReaderState_Label.Text = device_inactive_entry.Text;
					break;
				case ReaderState.Activating:
					ReaderState_Label.Text = device_activating_entry.Text + " " + connection_name;
					break;
				case ReaderState.Active:
					ReaderState_Label.Text = device_active_entry.Text + " " + connection_name;
					break;
				case ReaderState.BtRadioOff:
					ReaderState_Label.Text = btRadioOffEntry.Text;
					break;
			}
		}


		private void StartReaderButton_Click(object sender, EventArgs e)
		{
			OnRequestReaderStart(EventSource.StartButton);
		}

		private void StopReaderButton_Click(object sender, EventArgs e)
		{
			OnRequestReaderStop(EventSource.StopButton);
		}

		private void RestartBluetoothButton_Click(object sender, EventArgs e)
		{
			// The button hides itself before notifying. The owner can show it again through
			// SetRestartBluetoothButtonVisibility_CallFromUI, which does not marshal and so must
			// be called on the UI thread.
			RestartBluetoothButton.Visible = false;
			RestartBluetoothButtonClicked?.Invoke(this, EventArgs.Empty);
		}

		public void SetRestartBluetoothButtonVisibility_CallFromUI(bool visible)
		{
			RestartBluetoothButton.Visible = visible;
		}
		
		/// <summary>
		/// Value may be null.
		/// </summary>
		public TimeRowReaderChannelMixer ChannelMixer
		{
			get { return channelMixer; }
			// May be called from a worker thread. It stores the value and then runs the label
			// update on the UI thread with a blocking Invoke. After disposal it returns without
			// storing anything.
			set
			{
				if (IsDisposed)
					return;

				channelMixer = value;
				if (InvokeRequired)
					Invoke(new Action(UpdateChannelMixerWarning));
				else
					UpdateChannelMixerWarning();
			}
		}

		private void UpdateChannelMixerWarning()
		{
			// A null mixer counts as identity, so the warning appears only for a non-null,
			// non-identity mixer. The text is the translated caption from the SerialPortTimeReader
			// catalog, a colon, a line break and the string form of a copy of the mixer. It needs
			// translator, so an active mixer before SetupTranslation throws.
			var mixerActive = !(ChannelMixer?.IsIdentity ?? true);
			if (mixerActive)
			{
				var caption = translator.GetCatalog("SerialPortTimeReader").GetTextWithFallback("ChannelMixer_Box", translator.Language);
				ChannelMixerWarning_Label.Text = string.Format("{0}:{1}{2}", caption, Environment.NewLine, ChannelMixer.CreateCopy());
				ChannelMixerWarning_Label.Visible = true;
			}
			else
				ChannelMixerWarning_Label.Visible = false;
		}

		#endregion

		#region Regular/blind sensors

		public int RegularSensorCount { get; private set; }
		private bool HasBlindSensors { get; set; }

		/// <summary>
		/// Verify rejects a count that is odd or outside 6..32 before any state changes. Order
		/// matters here. RecreateTimeRowListView needs the new count and HasBlindSensors, and the
		/// count lists are reset to zeros before EnsureValidRecordingMode reads them. With all
		/// counts at zero, that check forces normal mode unless ValidRowCountLimit is 0 or less.
		/// </summary>
		public void SetRegularSensorCount(int regularSensorCount, bool hasBlindSensors)
		{
			Verify.IsGreaterThanOrEqualTo(regularSensorCount, nameof(regularSensorCount), 6, "MinSensorCount");
			Verify.IsLessThanOrEqualTo(regularSensorCount, nameof(regularSensorCount), 32, "MaxSensorCount");
			Verify.IsEven(regularSensorCount, nameof(regularSensorCount));

			RegularSensorCount = regularSensorCount;
			HasBlindSensors = hasBlindSensors;

			RecreateTimeRowListView();

			RecordNormalRadioButton.Visible = HasBlindSensors;
			RecordBlindRadioButton.Visible = HasBlindSensors;
			BlindSensorRecording_ComboBox.Visible = HasBlindSensors;
			OverwriteBlindHitIndex_Button.Visible = HasBlindSensors;
			RemoveBlindHitIndex_Button.Visible = HasBlindSensors;
			AutoAdvance_CheckBox.Visible = HasBlindSensors;

			// Both lists are indexed by sensor and hold one slot per regular sensor. Counts set
			// earlier are discarded and start again at zero.
			GoodRegularRowCounts = new List<int>(RegularSensorCount);
			GoodBlindRowCounts = new List<int>(RegularSensorCount);
			for (var i = 0; i != RegularSensorCount; ++i)
			{
				GoodRegularRowCounts.Add(0);
				GoodBlindRowCounts.Add(0);
			}

			EnsureValidRecordingMode();
			// The blind-only controls are enabled only while blind recording is selected, the same
			// rule RecordNormalRadioButton_CheckedChanged applies.
			BlindSensorRecording_ComboBox.Enabled = RecordBlindRadioButton.Checked;
			OverwriteBlindHitIndex_Button.Enabled = RecordBlindRadioButton.Checked;
			RemoveBlindHitIndex_Button.Enabled = RecordBlindRadioButton.Checked;
			AutoAdvance_CheckBox.Enabled = RecordBlindRadioButton.Checked;

			// The list of items in BlindSensorRecording_ComboBox should always correspond to the RegularSensorCount
			if (BlindSensorRecording_ComboBox.Items.Count != RegularSensorCount)
			{
				// resume: the amount of sensors has changed.
				BlindSensorRecording_ComboBox.SuspendLayout();

				// For 8 sensors with blind sensors the items become L1..L8 and L1 is selected.
				// That selection fires SelectedIndexChanged and with it
				// NextMeasurementBlindHitIndexChanged. Without blind sensors the list stays empty.
				BlindSensorRecording_ComboBox.Items.Clear();
				if (HasBlindSensors)
				{
					for (var i = 0; i < RegularSensorCount; i++)
						BlindSensorRecording_ComboBox.Items.Add("L" + (i + 1).ToString(CultureInfo.InvariantCulture));
					BlindSensorRecording_ComboBox.SelectedIndex = 0;
				}

				BlindSensorRecording_ComboBox.ResumeLayout();
			}
		}

		/// <summary>
		/// Forces normal mode when blind recording is not possible: there are no blind sensors, or
		/// some regular sensor has fewer than ValidRowCountLimit good rows. It never switches into
		/// blind mode. When blind is allowed, it leaves the current choice alone.
		/// </summary>
		private void EnsureValidRecordingMode()
		{
			var isInNormalMode = !HasBlindSensors || !AllRegularSensorsHaveRequiredGoodRowCounts();
			if (isInNormalMode)
			{
				InvokeIfRequired(() =>
				{
					RecordNormalRadioButton.Checked = true;
					// The above statement causes the blind hit index to be changed, but that is prevented inside RecordNormalRadioButton_CheckedChanged
					// when the data here is already ok. Therefore this call must be done by us every time we want to raise the change event:
					RaiseNextMeasurementBlindHitIndexChanged();
				});
			}
		}

		// The (regular) sensor count is initially a placeholder value until it receives value from magic key 6.
		// However, we cannot deduce the blind row presense here because we will read too much data (6 regular + 6 blind) until the magic key interpretation is complete that informs us.
		// The blind time rows must therefore be hidden until we get the magic key info, which completes reading the time row.
		private void RecreateTimeRowListView()
		{
			// Column layout is a 25-pixel icon column, an optional 30-pixel blind-indicator
			// column, and one right-aligned column per sensor titled 1..n. Sensor columns are 60
			// pixels wide with the indicator and 54 without. Existing items then gain or lose
			// their indicator sub-item to match.
			RowList.BeginUpdate();

			RowList.Columns.Clear();

			RowList.Columns.Add(string.Empty, 25);
			if (ShowBlindRowIndicator)
			{
				RowList.Columns.Add(new ColumnHeader
				{
					Text = string.Empty,
					TextAlign = HorizontalAlignment.Center,
					Width = 30
				});
			}
			var width = ShowBlindRowIndicator ? 60 : 54;
			for (var i = 0; i < RegularSensorCount; i++)
			{
				RowList.Columns.Add(new ColumnHeader
				{
					Text = (i + 1).ToString(CultureInfo.InvariantCulture),
					TextAlign = HorizontalAlignment.Right,
					Width = width
				});
			}

			for (var i = 0; i < RowList.Items.Count; i++)
				UpdateBlindRowIndicator(RowList.Items[i], ShowBlindRowIndicator);

			RowList.EndUpdate();
		}

		/// <summary>
		/// A linear scan of every item on each evaluation. ShowBlindRowIndicator reaches it only
		/// when HasBlindSensors is false.
		/// </summary>
		private bool HasBlindRows
		{
			get
			{
				for (int i = 0; i < RowList.Items.Count; ++i)
				{
					var item = RowList.Items[i];
					var tag = (RowData)item.Tag;
					if (tag.Row.IsBlindRow)
						return true;
				}

				return false;
			}
		}

		/// <summary>
		/// We show blind row indicators if at least one of the following is true:
		/// <list type="number">
		/// <item>can have blind rows because we have blind sensors.</item>
		/// <item>we already have blind rows in our list.</item>
		/// </list>
		/// </summary>
		private bool ShowBlindRowIndicator => HasBlindSensors || HasBlindRows;

		/// <summary>
		/// Lets the owner add many rows without repainting each time. Pair it with
		/// EndRowListUpdate.
		/// </summary>
		public void BeginRowListUpdate()
		{
			RowList.BeginUpdate();
		}

		public void EndRowListUpdate()
		{
			RowList.EndUpdate();
		}

		/// <summary>
		/// Comparing ShowBlindRowIndicator before and after the clear shows whether removing blind
		/// rows removed the need for the indicator column; only then are the columns rebuilt.
		/// Clearing also cancels any pending auto-advance sound. Only a user-initiated clear may
		/// fall back to normal recording.
		/// </summary>
		public void ClearRows(bool sourceIsUserAction)
		{
			playSoundOnAutoAdvance = false;
			var hasBlindRowIndicator = ShowBlindRowIndicator;
			RowList.Items.Clear();
			if (hasBlindRowIndicator != ShowBlindRowIndicator)
				RecreateTimeRowListView();

			if (sourceIsUserAction)
				OptionallyFallBackToNormalTimeRows();
		}

		/// <summary>
		/// Appends at the end; with add true, AddOrReplaceRow inserts at index Count.
		/// </summary>
		public void AddRow(RowState state, Row row, bool userAction)
		{
			AddOrReplaceRow(RowList.Items.Count, state, row, true, userAction);
		}

		/// <summary>
		/// With add true the item is inserted at index, and the sound flag records whether the user
		/// caused this add. Replacing clears that flag. The new item gets its indicator sub-item
		/// according to ShowBlindRowIndicator, which already counts the new row. Example: with no
		/// blind sensors and an empty list, adding a blind row turns the indicator on, so the
		/// columns are rebuilt. The new item already has its sub-item and is left as it is.
		/// </summary>
		public void AddOrReplaceRow(int index, RowState state, Row row, bool add, bool userAction)
		{
			var hasBlindRowIndicator = ShowBlindRowIndicator;
			var item = CreateRowItem(state, row);
			if (add)
			{
				playSoundOnAutoAdvance = userAction;
				RowList.Items.Insert(index, item);
			}
			else
			{
				playSoundOnAutoAdvance = false;
				RowList.Items[index] = item;
			}

			UpdateBlindRowIndicator(item, ShowBlindRowIndicator);

			if (hasBlindRowIndicator != ShowBlindRowIndicator)
				RecreateTimeRowListView();
		}

		public void RemoveRow(int index)
		{
			playSoundOnAutoAdvance = false;
			var hasBlindRowIndicator = ShowBlindRowIndicator;
			// Unlike ClearRows, a removal always runs the fallback check that can switch to normal
			// recording.
			RowList.Items.RemoveAt(index);
			if (hasBlindRowIndicator != ShowBlindRowIndicator)
				RecreateTimeRowListView();
			OptionallyFallBackToNormalTimeRows();
		}

		private void OptionallyFallBackToNormalTimeRows()
		{
			// Acts only in blind mode. Setting the normal button fires its CheckedChanged handler,
			// which disables the blind controls and raises NextMeasurementBlindHitIndexChanged
			// before the message box appears.
			if (RecordBlindRadioButton.Checked && !AllRegularSensorsHaveRequiredGoodRowCounts())
			{
				RecordNormalRadioButton.Checked = true;
				MessageBox.Show(FindForm(), CsvTranslations.Get("RowBasedTimeContentEditor", "RecordNormalFallbackMessage_Message"), CsvTranslations.Get("RowBasedTimeContentEditor", "RecordNormalFallbackMessage_Title"), MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// Set only by a user add and cleared by the first auto-advance that plays a sound. Clears,
		/// removes and replacements also reset it, so a sensor is announced only after the user's
		/// own new row.
		/// </summary>
		private bool playSoundOnAutoAdvance;

		public void UpdateRowState(int index, RowState state)
		{
			UpdateRowItemState(RowList.Items[index], state);
		}

		private IList<int> GoodRegularRowCounts { get; set; }
		private IList<int> GoodBlindRowCounts { get; set; }

		/// <summary>
		/// sensor indexes the list chosen by blind. Only user-sourced changes can trigger the
		/// normal-mode fallback and, for blind counts, auto-advance. A rising count passes -1 ("a
		/// row was added"); an equal or falling count passes the sensor itself. Example: L3 going
		/// 4→5 passes -1, and going 5→4 passes 2.
		/// </summary>
		public void SetGoodRowCount(int sensor, int newValue, bool blind, bool sourceIsUser)
		{
			IList<int> rowCounts = blind ? GoodBlindRowCounts : GoodRegularRowCounts;

			var oldValue = rowCounts[sensor];
			rowCounts[sensor] = newValue;

			if (sourceIsUser)
			{
				OptionallyFallBackToNormalTimeRows();

				if (blind)
				{
					var changeMeansAdding = newValue > oldValue;
					OptionallyAutoAdvanceToNextBlindSensor(changeMeansAdding ? -1 : sensor);
				}
			}
		}

		/// <summary>
		/// The number of good rows a sensor needs. HasValidRowCount compares with &gt;=, and the
		/// header badge turns red below it. At the default of 0, every sensor counts as complete.
		/// </summary>
		public int ValidRowCountLimit { get; set; }

		// call this method when UI tab language changes
		public void UpdateRowListHeaders()
		{
			// Repaints the owner-drawn headers. Their titles are sensor numbers, so nothing in
			// them needs translating.
			RowList.Refresh();
		}

		/// <summary>
		/// Sub-item 0 belongs to the icon column. Sensor values follow, with -2 shown as "NO" and
		/// other values as invariant integers. The item is padded until it has RegularSensorCount +
		/// 1 sub-items, e.g. 7 for 6 sensors; longer rows are not trimmed. The indicator sub-item
		/// is added afterwards by UpdateBlindRowIndicator.
		/// </summary>
		private ListViewItem CreateRowItem(RowState state, Row row)
		{
			var item = new ListViewItem();
			item.Text = "";
			item.SubItems.Clear();
			item.Tag = new RowData(row, false);
			item.UseItemStyleForSubItems = false;
			item.SubItems[0].Text = string.Empty;

			foreach (int value in row.Data)
			{
				var text = (value == -2 ? "NO" : value.ToString(CultureInfo.InvariantCulture));
				item.SubItems.Add(text);
			}

			while (item.SubItems.Count <= RegularSensorCount)
				item.SubItems.Add(string.Empty);

			// Colours are set while the item has no indicator sub-item. When one is inserted
			// later, the coloured sub-items shift with it and still line up with their sensors.
			UpdateRowItemState(item, state);

			return item;
		}

		/// <summary>
		/// Inserts or removes sub-item 1 only when the item's flag differs from the wanted state,
		/// so repeated calls change nothing. The text is "L" plus the one-based blind hit index, so
		/// index 2 shows "L3"; a row without a blind hit index gets an empty cell.
		/// </summary>
		private static void UpdateBlindRowIndicator(ListViewItem item, bool showBlindRowIndicator)
		{
			string ToBlindRowIndicator(int? blindSensorIndex)
			{
				return blindSensorIndex.HasValue ? ("L" + (blindSensorIndex.Value + 1).ToString(CultureInfo.InvariantCulture)) : string.Empty;
			}

			var tag = (RowData)item.Tag;
			if (tag.HasBlindRowIndicatorColumn != showBlindRowIndicator)
			{
				// Toggle BlindRowIndicatorColumn state
				if (showBlindRowIndicator)
				{
					item.SubItems.Insert(1, new ListViewItem.ListViewSubItem(item, ToBlindRowIndicator(tag.Row.BlindHitIndex)));
				}
				else
					item.SubItems.RemoveAt(1);
				tag.HasBlindRowIndicatorColumn = showBlindRowIndicator;
			}
		}

		/// <summary>
		/// Skips the icon sub-item and any indicator sub-item, so sensor 0 maps to sub-item 1 or 2.
		/// Sensors the state reports as errors get a light coral background. For a bad row the
		/// tooltip lists each error on its own line, formatted with the translator; for a good row
		/// it is cleared.
		/// </summary>
		private void UpdateRowItemState(ListViewItem item, RowState state)
		{
			item.ImageKey = state.IsOK ? "Green" : "Red";
			var tag = (RowData)item.Tag;
			var firstMeasurementSubitemIndex = 1 + (tag.HasBlindRowIndicatorColumn == true ? 1 : 0);
			for (int i = firstMeasurementSubitemIndex; i < item.SubItems.Count; ++i)
			{
				int sensor = i - firstMeasurementSubitemIndex;
				var isError = state.HasErrorIndex(sensor);
				item.SubItems[i].BackColor = isError ? Color.LightCoral : Color.Transparent;
			}
			
			item.ToolTipText = state.IsOK ? null : string.Join(Environment.NewLine, state.Errors.Select(e => e.ToString(translator, false)));
		}

		#endregion

		#region Row status drawing

		/// <summary>
		/// Nulls each object after disposing it. SetupRowListDrawingObjects only creates missing
		/// objects, so this must run first for a style change to take effect.
		/// </summary>
		private void DisposeRowListDrawingObjects()
		{
			if (row_list_text_brush != null)
			{
				row_list_text_brush.Dispose();
				row_list_text_brush = null;
			}
			if (row_list_text_font != null)
			{
				row_list_text_font.Dispose();
				row_list_text_font = null;
			}
			if (row_list_counter_font != null)
			{
				row_list_counter_font.Dispose();
				row_list_counter_font = null;
			}
		}

		private void SetupRowListDrawingObjects()
		{
			if (row_list_text_brush == null)
				row_list_text_brush = new SolidBrush(RowList.ForeColor);
			
			if (row_list_text_font == null)
				row_list_text_font = new Font(RowList.Font, RowList.Font.Style | FontStyle.Bold);

			// The badge counter font is one unit smaller than the list font, in bold generic
			// sans-serif.
			if (row_list_counter_font == null)
				row_list_counter_font = new Font(FontFamily.GenericSansSerif, RowList.Font.Size - 1, FontStyle.Bold);
		}

		/// <summary>
		/// Every column before the last RegularSensorCount ones uses default drawing. Each sensor
		/// header shows its number beside a badge with the good-row count, salmon on dark red below
		/// ValidRowCountLimit and yellow-green on olive at or above it. With blind sensors the
		/// header is split: the upper half holds the regular count and the lower half, labelled
		/// "L&lt;n&gt;", the blind count.
		/// </summary>
		private void RowList_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
		{
			var startOfSensorColumns = RowList.Columns.Count - RegularSensorCount;
			if (e.ColumnIndex < startOfSensorColumns)
			{
				// do not special-case index and blind indicator columns
				e.DrawDefault = true;
				return;
			}

			var sensorIndex = e.ColumnIndex - startOfSensorColumns;
			void DrawHeaderBox(string sensor, int count, Rectangle bounds, bool small)
			{
				var text = count.ToString();
				// The badge is 25 pixels wide and ends 4 pixels before the header's right edge.
				// The full-height variant insets 2 pixels at the top and trims 4 in total, so a
				// 20-pixel header gives a 14-pixel box from y+2 to y+16. The small variant used
				// for half headers has no inset.
				var baseRect = new Rectangle(bounds.Right - 25 - 4, bounds.Top + (small ? 0 : 2), 25, bounds.Height - 2 - (small ? 0 : 4));
				var sensorSize = e.Graphics.MeasureString(sensor, row_list_text_font);
				e.Graphics.DrawString(sensor, row_list_text_font, row_list_text_brush, baseRect.Left - sensorSize.Width - 2, bounds.Top + (bounds.Height - sensorSize.Height - (small ? 0 : 2)) / 2f);

				Brush overlayColor, foreColor;
				if (count < ValidRowCountLimit)
				{
					overlayColor = Brushes.LightSalmon;
					foreColor = Brushes.DarkRed;
				}
				else
				{
					overlayColor = Brushes.YellowGreen;
					foreColor = Brushes.DarkOliveGreen;
				}
				// Two overlapping fills, one a pixel narrower at each side and one a pixel shorter
				// at top and bottom, leave the four corner pixels empty for a rounded look.
				e.Graphics.FillRectangle(overlayColor, baseRect.Left + 1, baseRect.Top, baseRect.Width - 2, baseRect.Height);
				e.Graphics.FillRectangle(overlayColor, baseRect.Left, baseRect.Top + 1, baseRect.Width, baseRect.Height - 2);

				var originalClip = e.Graphics.Clip.Clone();
				e.Graphics.Clip.Intersect(baseRect);

				sensorSize = e.Graphics.MeasureString(text, row_list_counter_font);
				e.Graphics.DrawString(text, row_list_counter_font, foreColor, baseRect.Left + (baseRect.Width - sensorSize.Width) / 2f, baseRect.Top + (baseRect.Height - sensorSize.Height) / 2f - 1);
				e.Graphics.Clip = originalClip;
			}

			e.DrawBackground();

			var label = RowList.Columns[e.ColumnIndex].Text;
			if (HasBlindSensors)
			{
				var goodRegularRowCount = GoodRegularRowCounts[sensorIndex];
				var goodBlindRowCount = GoodBlindRowCounts[sensorIndex];

				// For a 24-pixel header each half is 12 pixels; an odd height gives the extra
				// pixel to the lower half.
				var upperHalf = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height / 2);
				var lowerHalf = new Rectangle(e.Bounds.X, upperHalf.Height, e.Bounds.Width, e.Bounds.Height - upperHalf.Height);
				DrawHeaderBox(label, goodRegularRowCount, upperHalf, true);
				DrawHeaderBox("L" + label, goodBlindRowCount, lowerHalf, true);
			}
			else
				DrawHeaderBox(label, GoodRegularRowCounts[sensorIndex], e.Bounds, false);
		}

		/// <summary>
		/// OwnerDraw is on only for the custom headers, so rows and cells use default drawing.
		/// </summary>
		private void RowList_DrawItem(object sender, DrawListViewItemEventArgs e)
		{
			e.DrawDefault = true;
		}

		private void RowList_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
		{
			e.DrawDefault = true;
		}
		
		/// <summary>
		/// Wired to both FontChanged and ForeColorChanged so the header brush and fonts follow the
		/// list's style.
		/// </summary>
		void RowList_StyleChanged(object sender, EventArgs e)
		{
			DisposeRowListDrawingObjects();
			SetupRowListDrawingObjects();
		}
		#endregion

		#region Row list & Remove options

		/// <summary>
		/// The list's own live collection, so it reflects the selection at the moment it is read.
		/// </summary>
		public System.Windows.Forms.ListView.SelectedIndexCollection SelectedRowIndices => RowList.SelectedIndices;

		/// <summary>
		/// These events subscribe directly to the inner controls, so handlers receive the list or
		/// button as sender, not this editor.
		/// </summary>
		public event EventHandler SelectedRowsChanged
		{
			add => RowList.SelectedIndexChanged += value;
			remove => RowList.SelectedIndexChanged -= value;
		}

		public event EventHandler RemoveAllRows
		{
			add => RemoveAllRowsButton.Click += value;
			remove => RemoveAllRowsButton.Click -= value;
		}

		public event EventHandler RemoveBadRows
		{
			add => RemoveBadRowsButton.Click += value;
			remove => RemoveBadRowsButton.Click -= value;
		}

		/// <summary>
		/// Raised by the button with its click arguments, and by Delete or Backspace in the list
		/// with empty arguments.
		/// </summary>
		public event EventHandler RemoveSelectedRows;

		private void RemoveSelectedRowsButton_Click(object sender, EventArgs e)
		{
			RemoveSelectedRows?.Invoke(sender, e);
		}

		private void RowList_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
			{
				RemoveSelectedRows?.Invoke(sender, EventArgs.Empty);
			}
		}

		public event EventHandler OverwriteSelectedRowBlindHitIndex;
		public event EventHandler RemoveSelectedRowBlindHitIndex;

		/// <summary>
		/// Raised only with blind sensors, blind mode on, at least one row selected and a sensor
		/// chosen in the combo box. The event carries no data; the target rows and sensor come from
		/// SelectedRowIndices and NextMeasurementBlindHitIndex.
		/// </summary>
		private void OverwriteBlindHitIndex_Button_Click(object sender, EventArgs e)
		{
			if (HasBlindSensors && RecordBlindRadioButton.Checked && SelectedRowIndices.Count > 0)
			{
				var blindIndex = BlindSensorRecording_ComboBox.SelectedIndex;
				if (blindIndex == -1)
					return;
				OverwriteSelectedRowBlindHitIndex?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Uses the same guard as overwriting, except that no sensor has to be chosen in the combo
		/// box.
		/// </summary>
		private void RemoveBlindHitIndex_Button_Click(object sender, EventArgs e)
		{
			if (HasBlindSensors && RecordBlindRadioButton.Checked && SelectedRowIndices.Count > 0)
			{
				RemoveSelectedRowBlindHitIndex?.Invoke(this, EventArgs.Empty);
			}
		}

		#endregion


		#region IActivateable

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

		public event EventHandler IsActiveChanged;

		/// <summary>
		/// Does nothing when already active. EnsureValidRecordingMode rechecks the counts each time
		/// the tab becomes active.
		/// </summary>
		public void Activate()
		{
			if (!is_active)
			{
				is_active = true;

				OnActiveChanged();

				// By convention, requesting reader to start and stop must be done *after* raising the active changed event because it must have
				// time for setup/teardown.
				OnRequestReaderStart(EventSource.TabChange);

				// For real-time check on regular-only/blind recording state.
				EnsureValidRecordingMode();

				// Fill in current state of the channel mixer in case we became not-null or null, and start to show a warning.
				UpdateChannelMixerWarning();
			}
		}

		/// <summary>
		/// Here the stop request is raised before IsActiveChanged.
		/// </summary>
		public void Deactivate()
		{
			if (is_active)
			{
				is_active = false;

				OnRequestReaderStop(EventSource.TabChange);

				OnActiveChanged();
			}
		}

		private void OnActiveChanged()
		{
			if (IsActiveChanged != null)
			{
				IsActiveChanged(this, EventArgs.Empty);
			}
		}

		#endregion

		#region batteryControl

		public bool IsDeviceBatteryStatusVisible
		{
			get { return batteryControl.Visible; }
			set { batteryControl.Visible = value; }
		}

		/// <summary>
		/// Each update shows the battery control, even after IsDeviceBatteryStatusVisible has
		/// hidden it.
		/// </summary>
		public void SetDeviceBatteryStatus(double chargeInVolts, int percentage)
		{
			batteryControl.SetVisible(true);
			batteryControl.Set(chargeInVolts, percentage);
		}

		#endregion

		#region blind sensor recording control

		/// <summary>
		/// Readable from any thread, since the controls are read on the UI thread. It returns the
		/// zero-based combo index, 0 for L1, in blind mode with blind sensors. Otherwise it returns
		/// null, including when nothing is selected and the index is -1.
		/// </summary>
		public int? NextMeasurementBlindHitIndex
		{
			get
			{
				int blindIndex = -1;
				InvokeIfRequired(() =>
				{
					if (HasBlindSensors && RecordBlindRadioButton.Checked)
					{
						blindIndex = BlindSensorRecording_ComboBox.SelectedIndex;
					}
					else
					{
						blindIndex = -1;
					}
				});
				if (blindIndex != -1)
					return blindIndex;
				else
					return default(int?);
			}
		}

		public event EventHandler NextMeasurementBlindHitIndexChanged;

		private void RaiseNextMeasurementBlindHitIndexChanged()
		{
			NextMeasurementBlindHitIndexChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Fires on both check and uncheck of the normal button, so this one handler covers
		/// switching either way. Leaving normal mode is refused while any regular sensor lacks
		/// enough good rows. The normal button is then re-checked with the handler detached, and
		/// the method returns before enabling blind controls or raising the event. When allowed and
		/// auto-advance is on, it selects the first short blind sensor and announces it.
		/// </summary>
		private void RecordNormalRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if (RecordNormalRadioButton.Checked)
			{
				// Not much to do. OK
			}
			else
			{
				// can we really switch?
				var everyRegularSensorHasEnoughRows = AllRegularSensorsHaveRequiredGoodRowCounts();
				if (!everyRegularSensorHasEnoughRows)
				{
					// No we cannot. Bail out. Avoid self-reentrant event handling.
					RecordNormalRadioButton.CheckedChanged -= RecordNormalRadioButton_CheckedChanged;
					RecordNormalRadioButton.Checked = true;
					RecordNormalRadioButton.CheckedChanged += RecordNormalRadioButton_CheckedChanged;

					MessageBox.Show(FindForm(), CsvTranslations.Get("RowBasedTimeContentEditor", "RecordBlindDisabledMessage_Message"), CsvTranslations.Get("RowBasedTimeContentEditor", "RecordBlindDisabledMessage_Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				else
				{
					var nextBlindSensorIndex = FindFirstIncompleteBlindSensorIndex();
					if (nextBlindSensorIndex >= 0 && nextBlindSensorIndex < BlindSensorRecording_ComboBox.Items.Count)
					{
						// We have indeed not recorded good row counts for all sensors in blind mode, and we can suggest a sensor index to record to.
						BlindSensorRecording_ComboBox.SelectedIndex = nextBlindSensorIndex;
						PlayBlindSensorSound(nextBlindSensorIndex + 1);
					}
				}
			}

			BlindSensorRecording_ComboBox.Enabled = RecordBlindRadioButton.Checked;
			OverwriteBlindHitIndex_Button.Enabled = RecordBlindRadioButton.Checked;
			RemoveBlindHitIndex_Button.Enabled = RecordBlindRadioButton.Checked;
			AutoAdvance_CheckBox.Enabled = RecordBlindRadioButton.Checked;

            RaiseNextMeasurementBlindHitIndexChanged();
		}

		private void BlindSensorRecording_ComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			RaiseNextMeasurementBlindHitIndexChanged();
		}

		#endregion

		#region blind sensor auto advance

		private bool HasValidRowCount(int sensorHitIndex, bool blind)
		{
			var rowCounts = blind ? GoodBlindRowCounts : GoodRegularRowCounts;
			// Before SetRegularSensorCount creates the lists, the count is taken as int.MaxValue,
			// so the sensor counts as complete. An index past the list size throws.
			var currentCount = rowCounts?[sensorHitIndex] ?? int.MaxValue;
			return currentCount >= ValidRowCountLimit;
		}

		private bool AllRegularSensorsHaveRequiredGoodRowCounts()
		{
			// With RegularSensorCount still 0 the loop does not run and the result is true.
			for (int i = 0; i < RegularSensorCount; ++i)
			{
				if (!HasValidRowCount(i, false))
					return false;
			}
			return true;
		}

		private int FindFirstIncompleteBlindSensorIndex()
		{
			// Returns -1 unless blind mode, blind sensors and auto-advance all apply, or when
			// every blind sensor is complete. Example: with limit 5 and blind counts 5, 3, 0, it
			// returns 1, which is L2.
			if (HasBlindSensors && RecordBlindRadioButton.Checked && AutoAdvance_CheckBox.Checked)
			{
				for (int i = 0; i < RegularSensorCount; ++i)
				{
					if (!HasValidRowCount(i, true))
						return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Only to be reacted upon if the source was the user. Hence the name.
		/// </summary>
		private void OptionallyAutoAdvanceToNextBlindSensor(int deletedTimeRow_BlindHitIndex)
		{
			if (HasBlindSensors && RecordBlindRadioButton.Checked && AutoAdvance_CheckBox.Checked)
			{
				var nextBlindHitIndex = FindFirstIncompleteBlindSensorIndex();
				if (nextBlindHitIndex == -1)
					return; // don't go anywhere; all sensors done nicely.


				// These checks protect the indexing below. A selection or sensor argument outside
				// the count lists throws, and the exception reaches the caller of SetGoodRowCount.
				var currentBlindHitIndex = BlindSensorRecording_ComboBox.SelectedIndex;
				if (currentBlindHitIndex >= GoodBlindRowCounts.Count)
					throw new Exception(string.Format("Invalid {0}! (value: {1})", nameof(currentBlindHitIndex), currentBlindHitIndex));
				if (deletedTimeRow_BlindHitIndex < -1 || deletedTimeRow_BlindHitIndex >= GoodBlindRowCounts.Count)
					throw new ArgumentException(string.Format("Invalid {0}! (value: {1})", nameof(deletedTimeRow_BlindHitIndex), deletedTimeRow_BlindHitIndex));
				if (nextBlindHitIndex >= BlindSensorRecording_ComboBox.Items.Count) // note that this is not the same as GoodBlindRowCounts.Count
					throw new Exception(string.Format("Invalid {0}! (value: {1})", nameof(nextBlindHitIndex), nextBlindHitIndex));


				// Some extra logic for the two happy cases to change the selected sensor index:
				var canChangeCurrentSensorFromNoneSelected = currentBlindHitIndex == -1;
				// The selection moves when nothing was selected. After an add (-1) it moves only
				// when the current sensor has just reached exactly the limit, so rows beyond the
				// limit do not move it again. After a loss it moves only when that sensor fell
				// below the limit. The || short-circuits, so index -1 is never used. Example with
				// limit 5: the current sensor going 4→5 moves on, and a loss that leaves 5 stays.
				var changeCurrentBlindHitIndex = canChangeCurrentSensorFromNoneSelected || (deletedTimeRow_BlindHitIndex == -1 ? GoodBlindRowCounts[currentBlindHitIndex] == ValidRowCountLimit : GoodBlindRowCounts[deletedTimeRow_BlindHitIndex] < ValidRowCountLimit);
				if (changeCurrentBlindHitIndex && currentBlindHitIndex != nextBlindHitIndex)
				{
					BlindSensorRecording_ComboBox.SelectedIndex = nextBlindHitIndex;

					// The announcement plays once per user add because the flag is cleared here.
					if (playSoundOnAutoAdvance)
					{
						PlayBlindSensorSound(nextBlindHitIndex + 1);
						playSoundOnAutoAdvance = false;
					}
				}
			}
		}

		/// <summary>
		/// sensorNumber is one-based. It queues the sound "l" and then "number&lt;n&gt;", so 3
		/// queues "l" then "number3". It needs soundService from SetupTranslation.
		/// </summary>
		private void PlayBlindSensorSound(int sensorNumber)
		{
			var soundL = soundService["l"];
			var sensorNumberString = sensorNumber.ToString(CultureInfo.InvariantCulture);
			var soundN = soundService["number" + sensorNumberString];
			soundService.QueueForAsyncPlay(soundL);
			soundService.QueueForAsyncPlay(soundN);
		}

		#endregion
		
		private void InvokeIfRequired(Action action)
		{
			if (InvokeRequired)
			{
				// Invoke blocks the calling thread until the UI thread has run the action.
				Invoke(action);
			}
			else
			{
				action.Invoke();
			}
		}

		#region Windows Form Designer generated code

		protected override void Dispose(bool disposing)
		{
			// Subscribers are notified before translations and drawing objects are torn down,
			// while the control is still intact.
			RaiseDisposing(disposing);

			if (disposing)
			{
				TeardownTranslations();

				DisposeRowListDrawingObjects();

				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region IDisposing

		public event DisposingEventHandler Disposing;

		void RaiseDisposing(bool disposing)
		{
			if (Disposing != null)
			{
				Disposing(this, new DisposingEventArgs(disposing));
				// Clearing the handler list after raising means subscribers hear about disposal at
				// most once, even if Dispose runs again.
				Disposing = null;
			}
		}

		#endregion

		/// <summary>
		/// Owns the image list and both tooltips, and is disposed in Dispose.
		/// </summary>
		private IContainer components;
		private GroupBox ReaderBox;
		private GroupBox RowBox;
		private ImageList RowState_Icons;
		private Button StopReaderButton;
		private Button StartReaderButton;
		private CustomListView RowList;
		private Button ReaderConfigButton;
		private Button RemoveBadRowsButton;
		private Button RemoveSelectedRowsButton;
		private Button RemoveAllRowsButton;
		private StatusLabel ReaderState_Label;
		private TableLayoutPanel ReaderDevice_TableLayout;
		private ToolTip DeviceInfo_ToolTip;
		private BatteryControl batteryControl;
		private TableLayoutPanel RowTools_TableLayoutPanel;
		private RadioButton RecordNormalRadioButton;
		private RadioButton RecordBlindRadioButton;
		/// <summary>
		/// Item i reads "L(i+1)", and its SelectedIndex is the blind hit index reported by
		/// NextMeasurementBlindHitIndex.
		/// </summary>
		private ComboBox BlindSensorRecording_ComboBox;
		private CheckBox AutoAdvance_CheckBox;
		private Button OverwriteBlindHitIndex_Button;
		private ToolTip toolTip;
		private Button RemoveBlindHitIndex_Button;
		private Label ChannelMixerWarning_Label;
		private Button RestartBluetoothButton;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			var resources = new ComponentResourceManager(typeof(RowBasedTimeContentEditor));
			ReaderBox = new GroupBox();
			ReaderDevice_TableLayout = new TableLayoutPanel();
			StartReaderButton = new Button();
			StopReaderButton = new Button();
			ReaderConfigButton = new Button();
			ReaderState_Label = new StatusLabel();
			batteryControl = new BatteryControl();
			ChannelMixerWarning_Label = new Label();
			RestartBluetoothButton = new Button();
			RowBox = new GroupBox();
			RowTools_TableLayoutPanel = new TableLayoutPanel();
			RemoveBadRowsButton = new Button();
			RemoveAllRowsButton = new Button();
			RemoveSelectedRowsButton = new Button();
			RecordNormalRadioButton = new RadioButton();
			RecordBlindRadioButton = new RadioButton();
			BlindSensorRecording_ComboBox = new ComboBox();
			AutoAdvance_CheckBox = new CheckBox();
			OverwriteBlindHitIndex_Button = new Button();
			RemoveBlindHitIndex_Button = new Button();
			RowList = new CustomListView();
			RowState_Icons = new ImageList(components);
			DeviceInfo_ToolTip = new ToolTip(components);
			toolTip = new ToolTip(components);
			ReaderBox.SuspendLayout();
			ReaderDevice_TableLayout.SuspendLayout();
			RowBox.SuspendLayout();
			RowTools_TableLayoutPanel.SuspendLayout();
			SuspendLayout();
			// 
			// ReaderBox
			// 
			ReaderBox.Controls.Add(ReaderDevice_TableLayout);
			ReaderBox.Dock = DockStyle.Top;
			ReaderBox.Location = new Point(0, 0);
			ReaderBox.Name = "ReaderBox";
			ReaderBox.Size = new Size(800, 48);
			ReaderBox.TabIndex = 0;
			ReaderBox.TabStop = false;
			ReaderBox.Text = "Reader device";
			// 
			// ReaderDevice_TableLayout
			// 
			ReaderDevice_TableLayout.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			ReaderDevice_TableLayout.ColumnCount = 7;
			ReaderDevice_TableLayout.ColumnStyles.Add(new ColumnStyle());
			ReaderDevice_TableLayout.ColumnStyles.Add(new ColumnStyle());
			ReaderDevice_TableLayout.ColumnStyles.Add(new ColumnStyle());
			ReaderDevice_TableLayout.ColumnStyles.Add(new ColumnStyle());
			ReaderDevice_TableLayout.ColumnStyles.Add(new ColumnStyle());
			ReaderDevice_TableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			ReaderDevice_TableLayout.ColumnStyles.Add(new ColumnStyle());
			ReaderDevice_TableLayout.Controls.Add(StartReaderButton, 0, 0);
			ReaderDevice_TableLayout.Controls.Add(StopReaderButton, 1, 0);
			ReaderDevice_TableLayout.Controls.Add(ReaderConfigButton, 2, 0);
			ReaderDevice_TableLayout.Controls.Add(ReaderState_Label, 5, 0);
			ReaderDevice_TableLayout.Controls.Add(batteryControl, 6, 0);
			ReaderDevice_TableLayout.Controls.Add(ChannelMixerWarning_Label, 4, 0);
			ReaderDevice_TableLayout.Controls.Add(RestartBluetoothButton, 3, 0);
			ReaderDevice_TableLayout.Location = new Point(5, 13);
			ReaderDevice_TableLayout.Margin = new Padding(0);
			ReaderDevice_TableLayout.Name = "ReaderDevice_TableLayout";
			ReaderDevice_TableLayout.RowCount = 1;
			ReaderDevice_TableLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			ReaderDevice_TableLayout.Size = new Size(790, 30);
			ReaderDevice_TableLayout.TabIndex = 6;
			// 
			// StartReaderButton
			// 
			StartReaderButton.AutoSize = true;
			StartReaderButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			StartReaderButton.Dock = DockStyle.Left;
			StartReaderButton.Location = new Point(0, 0);
			StartReaderButton.Margin = new Padding(0, 0, 3, 0);
			StartReaderButton.Name = "StartReaderButton";
			StartReaderButton.Size = new Size(41, 30);
			StartReaderButton.TabIndex = 2;
			StartReaderButton.Text = "Start";
			StartReaderButton.UseVisualStyleBackColor = true;
			StartReaderButton.Click += StartReaderButton_Click;
			// 
			// StopReaderButton
			// 
			StopReaderButton.AutoSize = true;
			StopReaderButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			StopReaderButton.Dock = DockStyle.Left;
			StopReaderButton.Location = new Point(44, 0);
			StopReaderButton.Margin = new Padding(0, 0, 3, 0);
			StopReaderButton.Name = "StopReaderButton";
			StopReaderButton.Size = new Size(39, 30);
			StopReaderButton.TabIndex = 3;
			StopReaderButton.Text = "Stop";
			StopReaderButton.UseVisualStyleBackColor = true;
			StopReaderButton.Click += StopReaderButton_Click;
			// 
			// ReaderConfigButton
			// 
			ReaderConfigButton.Dock = DockStyle.Left;
			ReaderConfigButton.Image = (Image)resources.GetObject("ReaderConfigButton.Image");
			ReaderConfigButton.Location = new Point(86, 0);
			ReaderConfigButton.Margin = new Padding(0, 0, 3, 0);
			ReaderConfigButton.Name = "ReaderConfigButton";
			ReaderConfigButton.Size = new Size(29, 30);
			ReaderConfigButton.TabIndex = 4;
			ReaderConfigButton.UseVisualStyleBackColor = true;
			ReaderConfigButton.Click += ReaderConfigButton_Clicked;
			// 
			// ReaderState_Label
			// 
			ReaderState_Label.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			ReaderState_Label.BackColor = SystemColors.Control;
			ReaderState_Label.Font = new Font("Tahoma", 11.25F, FontStyle.Bold, GraphicsUnit.Point, 238);
			ReaderState_Label.ForeColor = Color.DimGray;
			ReaderState_Label.Location = new Point(351, 0);
			ReaderState_Label.Margin = new Padding(0);
			ReaderState_Label.Name = "ReaderState_Label";
			ReaderState_Label.Size = new Size(363, 30);
			ReaderState_Label.Status = StatusLabel.StatusOption.Disabled;
			ReaderState_Label.TabIndex = 5;
			ReaderState_Label.Text = "Device inactive";
			ReaderState_Label.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// batteryControl
			// 
			batteryControl.AutoSize = true;
			batteryControl.Dock = DockStyle.Fill;
			batteryControl.Location = new Point(717, 3);
			batteryControl.Name = "batteryControl";
			batteryControl.Size = new Size(70, 24);
			batteryControl.TabIndex = 6;
			batteryControl.Visible = false;
			// 
			// ChannelMixerWarning_Label
			// 
			ChannelMixerWarning_Label.Anchor = AnchorStyles.Left;
			ChannelMixerWarning_Label.AutoSize = true;
			ChannelMixerWarning_Label.ForeColor = Color.Firebrick;
			ChannelMixerWarning_Label.Location = new Point(243, 8);
			ChannelMixerWarning_Label.Name = "ChannelMixerWarning_Label";
			ChannelMixerWarning_Label.Size = new Size(105, 13);
			ChannelMixerWarning_Label.TabIndex = 7;
			ChannelMixerWarning_Label.Text = "channel mixer active";
			// 
			// RestartBluetoothButton
			// 
			RestartBluetoothButton.AutoSize = true;
			RestartBluetoothButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			RestartBluetoothButton.Dock = DockStyle.Left;
			RestartBluetoothButton.Location = new Point(135, 0);
			RestartBluetoothButton.Margin = new Padding(17, 0, 3, 0);
			RestartBluetoothButton.Name = "RestartBluetoothButton";
			RestartBluetoothButton.Size = new Size(102, 30);
			RestartBluetoothButton.TabIndex = 8;
			RestartBluetoothButton.Text = "Restart Bluetooth";
			RestartBluetoothButton.UseVisualStyleBackColor = true;
			RestartBluetoothButton.Visible = false;
			RestartBluetoothButton.Click += RestartBluetoothButton_Click;
			// 
			// RowBox
			// 
			RowBox.Controls.Add(RowTools_TableLayoutPanel);
			RowBox.Controls.Add(RowList);
			RowBox.Dock = DockStyle.Fill;
			RowBox.Location = new Point(0, 48);
			RowBox.Name = "RowBox";
			RowBox.Size = new Size(800, 252);
			RowBox.TabIndex = 1;
			RowBox.TabStop = false;
			RowBox.Text = "Time rows";
			// 
			// RowTools_TableLayoutPanel
			// 
			RowTools_TableLayoutPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			RowTools_TableLayoutPanel.ColumnCount = 10;
			RowTools_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			RowTools_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			RowTools_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			RowTools_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			RowTools_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			RowTools_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			RowTools_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			RowTools_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			RowTools_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			RowTools_TableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			RowTools_TableLayoutPanel.Controls.Add(RemoveBadRowsButton, 0, 0);
			RowTools_TableLayoutPanel.Controls.Add(RemoveAllRowsButton, 2, 0);
			RowTools_TableLayoutPanel.Controls.Add(RemoveSelectedRowsButton, 1, 0);
			RowTools_TableLayoutPanel.Controls.Add(RecordNormalRadioButton, 4, 0);
			RowTools_TableLayoutPanel.Controls.Add(RecordBlindRadioButton, 5, 0);
			RowTools_TableLayoutPanel.Controls.Add(BlindSensorRecording_ComboBox, 6, 0);
			RowTools_TableLayoutPanel.Controls.Add(AutoAdvance_CheckBox, 9, 0);
			RowTools_TableLayoutPanel.Controls.Add(OverwriteBlindHitIndex_Button, 7, 0);
			RowTools_TableLayoutPanel.Controls.Add(RemoveBlindHitIndex_Button, 8, 0);
			RowTools_TableLayoutPanel.Location = new Point(3, 17);
			RowTools_TableLayoutPanel.Margin = new Padding(0);
			RowTools_TableLayoutPanel.Name = "RowTools_TableLayoutPanel";
			RowTools_TableLayoutPanel.Padding = new Padding(0, 0, 0, 2);
			RowTools_TableLayoutPanel.RowCount = 1;
			RowTools_TableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			RowTools_TableLayoutPanel.Size = new Size(794, 25);
			RowTools_TableLayoutPanel.TabIndex = 6;
			// 
			// RemoveBadRowsButton
			// 
			RemoveBadRowsButton.Anchor = AnchorStyles.Left;
			RemoveBadRowsButton.AutoSize = true;
			RemoveBadRowsButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			RemoveBadRowsButton.Location = new Point(0, 0);
			RemoveBadRowsButton.Margin = new Padding(0);
			RemoveBadRowsButton.Name = "RemoveBadRowsButton";
			RemoveBadRowsButton.Size = new Size(103, 23);
			RemoveBadRowsButton.TabIndex = 0;
			RemoveBadRowsButton.Text = "Remove bad rows";
			RemoveBadRowsButton.UseVisualStyleBackColor = true;
			// 
			// RemoveAllRowsButton
			// 
			RemoveAllRowsButton.Anchor = AnchorStyles.Left;
			RemoveAllRowsButton.AutoSize = true;
			RemoveAllRowsButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			RemoveAllRowsButton.Location = new Point(232, 0);
			RemoveAllRowsButton.Margin = new Padding(0);
			RemoveAllRowsButton.Name = "RemoveAllRowsButton";
			RemoveAllRowsButton.Size = new Size(95, 23);
			RemoveAllRowsButton.TabIndex = 2;
			RemoveAllRowsButton.Text = "Remove all rows";
			RemoveAllRowsButton.UseVisualStyleBackColor = true;
			// 
			// RemoveSelectedRowsButton
			// 
			RemoveSelectedRowsButton.Anchor = AnchorStyles.Left;
			RemoveSelectedRowsButton.AutoSize = true;
			RemoveSelectedRowsButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			RemoveSelectedRowsButton.Location = new Point(105, 0);
			RemoveSelectedRowsButton.Margin = new Padding(2, 0, 2, 0);
			RemoveSelectedRowsButton.Name = "RemoveSelectedRowsButton";
			RemoveSelectedRowsButton.Size = new Size(125, 23);
			RemoveSelectedRowsButton.TabIndex = 1;
			RemoveSelectedRowsButton.Text = "Remove selected rows";
			RemoveSelectedRowsButton.UseVisualStyleBackColor = true;
			RemoveSelectedRowsButton.Click += RemoveSelectedRowsButton_Click;
			// 
			// RecordNormalRadioButton
			// 
			RecordNormalRadioButton.Anchor = AnchorStyles.Left;
			RecordNormalRadioButton.AutoSize = true;
			RecordNormalRadioButton.Checked = true;
			RecordNormalRadioButton.Location = new Point(385, 3);
			RecordNormalRadioButton.Name = "RecordNormalRadioButton";
			RecordNormalRadioButton.Size = new Size(98, 17);
			RecordNormalRadioButton.TabIndex = 3;
			RecordNormalRadioButton.TabStop = true;
			RecordNormalRadioButton.Text = "Record: normal";
			RecordNormalRadioButton.UseVisualStyleBackColor = true;
			RecordNormalRadioButton.CheckedChanged += RecordNormalRadioButton_CheckedChanged;
			// 
			// RecordBlindRadioButton
			// 
			RecordBlindRadioButton.Anchor = AnchorStyles.Left;
			RecordBlindRadioButton.AutoSize = true;
			RecordBlindRadioButton.Location = new Point(489, 3);
			RecordBlindRadioButton.Name = "RecordBlindRadioButton";
			RecordBlindRadioButton.Size = new Size(88, 17);
			RecordBlindRadioButton.TabIndex = 4;
			RecordBlindRadioButton.Text = "Record: blind";
			RecordBlindRadioButton.UseVisualStyleBackColor = true;
			// 
			// BlindSensorRecording_ComboBox
			// 
			BlindSensorRecording_ComboBox.Anchor = AnchorStyles.Left;
			BlindSensorRecording_ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			BlindSensorRecording_ComboBox.FormattingEnabled = true;
			BlindSensorRecording_ComboBox.Location = new Point(582, 1);
			BlindSensorRecording_ComboBox.Margin = new Padding(2, 0, 2, 0);
			BlindSensorRecording_ComboBox.Name = "BlindSensorRecording_ComboBox";
			BlindSensorRecording_ComboBox.Size = new Size(55, 21);
			BlindSensorRecording_ComboBox.TabIndex = 5;
			BlindSensorRecording_ComboBox.SelectedIndexChanged += BlindSensorRecording_ComboBox_SelectedIndexChanged;
			// 
			// AutoAdvance_CheckBox
			// 
			AutoAdvance_CheckBox.AutoSize = true;
			AutoAdvance_CheckBox.Checked = true;
			AutoAdvance_CheckBox.CheckState = CheckState.Checked;
			AutoAdvance_CheckBox.Location = new Point(698, 3);
			AutoAdvance_CheckBox.Name = "AutoAdvance_CheckBox";
			AutoAdvance_CheckBox.Size = new Size(93, 17);
			AutoAdvance_CheckBox.TabIndex = 6;
			AutoAdvance_CheckBox.Text = "Auto advance";
			AutoAdvance_CheckBox.UseVisualStyleBackColor = true;
			// 
			// OverwriteBlindHitIndex_Button
			// 
			OverwriteBlindHitIndex_Button.Anchor = AnchorStyles.Left;
			OverwriteBlindHitIndex_Button.AutoSize = true;
			OverwriteBlindHitIndex_Button.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			OverwriteBlindHitIndex_Button.Image = (Image)resources.GetObject("OverwriteBlindHitIndex_Button.Image");
			OverwriteBlindHitIndex_Button.Location = new Point(641, 0);
			OverwriteBlindHitIndex_Button.Margin = new Padding(2, 0, 2, 0);
			OverwriteBlindHitIndex_Button.Name = "OverwriteBlindHitIndex_Button";
			OverwriteBlindHitIndex_Button.Padding = new Padding(1, 0, 1, 1);
			OverwriteBlindHitIndex_Button.Size = new Size(24, 23);
			OverwriteBlindHitIndex_Button.TabIndex = 7;
			OverwriteBlindHitIndex_Button.UseVisualStyleBackColor = true;
			OverwriteBlindHitIndex_Button.Click += OverwriteBlindHitIndex_Button_Click;
			// 
			// RemoveBlindHitIndex_Button
			// 
			RemoveBlindHitIndex_Button.Anchor = AnchorStyles.Left;
			RemoveBlindHitIndex_Button.AutoSize = true;
			RemoveBlindHitIndex_Button.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			RemoveBlindHitIndex_Button.Image = (Image)resources.GetObject("RemoveBlindHitIndex_Button.Image");
			RemoveBlindHitIndex_Button.Location = new Point(669, 0);
			RemoveBlindHitIndex_Button.Margin = new Padding(2, 0, 2, 0);
			RemoveBlindHitIndex_Button.Name = "RemoveBlindHitIndex_Button";
			RemoveBlindHitIndex_Button.Padding = new Padding(1, 1, 1, 0);
			RemoveBlindHitIndex_Button.Size = new Size(24, 23);
			RemoveBlindHitIndex_Button.TabIndex = 8;
			RemoveBlindHitIndex_Button.UseVisualStyleBackColor = true;
			RemoveBlindHitIndex_Button.Click += RemoveBlindHitIndex_Button_Click;
			// 
			// RowList
			// 
			RowList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			RowList.FullRowSelect = true;
			RowList.GridLines = true;
			RowList.HideSelection = false;
			RowList.Location = new Point(3, 42);
			RowList.Name = "RowList";
			RowList.OwnerDraw = true;
			RowList.Size = new Size(794, 207);
			RowList.SmallImageList = RowState_Icons;
			RowList.TabIndex = 3;
			RowList.UseCompatibleStateImageBehavior = false;
			RowList.View = System.Windows.Forms.View.Details;
			RowList.DrawColumnHeader += RowList_DrawColumnHeader;
			RowList.DrawItem += RowList_DrawItem;
			RowList.DrawSubItem += RowList_DrawSubItem;
			RowList.FontChanged += RowList_StyleChanged;
			RowList.ForeColorChanged += RowList_StyleChanged;
			RowList.KeyDown += RowList_KeyDown;
			// 
			// RowState_Icons
			// 
			RowState_Icons.ColorDepth = ColorDepth.Depth32Bit;
			RowState_Icons.ImageSize = new Size(16, 16);
			RowState_Icons.TransparentColor = Color.Transparent;
			// 
			// DeviceInfo_ToolTip
			// 
			DeviceInfo_ToolTip.UseAnimation = false;
			DeviceInfo_ToolTip.UseFading = false;
			// 
			// toolTip
			// 
			toolTip.UseAnimation = false;
			toolTip.UseFading = false;
			// 
			// RowBasedTimeContentEditor
			// 
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(RowBox);
			Controls.Add(ReaderBox);
			Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
			Name = "RowBasedTimeContentEditor";
			Size = new Size(800, 300);
			ReaderBox.ResumeLayout(false);
			ReaderDevice_TableLayout.ResumeLayout(false);
			ReaderDevice_TableLayout.PerformLayout();
			RowBox.ResumeLayout(false);
			RowTools_TableLayoutPanel.ResumeLayout(false);
			RowTools_TableLayoutPanel.PerformLayout();
			ResumeLayout(false);

		}
		#endregion
	}
}
