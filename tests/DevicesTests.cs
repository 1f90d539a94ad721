/*
 * Each test runs one of the program's device readers against device.sh and reads what it reports.
 * A DeviceSession starts device.sh on a free /dev/ttyUSBn port, then starts a mono runner on that
 * port and waits for "STATUS Opened". Send writes device lines to the script's input. Next waits
 * for the runner's next output line with a given prefix. Dispose stops the runner first and the
 * script second. The runner is compiled once per test run with mcs and reused by every session.
 * The last test drives the channel mixer's grid control directly, without a device.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Xunit;
using Zennorio.SerialPort;
using Zennorio.TimeRowReaders;

namespace Zennorio.Tests
{
    // The program's readers (SerialPortTimeRowReader, BtCaliperReader) on the device stand-in (stubs/device/device.sh):
    // a socat pty linked as /dev/ttyUSBn. Mono opens a pty as a serial port only with the modem-line shim preloaded,
    // so the reader runs in a child mono process (DeviceSession below, compiled here with mcs) started with LD_PRELOAD.
    public class DevicesTests
    {
        /// <summary>
        /// Six sensors make three boxes, each box line carrying two times (box n gives sensors 2n-1
        /// and 2n); the runner passes the same 6 to Initialize.
        /// </summary>
        const int SensorCount = 6;
        /// <summary>
        /// Pads to 32 values with -1 for a sensor that gave no time, e.g. Row(0, 1250) is "0 1250"
        /// followed by 30 times "-1"; more than 32 times makes Repeat's count negative, and it
        /// throws.
        /// </summary>
        static string Row(params int[] times) => string.Join(" ", times.Concat(Enumerable.Repeat(-1, 32 - times.Length)));

        [Fact]
        public void MeasurementSessionGivesTimeRowsAndIsLoggedToTheRecordingsFile()
        {
            // A fresh folder, so the only recording the session leaves there is 01.txt.
            var dir = NewDirectory();
            using (var device = new DeviceSession("timerows", dir)) {
                device.Send("IN 01 00000 01250", "IN 02 01600 01950", "IN 03 01620 01270");
                // The first row comes out without any further line, so with six sensors the line
                // of box 03 closes it.
                Assert.Equal("ROW " + Row(0, 1250, 1600, 1950, 1620, 1270), device.Next("ROW"));
                // a box that comes again starts the next row
                device.Send("IN 01 01234 01250", "IN 02 01500 01510", "IN 01 00000 01300");
                // Box 03 never came in this row, so sensors 5 and 6 stay -1; the last "IN 01" line
                // opens a third row that is never completed.
                Assert.Equal("ROW " + Row(1234, 1250, 1500, 1510), device.Next("ROW"));
                device.Send(">>>86");
                // The runner prints only the first argument of DeviceInfoCallback, so the 86 of
                // the ">>>" line arrives there.
                Assert.Equal("INFO 86", device.Next("INFO"));
            }

            // The session has been disposed by now, so the runner has ended before its recording
            // is read.
            var recording = Path.Combine(dir, "recordings", "01.txt");
            using (var parser = new BinarySerialLogFile.Parser(recording)) {
                // Comment items are dropped and line ends trimmed; all seven device lines remain,
                // including the line of the unfinished third row, so lines are logged as they
                // arrive, not when a row ends.
                var lines = parser.ReadToEnd().Where(i => !i.IsComment).Select(i => i.Line.TrimEnd('\r', '\n')).ToArray();
                Assert.Equal(new[] { "IN 01 00000 01250", "IN 02 01600 01950", "IN 03 01620 01270", "IN 01 01234 01250", "IN 02 01500 01510", "IN 01 00000 01300", ">>>86" }, lines);
            }

            // the device diagnostics ("show recordings") of these three hits: 6 sensors, box 03 (sensors 5 and 6) only in the first
            var recordings = Zennorio.Gui.DeviceDiagnosticsForm.RecordingCollection.Parse(dir);
            Assert.Equal(6, recordings.SensorCount);
            // Box 01 came three times, box 02 twice and box 03 once, which gives sensors 1 and 2
            // three hits, 3 and 4 two, and 5 and 6 one.
            Assert.Equal(new[] { 3, 3, 2, 2, 1, 1 }, Enumerable.Range(1, 6).Select(recordings.GetSensorMeasurementCount));

            // sensor 5 checked, then the recording picked in the list: its table starts unchecked, and so does its text
            TestApp.OnStaThread(() =>
            {
                using (var form = new Zennorio.Gui.DeviceDiagnosticsForm())
                {
                    form.SetupTranslation(TestApp.Translator);
                    form.LoadRecordings(recordings);
                    var table = Ui.Field<TableLayoutPanel>(form, "Table_TableLayoutPanel");
                    ((CheckBox)table.GetControlFromPosition(1, 5)).Checked = true;
                    // Before the recording is picked, the text does not yet hold the line of box
                    // 03.
                    Assert.DoesNotContain("IN 03 01620 01270", Ui.Field<TextBox>(form, "Data_TextBox").Text);
                    Ui.Field<ComboBox>(form, "recordingsComboBox").SelectedIndex = 1;
                    Assert.False(((CheckBox)table.GetControlFromPosition(1, 5)).Checked);
                    Assert.Contains("IN 03 01620 01270", Ui.Field<TextBox>(form, "Data_TextBox").Text);
                }
            });
        }

        [Fact]
        public void MalformedLineIsSkippedAndBlindSensorLineKeepsItsZeros()
        {
            using (var device = new DeviceSession("timerows", NewDirectory())) {
                // a garbled time and the device's "IN 00" notice are no box lines: box 02 stays missing
                device.Send("IN 01 01300 01200", "IN 02 0\u25a1250 01300", "IN 00 00000 00000", "IN 03 01200 01300");
                // Only the line of box 03 closes the row; sensors 3 and 4 stay -1 and take nothing
                // from the skipped lines.
                Assert.Equal("ROW " + Row(1300, 1200, -1, -1, 1200, 1300), device.Next("ROW"));
                // a blind hit between sensors 3 and 4: both read 0
                device.Send("IN 01 01300 01200", "IN 02 00000 00000", "IN 03 01200 01300");
                // Zeros are kept as readings, unlike the -1 of a box that never came.
                Assert.Equal("ROW " + Row(1300, 1200, 0, 0, 1200, 1300), device.Next("ROW"));
            }
        }

        [Fact]
        public void CaliperLineGivesLengthAndBattery()
        {
            using (var device = new DeviceSession("caliper", NewDirectory())) {
                // The "noise" line yields no CALIPER output; from the DATA line, +123mm becomes
                // 123 and 3900mV becomes 3900.
                device.Send("noise", "DATA=+123mm,BAT=3900mV");
                Assert.Equal("CALIPER 123 3900", device.Next("CALIPER"));
            }
        }

        [Fact]
        public void ChannelMixerMovesRedirectedChannelsAndDisablesTheDisplacedOne()
        {
            var mixer = new TimeRowReaderChannelMixer();
            // physical channel 1 -> virtual channel 3, typed into the reader configuration's grid and taken with Enter;
            // channel 3 has nowhere to go
            TestApp.OnStaThread(() =>
            {
                using (var form = new Form())
                {
                    var control = new TimeRowReaderChannelMixerControl();
                    form.Controls.Add(control);
                    form.Show();
                    control.SetInitialMappings(mixer);
                    var grid = Ui.Field<DataGridView>(control, "ChannelMixer_Grid");
                    grid.CurrentCell = grid.Rows[0].Cells[0];
                    grid.BeginEdit(false);
                    grid.EditingControl.Text = "3";
                    // ProcessDialogKey is protected, so it is called through reflection to commit
                    // the edit as the Enter key would.
                    typeof(DataGridView).GetMethod("ProcessDialogKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid, new object[] { Keys.Enter });
                    // Lets the messages queued by the commit run before the grid is read.
                    Application.DoEvents();
                    // Channel 2 still shows its own number; channel 3 now shows 0, since channel 1
                    // took its place.
                    Assert.Equal(new[] { "3", "2", "0" }, grid.Rows.Cast<DataGridViewRow>().Take(3).Select(r => (string)r.Cells[0].Value));
                    // ApplyChanges gives the mixer the grid's mapping that is checked below.
                    control.ApplyChanges();
                }
            });
            // The copy is taken after the form is gone, so it carries the edited mapping.
            var copy = mixer.CreateCopy();

            // Trace: physical 1 (10) goes to virtual 3, 2 (20) stays, 3 (30) is dropped, 4 (40)
            // stays, so virtual 1 has no value and reads -1; the result has one value per channel
            // up to 32.
            Assert.Equal(Row(-1, 20, 10, 40), string.Join(" ", mixer.Apply(new[] { 10, 20, 30, 40 })));
            // Only channels moved off their own number are listed.
            Assert.Equal("1->3, 3->0", mixer.ToAsciiString());
            // the row is complete at the box of the highest physical channel still in use
            copy.SetDisabled(6);
            copy.SetDisabled(5);
            mixer.SetMappingsTo(copy);
            // SetMappingsTo brings the copy's two disabled channels into the mixer that is asked
            // here.
            Assert.Equal(1, mixer.GetMaxBoxIdExpected(SensorCount));
        }

        static string NewDirectory()
        {
            // Guid format "N" gives 32 hex digits without hyphens, so each call makes a new
            // folder.
            var dir = Path.Combine(Path.GetTempPath(), "devices-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// CallerFilePath is filled in at compile time with this source file's path, so device.sh
        /// is found in the source tree, which must be present where the tests run.
        /// </summary>
        static string DeviceScript([CallerFilePath] string thisFile = "") =>
            Path.Combine(Path.GetDirectoryName(thisFile), "..", "stubs", "device", "device.sh");

        // The program's reader in a child mono process, on its own /dev/ttyUSBn of the device stand-in.
        sealed class DeviceSession : IDisposable
        {
            /// <summary>
            /// args[0] is the mode, args[1] the port and args[2] the recordings folder (timerows
            /// only). Each event is printed as one line with the prefix that Next looks for;
            /// ReadLine keeps the reader open until Dispose sends an empty line, after which using
            /// disposes it.
            /// </summary>
            const string RunnerSource = @"
using System;
using Zennorio;
using Zennorio.TimeRowReaders;
static class DeviceSession
{
    static void Main(string[] args)
    {
        var port = args[1];
        if (args[0] == ""timerows"") {
            using (var reader = new SerialPortTimeRowReader()) {
                reader.Initialize(6, args[2]);
                reader.TimeRowCallback += row => Console.WriteLine(""ROW "" + string.Join("" "", row));
                reader.DeviceInfoCallback += (voltage, lat, lon, time) => Console.WriteLine(""INFO "" + voltage);
                reader.VM.DeviceStatusChanged += status => Console.WriteLine(""STATUS "" + status);
                reader.VM.SerialDevice.SelectClassic(port);
                reader.VM.UserIntent = SerialDeviceViewModel.UserIntentOption.OpenAndRead;
                Console.In.ReadLine();
            }
        }
        else {
            using (var reader = new BtCaliperReader()) {
                reader.DataRead += m => Console.WriteLine(""CALIPER "" + m.LengthMM + "" "" + m.BatteryMV);
                reader.VM.DeviceStatusChanged += status => Console.WriteLine(""STATUS "" + status);
                reader.VM.SerialDevice.SelectClassic(port, BtCaliperReader.DefaultBaudRate);
                reader.BeginRead();
                Console.In.ReadLine();
            }
        }
    }
}";
            /// <summary>
            /// Compiled on the first session and reused by later ones; if compiling fails, Lazy
            /// keeps the exception, and every later session throws it again.
            /// </summary>
            static readonly Lazy<string> Runner = new Lazy<string>(CompileRunner);
            /// <summary>
            /// One fixed path for all sessions, given to device.sh as DEVICE_SHIM and preloaded
            /// into the runner.
            /// </summary>
            static readonly string Shim = Path.Combine(Path.GetTempPath(), "devices-tests-modemlines.so");

            readonly Process device;
            readonly Process runner;
            /// <summary>
            /// Filled from the runner's standard output on the output-reading thread, and emptied
            /// by Next.
            /// </summary>
            readonly BlockingCollection<string> output = new BlockingCollection<string>();

            internal DeviceSession(string mode, string directory)
            {
                // The first of /dev/ttyUSB40 to /dev/ttyUSB89 that does not exist; if all 50
                // exist, First throws.
                var port = Enumerable.Range(40, 50).Select(n => "/dev/ttyUSB" + n).First(p => !File.Exists(p));
                // With the "send" argument and redirected input, Send's lines go to the script's
                // standard input.
                var devicePsi = new ProcessStartInfo("bash", "\"" + DeviceScript() + "\" send") { UseShellExecute = false, RedirectStandardInput = true };
                devicePsi.EnvironmentVariables["DEVICE_PORT"] = port;
                devicePsi.EnvironmentVariables["DEVICE_SHIM"] = Shim;
                device = Process.Start(devicePsi);
                // Polls every 50 ms, for up to 30 s, for the port link the script creates.
                var sw = Stopwatch.StartNew();
                while (!File.Exists(port) && sw.Elapsed < TimeSpan.FromSeconds(30)) System.Threading.Thread.Sleep(50);
                Assert.True(File.Exists(port), "device stand-in did not start");

                var runnerPsi = new ProcessStartInfo("mono", "\"" + Runner.Value + "\" " + mode + " " + port + " \"" + directory + "\"")
                    { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
                runnerPsi.EnvironmentVariables["LD_PRELOAD"] = Shim;
                // The runner lives in another folder; MONO_PATH lets mono find the program's
                // assemblies in the test's own folder.
                runnerPsi.EnvironmentVariables["MONO_PATH"] = AppDomain.CurrentDomain.BaseDirectory;
                runner = Process.Start(runnerPsi);
                // A null Data marks the end of the stream and is not queued.
                runner.OutputDataReceived += (s, e) => { if (e.Data != null) output.Add(e.Data); };
                runner.BeginOutputReadLine();
                // Lines are sent only after the reader reports the port opened.
                Assert.Equal("STATUS Opened", Next("STATUS Opened"));
            }

            static string CompileRunner()
            {
                var dir = Path.Combine(Path.GetTempPath(), "devices-runner-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
                File.WriteAllText(Path.Combine(dir, "DeviceSession.cs"), RunnerSource);
                var program = typeof(SerialPortTimeRowReader).Assembly;
                // the program as built (Location may be a shadow copy) and, of its references, those that are
                // beside it or in Mono's own folder (Mono has no WPF)
                var programPath = new Uri(program.CodeBase).LocalPath;
                var appDir = Path.GetDirectoryName(programPath);
                var monoDir = Path.GetDirectoryName(typeof(object).Assembly.Location);
                // A referenced assembly named X is taken from X.dll beside the program if it is
                // there, else from Mono's folder, and is dropped if it is in neither.
                var references = program.GetReferencedAssemblies().Where(a => a.Name != "mscorlib")
                    .Select(a => File.Exists(Path.Combine(appDir, a.Name + ".dll")) ? Path.Combine(appDir, a.Name + ".dll") : Path.Combine(monoDir, a.Name + ".dll"))
                    .Where(File.Exists)
                    .Concat(new[] { programPath })
                    .Select(f => "-r:\"" + f + "\"");
                // named Tests, so that it sees the program's internals like the test assembly does
                var exe = Path.Combine(dir, "Tests.exe");
                var psi = new ProcessStartInfo("mcs", "-nologo -out:\"" + exe + "\" " + string.Join(" ", references) + " \"" + Path.Combine(dir, "DeviceSession.cs") + "\"")
                    { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
                using (var p = Process.Start(psi)) {
                    // Both streams together form the assertion message, so compiler errors show
                    // when the exit code is not 0.
                    var log = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                    p.WaitForExit();
                    Assert.True(p.ExitCode == 0, log);
                }
                return exe;
            }

            internal void Send(params string[] lines)
            {
                foreach (var line in lines) device.StandardInput.WriteLine(line);
                // Flushing hands the lines to the script at once instead of leaving them buffered.
                device.StandardInput.Flush();
            }

            internal string Next(string prefix)
            {
                var sw = Stopwatch.StartNew();
                while (sw.Elapsed < TimeSpan.FromSeconds(30)) {
                    // Lines without the prefix are taken and dropped, so a later Next never sees
                    // them; callers must ask in output order.
                    if (output.TryTake(out var line, TimeSpan.FromMilliseconds(200)) && line.StartsWith(prefix, StringComparison.Ordinal))
                        return line;
                }
                // Null after 30 s without a match, which fails the caller's Assert.Equal.
                return null;
            }

            public void Dispose()
            {
                try {
                    // The empty line ends the runner's ReadLine; its using then disposes the
                    // reader, and Main returns.
                    runner.StandardInput.WriteLine();
                    if (!runner.WaitForExit(20000)) runner.Kill();
                }
                finally {
                    // Runs even if stopping the runner throws; closing the script's input gives it
                    // end of file, and a kill follows after 10 s.
                    device.StandardInput.Close();
                    if (!device.WaitForExit(10000)) device.Kill();
                }
            }
        }
    }
}
