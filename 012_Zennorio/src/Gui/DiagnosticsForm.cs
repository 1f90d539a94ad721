/*
 * A Windows Forms diagnostics window that opens serial ports and BLE devices, reads their raw
 * bytes on a background task, shows them as sanitized text, and can save the combined bytes to a
 * .bin file. "Open all ports" runs serial detection and a BLE search capped at 30 seconds, then
 * waits for one completion callback from each before adding every found source. "Open specific
 * port" asks for one source through a selection dialog instead. The nested BackgroundSerialReader
 * keeps the reader list behind one lock and visits readers in turn on a Repeatable task. Its
 * events arrive off the UI thread, so the form marshals every control update through
 * TryBeginInvokeIfRequired. Reset disposes all readers, and closing the form records which source
 * last sent data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Linq;
using System.Threading.Tasks;
using Zennorio.Bluetooth.Reflection;
using Zennorio.Log;
using Zennorio.OldCommon.Translation;
using Zennorio.SerialPorts;
using Zennorio.TimeRowReaders;
using static Zennorio.TimeRowReaders.BackgroundTask;
using Zennorio.WinForms.Utils;

namespace Zennorio.Gui
{
    /// <summary>
    /// Implements ITranslatable, so a caller can hand it a translator for the Close button and
    /// Bluetooth warning texts before showing it.
    /// </summary>
    public class DiagnosticsForm : Form, ITranslatable
    {
        private ITranslator translator;
        /// <summary>
        /// One reader for the life of the form: OnLoad hooks its events once, and Reset and Open
        /// empty and refill its reader list rather than replacing it.
        /// </summary>
        private readonly BackgroundSerialReader bgReader = new BackgroundSerialReader();
        
        // hold onto these variables so we can dispose them properly:
        private IBleSearchResults bleSearch;
        /// <summary>
        /// Created in OnLoad by SetupPorts, so OnSearchFinished and the close handler may only use
        /// it after the form has loaded.
        /// </summary>
        private ISerialPorts port_names;
        
        /// <summary>
        /// Holds carriage returns and line feeds cut from the end of the last shown chunk. For
        /// "abc\r" then "\ndef", the first append shows "abc" and keeps "\r", and the second sees
        /// "\r\ndef", giving one line break instead of two.
        /// </summary>
        private string unappendedNewlines = string.Empty;
        /// <summary>
        /// Counts search completion callbacks, which come from other threads, so it is only touched
        /// through Interlocked via NumSearchesFinished or directly.
        /// </summary>
        private int _numSearchesFinished;

        private IContainer components;
        private TextBox Buffer_TextBox;
        private Label Status_Label;
        private Button Reset_Button;
        private Button Save_Button;
        private TableLayoutPanel tableLayoutPanel1;
        private Button Close_Button;
        private SaveFileDialog FileSave_Dialog;
        private Label PortNames_Label;
        private Button OpenAll_Button;
        private Button OpenOne_Button;
        private TableLayoutPanel tableLayoutPanel2;
        private Label BtRadioStatus_Label;
        private System.Windows.Forms.Timer BtRadioCheck_Timer;
        
        public DiagnosticsForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The order matters: events must be hooked and the detector created before Reset and any
        /// button click, since the click handlers use port_names and bgReader.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Starts with the warning hidden; the 1000 ms timer then shows it on its first tick if
            // no default Bluetooth radio is found.
            SetBtRadioOffWarningLabelVisible(false);
            BtRadioCheck_Timer.Enabled = true;

            // Called only here, so the event handlers are attached exactly once per form.
            SetupBackgroundReading();

            SetupPorts();

            Reset();
        }

        /// <summary>
        /// Throws on a null translator; the stored translator is later passed to the port selection
        /// dialog.
        /// </summary>
        public void SetupTranslation(ITranslator _translator)
        {
            translator = _translator ?? throw new ArgumentNullException(nameof(_translator));

            var btnCatalog = translator.GetCatalog("DeviceDiagnosticsForm");
            Close_Button.Text = btnCatalog.GetTextWithFallback("Close_Button", translator.Language);

            var catalog = translator.GetCatalog("RowBasedTimeContentEditor");
            BtRadioStatus_Label.Text = catalog.GetTextWithFallback("BluetoothRadioOff_Label", translator.Language);
        }

        public void TeardownTranslation()
        {
            translator = null;
        }

        /// <summary>
        /// The reader raises these events from its background task, so each handler goes through a
        /// helper that marshals to the UI thread.
        /// </summary>
        private void SetupBackgroundReading()
        {
            bgReader.StatusMessage += msg => SetStatusText(msg);
            bgReader.CharactersRead += (source, charsRead) =>
            {
                AppendBufferView(charsRead);
                EnableFileSaveButton();
            };
            bgReader.OpenReadersChanged += names => SetPortNamesText(names);
        }

        /// <summary>
        /// Returns without searching when BLE is unsupported; OnSearchFinished then expects only
        /// the serial callback.
        /// </summary>
        private void StartBleSearch()
        {
#pragma warning disable CS0612 // Type or member is obsolete

            if (!BleReader.IsSupported) return;

            // The local copy lets the delayed stop below target this search even after
            // OnSearchFinished has disposed it and set the field to null.
            var newSearch = RuntimeAssemblyLoader.CreateBleSearch();
            bleSearch = newSearch;
            bleSearch.SearchStopped += BleSearch_SearchStopped;
            bleSearch.StartSearch();

            // Stops the search on a thread-pool continuation after 30 seconds, which in turn
            // raises SearchStopped and lets OnSearchFinished proceed; errors from StopSearch are
            // only logged.
            Task.Delay(TimeSpan.FromSeconds(30)).ContinueWith(_ =>
            {
                try
                {
                    newSearch?.StopSearch();
                }
                catch (Exception ex)
                {
                    FLog.Error("Failed to stop BLE search!", ex);
                }
            });

#pragma warning restore CS0612 // Type or member is obsolete
        }

        /// <summary>
        /// Runs on the search's thread; after the form is disposed the callback is dropped and
        /// nothing is counted.
        /// </summary>
        private void BleSearch_SearchStopped()
        {

            if (IsDisposed) return;

            Interlocked.Increment(ref _numSearchesFinished);

            // MarshalToFormThread:
            this.TryBeginInvokeIfRequired(this.OnSearchFinished);

        }


        #region port search

        /// <summary>
        /// Read by SetupPorts only at load time, but by the BLE name filter each time a search
        /// ends, so changing it after load affects only BLE filtering.
        /// </summary>
        public bool SearchForApplicablePortsOnly { get; set; }

        private void SetupPorts()
        {
            port_names = new SerialPortDetector(SearchForApplicablePortsOnly);
            port_names.DetectionFinished += OnSerialPortDetectionFinished;
        }

        /// <summary>
        /// Counts the serial detection as one finished search, then checks on the UI thread whether
        /// all searches are done.
        /// </summary>
        private void OnSerialPortDetectionFinished(object sender, EventArgs e)
        {

            Interlocked.Increment(ref _numSearchesFinished);
            this.TryBeginInvokeIfRequired(this.OnSearchFinished);
        }
        #endregion

        /// <summary>
        /// CompareExchange with 0 and 0 never changes the value but returns it atomically, giving a
        /// thread-safe read.
        /// </summary>
        private int NumSearchesFinished
        {
            get { return Interlocked.CompareExchange(ref _numSearchesFinished, 0, 0); }
            set { Interlocked.Exchange(ref _numSearchesFinished, value); }
        }

        #region Open single reader

        /// <summary>
        /// The counter is zeroed before both searches start so callbacks from an earlier run cannot
        /// complete this one early.
        /// </summary>
        private void BeginSearchAllDevices()
        {
            Status_Label.Text = string.Format("Searching devices...");
            Status_Label.Visible = true;

            NumSearchesFinished = 0;
            port_names.BeginDetection();
            StartBleSearch();
        }
        /// <summary>
        /// Starts the background loop if it is idle and swaps the open buttons for Reset; the
        /// readers themselves are opened later by the loop.
        /// </summary>
        private void BeginReadingFromSingleDevice()
        {
            bgReader.ReaderTask.StartIfNotRunning();

            Status_Label.Visible = true;
            SetStatusText("Done");

            Reset_Button.Enabled = true;
            Reset_Button.Visible = true;

            OpenAll_Button.Enabled = false;
            OpenAll_Button.Visible = false;
            OpenOne_Button.Enabled = false;
            OpenOne_Button.Visible = false;

            SetPortViewVisibility(visible: true);
        }

        /// <summary>
        /// Runs on the UI thread after each completion callback. With BLE supported two callbacks
        /// are needed: if serial detection reports first the count is 1 and this returns; the BLE
        /// stop brings it to 2 and the code goes on.
        /// </summary>
        private void OnSearchFinished()
        {
            var numCallbacksExpected = BleReader.IsSupported ? 2 : 1;
            if (NumSearchesFinished < numCallbacksExpected) return;

            // Reset flags so that future calls work as expected.
            NumSearchesFinished = 0;

            // Open available port(s).
            foreach (var name in port_names.PortNames)
                bgReader.AddSerialPort(name);

            // Tracks whether any BLE device was added, which decides below whether the radio check
            // timer keeps running.
            var hasAddedBle = false;
            // Open available BLE device(s)
            if (BleReader.IsSupported)
            {
                // Open available Bluetooth devices.
                var bleResults = bleSearch.GetSnapshot();
#pragma warning disable CS0612 // Type or member is obsolete

                foreach (var result in bleResults)
                {
                    // Compares addresses case-insensitively against readers already in the list,
                    // so a device is not added twice.
                    var hasDeviceAlreadyBeenAdded = bgReader.ContainsBleAddress(result.BluetoothAddress);
                    // When searching for applicable ports only, the name must pass one of the two
                    // device name checks; otherwise any non-empty advertised name is accepted.
                    var canAddDevice = SearchForApplicablePortsOnly
                        ? (SerialPortTimeRowReaderConfig.IsValidBleArborSonic3DName(result.LastNameSeen) || ApplicationOptionsForm.IsValidBleCaliperName(result.LastNameSeen))
                        : !string.IsNullOrEmpty(result.LastNameSeen);

                    if (!hasDeviceAlreadyBeenAdded && canAddDevice)
                    {
                        bgReader.AddBLE(result.BluetoothAddress, result.LastNameSeen);
                        hasAddedBle = true;
                    }
                }

#pragma warning restore CS0612 // Type or member is obsolete

                // Cleanup search object:
                ((IDisposable)bleSearch).Dispose();
                bleSearch = null;
            }

            // The radio is only polled while a BLE device is being read; otherwise the timer stops
            // and the warning is hidden.
            BtRadioCheck_Timer.Enabled = hasAddedBle;
            if (!hasAddedBle)
            {
                SetBtRadioOffWarningLabelVisible(false);
            }

            BeginReadingFromSingleDevice();
        }
        #endregion // open single reader

        /// <summary>
        /// Fires every 1000 ms on the UI thread; any error from the radio check is swallowed and
        /// leaves the label as it was.
        /// </summary>
        private void BtRadioCheck_Timer_Tick(object sender, EventArgs e)
        {
            if (IsDisposed) return;

            try
            {
                var hasBtRadio = BluetoothRadio.HasDefaultRadio();
                SetBtRadioOffWarningLabelVisible(!hasBtRadio);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Marshals because it is also called from OnSearchFinished and from timer ticks.
        /// </summary>
        private void SetBtRadioOffWarningLabelVisible(bool isVisible)
        {
            this.TryBeginInvokeIfRequired(() => { BtRadioStatus_Label.Visible = isVisible; });
        }

        private void SetStatusText(string text)
        {
            // Invokes the delegate on the thread that owns the control's underlying window handle.
            this.TryBeginInvokeIfRequired(() => { Status_Label.Text = text; });
        }

        private void SetPortNamesText(string text)
        {
            // Invokes the delegate on the thread that owns the control's underlying window handle.
            this.TryBeginInvokeIfRequired(() => { PortNames_Label.Text = text; });
        }

        /// <summary>
        /// Null or empty chunks are dropped. The holdback and append both run inside the marshaled
        /// delegate, so unappendedNewlines is only read and written on the UI thread.
        /// </summary>
        private void AppendBufferView(string str)
        {
            if (string.IsNullOrEmpty(str)) return;

            this.TryBeginInvokeIfRequired(() =>
            {
                RemoveTrailingNewlinesChars(unappendedNewlines + str, out var trimmed, out unappendedNewlines);

                var replaced = NormalizeToWinformsNewlines(trimmed);
                Buffer_TextBox.AppendText(replaced);
            });
        }

        /// <summary>
        /// Walks back from the end, prepending each removed character so order is kept: "ab\r\n"
        /// gives trimmed "ab" and trailing "\r\n". An all-newline string gives "" plus all of it,
        /// and null leaves trimmed null.
        /// </summary>
        private static void RemoveTrailingNewlinesChars(string str, out string trimmed, out string trailingNewlines)
        {
            trimmed = str;
            trailingNewlines = string.Empty;
            while (trimmed?.Length > 0)
            {
                var lastChar = trimmed.Last();
                if (lastChar != '\r' && lastChar != '\n')
                    break;

                trimmed = trimmed.Substring(0, trimmed.Length - 1);
                trailingNewlines = lastChar + trailingNewlines;
            }
        }

        /// <summary>
        /// The pair replacements must run before the lone '\r' one so each pair becomes one break:
        /// "a\n\rb\rc" becomes "a\nb\nc", then every "\n" becomes Environment.NewLine.
        /// </summary>
        private static string NormalizeToWinformsNewlines(string str)
        {
            return str.Replace("\r\n", "\n").Replace("\n\r", "\n").Replace('\r', '\n').Replace("\n", Environment.NewLine);
        }

        /// <summary>
        /// Also drops held newline characters so they do not leak into the next session's first
        /// line.
        /// </summary>
        private void ClearBufferView()
        {
            Buffer_TextBox.Text = string.Empty;
            unappendedNewlines = string.Empty;
        }

        /// <summary>
        /// Marshals because it is called from the CharactersRead handler on the reader's thread.
        /// </summary>
        private void EnableFileSaveButton()
        {
            this.TryBeginInvokeIfRequired(() => { Save_Button.Enabled = true; });
        }
        /// <summary>
        /// Saves the raw, unsanitized bytes from every reader in arrival order, not the text shown
        /// in the box.
        /// </summary>
        private void SaveToFile()
        {
            var combinedData = bgReader.GetCombinedDataRead(out var deviceInfo);
            // Null means the combined buffer was never created or was released by Reset or
            // closing; an empty array still goes on to the dialog.
            if (combinedData == null) return;

            // The file name comes from the port's own name (ttyUSB0 of /dev/ttyUSB0), then the BLE
            // name, then the BLE address. If none of these is set, the suggested name is just ".bin".
            var filename = Path.GetFileName(deviceInfo?.PortName) ?? deviceInfo?.BleName ?? deviceInfo?.BleAddress;
            FileSave_Dialog.FileName = $"{filename}.bin";
            if (FileSave_Dialog.ShowDialog(this) == DialogResult.OK)
            {
                // File.Create overwrites an existing file of the same name.
                using (var stream = File.Create(FileSave_Dialog.FileName))
                {
                    stream.Write(combinedData, 0, combinedData.Length);
                }
            }
        }
        /// <summary>
        /// Returns the form to its idle state: cancels the task, disposes every reader and the
        /// combined data, clears the view and shows the two open buttons again.
        /// </summary>
        private void Reset()
        {
            Reset_Button.Enabled = false;
            Save_Button.Enabled = false;
            PortNames_Label.Text = string.Empty;

            bgReader.ReaderTask.Cancel();
            bgReader.ClearAndDisposeAll();
            ClearBufferView();

            SetPortViewVisibility(false);

            Reset_Button.Enabled = false;
            Reset_Button.Visible = false;

            OpenAll_Button.Enabled = true;
            OpenAll_Button.Visible = true;
            OpenOne_Button.Enabled = true;
            OpenOne_Button.Visible = true;

            // Re-enabled here even without BLE readers, so the warning can show while idle until a
            // search turns the timer off.
            BtRadioCheck_Timer.Enabled = true;
        }

        /// <summary>
        /// Shows a dialog for one serial port or BLE device, pre-filling the source the main reader
        /// last used when that reader can open.
        /// </summary>
        private void BeginDetectingSpecificPort()
        {
            using (var portSelectionForm = new PortSelectionForm())
            {
                portSelectionForm.SetupTranslation(translator);
                var reader = SerialPortTimeRowReader.GetSerialPortTimeRowReader(Program.Registry);

                // The chain yields null when any link is missing, and "== true" treats that as
                // false, so no preselection is made.
                if (reader?.VM?.SerialDevice?.SelectedSerialReader?.CanOpen == true)
                {
                    portSelectionForm.LastSerialSource = reader.VM.SerialDevice.SerialDataSource;
                }

                // Runs before the dialog, so the previous session is cleared even if the user
                // cancels.
                Reset();
                var result = portSelectionForm.ShowDialog(this);

                if (result != DialogResult.OK) return;

                // A BLE choice needs both address and name, and a serial choice needs a port name;
                // anything else returns and leaves the form idle.
                if (portSelectionForm.LastSerialSource.IsBLE
                    && !string.IsNullOrEmpty(portSelectionForm.LastSerialSource.BleAddress)
                    && !string.IsNullOrEmpty(portSelectionForm.LastSerialSource.BleName))
                {
                    bgReader.AddBLE(portSelectionForm.LastSerialSource.BleAddress, portSelectionForm.LastSerialSource.BleName);
                }
                else if (!portSelectionForm.LastSerialSource.IsBLE && !string.IsNullOrEmpty(portSelectionForm.LastSerialSource.PortName))
                {
                    bgReader.AddSerialPort(portSelectionForm.LastSerialSource.PortName);
                }
                else
                    return;
            }

            // Runs after the using block has disposed the dialog.
            BeginReadingFromSingleDevice();
        }


        /// <summary>
        /// Returns the last Reader that sent data, or null if no valid data was ever received with Show Diagnostics.
        /// </summary>
        public SerialPortComboBox.Selection? LastReaderThatSentData { get; private set; }

        /// <summary>
        /// The combined data must be read before ClearAndDisposeAll releases it, otherwise
        /// LastReaderThatSentData would always be null.
        /// </summary>
        private void DiagnosticsForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            port_names.CancelDetection();
            bleSearch?.StopSearch();

            bgReader.ReaderTask.Cancel();

            var combinedData = bgReader.GetCombinedDataRead(out var deviceInfo);
            // Null when no bytes arrived; otherwise the source of the last chunk appended to the
            // combined data.
            LastReaderThatSentData = combinedData == null || combinedData.Length == 0 ? null : deviceInfo;

            bgReader.ClearAndDisposeAll();

            BtRadioCheck_Timer.Enabled = false;
        }

        #region Form item event handlers
        private void Reset_Button_Click(object sender, EventArgs e)
        {
            Reset();
        }


        private void Save_Button_Click(object sender, EventArgs e)
        {
            SaveToFile();
        }

        /// <summary>
        /// Hides or shows the port list, status line and output box together.
        /// </summary>
        private void SetPortViewVisibility(bool visible)
        {
            PortNames_Label.Visible = visible;
            Status_Label.Visible = visible;
            Buffer_TextBox.Visible = visible;
        }

        private void OpenAll_Button_Click(object sender, EventArgs e)
        {
            BeginSearchAllDevices();
        }

        private void OpenOne_Button_Click(object sender, EventArgs e)
        {
            BeginDetectingSpecificPort();
        }

        #endregion

        /// <summary>
        /// Unhooks the detector's completion handler so a late detection result cannot call back
        /// into a disposed form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (port_names != null)
                {
                    // Cancel the detection if it's in progress:
                    port_names.CancelDetection();

                    // Unhook the DetectionFinished event handler to ensure the detector is released:
                    port_names.DetectionFinished -= OnSerialPortDetectionFinished;
                }

                TeardownTranslation();

                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Forms Designer generated code

        /// <summary>
        /// Designer layout. The timer is created with the components container, so
        /// components.Dispose also disposes it. Close_Button is the form's CancelButton with
        /// DialogResult.Cancel, so Esc or a click closes the form when it is shown as a dialog. The
        /// placeholder box text is cleared by Reset during load.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.Buffer_TextBox = new TextBox();
            this.Status_Label = new Label();
            this.Reset_Button = new Button();
            this.Save_Button = new Button();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.Close_Button = new Button();
            this.OpenAll_Button = new Button();
            this.OpenOne_Button = new Button();
            this.FileSave_Dialog = new SaveFileDialog();
            this.PortNames_Label = new Label();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.BtRadioStatus_Label = new Label();
            this.BtRadioCheck_Timer = new System.Windows.Forms.Timer(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // Buffer_TextBox
            // 
            this.Buffer_TextBox.BackColor = Color.Black;
            this.tableLayoutPanel2.SetColumnSpan(this.Buffer_TextBox, 2);
            this.Buffer_TextBox.Dock = DockStyle.Fill;
            this.Buffer_TextBox.Font = new Font("Consolas", 10.2F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.Buffer_TextBox.ForeColor = Color.Khaki;
            this.Buffer_TextBox.Location = new Point(3, 33);
            this.Buffer_TextBox.Multiline = true;
            this.Buffer_TextBox.Name = "Buffer_TextBox";
            this.Buffer_TextBox.ReadOnly = true;
            this.Buffer_TextBox.ScrollBars = ScrollBars.Both;
            this.Buffer_TextBox.Size = new Size(752, 463);
            this.Buffer_TextBox.TabIndex = 0;
            this.Buffer_TextBox.Text = "Testing";
            this.Buffer_TextBox.WordWrap = false;
            // 
            // Status_Label
            // 
            this.Status_Label.AutoEllipsis = true;
            this.Status_Label.AutoSize = true;
            this.Status_Label.Dock = DockStyle.Top;
            this.Status_Label.Location = new Point(3, 17);
            this.Status_Label.Name = "Status_Label";
            this.Status_Label.Size = new Size(567, 13);
            this.Status_Label.TabIndex = 1;
            this.Status_Label.Text = "Status";
            // 
            // Reset_Button
            // 
            this.Reset_Button.AutoSize = true;
            this.Reset_Button.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Reset_Button.Location = new Point(0, 0);
            this.Reset_Button.Margin = new Padding(0);
            this.Reset_Button.Name = "Reset_Button";
            this.Reset_Button.Size = new Size(52, 27);
            this.Reset_Button.TabIndex = 2;
            this.Reset_Button.Text = "Reset";
            this.Reset_Button.UseVisualStyleBackColor = true;
            this.Reset_Button.Click += new EventHandler(this.Reset_Button_Click);
            // 
            // Save_Button
            // 
            this.Save_Button.AutoSize = true;
            this.Save_Button.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Save_Button.Dock = DockStyle.Top;
            this.Save_Button.Location = new Point(609, 0);
            this.Save_Button.Margin = new Padding(3, 0, 0, 0);
            this.Save_Button.Name = "Save_Button";
            this.Save_Button.Size = new Size(96, 27);
            this.Save_Button.TabIndex = 3;
            this.Save_Button.Text = "Save to file...";
            this.Save_Button.UseVisualStyleBackColor = true;
            this.Save_Button.Click += new EventHandler(this.Save_Button_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 6;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.Reset_Button, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.Close_Button, 5, 0);
            this.tableLayoutPanel1.Controls.Add(this.Save_Button, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this.OpenAll_Button, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.OpenOne_Button, 2, 0);
            this.tableLayoutPanel1.Location = new Point(12, 12);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new Size(758, 27);
            this.tableLayoutPanel1.TabIndex = 5;
            // 
            // Close_Button
            // 
            this.Close_Button.AutoSize = true;
            this.Close_Button.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Close_Button.DialogResult = DialogResult.Cancel;
            this.Close_Button.Dock = DockStyle.Top;
            this.Close_Button.Location = new Point(708, 0);
            this.Close_Button.Margin = new Padding(3, 0, 0, 0);
            this.Close_Button.Name = "Close_Button";
            this.Close_Button.Size = new Size(50, 27);
            this.Close_Button.TabIndex = 5;
            this.Close_Button.Text = "Close";
            this.Close_Button.UseVisualStyleBackColor = true;
            // 
            // OpenAll_Button
            // 
            this.OpenAll_Button.AutoSize = true;
            this.OpenAll_Button.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.OpenAll_Button.Location = new Point(55, 0);
            this.OpenAll_Button.Margin = new Padding(3, 0, 0, 0);
            this.OpenAll_Button.Name = "OpenAll_Button";
            this.OpenAll_Button.Size = new Size(102, 27);
            this.OpenAll_Button.TabIndex = 6;
            this.OpenAll_Button.Text = "Open all ports";
            this.OpenAll_Button.UseVisualStyleBackColor = true;
            this.OpenAll_Button.Click += new EventHandler(this.OpenAll_Button_Click);
            // 
            // OpenOne_Button
            // 
            this.OpenOne_Button.AutoSize = true;
            this.OpenOne_Button.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.OpenOne_Button.Location = new Point(160, 0);
            this.OpenOne_Button.Margin = new Padding(3, 0, 0, 0);
            this.OpenOne_Button.Name = "OpenOne_Button";
            this.OpenOne_Button.Size = new Size(140, 27);
            this.OpenOne_Button.TabIndex = 7;
            this.OpenOne_Button.Text = "Open specific port...";
            this.OpenOne_Button.UseVisualStyleBackColor = true;
            this.OpenOne_Button.Click += new EventHandler(this.OpenOne_Button_Click);
            // 
            // FileSave_Dialog
            // 
            this.FileSave_Dialog.Filter = "Binary file (*.bin)|*.bin|All files (*.*)|*.*";
            this.FileSave_Dialog.RestoreDirectory = true;
            this.FileSave_Dialog.Title = "Save buffer to file";
            // 
            // PortNames_Label
            // 
            this.PortNames_Label.AutoEllipsis = true;
            this.PortNames_Label.AutoSize = true;
            this.PortNames_Label.Dock = DockStyle.Top;
            this.PortNames_Label.Location = new Point(3, 0);
            this.PortNames_Label.Name = "PortNames_Label";
            this.PortNames_Label.Size = new Size(567, 13);
            this.PortNames_Label.TabIndex = 6;
            this.PortNames_Label.Text = "Ports";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.PortNames_Label, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.Status_Label, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.Buffer_TextBox, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.BtRadioStatus_Label, 1, 0);
            this.tableLayoutPanel2.Location = new Point(12, 42);
            this.tableLayoutPanel2.Margin = new Padding(3, 0, 3, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 3;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new Size(758, 499);
            this.tableLayoutPanel2.TabIndex = 7;
            // 
            // BtRadioStatus_Label
            // 
            this.BtRadioStatus_Label.AutoSize = true;
            this.BtRadioStatus_Label.Dock = DockStyle.Top;
            this.BtRadioStatus_Label.ForeColor = Color.Red;
            this.BtRadioStatus_Label.Location = new Point(576, 0);
            this.BtRadioStatus_Label.Name = "BtRadioStatus_Label";
            this.BtRadioStatus_Label.Size = new Size(179, 17);
            this.BtRadioStatus_Label.TabIndex = 7;
            this.BtRadioStatus_Label.Text = "Please turn on PC Bluetooth";
            // 
            // BtRadioCheck_Timer
            // 
            this.BtRadioCheck_Timer.Interval = 1000;
            this.BtRadioCheck_Timer.Tick += new EventHandler(this.BtRadioCheck_Timer_Tick);
            // 
            // DiagnosticsForm
            // 
            this.AutoScaleDimensions = new SizeF(8F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.Close_Button;
            this.ClientSize = new Size(782, 553);
            this.Controls.Add(this.tableLayoutPanel2);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(360, 240);
            this.Name = "DiagnosticsForm";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "SerialPort diagnostics";
            this.FormClosed += new FormClosedEventHandler(this.DiagnosticsForm_FormClosed);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Keeps a list of readers and a combined byte record, both guarded by syncLock, and drives
        /// them from one background loop started and stopped through ReaderTask.
        /// </summary>
        private class BackgroundSerialReader
        {
            #region Import classes

            /// <summary>
            /// Wraps one reader with its own byte record, its last reported status and an open
            /// flag, each readable from any thread.
            /// </summary>
            private class ReaderInfo : IDisposable
            {
                /// <summary>
                /// Stored as ints so Interlocked can read and write them; _isOpen holds 1 or 0.
                /// </summary>
                private int _lastStatus;
                private int _isOpen;

                internal ReaderInfo(ISerialDataReader reader)
                {
                    Reader = reader ?? throw new ArgumentNullException(nameof(reader));
                    // This subscription keeps LastStatus current; it is the only handler this
                    // class removes itself in Dispose.
                    Reader.StatusChanged += Reader_StatusChanged;
                }

                internal ISerialDataReader Reader { get; }
                /// <summary>
                /// Builds a new Selection on every read. It throws for any reader that is neither a
                /// BleReader nor a SerialPortReader.
                /// </summary>
                internal SerialPortComboBox.Selection DeviceInfo
                {
                    get
                    {
                        if (Reader is BleReader ble)
                        {
                            return new SerialPortComboBox.Selection(
                                isBLE: true,
                                portName: null,
                                bleAddress: ble.DeviceAddress,
                                bleName: ble.DeviceName);
                        }
                        else if (Reader is SerialPortReader port)
                        {
                            return new SerialPortComboBox.Selection(
                                isBLE: false,
                                portName: port.PortName,
                                bleAddress: null,
                                bleName: null);
                        }

                        throw new Exception($"Unknown serial reader type: {Reader?.GetType()?.Name}!");
                    }
                }

                /// <summary>
                /// Locked on itself, so appends from the read loop and reads from other threads
                /// never interleave.
                /// </summary>
                private readonly MemoryStream memoryStream = new MemoryStream();

                internal int NumBytesRead
                {
                    get
                    {
                        lock (memoryStream)
                            return (int)memoryStream.Length;
                    }
                }

                internal void AppendBytes(byte[] buffer, int offset, int count)
                {
                    lock (memoryStream)
                    {
                        memoryStream.Write(buffer, offset, count);
                    }
                }

                internal byte[] GetBytes()
                {
                    lock (memoryStream)
                        return memoryStream.ToArray();
                }

                internal void ClearBytes()
                {
                    lock (memoryStream)
                        memoryStream.SetLength(0);
                }

                /// <summary>
                /// Read by TryRead to tell a device-side close from an empty read.
                /// </summary>
                internal SerialDeviceStatus LastStatus
                {
                    get { return (SerialDeviceStatus)Interlocked.CompareExchange(ref _lastStatus, 0, 0); }
                    private set { Interlocked.Exchange(ref _lastStatus, (int)value); }
                }

                private void Reader_StatusChanged(object sender, SerialDeviceStatus newStatus)
                {
                    LastStatus = newStatus;
                }

                internal bool IsOpen
                {
                    get { return Interlocked.CompareExchange(ref _isOpen, 0, 0) != 0; }
                    set { Interlocked.Exchange(ref _isOpen, value ? 1 : 0); }
                }

                /// <summary>
                /// Errors while unhooking or disposing the reader are ignored so the byte record is
                /// still disposed.
                /// </summary>
                public void Dispose()
                {
                    try
                    {
                        Reader.StatusChanged -= Reader_StatusChanged;
                        Reader.Dispose();
                    }
                    catch
                    {
                    }

                    lock (memoryStream)
                        memoryStream.Dispose();
                }

                /// <summary>
                /// Adds and removes handlers directly on the wrapped reader's event, so subscribers
                /// get the reader's own sender and arguments.
                /// </summary>
                internal event EventHandler<SerialDeviceStatus> StatusChanged
                {
                    add { Reader.StatusChanged += value; }
                    remove { Reader.StatusChanged -= value; }
                }
            }

            #endregion // Import classes

            #region Exports

            internal BackgroundSerialReader()
            {
                // Repeatable runs BackgroundWork with a cancellation token; StartIfNotRunning and
                // Cancel on ReaderTask control it.
                ReaderTask = new Repeatable(BackgroundWork);
            }

            /// <summary>
            /// Visits readers in turn: each pass takes the next reader under the lock, then opens
            /// or reads it outside the lock so slow device calls do not block adds or removals. At
            /// the end of the list it goes back to the first reader after a 20 ms sleep.
            /// </summary>
            private void BackgroundWork(CancellationToken token)
            {
                try
                {
                    // One buffer is reused for every reader; TryRead copies out what it needs
                    // before the next read.
                    var buffer = new byte[4096]; // Size of read buffer is always 4 kB
                    var idx = 0;
                    var lastReadReportMillis = DateTime.MinValue;

                    // Each start of the loop begins a fresh combined record, dropping bytes from
                    // any earlier run.
                    InitCombinedData();


                    while (!token.IsCancellationRequested)
                    {
                        ReaderInfo info;
                        var hasPoweredUpBleDevice = false;
                        lock (syncLock)
                        {
                            if (idx < readers.Count)
                            {
                                info = readers[idx];
                                idx++;

                                hasPoweredUpBleDevice = readers.Any(r => (r.Reader as BleReader)?.BleStatus == BtManagerStatus.Started);
                            }
                            else
                            {
                                idx = 0;
                                Thread.Sleep(20);
                                continue;
                            }
                        }

                        // A reader that is not open is opened first; only a later pass reads from
                        // it.
                        if (!info.IsOpen)
                        {
                            var didOpenSucceed = TryOpen(info);
                            if (!didOpenSucceed)
                            {
                                // Remove and cleanup the bad reader:
                                lock (syncLock)
                                {
                                    // Remove returns false when Reset or close already emptied the
                                    // list; the handler is then already gone.
                                    if (readers.Remove(info))
                                        info.StatusChanged -= Reader_StatusChanged;
                                }
                                TryClose(info, "Open failed");
                            }
                            // Raised after every open attempt so the label lists the readers that
                            // are open now.
                            RaiseOpenReadersChanged();
                        }
                        else
                        {
                            var didReadSucceed = TryRead(info, buffer, out var numBytesRead, out var charsRead);
                            if (didReadSucceed)
                            {
                                // A successful read of zero bytes raises no events.
                                if (numBytesRead > 0)
                                {
                                    RaiseStatusMessage($"{numBytesRead} bytes read from {info.Reader.ConnectionName}.");
                                    RaiseCharactersRead(info.Reader.ConnectionName, charsRead);
                                }
                            }
                            else
                            {
                                // Remove and cleanup the bad reader:
                                lock (syncLock)
                                {
                                    if (readers.Remove(info))
                                        info.StatusChanged -= Reader_StatusChanged;
                                }
                                TryClose(info, "Read failed");
                                RaiseOpenReadersChanged();
                            }
                        }
                    }
                }
                catch (Exception err)
                {
                    // Any exception ends the loop; it stays stopped until ReaderTask is started
                    // again.
                    FLog.Error("Diagnostics background task failed!", err);
                }
            }

            /// <summary>
            /// On failure IsOpen stays false and the loop removes the reader.
            /// </summary>
            private static bool TryOpen(ReaderInfo info)
            {
                try
                {
                    info.Reader.Open();
                    info.IsOpen = true;
                    return true;
                }
                catch (Exception err)
                {
                    FLog.Warn($"Failed to open {info.Reader.ConnectionName}!", err);
                    info.IsOpen = false;
                    return false;
                }
            }

            /// <summary>
            /// IsOpen is cleared in the finally block whether or not Close throws; the reason text
            /// only changes the log message.
            /// </summary>
            private bool TryClose(ReaderInfo info, string errorExpectedDueTo = null)
            {
                try
                {
                    info.StatusChanged -= Reader_StatusChanged;
                    info.ClearBytes();
                    info.Reader.Close();
                    return true;
                }
                catch (Exception err)
                {
                    if (String.IsNullOrEmpty(errorExpectedDueTo))
                    {
                        FLog.Warn("Failed to close serial reader!", err);
                    }
                    else
                    {
                        FLog.Warn($"Failed to close serial reader! (this is expected due to: {errorExpectedDueTo})", err);
                    }

                    return false;
                }
                finally
                {
                    info.IsOpen = false;
                }
            }

            /// <summary>
            /// Returns true with zero bytes when nothing is waiting. At most 4096 bytes are read
            /// per pass: with 10000 waiting, 4096 are read now and the rest on later passes after
            /// other readers have had their turn.
            /// </summary>
            private bool TryRead(ReaderInfo info, byte[] buffer, out int numBytesRead, out string charsRead)
            {
                numBytesRead = 0;
                charsRead = null;

                try
                {
                    var numBytesToRead = info.Reader.BytesToRead;
                    if (numBytesToRead > 0)
                    {
                        var numBytesToCopy = Math.Min(numBytesToRead, buffer.Length);
                        numBytesRead = info.Reader.Read(buffer, 0, numBytesToCopy);

                        // It seems that some serial-port adaptors don't report
                        // the port being closed until a Read operation is attempted...
                        var isClosedByDevice = (numBytesRead == 0) && (info.LastStatus == SerialDeviceStatus.Closed);
                        // Such a reader is closed but left in the list, so the next pass tries to
                        // open it again.
                        if (isClosedByDevice)
                        {
                            // Treat it like an ordinary stopped/disconnected port:
                            TryClose(info, "Read indicates closed");
                            RaiseOpenReadersChanged();
                        }
                        else
                        {
                            // Copy to record of characters received from this reader:
                            info.AppendBytes(buffer, offset: 0, count: numBytesRead);
                            // The raw bytes are stored before SanitizeBuffer rewrites the buffer,
                            // so saved files keep control bytes while only the display is
                            // sanitized.
                            AppendToCombinedData(buffer, numBytesRead, info.DeviceInfo);

                            // Clean out any characters that aren't newline or ASCII printable:
                            SanitizeBuffer(buffer, 0, numBytesRead);

                            // Encoding.ASCII turns each byte of 0x80 or above into '?'.
                            charsRead = Encoding.ASCII.GetString(buffer, 0, numBytesRead);
                        }
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    FLog.Warn("Failed to read from serial data source!", ex);
                    return false;
                }
            }

            /// <summary>
            /// Replaces each byte below 0x20 other than LF and CR with '_', so a tab (0x09) shows
            /// as '_'; bytes from 0x20 up are left alone.
            /// </summary>
            private static void SanitizeBuffer(byte[] buffer, int offset, int count)
            {
                for (var i = offset; i < offset + count; i++)
                    if (buffer[i] < 0x20 && buffer[i] != '\n' && buffer[i] != '\r')
                        buffer[i] = (byte)'_';
            }

            #endregion


            #region Events

            /// <summary>
            /// Raised from the background loop or from reader status changes, never marshaled here;
            /// handlers must switch threads themselves.
            /// </summary>
            internal event Action<string> StatusMessage;
            internal event Action<string, string> CharactersRead;
            internal event Action<string> OpenReadersChanged;

            /// <summary>
            /// Drops null or empty text, so sanitized reads that decode to nothing raise no event.
            /// </summary>
            private void RaiseCharactersRead(string source, string chars)
            {
                if (String.IsNullOrEmpty(chars))
                    return;

                CharactersRead?.Invoke(source, chars);
            }

            private void RaiseStatusMessage(string msg)
            {
                StatusMessage?.Invoke(msg);
            }

            /// <summary>
            /// Lists open readers joined by ", ", such as "COM3, COM5", or "No ports found." when
            /// none is open.
            /// </summary>
            private void RaiseOpenReadersChanged()
            {
                string str = "No ports found.";
                lock (syncLock)
                {
                    var names = readers
                        .Where(info => info.IsOpen)
                        .Select(info => info.Reader.ConnectionName)
                        .ToArray();
                    if (names.Any())
                        str = String.Join(", ", names);
                }
                OpenReadersChanged?.Invoke(str);
            }

            #endregion // Events


            #region CombinedData

            /// <summary>
            /// The nested lock in ReleaseCombinedData is fine because Monitor locks are reentrant
            /// on the same thread.
            /// </summary>
            private void InitCombinedData()
            {
                lock (syncLock)
                {
                    ReleaseCombinedData();
                    combinedData = new MemoryStream(); // No capacity given, since we don't know how much data will be available.
                }
            }

            private void ReleaseCombinedData()
            {
                lock (syncLock)
                {
                    combinedData?.Dispose();
                    combinedData = null;
                    lastReaderToAppendToCombinedData = null;
                }
            }

            /// <summary>
            /// Records the source with every write, so the last writer is known for the file name
            /// and LastReaderThatSentData.
            /// </summary>
            private void AppendToCombinedData(byte[] buffer, int count, in SerialPortComboBox.Selection deviceInfo)
            {
                lock (syncLock)
                {
                    combinedData.Write(buffer, 0, count);
                    lastReaderToAppendToCombinedData = deviceInfo;
                }
            }

            /// <summary>
            /// Returns a copy of the bytes, or null when the record is not allocated.
            /// </summary>
            internal byte[] GetCombinedDataRead(out SerialPortComboBox.Selection? deviceInfo)
            {
                lock (syncLock)
                {
                    deviceInfo = lastReaderToAppendToCombinedData;
                    return combinedData?.ToArray();
                }
            }

            #endregion // CombinedData


            internal Repeatable ReaderTask { get; }

            private static readonly char[] LineSplitCharacter = new[] { '\n' };
            /// <summary>
            /// Guards readers, combinedData and lastReaderToAppendToCombinedData together.
            /// </summary>
            private readonly object syncLock = new object();
            private readonly List<ReaderInfo> readers = new List<ReaderInfo>();
            private MemoryStream combinedData;
            private SerialPortComboBox.Selection? lastReaderToAppendToCombinedData;

            /// <summary>
            /// Only queues the port: the background loop opens it on its next visit. Port names are
            /// not checked for duplicates.
            /// </summary>
            internal void AddSerialPort(string portName)
            {
                var reader = new SerialPortReader();
                reader.Set(portName, null);
                lock (syncLock)
                {
                    var readerInfo = new ReaderInfo(reader);
                    readers.Add(readerInfo);
                    // Hooks the shared status handler on the wrapped reader; the remove and close
                    // paths unhook it again.
                    readerInfo.StatusChanged += Reader_StatusChanged;
                }
            }

            internal void AddBLE(string address, string name)
            {
                var reader = new BleReader();
                reader.Set(address, name);
                lock (syncLock)
                {
                    var readerInfo = new ReaderInfo(reader);
                    readers.Add(readerInfo);
                    readerInfo.StatusChanged += Reader_StatusChanged;
                }
            }

            /// <summary>
            /// Turns a status change into a translated status line, such as the
            /// "DeviceActive_Label" text followed by the connection name.
            /// </summary>
            private void Reader_StatusChanged(object sender, SerialDeviceStatus newStatus)
            {
                // Workaround for error messages being re-emitted
                // constantly when the Bluetooth radio is off:
                if (newStatus == SerialDeviceStatus.WaitingForBluetooth)
                {
                    // Sends an empty message instead of a repeated error line while the radio is
                    // off.
                    RaiseStatusMessage(string.Empty);
                    return;
                }

                // The sender is the wrapped reader because ReaderInfo forwards subscriptions to
                // it; any other sender would make this cast throw.
                var reader = (ISerialDataReader)sender;
                
                string statusStr;
                switch (newStatus)
                {
                    case SerialDeviceStatus.Connecting:
                        statusStr = Program.Translator.Get("RowBasedTimeContentEditor", "DeviceActivating_Label", fallback: true);
                        break;

                    case SerialDeviceStatus.Opened:
                        statusStr = Program.Translator.Get("RowBasedTimeContentEditor", "DeviceActive_Label", fallback: true);
                        break;

                    case SerialDeviceStatus.Closing:
                        statusStr = Program.Translator.Get("RowBasedTimeContentEditor", "DeviceDisconnecting_Label", fallback: true);
                        break;

                    case SerialDeviceStatus.Closed:
                        // The closed text gets a trailing colon before the connection name.
                        statusStr = Program.Translator.Get("RowBasedTimeContentEditor", "DeviceInactive_Label", fallback: true) + ":";
                        break;

                    default:
                        // Other statuses show their enum name untranslated.
                        statusStr = newStatus.ToString();
                        break;
                }

                RaiseStatusMessage($"{statusStr} {reader.ConnectionName}");
            }

            internal bool ContainsBleAddress(string address)
            {
                lock (syncLock)
                {
                    return readers.Any(info => info.Reader is BleReader ble && string.Equals(ble.DeviceAddress, address, StringComparison.OrdinalIgnoreCase));
                }
            }

            /// <summary>
            /// Closes each reader but keeps it in the list, so a running loop would open it again
            /// on its next visit.
            /// </summary>
            internal void CloseAll()
            {
                lock (syncLock)
                {
                    foreach (var info in readers)
                        TryClose(info);
                }
            }

            /// <summary>
            /// Errors from single readers are ignored so every reader is disposed; the list is then
            /// emptied and the combined record released.
            /// </summary>
            internal void ClearAndDisposeAll()
            {
                lock (syncLock)
                {
                    foreach (var info in readers)
                    {
                        try
                        {
                            info.StatusChanged -= Reader_StatusChanged;
                            info.Dispose();
                        }
                        catch
                        {
                        }
                    }
                    readers.Clear();
                    ReleaseCombinedData();
                }
            }
        }
    }
}
