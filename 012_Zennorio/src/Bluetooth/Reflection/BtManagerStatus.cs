namespace Zennorio.Bluetooth.Reflection
{
    /// <summary>
    /// State of a BLE connection manager, from stopped to a ready GATT connection.
    /// </summary>
    public enum BtManagerStatus
    {
        Stopped,
        Started,
        WaitingForBluetoothRadio,
        RetreiveDevice,
        ConnectingGatt,
        Ready
    }
}
