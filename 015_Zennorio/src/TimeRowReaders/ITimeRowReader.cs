/*
 * Configurable, disposable device reader set up with a sensor count and an extraction directory.
 * It reports time rows and device info through events, saves and loads its config, and exposes a
 * channel mixer.
 */
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO.Settings;

namespace Zennorio.TimeRowReaders
{
	public interface ITimeRowReader : IDisposableObject, IConfigurable
	{
		// Name of the device
		string DisplayName { get; }

		// Way of reading the device. E.g., "COM3, 38400"
		string DisplayConnection { get; }

		void Initialize(int sensorCount, string extractionDirectoryPath);

		event ReadTimeRowCallback TimeRowCallback;
		event ReadDeviceInfoCallback DeviceInfoCallback;

		void SaveConfig();

		void LoadConfig();

		TimeRowReaderChannelMixer ChannelMixer { get; }
	}

	/// <summary>
	/// Device info carries a voltage plus latitude and longitude, either of which may be null.
	/// </summary>
	public delegate void ReadDeviceInfoCallback(int voltage, double? latitude, double? longitude);
}
