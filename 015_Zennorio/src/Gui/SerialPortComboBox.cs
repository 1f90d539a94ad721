/*
 * Shows one dropdown that lists serial ports and Bluetooth LE devices together, with a marquee
 * progress bar that can take its place while work is running. The setters SetSerialPorts,
 * SetBleDevices and SetPreviouslySelectedBleDevice store their data in fields guarded by syncLock
 * and then call PopulateComboBox. PopulateComboBox rebuilds the rows on the UI thread: serial
 * ports first, then the previously selected BLE device, then the other BLE search results.
 * currentComboBoxItems holds one Selection per row in the same order, so a ComboBox index maps to
 * a Selection, and each Select method finds an index by predicate and assigns SelectedIndex. All
 * control access goes through InvokeIfRequired, which does nothing until the parent control has
 * been created.
 */
using Zennorio.Bluetooth.Reflection;
using Zennorio.Log;
using Zennorio.OldCommon.Translation;
using Zennorio.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Zennorio.Gui
{
    public class SerialPortComboBox : Panel
    {
        /// <summary>
        /// The combo box and the progress bar fill the same client area; ShowProgressBar decides
        /// which one is visible.
        /// </summary>
        private readonly ComboBox comboBox;
        private readonly ProgressBar progressBar;
        /// <summary>
        /// Guards _serialPorts, _bleDevices, the previous-device fields and currentComboBoxItems,
        /// because the public setters can be called from threads other than the UI thread.
        /// </summary>
        private readonly object syncLock = new object();
        private ITranslator _translator;

        /// <summary>
        /// Null until SetSerialPorts is first called.
        /// </summary>
        private SerialPortInfo[] _serialPorts;
        /// <summary>
        /// Search results without the previously selected device, which gets its own row; kept as
        /// null rather than an empty array.
        /// </summary>
        private IBleSearchResultItem[] _bleDevices;

        /// <summary>
        /// The previously selected device gets a row only when both this address and
        /// previousBleDeviceName are non-empty.
        /// </summary>
        private string previousBleDeviceAddress;
        private string previousBleDeviceName;
        /// <summary>
        /// The latest search result whose address matches previousBleDeviceAddress, kept across
        /// searches that do not return it.
        /// </summary>
        private IBleSearchResultItem prevBleDeviceSearchResult;

        private const string BlePrefix = "Bluetooth:";
        /// <summary>
        /// Parallel to comboBox.Items: element i describes row i, and the two are rebuilt together
        /// in PopulateComboBox.
        /// </summary>
        private Selection[] currentComboBoxItems = Array.Empty<Selection>();

        public SerialPortComboBox()
            : base()
        {
            // Sized to the client area and anchored on all four sides so it fills the panel;
            // DropDownList lets the user pick rows but not type text.
            comboBox = new ComboBox
            {
                Margin = new Padding(0),
                Location = new System.Drawing.Point(0, 0),
                Size = this.ClientSize,
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                DropDownStyle = ComboBoxStyle.DropDownList,
            };
            this.Controls.Add(comboBox);

            progressBar = new ProgressBar
            {
                Margin = new Padding(0),
                Location = new System.Drawing.Point(0, 0),
                Size = this.ClientSize,
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                Style = ProgressBarStyle.Marquee,
                Visible = false,
            };
            this.Controls.Add(progressBar);

            // AutoSize is off, so the panel keeps the size it is given and the anchored children
            // stretch to it; AutoSizeMode only matters if AutoSize is turned on later.
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.AutoSize = false;
        }

        public void SetTranslator(ITranslator translator)
        {
            _translator = translator ?? throw new ArgumentNullException(nameof(translator));
        }

        /// <summary>
        /// The getter returns false while the parent is not created, because InvokeIfRequired then
        /// skips the lambda. Showing the bar hides the combo box and disables the whole panel, so
        /// the selection cannot change while busy.
        /// </summary>
        public bool ShowProgressBar
        {
            get
            {
                bool show = false;
                InvokeIfRequired(() => show = this.progressBar.Visible);
                return show;
            }
            set
            {
                InvokeIfRequired(() =>
                {
                    this.progressBar.Visible = value;
                    this.comboBox.Visible = !value;
                    this.Enabled = !value;
                });
            }
        }

        /// <summary>
        /// Sets the values shown in serial port selection dropdown
        /// </summary>
        private void SetSerialPorts(SerialPortInfo[] array)
        {
            lock (syncLock)
            {
                // A null IsBluetoothOutgoing counts as true, so only ports explicitly flagged
                // false are dropped.
                _serialPorts = array.Where(sp => sp.IsBluetoothOutgoing ?? true).ToArray();
            }

            // Runs after the lock is released; PopulateComboBox takes the lock itself while it
            // builds rows.
            PopulateComboBox();
        }

        public void SetSerialPorts(SerialPortInfo[] ports, BluetoothSerialPortInfo[] bluetoothPorts)
        {
            SerialPortInfo[] items;

            // If merging throws, the plain port list is used instead, so the dropdown still lists
            // the ports.
            try
            {
                items = SerialPortInfo.Merge(ports, bluetoothPorts);
            }
            catch (Exception ex)
            {
                FLog.Warn("SerialPortInfo.Merge failed!", ex);
                items = ports;
            }

            SetSerialPorts(items);
        }

        private static string GetComboBoxItemString(SerialPortInfo spi)
        {
            return spi.DisplayName;
        }

        /// <summary>
        /// Checks the stored port list rather than the displayed rows, ignoring case; returns false
        /// before any ports have been set.
        /// </summary>
        public bool HasPortName(string portName)
        {
            lock (syncLock)
            {
                if (_serialPorts != null)
                {
                    for (int i = 0; i < _serialPorts.Length; i++)
                    {
                        if (string.Equals(portName, _serialPorts[i].PortName, StringComparison.OrdinalIgnoreCase))
                            return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Ignores case, and two null addresses count as the same address.
        /// </summary>
        private static bool IsSameBleAddress(string s1, string s2)
        {
            return string.Equals(s1, s2, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Sets the values shown in Bluetooth device selection dropdown
        /// </summary>
        public void SetBleDevices(IBleSearchResultItem[] array)
        {
            lock (syncLock)
            {
                // The previous device is stripped inside the same lock, so PopulateComboBox never
                // sees it listed twice.
                _bleDevices = array;
                RemovePreviouslySelectedBleDeviceFromBleSearchResults_NotLocked();
            }

            PopulateComboBox();
        }

        public void SetPreviouslySelectedBleDevice(string address, string name)
        {
            lock (syncLock)
            {
                this.previousBleDeviceAddress = address;
                this.previousBleDeviceName = name;
                // Results already stored are filtered again, so a device found before it was
                // marked as previous moves into the dedicated row.
                RemovePreviouslySelectedBleDeviceFromBleSearchResults_NotLocked();
            }

            PopulateComboBox();
        }

        private void RemovePreviouslySelectedBleDeviceFromBleSearchResults_NotLocked()
        {
            // When the previous device is in this search, its fresh result is kept; when it is
            // not, the last stored result for that address stays, so the item still shows a name
            // after a search that missed it.
            var searchedPrevDevice = _bleDevices?.FirstOrDefault(ble => IsSameBleAddress(ble.BluetoothAddress, previousBleDeviceAddress));
            // Example: the previous device is at address A. A search that returns A stores that
            // fresh result; a later search without A keeps the stored result, because its address
            // still matches A.
            prevBleDeviceSearchResult = searchedPrevDevice
                ?? (IsSameBleAddress(prevBleDeviceSearchResult?.BluetoothAddress, previousBleDeviceAddress) ? prevBleDeviceSearchResult : null);
            // Every result with the previous address is removed, so that device appears only once,
            // in the row built from prevBleDeviceSearchResult or the stored name.
            _bleDevices = _bleDevices?.Where(ble => !IsSameBleAddress(ble.BluetoothAddress, previousBleDeviceAddress))?.ToArray();
            // An empty result is turned into null, so later checks need only handle null.
            if (_bleDevices?.Length == 0)
                _bleDevices = null;
        }

        private bool HasPreviouslySelectedBleDevice_NotLocked(out Selection selection)
        {
            if (!string.IsNullOrEmpty(this.previousBleDeviceAddress) && !string.IsNullOrEmpty(this.previousBleDeviceName))
            {
                selection = new Selection(isBLE: true, bleAddress: previousBleDeviceAddress, bleName: previousBleDeviceName);
                return true;
            }

            selection = default;
            return false;
        }

        /// <summary>
        /// Gets user readable string to be displayed in dropdown for specified ble device
        /// </summary>
        private string GetComboBoxItemString(IBleSearchResultItem ble)
        {
            // Falls back to the address when no name has been seen.
            string name = !string.IsNullOrEmpty(ble?.LastNameSeen) ? ble?.LastNameSeen : ble?.BluetoothAddress;
            // Example: a visible device named Sensor gives "Bluetooth: Sensor [ACTIVE]" when no
            // translator is set or it returns null; otherwise the translated suffix is shown in
            // the brackets.
            string res = $"{BlePrefix} {name} {(ble.IsVisible ? $"[{(_translator?.Get("AppOptionsForm", "BleDeviceIsActiveSuffix", true) ?? "ACTIVE")}]" : string.Empty)}";
            // Removes the trailing space that is left when the device is not visible.
            return res.TrimEnd();
        }

        /// <summary>
        /// Used for the previous device when no search result exists for it, so only the stored
        /// name is shown.
        /// </summary>
        private static string GetComboBoxItemString(string bleAddress, string bleName)
        {
            return $"{BlePrefix} {bleName}";
        }

        /// <summary>
        /// Gets/Sets selected item in dropdown
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                int index = -1;
                InvokeIfRequired(() => index = comboBox.SelectedIndex);
                return index;
            }
            set
            {
                InvokeIfRequired(() =>
                {
                    // Any value out of range, including -1, selects the first row when rows exist;
                    // only an empty list leaves -1. So ClearSelection selects row 0 whenever the
                    // list has rows.
                    if (0 <= value && value < comboBox.Items.Count)
                        comboBox.SelectedIndex = value;
                    else if (comboBox.Items.Count > 0)
                        comboBox.SelectedIndex = 0;
                    else
                        comboBox.SelectedIndex = -1;
                });
            }
        }

        public void ClearSelection()
        {
            SelectedIndex = -1;
        }

        private int IndexOfCurrentItem(Func<Selection, bool> selector)
        {
            if (selector == null)
                throw new ArgumentNullException(nameof(selector));

            lock (syncLock)
            {
                // Returns the index of the first row whose Selection satisfies the selector, or -1
                // when none does.
                return currentComboBoxItems.Select((item, idx) => (item, idx))
                    .Where(t => selector(t.item))
                    .Select(t => (int?)t.idx)
                    .FirstOrDefault() ?? -1;
            }
        }
         
        private void SelectCurrentItem(Func<Selection, bool> selector)
        {
            int idx = IndexOfCurrentItem(selector);
            // When nothing matches, idx is -1, and the SelectedIndex setter turns that into row 0
            // if there are rows.
            SelectedIndex = idx;
        }

        public void SelectPortName(string portName)
        {
            SelectCurrentItem(item => !item.IsBLE && string.Equals(item.PortName, portName, StringComparison.OrdinalIgnoreCase));
        }

        public void SelectBleAddress(string bleAddress)
        {
            SelectCurrentItem(item => item.IsBLE && IsSameBleAddress(item.BleAddress, bleAddress));
        }

        public bool TrySelectBleNamePart(string bleNamePart)
        {
            // Uses a case-sensitive Contains, unlike the serial-port variant below; rows with a
            // null name never match.
            var idx = IndexOfCurrentItem(item => item.IsBLE && (item.BleName?.Contains(bleNamePart) ?? false));
            if (idx == -1)
                return false;

            this.SelectedIndex = idx;
            return true;
        }

        public bool TrySelectSerialPortWhereNameContains(string strToFind)
        {
            // Searches BleName even for serial rows, because those rows store the port's
            // DisplayName there; the comparison ignores case.
            var idx = IndexOfCurrentItem(item => !item.IsBLE && ((item.BleName?.IndexOf(strToFind, StringComparison.OrdinalIgnoreCase) ?? -1) != -1));
            if (idx == -1)
                return false;

            this.SelectedIndex = idx;
            return true;
        }

        /// <summary>
        /// Should be called when locked.
        /// </summary>
        /// <returns>Items to be shown in dropdown</returns>
        private (string text, Selection sel)[] GenerateComboBoxItems_NotLocked()
        {
            // Row order is serial ports, then the previous BLE device, then the other BLE results;
            // currentComboBoxItems follows the same order.
            var sl = new List<(string text, Selection sel)>();

            if (_serialPorts?.Length > 0)
            {
                sl.AddRange(
                    from sp in _serialPorts
                    select
                    (   text: GetComboBoxItemString(sp),
                        sel: new Selection(
                            isBLE: false,
                            portName: sp.PortName,
                            bleName: sp.DisplayName
                        )
                    )
                );
            }

            if (HasPreviouslySelectedBleDevice_NotLocked(out var prevBleDeviceSel))
            {
                // A search result gives the live name and the active suffix; without one, the
                // stored name is shown and the stored Selection is used.
                if (prevBleDeviceSearchResult != null)
                    sl.Add((
                        text: GetComboBoxItemString(prevBleDeviceSearchResult),
                        sel: new Selection(
                            isBLE: true,
                            bleAddress: prevBleDeviceSearchResult.BluetoothAddress,
                            bleName: prevBleDeviceSearchResult.LastNameSeen
                        )
                    ));
                else
                    sl.Add((
                        text: GetComboBoxItemString(previousBleDeviceAddress, previousBleDeviceName),
                        sel: prevBleDeviceSel
                    ));
            }

            if (_bleDevices?.Length > 0)
            {
                sl.AddRange(
                    from ble in _bleDevices
                    select
                    (   text: GetComboBoxItemString(ble),
                        sel: new Selection(
                            isBLE: true,
                            bleAddress: ble.BluetoothAddress,
                            bleName: ble.LastNameSeen
                        )
                    )
                );
            }

            return sl.ToArray();
        }
        
        private void PopulateComboBox()
        {
            InvokeIfRequired(() =>
            {
                comboBox.BeginUpdate();

                // Read before the rows are replaced, so it resolves against the old
                // currentComboBoxItems and can be found again by address or port name.
                var cursel = this.SelectedItem;

                string[] items;
                lock (syncLock)
                {
                    var t = GenerateComboBoxItems_NotLocked();

                    items = t.Select(x => x.text).ToArray();
                    // Texts and selections come from one generated array under one lock, so row i
                    // and currentComboBoxItems[i] always describe the same item.
                    currentComboBoxItems = t.Select(x => x.sel).ToArray();
                }

                comboBox.Items.Clear();
                if (items != null && items.Length > 0)
                    comboBox.Items.AddRange(items);

                // If the old port or device is no longer listed, the Select method gets -1 and the
                // setter falls back to row 0.
                if (cursel != null)
                {
                    if (cursel.Value.IsBLE)
                        SelectBleAddress(cursel.Value.BleAddress);
                    else
                        SelectPortName(cursel.Value.PortName);
                }
                else if (items.Length > 0)
                    SelectedIndex = 0;

                comboBox.EndUpdate();
            });
        }

        public int ItemCount
        {
            get
            {
                lock (syncLock)
                    return currentComboBoxItems.Length;
            }
        }

        /// <summary>
        /// Maps the UI index to currentComboBoxItems; returns null when nothing is selected or the
        /// index is beyond the stored array.
        /// </summary>
        public Selection? SelectedItem
        {
            get
            {
                var idx = this.SelectedIndex;
                if (idx < 0)
                    return null;

                lock (syncLock)
                {
                    if (idx < currentComboBoxItems.Length)
                        return currentComboBoxItems[idx];
                }

                return null;
            }
        }

        private void InvokeIfRequired(Action action)
        {
            if (action == null)
                return;

            // Returns without running the action when there is no parent or its handle is not
            // created, so getters return their initial values (-1 or false).
            if (!(this.Parent?.Created ?? false))
                return;

            // If we're a background thread, get that dialog its butt up here.
            if (this.Parent.InvokeRequired)
            {
                // Invoke waits for the action to finish, so getters that assign captured locals
                // read the updated value after this returns.
                this.Parent.Invoke(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Identifies a row: BLE rows by address and name, serial rows by port name.
        /// </summary>
        public readonly struct Selection : IEquatable<Selection>
        {
            public bool IsBLE { get; }
            public string PortName { get; }
            public string BleAddress { get; }
            public string BleName { get; }

            public Selection(bool isBLE, string portName = null, string bleAddress = null, string bleName = null)
            {
                IsBLE = isBLE;
                PortName = portName;
                BleAddress = bleAddress;
                BleName = bleName;
            }

            /// <summary>
            /// BLE selections are equal only if address and name both match ignoring case; serial
            /// selections compare only the port name, ignoring case.
            /// </summary>
            public bool Equals(Selection other)
            {
                if (IsBLE != other.IsBLE)
                    return false;

                if (IsBLE)
                {
                    return string.Equals(BleAddress, other.BleAddress, StringComparison.OrdinalIgnoreCase)
                        && string.Equals(BleName, other.BleName, StringComparison.OrdinalIgnoreCase);
                }
                else
                {
                    return string.Equals(PortName, other.PortName, StringComparison.OrdinalIgnoreCase);
                }
            }

            public override bool Equals(object obj)
            {
                return obj is Selection s ? this.Equals(s) : false;
            }

            public override int GetHashCode()
            {
                // Throws, so a Selection cannot be used as a key in hash-based collections.
                throw new NotSupportedException();
            }

            public static bool operator ==(Selection s1, Selection s2)
            {
                return s1.Equals(s2);
            }

            public static bool operator !=(Selection s1, Selection s2)
            {
                return !(s1.Equals(s2));
            }
        }
    }
}
