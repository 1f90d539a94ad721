namespace Zennorio.Bluetooth.Reflection
{
    /// <summary>
    /// A COM port of a paired Bluetooth Classic (SPP) device. FindPorts asks the system's
    /// Bluetooth stack.
    /// </summary>
    public partial class BluetoothSerialPortInfo
    {
        public BluetoothSerialPortInfo(string portName, bool isOutgoing, string bluetoothName, ulong bluetoothAddress)
        {
            PortName = portName;
            IsOutgoing = isOutgoing;
            BluetoothName = bluetoothName;
            BluetoothAddress = bluetoothAddress;
        }

        public string PortName { get; }

        /// <summary>
        /// True for a port through which this computer connects to the device (not one where the
        /// device connects in).
        /// </summary>
        public bool IsOutgoing { get; }

        public string BluetoothName { get; }

        public ulong BluetoothAddress { get; }
    }
}
