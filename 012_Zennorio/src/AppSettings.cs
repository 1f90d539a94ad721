using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Log;
using Zennorio.OldCommon.Module;
using System;
using System.Text;

namespace Zennorio
{
    /// <summary>
    /// The service is dedicated to carry the read/write of the current application settings.
    /// </summary>
    public class AppSettings : ServiceBase, IApplicationSettings
    {
        /// <summary>
        /// Highest settings-file version this code accepts; a newer file fails the check in
        /// OnRegister.
        /// </summary>
        const int c_iFileVersion = 1;

        /// <summary>
        /// Unused path constant; the properties below repeat the same literal.
        /// </summary>
        struct Variables
        {
            public const string CurrentDirectory = "/LastUsedData/Common/CurrentDirectory";
        }

        #region Fields

        string sFileName;

        XmlSettingFile file;
        SettingObject root;

        bool m_bIsDisposed;

        #endregion // Fields

        /// <summary>
        /// Initce the component.
        /// </summary>
        public AppSettings(string file_name)
        {
            this.sFileName = file_name;
        }
        /// <summary>
        /// The overriding of the OnRegister().
        /// </summary>
        /// <param name="registry"></param>
        public override void OnRegister(IRegistry registry)
        {
            base.OnRegister(registry);

            bool read;
            try
            {
                this.file = new XmlSettingFile(sFileName, Encoding.UTF8);
                read = file.Root != null;
            }
            catch (Exception ex)
            {
                FLog.Error("Failed to read settings file!", ex);
                read = false;
            }
            if (read)
            {
                root = (SettingObject)file.Root;
                // Reading FileVersion also writes the current version into a file that has none.
                Ensure.IsLessThanOrEqualTo(FileVersion, "this.FileVersion", c_iFileVersion, nameof(c_iFileVersion));
            }
            else
            {
                root = new SettingObject();
                file = new XmlSettingFile(root, sFileName, Encoding.UTF8);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// The implementation of the IsDisposed property.
        /// </summary>
        public bool IsDisposed
        {
            get { return m_bIsDisposed; }
        }
        /// <summary>
        /// The implementation of the Disposing event.
        /// </summary>
        public event DisposingEventHandler Disposing;
        /// <summary>
        /// The helper to raise the Disposing event.
        /// </summary>		
        protected void RaiseDisposing(bool bIsDisposeCall)
        {
            if (Disposing != null)
            {
                Disposing(this, new DisposingEventArgs(bIsDisposeCall));
                Disposing = null;
            }
        }
        /// <summary>
        /// Destructor.
        /// </summary>
        ~AppSettings()
        {
            Dispose(false);
        }
        /// <summary>
        /// The implementation of the Dispose().
        /// </summary>		
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The actuall implementation of the default Dispose pattern.
        /// </summary>
        protected virtual void Dispose(bool bIsDisposing)
        {
            if (!m_bIsDisposed)
            {
                RaiseDisposing(bIsDisposing);
                if (bIsDisposing)
                {
                    // Writes before the file is disposed; if writing throws, the object is not
                    // marked as disposed.
                    FlushToFile();
                    this.file?.Dispose();
                    this.file = null;
                }

                root = null;

                sFileName = null;

                m_bIsDisposed = true;
            }
        }
        #endregion // IDisposable Members

        /// <summary>
        /// The XML setting file this session is storing its settings in.
        /// </summary>
        public ISettingIOFile File { get => file; }
        /// <summary>
        /// The root setting object of the setting tree.
        /// </summary>
        public SettingObject Root { get => root; }

        /// <summary>
        /// The reader of the file version. The version is used to check the file integrity.
        /// </summary>
        public int FileVersion { get => root.GetOrSetValue(nameof(FileVersion), c_iFileVersion).ReadInt32(); }

        /// <summary>
        /// The finding of the value node at the specified path.
        /// </summary>
        /// <param name="setting_path">The path of the value node to find.</param>
        /// <param name="create">
        /// The indicator whether to create the intermediate nodes (parent nodes required for the
        /// setting_path) if they don't exist.
        /// </param>
        public SettingValue FindValue(SettingPath setting_path, bool create)
        {
            Ensure.IsTrue(setting_path.IsAbsolute, "setting_path.IsAbsolute");

            ISettingNode node = root.GetNodeAt(setting_path);
            if (node == null)
            {
                if (!create)
                    return null;
                // The walk starts from the root because the first node of the absolute path is
                // removed; for example "/A/B/C" creates A and B as objects and C as a value.
                node = root;

                SettingPath path = setting_path.RemoveFirst();
                while (!path.IsSingleNode)
                {
                    SettingPath p = path.FirstNode;
                    path = path.RemoveFirst();
                    ISettingNode n = node.GetNodeAt(p);
                    if (n != null)
                    {
                        if (!n.IsObject)
                            throw CallInfo.DecorateException(new ArgumentException("Path to a non-value node."));
                    }
                    else
                        n = ((SettingObject)node).AddObject(p.ToString());
                    node = n;
                }
                // An existing leaf that is not a value reaches the cast below without this check.
                ISettingNode v = node.GetNodeAt(path);
                if (v == null)
                    node = ((SettingObject)node).AddValue(path.ToString());
            }
            else
            if (!node.IsValue)
                throw CallInfo.DecorateException(new ArgumentException("Path to a non-value node."));
            return (SettingValue)node;
        }
        /// <summary>
        /// The indexer that returns a node by a path. The indexer is never null.
        /// </summary>
        /// <param name="setting_path">The node path.</param>
        /// <returns>
        /// A node (<see cref="SettingValue"/>) at the <paramref name="setting_path"/> or a new node if there
        /// was no node at a given path.
        /// </returns>
        public SettingValue this[SettingPath setting_path]
        {
            // Never returns null, but creates the node as a side effect of reading.
            get { return FindValue(setting_path, create: true); }
        }

        /// <summary>
        ///     The reader of the Boolean value at the specified value node path.
        /// </summary>
        /// <param name="path">The value node path.</param>
        /// <returns>
        ///     The Boolean value of the specified value node or <see langword="false"/> if there is
        /// no value node at the given path.
        /// </returns>
        public bool ReadBoolean(SettingPath path)
        {
            return FindValue(path, create: false)?.ReadBoolean() ?? false;
        }
        /// <summary>
        ///     The reader of the Boolean value at the specified value node path.
        /// </summary>
        /// <param name="path">The value node path.</param>
        /// <param name="default_value">
        ///     The value to return in case there is no value node or node value is not of type Boolean.
        /// </param>
        /// <returns>
        ///     The Boolean value of the specified value node or <paramref name="default_value"/> if there
        /// is no value node at the given path or node value is not of type Boolean. In the case where there is no value
        /// node at the given path or the value is not of type Boolean the <paramref name="default_value"/> is written to
        /// the node indecated by the path.
        /// </returns>
        public bool ReadBoolean(SettingPath path, bool default_value)
        {
            SettingValue node = FindValue(path, create: false);
            if (node == null || node.ValueType != SettingValueType.Boolean)
            {
                if (node == null)
                    node = FindValue(path, create: true);
                node.Write(default_value);
                return default_value;
            }
            return node.ReadBoolean();
        }
        public void Write(SettingPath path, bool value)
        {
            this[path].Write(value);
        }

        /// <summary>
        ///     The reader of the Int32 value at the specified value node path.
        /// </summary>
        /// <param name="path">The value node path.</param>
        /// <returns>
        ///     The Int32 value of the specified value node or :0 if there is
        /// no value node at the given path.
        /// </returns>
        public int ReadInt32(SettingPath path)
        {
            return FindValue(path, create: false)?.ReadInt32() ?? 0;
        }
        /// <summary>
        ///     The reader of the Int32 value at the specified value node path.
        /// </summary>
        /// <param name="path">The value node path.</param>
        /// <param name="default_value">
        ///     The value to return in case there is no value node or node value is not of type Int32.
        /// </param>
        /// <returns>
        ///     The Int32 value of the specified value node or <paramref name="default_value"/> if there is no value node at the
        /// given path or node value is not of type Int32. In the case where there is no value node at the given path or the value is not
        /// of type Int32 the <paramref name="default_value"/> is written to the node indecated by the path.
        /// </returns>
        public int ReadInt32(SettingPath path, int default_value)
        {
            SettingValue node = FindValue(path, create: false);
            if (node == null || node.ValueType != SettingValueType.Int)
            {
                if (node == null)
                    node = FindValue(path, create: true);
                node.Write(default_value);
                return default_value;
            }
            return node.ReadInt32();
        }
        /// <summary>
        ///     The reader of the Int64 value at the specified value node path.
        /// </summary>
        /// <param name="path">The value node path.</param>
        /// <returns>
        ///     The Int64 value of the specified value node or :0 if there is
        /// no value node at the given path.
        /// </returns>
        public long ReadInt64(SettingPath path)
        {
            return FindValue(path, create: false)?.ReadInt64() ?? 0L;
        }
        /// <summary>
        ///     The reader of the Int64 value at the specified value node path.
        /// </summary>
        /// <param name="path">The value node path.</param>
        /// <param name="default_value">
        ///     The value to return in case there is no value node or node value is not of type Int64.
        /// </param>
        /// <returns>
        ///     The Int64 value of the specified value node or <paramref name="default_value"/> if there is no value node at the
        /// given path or node value is not of type Int64. In the case where there is no value node at the given path or the value is not
        /// of type Int64 the <paramref name="default_value"/> is written to the node indecated by the path.
        /// </returns>
        public long ReadInt64(SettingPath path, long default_value)
        {
            SettingValue node = FindValue(path, create: false);
            if (node == null || node.ValueType != SettingValueType.Long)
            {
                if (node == null)
                    node = FindValue(path, create: true);
                node.Write(default_value);
                return default_value;
            }
            return node.ReadInt64();
        }
        public void Write(SettingPath path, int value)
        {
            this[path].Write(value);
        }
        public void Write(SettingPath path, long value)
        {
            this[path].Write(value);
        }

        /// <summary>
        ///     The reader of the String value at the specified value node path.
        /// </summary>
        /// <param name="path">The value node path.</param>
        /// <returns>
        ///     The String value of the specified value node or empty string if there is
        /// no value node at the given path.
        /// </returns>
        public string ReadString(SettingPath path)
        {
            return FindValue(path, create: false) is SettingValue value ? value.ReadString() : string.Empty;
        }
        /// <summary>
        ///     The reader of the String value at the specified value node path.
        /// </summary>
        /// <param name="path">The value node path.</param>
        /// <param name="default_value">
        ///     The value to return in case there is no value node or node value is not of type String.
        /// </param>
        /// <returns>
        ///     The String value of the specified value node or <paramref name="default_value"/> if there is no value node at the
        /// given path or node value is not of type String. In the case where there is no value node at the given path or the value is not
        /// of type String the <paramref name="default_value"/> is written to the node indecated by the path.
        /// </returns>
        public string ReadString(SettingPath path, string default_value)
        {
            SettingValue node = FindValue(path, create: false);
            if (node == null || node.ValueType != SettingValueType.String)
            {
                if (node == null)
                    node = FindValue(path, create: true);
                node.Write(default_value);
                return default_value;
            }
            return node.ReadString();
        }
        public void Write(SettingPath path, string value)
        {
            this[path].Write(value);
        }

        /// <summary>
        ///     The reader of the <see cref="double"/> value at the specified value node path.
        /// </summary>
        /// <param name="path">The value node path.</param>
        /// <returns>
        ///     The <see cref="double"/> value of the specified value node or :0 if there is
        /// no value node at the given path.
        /// </returns>
        public double ReadDouble(SettingPath path)
        {
            return FindValue(path, create: false)?.ReadDouble() ?? 0.0;
        }
        /// <summary>
        ///     The reader of the <see cref="double"/> value at the specified value node path.
        /// </summary>
        /// <param name="path">The value node path.</param>
        /// <param name="default_value">
        ///     The value to return in case there is no value node or node value is not of type <see cref="double"/>.
        /// </param>
        /// <returns>
        ///     The <see cref="double"/> value of the specified value node or <paramref name="default_value"/> if there is
        /// no value node at the given path or node value is not of type <see cref="double"/>. In the case where there is
        /// no value node at the given path or the value is not of type <see cref="double"/> the <paramref name="default_value"/>
        /// is written to the node indecated by the path.
        /// </returns>
        public double ReadDouble(SettingPath path, double default_value)
        {
            SettingValue node = FindValue(path, create: false);
            if (node == null || node.ValueType != SettingValueType.Double)
            {
                if (node == null)
                    node = FindValue(path, create: true);
                node.Write(default_value);
                return default_value;
            }
            return node.ReadDouble();
        }
        public void Write(SettingPath path, double value)
        {
            this[path].Write(value);
        }

        /// <summary>
        /// Writting the nodes to the storage.
        /// </summary>
        public void FlushToFile()
        {
            file.WriteFile();
        }

        #region ZENNORIO CHANGES 2015
        /// <summary>
        ///     The last used directory stored as settings.
        /// </summary>
        public string CurrentDirectory
        {
            get
            {
                // A missing directory is written back as an empty string, which the setter itself
                // would reject.
                return this.ReadString("/LastUsedData/Common/CurrentDirectory", string.Empty);
            }
            set
            {
                // Empty or whitespace-only directories are rejected, so the stored value changes
                // only to a real path.
                Ensure.IsNotNullOrEmptyOrHollow(value, nameof(value));
                this["/LastUsedData/Common/CurrentDirectory"].Write(value);
            }
        }
        /// <summary>
        /// The Boolean specify whether to use hardware acceleration. Note that usually we need to restart the program to apply this change.
        /// </summary>
        public bool SoftwareRenderOnly
        {
            get { return this.ReadBoolean("/Gui/SoftwareRenderOnly", false); }
            set { this["/Gui/SoftwareRenderOnly"].Write(value); }
        }
        #endregion // ZENNORIO CHANGES 2015
    }
}
