// Stand-in for the Windows Bluetooth stack's list of Bluetooth COM ports, which exists only on Windows. Compiled
// into the main program only off Windows, where no Bluetooth devices are paired.
namespace Zennorio.Bluetooth.Reflection
{
    public partial class BluetoothSerialPortInfo
    {
        public static BluetoothSerialPortInfo[] FindPorts() => new BluetoothSerialPortInfo[0];
    }
}
