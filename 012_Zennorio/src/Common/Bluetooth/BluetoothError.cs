/*
 * Lists Bluetooth failure kinds; Unspecified has value 0 and is therefore the default.
 */
namespace Zennorio.Common.Bluetooth
{
    enum BluetoothError
    {
        Unspecified,
        AdapterNotFound,
        AdapterDisabled,
        FailedToConnect,
        PermissionDenied,
        ParseError,
    }
}
