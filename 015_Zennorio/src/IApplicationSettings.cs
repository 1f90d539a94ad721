/*
 * Application settings tree addressed by SettingPath. It offers typed reads, with or without a
 * default, and writes for bool, int, long, string and double, plus raw SettingValue access and
 * FlushToFile.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;

namespace Zennorio
{
	public interface IApplicationSettings
	{
		ISettingIOFile File { get; }
		SettingObject Root { get; }
		int FileVersion { get; }
		SettingValue this[SettingPath setting_path] { get; }
		bool ReadBoolean(SettingPath path);
		bool ReadBoolean(SettingPath path, bool default_value);
		void Write(SettingPath path, bool value);
		int ReadInt32(SettingPath path);
		int ReadInt32(SettingPath path, int default_value);
		long ReadInt64(SettingPath path);
		long ReadInt64(SettingPath path, long default_value);
		void Write(SettingPath path, int value);
		void Write(SettingPath path, long value);
		string ReadString(SettingPath path);
		string ReadString(SettingPath path, string default_value);
		void Write(SettingPath path, string value);
		double ReadDouble(SettingPath path);
		double ReadDouble(SettingPath path, double default_value);
		void Write(SettingPath path, double value);
		void FlushToFile();
		/// <summary>
		/// The create flag decides whether lookup may add the path; the indexer is what
		/// VelocityMapContentType uses to bind its resolution proxy.
		/// </summary>
		SettingValue FindValue(SettingPath setting_path, bool create);
	}
}
