/*
 * A WinForms panel that shows either a drop-down list of serial ports and Bluetooth LE devices or,
 * in the same spot, a marquee progress bar. Callers push data in through the SetSerialPorts,
 * SetActiveSerialPorts, SetBleDevices and SetPreviouslySelectedBleDevice methods. Each one updates
 * its fields under syncLock and then calls PopulateComboBox. PopulateComboBox rebuilds the display
 * strings and the matching currentComboBoxItems array, then restores the earlier selection by port
 * name or BLE address. Long names are cut and given "..." so they fit the box width, and access
 * from other threads goes through WinFormsUtils.TryInvoke on the topmost parent control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Zennorio.Bluetooth.Reflection;
using Zennorio.Log;
using Zennorio.OldCommon.Translation;
using Zennorio.Utils;
using Zennorio.WinForms.Utils;

namespace Zennorio.Gui
{
    /// <summary>
    /// Owns both child controls. ShowProgressBar decides which of the two is visible, and
    /// currentComboBoxItems holds one Selection per list entry.
    /// </summary>
    public class SerialPortComboBox : Panel
    {
        private readonly ComboBox comboBox;
        private readonly ProgressBar progressBar;

        public SerialPortComboBox()
        {
            // Placed at the origin at the panel's client size and anchored on all four sides, so
            // it keeps filling the panel when the panel resizes.
            this.comboBox = new ComboBox();
            this.comboBox.Margin = new Padding(0);
            this.comboBox.Location = new System.Drawing.Point(0, 0);
            this.comboBox.Size = this.ClientSize;
            this.comboBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // DropDownList lets the user pick only listed entries, never type free text.
            this.comboBox.DropDownStyle = ComboBoxStyle.DropDownList;

            this.Controls.Add(this.comboBox);

            // Takes the same bounds and anchors as the combo box and starts hidden, so showing it
            // swaps one control for the other.
            this.progressBar = new ProgressBar();
            this.progressBar.Margin = new Padding(0);
            this.progressBar.Location = new System.Drawing.Point(0, 0);
            this.progressBar.Size = this.ClientSize;
            this.progressBar.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.progressBar.Style = ProgressBarStyle.Marquee;
            this.progressBar.Visible = false;
            this.Controls.Add(this.progressBar);

            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            // With AutoSize off, the panel keeps the size the layout gives it, and the children
            // follow through their anchors.
            this.AutoSize = false;
        }

        public void SetTranslator(ITranslator translator)
        {
            // The translator is used only for the active-suffix text; without one, GetActiveSuffix
            // falls back to "ACTIVE".
            this._translator = translator ?? throw new ArgumentNullException(nameof(translator));
        }

        /// <summary>
        /// Reads and writes are routed through InvokeIfRequired so the controls are touched on the
        /// UI thread.
        /// </summary>
        public Boolean ShowProgressBar
        {
            get
            {
                // show starts false and is returned unchanged unless the invoked action runs and
                // overwrites it.
                Boolean show = false;
                InvokeIfRequired(() => { show = progressBar.Visible; });
                return show;
            }
            set
            {
                InvokeIfRequired(() =>
                {
                    ShowProgressBar_LowLevel(value);
                });
            }
        }

        private void ShowProgressBar_LowLevel(Boolean visible)
        {
            this.progressBar.Visible = visible;
            this.comboBox.Visible = !visible;
            // Disabling the whole panel while the progress bar shows blocks input to both
            // children.
            this.Enabled = !visible;
        }

        /// <summary>
        /// Stays null until SetSerialPorts runs. Each entry pairs a port with whether its Bluetooth
        /// address matches an active classic device.
        /// </summary>
        private SerialPortInfoWithVisibility[]? _serialPorts;

        /// <summary>
        /// Search results with the remembered device taken out; set to null rather than left as an
        /// empty array.
        /// </summary>
        private IBleSearchResultItem[]? _bleDevices;

        private String? previousBleDeviceAddress;

        private String? previousBleDeviceName;

        /// <summary>
        /// The last live search result for the remembered address, so the remembered entry can show
        /// a live name and active state.
        /// </summary>
        private IBleSearchResultItem? prevBleDeviceSearchResult;

        // set of classic BT devices to determine visibility
        private Win32BtClassicDeviceSearchThread.SearchResult[] _activeBtClassicDevices = Array.Empty<Win32BtClassicDeviceSearchThread.SearchResult>();

        private ITranslator? _translator;

        /// <summary>
        /// A null array counts as no active devices. PopulateComboBox runs after the lock is
        /// released because it takes syncLock itself, possibly on the UI thread.
        /// </summary>
        public void SetActiveSerialPorts(Win32BtClassicDeviceSearchThread.SearchResult[] array)
        {
            lock (this.syncLock)
            {
                this._activeBtClassicDevices = array ?? Array.Empty<Win32BtClassicDeviceSearchThread.SearchResult>();
                UpdateSerialPortVisibility_Unlocked();
            }
            PopulateComboBox();
        }

        private void UpdateSerialPortVisibility_Unlocked()
        {
            // A port is visible when its BluetoothAddress64 equals the address of any active
            // classic device. For example, a port with address 0x1234 and an active result with
            // 0x1234 gets IsVisible true and so the " [ACTIVE]" suffix. A null list stays null.
            this._serialPorts =
                this._serialPorts?.Select(p => new SerialPortInfoWithVisibility(p.Info,
                    this._activeBtClassicDevices.Any(sr => p.Info.BluetoothAddress64 == sr.BluetoothAddressUInt64))).ToArray();
        }

        private void SetSerialPorts(SerialPortInfo[] array)
        {
            lock (this.syncLock)
            {
                // Keeps ports whose IsBluetoothOutgoing is true or unknown (null) and drops those
                // marked false. Visibility starts false and is recomputed on the next line.
                this._serialPorts = array
                    .Where(sp => sp.IsBluetoothOutgoing ?? true)
                    .Select(sp => new SerialPortInfoWithVisibility(sp, false))
                    .ToArray();
                UpdateSerialPortVisibility_Unlocked();
            }
            PopulateComboBox();
        }

        /// <summary>
        /// Merges the plain and Bluetooth port lists. If the merge throws, it logs a warning and
        /// carries on with the plain ports alone.
        /// </summary>
        public void SetSerialPorts(SerialPortInfo[] ports, BluetoothSerialPortInfo[] bluetoothPorts)
        {
            SerialPortInfo[] serialPortResult;
            try
            {
                serialPortResult = SerialPortInfo.Merge(ports, bluetoothPorts);
            }
            catch (Exception exc)
            {
                FLog.Warn($"SerialPortInfo.Merge failed!", exc);
                serialPortResult = ports;
            }

            SetSerialPorts(serialPortResult);
        }

        /// <summary>
        /// Rebuilt rather than mutated whenever the active device set changes.
        /// </summary>
        private record SerialPortInfoWithVisibility(SerialPortInfo Info, bool IsVisible);
        /// <summary>
        /// Identifies one list entry. BLE entries compare by address and name, serial entries by
        /// port name only, all case-insensitively. GetHashCode throws, so values can't be used as
        /// hash keys.
        /// </summary>
        public readonly struct Selection : IEquatable<Selection>
        {
            public bool IsBLE { get; }
            public string? PortName { get; }
            public string? BleAddress { get; }
            public string? BleName { get; }

            public Selection(bool isBLE, string? portName = null, string? bleAddress = null, string? bleName = null)
            {
                IsBLE = isBLE;
                PortName = portName;
                BleAddress = bleAddress;
                BleName = bleName;
            }


            public bool Equals(Selection other)
            {
                if (this.IsBLE != other.IsBLE) return false;
                if (this.IsBLE)
                {
                    return string.Equals(BleAddress, other.BleAddress, StringComparison.OrdinalIgnoreCase)
                           && string.Equals(BleName, other.BleName, StringComparison.OrdinalIgnoreCase);
                }
                return string.Equals(PortName, other.PortName, StringComparison.OrdinalIgnoreCase);
            }

            public override bool Equals(object? obj)
            {
                return obj is Selection other && Equals(other);
            }

            public override int GetHashCode()
            {
                throw new NotSupportedException();
            }

            public static bool operator ==(Selection s1, Selection s2) => s1.Equals(s2);
            public static bool operator !=(Selection s1, Selection s2) => !s1.Equals(s2);
        }

        /// <summary>
        /// async
        /// </summary>
        public void SelectPortName(string portName)
        {
            // Runs through SelectCurrentItem. If no serial entry has this name, the index is -1,
            // and the SelectedIndex setter then picks the first item whenever the list has any.
            SelectCurrentItem(item => !item.IsBLE && string.Equals(item.PortName, portName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// async
        /// </summary>
        public void SelectBleAddress(string bleAddress)
        {
            // Like SelectPortName, but it matches BLE entries by address; a missing address also
            // falls through to the first item.
            SelectCurrentItem(item => item.IsBLE && IsSameBleAddress(item.BleAddress, bleAddress));
        }

        /// <summary>
        /// sync
        /// </summary>
        public Boolean TrySelectBleNamePart(string bleNamePart)
        {
            // Contains is an ordinal, case-sensitive match, unlike the other lookups, and an entry
            // with no name never matches. Unlike the Select methods, a miss leaves the selection
            // unchanged.
            var idx = IndexOfCurrentItem(item => item.IsBLE && (item.BleName?.Contains(bleNamePart) ?? false));
            if (idx == -1) return false;
            SelectedIndex = idx;
            return true;
        }

        /// <summary>
        /// sync
        /// </summary>
        public Boolean TrySelectSerialPortWhereNameContains(string strToFind)
        {
            // For serial entries BleName holds the port's DisplayName (see
            // GenerateComboBoxItems_NotLocked), so this searches the shown port description,
            // ignoring case.
            var idx = IndexOfCurrentItem(item => !item.IsBLE && (item.BleName?.IndexOf(strToFind, StringComparison.OrdinalIgnoreCase) ?? -1) != -1);
            if (idx == -1) return false;
            SelectedIndex = idx;
            return true;
        }

        /// <summary>
        /// sync
        /// </summary>
        public Boolean TrySelectSerialPortWithPortName(string portName)
        {
            // Both names are trimmed before the case-insensitive comparison, so " COM3 " matches
            // "com3".
            var idx = IndexOfCurrentItem(item => !item.IsBLE && string.Equals(item.PortName?.Trim(), portName?.Trim(), StringComparison.OrdinalIgnoreCase));
            if (idx == -1) return false;
            SelectedIndex = idx;
            return true;
        }

        /// <summary>
        /// Items come in a fixed order: serial ports, then the remembered BLE device, then the
        /// other BLE results. The returned array's positions become the combo box indices.
        /// </summary>
        private (String DisplayName, Selection Selection)[] GenerateComboBoxItems_NotLocked(MeasureParams measureParams)
        {
            var result = new List<(String DisplayName, Selection Selection)>();

            if (_serialPorts?.Length > 0)
            {
                result.AddRange(_serialPorts.Select(sp => (GetComboBoxItemString(sp, measureParams), new Selection(false, portName: sp.Info.PortName, null, sp.Info.DisplayName))));
            }

            if (HasPreviouslySelectedBleDevice_NotLocked(out var prevSel))
            {
                // A live result for the remembered address wins, so its current name and active
                // suffix are shown; otherwise the stored address and name are used.
                if (prevBleDeviceSearchResult != null)
                {
                    result.Add((GetComboBoxItemString(prevBleDeviceSearchResult, measureParams), new Selection(true, null, prevBleDeviceSearchResult.BluetoothAddress, prevBleDeviceSearchResult.LastNameSeen)));
                }
                else
                {
                    result.Add((GetComboBoxItemString(previousBleDeviceAddress, previousBleDeviceName, measureParams), prevSel));
                }
            }

            if (_bleDevices?.Length > 0)
            {
                result.AddRange(_bleDevices.Select(ble => (GetComboBoxItemString(ble, measureParams), new Selection(true, null, ble.BluetoothAddress, ble.LastNameSeen))));
            }

            return result.ToArray();
        }

        /// <summary>
        /// Concerning the display name:
        /// If the name cannot be displayed (is too long), this displays (e.g. "Ble" or "Bluetooth")
        /// </summary>
        private void PopulateComboBox()
        {
            // Everything runs through TryInvoke on the root control, because it reads and writes
            // the child controls.
            WinFormsUtils.TryInvoke(RootParent, () =>
            {
                this.comboBox.BeginUpdate();

                // remember currently selected item. It will be selected afterwards
                var preservedSelection = this.SelectedItem;

                String[] itemStrings;
                lock (this.syncLock)
                {
                    // Measured before the items are cleared, so the scrollbar allowance reflects
                    // the previous item count. The Graphics object is disposed when the lock block
                    // ends.
                    using var measureParams = MeasureParams.From(comboBox);

                    var nameAndSelections = GenerateComboBoxItems_NotLocked(measureParams);
                    itemStrings = nameAndSelections.Select(t => t.DisplayName).ToArray();
                    // currentComboBoxItems is replaced together with the strings, so index i in
                    // the list and index i in the array describe the same entry.
                    this.currentComboBoxItems = nameAndSelections.Select(t => t.Selection).ToArray();
                }

                this.comboBox.Items.Clear();

                if (itemStrings is not null && itemStrings.Length != 0)
                {
                    this.comboBox.Items.AddRange(itemStrings);
                }

                // Restores by identity rather than by index, because entries may have moved. If
                // the entry is gone, the lookup misses and the first item is selected.
                if (preservedSelection.HasValue)
                {
                    if (preservedSelection.Value.IsBLE)
                    {
                        SelectBleAddress(preservedSelection.Value.BleAddress!);
                    }
                    else
                    {
                        SelectPortName(preservedSelection.Value.PortName!);
                    }
                }
                else if (itemStrings.Length != 0)
                {
                    // With no earlier selection, a non-empty list starts on its first entry.
                    SelectedIndex = 0;
                }
                this.comboBox.EndUpdate();
            }, true);
        }

        /// <summary>
        /// Counts the Selection array under the lock rather than asking the control, so it needs no
        /// UI-thread call.
        /// </summary>
        public int ItemCount
        {
            get
            {
                int value = -1;
                lock (this.syncLock)
                {
                    value = this.currentComboBoxItems.Length;
                }
                return value;
            }
        }

        /// <summary>
        /// The setter clamps: an in-range value is used as given; any other value selects index 0
        /// when items exist, else -1. For example, 5 with 3 items gives 0, and -1 with 3 items also
        /// gives 0.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                int index = -1;
                InvokeIfRequired(() => { index = comboBox.SelectedIndex; });
                return index;
            }
            set
            {
                InvokeIfRequired(() =>
                {
                    if (0 <= value && value < comboBox.Items.Count)
                    {
                        comboBox.SelectedIndex = value;
                        return;
                    }

                    if (comboBox.Items.Count != 0)
                    {
                        comboBox.SelectedIndex = 0;
                        return;
                    }

                    comboBox.SelectedIndex = -1;
                });
            }
        }


        public void ClearSelection()
        {
            // Goes through the clamping setter, so a selection is cleared only when the list has
            // no items.
            this.SelectedIndex = -1;
        }

        /// <summary>
        /// Maps the control's selected index to the parallel Selection array. Gives null when
        /// nothing is selected or the index lies beyond the array.
        /// </summary>
        public Selection? SelectedItem
        {
            get
            {
                var idx = this.SelectedIndex;
                if (idx < 0) return null;
                lock (this.syncLock)
                {
                    if (idx < this.currentComboBoxItems.Length)
                    {
                        return this.currentComboBoxItems[idx];
                    }
                }

                return null;
            }
        }

        private int IndexOfCurrentItem(Func<Selection, bool> selector)
        {
            if (selector == null)
            {
                throw new ArgumentNullException(nameof(selector));
            }
            lock (this.syncLock)
            {
                // Casting to int? lets FirstOrDefault tell a match at index 0 apart from no match,
                // which becomes -1.
                int index =
                (
                    from t in currentComboBoxItems.Select((item, idx) => (item, idx))
                    where selector(t.item)
                    select (int?)t.idx
                ).FirstOrDefault() ?? -1;
                return index;
            }

        }

        /// <summary>
        /// The lookup and the assignment run together inside one UI-thread invocation.
        /// </summary>
        private void SelectCurrentItem(Func<Selection, bool> selector)
        {
            WinFormsUtils.TryInvoke(RootParent, () =>
            {
                var index = this.IndexOfCurrentItem(selector);
                this.SelectedIndex = index;
            }, true);
        }

        private void InvokeIfRequired(Action action)
        {
            WinFormsUtils.TryInvoke(RootParent, action, false);
        }
        /// <summary>
        /// Walks the Parent chain up to the topmost control, or this panel if it has no parent.
        /// That control is the target of every TryInvoke call.
        /// </summary>
        private Control RootParent
        {
            get
            {
                Control control = this;
                while (true)
                {
                    if (control.Parent is null)
                    {
                        return control;
                    }
                    control = control.Parent;
                }
            }
        }

        private String GetComboBoxItemString(SerialPortInfoWithVisibility spi, MeasureParams measureParams)
        {
            // Two known long Bluetooth serial display names are shortened before measuring, so
            // more of the meaningful text survives truncation.
            var serialPortDisplay = spi.Info.DisplayName?
                .Replace("Standard Serial over Bluetooth link", "Serial over Bluetooth link") // don't shorten the localized serial name!
                .Replace("Szabványos soros csatlakozás Bluetooth-kapcsolaton keresztül", "Soros csatlakozás Bluetooth-kapcsolaton keresztül") // don't shorten the localized serial name!
                ;
            var activeSuffix = GetActiveSuffix(spi.IsVisible);

            // The suffix counts toward the width but is kept whole; only the port text is cut.
            var displayName = measureParams.GetSmallestNameThatFits(string.Empty, serialPortDisplay, activeSuffix) + activeSuffix;
            return displayName;
        }

        /// <summary>
        /// Checks the filtered _serialPorts under the lock, ignoring case, so ports dropped as
        /// incoming Bluetooth are not found.
        /// </summary>
        public bool HasPortName(string portName)
        {
            lock (this.syncLock)
            {
                if (this._serialPorts != null)
                {
                    for (int i = 0; i < _serialPorts.Length; i++)
                    {
                        if (string.Equals(portName, _serialPorts[i].Info.PortName, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private static Boolean IsSameBleAddress(String? s1, String? s2) => string.Equals(s1, s2, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The remembered device is taken out of the new results right away, so it is never listed
        /// twice.
        /// </summary>
        public void SetBleDevices(IBleSearchResultItem[] array)
        {
            lock (this.syncLock)
            {
                this._bleDevices = array;
                this.RemovePreviouslySelectedBleDeviceFromBleSearchResults_NotLocked();
            }

            PopulateComboBox();
        }

        /// <summary>
        /// Clearing both values makes HasPreviouslySelectedBleDevice_NotLocked false, and the
        /// remembered entry drops out on the next repopulate.
        /// </summary>
        public void SetPreviouslySelectedBleDevice(String? address, String? name)
        {
            lock (this.syncLock)
            {
                this.previousBleDeviceAddress = address;
                this.previousBleDeviceName = name;
                this.RemovePreviouslySelectedBleDeviceFromBleSearchResults_NotLocked();
            }

            PopulateComboBox();
        }

        private void RemovePreviouslySelectedBleDeviceFromBleSearchResults_NotLocked()
        {
            // The remembered device's live search result replaces the stored one only when the new
            // results contain its address. Otherwise the older result is kept while it has the same
            // address, so the remembered entry keeps its live name after the device drops out of a
            // search.
            this.prevBleDeviceSearchResult = _bleDevices?
                .FirstOrDefault(ble => IsSameBleAddress(ble.BluetoothAddress, this.previousBleDeviceAddress))
                ?? (IsSameBleAddress(this.prevBleDeviceSearchResult?.BluetoothAddress, this.previousBleDeviceAddress) ? this.prevBleDeviceSearchResult : null);
            // Drops the remembered address from the general results, since it gets its own entry.
            this._bleDevices = _bleDevices?.Where(ble => !IsSameBleAddress(ble.BluetoothAddress, this.previousBleDeviceAddress)).ToArray();
            // Normalizes an empty result to null, matching the null checks in
            // GenerateComboBoxItems_NotLocked.
            if (this._bleDevices?.Length == 0) this._bleDevices = null;
        }

        private Boolean HasPreviouslySelectedBleDevice_NotLocked(out Selection selection)
        {
            // Both address and name must be non-empty; an address with no name gives no remembered
            // entry.
            if (!string.IsNullOrEmpty(this.previousBleDeviceAddress) && !string.IsNullOrEmpty(this.previousBleDeviceName))
            {
                selection = new(isBLE: true, null, this.previousBleDeviceAddress, this.previousBleDeviceName);
                return true;
            }

            selection = default;
            return false;
        }

        /// <summary>
        /// Prepended to every BLE entry. It is passed as the prefix when measuring, so its width is
        /// counted.
        /// </summary>
        private const string BlePrefix = "Bluetooth: ";

        /// <summary>
        /// Written and read only under syncLock, and kept index-aligned with comboBox.Items.
        /// </summary>
        private SerialPortComboBox.Selection[] currentComboBoxItems = Array.Empty<Selection>(); // locked

        /// <summary>
        /// For example, a visible device named "Sensor" with no translator gives "Bluetooth: Sensor
        /// [ACTIVE]". A device with an empty name shows its address.
        /// </summary>
        private String GetComboBoxItemString(IBleSearchResultItem ble, MeasureParams measureParams)
        {
            // Use LastNameSeen if not empty, otherwise use Bluetooth address
            var displayName = !string.IsNullOrEmpty(ble?.LastNameSeen) ? ble?.LastNameSeen : ble?.BluetoothAddress;
            var activeSuffix = GetActiveSuffix(ble.IsVisible);

            var displayNamePart = measureParams.GetSmallestNameThatFits(BlePrefix, displayName, activeSuffix);
            return BlePrefix +
                   displayNamePart +
                   activeSuffix;
        }

        private String GetActiveSuffix(Boolean isActive)
        {
            if (!isActive) return String.Empty;
            // A null from the translator also falls back to "ACTIVE". The result carries a leading
            // space, so it can be appended directly.
            return " [" + (this._translator?.Get("AppOptionsForm", "BleDeviceIsActiveSuffix", true) ?? "ACTIVE") + "]";
        }

        /// <summary>
        /// Used for a remembered device with no live result; no active suffix is added, since its
        /// state is unknown.
        /// </summary>
        private static String GetComboBoxItemString(string bleAddress, string bleName,
            MeasureParams measureParams)
        {
            var displayNamePart =
                measureParams.GetSmallestNameThatFits(string.Empty, bleName, string.Empty);
            return BlePrefix + displayNamePart;
        }

        /// <summary>
        /// Owns the Graphics from CreateGraphics, which Dispose releases, so it must be used in a
        /// using.
        /// </summary>
        private record MeasureParams(
            Graphics ComboBoxGraphics, // should be disposed
            Int32 VerticalScrollbarWidth,
            Font ComboBoxFont, Int32 ComboBoxWidth) : IDisposable
        {
            public void Dispose()
            {
                this.ComboBoxGraphics.Dispose();
            }

            internal static MeasureParams From(ComboBox comboBox)
            {
                // Allows for a scrollbar width only when the item count exceeds MaxDropDownItems.
                Int32 verticalScrollbarWidth =
                    comboBox.Items.Count > comboBox.MaxDropDownItems ? SystemInformation.VerticalScrollBarWidth : 0;
                return new MeasureParams(comboBox.CreateGraphics(), verticalScrollbarWidth, comboBox.Font,
                    comboBox.ClientSize.Width);
            }

            private Int32 Measure(String item)
            {
                // Rounds the text width up and adds 8 pixels of padding before it is compared with
                // the box width.
                return (Int32)Math.Ceiling(ComboBoxGraphics.MeasureString(item, ComboBoxFont).Width) + 8;
            }

            /// <summary>
            /// Drops one more character from the end on each pass and appends "..." from the second
            /// pass on. It returns the first name shorter than 13 characters, unmeasured, or the
            /// first whose prefix+name+suffix fits. For example, a 16-character name that never
            /// fits ends at 9 characters plus "..." (12). An empty name returns String.Empty.
            /// </summary>
            internal String GetSmallestNameThatFits(string prefix, string name, string suffix)
            {
                for (int i = 0; i < name.Length; i++)
                {
                    var nameToCheck = name.Substring(0, name.Length - i);
                    if (i > 0) nameToCheck += "...";

                    if (nameToCheck.Length < 13)
                    {
                        return nameToCheck;
                    }

                    var candidate = prefix + nameToCheck + suffix;
                    Int32 measure = this.Measure(candidate);
                    if (measure <= ComboBoxWidth)
                    {
                        return nameToCheck;
                    }
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// Guards the port, device, remembered-device and currentComboBoxItems fields across
        /// threads.
        /// </summary>
        private readonly object syncLock = new object();
    }
}
