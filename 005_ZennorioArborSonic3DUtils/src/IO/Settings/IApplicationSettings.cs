namespace Zennorio.ArborSonic3D.Utils.IO.Settings
{
    /// <summary>
    /// Represents the application settings.
    /// </summary>
    public interface IApplicationSettings
    {
        /// <summary>
        /// File the settings tree is read from and written to.
        /// </summary>
        ISettingIOFile File
        {
            get;
        }

        /// <summary>
        /// Get root object node.
        /// </summary>
        SettingObject Root
        {
            get;
        }

        /// <summary>
        /// Value node at the given path.
        /// </summary>
        SettingValue this[SettingPath setting_path]
        {
            get;
        }

        /// <summary>
        /// Version number of the settings file format.
        /// </summary>
        int FileVersion
        {
            get;
        }

        /// <summary>
        /// Read a boolean value from the settings tree.
        /// </summary>
        /// <param name="path">Path to boolean value.</param>
        /// <returns>Boolean value at given path.</returns>
        bool ReadBoolean(SettingPath path);

        /// <summary>
        /// Returns default_value instead of a stored value when nothing can be read at the path.
        /// </summary>
        bool ReadBoolean(SettingPath path, bool default_value);

        /// <summary>
        /// Stores the boolean at path in the settings tree.
        /// </summary>
        void Write(SettingPath path, bool value);

        /// <summary>
        /// Read an integer value from the settings tree.
        /// </summary>
        /// <param name="path">Path to integer value.</param>
        /// <returns>Integer value at given path.</returns>
        int ReadInt32(SettingPath path);

        /// <summary>
        /// Returns default_value when nothing can be read at the path.
        /// </summary>
        int ReadInt32(SettingPath path, int default_value);

        /// <summary>
        /// Reads a 64-bit integer value from the settings tree.
        /// </summary>
        long ReadInt64(SettingPath path);

        /// <summary>
        /// Returns default_value when nothing can be read at the path.
        /// </summary>
        long ReadInt64(SettingPath path, long default_value);

        void Write(SettingPath path, int value);

        void Write(SettingPath path, long value);

        /// <summary>
        /// Read a string value from the settings tree.
        /// </summary>
        /// <param name="path">Path to string value.</param>
        /// <returns>String value at given path.</returns>
        string ReadString(SettingPath path);

        /// <summary>
        /// Returns default_value when nothing can be read at the path.
        /// </summary>
        string ReadString(SettingPath path, string default_value);

        void Write(SettingPath path, string value);

        /// <summary>
        /// Read an double value from the settings tree.
        /// </summary>
        /// <param name="path">Path to double value.</param>
        /// <returns>Double value at given path.</returns>
        double ReadDouble(SettingPath path);

        /// <summary>
        /// Returns default_value when nothing can be read at the path.
        /// </summary>
        double ReadDouble(SettingPath path, double default_value);

        void Write(SettingPath path, double value);

        /// <summary>
        /// Writes the in-memory tree back out to the settings file.
        /// </summary>
        void FlushToFile();

        /// <summary>
        /// Looks up the value node at setting_path; create says whether a missing value may be
        /// created instead of being left absent.
        /// </summary>
        SettingValue FindValue(SettingPath setting_path, bool create);
    }
}
