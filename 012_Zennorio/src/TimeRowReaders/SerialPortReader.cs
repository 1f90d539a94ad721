using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Text;
using System.Threading;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Log;

namespace Zennorio.TimeRowReaders
{
    /// <summary>
    /// Wraps a SerialPort with status events, an enforced wait before reopening, and persistence of
    /// port name and baud rate.
    /// </summary>
    internal class SerialPortReader : ISerialDataReader, IDisposable
    {
        /// <summary>
        /// Placeholder port name meaning "no port chosen". CanOpen is false while it is set.
        /// </summary>
        private const string UnsetPortName = "COM9999";
        /// <summary>
        /// Set to 1 once by Dispose. The Interlocked exchange makes a second or concurrent Dispose
        /// a no-op.
        /// </summary>
        private int _isDisposed;

        internal static bool IsInvalidPortName(string portName)
        {
            return string.IsNullOrEmpty(portName) || string.Equals(portName, UnsetPortName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Code page 28591 maps each byte 0-255 to one char and back, so bytes are preserved.
        /// </summary>
        internal static Encoding DefaultEncoding => Encoding.GetEncoding(28591);

        internal SerialPortReader()
        {
            SerialPort = new System.IO.Ports.SerialPort()
            {
                PortName = UnsetPortName,
                BaudRate = 9600,
                DataBits = 8,
                StopBits = StopBits.One,
                Parity = Parity.None,
                ReadTimeout = 0,
                Encoding = DefaultEncoding,
            };
        }

        private System.IO.Ports.SerialPort SerialPort { get; }

        internal string PortName => SerialPort.PortName;
        internal int BaudRate => SerialPort.BaudRate;

        internal void Set(string portName, int? baudRate = null)
        {
            SerialPort.PortName = portName;
            if (baudRate.HasValue)
            {
                SerialPort.BaudRate = baudRate.Value;
            }
        }

        #region IDisposable Support

        public void Dispose()
        {
            bool isDisposed = (Interlocked.Exchange(ref _isDisposed, 1) != 0);
            if (isDisposed) return;

            try
            {
                SerialPort.Dispose();
            }
            catch (Exception ex)
            {
                FLog.Error("Failed to dispose of serial port!", ex);
            }
            // Closed is raised after disposing, and then all handlers are dropped so no further
            // events reach subscribers.
            RaiseStatusChanged(SerialDeviceStatus.Closed);
            StatusChanged = null;
        }

        public bool IsDisposed => (Interlocked.CompareExchange(ref _isDisposed, 0, 0) != 0);

        #endregion

        public bool CanOpen => !IsInvalidPortName(SerialPort.PortName);

        public event EventHandler<SerialDeviceStatus> StatusChanged;

        public string ConnectionName => SerialPort.PortName;

        public void ResetConnectionParameters()
        {
            SerialPort.PortName = UnsetPortName;
        }

        private void RaiseStatusChanged(SerialDeviceStatus newStatus)
        {
            StatusChanged?.Invoke(this, newStatus);
        }

        /// <summary>
        /// Static, so the reopen delay applies across all reader instances. Stored as UTC ticks in
        /// a long so Interlocked can read and write it atomically.
        /// </summary>
        private static DateTime LastClosedTime
        {
            get { return new DateTime(Interlocked.CompareExchange(ref _lastClosedTime, 0, 0), DateTimeKind.Utc); }
            set { Interlocked.Exchange(ref _lastClosedTime, value.ToUniversalTime().Ticks); }
        }

        private static readonly DateTime MinTime = new DateTime(0, DateTimeKind.Utc);

        private static readonly TimeSpan DurationBeforeReOpen = TimeSpan.FromSeconds(3);

        // Due to a bug in Windows 7 (and earlier verions) COM-port driver, the COM-port must not be opened for "a long time" after closing it! Currently this could take up to about 700-800 milliseconds!
        // Microsoft Support: "When a COM port is closed another port instantly reuses, the COM port fails to work correctly. After you close the port, do not immediately open it again and then read the port."
        private static long _lastClosedTime = MinTime.Ticks;

        // Due to a bug in Windows 10, WPF remains responsive during SerialPort.Open() operation. However, sometimes the WPF window has been observed to suddenly submit a closure - without any reason. As the WPF window remains responsive during said SerialPort.Open() operation, multi-threading somehow breaks the WPF window. According to some documents over Windows 8.1 and Windows 10 contain a bug in the operating system that can cause an incoming USB data-stream to interrupt any rendering and GUI processing done by the CPU/GPU for the currently opened application.
        //
        // Solution: A small delay when opening a port seems to have delayed (or resolved) the issue - perhaps because we then avoid opening the port when the data-cable is being deattached/attached?
        private void Delay_BeforeOpen()
        {
            // For example, if a port closed 1.2 s ago, this sleeps 1.8 s to reach the 3 s gap.
            // MinTime makes the gap large, so no wait happens.
            TimeSpan passed = DateTime.UtcNow - LastClosedTime;
            if (passed < DurationBeforeReOpen)
            {
                Thread.Sleep(DurationBeforeReOpen - passed);
            }
            // Reset so that a later open without a close in between does not wait again.
            LastClosedTime = MinTime;
        }

        private void SetLastClosedTime()
        {
            LastClosedTime = DateTime.UtcNow;
        }

        public void Open()
        {
            try
            {
                RaiseStatusChanged(SerialDeviceStatus.Connecting);
                Delay_BeforeOpen();
                openStopwatch.Restart();
                SerialPort.Open();
                FLog.Debug($"SerialPort.Open() success: {openStopwatch.ElapsedMilliseconds} ms");
                RaiseStatusChanged(SerialDeviceStatus.Opened);
            }
            catch (Exception ex)
            {
                FLog.Debug($"SerialPort.Open() failure: {openStopwatch.ElapsedMilliseconds} ms; {ex.GetType().Name}: {ex.Message}");
                // A failed open counts as a close, so the next attempt also waits out the full
                // delay.
                SetLastClosedTime();
                throw;
            }
        }

        private readonly Stopwatch openStopwatch = new Stopwatch();

        public void Close()
        {
            try
            {
                RaiseStatusChanged(SerialDeviceStatus.Closing);
                SerialPort.Close();
                RaiseStatusChanged(SerialDeviceStatus.Closed);
            }
            catch
            {
                RaiseStatusChanged(SerialDeviceStatus.Closed);
                throw;
            }
            finally
            {
                // Recorded even when Close throws, so the reopen delay always applies.
                SetLastClosedTime();
            }
        }

        public int BytesToRead => SerialPort.BytesToRead;

        public int Read(byte[] buffer, int offset, int count)
        {
            if (SerialPort.IsOpen)
            {
                try
                {
                    int c = SerialPort.Read(buffer, offset, count);
                    // A port found closed after a read counts as disconnected even if bytes
                    // arrived: the method falls through, closes, and returns 0.
                    if ((c > 0) && SerialPort.IsOpen)
                    {
                        return c;
                    }
                }
                catch (TimeoutException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Exceptions caused by the port being closed underneath the read are logged
                    // and end in the Close below. Exceptions while the port is still open
                    // propagate.
                    if (!SerialPort.IsOpen)
                    {
                        FLog.Warn("Exception thrown by SerialPort.Read is ignored, because SerialPort.IsOpen is false.", ex);
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            // Reached when the port is closed, no bytes were read, or the port closed during the
            // read. A 0 return always comes with Close and its Closed status.
            Close();
            return 0;
        }

        internal static class SettingNames
        {
            /// <summary>
            /// Misspelled key still accepted when loading older settings. Only the correct key is
            /// written.
            /// </summary>
            internal const string BaudRateTypo = "BoudRate";
            // ReSharper disable once InconsistentNaming
            internal const string BaudRate = nameof(BaudRate);
            internal const string PortName = nameof(PortName);
        }

        public void SaveTo(SettingObject setting)
        {
            SaveTo(setting, SerialPort.PortName, SerialPort.BaudRate);
        }

        public static void SaveTo(SettingObject setting, string portName, int baudRate)
        {
            if (setting == null) throw new ArgumentNullException(nameof(setting));
            setting.AddValue(SettingNames.PortName).Write(portName);
            setting.AddValue(SettingNames.BaudRate).Write(baudRate);
        }

        public void LoadFrom(SettingObject setting)
        {
            if (setting == null) throw new ArgumentNullException(nameof(setting));
            string portName = setting.GetValue(SettingNames.PortName).ReadString();
            Ensure.IsNotNull(portName, nameof(portName));
            SerialPort.PortName = portName;
            int baudRate = setting.GetValue(SettingNames.BaudRate).ReadInt32();
            // Zero passes this check. SerialPort rejects it itself when assigned.
            Ensure.IsNonNegative(baudRate, nameof(baudRate));
            SerialPort.BaudRate = baudRate;
        }

        public static bool TryLoadFrom(SettingObject setting, out string portName, out int baudRate)
        {
            portName = null;
            baudRate = -1;

            // Requires PortName and at least one of the two baud-rate keys. Because && binds
            // tighter than ||, this reads as: no setting, or no PortName, or neither baud key.
            if ((setting == null) || !setting.ContainsKey(SettingNames.PortName) || (!setting.ContainsKey(SettingNames.BaudRate)) && (!setting.ContainsKey(SettingNames.BaudRateTypo)))
                return false;

            portName = setting.GetValue(SettingNames.PortName).ReadString();
            Ensure.IsNotNull(portName, nameof(portName));
            // The correct spelling wins when both keys are present.
            if (setting.TryGetValue(SettingNames.BaudRate, out SettingValue settingBaudRate))
            {
                baudRate = settingBaudRate.ReadInt32();
            }
            else
            {
                baudRate = setting.GetValue(SettingNames.BaudRateTypo).ReadInt32(); // spelled with typo
            }
            Ensure.IsNonNegative(baudRate, nameof(baudRate));
            return true;
        }
    }
}
