/*
 * Drives one serial data source, either a classic serial port reader or a BLE reader, by a
 * background loop that keeps bringing the device's last reported status in line with the user's
 * intent to open and read or to close. The nested ClassicOrLeDevice owns both readers, forwards
 * status changes only from the selected one and remembers the last status. Setting UserIntent to
 * OpenAndRead starts the repeatable background task, which opens the connection, reads lines
 * through a BinarySerialPortLineReader and raises LineRead, ReadTimeout and
 * StuckConnectingTimeout. Under Close intent the loop closes the connection and cancels itself
 * once the status is Closed. Flags shared between callers and the loop thread are ints read and
 * written with Interlocked.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.Bluetooth.Reflection;
using Zennorio.Gui;
using Zennorio.Log;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Zennorio.TimeRowReaders
{
	internal class SerialDeviceViewModel : IDisposable
	{
		/// <summary>
		/// Applies only while BLE is selected and the status stays Connecting under OpenAndRead
		/// intent.
		/// </summary>
		private static readonly TimeSpan StateStuckConnectingTimeout = TimeSpan.FromSeconds(40.0);

		/// <summary>
		/// Becomes 1 on the first Dispose call and is never reset.
		/// </summary>
		private int _isDisposed;

		private readonly BackgroundTask.Repeatable backgroundTask;

		/// <summary>
		/// Set by ResetStuckConnectingTimeout and consumed by the background loop through
		/// ShouldResetStuckConnectingTimeout.
		/// </summary>
		private int _resetStuckConnectingTimeout;

		/// <summary>
		/// Kept as an int so Interlocked can be used, and it starts as Close, so no background work
		/// runs before the first OpenAndRead.
		/// </summary>
		private int _userIntent = (int)SerialDeviceViewModel.UserIntentOption.Close;

		/// <summary>
		/// Rebuilt whenever the reader selection changes, and swapped in with Interlocked.Exchange.
		/// </summary>
		private BinarySerialPortLineReader lineReader;

		/// <summary>
		/// Armed when OpenAndRead is assigned and cleared the first time the status then becomes
		/// Opened.
		/// </summary>
		private int _isFirstConnectedAfterOpenIntent;

		internal SerialDeviceViewModel.ClassicOrLeDevice SerialDevice
		{
			get;
		}

		internal SerialDeviceStatus DeviceStatus
		{
			get
			{
				return this.SerialDevice.LastStatus;
			}
		}

		internal bool IsDeviceClosed
		{
			get
			{
				return this.DeviceStatus == SerialDeviceStatus.Closed;
			}
		}

		/// <summary>
		/// Subscribes straight to SerialDevice.StatusChanged, and subscriptions made after disposal
		/// are dropped because disposal has already cleared the handlers.
		/// </summary>
		internal event Action<SerialDeviceStatus> DeviceStatusChanged
		{
			add
			{
				if (this.IsDisposed)
				{
					return;
				}
				this.SerialDevice.StatusChanged += value;
			}
			remove
			{
				this.SerialDevice.StatusChanged -= value;
			}
		}

		/// <summary>
		/// Raises FirstConnectedAfterOpenIntent at most once per OpenAndRead assignment. Example:
		/// after OpenAndRead, Connecting then Opened raises it; a later Closed then Opened without
		/// setting the intent again does not.
		/// </summary>
		private void OnDeviceStatusChanged(SerialDeviceStatus newStatus)
		{
			if (newStatus == SerialDeviceStatus.Opened
				&& this.UserIntent == SerialDeviceViewModel.UserIntentOption.OpenAndRead
				&& this.IsFirstConnectedAfterOpenIntent)
			{
				this.IsFirstConnectedAfterOpenIntent = false;
				this.RaiseFirstConnectedAfterOpenIntent();
			}
		}

		internal SerialDeviceViewModel.UserIntentOption UserIntent
		{
			get
			{
				// CompareExchange with 0 and 0 is an atomic read that never changes the stored
				// value.
				return (SerialDeviceViewModel.UserIntentOption)Interlocked.CompareExchange(ref this._userIntent, 0, 0);
			}
			set
			{
				int newIntent = (int)value;
				// Exchange returns the previous value, so assigning the current intent again
				// returns early: nothing is logged, no event is raised and the first-connect flag
				// is not re-armed.
				int oldIntent = Interlocked.Exchange(ref this._userIntent, newIntent);
				if (newIntent == oldIntent)
				{
					return;
				}
				if (newIntent != (int)SerialDeviceViewModel.UserIntentOption.OpenAndRead)
				{
					FLog.Debug(string.Format("[USER INTENT] {0} --> {1}", (SerialDeviceViewModel.UserIntentOption)oldIntent, (SerialDeviceViewModel.UserIntentOption)newIntent), null);
				}
				else
				{
					string connectionName = SerialDevice?.SelectedSerialReader?.ConnectionName;
					FLog.Debug(string.Format("[USER INTENT] {0} --> {1} ({2})", (SerialDeviceViewModel.UserIntentOption)oldIntent, (SerialDeviceViewModel.UserIntentOption)newIntent, connectionName), null);
				}
				// The flag is armed before the task starts, so the first Opened status produced by
				// the loop finds it set.
				if (value == SerialDeviceViewModel.UserIntentOption.OpenAndRead)
				{
					this.IsFirstConnectedAfterOpenIntent = true;
					this.EnsureBackgroundThreadIsRunning();
				}
				// Copying the delegate first means an unsubscribe on another thread between the
				// null check and the call cannot lead to a null invocation.
				Action<SerialDeviceViewModel.UserIntentOption> action = this.UserIntentChanged;
				if (action != null)
				{
					action(value);
				}
			}
		}

		internal event Action<SerialDeviceViewModel.UserIntentOption> UserIntentChanged;

		/// <summary>
		/// The device constructor has already made its first selection before the
		/// IsBleSelectedChanged handler is attached, so OnSerialDeviceChanged is called directly to
		/// build the first line reader. The background task is created here but not started.
		/// </summary>
		internal SerialDeviceViewModel()
		{
			this.SerialDevice = new SerialDeviceViewModel.ClassicOrLeDevice();
			this.SerialDevice.IsBleSelectedChanged += new System.Action(this.OnSerialDeviceChanged);
			this.SerialDevice.StatusChanged += new Action<SerialDeviceStatus>(this.OnDeviceStatusChanged);
			this.OnSerialDeviceChanged();
			this.backgroundTask = new BackgroundTask.Repeatable(new Action<CancellationToken>(this.BackgroundWork));
		}

		internal bool IsDisposed
		{
			get
			{
				return Interlocked.CompareExchange(ref this._isDisposed, 0, 0) != 0;
			}
		}

		/// <summary>
		/// Only the first call does any work. The order matters: Close intent, then waiting for the
		/// loop to close the connection and report Closed, then disposing the readers, and last of
		/// all clearing the handlers, so subscribers still see the final events.
		/// </summary>
		public virtual void Dispose()
		{
			bool wasDisposed = Interlocked.Exchange(ref this._isDisposed, 1) != 0;
			if (!wasDisposed)
			{
				this.UserIntent = SerialDeviceViewModel.UserIntentOption.Close;
				this.WaitForBackgroundThreadToStop();
				this.SerialDevice.Dispose();
				this.ClearEventHandlers();
			}
		}

		private void ClearEventHandlers()
		{
			this.UserIntentChanged = null;
			this.FirstConnectedAfterOpenIntent = null;
			this.LineRead = null;
			this.ReadTimeout = null;
			this.StuckConnectingTimeout = null;
		}

		/// <summary>
		/// Restarts the task when a previous run was cancelled, for example by
		/// HandleUserIntent_Close, even if that run is still finishing.
		/// </summary>
		private void EnsureBackgroundThreadIsRunning()
		{
			if (!this.backgroundTask.IsRunning || this.backgroundTask.IsCancelled)
			{
				this.backgroundTask.StartNew(true);
			}
		}

		private void EnsureBackgroundThreadWillStop()
		{
			this.backgroundTask.Cancel();
		}

		/// <summary>
		/// Blocks until the current run returns, and that run closes the connection and reports
		/// Closed as it exits.
		/// </summary>
		internal void WaitForBackgroundThreadToStop()
		{
			this.EnsureBackgroundThreadWillStop();
			this.backgroundTask.WaitUntilCurrentTaskStops();
		}

		internal event Action StuckConnectingTimeout;

		internal void ResetStuckConnectingTimeout()
		{
			Interlocked.Exchange(ref this._resetStuckConnectingTimeout, 1);
		}

		/// <summary>
		/// Reading and clearing happen in one atomic step, so each reset request is consumed
		/// exactly once.
		/// </summary>
		internal bool ShouldResetStuckConnectingTimeout()
		{
			return Interlocked.Exchange(ref this._resetStuckConnectingTimeout, 0) != 0;
		}

		/// <summary>
		/// Each iteration takes one snapshot of the intent and the status, so the stuck check and
		/// the intent handlers act on the same values.
		/// </summary>
		private void BackgroundWork(CancellationToken cancellationToken)
		{
			try
			{
				SerialDeviceStatus lastSeenStatus = (SerialDeviceStatus)(-1);
				DateTime stuckTimerStart = new DateTime(0L, DateTimeKind.Utc);
				while (!cancellationToken.IsCancellationRequested)
				{
					SerialDeviceViewModel.UserIntentOption userIntent = this.UserIntent;
					SerialDeviceStatus deviceStatus = this.DeviceStatus;
					// The timer restarts on every observed status change, so it measures the time
					// spent in the current status.
					if (lastSeenStatus != deviceStatus)
					{
						lastSeenStatus = deviceStatus;
						stuckTimerStart = DateTime.UtcNow;
					}
					// The flag is consumed on every iteration, so a reset requested while the
					// status is not Connecting is discarded.
					if (this.ShouldResetStuckConnectingTimeout() && lastSeenStatus == SerialDeviceStatus.Connecting)
					{
						stuckTimerStart = DateTime.UtcNow;
					}
					// Example: BLE is selected, the intent is OpenAndRead and the status entered
					// Connecting at t=0. The event fires at t=40 s, the timer restarts, and it
					// fires again at t=80 s if the status is still Connecting.
					if (userIntent == SerialDeviceViewModel.UserIntentOption.OpenAndRead
						&& lastSeenStatus == SerialDeviceStatus.Connecting
						&& this.SerialDevice.IsBleSelected
						&& DateTime.UtcNow - stuckTimerStart >= SerialDeviceViewModel.StateStuckConnectingTimeout)
					{
						Action stuckConnectingTimeout = this.StuckConnectingTimeout;
						if (stuckConnectingTimeout != null)
						{
							stuckConnectingTimeout();
						}
						stuckTimerStart = DateTime.UtcNow;
					}
					if (userIntent == SerialDeviceViewModel.UserIntentOption.OpenAndRead)
					{
						this.HandleUserIntent_OpenAndRead(deviceStatus);
					}
					else if (userIntent == SerialDeviceViewModel.UserIntentOption.Close)
					{
						this.HandleUserIntent_Close(deviceStatus);
					}
					else
					{
						// This exception leaves the loop through the outer catch, which only logs
						// it, so the closing steps after the loop do not run.
						throw new NotImplementedException(string.Format("Unknown {0}: {1}!", "UserIntentOption", userIntent));
					}
				}
				// Runs after cancellation. Because RaiseStatusChanged drops repeated values,
				// subscribers are notified only if the status was not already Closed.
				this.TryCloseConnection();
				this.SerialDevice.RaiseStatusChanged(SerialDeviceStatus.Closed, "SerialDeviceViewModel.BackgroundWork end");
			}
			catch (Exception ex)
			{
				FLog.Error("Unhandled exception caught from background thread!", ex);
			}
		}

		/// <summary>
		/// Closed starts a connection; Connecting starts one again only for the classic port, while
		/// BLE waits and relies on the stuck timeout; Opened reads once; Closing and
		/// WaitingForBluetooth wait.
		/// </summary>
		private void HandleUserIntent_OpenAndRead(SerialDeviceStatus currentDeviceStatus)
		{
			bool isBleSelected = this.SerialDevice.IsBleSelected;
			bool shouldStartConnection;
			switch (currentDeviceStatus)
			{
				case SerialDeviceStatus.Closed:
					shouldStartConnection = true;
					break;
				case SerialDeviceStatus.Connecting:
					// The expression equals !isBleSelected.
					shouldStartConnection = (!isBleSelected || false);
					break;
				case SerialDeviceStatus.Opened:
					this.TryReadFromConnection();
					return;
				case SerialDeviceStatus.Closing:
					shouldStartConnection = false;
					break;
				case SerialDeviceStatus.WaitingForBluetooth:
					shouldStartConnection = false;
					break;
				default:
					throw new NotImplementedException(string.Format("Unknown {0}: {1}!", "SerialDeviceStatus", currentDeviceStatus));
			}
			if (shouldStartConnection)
			{
				this.TryStartConnection();
				return;
			}
			// The pause keeps the loop from spinning while it waits for the status to change.
			Thread.Sleep(50);
		}

		/// <summary>
		/// At Closed the loop cancels itself and ends after this iteration; at Closing it polls
		/// every 20 ms; in any other status it asks the reader to close.
		/// </summary>
		private void HandleUserIntent_Close(SerialDeviceStatus currentDeviceStatus)
		{
			if (currentDeviceStatus == SerialDeviceStatus.Closed)
			{
				this.EnsureBackgroundThreadWillStop();
				return;
			}
			if (currentDeviceStatus == SerialDeviceStatus.Closing)
			{
				Thread.Sleep(20);
				return;
			}
			this.TryCloseConnection();
		}

		/// <summary>
		/// Failures are only logged, and the next iteration tries again if the status is still
		/// Closed.
		/// </summary>
		private void TryStartConnection()
		{
			try
			{
				this.SerialDevice.SelectedSerialReader.Open();
			}
			catch (Exception ex)
			{
				FLog.Error("Failed to start connection!", ex);
			}
		}

		private void TryCloseConnection()
		{
			try
			{
				SerialDeviceStatus deviceStatus = this.DeviceStatus;
				// Skipping Closed and Closing keeps the loop from sending Close again while a
				// close is already under way.
				if (deviceStatus == SerialDeviceStatus.Closed || deviceStatus == SerialDeviceStatus.Closing)
				{
					return;
				}
				this.SerialDevice.SelectedSerialReader.Close();
			}
			catch (Exception ex)
			{
				FLog.Error("Failed to close connection!", ex);
			}
		}

		/// <summary>
		/// Reads at most one line per call and pauses 20 ms when nothing arrived while the device
		/// is still Opened. Any failure other than a timeout closes the connection, and under
		/// OpenAndRead the loop reopens it once the status is Closed.
		/// </summary>
		private void TryReadFromConnection()
		{
			try
			{
				bool lineRead;
				this.ReadLine(out lineRead);
				if (!lineRead && this.DeviceStatus == SerialDeviceStatus.Opened)
				{
					Thread.Sleep(20);
				}
			}
			catch (Exception ex)
			{
				FLog.Error("Failed to read from connection!", ex);
				this.TryCloseConnection();
			}
		}

		/// <summary>
		/// Wraps the currently selected reader with SerialPortReader.DefaultEncoding, and runs
		/// whenever the selection changes.
		/// </summary>
		private void OnSerialDeviceChanged()
		{
			BinarySerialPortLineReader newLineReader = new BinarySerialPortLineReader(this.SerialDevice.SelectedSerialReader, SerialPortReader.DefaultEncoding);
			Interlocked.Exchange<BinarySerialPortLineReader>(ref this.lineReader, newLineReader);
		}

		/// <summary>
		/// A TimeoutException raises ReadTimeout and counts as nothing read. An empty byte array
		/// also means nothing was read and raises no event; otherwise the text and the raw bytes
		/// are passed on together.
		/// </summary>
		private void ReadLine(out bool lineRead)
		{
			KeyValuePair<string, byte[]> keyValuePair;
			try
			{
				this.lineReader.Read(out keyValuePair);
			}
			catch (TimeoutException)
			{
				this.RaiseReadTimeout();
				lineRead = false;
				return;
			}
			string line = keyValuePair.Key;
			byte[] bytes = keyValuePair.Value;
			lineRead = (bytes.Length != 0);
			if (!lineRead)
			{
				return;
			}
			this.RaiseLineRead(line, bytes);
		}

		internal event Action FirstConnectedAfterOpenIntent;

		private bool IsFirstConnectedAfterOpenIntent
		{
			get
			{
				return Interlocked.CompareExchange(ref this._isFirstConnectedAfterOpenIntent, 0, 0) != 0;
			}
			set
			{
				Interlocked.Exchange(ref this._isFirstConnectedAfterOpenIntent, value ? 1 : 0);
			}
		}

		/// <summary>
		/// Handler exceptions are logged and swallowed so a failing subscriber cannot break the
		/// status notification.
		/// </summary>
		private void RaiseFirstConnectedAfterOpenIntent()
		{
			try
			{
				Action firstConnectedAfterOpenIntent = this.FirstConnectedAfterOpenIntent;
				if (firstConnectedAfterOpenIntent != null)
				{
					firstConnectedAfterOpenIntent();
				}
			}
			catch (Exception ex)
			{
				FLog.Error("Failed to raise FirstConnectedAfterOpenIntent event!", ex);
			}
		}

		internal event Action<string, byte[]> LineRead;

		internal event Action ReadTimeout;

		/// <summary>
		/// Handler exceptions are logged here so they do not reach TryReadFromConnection, which
		/// would otherwise close the connection.
		/// </summary>
		private void RaiseLineRead(string line, byte[] bytes)
		{
			try
			{
				Action<string, byte[]> lineRead = this.LineRead;
				if (lineRead != null)
				{
					lineRead(line, bytes);
				}
			}
			catch (Exception ex)
			{
				FLog.Error("Failed to raise LineRead event!", ex);
			}
		}

		private void RaiseReadTimeout()
		{
			try
			{
				Action readTimeout = this.ReadTimeout;
				if (readTimeout != null)
				{
					readTimeout();
				}
			}
			catch (Exception ex)
			{
				FLog.Error("Failed to raise ReadTimeout event!", ex);
			}
		}

		/// <summary>
		/// Both readers are created up front and only one is selected at a time. _isBleSelected
		/// starts at -1 so that the first assignment of false counts as a change and resets the BLE
		/// reader's parameters.
		/// </summary>
		internal class ClassicOrLeDevice : IDisposable
		{
			internal int _isBleSelected;
			private int _lastStatus;
			private readonly object statusChangeLock = new object();
			private int _isDisposed;

			internal ClassicOrLeDevice()
			{
				this.SerialPortReader = new SerialPortReader();
				this.BleReader = new BleReader();
				this.SerialPortReader.StatusChanged += new EventHandler<SerialDeviceStatus>(this.SerialPort_StatusChanged);
				this.BleReader.StatusChanged += new EventHandler<(SerialDeviceStatus deviceStatus, BtManagerStatus? managerStatus)>(this.Ble_StatusChanged);
				this._isBleSelected = -1;
				this.IsBleSelected = false;
			}

			/// <summary>
			/// The setter throws unless LastStatus is Closed. On a real change it resets the
			/// parameters of the reader being deselected and then raises IsBleSelectedChanged.
			/// </summary>
			public bool IsBleSelected
			{
				get
				{
					return Interlocked.CompareExchange(ref this._isBleSelected, 0, 0) != 0;
				}
				set
				{
					SerialDeviceStatus lastStatus = this.LastStatus;
					if (lastStatus != SerialDeviceStatus.Closed)
					{
						throw new InvalidOperationException(string.Format("Unable to change serial reader while device is not closed! (status: {0})", lastStatus));
					}
					int newValue = value ? 1 : 0;
					int oldValue = Interlocked.Exchange(ref this._isBleSelected, newValue);
					if (newValue == oldValue)
					{
						return;
					}
					ISerialDataReader readerToReset = value ? this.SerialPortReader : this.BleReader;
					readerToReset.ResetConnectionParameters();
					Action isBleSelectedChanged = this.IsBleSelectedChanged;
					if (isBleSelectedChanged == null)
					{
						return;
					}
					isBleSelectedChanged();
				}
			}

			private SerialPortReader SerialPortReader
			{
				get;
			}

			private BleReader BleReader
			{
				get;
			}

			/// <summary>
			/// Chosen on every access from the current flag.
			/// </summary>
			internal ISerialDataReader SelectedSerialReader
			{
				get
				{
					if (!this.IsBleSelected)
					{
						return this.SerialPortReader;
					}
					return this.BleReader;
				}
			}

			internal event Action IsBleSelectedChanged;

			internal SerialDeviceStatus LastStatus
			{
				get
				{
					return (SerialDeviceStatus)Interlocked.CompareExchange(ref this._lastStatus, 0, 0);
				}
			}

			internal event Action<SerialDeviceStatus> StatusChanged;

			/// <summary>
			/// The lock keeps the exchange and its log entry together. Handlers run outside the
			/// lock, so one can run after a newer status has already been stored. A repeated status
			/// raises nothing, for example Closed followed by Closed.
			/// </summary>
			internal void RaiseStatusChanged(SerialDeviceStatus newStatus, string source)
			{
				bool changed;
				lock (this.statusChangeLock)
				{
					SerialDeviceStatus oldStatus = (SerialDeviceStatus)Interlocked.Exchange(ref this._lastStatus, (int)newStatus);
					changed = (newStatus != oldStatus);
					if (changed)
					{
						FLog.Debug(string.Format("[GUI] {0} --> {1} (source: {2})", oldStatus, newStatus, source), null);
					}
				}
				if (changed)
				{
					Action<SerialDeviceStatus> statusChanged = this.StatusChanged;
					if (statusChanged == null)
					{
						return;
					}
					statusChanged(newStatus);
				}
			}

			private void SerialPort_StatusChanged(object sender, SerialDeviceStatus newSerialPortStatus)
			{
				if (this.IsDisposed)
				{
					return;
				}
				// Status from the reader that is not selected is ignored, so it cannot overwrite
				// the selected reader's status.
				if (object.ReferenceEquals(this.SelectedSerialReader, this.SerialPortReader))
				{
					this.RaiseStatusChanged(newSerialPortStatus, "SerialPortReader.StatusChanged");
				}
			}

			private void Ble_StatusChanged(object sender, (SerialDeviceStatus deviceStatus, BtManagerStatus? managerStatus) newStatus)
			{
				if (this.IsDisposed)
				{
					return;
				}
				if (object.ReferenceEquals(this.SelectedSerialReader, this.BleReader))
				{
					// The Bluetooth manager status is recorded only in the log's source text.
					this.RaiseStatusChanged(newStatus.deviceStatus, string.Format("BleReader.StatusChanged: {0}", newStatus.managerStatus));
				}
			}

			internal bool IsDisposed
			{
				get
				{
					return Interlocked.CompareExchange(ref this._isDisposed, 0, 0) != 0;
				}
			}

			/// <summary>
			/// After the readers are disposed, Closed is reported to subscribers before their
			/// handlers are cleared.
			/// </summary>
			public void Dispose()
			{
				bool wasDisposed = Interlocked.Exchange(ref this._isDisposed, 1) != 0;
				if (!wasDisposed)
				{
					this.SerialPortReader.Dispose();
					this.BleReader.Dispose();
					this.RaiseStatusChanged(SerialDeviceStatus.Closed, "ClassicOrLeDevice.Dispose");
					this.ClearEventHandlers();
				}
			}

			private void ClearEventHandlers()
			{
				this.IsBleSelectedChanged = null;
				this.StatusChanged = null;
			}

			/// <summary>
			/// The classic settings are always saved; BLE settings are saved only when the BLE
			/// reader can open, and otherwise nothing is written.
			/// </summary>
			internal void SaveTo(SettingObject setting)
			{
				if (!this.IsBleSelected)
				{
					this.SerialPortReader.SaveTo(setting);
				}
				else if (this.BleReader.CanOpen)
				{
					this.BleReader.SaveTo(setting);
				}
			}

			/// <summary>
			/// A "BleDeviceAddress" key selects BLE. Both branches fail unless the status is
			/// Closed: through the IsBleSelected setter for BLE, and through the explicit check for
			/// classic.
			/// </summary>
			internal void LoadFrom(SettingObject setting)
			{
				if (setting.ContainsKey("BleDeviceAddress"))
				{
					this.IsBleSelected = true;
					this.BleReader.LoadFrom(setting);
					return;
				}
				if (this.LastStatus != SerialDeviceStatus.Closed)
				{
					throw new InvalidOperationException("Serial status must be Closed to deserialize serial port data!");
				}
				this.IsBleSelected = false;
				this.SerialPortReader.LoadFrom(setting);
			}

			internal SerialPortComboBox.Selection SerialDataSource
			{
				get
				{
					// Captures both readers' parameters whatever the selection.
					return new SerialPortComboBox.Selection(this.IsBleSelected, this.SerialPortReader.PortName, this.BleReader.DeviceAddress, this.BleReader.DeviceName);
				}
			}

			/// <summary>
			/// Selecting first makes this throw unless the status is Closed. BLE needs both an
			/// address and a name, or its parameters are reset instead; a null baudRate is passed
			/// through unchanged.
			/// </summary>
			internal void SetSerialDataSource(SerialPortComboBox.Selection value, int? baudRate = null)
			{
				this.IsBleSelected = value.IsBLE;
				if (this.IsBleSelected)
				{
					if (!string.IsNullOrEmpty(value.BleAddress) && !string.IsNullOrEmpty(value.BleName))
					{
						this.BleReader.Set(value.BleAddress, value.BleName);
						return;
					}
					this.BleReader.ResetConnectionParameters();
					return;
				}
				else
				{
					this.SerialPortReader.Set(value.PortName, baudRate);
				}
			}

			internal void SelectClassic(string portName, int? baudRate = null)
			{
				this.IsBleSelected = false;
				this.SerialPortReader.Set(portName, baudRate);
			}

			internal void SelectLE(string address, string name)
			{
				this.IsBleSelected = true;
				this.BleReader.Set(address, name);
			}

			/// <summary>
			/// Returns to the classic port and resets both readers' parameters.
			/// </summary>
			internal void ClearDataSource()
			{
				this.IsBleSelected = false;
				this.SerialPortReader.ResetConnectionParameters();
				this.BleReader.ResetConnectionParameters();
			}
		}

		/// <summary>
		/// The numeric values matter because the intent is stored as an int, and 0 is OpenAndRead.
		/// </summary>
		internal enum UserIntentOption
		{
			OpenAndRead = 0,
			Close = 1
		}
	}
}
