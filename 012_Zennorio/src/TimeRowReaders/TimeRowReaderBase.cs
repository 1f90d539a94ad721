/*
 * Base class for time row readers. It owns a channel mixer and persists the subclass's
 * SerializedState as an XML file named after ShortName under the writable directory. OnRegister
 * loads that file and ignores any failure. SaveConfig and LoadConfig need Registry to resolve the
 * application paths. Subclasses push data out through two callback events using the protected
 * Raise helpers, and can drop all subscribers with ClearCallbacks.
 */
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.OldCommon;
using Zennorio.OldCommon.Module;
using System;
using System.IO;

namespace Zennorio.TimeRowReaders
{
    /// <summary> 
    /// Abstract base class for all time row readers.
    /// </summary>
    public abstract class TimeRowReaderBase : ServiceBase, ITimeRowReader
    {
        /// <summary>
        /// One mixer per reader instance, created in the constructor and handed out by
        /// ChannelMixer.
        /// </summary>
        private readonly TimeRowReaderChannelMixer mixer;

        public abstract string DisplayName { get; }
        public abstract string DisplayConnection { get; }
        public abstract void Initialize(int sensorCount, string extractionDirectoryPath);

        public abstract bool IsDisposed { get; }
        public abstract event DisposingEventHandler Disposing;
        public abstract void Dispose();

        public abstract ConfigMethod ConfigMethod { get; }
        public abstract IEditor GetConfigEditor(IRegistry registry);
        public abstract event EventHandler ConfigChanged;

        public TimeRowReaderBase()
        {
            this.mixer = new TimeRowReaderChannelMixer();
        }

        public override void OnRegister(IRegistry registry)
        {
            base.OnRegister(registry);

            // Any exception from loading is swallowed so that registration still completes;
            // SerializedState then keeps whatever the subclass had before.
            try
            {
                LoadConfig();
            }
            catch (Exception)
            {
            }
        }

        private string GetConfigFileName()
        {
            // For a ShortName of X, this gives <WritableDir>/Config/TimeReaders/X.config.
            string fileName = this.ShortName + ".config";
            return Path.Combine(Registry.GetPrefered<IApplicationPaths>().WritableDir, "Config", "TimeReaders", fileName);
        }

        public void SaveConfig()
        {
            // Registry is needed to look up IApplicationPaths, so calling this while Registry is
            // null fails here instead of inside the path lookup.
            Ensure.IsNotNull(this.Registry, nameof(this.Registry));

            string fileName = GetConfigFileName();
            string dirName = Path.GetDirectoryName(fileName);

            // The Config/TimeReaders folders are created on the first save, before the file is
            // written.
            if (!Directory.Exists(dirName))
            {
                Directory.CreateDirectory(dirName);
            }

            // SerializedState is read once here, so the file holds the state as of this call.
            using (XmlSettingFile settingFile = new XmlSettingFile(this.SerializedState, fileName))
            {
                settingFile.WriteFile();
            }
        }

        public void LoadConfig()
        {
            Ensure.IsNotNull(this.Registry, nameof(this.Registry));

            using (XmlSettingFile settingFile = new XmlSettingFile(GetConfigFileName()))
            {
                // The subclass setter receives the file's root node, and the file is disposed
                // right after.
                this.SerializedState = settingFile.Root;
            }
        }

        public abstract ISettingNode SerializedState { get; set; }

        public event ReadTimeRowCallback TimeRowCallback;
        public event ReadDeviceInfoCallback DeviceInfoCallback;

        /// <summary>
        /// Removes all subscribers from TimeRowCallback and DeviceInfoCallback.
        /// </summary>
        protected void ClearCallbacks()
        {
            // Assigning null to a field-like event removes every handler at once, which only the
            // declaring class can do, hence this protected helper.
            this.TimeRowCallback = null;
            this.DeviceInfoCallback = null;
        }

        /// <summary>
        /// Invokes TimeRowCallback.
        /// </summary>
        protected void RaiseTimeRowCallback(int[] data)
        {
            // With no subscribers this does nothing, and the delegate is read only once for the
            // call.
            TimeRowCallback?.Invoke(data);
        }

        /// <summary>
        /// Invokes DeviceInfoCallback.
        /// </summary>
        protected void RaiseDeviceInfoCallback(int voltage, double? latitude, double? longitude, DateTime? gpsTimestamp)
        {
            DeviceInfoCallback?.Invoke(voltage, latitude, longitude, gpsTimestamp);
        }

        public TimeRowReaderChannelMixer ChannelMixer { get { return this.mixer; } }
    }
}
