/*
 * Connects a serial time-row reader to an editor control for a RowBasedTimeContent. The
 * constructor loads sounds, builds the GUI and resolves the reader type named in application
 * settings, falling back to any registered reader. Assigning Data subscribes to the content's
 * sensor layout, time rows and project options, and the change handlers keep the GUI's row list,
 * row states and per-sensor good-row counts in step. Rows from the reader are marshalled to the
 * GUI thread and added to the content's row list; the resulting row-change event updates the
 * display and plays a sound. Disposal unhooks the settings listener, releases content and reader,
 * then disposes the GUI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Zennorio.Gui;
using Zennorio.TimeRowReaders;
using Zennorio.Sound;
using Zennorio.Log;
using Zennorio.WinForms.Utils;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;
using Zennorio.F3DModel;
using Zennorio.Model;
using Zennorio.ArborSonic3D.Utils.IO.Settings;

namespace Zennorio.Content
{
    /// <summary>
    /// Edits the content in place: ModifiesOriginalData and AutoApplyChanges are always true, there
    /// are never pending changes, and Control exposes the GUI built in the constructor.
    /// </summary>
    internal class RowBasedTimeContentEditor : IDataEditor<RowBasedTimeContent>
    {
        /// <summary>
        /// Setting that holds the full service name of the reader to load. The constructor
        /// subscribes to its changes, so writing a new name here releases the current reader and
        /// loads the named one.
        /// </summary>
        const string LastUsedReaderSettingPath = "/LastUsedData/RowBasedTimeContent/TimeReader";

        /// <summary>
        /// Source of settings, sounds, the translator and reader services.
        /// </summary>
        Zennorio.OldCommon.Module.IRegistry registry;
        Zennorio.IApplicationSettings settings;

        /// <summary>
        /// Set as the last step of Dispose(bool), so any later Dispose call does nothing.
        /// </summary>
        bool m_bIsDisposed = false;

        /// <summary>
        /// Backing field for Reader; assign through the property so event subscriptions move with
        /// the instance.
        /// </summary>
        TimeRowReaders.SerialPortTimeRowReader _reader = null;

        // counter guarding against re-entrant loading/releasing of the reader
        int reader_busy = 0;

        /// <summary>
        /// Resolved once in SetupSound; TimeRowsChanged queues one of these three sounds for each
        /// added row.
        /// </summary>
        Sound.ISoundService soundService;
        Sound.ISound dingSound;
        Sound.ISound dingHighSound;
        Sound.ISound errorSound;


        /// <summary>
        /// Created in SetupGui before the reader is loaded, and disposed and set to null only by
        /// Dispose(true).
        /// </summary>
        Gui.RowBasedTimeContentEditor gui;

        /// <summary>
        /// Holds -1 for "no index"; read and written only through NextMeasurementBlindHitIndex,
        /// which maps -1 to null and back.
        /// </summary>
        int nextBlindHitIndex = -1;

        /// <summary>
        /// set in ctor
        /// </summary>
        TimeRowReaders.SerialPortTimeRowReader Reader
        {
            get => _reader;
            set
            {
                // Assigning the same instance skips unsubscribing, InitReader and resubscribing;
                // only the channel mixer refresh at the end runs, which is what the
                // self-assignment in ConfigureReader relies on.
                if (!object.ReferenceEquals(_reader, value))
                {
                    // If we changed readers, stop listening to the OLD reader
                    if (_reader != null)
                    {
                        // Detaching every handler from the old reader stops a replaced reader from
                        // updating this editor, and its delegates no longer keep this instance
                        // reachable.
                        _reader.VM.UserIntentChanged -= OnUserIntentChanged;
                        _reader.VM.DeviceStatusChanged -= OnDeviceStatusChanged;
                        _reader.VM.StuckConnectingTimeout -= OnStuckConnectingTimeout;
                        _reader.TimeRowCallback -= ReadTimeRowCallback;
                        _reader.DeviceInfoCallback -= ReadDeviceInfoCallback;
                    }

                    _reader = value;

                    // InitReader does nothing while no content is assigned, so a reader set before
                    // Data is initialized later by GrabContent.
                    if (_reader != null)
                    {
                        // This should have been done before the configuration form was shown,
                        // but this is a good thing to always do afterwards.
                        InitReader();

                        // sink subscribe
                        _reader.VM.UserIntentChanged += OnUserIntentChanged;
                        _reader.VM.DeviceStatusChanged += OnDeviceStatusChanged;
                        _reader.VM.StuckConnectingTimeout += OnStuckConnectingTimeout;

                        // Time rows and device info arrive through these two callbacks, which
                        // forward them to the GUI thread.
                        _reader.TimeRowCallback += ReadTimeRowCallback;
                        _reader.DeviceInfoCallback += ReadDeviceInfoCallback;
                    }
                }

                // update GUI
                if (gui != null)
                    gui.ChannelMixer = _reader?.ChannelMixer;
            }
        }








        /// <summary>
        /// Order matters: the GUI must exist before LoadReader, because assigning Reader writes
        /// gui.ChannelMixer. LoadReader throws NoTimeRowReaderException when the registry has no
        /// reader at all.
        /// </summary>
        public RowBasedTimeContentEditor(
            Zennorio.OldCommon.Module.IRegistry registry,
            Zennorio.F3DModel.ProjectOptions currentProjectOptions
        )
        {
            this.registry = registry;
            this.settings = registry.GetOne<Zennorio.IApplicationSettings>();

            // A plain string is cast to SettingPath to index the settings store.
            var lastUsedReaderSetting = settings[(SettingPath)LastUsedReaderSettingPath];
            // When the setting holds no value, one is written before the subscription below is
            // added, so this write does not trigger UsedReaderChanged.
            if (lastUsedReaderSetting.ValueType == SettingValueType.None)
                lastUsedReaderSetting.Write(string.Empty);
            // LoadReader's own write of a fallback name raises this event while reader_busy is 1,
            // so the nested ReleaseReader and LoadReader return at once and the fallback stays
            // loaded.
            lastUsedReaderSetting.ValueChanged += UsedReaderChanged;

            // Sounds and GUI come before the reader; the Reader setter and its callbacks use both.
            SetupSound();
            SetupGui(currentProjectOptions);

            LoadReader();
        }

        #region IDisposable
        #region IsDisposed Member
        /// <summary>
        ///  Indicates if the used object already got disposed or is currently getting disposed.
        /// </summary>
        public bool IsDisposed { get { return m_bIsDisposed; } }
        #endregion
        #region Disposing Event
        /// <summary>
        /// Event fires until the referenced object instance is getting removed/destroyed.
        /// </summary>
        public event Zennorio.ArborSonic3D.Utils.DisposingEventHandler Disposing;
        /// <summary>
        /// Is raising the "Disposing"-Event.
        /// </summary>
        /// <param name="bIsDisposeCall">Indicates if this method call will end in referenced object removal/destroying.</param>
        protected void RaiseDisposing(bool bIsDisposeCall)
        {
            // Listeners are called once; the event is cleared afterwards, so a later
            // RaiseDisposing does nothing.
            if (Disposing != null)
            {
                Disposing(this, new Zennorio.ArborSonic3D.Utils.DisposingEventArgs(bIsDisposeCall));
                Disposing = null;
            }
        }
        #endregion
        #region Destructor and Dispose() method
        /// <summary>
        /// Destructor of this class will be called by .NET Framework just if the instance is not explicitly disposed.
        /// </summary>
        ~RowBasedTimeContentEditor()
        {
            //do not re-create Dispose clean-up code here - call "Dispose(false)" for a better maintainable code.
            Dispose(false);
        }

        /// <summary>
        /// Disposes the used object/instance - no matter if there are any references/links left or not.
        /// </summary>
        public void Dispose()
        {
            //do not add code here - use the Dispose(Boolean disposing) method
            Dispose(true);

            // Finalization is suppressed only after a full explicit dispose, so the destructor
            // never runs Dispose(false) on an already-disposed instance.
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the used object/instance - no matter if there are any references/links left or not.
        /// </summary>
        /// <param name="bIsDisposing">User triggered dispose process.</param>
        protected virtual void Dispose(bool bIsDisposing)
        {
            // Guards all cleanup, so a repeated Dispose call does nothing.
            if (!m_bIsDisposed)
            {
                // Raised before any cleanup, so Disposing listeners still see content, reader and
                // GUI in place; on the finalizer path it is raised with false.
                RaiseDisposing(bIsDisposing);

                // Managed cleanup runs only for an explicit Dispose; the finalizer path only
                // raises the event and sets the flag.
                if (bIsDisposing)
                {
                    // Unhooked first, so a settings change during teardown cannot load a new
                    // reader.
                    settings[(SettingPath)LastUsedReaderSettingPath].ValueChanged -= UsedReaderChanged;

                    // ReleaseContent comes before ReleaseReader because it uses Reader.VM to close
                    // the device and the GUI to clear rows.
                    ReleaseContent();
                    ReleaseReader();

                    if (gui != null)
                    {
                        gui.Dispose();
                        gui = null;
                    }
                }

                m_bIsDisposed = true;
            }
        }
        #endregion
        #endregion

        #region internal methods - reader handling

        /// <summary>
        /// Passes the layout's regular sensor count and the extraction path of the nearest
        /// ProjectContent ancestor to the reader. It is called from the Reader setter, from
        /// GrabContent and from BeginReading, because reader and content can be assigned in either
        /// order. It throws when content has no ProjectContent ancestor.
        /// </summary>
        void InitReader()
        {
            // careful, the 2 phases don't always come together
            if (content != null)
            {
                // Recursive walk up the Parent chain; yields null when no ancestor is a
                // ProjectContent.
                var projectContent = FindProjectContent(content);
                if (projectContent == null)
                    throw new Exception("Could not find project content!");
                Reader.Initialize(content.SensorLayout.Value.RegularSensorCount, projectContent.ExtractionDirectoryPath);
            }
        }

        #region Events from gui
        /// <summary>
        /// Handler for the GUI's configure request. It closes the device, shows the config dialog
        /// owned by the GUI, and on OK saves the config and re-runs the Reader setter. Reading
        /// restarts only when the dialog was confirmed and the selected serial reader can open; a
        /// cancelled dialog leaves the device closed.
        /// </summary>
        void ConfigureReader(object sender, Gui.RowBasedTimeContentEditor.EventSource eventSource)
        {
            FLog.Debug($"Reader config dialog: opening (source: {eventSource})");

            // close device, we don't want to keep it opened while setting it up
            if (!Reader.VM.IsDeviceClosed)
                Reader.VM.UserIntent = SerialDeviceViewModel.UserIntentOption.Close;

            // The search starts at content, so it also fails, and throws, when no content is
            // assigned.
            var projectContent = this.FindParentContentOfType<ProjectContent>();
            if (projectContent == null)
                throw new Exception("Project content not found!");

            // reader config dialog
            bool saved = false;
            // The using block disposes the dialog whether it returns OK or not.
            using (var dialog = TimeRowReaders.TimeRowReaderConfigForm.DialogEdit(registry, Reader, projectContent.ExtractionDirectoryPath))
            {
                if (dialog.ShowDialog(gui) == DialogResult.OK)
                {
                    saved = true;
                    Reader.SaveConfig();

                    // kick updates
                    Reader = Reader;
                }
            }

            FLog.Debug($"Reader config dialog: closed");

            // Checked after the dialog closes, so a config that still cannot open leaves the
            // device closed even when it was saved.
            if (!Reader.VM.SerialDevice.SelectedSerialReader.CanOpen)
                return;

            if (saved)
                BeginReading();
        }
        #endregion

        /// <summary>
        /// Swaps the reader when the last-used reader setting changes; both calls return
        /// immediately while a load or release is already running.
        /// </summary>
        private void UsedReaderChanged(object sender, EventArgs e)
        {
            ReleaseReader();
            LoadReader();
        }

        /// <summary>
        /// Walks from content up the Parent chain and returns the first instance of TContent;
        /// yields null (the class default) when content is null or no ancestor matches.
        /// </summary>
        TContent FindParentContentOfType<TContent>() where TContent : Content
        {
            Content currContent = content;
            while (currContent != null)
            {
                if (currContent is TContent casted)
                    return casted;
                currContent = currContent.Parent;
            }
            return default;
        }

        /// <summary>
        /// Resolves the reader by the stored service name, defaulting to the
        /// SerialPortTimeRowReader name. If that lookup fails it takes any registered
        /// ITimeRowReader and writes its name back to the setting. The loaded device is then closed
        /// so reading starts only on request. reader_busy makes nested calls from UsedReaderChanged
        /// return at once.
        /// </summary>
        void LoadReader()
        {
            if (reader_busy != 0)
                return;
            reader_busy++;

            // Clearing through the setter detaches the old reader's handlers before a new one is
            // resolved.
            this.Reader = null;
            string readerType
                = settings.ReadString(
                    (SettingPath)LastUsedReaderSettingPath,
                    "Zennorio.TimeRowReaders.SerialPortTimeRowReader"
                );
            if (!string.IsNullOrEmpty(readerType))
            {
                // Only a missing registry key is swallowed and leads to the fallback below; any
                // other exception, including a failed cast, propagates.
                try { this.Reader = (TimeRowReaders.SerialPortTimeRowReader)registry.Get(readerType); }
                catch (KeyNotFoundException) { /* nada */ }
            }
            if (Reader == null)
            {
                FLog.Warn(Mechanical.Core.SafeString.DebugFormat("Last used TimeRowReader not found: {0}", readerType));
                this.Reader = (TimeRowReaders.SerialPortTimeRowReader)registry.GetOne<ITimeRowReader>();
                if (Reader == null)
                {
                    // error no reader installed!
                    FLog.Error("No ITimeRowReader in the registry!");
                    throw Zennorio.ArborSonic3D.Utils.Info.CallInfo.DecorateException<TimeRowReaders.NoTimeRowReaderException>(
                        new TimeRowReaders.NoTimeRowReaderException("No readers found.")
                    );
                }
                // Stores the fallback's full name so the next load finds it directly; the
                // ValueChanged this raises is absorbed by the reader_busy guard.
                settings.Write((SettingPath)LastUsedReaderSettingPath, ((Zennorio.OldCommon.Module.IService)Reader).FullName);
            }

            // close device, in case it's been left up from before
            if (!Reader.VM.IsDeviceClosed)
                Reader.VM.UserIntent = SerialDeviceViewModel.UserIntentOption.Close;

            // Back to 0, so later setting changes can reload the reader again.
            reader_busy--;
        }

        /// <summary>
        /// Closes the device and detaches the reader; does nothing while a load or release is in
        /// progress or when no reader is loaded.
        /// </summary>
        void ReleaseReader()
        {
            if (reader_busy != 0)
                return;
            if (this.Reader == null)
                return;
            reader_busy++;

            if (!Reader.VM.IsDeviceClosed)
                Reader.VM.UserIntent = SerialDeviceViewModel.UserIntentOption.Close;
            // Assigning null through the setter unsubscribes every reader handler and clears the
            // GUI's channel mixer.
            this.Reader = null;
            
            reader_busy--;
        }

        /// <summary>
        /// Reader view-model events may arrive off the GUI thread, so the update is posted through
        /// TryBeginInvokeIfRequired. The outer catch logs failures to schedule the update and the
        /// inner catch logs failures when it runs, so no exception reaches the reader; "#1" and
        /// "#2" in the log tell the two apart.
        /// </summary>
        void OnUserIntentChanged(SerialDeviceViewModel.UserIntentOption newIntent)
        {
            try
            {
                gui.TryBeginInvokeIfRequired(
                    () => {
                        try
                        {
                            // The button set receives true exactly when the new intent is Close.
                            gui.SetStartStopConfigButtons(
                                newIntent == SerialDeviceViewModel.UserIntentOption.Close
                            );
                        }
                        catch (Exception xeptn)
                        {
                            FLog.Warn($"Failed to update gui based on user intent! (#2)", xeptn);
                        }
                    }
                );
            }
            catch (Exception xeptn)
            {
                FLog.Warn($"Failed to update gui based on user intent! (#1)", xeptn);
            }
        }

        /// <summary>
        /// Maps each device status to a GUI reader state, using the same two-level catch as
        /// OnUserIntentChanged. A status not listed throws ArgumentException, which the inner catch
        /// only logs.
        /// </summary>
        void OnDeviceStatusChanged(SerialDeviceStatus newStatus)
        {
            try
            {
                gui.TryBeginInvokeIfRequired(
                    () => {
                        try
                        {
                            if (newStatus == SerialDeviceStatus.Closed)
                            {
                                gui.ReaderState_Inactive();
                                gui.IsDeviceBatteryStatusVisible = false;
                            }
                            else if (newStatus == SerialDeviceStatus.WaitingForBluetooth)
                            {
                                gui.ReaderState_BtRadioOff();
                            }
                            else if (newStatus == SerialDeviceStatus.Connecting)
                            {
                                // DisplayConnection is read when the delegate runs on the GUI
                                // thread, not when the event was raised.
                                gui.ReaderState_Activating(Reader.DisplayConnection);
                            }
                            else if (newStatus == SerialDeviceStatus.Opened)
                            {
                                gui.ReaderState_Active(Reader.DisplayConnection);
                            }
                            else if (newStatus == SerialDeviceStatus.Closing)
                            {
                                gui.ReaderState_Disconnecting(Reader.DisplayConnection);
                            }
                            else
                            {
                                throw new ArgumentException($"Invalid device status: {newStatus}!");
                            }
                            // The Restart Bluetooth button is hidden for every handled status
                            // except Connecting, where it keeps its state until
                            // OnStuckConnectingTimeout shows it.
                            if (newStatus != SerialDeviceStatus.Connecting)
                            {
                                gui.SetRestartBluetoothButtonVisibility_CallFromUI(false);
                            }
                        }
                        catch (Exception xeptn)
                        {
                            FLog.Warn($"Failed to update gui based on device status! (#2)", xeptn);
                        }
                    }
                );
            }
            catch (Exception xeptn)
            {
                FLog.Warn($"Failed to update gui based on device status! (#1)", xeptn);
            }
        }

        /// <summary>
        /// Shows the Restart Bluetooth button when a stuck-connecting timeout fires.
        /// </summary>
        void OnStuckConnectingTimeout()
        {
            try
            {
                gui.TryBeginInvokeIfRequired(
                    () => {
                        try
                        {
                            // Rechecked on the GUI thread, because the device may have left
                            // Connecting between the timeout and the delegate running; the
                            // null-conditionals cover a reader released in between.
                            if (Reader?.VM?.DeviceStatus == SerialDeviceStatus.Connecting)
                            {
                                gui.SetRestartBluetoothButtonVisibility_CallFromUI(true);
                            }
                        }
                        catch (Exception xeptn)
                        {
                            FLog.Warn($"Failed to show Restart Bluetooth button! (#2)", xeptn);
                        }
                    }
                );
            }
            catch (Exception xeptn)
            {
                FLog.Warn($"Failed to show Restart Bluetooth button! (#1)", xeptn);
            }
        }

        /// <summary>
        /// Handler for the GUI's start request. It does nothing without a valid sensor layout,
        /// closes the device first, and on a tab change declines to auto-start when rows already
        /// exist. If the selected serial reader cannot open, it shows the config dialog and
        /// continues only if the reader can open afterwards.
        /// </summary>
        void StartReader(object sender, Gui.RowBasedTimeContentEditor.EventSource eventSource)
        {
            if (content == null || !content.SensorLayout.IsValid || !content.SensorLayout.Value.IsValid)
                return;

            // ensure device is closed
            if (!Reader.VM.IsDeviceClosed)
                Reader.VM.UserIntent = SerialDeviceViewModel.UserIntentOption.Close;

            // Only tab changes are held back by existing rows; an explicit start request reads
            // even when rows are present.
            if (eventSource == Gui.RowBasedTimeContentEditor.EventSource.TabChange && content.TimeRows.IsValid && content.TimeRows.Value.Count > 0)
            {
                // don't auto start reading if we already have some rows
                gui.ReaderState_Inactive();
                return;
            }

            // lazy init
            if (!Reader.VM.SerialDevice.SelectedSerialReader.CanOpen)
            {
                var projectContent = this.FindParentContentOfType<ProjectContent>();
                if (projectContent == null)
                    throw new Exception("Project content not found!");

                using (var dialog = TimeRowReaders.TimeRowReaderConfigForm.DialogEdit(registry, Reader, projectContent.ExtractionDirectoryPath))
                {
                    // Unlike ConfigureReader, the dialog has no owner, and reading continues
                    // whenever CanOpen is true afterwards, whatever the dialog result.
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        Reader.SaveConfig();
                    }
                }

                // if we haven't gotten the information we need to proceed, bail out
                if (!Reader.VM.SerialDevice.SelectedSerialReader.CanOpen)
                    return;
            }

            // Reached only with an openable reader and a valid layout.
            BeginReading();
        }

        /// <summary>
        /// Re-initializes the reader with the current sensor count and extraction path before
        /// opening, so layout changes made since the last init take effect.
        /// </summary>
        void BeginReading()
        {
            InitReader();
            Reader.VM.UserIntent = SerialDeviceViewModel.UserIntentOption.OpenAndRead;
        }

        /// <summary>
        /// Handler for the GUI's stop request; closing the device is left to the reader's view
        /// model.
        /// </summary>
        void StopReader(object sender, Gui.RowBasedTimeContentEditor.EventSource eventSource)
        {
            Reader.VM.UserIntent = SerialDeviceViewModel.UserIntentOption.Close;
        }

        /// <summary>
        /// Restarts the stuck-connecting timeout, then cycles the Bluetooth radios on the thread
        /// pool. The task is not awaited, so the click handler returns at once.
        /// </summary>
        void OnRestartBluetoothButtonClicked(object sender, EventArgs e)
        {
            FLog.Debug("Restart Bluetooth button clicked.");
            Reader?.VM?.ResetStuckConnectingTimeout();
            _ = System.Threading.Tasks.Task.Run(async () =>
            {
                await SerialPortComboBoxHelper.CycleBtRadiosAsync();
            });

        }

        /// <summary>
        /// Recursive counterpart of FindParentContentOfType for ProjectContent, usable without an
        /// editor instance; null input or a chain without a ProjectContent yields null.
        /// </summary>
        static ProjectContent FindProjectContent(Content childContent)
        {
            if (childContent == null)
                return null;
            if (childContent is ProjectContent casted)
                return casted;
            return FindProjectContent(childContent.Parent);
        }

        /// <summary>
        /// Runs on whatever thread the reader uses. Off the GUI thread, the row is posted with
        /// BeginInvoke when the control has a handle and dropped with a warning otherwise; on the
        /// GUI thread it is processed synchronously.
        /// </summary>
        void ReadTimeRowCallback(int[] time_row)
        {
            // pump data from main process/thread to gui thread
            // you can make this call even if the gui is not visible (forms doesn't pump it's windows message, then)
            if (gui.InvokeRequired)
            {
                if (gui.IsHandleCreated)
                {
                    // The array is passed as the single delegate argument, so a null row also
                    // reaches ProcessTimeRowData, which treats it as a read error.
                    gui.BeginInvoke(new TimeRowReaders.ReadTimeRowCallback(ProcessTimeRowData), time_row);
                }
                else
                {
                    // the control/window does not have a valid handler - this is not allowed to use "BeginInvoke()"
                    FLog.Warn("Reader is sending time rows, but the editor's gui has no valid handler, to use BeginInvoke().");
                }
            }
            else
            {
                ProcessTimeRowData(time_row);
            }
        }

        /// <summary>
        /// Same marshalling as ReadTimeRowCallback; the lambda captures the four values so they
        /// reach ProcessDeviceInfo on the GUI thread.
        /// </summary>
        void ReadDeviceInfoCallback(
            int voltage,
            double? latitude,
            double? longitude,
            DateTime? gpsTimestamp
        )
        {
            // pump data from main process/thread to gui thread
            // you can make this call even if the gui is not visible (forms doesn't pump it's windows message, then)
            if (gui.InvokeRequired)
            {
                if (gui.IsHandleCreated)
                {
                    gui.BeginInvoke(new Action(() =>
                    {
                        ProcessDeviceInfo(voltage, latitude, longitude, gpsTimestamp);
                    }));
                }
                else
                {
                    // the control/window does not have a valid handler - this is not allowed to use "BeginInvoke()"
                    FLog.Warn("Reader is sending time rows, but the editor's gui has no valid handler, to use BeginInvoke().");
                }
            }
            else
            {
                ProcessDeviceInfo(voltage, latitude, longitude, gpsTimestamp);
            }
        }

        /// <summary>
        /// Blind hit index attached to newly read rows, stored as -1 for null. Example: setting
        /// null stores -1 and reads back null; setting 3 reads back 3.
        /// </summary>
        public int? NextMeasurementBlindHitIndex
        {
            get
            {
                // CompareExchange with 0 and 0 is an atomic read: it writes only when the value is
                // already 0, and then writes 0, so the field never changes.
                int idx = System.Threading.Interlocked.CompareExchange(ref this.nextBlindHitIndex, 0, 0);
                return idx == -1 ? (int?)null : idx;
            }
            set => System.Threading.Interlocked.Exchange(ref this.nextBlindHitIndex, value ?? -1);
        }

        /// <summary>
        /// Runs on the GUI thread. Rows arriving while the GUI is inactive are discarded, not
        /// buffered. A null row switches the display to error and hides the battery status; any
        /// other row marks the reader active and is added to the content. The resulting RowsChanged
        /// event drives TimeRowsChanged, which shows the row and plays a sound.
        /// </summary>
        void ProcessTimeRowData(int[] time_row)
        {
            if (!gui.IsActive)
                return;
            if (time_row == null)
            {
                gui.ReaderState_Error();
                gui.IsDeviceBatteryStatusVisible = false;
                return;
            }

            gui.ReaderState_Active(Reader.DisplayConnection);

            // The row carries the blind hit index current at arrival; expectedSensorCount may be
            // null when the sensor positions cannot be reached.
            content.TimeRows.Value.Add(
                new Zennorio.Model.TimeRows.Row(time_row, NextMeasurementBlindHitIndex),
                addToFront: true,
                expectedSensorCount: GetRegularSensorCount()
            );
        }

        /// <summary>
        /// Follows content's parent as a LayerContent to its spatial content's sensor positions.
        /// Each null-conditional step yields null when a link is missing, while a link of another
        /// type makes its cast throw InvalidCastException.
        /// </summary>
        int? GetRegularSensorCount()
        {
            LayerContent layerContent = (LayerContent)content?.Parent;
            OuterExtSpatialContent spatialContent = (OuterExtSpatialContent)layerContent?.SpatialContent?.Value;
            Zennorio.Model.OuterExtSensorPositions sensorPositions = spatialContent?.SensorPositions?.Value;
            return sensorPositions?.RegularSensorCount;
        }

        /// <summary>
        /// Converts the reported charge to volts and a three-step percentage for the GUI. When both
        /// coordinates are present it also stores them as the battery box location on the project's
        /// "Tree" content. Failures in the GPS part, including a missing project or tree, are only
        /// logged.
        /// </summary>
        void ProcessDeviceInfo(
            int chargeInDecivolts,
            double? latitude,
            double? longitude,
            DateTime? gpsTimestamp
        )
        {
            // charge/battery
            double volts = chargeInDecivolts / 10.0;
            int percent = 0;
            // Example: 86 gives 8.6 V and 100%, 85 and 80 both give 50%, and 79 gives 7.9 V and
            // 0%.
            if (chargeInDecivolts > 85)
                percent = 100;
            else if (chargeInDecivolts >= 80)
                percent = 50;
            else
                percent = 0;
            gui.SetDeviceBatteryStatus(volts, percent);

            // gps
            if (latitude == null || longitude == null)
                return;

            try
            {
                // Built only when both latitude and longitude are present; gpsTimestamp may still
                // be null.
                var coord = new F3DModel.GpsCoordinate(
                    latitude.Value,
                    longitude.Value
                );

                var projectContent = this.FindParentContentOfType<ProjectContent>();
                // The lookup uses the child name "Tree"; a missing child or a different type ends
                // in the catch below.
                var treeContent = (TreeContent)projectContent.Find("Tree");
                F3DModel.ProjectLocations currentLocations = treeContent.GPS.Value;

                // WithBatteryBox returns a value that is assigned back to GPS.Value, so the new
                // location goes through the property's setter.
                treeContent.GPS.Value = currentLocations.WithBatteryBox(coord, gpsTimestamp);
            }
            catch (Exception xeptn)
            {
                FLog.Warn($"Failed to update project GPS location!", xeptn);
            }
        }

        #endregion

        #region internal methods - sound

        /// <summary>
        /// Looks up the preferred sound service and the three named sounds that TimeRowsChanged
        /// plays.
        /// </summary>
        void SetupSound()
        {
            soundService = this.registry.GetPrefered<Sound.ISoundService>();
            dingSound = soundService["ding"];
            dingHighSound = soundService["ding_high"];
            errorSound = soundService["error"];
        }
        #endregion

        #region internal methods - gui

        /// <summary>
        /// Builds the GUI, sets its translation and initial row limit, and wires every GUI request
        /// to a handler of this editor.
        /// </summary>
        void SetupGui(F3DModel.ProjectOptions currentProjectOptions)
        {
            gui = new Gui.RowBasedTimeContentEditor();
            gui.SetupTranslation(
                this.registry.GetPrefered<OldCommon.Translation.ITranslator>(),
                this.registry.GetOne<Sound.ISoundService>()
            );

            // Initial limit from the options passed to the constructor; OnMinGoodRowCountChanged
            // replaces it with the content's own options when content is grabbed.
            gui.ValidRowCountLimit = currentProjectOptions.MinGoodRowCount;

            gui.RemoveAllRows += RemoveAllRows;
            gui.RemoveSelectedRows += RemoveSelectedRows;
            gui.RemoveBadRows += RemoveBadRows;
            gui.OverwriteSelectedRowBlindHitIndex += OverwriteSelectedRowBlindHitIndex;
            gui.RemoveSelectedRowBlindHitIndex += RemoveSelectedRowBlindHitIndex;
            gui.RequestReaderStart += StartReader;
            gui.RequestReaderStop += StopReader;
            gui.ReaderConfigure += ConfigureReader;
            gui.RestartBluetoothButtonClicked += OnRestartBluetoothButtonClicked;


            // The GUI's current value is copied now and on every change, so ProcessTimeRowData
            // reads the field instead of the control.
            this.NextMeasurementBlindHitIndex = gui.NextMeasurementBlindHitIndex;
            gui.NextMeasurementBlindHitIndexChanged += (s, e) =>
            {
                this.NextMeasurementBlindHitIndex = gui.NextMeasurementBlindHitIndex;
            };
        }

        /// <summary>
        /// Mirrors one row-list change into the GUI, then refreshes all good-row counts. An added
        /// row plays a ding when its state is OK, a high ding when its sensor has reached
        /// MinGoodRowCount good rows of that kind, and the error sound otherwise. Any action other
        /// than Add, Remove, Replace or Reset throws NotSupportedException.
        /// </summary>
        void TimeRowsChanged(object sender, ArborSonic3D.Utils.Notification.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case ArborSonic3D.Utils.Notification.NotifyCollectionChangedAction.Add:
                    {
                        // Only the row at NewStartingIndex is shown and sounded; row state and row
                        // are read from the content, not from the event arguments.
                        int idx = e.NewStartingIndex;
                        Zennorio.Model.RowState state = content.TimeRowInfos.Value.GetRowState(idx);
                        Zennorio.Model.TimeRows.Row row = content.TimeRows.Value[idx];
                        gui.AddOrReplaceRow(idx, state, row, add: true, userAction: true);

                        // if we have a valid row, add the regular rows to the count
                        if (state.IsOK)
                        {
                            // sound
                            if (content.TimeRowInfos.IsValid && content.ProjectOptions.IsValid)
                            {
                                int sensIdx = content.TimeRowInfos.Value.GetSensorIndex(idx);
                                int goodRowCount;
                                if (row.IsBlindRow)
                                    goodRowCount = content.TimeRowInfos.Value.GetGoodBlindRowCount(sensIdx);
                                else
                                    goodRowCount = content.TimeRowInfos.Value.GetGoodRegularRowCount(sensIdx);
                                // Example: with MinGoodRowCount 5, the fifth good regular row for
                                // a sensor reaches the limit and plays the high ding, while the
                                // fourth plays the normal one; blind rows count against their own
                                // tally.
                                bool highlighted = (goodRowCount >= content.ProjectOptions.Value.MinGoodRowCount);
                                soundService.QueueForAsyncPlay(
                                    highlighted ? dingHighSound : dingSound
                                );
                            }
                            else
                            {
                                // Without valid row infos or project options the count cannot be
                                // checked, so an OK row always gets the plain ding.
                                soundService.QueueForAsyncPlay(dingSound);
                            }
                        }
                        else
                        {
                            // warn the user they're currently reading trash data
                            soundService.QueueForAsyncPlay(errorSound);
                        }
                    }
                    break;

                case ArborSonic3D.Utils.Notification.NotifyCollectionChangedAction.Remove:
                    // Removes the GUI row at the same position as the one removed from the
                    // content.
                    gui.RemoveRow(e.OldStartingIndex);
                    break;

                case ArborSonic3D.Utils.Notification.NotifyCollectionChangedAction.Replace:
                    {
                        Zennorio.Model.RowState state = content.TimeRowInfos.Value.GetRowState(e.NewStartingIndex);
                        // Replacements come from the blind-hit handlers; userAction is false here,
                        // while rows added by Add are flagged as user actions.
                        gui.AddOrReplaceRow(e.NewStartingIndex, state, content.TimeRows.Value[e.NewStartingIndex], add: false, userAction: false);
                    }
                    break;


                case ArborSonic3D.Utils.Notification.NotifyCollectionChangedAction.Reset:
                    // A reset rebuilds the whole GUI list from the content.
                    UpdateRowList();
                    break;

                default:
                    throw new NotSupportedException($"TimeRow change '{e.Action}' not supported.");
            }

            // Runs after every handled action, so the per-sensor counts and headers always follow
            // the change.
            UpdateGoodRowCounts(true);
        }

        /// <summary>
        /// Raised when the layout changes: the GUI gets the new sensor count and blind flag. Any
        /// exception reading the layout, or no content at all, falls back to 6 regular sensors
        /// without blind sensors.
        /// </summary>
        void SensorCountChanged(object sender, EventArgs e)
        {
            if (content != null)
            {
                try
                {
                    gui.SetRegularSensorCount(content.SensorLayout.Value.RegularSensorCount, content.SensorLayout.Value.HasBlindSensors);
                }
                catch
                {
                    gui.SetRegularSensorCount(6, false);
                }
            }
            else
            {
                gui.SetRegularSensorCount(6, false);
            }
            UpdateGoodRowCounts(true);
        }

        void TimeRowInfosChanged(object sender, EventArgs e)
        {
            // don't have an explicit "NothingChanged" RowState type, such we need to redraw all rows,
            // even if there's highly possible nothing changed
            gui.BeginRowListUpdate();
            for (int i = 0; i != content.TimeRows.Value.Count; ++i)
            {
                gui.UpdateRowState(i, content.TimeRowInfos.Value.GetRowState(i));
            }
            gui.EndRowListUpdate();
        }


        /// <summary>
        /// Clears the GUI rows and re-adds every content row in list order with its current state,
        /// as a non-user change; the Begin/End pair brackets the batch.
        /// </summary>
        void UpdateRowList()
        {
            gui.BeginRowListUpdate();
            gui.ClearRows(sourceIsUserAction: false);
            for (int i = 0; i != content.TimeRows.Value.Count; ++i)
            {
                gui.AddRow(content.TimeRowInfos.Value.GetRowState(i), content.TimeRows.Value[i], userAction: false);
            }
            gui.EndRowListUpdate();
        }


        /// <summary>
        /// Pushes the regular and blind good-row counts of each regular sensor to the GUI, then
        /// refreshes the list headers. The valid branch loops over the row infos' sensor count, the
        /// fallback over the count the GUI currently shows.
        /// </summary>
        void UpdateGoodRowCounts(bool sourceIsUser)
        {
            if (content != null && content.SensorLayout.IsValid && content.SensorLayout.Value.IsValid)
            {
                var rowInfos = content.TimeRowInfos.Value;
                for (int i = 0; i != rowInfos.RegularSensorCount; ++i)
                {
                    gui.SetGoodRowCount(i, rowInfos.GetGoodRegularRowCount(i), blind: false, sourceIsUser);
                    gui.SetGoodRowCount(i, rowInfos.GetGoodBlindRowCount(i), blind: true, sourceIsUser);
                }
            }
            else
            {
                // With no valid layout all counts of the sensors the editor shows are 0.
                for (int i = 0; i != gui.RegularSensorCount; ++i)
                {
                    gui.SetGoodRowCount(i, 0, blind: false, sourceIsUser);
                    gui.SetGoodRowCount(i, 0, blind: true, sourceIsUser);
                }
            }

            gui.UpdateRowListHeaders();
        }

        void RemoveAllRows(object sender, EventArgs e)
        {
            if (content.TimeRows.Value.Count == 0)
                return;
            // The message is a format string filled with the number of rows to remove; Clear runs
            // only when the user answers Yes.
            var result = MessageBox.Show(gui.ParentForm, string.Format(gui.GetRemoveAllRowsMessage(), content.TimeRows.Value.Count), gui.GetRemoveAllRowsTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result == DialogResult.Yes)
                content.TimeRows.Value.Clear();
        }
        /// <summary>
        /// Without a selection only an information box is shown. Otherwise, after confirmation,
        /// rows are removed one by one, and each RemoveAt raises a Remove change for the GUI.
        /// </summary>
        void RemoveSelectedRows(object sender, EventArgs e)
        {
            if (gui.SelectedRowIndices.Count == 0)
            {
                MessageBox.Show(gui.FindForm(), gui.GetRemoveSelectedRowsNoneSelectedMessage(), gui.GetRemoveSelectedRowsNoneSelectedTitle(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            var result = MessageBox.Show(gui.ParentForm, string.Format(gui.GetRemoveSelectedRowsMessage(), gui.SelectedRowIndices.Count), gui.GetRemoveSelectedRowsTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result == DialogResult.Yes)
            {
                // The selection is copied before any removal, so the loop does not read the live
                // selection while rows disappear.
                int[] selindex = new int[gui.SelectedRowIndices.Count];
                gui.SelectedRowIndices.CopyTo(selindex, 0);
                // reverse iteration
                for (int i = selindex.Length - 1; i >= 0; --i)
                {
                    // Walking the copy backwards removes later rows first when the indices are
                    // ascending: for {1, 3}, removing 3 and then 1 leaves index 1 valid, whereas
                    // removing 1 first would shift the old row 3 to 2.
                    content.TimeRows.Value.RemoveAt(selindex[i]);
                }
            }
        }

        /// <summary>
        /// Collects the indices of all rows whose state is not OK, in ascending order, and removes
        /// them without asking for confirmation.
        /// </summary>
        void RemoveBadRows(object sender, EventArgs e)
        {
            List<int> badindices = new List<int>();
            for (int i = 0; i != content.TimeRows.Value.Count; ++i)
            {
                if (!content.TimeRowInfos.Value.GetRowState(i).IsOK)
                {
                    badindices.Add(i);
                }
            }

            if (badindices.Count > 0)
            {
                // reverse iteration
                for (int i = badindices.Count - 1; i >= 0; --i)
                {
                    // Example: bad rows at 0, 2 and 5 are removed as 5, 2, 0, so each index still
                    // points at its original row.
                    content.TimeRows.Value.RemoveAt(badindices[i]);
                }
            }
        }

        /// <summary>
        /// Replaces each selected row with a copy of its data carrying the GUI's current blind hit
        /// index. ReplaceAt keeps positions unchanged, so selected indices stay valid through the
        /// loop, and each replacement raises a Replace change. Does nothing without content or
        /// after the content is disposed.
        /// </summary>
        void OverwriteSelectedRowBlindHitIndex(object sender, EventArgs e)
        {
            if (content?.IsDisposed ?? true)
                return;

            var rows = this.content.TimeRows.Value;
            var selectedIndices = gui.SelectedRowIndices.Cast<int>().ToArray();
            var idxBlindHit = gui.NextMeasurementBlindHitIndex;
            foreach (var rowIdx in selectedIndices)
            {
                var row = rows[rowIdx];
                var newRow = new Model.TimeRows.Row(row.Data, idxBlindHit);
                rows.ReplaceAt(rowIdx, newRow);
            }
        }

        /// <summary>
        /// Clears the blind hit index of each selected blind row; rows that are not blind are left
        /// untouched. Same content guard as the overwrite handler.
        /// </summary>
        void RemoveSelectedRowBlindHitIndex(object sender, EventArgs e)
        {
            if (content?.IsDisposed ?? true)
                return;

            var rows = this.content.TimeRows.Value;
            var selectedIndices = gui.SelectedRowIndices.Cast<int>().ToArray();
            foreach (var rowIdx in selectedIndices)
            {
                var row = rows[rowIdx];
                if (row.IsBlindRow)
                {
                    var newRow = new Model.TimeRows.Row(row.Data, null);
                    rows.ReplaceAt(rowIdx, newRow);
                }
            }
        }
        #endregion

        /// <summary>
        /// Copies the content's MinGoodRowCount into the GUI's row limit and refreshes the headers;
        /// GrabContent subscribes it and also calls it once directly.
        /// </summary>
        void OnMinGoodRowCountChanged(object sender, EventArgs e)
        {
            gui.ValidRowCountLimit = this.content.ProjectOptions.Value.MinGoodRowCount;
            gui.UpdateRowListHeaders();
        }

        #region IDataEditor<RowBasedTimeContent> Members
        /// <summary>
        /// The setter is ignored without content; GrabContent and ReleaseContent set the GUI flag
        /// directly instead.
        /// </summary>
        public bool ReadOnly
        {
            get { return gui.ReadOnly; }
            set { if (this.content != null) gui.ReadOnly = value; }
        }
        public bool ModifiesOriginalData { get { return true; } }
        public bool AutoApplyChanges
        {
            get { return true; }
            // Only true is accepted; setting false throws NotSupportedException.
            set { if (!value) throw new NotSupportedException(); }
        }
        /// <summary>
        /// Edits go straight to the content, so nothing is ever pending and ApplyChanges and
        /// DiscardChanges do nothing.
        /// </summary>
        public bool HasPendingChanges { get { return false; } }
        public void ApplyChanges() { }
        public void DiscardChanges() { }

        public System.Windows.Forms.Control Control { get { return gui; } }
        public event EventHandler DataChanged;
        void OnDataChanged()
        {
            if (DataChanged != null) DataChanged(this, EventArgs.Empty);
        }
        #endregion
        #region IEditor Member
        /// <summary>
        /// Non-generic access forwards to Data; a value of another type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        object IEditor.Data { get { return Data; } set { Data = (RowBasedTimeContent)value; } }
        #endregion
        #region IDataEditor<RowBasedTimeContent> Members
        /// <summary>
        /// The setter always releases the current content first. Null or an already-disposed value
        /// leaves the editor without content; any other value is grabbed.
        /// </summary>
        public RowBasedTimeContent Data
        {
            get { return content; }
            set
            {
                ReleaseContent();
                if (value == null || value.IsDisposed)
                {
                    content = null;
                }
                else
                {
                    content = value;
                    GrabContent();
                }
            }
        }
        /// <summary>
        /// The edited content; null while none is assigned, and the start point of every parent
        /// lookup in this class.
        /// </summary>
        RowBasedTimeContent content;

        /// <summary>
        /// Binds the GUI to the new content: sets the sensor count (6 without blind sensors when
        /// the layout is invalid), initializes the reader, enables editing, rebuilds rows and
        /// counts, subscribes to changes and applies the content's row limit.
        /// </summary>
        void GrabContent()
        {
            if (content != null && content.SensorLayout.IsValid)
            {
                gui.SetRegularSensorCount(content.SensorLayout.Value.RegularSensorCount, content.SensorLayout.Value.HasBlindSensors);
            }
            else
            {
                gui.SetRegularSensorCount(6, false);
            }
            // Throws when the content has no ProjectContent ancestor.
            InitReader();

            gui.ReadOnly = false;

            UpdateRowList();
            UpdateGoodRowCounts(false);
            gui.UpdateRowListHeaders();

            // Subscriptions are added after the initial fill, so that fill does not run through
            // the change handlers.
            content.SensorLayout.Changed += SensorCountChanged;
            content.TimeRows.Value.RowsChanged += TimeRowsChanged;

            content.ProjectOptions.Changed += OnMinGoodRowCountChanged;
            // Applies the current MinGoodRowCount at once instead of waiting for its first change.
            OnMinGoodRowCountChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Closes the device so no further rows are added, unhooks the content events, makes the
        /// GUI read-only and empties its list. content is cleared last, so the count update above
        /// still runs with content assigned.
        /// </summary>
        void ReleaseContent()
        {
            if (content != null)
            {
                this.Reader.VM.UserIntent = SerialDeviceViewModel.UserIntentOption.Close;

                content.SensorLayout.Changed -= SensorCountChanged;
                content.TimeRows.Value.RowsChanged -= TimeRowsChanged;

                content.ProjectOptions.Changed -= OnMinGoodRowCountChanged;

                gui.ReadOnly = true;
                gui.ClearRows(sourceIsUserAction: false);
                UpdateGoodRowCounts(false);
                gui.UpdateRowListHeaders();
                content = null;
            }
        }
        #endregion

        #region for telling ProfileContentEditors to wrap up
        /// <summary>
        /// Closes the reader's device when a reader is loaded; does nothing once the editor is
        /// disposed.
        /// </summary>
        internal void StopTimeRowReader()
        {
            if (this.IsDisposed)
                return;

            var vm = this.Reader?.VM;
            if (vm != null)
                vm.UserIntent = SerialDeviceViewModel.UserIntentOption.Close;
        }
        #endregion
    }
}
