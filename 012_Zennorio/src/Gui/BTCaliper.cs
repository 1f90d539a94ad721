/*
 * Shows a start or a stop button for a caliper reader and passes the reader's events on to the
 * control's owner. Assigning Reader subscribes to its data, intent, status and first-connect
 * events. Intent changes swap which button is visible, and intent, status and first-connect are
 * raised again as this control's own events. SetupTranslation supplies the settings and registry
 * that the start path reads, so it belongs before any start. Each measurement goes through
 * WinFormsUtils.TryBeginInvokeIfRequired with this control before DataRead is raised.
 */
using System;
using System.ComponentModel;

using System.Threading;
using System.Drawing;
using System.Windows.Forms;

using Zennorio.WinForms.Utils;
using Zennorio.Log;
using Zennorio.OldCommon;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D;
using Zennorio.ArborSonic3D.Utils.IO.Settings;

using Zennorio.Bluetooth.Reflection;
using Zennorio.TimeRowReaders;

namespace Zennorio.Gui
{
	public class BTCaliper : UserControl
	{
		EntryGroup control_entries;
		IApplicationSettings appSettings;
		IRegistry registry;

		private IContainer components;
		private Button StartBluetoothCaliper_Button;
		private Button StopBluetoothCaliper_Button;

		public BTCaliper()
		{
			InitializeComponent();
			// No reader is assigned yet, so this shows the start button disabled.
			UpdateStartStopButton();
		}

		public void SetupTranslation(ITranslator translator, IApplicationSettings settings, IRegistry reg)
		{
			appSettings = settings ?? throw new ArgumentNullException(nameof(settings));
			registry = reg ?? throw new ArgumentNullException(nameof(reg));

			control_entries = new EntryGroup(translator.GetCatalog("BluetoothCaliper"));

			control_entries.Add(new ControlEntry(StartBluetoothCaliper_Button));
			control_entries.Add(new ControlEntry(StopBluetoothCaliper_Button));
		}

		BtCaliperReader _reader;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public BtCaliperReader Reader
		{
			get => _reader;
			set
			{
				// A swap is refused only while the current device is open; a null reader or view
				// model yields null, which is not equal to false, so it counts as closed.
				if (_reader?.VM?.IsDeviceClosed == false)
					throw new InvalidOperationException($"Unable to change bt. caliper reader while current reader is still active!");

				if (_reader == value)
					return;

				// The previous reader is disposed, not just unsubscribed, so the control owns
				// every reader assigned to it.
				ReleaseReader();

				_reader = value;

				if (_reader != null)
				{
					_reader.DataRead += OnDataRead;
					_reader.VM.UserIntentChanged += OnUserIntentChanged;
					_reader.VM.DeviceStatusChanged += OnDeviceStatusChanged;
					_reader.VM.FirstConnectedAfterOpenIntent += OnFirstConnectedAfterOpenIntent;
				}

				UpdateStartStopButton();
				// Pushes the new reader's current intent and status through the handlers at once,
				// so the buttons and listeners match it; with no reader, Close and the default
				// status are reported.
				OnUserIntentChanged(_reader?.VM?.UserIntent ?? SerialDeviceViewModel.UserIntentOption.Close);
				OnDeviceStatusChanged(_reader?.VM?.DeviceStatus ?? default(SerialDeviceStatus));
			}
		}

		internal void ReleaseReader()
		{
			_reader?.Dispose(); ;
			_reader = null;
		}

		internal event Action<SerialDeviceViewModel.UserIntentOption> UserIntentChanged;
		internal event Action<SerialDeviceStatus> DeviceStatusChanged;
		internal event Action FirstConnectedAfterOpenIntent;

		private void OnUserIntentChanged(SerialDeviceViewModel.UserIntentOption newIntent)
		{
			UpdateStartStopButton();
			UserIntentChanged?.Invoke(newIntent);
		}

		private void OnDeviceStatusChanged(SerialDeviceStatus newStatus)
		{
			DeviceStatusChanged?.Invoke(newStatus);
		}

		private void OnFirstConnectedAfterOpenIntent()
		{
			FirstConnectedAfterOpenIntent?.Invoke();
		}

		public event Action<BtCaliperReader.CaliperMeasurement> DataRead;

		public void Stop()
		{
			Reader?.StopReading();
		}

		/// <summary>
		/// With no reader the start button is visible but disabled, OpenAndRead shows only the stop
		/// button, and any other intent shows an enabled start button.
		/// </summary>
		private void UpdateStartStopButton() {
			var userIntent = Reader?.VM?.UserIntent;

			if (userIntent == null)
			{
				StartBluetoothCaliper_Button.Visible = true;
				StartBluetoothCaliper_Button.Enabled = false;
				StopBluetoothCaliper_Button.Visible = false;
			}
			else if (userIntent == SerialDeviceViewModel.UserIntentOption.OpenAndRead)
			{
				StopBluetoothCaliper_Button.Visible = true;
				StopBluetoothCaliper_Button.Enabled = true;
				StartBluetoothCaliper_Button.Visible = false;
			}
			else
			{
				StartBluetoothCaliper_Button.Visible = true;
				StartBluetoothCaliper_Button.Enabled = true;
				StopBluetoothCaliper_Button.Visible = false;
			}
		}

		internal event Action<CancelEventArgs> BeforeStartClick;

		private void RaiseBeforeStartClick(out bool cancel)
		{
			// Cancel starts false, so with no subscriber the start goes ahead; any handler can set
			// it to true to veto.
			CancelEventArgs ea = new CancelEventArgs();
			ea.Cancel = false;
			BeforeStartClick?.Invoke(ea);
			cancel = ea.Cancel;
		}

