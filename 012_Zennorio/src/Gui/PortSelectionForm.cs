/*
 * Lets the user choose one serial port or BLE device. SerialPortComboBoxHelper ties the combo box
 * and the "..." button to device search. OnLoad runs a quick search and then preselects the
 * previous source, and OnFormClosing stores the choice and stops any Bluetooth search.
 */
using System;
using System.Windows.Forms;
using Zennorio.OldCommon.Translation;
using Zennorio.TimeRowReaders;

namespace Zennorio.Gui
{
	/// <summary>
	/// Dialog for picking one serial port or BLE device by hand. It starts on LastSerialSource
	/// and, on OK, LastSerialSource holds the chosen entry.
	/// </summary>
	internal class PortSelectionForm : Form
	{
		private readonly Label port_Label;
		private readonly SerialPortComboBox portCombo;
		private readonly Button bluetooth_Button;
		private readonly Button ok_Button;
		private readonly Button cancel_Button;
		private readonly SerialPortComboBoxHelper portHelper;
		private EntryGroup entries;

		public PortSelectionForm()
		{
			var table = DialogLayout.Begin(this, "PortSelectionForm", "Select port", 3);
			port_Label = new Label { Name = "Port_Label", Text = "Port:", AutoSize = true, Anchor = AnchorStyles.Left };
			portCombo = new SerialPortComboBox { Width = 260, Height = 23 };
			bluetooth_Button = new Button { Name = "Bluetooth_Button", Text = "...", Width = 30 };
			table.Controls.Add(port_Label, 0, 0);
			table.Controls.Add(portCombo, 1, 0);
			table.Controls.Add(bluetooth_Button, 2, 0);

			DialogLayout.End(this, table, out ok_Button, out cancel_Button);

			portHelper = new SerialPortComboBoxHelper(this, portCombo, bluetooth_Button);
		}

		public void SetupTranslation(ITranslator translator)
		{
			portCombo.SetTranslator(translator);
			portHelper.SetupTranslation(translator);
			entries = new EntryGroup(translator.GetCatalog("PortSelectionForm"));
			entries.Add(new ControlEntry(this, "Title"));
			entries.Add(new ControlEntry(port_Label));
			entries.Add(new ControlEntry(ok_Button));
			entries.Add(new ControlEntry(cancel_Button));
		}

		/// <summary>
		/// The caller sets this before the form loads, because OnLoad reads it to choose the
		/// initial entry.
		/// </summary>
		public SerialPortComboBox.Selection LastSerialSource { get; set; }

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			portCombo.ShowProgressBar = false;
			// The quick search runs first, so HasPortName and ItemCount see the ports it found.
			portHelper.PerformQuickSearch();
			// Order of preference: the remembered BLE device when it has an address, then the
			// remembered port if it is currently listed, then the first item. With an empty list
			// nothing is selected.
			if (LastSerialSource.IsBLE && !string.IsNullOrEmpty(LastSerialSource.BleAddress))
			{
				// The previous device is registered before it is selected by address.
				portCombo.SetPreviouslySelectedBleDevice(LastSerialSource.BleAddress, LastSerialSource.BleName);
				portCombo.SelectBleAddress(LastSerialSource.BleAddress);
			}
			else if (!string.IsNullOrEmpty(LastSerialSource.PortName) && portCombo.HasPortName(LastSerialSource.PortName))
				portCombo.SelectPortName(LastSerialSource.PortName);
			else if (portCombo.ItemCount > 0)
				portCombo.SelectedIndex = 0;
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (DialogResult == DialogResult.OK)
			{
				var selection = portCombo.SelectedItem;
				// OK with nothing selected is turned into Cancel, so the caller never sees OK
				// together with an unchanged LastSerialSource.
				if (selection.HasValue)
					LastSerialSource = selection.Value;
				else
					DialogResult = DialogResult.Cancel;
			}
			// Runs on every close, whether OK or Cancel.
			portHelper.StopBluetoothDeviceSearch();
			base.OnFormClosing(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				entries?.Clear();
				portHelper.TeardownTranslation();
			}
			base.Dispose(disposing);
		}
	}
}
