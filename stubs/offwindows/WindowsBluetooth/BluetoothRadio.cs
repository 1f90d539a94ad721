// Stand-in for the Windows Bluetooth radio API, which exists only on Windows. Compiled into the main program only
// off Windows, where it reports that there is no radio.
using System;

namespace Zennorio.Bluetooth.Reflection
{
    public static class BluetoothRadio
    {
        public static bool HasDefaultRadio() => false;

        /// <summary>
        /// No radio to turn off and on again: reports failure.
        /// </summary>
        public static bool TryCycleDefaultRadio(TimeSpan offDuration) => false;
    }
}