		// triggered when 'Start Bluetooth Button' is pressed
		private void StartBluetoothButton_Click(object sender, EventArgs e)
		{
			try
			{
				RaiseBeforeStartClick(out bool cancel);
				if (cancel)
					return;

				// With no stored caliper source the options dialog opens, and only OK continues;
				// TryStart reads the settings again and returns quietly if there is still no
				// source.
				if (!BtCaliperReader.TryReadLastCaliperSerialDataSource(appSettings, out _))
				{
					DialogResult appSetupResult = ApplicationOptionsForm.ShowDialog(this, registry, true);
					if (appSetupResult != DialogResult.OK)
						return;
				}

				TryStart();
			}
			catch (Exception x)
			{
				FLog.Error($"Failed to start bt. caliper reader!", x);
			}
		}

		/// <summary>
		/// Requires Reader to be set; a null Reader throws inside the try and is only logged.
		/// </summary>
		public void TryStart()
		{
			try
			{
				if (!BtCaliperReader.TryReadLastCaliperSerialDataSource(appSettings, out SerialPortComboBox.Selection newSource))
					return;

				SerialPortComboBox.Selection currentSource = Reader.VM.SerialDevice.SerialDataSource;
				if (currentSource != newSource)
				{
					Reader.StopReading();
					// Reading is stopped and the background thread awaited before the source is
					// changed, so the change never happens while that thread runs.
					Reader.VM.WaitForBackgroundThreadToStop();
					Reader.VM.SerialDevice.SetSerialDataSource(newSource, 9600);
				}

				Reader.BeginRead();
			}
			catch (Exception x)
			{
				FLog.Error($"Failed to start bt. caliper reader!", x);
			}
		}

		// triggered when 'Stop Bluetooth Button' is pressed
		private void StopBluetoothButton_Click(object sender, EventArgs e)
		{
			Stop();
		}

		private void OnDataRead(BtCaliperReader.CaliperMeasurement measurement)
		{
			try
			{
				WinFormsUtils.TryBeginInvokeIfRequired(this, () =>
				{
					try
					{
						DataRead?.Invoke(measurement);
					}
					catch (ThreadAbortException)
					{
						// ignore
					}
				});
			}
			catch (ThreadAbortException)
			{
				// ignore
			}
		}

		/// <summary>
		/// Stops reading before disposing the reader, then clears the translation entries and drops
		/// the subscribers of the internal events.
		/// </summary>
		private void OnDispose()
		{
			Stop();
			_reader?.Dispose();
			_reader = null;
			control_entries?.Clear();
			UserIntentChanged = null;
			DeviceStatusChanged = null;
			FirstConnectedAfterOpenIntent = null;
			BeforeStartClick = null;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				OnDispose();
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BTCaliper));
			this.StartBluetoothCaliper_Button = new System.Windows.Forms.Button();
			this.StopBluetoothCaliper_Button = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// StartBluetoothCaliper_Button
			// 
			this.StartBluetoothCaliper_Button.Dock = System.Windows.Forms.DockStyle.Fill;
			this.StartBluetoothCaliper_Button.Image = ((System.Drawing.Image)(resources.GetObject("StartBluetoothCaliper_Button.Image")));
			this.StartBluetoothCaliper_Button.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.StartBluetoothCaliper_Button.Location = new System.Drawing.Point(0, 0);
			this.StartBluetoothCaliper_Button.Name = "StartBluetoothCaliper_Button";
			this.StartBluetoothCaliper_Button.Padding = new System.Windows.Forms.Padding(10, 0, 7, 0);
			this.StartBluetoothCaliper_Button.Size = new System.Drawing.Size(150, 29);
			this.StartBluetoothCaliper_Button.TabIndex = 21;
			this.StartBluetoothCaliper_Button.Text = "Start BT Caliper";
			this.StartBluetoothCaliper_Button.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.StartBluetoothCaliper_Button.UseVisualStyleBackColor = true;
			this.StartBluetoothCaliper_Button.Click += new System.EventHandler(this.StartBluetoothButton_Click);
			// 
			// StopBluetoothCaliper_Button
			// 
			this.StopBluetoothCaliper_Button.Dock = System.Windows.Forms.DockStyle.Fill;
			this.StopBluetoothCaliper_Button.Image = ((System.Drawing.Image)(resources.GetObject("StopBluetoothCaliper_Button.Image")));
			this.StopBluetoothCaliper_Button.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.StopBluetoothCaliper_Button.Location = new System.Drawing.Point(0, 0);
			this.StopBluetoothCaliper_Button.Name = "StopBluetoothCaliper_Button";
			this.StopBluetoothCaliper_Button.Padding = new System.Windows.Forms.Padding(10, 0, 7, 0);
			this.StopBluetoothCaliper_Button.Size = new System.Drawing.Size(150, 29);
			this.StopBluetoothCaliper_Button.TabIndex = 22;
			this.StopBluetoothCaliper_Button.Text = "Stop BT Caliper";
			this.StopBluetoothCaliper_Button.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.StopBluetoothCaliper_Button.UseVisualStyleBackColor = true;
			this.StopBluetoothCaliper_Button.Visible = false;
			this.StopBluetoothCaliper_Button.Click += new System.EventHandler(this.StopBluetoothButton_Click);
			// 
			// BTCaliper
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.StopBluetoothCaliper_Button);
			this.Controls.Add(this.StartBluetoothCaliper_Button);
			this.Name = "BTCaliper";
			this.Size = new System.Drawing.Size(150, 29);
			this.Click += new System.EventHandler(this.StopBluetoothButton_Click);
			this.ResumeLayout(false);
		}
	}
}
