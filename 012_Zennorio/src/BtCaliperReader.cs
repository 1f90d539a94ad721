/*
 * Turns lines from a serial device into caliper measurements and remembers which device to use in
 * the settings tree. The constructor subscribes to the view model's LineRead event. OnLineRead
 * first logs each line's raw bytes, then clears their high bits, matches the regex and raises
 * DataRead with the parsed length and battery values. BeginRead and StopReading only set the view
 * model's user intent, and Dispose disposes the view model once. The static pair
 * TryReadLastCaliperSerialDataSource and WriteCaliperSerialDataSource keep the chosen BLE device
 * or serial port under BtCaliperReaders/CheliceraeBtCaliperReader.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.Log;
using Zennorio.TimeRowReaders;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Zennorio
{
    public class BtCaliperReader : IDisposable
    {
        /// <summary>
        /// The match is not anchored, so text around it is allowed; for example "DATA = -12 mm,
        /// BAT=+3700 mV" yields groups "-12" and "+3700".
        /// </summary>
        private const string RegexPattern = @"\s*DATA\s*=\s*([\+-]?\d+)\s*mm\s*,\s*BAT\s*=\s*(\+?\d+)\s*mV\s*";

        internal const int DefaultBaudRate = 9600;

        /// <summary>
        /// The match ignores case, so "data=5MM,bat=3000mv" is accepted as well.
        /// </summary>
        static readonly Regex Regex = new Regex(RegexPattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// 0 while live and 1 once disposed; it is only touched through Interlocked.
        /// </summary>
        int _isDisposed;

        public BtCaliperReader()
        {
            VM = new SerialDeviceViewModel();
            VM.LineRead += OnLineRead;
        }

        /// <summary>
        /// The line string is ignored and only the bytes are parsed; exceptions thrown by DataRead
        /// subscribers also end up in these catch blocks.
        /// </summary>
        void OnLineRead(string line, byte[] bytes)
        {
            try
            {
                // Logging comes before parsing because parsing clears the high bits in the same
                // array, so the log still shows the bytes as received.
                LogRawCaliperLine(bytes);
                OnRawLineReceived(bytes);
            }
            catch (TimeoutException) { }
            catch (Exception ex) { FLog.Error("Unexpected caliper error!", ex); }
        }

        /// <summary>
        /// The disposed check sits outside the try, so ObjectDisposedException reaches the caller
        /// while errors from opening the port are only logged.
        /// </summary>
        public void BeginRead()
        {
            ThrowIfDisposed();

            try
            {
                VM.UserIntent = SerialDeviceViewModel.UserIntentOption.OpenAndRead;
            }
            catch (Exception ex) { FLog.Error("Failed to open BtCaliperReader!", ex); }
        }

        public void StopReading()
        {
            try
            {
                VM.UserIntent = SerialDeviceViewModel.UserIntentOption.Close;
            }
            catch (Exception ex) { FLog.Error("Failed to close BtCaliperReader!", ex); }
        }

        public event Action<CaliperMeasurement> DataRead;

        void OnRawLineReceived(byte[] bytes)
        {
            // This changes the event's byte array in place; a byte such as 0xC4 becomes 0x44
            // before decoding.
            string line = Get7bitAsciiString(bytes, bytes.Length);

            Match match = Regex.Match(line);
            if (!match.Success)
                return;

            // NumberStyles.Integer allows the leading sign; digits that overflow int make TryParse
            // fail, and the line is dropped without an event.
            if (!int.TryParse(match.Groups[1].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int length))
                return;

            if (!int.TryParse(match.Groups[2].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int battery))
                return;

            CaliperMeasurement measurement = new CaliperMeasurement(length, battery);

            DataRead?.Invoke(measurement);
        }

        /// <summary>
        ///     Similar to <see cref="Encoding.ASCII.GetString(byte[], int, int)"/>, but none of the bytes is copied into an
        /// intermediate buffer. Each of the first <paramref name="count"/> bytes is passed by reference to <see cref="ClearHighBit"/>,
        /// which performs the conversion in-place.
        /// </summary>
        static string Get7bitAsciiString(byte[] array, int count)
        {
            for (int i = 0; i < count; i++)
                ClearHighBit(ref array[i]);

            return Encoding.ASCII.GetString(array, 0, count);
        }

        internal SerialDeviceViewModel VM { get; }

        #region Serial Port Member Functions

        /// <summary>
        ///     Gets the stored caliper serial port.
        /// </summary>
        /// <param name="appSettings">Session state</param>
        /// <param name="serialDataSource">
        ///     If the return value of <see cref="TryReadLastCaliperSerialDataSource"/> is equal to <see langword="true"/>, then
        /// the value stored in <paramref name="serialDataSource"/> is the value of the parameter <paramref name="serialDataSource"/> that
        /// was passed to the last succeeded call of <see cref="WriteCaliperSerialDataSource"/>. Otherwise,
        /// <paramref name="serialDataSource"/> assumes a reasonable default value.
        /// </param>
        public static bool TryReadLastCaliperSerialDataSource(Zennorio.IApplicationSettings appSettings, out Gui.SerialPortComboBox.Selection serialDataSource)
        {
            // A null argument throws here, while missing settings objects only lead to the default
            // below.
            if (appSettings == null)
                throw new ArgumentNullException(nameof(appSettings));

            // With no stored reader object, the result is a non-BLE selection on COM1 and false.
            if (appSettings?.Root == null || !appSettings.Root.TryGetObject("BtCaliperReaders", out SettingObject btCaliperReaders)
                || !btCaliperReaders.TryGetObject("CheliceraeBtCaliperReader", out SettingObject cheliceraeBtCaliperReader))
            {
                serialDataSource = new Gui.SerialPortComboBox.Selection(false, "COM1", null, null);
                return false;
            }

            // Entries that have a PortName but no baud rate under either key name get BaudRate set
            // to 9600 before loading.
            if (cheliceraeBtCaliperReader.ContainsKey("PortName") && !cheliceraeBtCaliperReader.ContainsKey("BaudRate") && !cheliceraeBtCaliperReader.ContainsKey("BoudRate"))
                cheliceraeBtCaliperReader.AddValue("BaudRate").Write(DefaultBaudRate);

            // BLE data is tried before the serial port, so if both sets of keys were present the
            // BLE device would win.
            if (BleReader.TryLoadFrom(cheliceraeBtCaliperReader, out string address, out string name))
            {
                serialDataSource = new Gui.SerialPortComboBox.Selection(true, null, address, name);
                return true;
            }
            else if (SerialPortReader.TryLoadFrom(cheliceraeBtCaliperReader, out string port, out _))
            {
                serialDataSource = new Gui.SerialPortComboBox.Selection(false, port, null, null);
                return true;
            }

            serialDataSource = new Gui.SerialPortComboBox.Selection(false, "COM1", null, null);
            return false;
        }
        /// <summary>
        ///     Stores the caliper serial port once the user has confirmed it, e.g., by clicking, OK, Export etc.
        /// </summary>
        /// <param name="appSettings">Session state</param>
        /// <param name="serialDataSource">Value to storing Caliper serial port.</param>
        public static void WriteCaliperSerialDataSource(Zennorio.IApplicationSettings appSettings, in Gui.SerialPortComboBox.Selection? serialDataSource)
        {
            // A settings object with no root is skipped silently, unlike the read method, which
            // throws on null settings.
            if (appSettings?.Root == null)
                return;

            // A null selection removes the whole BtCaliperReaders object, so the next read falls
            // back to COM1.
            if (!serialDataSource.HasValue)
            {
                appSettings.Root.Remove("BtCaliperReaders");
                return;
            }

            SettingObject cheliceraeBtCaliperReader = appSettings.Root.GetOrSetObject("BtCaliperReaders").
                GetOrSetObject("CheliceraeBtCaliperReader");

            // All keys of both kinds are cleared first so that a switch from BLE to serial does
            // not leave BLE keys, which the read method would prefer.
            cheliceraeBtCaliperReader.Remove("BleDeviceAddress");
            cheliceraeBtCaliperReader.Remove("BleDeviceName");
            cheliceraeBtCaliperReader.Remove("PortName");
            cheliceraeBtCaliperReader.Remove("BaudRate");
            cheliceraeBtCaliperReader.Remove("BoudRate");
            if (serialDataSource.Value.IsBLE)
                BleReader.SaveTo(cheliceraeBtCaliperReader, serialDataSource.Value.BleAddress, serialDataSource.Value.BleName);
            else
                SerialPortReader.SaveTo(cheliceraeBtCaliperReader, serialDataSource.Value.PortName, DefaultBaudRate);
        }

        #endregion // Serial Port Member Functions

        /// <summary>
        /// The caller attributes are filled in at the call in OnLineRead, so the log entry points
        /// there and not here.
        /// </summary>
        static void LogRawCaliperLine(byte[] rawLineBytes, [CallerFilePath] string file = "", [CallerMemberName] string member = "", [CallerLineNumber] int line = 0)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Raw caliper line: \"");

            // Bytes from 32 to 126 are copied as characters except the double quote, which would
            // end the quoted text; all others become escapes, for example 13 gives \x0D and 34
            // gives \x22.
            foreach (byte b in rawLineBytes)
                AppendCharacter(sb, b, !PreserveCharacter(b));

            sb.Append('"');
            FLog.Debug(sb.ToString(), file: file, member: member, line: line);
        }
        const int DoubleQuoteCharacter = 34;
        static bool PreserveCharacter(byte raw)
        {
            return raw != DoubleQuoteCharacter && IsPrintableAscii(raw);
        }
        static bool IsPrintableAscii(byte raw)
        {
            const int FirstPrintableAscii = 32;
            const int LastRawPrintable = 126;
            return FirstPrintableAscii <= raw && raw <= LastRawPrintable;
        }
        static void AppendCharacter(StringBuilder sb, byte raw, bool escape)
        {
            if (!escape)
            {
                sb.Append((char)raw);
                return;
            }
            sb.Append("\\x");
            sb.Append(raw.ToString("X2", CultureInfo.InvariantCulture));
        }

        #region IDisposable Members

        /// <summary>
        /// CompareExchange with 0 and 0 never changes the field and serves as an atomic read.
        /// </summary>
        public bool IsDisposed => Interlocked.CompareExchange(ref _isDisposed, 0, 0) != 0;

        void ThrowIfDisposed()
        {
            if (IsDisposed)
                throw new ObjectDisposedException(null);
        }

        public void Dispose()
        {
            // Exchange sets the flag and returns the old value in one step, so only the first of
            // several concurrent calls goes on to dispose.
            bool alreadyDisposed = Interlocked.Exchange(ref _isDisposed, 1) != 0;
            if (alreadyDisposed)
                return;

            VM.Dispose();
            // Clearing the event drops all subscribers.
            DataRead = null;
        }

        #endregion // IDisposable Members

        /// <summary>
        /// Holds the two parsed integers: the length in millimetres and the battery in millivolts.
        /// </summary>
        public readonly struct CaliperMeasurement
        {
            internal CaliperMeasurement(int lengthInMM, int batteryInMV)
            {
                LengthMM = lengthInMM;
                BatteryMV = batteryInMV;
            }
            public int LengthMM { get; }
            public int BatteryMV { get; }
        }

        // In-place conversion from one representation to another.
        // No new instances or copies are created.
        internal static void ClearHighBit(ref byte b) 
        {
            // Make the value of any byte with a 1 in its most significant bit same as the value of the same byte
            // with a 0 in its most significant bit.

            b &= 0b0111_1111;
        }
    }
}
