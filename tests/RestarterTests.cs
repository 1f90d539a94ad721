/*
 * Runs the restarter executable under mono against a text file of name=State service lines, named
 * to it through SERVICES_STANDIN_FILE, and checks both the steps it prints and the file it leaves
 * behind. Run does one such launch and returns the combined output and the file's new contents.
 * The first test also starts the restarter from a port combo helper's Bluetooth menu on an STA
 * thread, then polls the file until bthserv reads Running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zennorio.Gui;
using Zennorio.TimeRowReaders;

namespace Zennorio.Tests
{
    // BluetoothServiceRestarter (013) on the service control manager's stand-in (SERVICES_STANDIN_FILE).
    public class RestarterTests
    {
        /// <summary>
        /// Gives back stdout followed by stderr as one string, and the services file as it reads
        /// after the process exits through after; the test fails if the process is still running
        /// after 30 seconds.
        /// </summary>
        static string Run(string services, out string after)
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, services);
            var exe = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "BluetoothServiceRestarter.exe");
            // The path is quoted so that a base directory containing spaces still reaches mono as
            // a single argument.
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            psi.EnvironmentVariables["SERVICES_STANDIN_FILE"] = file;
            using (var p = Process.Start(psi)) {
                var output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                Assert.True(p.WaitForExit(30000));
                after = File.ReadAllText(file);
                return output;
            }
        }

        [Fact]
        public void StopsUserServiceRestartsBthservThenStartsUserService()
        {
            var output = Run("Spooler=Running\nbthserv=Running\nBluetoothUserService_3a7f1=Running\n", out var after);
            // Expected order: the user service is stopped before bthserv and started after it;
            // Spooler is never touched, and since every stopped service is started again, the file
            // ends exactly as it began.
            Assert.Equal(new[] { "Stopping BluetoothUserService_3a7f1", "Stopping bthserv", "Starting bthserv", "Starting BluetoothUserService_3a7f1" },
                output.Trim().Split('\n'));
            Assert.Equal("Spooler=Running\nbthserv=Running\nBluetoothUserService_3a7f1=Running\n", after);

            // from the Bluetooth menu of a port combo, which opens on the stand-in's one radio; the restarter gets
            // the services file and no display, so that its result box ends it instead of waiting
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "bthserv=Stopped\n");
            // the restarter beside the program, as installed (the test runner may shadow-copy the program alone)
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BluetoothServiceRestarter.exe");
            var programDir = Path.GetDirectoryName(typeof(SerialPortComboBoxHelper).Assembly.Location);
            // A copy is made only when the two directories differ; an existing copy is
            // overwritten.
            if (programDir != Path.GetDirectoryName(exe)) File.Copy(exe, Path.Combine(programDir, "BluetoothServiceRestarter.exe"), true);
            TestApp.OnStaThread(() =>
            {
                using (var form = new Form())
                {
                    var button = new Button();
                    form.Controls.Add(button);
                    var helper = new SerialPortComboBoxHelper(form, new SerialPortComboBox(), button);
                    helper.SetupTranslation(TestApp.Translator);
                    // OnMouseUp is protected, so it is called through reflection with a left click
                    // at 5,5; the helper's Bluetooth menu must be visible afterwards.
                    typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
                    Assert.True(Ui.Field<ContextMenuStrip>(helper, "bluetoothMenu").Visible);
                    var display = Environment.GetEnvironmentVariable("DISPLAY");
                    // Both variables are changed only around the click and restored right after
                    // it, so later tests see the process environment unchanged.
                    Environment.SetEnvironmentVariable("SERVICES_STANDIN_FILE", file);
                    Environment.SetEnvironmentVariable("DISPLAY", null);
                    Ui.Field<ToolStripMenuItem>(helper, "restartBluetoothServiceMenuItem").PerformClick();
                    Environment.SetEnvironmentVariable("DISPLAY", display);
                    Environment.SetEnvironmentVariable("SERVICES_STANDIN_FILE", null);
                }
            });
            // The file is polled every 100 ms for up to 30 seconds because the restarter finishes
            // apart from the test; it has to turn Stopped into Running.
            var sw = Stopwatch.StartNew();
            while (File.ReadAllText(file) != "bthserv=Running\n" && sw.Elapsed < TimeSpan.FromSeconds(30)) Thread.Sleep(100);
            Assert.Equal("bthserv=Running\n", File.ReadAllText(file));
        }

        [Fact]
        public void FailedStartOfBthservIsReportedAndUserServiceStillStarted()
        {
            // The failstart flag makes starting bthserv fail. bthserv therefore ends Stopped with
            // its flag kept, while the user service, stopped and started around it, ends Running.
            var output = Run("bthserv=Running,failstart\nBluetoothUserService_3a7f1=Running\n", out var after);
            Assert.Contains("Cannot start service bthserv", output);
            Assert.Equal("bthserv=Stopped,failstart\nBluetoothUserService_3a7f1=Running\n", after);
        }
    }
}
