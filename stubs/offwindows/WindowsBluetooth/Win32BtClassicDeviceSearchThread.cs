// Stand-in for the Win32 Bluetooth Classic device inquiry (a thread that reports which paired devices are in
// range), which exists only on Windows. Compiled into the main program only off Windows: the one radio has no
// paired devices, so the search finds none and raises no update.
using System;
using System.Threading;

namespace Zennorio.Bluetooth.Reflection
{
    public class Win32BtClassicDeviceSearchThread
    {
        public struct SearchResult
        {
            public ulong BluetoothAddressUInt64 { get; }
        }

        private Win32BtClassicDeviceSearchThread()
        {
        }

        public static Win32BtClassicDeviceSearchThread StartNew(ThreadPriority priority) => new Win32BtClassicDeviceSearchThread();

        public event Action<SearchResult[]> Update;

        public void BeginStop()
        {
        }
    }
}
