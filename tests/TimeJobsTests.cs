/*
 * Tests that drive the Time and Velocity panels of a project tab through their buttons and private
 * fields, reached by reflection, plus one parser check that needs no window. OnUiThread writes the
 * sensor count and circle scheme into the shared settings and resets the reader's channel mixer.
 * It then builds a Host on an STA thread and disposes it after the body runs, even when the body
 * throws. Host picks a species through the taxonomy dialog and sets the sensor positions before
 * the test sees it. Rows come from AddCircleRows, and any dialog a click opens takes the next
 * handler in Host.Dialogs, or Cancel when none is queued.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zennorio.Content;
using Zennorio.Controller;
using Zennorio.F3DModel;
using Zennorio.Gui;
using Zennorio.Model;
using Zennorio.Model.Units;
using Zennorio.OldCommon;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;
using Zennorio.Report;
using Zennorio.Sound;
using Zennorio.Taxonomy2;
using Zennorio.Taxonomy2.WinForms;
using Zennorio.TimeRowReaders;
using Zennorio.View;
using Zennorio.View.PlatformBinding;
using Zennorio.WinForms.Utils;
using TabControl = Zennorio.Gui.TabControl;
using TabPage = Zennorio.Gui.TabPage;
using static Zennorio.Tests.Ui;

namespace Zennorio.Tests
{
    /// <summary>
    /// The Time and Velocity panels of a new project tab with a circle of sensors, driven through their buttons;
    /// dialogs are answered by <see cref="Host.Dialogs"/> in the order they open.
    /// </summary>
    public class TimeJobsTests
    {
        /// <summary>
        /// The program as Program.Main sets it up (TestApp).
        /// </summary>
        private sealed class App
        {
            public Registry Registry => TestApp.Registry;
            public AppSettings Settings => TestApp.Settings;
            public string Dir => TestApp.Dir;
            /// <summary>
            /// The cast throws InvalidCastException if the registry's ITimeRowReader is of another
            /// type.
            /// </summary>
            public SerialPortTimeRowReader Reader => (SerialPortTimeRowReader)Registry.GetOne<ITimeRowReader>();
        }

        /// <summary>
        /// A new project tab with a species and a valid circle layout of 1 m diameter.
        /// </summary>
        private sealed class Host : ProjectTab
        {
            public readonly App App;

            public Host(App app)
            {
                App = app;
                var basics = Field<BasicsController>(Project, "basics_cnt");
                // The handler must be queued before the click, because the search dialog opens
                // modally inside the click and is handed to the first queued handler.
                Dialogs.Enqueue(dialog =>
                {
                    Field<TextBox>(dialog, "Search_TextBox").Text = "Quercus robur";
                    Click(dialog, "OK_Button");
                });
                Click(((BasicsPanel)basics.Panel).TaxonomyRecentListView, "FindTreeSpecies_Button");
                var spatial = (OuterExtSpatialContent)Layer.SpatialContent.Value;
                // Each value whose Text is PD becomes 1, BT becomes 0, and any other becomes 100·π
                // (about 314.16).
                spatial.SensorPositions.Value = spatial.SensorPositions.Value.Clone(lv => lv.Text == "PD" ? 1 : lv.Text == "BT" ? 0 : 100 * Math.PI);
                // Lets the layer and panels react to the new positions before the test body reads
                // them.
                Pump(100);
            }

            public TimeController Time => Field<TimeController>(Project, "time_cnt");
            public VelocityController Velocity => Field<VelocityController>(Project, "velocity_cnt");
            public LayerContent Layer => Tree.Layers[0];
            public RowBasedTimeContent TimeContent => (RowBasedTimeContent)Layer.TimeContent.Value;
            /// <summary>
            /// Searches Time.Panel depth first and returns null until the editor exists, so tests
            /// select the Time panel and pump before reading it.
            /// </summary>
            public Zennorio.Gui.RowBasedTimeContentEditor TimeEditor => Controls<Zennorio.Gui.RowBasedTimeContentEditor>(Time.Panel);

            public override void Dispose()
            {
                // Set before base.Dispose closes the tab pages, so the shared reader's device is
                // asked to close first.
                App.Reader.VM.UserIntent = SerialDeviceViewModel.UserIntentOption.Close;
                base.Dispose();
            }
        }

        /// <summary>
        /// A single App serves all tests in the class; it holds nothing itself and only forwards to
        /// TestApp, so settings and the reader are shared between tests.
        /// </summary>
        private static readonly Lazy<App> app = new Lazy<App>(() => new App());

        private static void OnUiThread(int sensorCount, Action<Host> body)
        {
            // new layers get this many sensors on a circle
            app.Value.Settings.Write("/LastUsedData/SpatialContent/SensorCount", sensorCount);
            app.Value.Settings.Write("/LastUsedData/SpatialContent/PositionScheme", "Circle");
            // The reader outlives each host, so its channel mixer is reset before the next host is
            // built.
            app.Value.Reader.ChannelMixer.Reset();
            // Host is built and disposed on the same STA thread that runs the body, since its
            // forms and timer belong to that thread.
            TestApp.OnStaThread(() =>
            {
                using (var host = new Host(app.Value))
                    body(host);
            });
        }

        /// <summary>Rows of a 1 m circle of sensors, each sensor hit <paramref name="repeats"/> times; sensor 4's paths are slow.</summary>
        private static void AddCircleRows(RowBasedTimeContent content, int sensors, int repeats)
        {
            // Produces sensors × repeats rows, each with exactly one zero, at the hit sensor's
            // column.
            for (int repeat = 0; repeat < repeats; repeat++)
                for (int hit = 0; hit < sensors; hit++)
                {
                    var data = new int[sensors];
                    for (int s = 0; s < sensors; s++)
                    {
                        // The sine of half the angle between two sensors; for 6 sensors, s=1 and
                        // hit=0 give sin(π/6)=0.5.
                        double chord = Math.Sin(Math.Abs(s - hit) * Math.PI / sensors);
                        // Dividing by 800 instead of 1500 makes every value involving index 3
                        // larger. For example, 0.5/1500·1e6 gives 333 but 1/800·1e6 gives 1250
                        // (s=0, hit=3); repeat then adds 0, 1, 2… so repeated rows differ.
                        data[s] = s == hit ? 0 : (int)(chord / (s == 3 || hit == 3 ? 800 : 1500) * 1e6) + repeat;
                    }
                    // addToFront puts each new row at index 0, so the last row added is listed
                    // first.
                    content.TimeRows.Value.Add(new TimeRows.Row(data, null), addToFront: true, expectedSensorCount: sensors);
                }
        }
        [Fact]
        public void BadSelectedAndAllRowsAreRemovedByTheirButtons()
        {
            OnUiThread(6, host =>
            {
                AddCircleRows(host.TimeContent, 6, 1);
                var rows = host.TimeContent.TimeRows.Value;
                // two sensors hit at once: a bad row
                rows.Add(new TimeRows.Row(new[] { 0, 0, 1600, 1900, 1600, 1300 }, null), addToFront: true, expectedSensorCount: 6);
                host.Panels.SelectPanel(host.Time.Panel);
                host.Pump(200);
                var editor = host.TimeEditor;
                // The bad row was added last, so it sits at index 0.
                Assert.False(host.TimeContent.TimeRowInfos.Value.GetRowState(0).IsOK);

                Click(editor, "RemoveBadRowsButton");
                // Only the six circle rows survive, and each of them is OK.
                Assert.Equal(6, rows.Count);
                Assert.True(Enumerable.Range(0, rows.Count).All(i => host.TimeContent.TimeRowInfos.Value.GetRowState(i).IsOK));

                var list = Field<ListView>(editor, "RowList");
                list.SelectedIndices.Add(0);
                list.SelectedIndices.Add(1);
                var third = rows[2];
                // The Yes answer is queued before the click, because the confirmation dialog opens
                // modally inside it.
                host.Dialogs.Enqueue(dialog => dialog.DialogResult = DialogResult.Yes);
                Click(editor, "RemoveSelectedRowsButton");
                Assert.Equal(4, rows.Count);
                // Removing indices 0 and 1 shifts the former index 2 to the front.
                Assert.Same(third, rows[0]);

                host.Dialogs.Enqueue(dialog => dialog.DialogResult = DialogResult.Yes);
                Click(editor, "RemoveAllRowsButton");
                Assert.Empty(rows);

                // a missing box (-1) on a long sensor is still a missing box
                rows.SetIsLongSensor(2, true);
                rows.Add(new TimeRows.Row(new[] { 0, 1600, -1, 1900, 1600, 1300 }, null), addToFront: true, expectedSensorCount: 6);
                // Pumping lets the row infos catch up with the new row before its state is read.
                host.Pump(200);
                Assert.False(host.TimeContent.TimeRowInfos.Value.GetRowState(0).IsOK);
            });
        }
        [Fact]
        public void RowsAfterTheLastBlindRowIsRemovedLineUpWithTheSensorColumns()
        {
            OnUiThread(6, host =>
            {
                host.Panels.SelectPanel(host.Time.Panel);
                host.Pump(200);
                var rows = host.TimeContent.TimeRows.Value;
                var list = Field<ListView>(host.TimeEditor, "RowList");
                rows.Add(new TimeRows.Row(new[] { 0, 1300, 1600, 1900, 1600, 1300 }, 0), addToFront: true, expectedSensorCount: 6);
                // With 0 as the row's second argument, the list has 8 columns.
                Assert.Equal(8, list.Columns.Count);

                rows.RemoveAt(0);
                rows.Add(new TimeRows.Row(new[] { 0, 1300, 1600, 1900, 1600, 1300 }, null), addToFront: true, expectedSensorCount: 6);
                // The same row with null gives 7 columns, and the first item must have a sub-item
                // for each of them.
                Assert.Equal(7, list.Columns.Count);
                Assert.Equal(list.Columns.Count, list.Items[0].SubItems.Count);
            });
        }

        [Fact]
        public void TimeMatrixShowsAverageDeviationAndSymmetryFilteredAndRaw()
        {
            OnUiThread(6, host =>
            {
                // Three repeats of six hits give 18 rows; the outlier added next sits at index 0.
                AddCircleRows(host.TimeContent, 6, 3);
                // an outlier row of sensor 1: the automatic filter leaves it out, the raw measurements keep it
                host.TimeContent.TimeRows.Value.Add(new TimeRows.Row(new[] { 0, 3000, 3000, 3000, 3000, 3000 }, null), addToFront: true, expectedSensorCount: 6);
                host.Panels.SelectPanel(host.Time.Panel);
                host.Pump(200);
                var editor = Controls<Zennorio.Gui.GeneralTimeContentEditor>(host.Time.Panel);
                var filtering = Field<ComboBox>(editor, "AvgTimeFiltering_ComboBox");

                // Index 0 is the auto-filtered view, as the following assert checks.
                filtering.SelectedIndex = 0;
                Assert.True(editor.ShowAutoFiltered);
                double filtered = editor.AvgTimes[0, 1], filteredDeviation = editor.StdDeviations[0, 1];
                filtering.SelectedIndex = 1;
                // Cell [0,1] is near 333 in the circle rows, so counting the 3000 outlier raises
                // both its average and its deviation.
                Assert.True(editor.AvgTimes[0, 1] > filtered);
                Assert.True(editor.StdDeviations[0, 1] > filteredDeviation);

                // Six sensors give six columns and six rows in the symmetry tables.
                Assert.Equal(6, Field<DataGridView>(editor, "SymmTime_Table").Columns.Count);
                Assert.Equal(6, Field<DataGridView>(editor, "SymmDifferences_Table").Rows.Count);
            });
        }

        [Fact]
        public void VelocityViewsShowTheLayerAndTheSnapshotIsAJpegWithExif()
        {
            OnUiThread(12, host =>
            {
                // Twelve sensors hit three times each give 36 rows.
                AddCircleRows(host.TimeContent, 12, 3);
                host.Tree.GPS.Value = ((ProjectLocations)null).WithBatteryBox(new GpsCoordinate(47.5, 19.04));
                host.Panels.SelectPanel(host.Velocity.Panel);
                host.Pump(300);
                var panel = (VelocityPanel)host.Velocity.Panel;
                // Every LayerView value is selected and pumped in turn, so each view is shown at
                // least once before the checks.
                foreach (LayerView view in Enum.GetValues(typeof(LayerView)))
                {
                    panel.SelectedLayerView = view;
                    host.Pump(100);
                }
                panel.SelectedLayerView = LayerView.Matrix;
                host.Pump(100);
                var matrix = Controls<DataGridView>(panel);
                Assert.EndsWith("m/s", (string)matrix.Rows[0].Cells[1].FormattedValue);

                panel.SelectedLayerView = LayerView.Map2D;
                host.Pump(100);
                Assert.True(panel.ImageExportEnabled);
                string file = Path.Combine(host.App.Dir, "map.jpg");
                // The snapshot dialog is answered with a file path and OK, so the click writes the
                // JPEG to that path.
                host.Dialogs.Enqueue(dialog =>
                {
                    ((SnapshotPictureForm)dialog).SaveFilePath = file;
                    dialog.DialogResult = DialogResult.OK;
                });
                Click(panel, "ExportImageButton");

                using (var image = Image.FromFile(file))
                {
                    Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg.Guid, image.RawFormat.Guid);
                    var tags = image.PropertyItems.ToDictionary(p => p.Id);
                    // In EXIF, tag 0x9286 is UserComment, 0x0132 is DateTime in the form
                    // "yyyy:MM:dd HH:mm:ss", and 0x0002 is GPSLatitude.
                    Assert.Contains("\"projectId\":\"" + host.Project.Content.ProjectId + "\"", Encoding.ASCII.GetString(tags[0x9286].Value));
                    Assert.StartsWith(DateTime.UtcNow.ToString("yyyy:MM:dd"), Encoding.ASCII.GetString(tags[0x0132].Value));
                    Assert.Contains(0x0002, tags.Keys); // GPS latitude
                }

                // the cracks view is a table: no picture of the map left behind it to export
                panel.SelectedLayerView = LayerView.Cracks;
                host.Pump(100);
                // After leaving the map view, export must be turned off again.
                Assert.False(panel.ImageExportEnabled);

                // the tree outlives a disposed velocity controller
                host.Velocity.Dispose();
                // Passes if setting the velocity after the controller's Dispose raises no
                // exception.
                host.Tree.Set_MinRawLineVelocityInMps_FromProject(300);
            });
        }

        [Fact]
        public void MetadataLineWithBadFieldsIsRefused()
        {
            // A line with only the battery field parses, and the battery reads 86.
            Assert.True(Zennorio.SerialPort.BrabeLor.F3DMetadata.TryParse(">>>86", out var metadata, out _));
            Assert.Equal(86, metadata.Battery);
            Assert.False(Zennorio.SerialPort.BrabeLor.F3DMetadata.TryParse(">>>8x6", out _, out var error));
            Assert.StartsWith("Invalid battery", error);
            // A three-field line with 95.0 as its second field is refused with a GPS position
            // error.
            Assert.False(Zennorio.SerialPort.BrabeLor.F3DMetadata.TryParse(">>>86,95.0,19.0", out _, out error));
            Assert.StartsWith("Invalid GPS position", error);
            // A line with nothing after the marker is refused as well.
            Assert.False(Zennorio.SerialPort.BrabeLor.F3DMetadata.TryParse(">>>", out _, out error));
        }

        /// <summary>The device stand-in (stubs/device/device.sh send) on a free /dev/ttyUSBn, so that the port is listed.</summary>
        private sealed class DeviceStandIn : IDisposable
        {
            public string Port;
            private Process process;

            /// <summary>
            /// CallerFilePath supplies this source file's path at compile time, so the script is
            /// found relative to the source tree, not the build output.
            /// </summary>
            public static DeviceStandIn Start([CallerFilePath] string thisFile = "")
            {
                // Takes the first of /dev/ttyUSB90 to /dev/ttyUSB139 that does not exist; First
                // throws InvalidOperationException if all fifty exist.
                var port = Enumerable.Range(90, 50).Select(n => "/dev/ttyUSB" + n).First(p => !File.Exists(p));
                var psi = new ProcessStartInfo("bash", "\"" + Path.Combine(Path.GetDirectoryName(thisFile), "..", "stubs", "device", "device.sh") + "\" send")
                    { UseShellExecute = false, RedirectStandardInput = true };
                // The script receives the chosen port and the shim path through environment
                // variables.
                psi.EnvironmentVariables["DEVICE_PORT"] = port;
                psi.EnvironmentVariables["DEVICE_SHIM"] = Path.Combine(Path.GetTempPath(), "timejobs-tests-modemlines.so");
                var device = new DeviceStandIn { Port = port, process = Process.Start(psi) };
                var sw = Stopwatch.StartNew();
                while (!File.Exists(port) && sw.Elapsed < TimeSpan.FromSeconds(30)) Thread.Sleep(50);
                Assert.True(File.Exists(port), "device stand-in did not start");
                return device;
            }

            public void Dispose()
            {
                // Closes the script's standard input, waits up to 10 s for it to exit, and kills
                // it after that.
                process.StandardInput.Close();
                if (!process.WaitForExit(10000)) process.Kill();
            }
        }
    }
}
