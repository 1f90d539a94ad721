/*
 * Presents a BLE connection as an ISerialDataReader byte source. Notifications from the connection
 * manager are appended to an in-memory stream, and Read drains that stream. The device address and
 * name are stored as one atomically swapped pair. Changing or resetting them disposes the manager
 * and drops buffered bytes. Open then lazily creates a manager for the stored address and starts
 * it. Manager status changes are mapped to SerialDeviceStatus and raised on two events. The static
 * constructor checks OS support once and wires library logging. SaveTo and LoadFrom persist the
 * pair as two setting values.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.Bluetooth.Reflection;
using Zennorio.Log;
using Zennorio.WinForms.Utils;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Zennorio.TimeRowReaders
{
    internal class BleReader : ISerialDataReader, IDisposable
    {
        /// <summary>
        /// Shared by the notify callback, which appends at the end, and Read, which consumes from
        /// Position. Every use that changes it locks on it.
        /// </summary>
        private readonly MemoryStream notifyStream = new MemoryStream();
        private readonly byte[] notifyBuffer = new byte[1024];
        /// <summary>
        /// Address and name live in one tuple, so readers never see the address of one device
        /// paired with the name of another.
        /// </summary>
        private Tuple<string, string> _deviceAddressAndName;
        private static readonly Guid ServiceUuid;
        private static readonly Guid CharacteristicUuid;
        private IReliableBleConnectionManager _bleConnectionManager;
        /// <summary>
        /// 0 while live and 1 once disposed; an int so Interlocked can set it and read it.
        /// </summary>
        private int _isDisposed;

        internal BleReader()
        {
        }

        internal static bool IsSupported { get; }

        private static void ThrowIfBleNotSupported()
        {
            if (!IsSupported)
                throw new InvalidOperationException("BLE is not supported!");
        }

        static BleReader()
        {
            ServiceUuid = Guid.Parse("49535343-FE7D-4AE5-8FA9-9FAFD205E455");
            CharacteristicUuid = Guid.Parse("49535343-1E4D-4BD9-BA61-23C647249616");

            // If detection throws, IsSupported stays false, so every BLE entry point later throws
            // instead of touching the library.
            try
            {
                IsSupported = RuntimeAssemblyLoader.IsSupportedOS(out var debugString);
                if (IsSupported)
                    FLog.Debug("BLE is supported. (" + debugString + ")");
                else
                    FLog.Warn("BLE is NOT supported. (" + debugString + ")");

                if (IsSupported)
                {
                    BluetoothSettings.DebugLog += (msg, ex, file, member, line) =>
                    {
                        FLog.Debug("[BLE] " + msg, ex, file, member, line);
                    };

                    BluetoothSettings.UnhandledException += (ex, file, member, line) =>
                    {
                        FLog.Error("[BLE] Unhandled exception!", ex, file, member, line);
                    };

                    BluetoothSettings.LogAllAdvertisements = false;

                    BluetoothSettings.SetRunOnUIAsync(BeginInvokeOnUI);
                }
            }
            catch (Exception ex)
            {
                IsSupported = false;
                FLog.Error("Failed to determine if BLE is supported!", ex);
            }
        }

        private static void BeginInvokeOnUI(Action action)
        {
            // Any live form will do as the UI-thread target. With no such form, the action runs
            // synchronously on the calling thread.
            var anyOpenForm = Application.OpenForms
                .Cast<Form>()
                .Where(f => f.IsHandleCreated && !f.IsDisposed)
                .FirstOrDefault();
            if (anyOpenForm == null)
                action?.Invoke();
            else
                WinFormsUtils.TryBeginInvokeIfRequired(anyOpenForm, () => action?.Invoke());
        }

        public string DeviceAddress
        {
            get
            {
                ThrowIfDisposed();
                // CompareExchange with null for both value and comparand never changes the field.
                // It serves as an atomic read of the current tuple.
                var adr = Interlocked.CompareExchange(ref _deviceAddressAndName, null, null);
                if (adr == null)
                    return null;
                return adr.Item1;
            }
        }

        public string DeviceName
        {
            get
            {
                ThrowIfDisposed();
                var adr = Interlocked.CompareExchange(ref _deviceAddressAndName, null, null);
                if (adr == null)
                    return null;
                return adr.Item2;
            }
        }

        public void Set(string address, string name)
        {
            ThrowIfDisposed();

            if (string.IsNullOrEmpty(address))
                throw new ArgumentException("Invalid address!");
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Invalid name!");

            // Swapping in a new tuple and then releasing the manager makes the next Open connect
            // to the new address. Set does not reopen by itself.
            Interlocked.Exchange(ref _deviceAddressAndName, Tuple.Create(address, name));
            ReleaseConnectionManager();
        }

        public void ResetConnectionParameters()
        {
            ThrowIfDisposed();
            Interlocked.Exchange(ref _deviceAddressAndName, null);
            ReleaseConnectionManager();
        }

        public IReliableBleConnectionManager BleConnectionManager
        {
            get
            {
                ThrowIfDisposed();
                return Interlocked.CompareExchange(ref _bleConnectionManager, null, null);
            }
        }

        public BtManagerStatus BleStatus => BleConnectionManager?.Status ?? BtManagerStatus.Stopped;

        private void ReleaseConnectionManager()
        {
            // Exchange removes the manager before disposing it, so concurrent callers cannot
            // dispose the same instance twice.
            var currentConnectionManager = Interlocked.Exchange(ref _bleConnectionManager, null);
            currentConnectionManager?.Dispose();

            // Clearing the stream keeps bytes from the previous device out of later reads.
            lock (notifyStream)
                notifyStream.SetLength(0);
        }

        private void CreateConnectionManagerIfRequired()
        {
            ThrowIfBleNotSupported();

            var currentConnectionManager = BleConnectionManager;
            if (currentConnectionManager != null)
                return;

            // Built from the stored address. CanOpen reports whether one is set.
            var config = new BleConnectionConfig(DeviceAddress,
                BleConnectionConfig.ConnectOption.UseCache,
                ServiceUuid, CharacteristicUuid,
                tryInstallBond: true);
            currentConnectionManager = RuntimeAssemblyLoader.CreateBleConnectionManager(config);
            currentConnectionManager.DebugLog += (msg, ex, file, member, line) => { FLog.Debug("[BLE CONN MGR]" + msg, ex, file, member, line); };
            currentConnectionManager.ErrorLog += (msg, ex, file, member, line) => { FLog.Debug("[BLE CONN MGR]" + msg, ex, file, member, line); };
            // Handlers are attached before the manager is published and before Open calls Start on
            // it.
            currentConnectionManager.Notify += OnBleConnection_Notify;
            currentConnectionManager.StatusChanged += OnBleManagerStatusChhanged;

            Interlocked.Exchange(ref _bleConnectionManager, currentConnectionManager);
        }

        private void OnBleConnection_Notify(DateTimeOffset timestamp, IBleValue value)
        {
            if (IsDisposed)
                return;
            if (value == null || value.Length == 0)
                return;
            lock (notifyStream)
            {
                // Appends at the end, then restores the read position. Example: Length 10 and
                // Position 4 leave 6 unread bytes. A 20-byte value makes Length 30, Position goes
                // back to 4, and BytesToRead becomes 26.
                var oldPosition = notifyStream.Position;
                notifyStream.Seek(0, SeekOrigin.End);
                var valueOffset = 0;
                while (valueOffset < value.Length)
                {
                    // Copies in chunks of at most notifyBuffer.Length bytes, so values longer than
                    // 1024 bytes take several passes.
                    var numBytesCopied = value.CopyTo(notifyBuffer, 0, notifyBuffer.Length, valueOffset);
                    if (numBytesCopied == 0)
                        break; //Endless loop prevention.
                    notifyStream.Write(notifyBuffer, 0, numBytesCopied);
                    valueOffset += numBytesCopied;
                }

                notifyStream.Position = oldPosition;
            }
        }

        public bool IsDisposed => Interlocked.CompareExchange(ref _isDisposed, 0, 0) != 0;

        private void ThrowIfDisposed()
        {
            if (IsDisposed)
                throw new ObjectDisposedException(null);
        }

        public void Dispose()
        {
            // Exchange lets only the first call run the teardown; later calls return at once.
            var oldIsDisposed = Interlocked.Exchange(ref _isDisposed, 1) != 0;
            if (oldIsDisposed)
                return;

            // Must come before the stream is disposed, because releasing calls SetLength on it.
            ReleaseConnectionManager();

            lock (notifyStream)
                notifyStream.Dispose();

            // Subscribers receive a final Closed/Stopped notification before the public event list
            // is cleared.
            OnBleManagerStatusChhanged(BtManagerStatus.Stopped);
            StatusChanged = null;
        }

        public bool CanOpen
        {
            get
            {
                ThrowIfDisposed();
                return !string.IsNullOrEmpty(DeviceAddress);
            }
        }

        public string ConnectionName
        {
            get
            {
                ThrowIfDisposed();
                return DeviceName;
            }
        }

        public void Open()
        {
            ThrowIfDisposed();
            ThrowIfBleNotSupported();

            CreateConnectionManagerIfRequired();
            BleConnectionManager.Start();
        }

        public void Close()
        {
            ThrowIfDisposed();
            ThrowIfBleNotSupported();

            // Closing is raised only while the manager is active. The manager is stopped but kept,
            // so a later Open restarts the same instance.
            if (BleStatus != BtManagerStatus.Stopped)
            {
                RaiseStatusChanged(SerialDeviceStatus.Closing, null);
                BleConnectionManager.Stop();
            }
        }

        /// <summary>
        /// Unread bytes are the stream length minus the read position.
        /// </summary>
        public int BytesToRead => (Int32)(notifyStream.Length - notifyStream.Position);

        public int Read(byte[] buffer, int offset, int count)
        {
            ThrowIfDisposed();
            ThrowIfBleNotSupported();

            // With no manager, BleStatus falls back to Stopped, so this also returns 0 before the
            // first Open. BinarySerialPortLineReader treats 0 as having nothing to read.
            bool isClosed = (BleStatus == BtManagerStatus.Stopped);
            if (isClosed)
                return 0;

            lock (notifyStream)
                return notifyStream.Read(buffer, offset, count);
        }

        /// <summary>
        /// Backs the explicit ISerialDataReader event, which carries only SerialDeviceStatus. The
        /// public StatusChanged also carries the BLE status, or null when Close raises Closing.
        /// </summary>
        private event EventHandler<SerialDeviceStatus> serialStatusChanged;

        event EventHandler<SerialDeviceStatus> ISerialDataReader.StatusChanged
        {
            add => serialStatusChanged += value;
            remove => serialStatusChanged -= value;
        }

        public event EventHandler<(SerialDeviceStatus SerialDeviceStatus, BtManagerStatus? BleStatus)> StatusChanged;

        private void RaiseStatusChanged(SerialDeviceStatus serialDeviceStatus, BtManagerStatus? bleStatus)
        {
            serialStatusChanged?.Invoke(this, serialDeviceStatus);
            StatusChanged?.Invoke(this, (serialDeviceStatus, bleStatus));
        }

        private void OnBleManagerStatusChhanged(BtManagerStatus newBleStatus)
        {
            var newSerialStatus = ConvertStatus(newBleStatus);
            RaiseStatusChanged(newSerialStatus, newBleStatus);
        }

        private static SerialDeviceStatus ConvertStatus(BtManagerStatus bleStatus)
        {
            switch (bleStatus)
            {
                // Example: RetreiveDevice and ConnectingGatt both map to Connecting. Any value not
                // listed maps to Closed.
                case BtManagerStatus.Stopped:
                    return SerialDeviceStatus.Closed;
                case BtManagerStatus.WaitingForBluetoothRadio:
                    return SerialDeviceStatus.WaitingForBluetooth;
                case BtManagerStatus.RetreiveDevice:
                case BtManagerStatus.ConnectingGatt:
                    return SerialDeviceStatus.Connecting;
                case BtManagerStatus.Ready:
                    return SerialDeviceStatus.Opened;
                default:
                    return SerialDeviceStatus.Closed;
            }
        }

        internal static class SettingNames
        {
            /// <summary>
            /// nameof makes each key the same text as its constant's name.
            /// </summary>
            internal const string BleDeviceAddress = nameof(BleDeviceAddress);
            internal const string BleDeviceName = nameof(BleDeviceName);
        }

        public void SaveTo(SettingObject setting)
        {
            SaveTo(setting, DeviceAddress, DeviceName);
        }

        public static void SaveTo(SettingObject setting, string deviceAddress, string deviceName)
        {
            if (setting == null)
                throw new ArgumentNullException("setting");
            // Null values are written as empty strings, so both keys are always present.
            setting.AddValue(SettingNames.BleDeviceAddress).Write(deviceAddress ?? String.Empty);
            setting.AddValue(SettingNames.BleDeviceName).Write(deviceName ?? String.Empty);
        }

        public void LoadFrom(SettingObject setting)
        {
            if (setting == null)
                throw new ArgumentNullException("setting");
            string deviceAddress = null, deviceName = null;
            if (setting.ContainsKey(SettingNames.BleDeviceAddress))
                deviceAddress = setting.GetValue(SettingNames.BleDeviceAddress).ReadString();
            if (setting.ContainsKey(SettingNames.BleDeviceName))
                deviceName = setting.GetValue(SettingNames.BleDeviceName).ReadString();
            // A missing or empty value leaves the current device and connection untouched.
            // Otherwise Set replaces the pair and releases the manager.
            if (String.IsNullOrEmpty(deviceAddress) || String.IsNullOrEmpty(deviceName))
                return;

            Set(deviceAddress, deviceName);
        }

        public static bool TryLoadFrom(SettingObject setting, out string address, out string name)
        {
            address = null;
            name = null;
            if (setting == null || !setting.ContainsKey(SettingNames.BleDeviceAddress) || !setting.ContainsKey(SettingNames.BleDeviceName))
                return false;
            address = setting.GetValue(SettingNames.BleDeviceAddress).ReadString();
            name = setting.GetValue(SettingNames.BleDeviceName).ReadString();
            // Returns false if the setting is null or either key is missing. If a key holds an
            // empty string, the values read are still handed out, but the method returns false.
            return !String.IsNullOrEmpty(address) && !String.IsNullOrEmpty(name);
        }
    }
}
