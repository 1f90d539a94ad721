// Stand-in for the Windows Bluetooth radio API, which exists only on Windows. Compiled into the main program only
// off Windows, where it reports one radio (with no paired devices, see BluetoothSerialPortInfo.FindPorts).
using System;
using System.Threading;

namespace Zennorio.Bluetooth.Reflection
{
    public static class BluetoothRadio
    {
        public static bool HasDefaultRadio() => true;

        /// <summary>
        /// The one radio is off for the given time and on again: reports success.
        /// </summary>
        public static bool TryCycleDefaultRadio(TimeSpan offDuration)
        {
            Thread.Sleep(offDuration);
            return true;
        }
    }
}
