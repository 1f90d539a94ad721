/*
 * Declares readers of timing rows from devices. A serial data reader opens a connection, reports
 * BytesToRead, reads into a caller buffer and raises StatusChanged. A time-row reader service is
 * initialized with a sensor count and an extraction folder, then delivers rows and device
 * information through callbacks.
 */
using System;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.OldCommon.Module;

namespace Zennorio.TimeRowReaders
{
    internal interface ISerialDataReader : IDisposable
    {
        bool IsDisposed { get; }
        bool CanOpen { get; }
        string ConnectionName { get; }
        void ResetConnectionParameters();
        void Open();
        void Close();
        int BytesToRead { get; }
        int Read(byte[] buffer, int offset, int count);
        event EventHandler<SerialDeviceStatus> StatusChanged;
        void SaveTo(SettingObject setting);
        void LoadFrom(SettingObject setting);
    }

    public interface ITimeRowReader : IService, IDisposableObject, IDisposable, IConfigurable, ISettingSerializable
    {
        string DisplayName { get; }
        string DisplayConnection { get; }
        void Initialize(int sensorCount, string extractionDirectoryPath);
        event ReadTimeRowCallback TimeRowCallback;
        event ReadDeviceInfoCallback DeviceInfoCallback;
        void SaveConfig();
        void LoadConfig();
        TimeRowReaderChannelMixer ChannelMixer { get; }
    }

    /// <summary>
    /// Latitude, longitude and GPS timestamp are nullable, so a callback may carry a voltage
    /// without a position or time.
    /// </summary>
    public delegate void ReadDeviceInfoCallback(int voltage, double? latitude, double? longitude, DateTime? gpsTimestamp);

    public delegate void ReadTimeRowCallback(int[] data);

    internal enum SerialDeviceStatus
    {
        Closed,
        WaitingForBluetooth,
        Connecting,
        Opened,
        Closing
    }
}
