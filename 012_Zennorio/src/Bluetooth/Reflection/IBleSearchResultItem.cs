namespace Zennorio.Bluetooth.Reflection
{
    /// <summary>
    /// A BLE device found by a search.
    /// </summary>
    public interface IBleSearchResultItem
    {
        string BluetoothAddress { get; }

        /// <summary>
        /// The last advertised name; may be empty.
        /// </summary>
        string LastNameSeen { get; }

        /// <summary>
        /// True while the device is advertising.
        /// </summary>
        bool IsVisible { get; }
    }
}
