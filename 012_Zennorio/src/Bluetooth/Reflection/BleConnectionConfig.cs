using System;

namespace Zennorio.Bluetooth.Reflection
{
    /// <summary>
    /// What a connection manager connects to: the device address, the GATT service and the
    /// characteristic whose notifications are read.
    /// </summary>
    public class BleConnectionConfig
    {
        public enum ConnectOption
        {
            UseCache
        }

        public BleConnectionConfig(string deviceAddress, ConnectOption connectOption, Guid serviceUuid, Guid characteristicUuid, bool tryInstallBond)
        {
            if (string.IsNullOrEmpty(deviceAddress))
                throw new ArgumentException("Invalid address!", nameof(deviceAddress));

            DeviceAddress = deviceAddress;
            Option = connectOption;
            ServiceUuid = serviceUuid;
            CharacteristicUuid = characteristicUuid;
            TryInstallBond = tryInstallBond;
        }

        public string DeviceAddress { get; }
        public ConnectOption Option { get; }
        public Guid ServiceUuid { get; }
        public Guid CharacteristicUuid { get; }
        public bool TryInstallBond { get; }
    }
}
