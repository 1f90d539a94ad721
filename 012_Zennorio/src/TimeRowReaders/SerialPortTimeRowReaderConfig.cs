/*
 * Lets the user pick a serial source, either a port or a Bluetooth LE device, and edit sensor
 * channel redirections for a time row reader. The constructor wires a SerialPortComboBoxHelper to
 * the port combo box and the Bluetooth button. OnLoad runs a quick port search, restores the
 * previous selection and starts a background BLE search, which is stopped when the parent form
 * closes. ApplyChanges compares the combo box selection with LastSerialSource under locks, raises
 * DataChanged when they differ, stores the new selection and then applies the channel mixer
 * editor. SetupTranslation has to run before translated button widths are computed, because it
 * creates the entry group those steps add to.
 */
using Zennorio.ArborSonic3D.Utils;
using Zennorio.Bluetooth.Reflection;
using Zennorio.Gui;
using Zennorio.Log;
using Zennorio.OldCommon.Translation;
using Zennorio.Utils;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Zennorio.TimeRowReaders
{
    internal partial class SerialPortTimeRowReaderConfig : UserControl, IEditor, IDisposableObject
    {
        /// <summary>
        /// Regex to detect ArborSonic devices among Bluetooth devices. Separated as static member to help performance.
        /// </summary>
        static readonly Regex BleDeviceNameRegex = new Regex("ArborSonic3D_[0-9a-fA-F]+", RegexOptions.IgnoreCase);

        /// <summary>
        /// Set through AutoApplyChanges; switching it from false to true applies pending changes at
        /// once.
        /// </summary>
        bool auto_apply_changes;

        ITranslator translator;

        /// <summary>
        /// Created by SetupTranslation and cleared by TeardownTranslation, so it is null before
        /// translation and after teardown.
        /// </summary>
        EntryGroup entries;

        /// <summary>
        /// The serial source that was last applied. It is compared with the combo box selection to
        /// decide whether DataChanged fires, and OnLoad uses it to reselect. Read and write it only
        /// through LastSerialSource.
        /// </summary>
        SerialPortComboBox.Selection? _lastSerialSource;

        /// <summary>
        /// Guards only the field itself.
        /// </summary>
        readonly object lastSerialSourceLock = new object();
        /// <summary>
        /// Makes the read, compare and store in RaiseDataChanged_IfBatteryBoxChanged one step, so
        /// two concurrent ApplyChanges calls cannot both compare against the same old value.
        /// </summary>
        readonly object comboboxSelectionChangedSyncLock = new object();

        /// <summary>
        /// Shares PortCombo and FindBluetoothButton with this control and forwards the Bluetooth
        /// button to OnDetectArborSonic3DBluetoothClick.
        /// </summary>
        SerialPortComboBoxHelper arborSonic3DSerialPortHelper;
        bool isChannelMixerVisible;

        #region Init

        public SerialPortTimeRowReaderConfig()
        {
            // Must come first, because the helper below needs PortCombo and FindBluetoothButton to
            // exist.
            InitializeComponent();

            arborSonic3DSerialPortHelper = new SerialPortComboBoxHelper(this, PortCombo, FindBluetoothButton);
            arborSonic3DSerialPortHelper.DetectBluetoothClick += OnDetectArborSonic3DBluetoothClick;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            InitializeArborSonic3DComPortsComboBox();

            // Register events
            ParentForm.FormClosed += ParentForm_FormClosed;

            // Hides the progress bar again after the searches started above.
            PortCombo.ShowProgressBar = false;
        }

        void ParentForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Ends the background Bluetooth search started in OnLoad so it does not keep running
            // after the form is gone.
            arborSonic3DSerialPortHelper.StopBluetoothDeviceSearch();
        }

        #endregion

        #region IEditor

        /// <summary>
        /// Maps onto Enabled, so a read-only editor disables every child control.
        /// </summary>
        public bool ReadOnly
        {
            get => !Enabled;
            set => Enabled = !value;
        }

        public bool AutoApplyChanges
        {
            get { return auto_apply_changes; }
            set
            {
                // Only a change of value acts. Setting true while already true does not apply
                // again, and setting false never applies.
                if (auto_apply_changes != value)
                {
                    auto_apply_changes = value;

                    if (auto_apply_changes)
                        ApplyChanges();
                }
            }
        }

        public void ApplyChanges()
        {
            // The serial source check runs first and may raise DataChanged before the mixer editor
            // applies its own changes.
            RaiseDataChanged_IfBatteryBoxChanged();
            
            ChannelMixer_Editor.ApplyChanges();
        }

        public Control Control
        {
            get { return this; }
        }

        public event EventHandler DataChanged;
        void OnDataChanged() { DataChanged?.Invoke(this, EventArgs.Empty); }

        public object Data
        {
            get { return null; }
            set { }
        }

        public void Cancel()
        {
        }

        #endregion

        #region ITranslatable

        public void SetupTranslation(ITranslator translator)
        {
            // A null translator throws before any state is changed.
            this.translator = translator ?? throw new ArgumentNullException(nameof(translator));

            // main tool:
            PortCombo.SetTranslator(translator);

            // Must exist before SetupArborSonic3DTranslations, which adds the cable button entry
            // to this group.
            entries = new EntryGroup(translator.GetCatalog("SerialPortTimeReader"));
            entries.Add(new ControlEntry(Port_Box));
            entries.Add(new ControlEntry(Port_Label));
            entries.Add(new ControlEntry(ChannelMixer_Box));

            // Set directly rather than through entries: a "▼" prefix followed by the translated
            // text stored under the "ChannelMixer_Box" key.
            ToggleChannelMixer_Button.Text = "▼   " + this.translator.GetCatalog("SerialPortTimeReader").GetTextWithFallback("ChannelMixer_Box", this.translator.Language);

            ChannelMixer_Editor.SetupTranslation(translator);

            SetupArborSonic3DTranslations(translator);
        }

        public void TeardownTranslation()
        {
            arborSonic3DSerialPortHelper?.TeardownTranslation();

            // The null check makes a second call, for example from Dispose after an earlier
            // teardown, do nothing.
            if (entries != null) {
                entries.Clear();
                entries = null;
            }
        }

        #endregion

        #region Last serial source

        public SerialPortComboBox.Selection? LastSerialSource
        {
            get
            {
                lock (lastSerialSourceLock) {
                    return _lastSerialSource;
                }
            }
            set
            {
                lock (lastSerialSourceLock) {
                    _lastSerialSource = value;
                }
            }
        }

        #endregion

        #region Data Changes (ArborSonic3D)

        /// <summary>
        /// Checks for data source combo box changes. Uses thread synchronization if called outside UI thread.
        /// </summary>
        private void RaiseDataChanged_IfBatteryBoxChanged()
        {
            // Captured by the lambda. If the control is not yet Created, InvokeIfRequired drops
            // the action, so dataChanged stays false and LastSerialSource is left untouched.
            var dataChanged = false;
            InvokeIfRequired(() =>
            {
                lock (comboboxSelectionChangedSyncLock) {
                    // LastSerialSource takes its own lock inside this one, so the locks always
                    // nest in the same order.
                    bool hadLastselected = LastSerialSource != null;

                    var comboSelection = PortCombo.SelectedItem;
                    bool hasComboSelection = comboSelection != null;

                    bool isLastSelectedBle = LastSerialSource?.IsBLE == true;
                    bool isComboSelectedBle = comboSelection?.IsBLE == true;

                    bool isSameSelectionType = isLastSelectedBle == isComboSelectedBle;
                    bool lastPortSame = String.Equals(LastSerialSource?.PortName, comboSelection?.PortName, StringComparison.OrdinalIgnoreCase);
                    bool lastBleSame = String.Equals(LastSerialSource?.BleAddress, comboSelection?.BleAddress, StringComparison.OrdinalIgnoreCase);
                    // For example, last port "COM3" against combo port "com3" compares equal
                    // ignoring case, so nothing changed. Last null against a BLE selection differs
                    // in hadLastselected and counts as changed, and both null counts as unchanged.
                    dataChanged = hadLastselected != hasComboSelection || !isSameSelectionType || !lastBleSame || !lastPortSame;

                    // Stored even when nothing changed, so the next call compares against the
                    // current selection.
                    LastSerialSource = comboSelection;
                }
            });

            // Raised on the calling thread after the Invoke returns, with the lock already
            // released.
            if (dataChanged) {
                OnDataChanged();
            }
        }

        #endregion

        #region ArborSonic3D detecting related

        private void InitializeArborSonic3DComPortsComboBox()
        {
            // The order matters. The quick search fills the combo box with ports, the BLE hint is
            // registered before the BLE search so that search can reselect it, and then an
            // explicit selection is made. Any failure is only logged, so loading continues.
            try {
                // Start new ArborSonic3D device search
                arborSonic3DSerialPortHelper.PerformQuickSearch();

                // Reselect previous selection as close to earlier as possible (note that actual search follows this step)
                PortCombo.SetPreviouslySelectedBleDevice(LastSerialSource?.BleAddress, LastSerialSource?.BleName);

                // After Quick Search -> Start Bluetooth search to detect ble-devices (including ArborSonic3D BLE)
                arborSonic3DSerialPortHelper.StartBluetoothDeviceSearch(ble => {
                    // Only devices whose last seen name matches BleDeviceNameRegex pass this
                    // filter.
                    return IsValidBleArborSonic3DName(ble.LastNameSeen);
                });

                if (LastSerialSource != null) {
                    if (LastSerialSource.Value.IsBLE) {
                        PortCombo.SelectBleAddress(LastSerialSource.Value.BleAddress);
                    }
                    else {
                        PortCombo.SelectPortName(LastSerialSource.Value.PortName);
                    }
                }
                else {
                    // With no previous source, the first entry is selected.
                    PortCombo.SelectedIndex = 0;
                }
            }
            catch (Exception ex) {
                FLog.Warn("Failed to initialize serial data source combo box!", ex);
            }
        }

        /// <summary>
        /// Refresh all serial data sources
        /// </summary>
        private void RefreshSerialPorts_Button_Click(object sender, EventArgs e)
        {
            try {
                // Failures are logged as warnings and are not shown to the user.
                arborSonic3DSerialPortHelper.PerformQuickSearch();
            }
            catch (Exception exception) {
                FLog.Warn("Failed to update ArborSonic3D device selection ComboBox contents!", exception);
            }
        }

        private void FindCableButton_Click(object sender, EventArgs e)
        {
            try {
                var serialPorts = arborSonic3DSerialPortHelper.PerformQuickSearch();

                // The projection to a nullable makes FirstOrDefault return null rather than a
                // default struct when no port matches.
                var cablePort = serialPorts
                    .Select<SerialPortInfo, SerialPortInfo?>(p => p)
                    .FirstOrDefault(p => { return ContainsAnyPart(p?.HardwareIDs, "USB\\VID_067B", StringComparison.Ordinal); });

                // A hardware ID match takes priority. If there is none, or the combo box cannot
                // select it, the name checks below run.
                if (cablePort != null) {
                    if (PortCombo.TrySelectSerialPortWithPortName(cablePort.Value.PortName)) {
                        return;
                    }
                }

                TrySelectCablePort();

                bool TrySelectCablePort() {
                    // Tried in this order, and || stops at the first success; the result is
                    // ignored when all three fail.
                    return PortCombo.TrySelectSerialPortWhereNameContains("prolific")
                        || PortCombo.TrySelectSerialPortWhereNameContains("usb serial")
                        || PortCombo.TrySelectSerialPortWhereNameContains("usb-serial");
                }
            }
            catch (Exception ex) {
                FLog.Warn("Failed to detect usb cable!", ex);
            }
        }

        private void OnDetectArborSonic3DBluetoothClick()
        {
            // Looks first among entries already listed whose BLE name contains "ArborSonic". Only
            // when none is found does it run a short search for outgoing devices whose
            // whitespace-stripped name contains it, ignoring case.
            try {
                // First try to locate already known devices
                if (PortCombo.TrySelectBleNamePart("ArborSonic")) {
                    // If found -> nothing to do
                    return;
                }

                // Additional very quick search
                arborSonic3DSerialPortHelper.PerformBluetoothSearch(p => p.IsOutgoing && ContainsIgnoreCase(RemoveWhitespace(p.BluetoothName), "ArborSonic"));
            }
            catch (Exception ex) {
                FLog.Warn("Failed to detect battery box!", ex);
            }
        }

        private void SetupArborSonic3DTranslations(ITranslator translator)
        {
            // Both buttons auto-size first so that their translated texts set their natural
            // widths.
            FindBluetoothButton.AutoSize = true;
            FindBluetoothButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FindBluetoothButton.Text = "Bluetooth";

            FindCableButton.AutoSize = true;
            FindCableButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            entries.Add(new ControlEntry(FindCableButton, "FindCablePort_Button"));

            arborSonic3DSerialPortHelper.SetupTranslation(translator);

            // Processes pending messages so the auto-size layout runs and the Width values read
            // below reflect the new texts.
            Application.DoEvents();

            // Gives both buttons the larger width; for example, widths of 93 and 74 both become
            // 93.
            var maxWidth = Math.Max(FindBluetoothButton.Width, FindCableButton.Width);
            FindBluetoothButton.AutoSize = false;
            FindBluetoothButton.Width = maxWidth;
            FindCableButton.AutoSize = false;
            // For the column width that follows: with maxWidth 93, a refresh button 22 wide and
            // the default button margin of 3 on each side, column 3 becomes 93 - 22 - 6 = 65.
            FindCableButton.Width = maxWidth;
            // Mono leaves the cable button, which spans the last two columns, out of their widths, so
            // the first of them gets what the refresh button's column lacks, as Windows gives it.
            tableLayoutPanel1.ColumnStyles[3] = new ColumnStyle(SizeType.Absolute, maxWidth - RefreshSerialPorts_Button.Width - RefreshSerialPorts_Button.Margin.Horizontal);
        }

        private void InvokeIfRequired(Action action)
        {
            if (action == null)
                return;

            // An action requested before the handle exists is dropped silently, and the caller
            // sees no effect.
            if (!Created)
                return; // Cannot use before

            // UI elements MUST be accessed in UI thread
            if (InvokeRequired)
                Invoke(action);
            else
                action();
        }

        #endregion

        #region Channel mixer

        void ToggleChannelMixer_Button_Click(object sender, EventArgs e)
        {
            ToggleChannelMixer(!isChannelMixerVisible);
        }

        /// <summary>
        /// Also lets the owner open or close the mixer from code.
        /// </summary>
        internal void ToggleChannelMixer(bool visible)
        {
            isChannelMixerVisible = visible;
            UpdateChannelMixerVisibility();
        }

        private void UpdateChannelMixerVisibility()
        {
            if (isChannelMixerVisible)
            {
                ToggleChannelMixer_Button.Hide();
                ChannelMixer_Box.Show();
            }
            else
            {
                ToggleChannelMixer_Button.Show();
                ChannelMixer_Box.Hide();
            }
            // Keep central compared to parent as the form is resized dynamically (e.g. source redirection)
            var form = this.FindForm();
            var parent = form?.Owner;
            if (parent != null)
            {
                // Centers the form over its owner. For example, an owner at (100, 100) sized
                // 800x600 and a form sized 300x400 place the form at (350, 200).
                form.Location = new Point(parent.Location.X + (parent.Width - form.Width) / 2,
                    parent.Location.Y + (parent.Height - form.Height) / 2);
            }
        }

        #endregion

        #region Initialization

        public void SetInitialMappings(TimeRowReaderChannelMixer oldChannelMixer)
        {
            ChannelMixer_Editor.SetInitialMappings(oldChannelMixer);
            // The mixer starts expanded only when the existing mapping is not the identity.
            isChannelMixerVisible = !oldChannelMixer.IsIdentity;
            UpdateChannelMixerVisibility();
        }

        public bool IsChannelMixerChanged()
        {
            return ChannelMixer_Editor.HasPendingChanges;
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Assumes that any Bluetooth device whose name contains "ArborSonic3D_" followed by a hexadecimal number is an ArborSonic3D device.
        /// </summary>
        internal static bool IsValidBleArborSonic3DName(string str)
        {
            // Null or empty names are rejected before the regex runs.
            if (string.IsNullOrEmpty(str)) {
                return false;
            }

            // The pattern is not anchored and ignores case. "My arborsonic3d_1A2b" matches, while
            // "ArborSonic3D_" with no hex digit after it does not.
            return SerialPortTimeRowReaderConfig.BleDeviceNameRegex.IsMatch(str);
        }

        internal void PerformQuickSearch()
        {
            arborSonic3DSerialPortHelper.PerformQuickSearch();
        }

        internal static bool ContainsAnyPart(string[] array, string part, StringComparison comparison)
        {
            // A null array yields false; null items are handled by ContainsPart.
            if (array == null) {
                return false;
            }

            return array.Any(item => ContainsPart(item, part, comparison));
        }

        internal static bool ContainsPart(string source, string part, StringComparison comparison)
        {
            // A null source maps to -1 and yields false.
            return (source?.IndexOf(part, comparison) ?? -1) != -1;
        }

        internal static string RemoveWhitespace(string str)
        {
            if (!string.IsNullOrEmpty(str)) {
                // For example, "Arbor Sonic 3D" becomes "ArborSonic3D", which lets the Bluetooth
                // name filter match names written with spaces.
                return new string(str.Where(ch => !char.IsWhiteSpace(ch)).ToArray());
            }

            // Null and empty input are returned unchanged.
            return str;
        }

        internal static bool ContainsIgnoreCase(string str1, string str2)
        {
            // A null str1 yields false; the match is ordinal and ignores case.
            return (str1?.IndexOf(str2, StringComparison.OrdinalIgnoreCase) ?? -1) != -1;
        }
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            // Raised before teardown and the base dispose, so handlers still see the control
            // intact.
            RaiseDisposing(disposing);

            if (disposing) {
                TeardownTranslation();

                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        public event DisposingEventHandler Disposing;
        void RaiseDisposing(bool disposing)
        {
            if (Disposing != null) {
                Disposing(this, new DisposingEventArgs(disposing));
                // Cleared after the first raise, so each handler is notified at most once even if
                // Dispose runs again.
                Disposing = null;
            }
        }
        #endregion

        #region Wildly designed self-maintained application elements

        /// <summary>
        /// Exposes Control.IsDisposed through the interface.
        /// </summary>
        bool IDisposableObject.IsDisposed => IsDisposed;

        #endregion
    }
}
