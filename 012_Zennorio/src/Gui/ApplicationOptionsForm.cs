/*
 * Shows a modal options dialog that loads application settings into tabbed controls, lets the user
 * edit them, and writes them back only when the dialog is closed with OK. ShowDialog builds the
 * form, injects the units service and settings from the registry, sets up translation, loads
 * settings and then shows the form. FormClosed tears down translation, saves if the result is OK,
 * and stops any Bluetooth search. The caliper tab is filled on demand: selecting it, or
 * reactivating the form while it is shown, triggers port searches through one shared
 * SerialPortComboBoxHelper. The reader buttons close the selected reader's device before opening
 * the configuration or diagnostics dialogs.
 */
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Bluetooth.Reflection;
using Zennorio.Content;
using Zennorio.Controller;
using Zennorio.F3DModel;
using Zennorio.Log;
using Zennorio.Model.Units;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;
using Zennorio.TimeRowReaders;
using Zennorio.Utils;
using Zennorio.WinForms.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Zennorio.Gui
{
	public partial class ApplicationOptionsForm : Form, ITranslatable
	{
		private IRegistry registry;
		private AppSettings appSettings;
		private IUnitsService units;
		private ITranslator translator;
		private EntryGroup entries;
		private EntryGroup common_entries;
		/// <summary>
		/// Filled once in the constructor from the registry. SelectReader_ComboBox items are added
		/// in this same order, so a combo index is used directly as a list index by SelectedReader
		/// and IndexOfSelectedReader.
		/// </summary>
		private List<ITimeRowReader> readers;
		private SerialPortComboBoxHelper caliperComboBoxHelper;
		/// <summary>
		/// The pattern is not anchored, so it matches "Caliper_" followed by at least one hex digit
		/// anywhere in the name, ignoring case. For example, "Caliper_1A2b" and "MyCaliper_ff"
		/// match, but "Caliper_" alone does not.
		/// </summary>
		private static readonly Regex BleDeviceNameRegex = new Regex("Caliper_[0-9a-fA-F]+", RegexOptions.IgnoreCase);

		/// <summary>
		/// Private, so instances come only from ShowDialog. That method assigns units and
		/// appSettings after construction, so nothing here may use those fields.
		/// </summary>
		private ApplicationOptionsForm(IRegistry registry)
		{
			this.registry = registry;

			this.readers = new List<ITimeRowReader>();
			foreach (var rdr in this.registry.GetAll<ITimeRowReader>())
			{
				readers.Add(rdr);
			}

			InitializeComponent();

			// LoadSettings and SaveSettings check the same flag before touching
			// UnlockVelocityLimits_CheckBox, so the removed page's checkbox is never read or
			// written.
			if (!DebugAppSettings.GetIsDebugTabEnabled(Program.AppSettings))
			{
				Category_TabControl.TabPages.Remove(Debug_TabPage);
			}


			// The reader selector is hidden but is still filled by LoadSettings. SaveSettings
			// writes back whichever reader index LoadSettings selected.
			SelectReader_Label.Hide();
			SelectReader_ComboBox.Hide();

			caliperComboBoxHelper = new SerialPortComboBoxHelper(this, BtCaliper_SerialPort_ComboBox, findBluetoothCaliperButton);
			caliperComboBoxHelper.DetectBluetoothClick += OnDetectCaliperBluetoothClick;

			// KeyPreview lets Escape reach the form before the focused control. Cancel_Button
			// carries DialogResult.Cancel, so the dialog closes without saving.
			KeyPreview = true;
			this.KeyDown += (object s, KeyEventArgs e) =>
			{
				if (e.KeyCode == Keys.Escape)
				{
					Cancel_Button.PerformClick();
					e.Handled = true;
				}
			};

			BtCaliper_SerialPort_ComboBox.ShowProgressBar = false;
		}

		public static DialogResult ShowDialog(IWin32Window owner, IRegistry registry, bool startOnCaliperTab)
		{
			Ensure.IsNotNull(owner, nameof(owner));
			Ensure.IsNotNull(registry, nameof(registry));

			// The using block disposes the form after ShowDialog returns. By then FormClosed has
			// already run, so any save has already happened.
			using (var frm = new ApplicationOptionsForm(registry))
			{
				frm.units = registry.GetPrefered<IUnitsService>();
				frm.appSettings = (AppSettings)(object)registry.GetPrefered<IApplicationSettings>();

				// Translation must come before LoadSettings, because LoadSettings reads
				// translator.Languages. FillUnitsComboBox, which runs inside SetupTranslation,
				// needs the units field assigned just above.
				frm.SetupTranslation(registry.GetPrefered<ITranslator>());

				frm.LoadSettings();

				// The tab switch is deferred to Load so that SelectedIndexChanged fires on a live
				// form and starts caliper detection there.
				if (startOnCaliperTab) {
					frm.Load += (object s, EventArgs e) => {
						frm.Category_TabControl.SelectedTab = frm.Caliper_TabPage;
					};
				}

				var dialogResult = frm.ShowDialog(owner);

				return dialogResult;
			}
		}

		/// <summary>
		/// TeardownTranslation does not clear the translator field, so SaveSettings can still use
		/// it afterwards. Closing through Escape, the window's close box or OpenRecoveryFolder
		/// leaves a result other than OK, so nothing is saved.
		/// </summary>
		private void ApplicationOptionsForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			TeardownTranslation();

			if (DialogResult == DialogResult.OK)
			{
				SaveSettings();
			}

			caliperComboBoxHelper.StopBluetoothDeviceSearch();
		}

		/// <summary>
		/// A null translator only tears down existing entries. Both reset buttons share the catalog
		/// key "ResetToDefault_Button".
		/// </summary>
		public void SetupTranslation(ITranslator translator)
		{
			if (translator == null)
			{
				TeardownTranslation();
				return;
			}

			this.translator = translator;

			BtCaliper_SerialPort_ComboBox.SetTranslator(translator);

			entries = new EntryGroup(translator.GetCatalog("AppOptionsForm"));
			entries.Add(new ControlEntry(this, "FormTitle"));

			entries.Add(new ControlEntry(Account_TabPage));
			entries.Add(new ControlEntry(ProjectRecovery_GroupBox));
			entries.Add(new ControlEntry(OpenRecoveryFolder_Button));
			entries.Add(new ControlEntry(FreeSpace_Label));
			entries.Add(new ControlEntry(RecoveryDirSize_Label));
			entries.Add(new ControlEntry(MaxDiskSpace_Label));
			entries.Add(new ControlEntry(ProjectRecoveryExplanation_Label));

			entries.Add(new ControlEntry(NewProjects_TabPage));
			entries.Add(new ControlEntry(NewProjectParams_Label));
			entries.Add(new ControlEntry(ResetAdvancedToDefault_Button, "ResetToDefault_Button"));
			Advanced_ProjectOptionsControl.Setup(registry);

			entries.Add(new ControlEntry(Reader_TabPage));
			entries.Add(new ControlEntry(ReaderConfig_Label));
			entries.Add(new ControlEntry(PortDiagnostics_Label));
			entries.Add(new ControlEntry(FilterDiagnosticsPorts_CheckBox));

			entries.Add(new ControlEntry(Caliper_TabPage));
			entries.Add(new ControlEntry(BtCaliper_SerialPort_Label));

			entries.Add(new ControlEntry(Ui_TabPage));
			entries.Add(new ControlEntry(Language_Label));
			entries.Add(new ControlEntry(Units_Label));
			FillUnitsComboBox();

			translator.LanguageChanged += LanguageChanged;

			entries.Add(new ControlEntry(ImageContainerSizeLimit_Label));
			entries.Add(new ControlEntry(ResetImageContainerSizeLimit_Button, "ResetToDefault_Button"));
			entries.Add(new ControlEntry(Ui_SoftwareRenderOnly_CheckBox));

			entries.Add(ContextHelp_Ui_Language.GetTranslationEntries());
			entries.Add(ContextHelp_Ui_MeasurementSystem.GetTranslationEntries());
			entries.Add(ImageContainerSizeLimit_ContextHelpControl.GetTranslationEntries());
			entries.Add(ContextHelp_Ui_SoftwareRenderOnly.GetTranslationEntries());
			entries.Add(ContextHelp_ReaderDevice_PortDiagnostics.GetTranslationEntries());
			entries.Add(ContextHelp_ReaderDevice_ReaderConfig.GetTranslationEntries());
			entries.Add(ContextHelp_CaliperDevice_BluetoothSerialPortSelection.GetTranslationEntries());

			common_entries = new EntryGroup(translator.GetCatalog("Common"));
			common_entries.Add(new ControlEntry(Ok_Button, "OK"));
			common_entries.Add(new ControlEntry(Cancel_Button, "Cancel"));

			caliperComboBoxHelper.SetupTranslation(translator);

			// Set after the entries are registered, so this caption is a fixed string rather than
			// a translated one.
			findBluetoothCaliperButton.Text = "Bluetooth";
		}

		/// <summary>
		/// Rebuilds the units list so that measurement system names appear in the new language. The
		/// selection returns to units.MeasurementSystem, not to any pending choice.
		/// </summary>
		private void LanguageChanged(object sender, EventArgs e)
		{
			FillUnitsComboBox();
		}

		/// <summary>
		/// The combo's Tag holds a list that maps each item index to its enum value. With two enum
		/// values where the current one is second, the items are the two translated names and
		/// SelectedIndex becomes 1. If no value matches, the index stays -1 and nothing is
		/// selected.
		/// </summary>
		private void FillUnitsComboBox()
		{
			Array values = Enum.GetValues(typeof(MeasurementSystem));
			var indexToValues = new List<MeasurementSystem>(values.Length);
			Units_ComboBox.Items.Clear();
			Units_ComboBox.Tag = indexToValues;

			int indexOfCurrentValue = -1;
			for (int i = 0; i < values.Length; ++i)
			{
				MeasurementSystem val = (MeasurementSystem)values.GetValue(i);
				indexToValues.Add(val);

				if (val == units.MeasurementSystem)
					indexOfCurrentValue = i;

				Units_ComboBox.Items.Add(units.TranslateMeasurementSystem(val));
			}

			Units_ComboBox.SelectedIndex = indexOfCurrentValue;
		}

		private MeasurementSystem SelectedMeasurementSystem
		{
			get
			{
				// Reads the index map stored by FillUnitsComboBox. A SelectedIndex of -1 makes the
				// list indexer throw.
				var indexToValues = (List<MeasurementSystem>)Units_ComboBox.Tag;
				return indexToValues[Units_ComboBox.SelectedIndex];
			}
		}

		/// <summary>
		/// Can be called more than once: each group is cleared and nulled only if it is still
		/// present, and the helper call is null-conditional.
		/// </summary>
		public void TeardownTranslation()
		{
			caliperComboBoxHelper?.TeardownTranslation();

			if (entries != null)
			{
				entries.Clear();
				entries = null;
			}

			if (common_entries != null)
			{
				common_entries.Clear();
				common_entries = null;
			}

			if (translator != null)
			{
				translator.LanguageChanged -= LanguageChanged;
			}
		}

		private void LoadSettings()
		{
			MaxRecoverySize_NumericUpDown.Value = ProjectController.AutoSaveDirectoryMaxSizeMB;

			// Detect free space on disk and recovery directory size.
			try
			{
				// Both sizes come in bytes. If either call throws, the catch below hides both
				// value labels and leaves their captions visible.
				long sizeOfVolume = DirectorySize.GetFreeSpaceBytes(ProjectController.AutoSaveDirectoryPath);
				long dirSize = DirectorySize.GetDirSizeBytes(ProjectController.AutoSaveDirectoryPath);

				// Integer division by 1048576 truncates to whole MB. For example, 1,572,864,000
				// bytes becomes 1500, shown with the current language's group separator.
				string ToMB(long bytes) =>
					(bytes / 1048576L).ToString("N0", CsvTranslations.CurrentLanguage) + " MB";

				FreeSpaceValue_Label.Text = ToMB(sizeOfVolume);
				RecoveryDirSizeValue_Label.Text = ToMB(dirSize);
			}
			catch (Exception ex)
			{
				FLog.Warn("Failed to determine available free space or recovery directory size!", ex);

				// Hide labels with unknown values.
				FreeSpaceValue_Label.Visible = false;
				RecoveryDirSizeValue_Label.Visible = false;
			}


			// Load advanced project settings
			var advancedSettingsDefaults = ProjectOptions.LoadFromOptionsAdvancedDefaults(appSettings);
			Advanced_ProjectOptionsControl.Options = advancedSettingsDefaults;

			// Load reader list
			SelectReader_ComboBox.BeginUpdate();
			SelectReader_ComboBox.Items.Clear();
			foreach (var rdr in readers)
			{
				SelectReader_ComboBox.Items.Add(rdr.DisplayName);
			}
			SelectReader_ComboBox.EndUpdate();

			// The index falls back to 0 when no reader is stored or the stored name is not found.
			SelectReader_ComboBox.SelectedIndex = IndexOfSelectedReader();


			// Load UI options
			var cultureNames = new List<string>(translator.Languages.Count);

			Language_ComboBox.BeginUpdate();
			foreach (var c in translator.Languages)
			{
				Language_ComboBox.Items.Add(c.NativeName);
				cultureNames.Add(c.Name);
			}
			Language_ComboBox.EndUpdate();

			// The language is stored by culture Name and defaults to "en-US". If the stored name
			// is not among translator.Languages, the first language is selected.
			int index = cultureNames.IndexOf(
				appSettings.ReadString("/Gui/Language", "en-US"));
			Language_ComboBox.SelectedIndex = (index == -1 ? 0 : index);

			FillUnitsComboBox();

			Ui_SoftwareRenderOnly_CheckBox.Checked = appSettings.SoftwareRenderOnly;

			// Load advanced options

			FilterDiagnosticsPorts_CheckBox.Checked = appSettings.ReadBoolean("/LastUsedData/PortDiagnostics_Filtering", true);

			LoadImageContainerSizeLimit();

			LoadCaliperComboBoxContents();

			if (DebugAppSettings.GetIsDebugTabEnabled(Program.AppSettings))
			{
				UnlockVelocityLimits_CheckBox.Checked = DebugAppSettings.UnlockVelocityLimits.Value;
			}
		}

		/// <summary>
		/// Writes go to appSettings in memory and reach disk only through the WriteFile call at the
		/// end, so an exception partway through leaves the file unchanged.
		/// </summary>
		private void SaveSettings()
		{
			// Save project recovery settings
			if (MaxRecoverySize_NumericUpDown.Value.HasValue)
			{
				// The nullable Value is written only when present, and the cast drops any
				// fraction. The designer caps this control at 0 decimal places.
				ProjectController.AutoSaveDirectoryMaxSizeMB = (int)MaxRecoverySize_NumericUpDown.Value.Value;
			}

			// Save UI settings
			translator.Language = translator.Languages[Language_ComboBox.SelectedIndex];
			appSettings.Write("/Gui/Language", translator.Language.Name);
			units.MeasurementSystem = SelectedMeasurementSystem;
			appSettings.Write("/Gui/MeasurementSystem", units.MeasurementSystem.ToString());

			SaveImageContainerSizeLimit();

			appSettings.SoftwareRenderOnly = Ui_SoftwareRenderOnly_CheckBox.Checked;

			// Save advanced project settings
			if (!Advanced_ProjectOptionsControl.HasInvalidData)
			{
				var newAdvancedSettingsDefaults = Advanced_ProjectOptionsControl.Options;
				newAdvancedSettingsDefaults.SaveToOptionsAdvancedDefaults(appSettings);
			}

			// Save advanced options
			appSettings.Write("/LastUsedData/RowBasedTimeContent/TimeReader", SelectedReader.FullName);

			var selectedCaliper = BtCaliper_SerialPort_ComboBox.SelectedItem;
			// The caliper choice is written on every save, whatever the selection.
			BtCaliperReader.WriteCaliperSerialDataSource(appSettings, selectedCaliper);

			appSettings.Write("/LastUsedData/PortDiagnostics_Filtering", FilterDiagnosticsPorts_CheckBox.Checked);

			if (DebugAppSettings.GetIsDebugTabEnabled(Program.AppSettings))
			{
				DebugAppSettings.SetUnlockVelocityLimits(Program.AppSettings, UnlockVelocityLimits_CheckBox.Checked);
			}

			appSettings.File.WriteFile();
		}

		/// <summary>
		/// Matches stored names with case-sensitive ordinal equality.
		/// </summary>
		private int IndexOfSelectedReader()
		{
			string selectedFullName =
				appSettings.ReadString("/LastUsedData/RowBasedTimeContent/TimeReader");

			if (string.IsNullOrEmpty(selectedFullName))
				return 0;

			for (int i = 0; i < readers.Count; ++i)
			{
				if (string.Equals(readers[i].FullName, selectedFullName))
					return i;
			}

			return 0;
		}

		private ITimeRowReader SelectedReader
		{
			get { return readers[SelectReader_ComboBox.SelectedIndex]; }
		}

		private void ReaderConfig_Button_Click(object sender, EventArgs e)
		{
			// The cast assumes the selected reader is a SerialPortTimeRowReader; any other type
			// throws InvalidCastException. An open device is asked to close before the config
			// dialog opens.
			SerialPortTimeRowReader SPTRreader = (SerialPortTimeRowReader)SelectedReader;
			if (!SPTRreader.VM.IsDeviceClosed)
			{
				SPTRreader.VM.UserIntent = SerialDeviceViewModel.UserIntentOption.Close;
			}
			using (var frm = TimeRowReaderConfigForm.DialogEdit(registry, SPTRreader, null))
			{
				if (frm.ShowDialog(this) == DialogResult.OK)
				{
					// The configuration is persisted only when the config dialog returns OK.
					SPTRreader.SaveConfig();
				}
			}
		}


		private void SerialPortDiagnostics_Button_Click(object sender, EventArgs e)
		{
			SerialPortTimeRowReader SPTRreader = (SerialPortTimeRowReader)SelectedReader;
			if (!SPTRreader.VM.IsDeviceClosed)
			{
				SPTRreader.VM.UserIntent = SerialDeviceViewModel.UserIntentOption.Close;
			}
			using (var frm = new DiagnosticsForm())
			{
				frm.SetupTranslation(this.translator);
				frm.SearchForApplicablePortsOnly = FilterDiagnosticsPorts_CheckBox.Checked;
				// Shown without an owner. Its last responding device is read once it closes.
				frm.ShowDialog();

				if (frm.LastReaderThatSentData != null)
				{
					Boolean isBle = frm.LastReaderThatSentData.Value.IsBLE;
					string selectedPortName = frm.LastReaderThatSentData.Value.PortName;
					string selectedBleAddress = frm.LastReaderThatSentData.Value.BleAddress;
					string selectedBleName = frm.LastReaderThatSentData.Value.BleName;
					// Callers are offered a port change only for devices that are not calipers.
					// The prompt names the port, or else the BLE name, or else the BLE address.
					if (!IsCaliperOrUnknown(frm.LastReaderThatSentData.Value))
					{
						if (AskToChangeReaderDeviceTo(selectedPortName ?? selectedBleName ?? selectedBleAddress))
						{
							// Waiting for the background thread to stop before selecting the new
							// device keeps that thread from still running against the previous
							// connection.
							SPTRreader.VM.UserIntent = SerialDeviceViewModel.UserIntentOption.Close;
							SPTRreader.VM.WaitForBackgroundThreadToStop();
							if (isBle)
							{
								SPTRreader.VM.SerialDevice.SelectLE(selectedBleAddress, selectedBleName);
							}
							else
							{
								SPTRreader.VM.SerialDevice.SelectClassic(selectedPortName);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns true for BLE devices whose name matches the caliper pattern. It also returns
		/// true for classic ports that match an outgoing Bluetooth port by trimmed,
		/// case-insensitive name where that port's Bluetooth name contains "Caliper". Any exception
		/// also yields true, so the caller skips the prompt.
		/// </summary>
		private static bool IsCaliperOrUnknown(SerialPortComboBox.Selection lastReader)
		{
			try
			{
				if (lastReader.IsBLE && IsValidBleCaliperName(lastReader.BleName))
				{
					return true;
				}
				else if(!lastReader.IsBLE)
				{
					var ports = BluetoothSerialPortInfo.FindPorts();
					var match = ports.Where(bp => bp.IsOutgoing && string.Equals(lastReader.PortName?.Trim(), bp.PortName?.Trim(), StringComparison.OrdinalIgnoreCase))
					.Where(bp => (bp.BluetoothName?.IndexOf("Caliper", StringComparison.OrdinalIgnoreCase) ?? -1) != -1).FirstOrDefault();

					if (match != null) { return true; }
				}

			}
			catch (Exception error)
			{
				FLog.Error("ApplicationOptionsForm Caliper check failed", error);
				return true; //Default to just changing it...
			}

			return false;
		}

		private bool AskToChangeReaderDeviceTo(string deviceName)
		{
			var result = MessageBox.Show(this, $"Change Reader's Port to {deviceName}?", "Change Port?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

			return result == DialogResult.Yes;
		}

		/// <summary>
		/// The quick search runs first so the combo has items before a selection is attempted. The
		/// remembered BLE device is passed on even when nothing was stored, using whatever the out
		/// parameter holds.
		/// </summary>
		private void LoadCaliperComboBoxContents()
		{
			caliperComboBoxHelper.PerformQuickSearch();

			var foundSelectionStore = BtCaliperReader.TryReadLastCaliperSerialDataSource(appSettings,
					out var previouslySelectedCaliper);

			BtCaliper_SerialPort_ComboBox.SetPreviouslySelectedBleDevice(
				previouslySelectedCaliper.BleAddress, previouslySelectedCaliper.BleName);

			// Select caliper connection
			if (foundSelectionStore)
			{
				if (previouslySelectedCaliper.IsBLE)
				{
					BtCaliper_SerialPort_ComboBox.SelectBleAddress(previouslySelectedCaliper.BleAddress);
				}
				else
				{
					BtCaliper_SerialPort_ComboBox.SelectPortName(previouslySelectedCaliper.PortName);
				}
			}
			else
			{
				// With no stored selection, null is passed as the port name.
				BtCaliper_SerialPort_ComboBox.SelectPortName(null);
			}
		}

		/// <summary>
		/// Exceptions are logged so that a failure to switch tabs does not escape the event
		/// handler. The background BLE search keeps only devices whose last seen name passes
		/// IsValidBleCaliperName.
		/// </summary>
		private void DetectCaliperPorts_OnCaliperTabSelected()
		{
			try
			{
				LoadCaliperComboBoxContents();

				// BLE detection can take a while, so we do it in a background thread.
				caliperComboBoxHelper.StartBluetoothDeviceSearch(ble => IsValidBleCaliperName(ble.LastNameSeen));
			}
			catch (Exception ex)
			{
				FLog.Warn("Failed to initialize caliper ComboBox upon selecting caliper tab!", ex);
			}
		}

		private void RefreshSerialPorts_Button_Click(object sender, EventArgs e)
		{
			try
			{
				caliperComboBoxHelper.PerformQuickSearch();
			}
			catch (Exception ex)
			{
				FLog.Warn("Failed to refresh caliper ComboBox contents!", ex);
			}
		}

		/// <summary>
		/// First tries an existing item whose BLE name contains "Caliper". Only if that fails does
		/// it run a classic Bluetooth search for outgoing ports with "Caliper" in their name.
		/// </summary>
		private void OnDetectCaliperBluetoothClick()
		{
			try
			{
				// select caliper quickly from existing items, if it is there
				if (BtCaliper_SerialPort_ComboBox.TrySelectBleNamePart("Caliper"))
				{
					return;
				}
				// otherwise search
				caliperComboBoxHelper.PerformBluetoothSearch(p => p.IsOutgoing && ContainsIgnoreCase(p.BluetoothName, "Caliper"));
			}
			catch (Exception ex)
			{
				FLog.Warn("Failed to detect caliper device!", ex);
			}
		}

		private void Category_TabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (Category_TabControl.SelectedTab == Caliper_TabPage)
			{
				DetectCaliperPorts_OnCaliperTabSelected();
			}
		}

		private void LoadImageContainerSizeLimit()
		{
			ImageContainerSizeLimit_NumericUpDown.Value = ImageContainerContent.GetImageImportSizeLimitPx(appSettings);
		}

		private void SaveImageContainerSizeLimit()
		{
			if (ImageContainerSizeLimit_NumericUpDown.Value == null) { return; }

			ImageContainerContent.SetImageImportSizeLimitPx(appSettings, (int)ImageContainerSizeLimit_NumericUpDown.Value.Value);
		}


		private void ResetImageContainerSizeLimit_Button_Click(object sender, EventArgs e)
		{
			// Matches the designer's initial value and lies within its 1000–9999 range.
			int val = 1200;

			ImageContainerSizeLimit_NumericUpDown.Value = val;
		}

		/// <summary>
		/// Replaces only the control's options. They are persisted if the dialog later closes with
		/// OK and the control reports no invalid data.
		/// </summary>
		private void ResetAdvancedToDefault_Button_Click(object sender, EventArgs e)
		{
			var result = MessageBox.Show(this,
				translator.GetCatalog("AppOptionsForm").GetTextWithFallback("ResetToDefault_Dialog_Text", translator.Language),
				translator.GetCatalog("AppOptionsForm").GetTextWithFallback("ResetToDefault_Dialog_Title", translator.Language),
				MessageBoxButtons.YesNo, MessageBoxIcon.Question);

			if (result == DialogResult.Yes)
			{
				// Load advanced project settings

				var advancedSettingsDefaults = new ProjectOptions(
					SensorParameters.Normal,
					20, 3, 5);
				Advanced_ProjectOptionsControl.Options = advancedSettingsDefaults;
			}
		}

		private void OpenRecoveryFolder_Button_Click(object sender, EventArgs e)
		{
			// Close leaves DialogResult other than OK, so opening the folder discards every
			// unsaved edit.
			ProjectController.OpenAutoSaveFolder();
			Close();
		}

		internal static bool IsValidBleCaliperName(string str) {
			// Null or empty names are rejected before the regex runs.
			if (string.IsNullOrEmpty(str)) return false;

			return BleDeviceNameRegex.IsMatch(str);
		}

		internal static bool ContainsIgnoreCase(string str1, string str2)
		{
			// A null str1 gives -1 through the null-coalescing operator, so the result is false.
			return (str1?.IndexOf(str2, StringComparison.OrdinalIgnoreCase) ?? -1) != -1;
		}

		/// <summary>
		/// Rescans ports whenever the form regains activation while the caliper tab is shown, so
		/// ports that appear while the form is inactive get listed. The disposed and handle checks
		/// stop work on a form that is closing or not yet created.
		/// </summary>
		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);

			try
			{
				if (IsDisposed || !IsHandleCreated) { return; }

				if (Category_TabControl.SelectedTab == Caliper_TabPage)
				{
					caliperComboBoxHelper.PerformQuickSearch();
				}
			}
			catch (Exception ex)
			{
				FLog.Error("Failed to update serialPort comboBox on ApplicationOptionsForm!", ex);
			}
		}
	}
}
