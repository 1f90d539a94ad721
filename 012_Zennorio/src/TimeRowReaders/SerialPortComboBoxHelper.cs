/*
 * Connects a serial-port combo box and a Bluetooth menu button to Windows Bluetooth tools and to
 * device searches. The constructor builds the context menu, whose items launch Windows dialogs, a
 * radio power cycle or an elevated helper process, and SetupTranslation later binds the item texts
 * to a catalog. PerformQuickSearch and PerformBluetoothSearch fill the combo box synchronously.
 * StartBluetoothDeviceSearch runs a BLE search and a Classic search thread whose callbacks are
 * marshaled onto the parent control's thread. The two search fields are swapped with Interlocked
 * operations, so once a search is stopped its late callbacks find a null field and return early.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.Bluetooth.Reflection;
using Zennorio.Gui;
using Zennorio.Log;
using Zennorio.OldCommon.Translation;
using Zennorio.Utils;
using Zennorio.WinForms.Utils;

namespace Zennorio.TimeRowReaders
{
    public class SerialPortComboBoxHelper : ITranslatable
    {
        /// <summary>
        /// How long a radio stays off during a power cycle; both the default-radio path and the BLE
        /// fallback in CycleBtRadiosAsync use it.
        /// </summary>
        private static readonly TimeSpan BtRadioOffDuration = TimeSpan.FromSeconds(1);

        private readonly ContainerControl parent;
        private readonly SerialPortComboBox comboBox;
        private readonly Button bluetoothMenuButton;
        private readonly ContextMenuStrip bluetoothMenu;
        private ToolStripMenuItem findBluetoothMenuItem;
        private ToolStripMenuItem cycleBtRadiosMenuItem;
        private ToolStripMenuItem pairNewBluetoothDeviceMenuItem;
        private ToolStripMenuItem showBluetoothPortSettingsMenuItem;
        private ToolStripMenuItem restartBluetoothServiceMenuItem;

        private ITranslator translator;
        private EntryGroup entries;

        private readonly object syncLock = new object();
        /// <summary>
        /// Holds the running BLE search together with its display filter in one tuple, so a single
        /// Interlocked swap replaces or clears both at once and the callback never pairs a search
        /// with another search's filter.
        /// </summary>
        private Tuple<IBleSearchResults, Func<IBleSearchResultItem, bool>> bleSearch;
        /// <summary>
        /// The current Classic search thread, or null when no search runs;
        /// OnBluetoothClassicSearchUpdate checks it to drop updates that arrive after a stop.
        /// </summary>
        private Win32BtClassicDeviceSearchThread btClassicSearchThread;
        /// <summary>
        /// Raised by the first menu item; the helper does no detection itself and leaves it to
        /// subscribers.
        /// </summary>
        public event Action DetectBluetoothClick;

        public SerialPortComboBoxHelper(ContainerControl parentControl, SerialPortComboBox serialPortComboBox, Button bluetoothMenuBtn)
        {
            parent = parentControl ?? throw new ArgumentNullException(nameof(parentControl));
            comboBox = serialPortComboBox ?? throw new ArgumentNullException(nameof(serialPortComboBox));
            bluetoothMenuButton = bluetoothMenuBtn ?? throw new ArgumentNullException(nameof(bluetoothMenuBtn));

            // The menu and its item fields are created here, before any translation setup, so
            // SetupTranslation always receives non-null items.
            bluetoothMenu = InitializeBluetoothMenuButton();
            bluetoothMenuButton.MouseUp += OnBluetoothButtonMouseUp;
        }

        public void SetupTranslation(ITranslator t)
        {
            this.translator = t ?? throw new ArgumentNullException(nameof(t));
            // Every menu item text comes from this catalog; until this runs the items have no
            // text. The translator set here is also needed later by the message boxes, so this
            // must be called before the button or the searches can show a dialog.
            entries = new EntryGroup(translator.GetCatalog("SerialPortTimeReader"));
            
            entries.Add(new ToolStripItemEntry(findBluetoothMenuItem, "FindBluetooth_MenuItem"));
            entries.Add(new ToolStripItemEntry(cycleBtRadiosMenuItem, "CycleBtRadios_MenuItem"));
            entries.Add(new ToolStripItemEntry(pairNewBluetoothDeviceMenuItem, "PairNewBluetoothDevice_MenuItem"));
            entries.Add(new ToolStripItemEntry(showBluetoothPortSettingsMenuItem, "ShowBluetoothPortSettings_MenuItem"));
            entries.Add(new ToolStripItemEntry(restartBluetoothServiceMenuItem, "RestartBluetoothService_MenuItem"));
        }

        public void TeardownTranslation()
        {
            // Safe to call twice or before SetupTranslation, because a null group is skipped.
            if (entries != null)
            {
                entries.Clear();
                entries = null;
            }
        }

        private void BeginInvokeIfRequired(Action action)
        {
            if (action == null) return;
            // Actions are silently dropped while the parent has no handle yet, so nothing is shown
            // before the form is created.
            if (!parent.Created) return;
            WinFormsUtils.TryBeginInvokeIfRequired(parent, action, false);
        }

        private ContextMenuStrip InitializeBluetoothMenuButton()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            findBluetoothMenuItem = new ToolStripMenuItem();
            findBluetoothMenuItem.Click += delegate { OnFindBluetoothMenuItemClick(); };
            
            cycleBtRadiosMenuItem = new ToolStripMenuItem();
            cycleBtRadiosMenuItem.Click += delegate { OnCycleBtRadiosMenuItemClick(); };
            
            pairNewBluetoothDeviceMenuItem = new ToolStripMenuItem();
            pairNewBluetoothDeviceMenuItem.Click += delegate { OnPairNewBluetoothMenuItemClick(); };
            
            showBluetoothPortSettingsMenuItem = new ToolStripMenuItem();
            showBluetoothPortSettingsMenuItem.Click += delegate { OnShowBluetoothPortSettingsMenuItemClick(); };

            restartBluetoothServiceMenuItem = new ToolStripMenuItem();
            // The restart item passes a fixed caption and two translated texts that the helper
            // process shows after it finishes.
            restartBluetoothServiceMenuItem.Click += delegate
            {
                OnRestartBluetoothServiceMenuItemClick(
                    "ArborSonic 3D",
                    CsvTranslations.Get("SerialPortTimeReader", "RestartBluetoothService_MsgBox_Success"),
                    CsvTranslations.Get("SerialPortTimeReader", "RestartBluetoothService_MsgBox_Error"));
            };
                
            // The separator sets the detection item apart from the Windows-level tools below it.
            menu.Items.AddRange(new ToolStripItem[]
            {
                findBluetoothMenuItem, new ToolStripSeparator(), cycleBtRadiosMenuItem,
                pairNewBluetoothDeviceMenuItem, showBluetoothPortSettingsMenuItem,
                restartBluetoothServiceMenuItem
            });
            return menu;
        }

        private void OnBluetoothButtonMouseUp(object sender, MouseEventArgs e)
        {
            // Only a left-button release opens the menu; other buttons do nothing.
            if (e.Button == MouseButtons.Left)
            {
                // Without a default radio none of the menu actions can work, so an error box
                // replaces the menu.
                if (!BluetoothRadio.HasDefaultRadio())
                {
                    BeginInvokeIfRequired(() =>
                    {
                        MessageBox.Show(parent.ParentForm, translator.GetCatalog("SerialPortTimeReader").GetTextWithFallback("NoBluetoothRadio_Message", translator.Language), translator.GetCatalog("Common").GetTextWithFallback("Error", translator.Language), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    });
                    return;
                }
                // MouseUp gives a location relative to the button, so it is converted to screen
                // coordinates to open the menu at the click point.
                bluetoothMenu.Show(bluetoothMenuButton.PointToScreen(e.Location));
            }
        }

        private void OnFindBluetoothMenuItemClick()
        {
            DetectBluetoothClick?.Invoke();
        }

        private async void OnCycleBtRadiosMenuItemClick()
        {
            // The button stays disabled for the whole cycle (about one second of radio-off time or
            // more), so the user cannot start a second cycle on top of the first one; finally
            // re-enables it even when the cycle throws.
            bluetoothMenuButton.Enabled = false;

            try
            {
                await CycleBtRadiosAsync();
            }
            finally
            {
                bluetoothMenuButton.Enabled = true;
            }
        }

        private void OnPairNewBluetoothMenuItemClick()
        {
            try
            {
                var childProcStartInfo = new ProcessStartInfo
                {
                    FileName = (IsRunningOnWindows7OrEarlier() ? "DevicePairingWizard.exe" : "bthprops.cpl"),
                    UseShellExecute = true,
                };

                Process.Start(childProcStartInfo);
            }
            catch
            {
                // ignored
            }
        }

        private void OnShowBluetoothPortSettingsMenuItemClick()
        {
            try
            {
                var childProcStartInfo = new ProcessStartInfo
                {
                    FileName = "rundll32.exe",
                    Arguments = "shell32.dll,Control_RunDLL bthprops.cpl,,2",
                    UseShellExecute = true
                };

                Process.Start(childProcStartInfo);
            }
            catch (Exception ex)
            {
                FLog.Warn("Failed to show Windows bluetooth settings window!", ex);
            }
        }

        private void OnRestartBluetoothServiceMenuItemClick(string msgboxCaption, string successText, string failureText)
        {
            try
            {
                // The helper executable is expected in the same folder as this assembly.
                string currentFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string filePath = Path.Combine(currentFilePath, "BluetoothServiceRestarter.exe");

                var childProcStartInfo = new ProcessStartInfo
                {
                    FileName = filePath,
                    Arguments = QuoteArgument(msgboxCaption) + " " + QuoteArgument(successText) + " " + QuoteArgument(failureText),
                    UseShellExecute = true,
                    Verb = "runas",
                };

                Process.Start(childProcStartInfo);
            }
            catch (Exception ex)
            {
                FLog.Warn("Failed to start BluetoothServiceRestarter.exe!", ex);
            }
        }

        /// <summary>
        /// Wraps a value in double quotes using the Windows command-line escaping rules.
        /// Backslashes are only counted while scanning: before a quote they are doubled plus one
        /// extra to escape the quote, before another character they are written as-is, and at the
        /// end they are doubled so they do not escape the closing quote. For example x\" becomes
        /// "x\\\"", C:\dir\ becomes "C:\dir\\", and null becomes "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char ch in value ?? string.Empty)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (ch == '"')
                {
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    sb.Append('\\', backslashes);
                }
                backslashes = 0;
                sb.Append(ch);
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        private bool IsRunningOnWindows7OrEarlier()
        {
            var osInfo = Environment.OSVersion.Version;
            // Windows 7 reports version 6.1, so 6.1 and 5.x return true while 6.2 and 10.0 return
            // false.
            return osInfo.Major < 6 || (osInfo.Major == 6 && osInfo.Minor <= 1);
        }

        internal static async Task CycleBtRadiosAsync()
        {
            // The default radio is tried first; when that cycle succeeds, the BLE path is not
            // touched.
            if (BluetoothRadio.TryCycleDefaultRadio(BtRadioOffDuration))
            {
                // success - no more work to do
                return;
            }

            if (!BleReader.IsSupported)
            {
                // BLE is not supported - no more work to do
                return;
            }

            // Fallback path: all radios are switched off, kept off for the same duration, then
            // switched on again. The two calls are awaited separately, so the on request is only
            // made after the off request and the delay have completed.
            await RuntimeAssemblyLoader.TryTurnBluetoothRadios(false); // try turn BT radios off
            await Task.Delay(BtRadioOffDuration);
            await RuntimeAssemblyLoader.TryTurnBluetoothRadios(true); // try turn BT radios on
        }

        public SerialPortInfo[] PerformQuickSearch()
        {
            SerialPortInfo[] newPorts = SerialPortInfo.FindQuick();
            BluetoothSerialPortInfo[] newBluetoothPorts = null;
            try
            {
                // A failing Bluetooth enumeration is logged and passed as null, so the combo box
                // still gets the plain serial ports.
                newBluetoothPorts = BluetoothSerialPortInfo.FindPorts();
            }
            catch (Exception ex)
            {
                FLog.Warn("BluetoothSerialPortInfo.FindPorts() failed.", ex);
            }
            comboBox.SetSerialPorts(newPorts, newBluetoothPorts);
            return newPorts;
        }

        public void PerformBluetoothSearch(Func<BluetoothSerialPortInfo, bool> isDevicePort)
        {
            // Unlike PerformQuickSearch, exceptions from FindPorts are not caught here and reach
            // the caller.
            BluetoothSerialPortInfo[] newBluetoothPorts = BluetoothSerialPortInfo.FindPorts();
            BluetoothSerialPortInfo[] bluetoothPortsFiltered = newBluetoothPorts.Where(isDevicePort).ToArray();

            // Zero matches show a warning and leave the combo box unchanged.
            if (bluetoothPortsFiltered.Length == 0)
            {
                BeginInvokeIfRequired(() =>
                {
                    MessageBox.Show(parent.ParentForm, translator.GetCatalog("SerialPortTimeReader").GetTextWithFallback("NoBluetoothDeviceDetected_Message", translator.Language), translator.GetCatalog("Common").GetTextWithFallback("Warning", translator.Language), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                });
                return;
            }

            // The list is refreshed before selecting, so the matching port name is present in the
            // combo box when SelectPortName runs.
            PerformQuickSearch();
            if (bluetoothPortsFiltered.Length == 1)
            {
                comboBox.SelectPortName(bluetoothPortsFiltered[0].PortName);
                return;
            }

            // With two or more matches nothing is selected; the user is shown the port names, one
            // per line, and has to choose.
            BeginInvokeIfRequired(() =>
            {
                MessageBox.Show(parent.ParentForm, translator.GetCatalog("SerialPortTimeReader").GetTextWithFallback("MultipleBluetoothDevicesDetected_Message", translator.Language) + Environment.NewLine + string.Join(Environment.NewLine, bluetoothPortsFiltered.Select(p => p.PortName).ToArray()), translator.GetCatalog("Common").GetTextWithFallback("Information", translator.Language), MessageBoxButtons.OK, MessageBoxIcon.Information);
            });
        }

        public void StartBluetoothDeviceSearch(Func<IBleSearchResultItem, bool> showBLE)
        {
            // Both searches run at once, and each one replaces any earlier search of its own kind.
            StartBleSearch(showBLE);
            StartBtClassicSearch();
        }

        public void StopBluetoothDeviceSearch()
        {
            StopBleSearch();
            StopBtClassicSearch();
        }

        private void StartBleSearch(Func<IBleSearchResultItem, bool> showBLE)
        {
            if (showBLE == null) throw new ArgumentNullException(nameof(showBLE));
            if (!BleReader.IsSupported) return;
            // Any earlier BLE search is stopped and disposed first, so at most one search raises
            // ContentChanged into this helper.
            StopBleSearch();

            IBleSearchResults newBleSearch = RuntimeAssemblyLoader.CreateBleSearch();
            // The tuple is published before the handler is attached and the search is started, so
            // the first ContentChanged already finds it.
            Interlocked.Exchange(ref bleSearch, Tuple.Create(newBleSearch, showBLE));
            newBleSearch.ContentChangedInterval = TimeSpan.FromSeconds(0.5);
            newBleSearch.ContentChanged += BleSearch_ContentChanged;
            newBleSearch.StartSearch();
        }

        private void StopBleSearch()
        {
            if (!BleReader.IsSupported) return;
            // Clearing the field before stopping makes any callback still in flight see null and
            // return.
            Tuple<IBleSearchResults, Func<IBleSearchResultItem, bool>> oldBleSearch = Interlocked.Exchange(ref bleSearch, null);
            oldBleSearch?.Item1?.StopSearch();
            ((IDisposable)oldBleSearch?.Item1)?.Dispose();
        }

        private void BleSearch_ContentChanged()
        {
            // CompareExchange with null for both values is an atomic read of the field that never
            // changes it.
            Tuple<IBleSearchResults, Func<IBleSearchResultItem, bool>> search = Interlocked.CompareExchange(ref bleSearch, null, null);
            IBleSearchResults newBleSearch = search?.Item1;
            Func<IBleSearchResultItem, bool> filter = search?.Item2;
            if (newBleSearch == null) return;
            // The snapshot is taken on the calling thread; only the combo box update is marshaled
            // to the UI thread.
            if (!parent.IsHandleCreated || parent.IsDisposed) return;
            IBleSearchResultItem[] snapshot = newBleSearch.GetSnapshot();
            WinFormsUtils.TryBeginInvokeIfRequired(parent, () =>
            {
                try
                {
                    // The first item is selected automatically only when the combo box was empty
                    // before this update, so a later update never overrides the user's choice.
                    bool isNewSearch = comboBox.ItemCount == 0;
                    IBleSearchResultItem[] filteredSnapshot = snapshot.Where(filter).ToArray();
                    comboBox.SetBleDevices(filteredSnapshot);
                    if (isNewSearch && snapshot != null && snapshot.Length > 0) comboBox.SelectedIndex = 0;
                }
                catch (Exception ex)
                {
                    FLog.Warn("Failed to add BLE search results to combo box!", ex);
                }
            }, false);
        }

        private void StartBtClassicSearch()
        {
            // The new thread is stored before the old one is asked to stop, so the field never
            // points at a stopped search.
            Win32BtClassicDeviceSearchThread newBtClassicSearchThread = Win32BtClassicDeviceSearchThread.StartNew(ThreadPriority.Lowest);
            var oldBtClassicSearchThread = Interlocked.Exchange(ref btClassicSearchThread, newBtClassicSearchThread);
            oldBtClassicSearchThread?.BeginStop();
            // Only the new thread's updates are handled; the old thread's handler subscription, if
            // any, is left as it was.
            newBtClassicSearchThread.Update += OnBluetoothClassicSearchUpdate;
        }

        private void StopBtClassicSearch()
        {
            var oldBtClassicSearchThread = Interlocked.Exchange(ref btClassicSearchThread, null);
            oldBtClassicSearchThread?.BeginStop();
        }

        private void OnBluetoothClassicSearchUpdate(Win32BtClassicDeviceSearchThread.SearchResult[] newSearchResults)
        {
            Win32BtClassicDeviceSearchThread currentBtClassicSearchThread = Interlocked.CompareExchange(ref btClassicSearchThread, null, null);
            // A null field means the search was stopped, so late results are discarded rather than
            // written into the combo box.
            if (currentBtClassicSearchThread == null) return;
            if (!parent.IsHandleCreated || parent.IsDisposed) return;

            WinFormsUtils.TryBeginInvokeIfRequired(parent, () =>
            {
                try
                {
                    // Classic results go to SetActiveSerialPorts, separate from the BLE list set
                    // by SetBleDevices.
                    comboBox.SetActiveSerialPorts(newSearchResults);
                }
                catch (Exception ex)
                {
                    FLog.Warn("Failed to add Bluetooth Classic search results to combo box!", ex);
                }
            }, false);
        }
    }
}
