/*
 * Builds timing rows from lines received through a serial device view model, whose connect,
 * line-read and timeout events are subscribed in the constructor. Each connection after an open
 * intent resets session state and picks a new binary log file under the extraction directory, so
 * Initialize must have set that directory before the device connects. Every received line is
 * logged, then treated as metadata or as a time payload; payloads accumulate per box id and are
 * flushed through the channel mixer as a row callback. Settings persist through SerializedState,
 * and the config editor redirects the device's data source.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.Content;
using Zennorio.Controller;
using Zennorio.Log;
using Zennorio.OldCommon.Module;
using Zennorio.SerialPort;
using Zennorio.SerialPort.BrabeLor;
using Zennorio.TreeProperties;
using Zennorio.Utils;
using Zennorio.WinForms.Utils;

namespace Zennorio.TimeRowReaders
{
    public class SerialPortTimeRowReader : TimeRowReaderBase, ITimeRowReader
    {
        /// <summary>
        /// The view model lives as long as the reader and is disposed with it.
        /// </summary>
        public SerialPortTimeRowReader()
        {
            VM = new SerialDeviceViewModel();
            VM.FirstConnectedAfterOpenIntent += OnFirstConnectedAfterOpenIntent;
            VM.LineRead += OnLineRead;
            VM.ReadTimeout += OnReadTimeout;
        }

        private bool is_disposed;

        public override bool IsDisposed => is_disposed;

        public override event DisposingEventHandler Disposing;
        /// <summary>
        /// Handlers are dropped after one raise, so Disposing fires at most once.
        /// </summary>
        private void RaiseDisposing(bool is_disposing)
        {
            if (Disposing != null) {
                Disposing(this, new DisposingEventArgs(is_disposing));
                Disposing = null;
            }
        }

        ~SerialPortTimeRowReader()
        {
            if (!IsDisposed) {
                RaiseDisposing(false);
                VM?.Dispose();
                ClearCallbacks();
                is_disposed = true;
            }
        }

        /// <summary>
        /// The is_disposed guard makes repeated calls do nothing; the view model is disposed before
        /// callbacks are cleared.
        /// </summary>
        public override void Dispose()
        {
            if (!IsDisposed) {
                RaiseDisposing(true);
                VM?.Dispose();
                ClearCallbacks();
                is_disposed = true;
            }
        }

        internal SerialDeviceViewModel VM { get; }

        public override string DisplayName => "Serial reader";

        public override string DisplayConnection
        {
            get { return VM.SerialDevice.SelectedSerialReader.ConnectionName; }
        }

        /// <summary>
        /// The directory check comes first, so a missing directory throws ArgumentException before
        /// the sensor count is validated. sensorCount must be positive.
        /// </summary>
        public override void Initialize(int sensorCount, string extractionDirectoryPath)
        {
            if (!Directory.Exists(extractionDirectoryPath)) {
                throw new ArgumentException("Extraction directory does not exist! (" + extractionDirectoryPath + ")");
            }
            
            Validation.Ensure.IsPositive(sensorCount, nameof(sensorCount));
            this.sensorCount = sensorCount;
            extractionDirPath = extractionDirectoryPath;
        }

        public override ConfigMethod ConfigMethod => ConfigMethod.CustomEditor;

        /// <summary>
        /// The editor is seeded with the current data source and channel mixer. Its DataChanged
        /// handler stops the device before switching the source, and errors are logged rather than
        /// rethrown, so ConfigChanged is raised only when the switch succeeds.
        /// </summary>
        public override IEditor GetConfigEditor(IRegistry registry)
        {
            Validation.Ensure.IsNotDisposed(this, "this");
            Validation.Ensure.IsNotNull(registry, nameof(registry));

            var editor = new SerialPortTimeRowReaderConfig();
            editor.LastSerialSource = VM.SerialDevice.SerialDataSource;
            editor.SetupTranslation(registry.GetPrefered<OldCommon.Translation.ITranslator>());
            editor.SetInitialMappings(ChannelMixer);
            editor.DataChanged += (s, e) => {
                try {
                    // Stop all activity
                    VM.UserIntent = SerialDeviceViewModel.UserIntentOption.Close;
                    VM.WaitForBackgroundThreadToStop();

                    // Redirect to new data source
                    if (editor.LastSerialSource.HasValue) {
                        VM.SerialDevice.SetSerialDataSource(editor.LastSerialSource.Value);
                    }
                    else {
                        VM.SerialDevice.ClearDataSource();
                    }

                    // Communicate the change
                    ConfigChanged?.Invoke(this, EventArgs.Empty);
                }
                catch(Exception ex) {
                    FLog.Error("Error while changing reader from Editor!", ex);
                }
            };

            return editor;
        }

        public override event EventHandler ConfigChanged;


        /// <summary>
        /// Resets per-session state on each fresh connection. lastOpenAt plus the restarted
        /// stopwatch gives log timestamps that keep advancing even if the wall clock jumps.
        /// firstLineRead makes the next line write the header comments, and clearing lastVoltage
        /// stops a previous session's battery value from being reported.
        /// </summary>
        private void OnFirstConnectedAfterOpenIntent()
        {
            logFilePath = BinarySerialLogFile.GetUnusedFilePath(Path.Combine(extractionDirPath, "recordings"));
            firstLineRead = true;
            lastOpenAt = DateTime.UtcNow;
            stopwatch.Restart();
            lastLineTimestamp = DateTime.UtcNow;
            lastVoltage = null;
            timeRowBuilder.Clear();
        }

        private void OnLineRead(string line, byte[] bytes)
        {
            try {
                // The gap since the previous line is measured before anything else and is used
                // only in the time-payload branch.
                UpdateTimestamp(ref lastLineTimestamp, out var timeElapsedSinceLastLine);

                // Save layer metadata (if first line)
                if (firstLineRead) {
                    firstLineRead = false;
                    if (TryGetCurrentLayerParams(out var name, out var heightCm)) {
                        BinarySerialLogFile.AppendAsciiComment(logFilePath, BinarySerialLogFile.StandardComments.LayerName(name));
                        BinarySerialLogFile.AppendAsciiComment(logFilePath, BinarySerialLogFile.StandardComments.LayerHeightCm(heightCm));
                    }
                    
                    // Save current channel mixer setup
                    var mixerStringRepresentation = ChannelMixer.ToAsciiString();
                    BinarySerialLogFile.AppendAsciiComment(logFilePath, BinarySerialLogFile.StandardComments.ChannelRedirections(mixerStringRepresentation));
                }

                // Save received line
                BinarySerialLogFile.Append(logFilePath, lastOpenAt + stopwatch.Elapsed, bytes);

                F3DMetadata? metadata = null;
                // Lines with the start marker are parsed in the line format, and a failed parse is
                // only logged; other lines are tried as XML, and their errors are ignored.
                if (F3DMetadata.HasLineStartMarker(line)) {
                    if (F3DMetadata.TryParse(line, out var md, out var error))
                        metadata = md;
                    else {
                        #region
                        Log.FLog.Debug($"Failed to parse metadata line: {error}");
                        #endregion
                    }
                }
                else if (F3DMetadata.TryParseXml(line, out var md1, out var _)) {
                    metadata = md1;
                }

                // Battery voltage carries over from earlier metadata, but latitude, longitude and
                // GPS time come only from the current line.
                lastVoltage = metadata?.Battery ?? lastVoltage;
                double? latitude  = metadata?.GpsPosition?.Latitude;
                double? longitude = metadata?.GpsPosition?.Longitude;
                DateTime? gpsTimestamp = metadata?.GpsTimestamp;


                // If last thing was a metadata line!!!
                // Parse time or send metadata
                if (metadata != null && !timeRowBuilder.IsEmpty) {
                    // Send the timerow now!
                    SendAndClearTimeRow();
                    
                    // ...and send accompanying metadata
                    SendDeviceInfo(lastVoltage, latitude, longitude, gpsTimestamp);
                }
                else if (metadata != null && timeRowBuilder.IsEmpty) {
                    SendDeviceInfo(lastVoltage, latitude, longitude, gpsTimestamp);
                }
                // Time payload - collect it!
                else if (F3D_IN_LineParser.TryParse(line, out var parseResult)) {
                    // If time between lines has been long, we start recording from scratch
                    if (timeElapsedSinceLastLine > RawTimeRowBuilder.MaxTimeoutBetweenLines) {
                        timeRowBuilder.Clear();
                    }

                    // If the current box id ('A', 'B', ...) is already represented
                    // in the row being build, start a new time row...
                    if (timeRowBuilder.HasBoxId(parseResult.BoxId)) {
                        // Send the timerow now!
                        SendAndClearTimeRow();

                        // ...and send accompanying metadata
                        SendDeviceInfo(lastVoltage, latitude, longitude, gpsTimestamp);
                    }

                    // Simply add time...
                    timeRowBuilder.Set(parseResult.BoxId, parseResult.RawMicroseconds1, parseResult.RawMicroseconds2);

                    // ...check for row completion
                    var maxBoxIdExpected = ChannelMixer.GetMaxBoxIdExpected(sensorCount);
                    var timeRowBoxId = timeRowBuilder.LastBoxId;
                    if (timeRowBoxId == maxBoxIdExpected) {
                        // Send the timerow now! We are finished!!!!!!!!!!!
                        SendAndClearTimeRow();

                        // ...and send accompanying metadata
                        SendDeviceInfo(lastVoltage, latitude, longitude, gpsTimestamp);
                    }
                }
            }
            catch(Exception ex) {
                // A failing line is dropped after being logged; state already changed for it, such
                // as the timestamp and the log, stays.
                FLog.Debug("Failed to read from serial device!", ex); 
            }
        }

        /// <summary>
        /// A timeout only discards a stale partial row and never sends it. lastLineTimestamp is not
        /// updated here, so the measured gap keeps growing across successive timeouts.
        /// </summary>
        private void OnReadTimeout()
        {
            if (timeRowBuilder.IsEmpty)
                return;

            var currentTime = GetCurrentTimestamp(lastLineTimestamp);
            var timeElapsedSinceLastLine = currentTime - lastLineTimestamp;

            // If time between lines has been long, we start recording from scratch
            if (timeElapsedSinceLastLine > RawTimeRowBuilder.MaxTimeoutBetweenLines) {
                timeRowBuilder.Clear();
                return;
            }
        }
        #region main data datamember helpers
        /// <summary>
        /// Uses the first selected layer of the current project's "Tree" content, with the height
        /// taken from the Z of the layer plane's center. It returns false if any part is missing or
        /// on an exception, and name may already be set on that path, so callers must ignore the
        /// outputs when it returns false.
        /// </summary>
        private static bool TryGetCurrentLayerParams(out string name, out double heightCm)
        {
            name = null;
            heightCm = 0;

            try {
                var content = ProjectController.CurrentProjectContent;
                var currentLayer = ((TreeContent)content?.Find("Tree"))?.Layers?.FirstOrDefault(l => l.IsSelected);
                if (currentLayer == null) return false;

                // Name
                if (currentLayer.LayerName?.IsValid == true) {
                    name = currentLayer.LayerName.Value;
                }
                else return false;

                // height
                if (currentLayer.SpatialContent?.IsValid == true && currentLayer.SpatialContent.Value?.Plane?.IsValid == true) {
                    heightCm = currentLayer.SpatialContent.Value.Plane.Value.Center.Z;
                }
                else return false;

                return true;
            }
            catch(Exception ex) {
                FLog.Error("Failed to determine current layer!", ex);
                return false;
            }
        }

        /// <summary>
        /// Clamps to the last timestamp so a backwards clock step gives zero elapsed time: last
        /// 10:00:05 and now 10:00:03 returns 10:00:05.
        /// </summary>
        private static DateTime GetCurrentTimestamp(DateTime lastTimestamp)
        {
            var time = DateTime.UtcNow;
            return time >= lastTimestamp ? time : lastTimestamp;
        }

        private static void UpdateTimestamp(ref DateTime lastTimestamp, out TimeSpan elapsed)
        {
            var currentTime = GetCurrentTimestamp(lastTimestamp);
            elapsed = currentTime - lastTimestamp;
            lastTimestamp = currentTime;
        }

        /// <summary>
        /// The row is copied before mixing and clearing, so the raised row is independent of the
        /// builder's reuse. Calling this with an empty builder does nothing.
        /// </summary>
        private void SendAndClearTimeRow()
        {
            if (timeRowBuilder.IsEmpty) return;

            var rawTimeRow = timeRowBuilder.CreateCopy();
            var mixedTimeRow = ChannelMixer.Apply(rawTimeRow);
            RaiseTimeRowCallback(mixedTimeRow);
            timeRowBuilder.Clear();
        }

        /// <summary>
        /// Device info is raised only once a voltage has been seen; GPS data without a voltage is
        /// never sent.
        /// </summary>
        private void SendDeviceInfo(int? voltage, double? latitude, double? longitude, DateTime? gpsTimestamp)
        {
            if (voltage == null)
                return;

            RaiseDeviceInfoCallback(voltage.Value, latitude, longitude, gpsTimestamp);
        }
        #endregion

        // The following fields tracks
        // local state
        private DateTime lastOpenAt;
        private readonly Stopwatch stopwatch = new Stopwatch();
        // layer and mixer
        private bool firstLineRead = true;
        // marked communication
        private string logFilePath;
        // row building
        private readonly RawTimeRowBuilder timeRowBuilder = new RawTimeRowBuilder();
        // external info
        private string extractionDirPath;
        /// <summary>
        /// Used as the sensor count until Initialize or a settings load replaces it.
        /// </summary>
        private int sensorCount = 6; 
        // line timeout
        private DateTime lastLineTimestamp; 
        // device metadata
        private int? lastVoltage;

        /// <summary>
        /// Saves the device settings, sensor count and channel mixer into one object. On load, null
        /// is ignored and SensorCount is read unconditionally, while a missing mixer entry resets
        /// the mixer to its defaults.
        /// </summary>
        public override ISettingNode SerializedState
        {
            get {
                var node = new SettingObject();
                VM.SerialDevice.SaveTo(node);
                node.AddValue(SettingNames.SensorCount).Write(sensorCount);
                node.SaveTo(SettingNames.ChannelMixer, ChannelMixer);
                return node;
            }
            set {
                if (value != null) {
                    Validation.Ensure.IsTrue(value.IsObject);
                    var node = (SettingObject)value;
                    VM.SerialDevice.LoadFrom(node);
                    sensorCount = node.GetValue(SettingNames.SensorCount).ReadInt32();
                    if (node.ContainsKey(SettingNames.ChannelMixer)) {
                        node.LoadFrom(SettingNames.ChannelMixer, ChannelMixer);
                    }
                    else {
                        ChannelMixer.Reset();
                    }
                }
            }
        }

        /// <summary>
        /// These strings are keys in stored settings; renaming one stops existing saved values from
        /// loading.
        /// </summary>
        struct SettingNames
        {
            public const string TimeOutPerSensor = "TimeOutPerSensor";
            public const string SensorCount      = "SensorCount";
            public const string ChannelMixer     = "ChannelMixer";
            internal const string UseBLE         = "UseBLE";

        }

        /// <summary>
        /// Returns null when the preferred reader is of another type; a null registry throws.
        /// </summary>
        public static SerialPortTimeRowReader GetSerialPortTimeRowReader(IRegistry registry)
        {
            if (registry == null)
                throw new ArgumentNullException(nameof(registry));

            return registry.GetPrefered<ITimeRowReader>() as SerialPortTimeRowReader;
        }
    }
}
