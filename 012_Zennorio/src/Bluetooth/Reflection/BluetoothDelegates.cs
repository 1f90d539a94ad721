using System;

namespace Zennorio.Bluetooth.Reflection
{
    /// <summary>
    /// A log message of the Bluetooth layer with the caller's source position.
    /// </summary>
    public delegate void BluetoothLogHandler(string message, Exception exception, string file, string member, int line);

    public delegate void BluetoothUnhandledExceptionHandler(Exception exception, string file, string member, int line);

    /// <summary>
    /// A value notified by the device's GATT characteristic.
    /// </summary>
    public delegate void BleNotifyHandler(DateTimeOffset timestamp, IBleValue value);
}
