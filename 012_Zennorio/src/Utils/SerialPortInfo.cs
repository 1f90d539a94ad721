using System;
using System.Linq;
using Zennorio.Bluetooth.Reflection;

namespace Zennorio.Utils
{
    /// <summary>
    /// A serial port of this computer, with what is known about the device behind it.
    /// </summary>
    public struct SerialPortInfo
    {
        public SerialPortInfo(string portName, string displayName, string deviceName, string[] hardwareIDs, ulong? bluetoothAddress64, bool? isBluetoothOutgoing)
        {
            PortName = portName ?? throw new ArgumentNullException(nameof(portName));
            DisplayName = displayName;
            DeviceName = deviceName;
            HardwareIDs = hardwareIDs;
            BluetoothAddress64 = bluetoothAddress64;
            IsBluetoothOutgoing = isBluetoothOutgoing;
        }

        public string PortName { get; }

        /// <summary>
        /// The name shown to the user.
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        /// The device's own name (e.g. "USB Serial Port"); null when unknown.
        /// </summary>
        public string DeviceName { get; }

        public string[] HardwareIDs { get; }

        /// <summary>
        /// The Bluetooth address of the device when the port is a Bluetooth port.
        /// </summary>
        public ulong? BluetoothAddress64 { get; }

        /// <summary>
        /// Null when the port is not known to be a Bluetooth port.
        /// </summary>
        public bool? IsBluetoothOutgoing { get; }

        /// <summary>
        /// Lists the serial ports the system names, without asking the devices.
        /// </summary>
        public static SerialPortInfo[] FindQuick()
        {
            return System.IO.Ports.SerialPort.GetPortNames()
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(name => name, StringComparer.OrdinalIgnoreCase)
                .Select(name => new SerialPortInfo(name, name, null, null, null, null))
                .ToArray();
        }

        /// <summary>
        /// Adds what the Bluetooth stack knows to the ports of the same name: the device's
        /// Bluetooth name, address and direction. Ports with no Bluetooth match stay as they are.
        /// </summary>
        public static SerialPortInfo[] Merge(SerialPortInfo[] ports, BluetoothSerialPortInfo[] bluetoothPorts)
        {
            if (ports == null)
                throw new ArgumentNullException(nameof(ports));
            if (bluetoothPorts == null)
                return ports;

            return ports.Select(port =>
            {
                var bluetoothPort = bluetoothPorts.FirstOrDefault(bp => string.Equals(bp?.PortName?.Trim(), port.PortName.Trim(), StringComparison.OrdinalIgnoreCase));
                if (bluetoothPort == null)
                    return port;

                var displayName = string.IsNullOrEmpty(bluetoothPort.BluetoothName)
                    ? port.DisplayName
                    : port.PortName + " (" + bluetoothPort.BluetoothName + ")";
                return new SerialPortInfo(port.PortName, displayName, port.DeviceName ?? bluetoothPort.BluetoothName, port.HardwareIDs, bluetoothPort.BluetoothAddress, bluetoothPort.IsOutgoing);
            }).ToArray();
        }
    }
}
