using System;

namespace Zennorio.Bluetooth.Reflection
{
    /// <summary>
    /// Keeps a GATT connection to one device open (reconnecting when it drops) and forwards the
    /// notifications of its characteristic.
    /// </summary>
    public interface IReliableBleConnectionManager : IDisposable
    {
        BtManagerStatus Status { get; }

        event Action<BtManagerStatus> StatusChanged;
        event BleNotifyHandler Notify;
        event BluetoothLogHandler DebugLog;
        event BluetoothLogHandler ErrorLog;

        void Start();
        void Stop();
    }
}
