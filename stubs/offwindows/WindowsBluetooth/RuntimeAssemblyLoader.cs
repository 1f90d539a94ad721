// Stand-in for the Windows Bluetooth LE runtime (the WinRT BLE stack that the program loads at run time), which
// exists only on Windows. Compiled into the main program only off Windows: BLE reports itself unsupported, so
// the program keeps to the classic serial ports.
using System;
using System.Threading.Tasks;

namespace Zennorio.Bluetooth.Reflection
{
    public static class RuntimeAssemblyLoader
    {
        public static bool IsSupportedOS(out string debugString)
        {
            debugString = "no Windows Bluetooth LE runtime on " + Environment.OSVersion;
            return false;
        }

        public static IBleSearchResults CreateBleSearch() =>
            throw new PlatformNotSupportedException("Bluetooth LE is not supported on this OS!");

        public static IReliableBleConnectionManager CreateBleConnectionManager(BleConnectionConfig config) =>
            throw new PlatformNotSupportedException("Bluetooth LE is not supported on this OS!");

        /// <summary>
        /// No Bluetooth LE runtime to turn the radios with: reports failure.
        /// </summary>
        public static Task<bool> TryTurnBluetoothRadios(bool on) => Task.FromResult(false);
    }
}
