/*
 * Drives a new project tab's Basics and Spatial panels through their controls and checks the
 * model, the settings and the files they change. Each test runs on an STA thread through
 * OnUiThread or TestApp.OnStaThread, and an optional setup first sets the static
 * Program.RecentTreeSpeciesList: emptied where a test starts without a species, given Quercus
 * robur where it needs the Spatial panel open. A dialog's answer is queued on Host.Dialogs before
 * the step that opens it, and answers for dialogs opened from inside a dialog are queued inside
 * the outer answer. Non-public handlers and factories are reached through reflection by name.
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
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zennorio.Content;
using Zennorio.Controller;
using Zennorio.F3DModel;
using Zennorio.Gps;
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
using Zennorio.TreeProperties;
using Zennorio.View;
using Zennorio.View.PlatformBinding;
using Zennorio.WinForms.Utils;
using TabControl = Zennorio.Gui.TabControl;
using TabPage = Zennorio.Gui.TabPage;
using static Zennorio.Tests.Ui;

namespace Zennorio.Tests
{
    /// <summary>
    /// The Basics and Spatial panels of a new project tab, driven as a user drives them: buttons
    /// clicked, dialogs answered by <see cref="Host.Dialogs"/> in the order they open.
    /// </summary>
    public class BasicsTests
    {
        /// <summary>A new project tab with the Basics and Spatial panels at hand.</summary>
        private sealed class Host : ProjectTab
        {
            /// <summary>
            /// Both controllers come from the project's non-public fields basics_cnt and
            /// spatial_cnt through the Field helper; the panel properties cast the controller's
            /// Panel, so a panel of another type throws InvalidCastException.
            /// </summary>
            public BasicsController Basics => Field<BasicsController>(Project, "basics_cnt");
            public BasicsPanel BasicsPanel => (BasicsPanel)Basics.Panel;
            public SpatialController Spatial => Field<SpatialController>(Project, "spatial_cnt");
            public SpatialPanel SpatialPanel => (SpatialPanel)Spatial.Panel;
        }

        /// <summary>
        /// The setup runs only when TestApp.Registry is non-null, and before the tab is created;
        /// the using disposes the tab after the body, also when an assertion throws.
        /// </summary>
        private static void OnUiThread(Action<Host> body, Action setup = null)
        {
            TestApp.OnStaThread(() =>
            {
                if (TestApp.Registry != null) setup?.Invoke();
                using (var host = new Host())
                    body(host);
            });
        }

        /// <summary>
        /// Waits for the taxonomy database, searches it case-insensitively with en-US rules and
        /// takes the first match; with no match First throws InvalidOperationException.
        /// </summary>
        private static TaxonomyNode QuercusRobur => LatestTaxonomy.GetOrWaitForDB()
            .FindNodesMatching("Quercus robur", System.Globalization.CultureInfo.GetCultureInfo("en-US"), System.Globalization.CompareOptions.IgnoreCase).First().Node;

        /// <summary>
        /// A layer holding another kind of spatial content throws InvalidCastException here.
        /// </summary>
        private static OuterExtSpatialContent Spatial(LayerContent layer) => (OuterExtSpatialContent)layer.SpatialContent.Value;

        [Fact]
        public void FoundSpeciesIsSetKeptInTheRecentListAndUnlocksThePanels()
        {
            // as Program.Main: the recent species list is saved to the settings on each change
            EventHandler save = (s, e) => RecentTreeSpeciesListHelper.Save(TestApp.Settings, Program.RecentTreeSpeciesList);
            // The setup clears the static recent list, which other tests' setups fill, so after
            // the search the list's first entry can only be the species found here.
            OnUiThread(host =>
            {
                // Attached to the static list only for this test and detached at its end, so list
                // changes made by later tests are not saved by this handler.
                Program.RecentTreeSpeciesList.ListChanged += save;
                Assert.Null(host.Tree.TreeSpecies.Value);
                Assert.False(host.Basics.IsTaxonomicNodeValid);

                // without a species the Spatial panel stays locked with the code's message
                host.Panels.SelectPanel(host.SpatialPanel);
                // Without a valid species, selecting Spatial leaves Basics selected and the
                // refusal's caption appears in host.Captions.
                Assert.Same(host.BasicsPanel, host.Panels.SelectedPanel);
                Assert.Contains("Missing tree species", host.Captions);

                // Queued before the click, because dialogs take their answers in the order they
                // open.
                host.Dialogs.Enqueue(dialog =>
                {
                    Field<TextBox>(dialog, "Search_TextBox").Text = "Quercus robur";
                    Click(dialog, "OK_Button");
                });
                Click(host.BasicsPanel.TaxonomyRecentListView, "FindTreeSpecies_Button");

                // Compared by Id, so the check holds whether or not the tab keeps the same node
                // object that the database search returns.
                Assert.Equal(QuercusRobur.Id, host.Tree.TreeSpecies.Value.Id);
                Assert.Equal(QuercusRobur.Id, Program.RecentTreeSpeciesList.First().Id);
                // The saved id list starts with this species' id written with invariant digits:
                // the newest species comes first.
                Assert.StartsWith(QuercusRobur.Id.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    TestApp.Settings.ReadString("/LastUsedData/TreeContent/RecentTreeSpeciesIds", ""));
                // With a valid species, the same selection that was refused above now opens
                // Spatial.
                host.Panels.SelectPanel(host.SpatialPanel);
                Assert.Same(host.SpatialPanel, host.Panels.SelectedPanel);
                Program.RecentTreeSpeciesList.ListChanged -= save;
            }, () => Program.RecentTreeSpeciesList.Set(new TaxonomyNode[0]));
        }

        [Fact]
        public void ClosedProjectsBasicsPanelNoLongerFollowsTheLanguage()
        {
            TestApp.OnStaThread(() =>
            {
                GroupBox box;
                // The tab is disposed at the end of this using; only its group box is kept for the
                // check below.
                using (var host = new Host())
                    box = Field<GroupBox>(host.BasicsPanel, "SensorType_GroupBox");
                var text = box.Text;

                // Switching to Hungarian after the tab is closed must leave the box's text as it
                // was read before the switch.
                TestApp.SwitchLanguage("hu-HU");
                try
                {
                    Assert.Equal(text, box.Text);
                }
                finally
                {
                    // Restored in finally so later tests see English texts even when the assertion
                    // fails.
                    TestApp.SwitchLanguage("en-US");
                }
            });
        }

        [Fact]
        public void ConcreteSensorsDisableTheSpeciesSelectorAndNeedNoSpecies()
        {
            OnUiThread(host =>
            {
                Assert.False(host.Basics.IsTaxonomicNodeValid);
                // The options dialog is answered by choosing Concrete and pressing OK.
                host.Dialogs.Enqueue(dialog =>
                {
                    var options = Field<ProjectOptionsControl>(dialog, "projectOptionsControl");
                    Field<RadioButton>(options, "Concrete_RadioButton").Checked = true;
                    Click(dialog, "ok_Button");
                });
                Click(host.BasicsPanel, "EditProjectOptions_Button");

                Assert.Equal(SensorParameters.Concrete, host.Project.Content.ProjectOptions.Value.Sensors);
                Assert.False(host.BasicsPanel.TaxonomyRecentListView.Enabled);
                host.Panels.SelectPanel(host.SpatialPanel);
                // Spatial opens although IsTaxonomicNodeValid was false above: concrete sensors
                // need no species.
                Assert.Same(host.SpatialPanel, host.Panels.SelectedPanel);

                // each selection lays Basics out again: its boxes keep their size, Tree Properties its place
                host.Panels.SelectPanel(host.BasicsPanel);
                host.Pump(100);
                var options = Field<GroupBox>(host.BasicsPanel, "SensorType_GroupBox");
                var treeProperties = Field<TreePropertiesControl>(host.BasicsPanel, "treePropertiesControl");
                // The sensor group box's height and the Tree Properties control's top after one
                // layout; the tuple compares both at once.
                var before = (options.Height, treeProperties.Top);
                // Three more selections of the same panel, each followed by Pump(100), must leave
                // both values unchanged.
                for (int i = 0; i < 3; i++)
                {
                    host.Panels.SelectPanel(host.BasicsPanel);
                    host.Pump(100);
                }
                Assert.Equal(before, (options.Height, treeProperties.Top));
            }, () => Program.RecentTreeSpeciesList.Set(new TaxonomyNode[0]));
        }

        [Fact]
        public void NewTreePropertiesTemplateIsSavedUnderTheWritableFolderAndNotesChangeTheProject()
        {
            OnUiThread(host =>
            {
                var control = host.BasicsPanel.treePropertiesControl;
                // Inside the editor's answer, each nested dialog's answer is queued just before
                // the button that opens it: the new-property dialog before Add, the save-as dialog
                // before Save.
                host.Dialogs.Enqueue(editor =>
                {
                    host.Dialogs.Enqueue(newProperty =>
                    {
                        Field<TextBox>(newProperty, "tBoxName").Text = "Height class";
                        Click(newProperty, "btnOK");
                    });
                    Field<ToolStripButton>(editor, "toolStripBtnAdd").PerformClick();
                    host.Dialogs.Enqueue(saveAs =>
                    {
                        Field<ComboBox>(saveAs, "coBoxFileName").Text = "Trees";
                        Click(saveAs, "btnOK");
                    });
                    Field<ToolStripButton>(editor, "toolStripBtnSave").PerformClick();
                    // Closing the editor ends this answer; the Save before it has written the file
                    // checked below.
                    editor.Close();
                });
                // NewMenuItem_Click is non-public, so it is found by name and invoked with a null
                // sender; if it is renamed, GetMethod returns null and the call throws
                // NullReferenceException.
                typeof(TreePropertiesControl).GetMethod("NewMenuItem_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { null, EventArgs.Empty });

                // The template's file name is the name typed in the save-as dialog plus the
                // language: Trees in en-US gives Trees.en-US.xml under WritableDir/TreeProperties.
                string template = Path.Combine(TestApp.Paths.WritableDir, "TreeProperties", "Trees.en-US.xml");
                Assert.True(File.Exists(template));
                Assert.Contains("Height class", File.ReadAllText(template));

                // reopened from the Edit menu, edited and saved onto the same file
                host.Dialogs.Enqueue(editor =>
                {
                    host.Dialogs.Enqueue(newProperty =>
                    {
                        Field<TextBox>(newProperty, "tBoxName").Text = "Crown class";
                        Click(newProperty, "btnOK");
                    });
                    Field<ToolStripButton>(editor, "toolStripBtnAdd").PerformClick();
                    // No save-as answer is queued for this Save: the editor was opened on Trees,
                    // so the save goes onto that file, which then holds both properties.
                    Field<ToolStripButton>(editor, "toolStripBtnSave").PerformClick();
                    editor.Close();
                });
                // Single picks the Edit menu item whose text is Trees and throws if none or
                // several have it.
                Field<ToolStripMenuItem>(control, "editToolStripMenuItem").DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Trees").PerformClick();
                Assert.Contains("Height class", File.ReadAllText(template));
                Assert.Contains("Crown class", File.ReadAllText(template));

                // Notes are cleared first, so the assertion below can only pass if typing into the
                // notes box writes through to the project.
                host.Project.Content.Notes = "";
                Field<TextBox>(host.BasicsPanel, "notesTextBox").Text = "hollow at 2 m";
                Assert.Equal("hollow at 2 m", host.Project.Content.Notes);
            });
        }

        [Fact]
        public void DeletingATreePropertyAsksToSaveOnClose()
        {
            OnUiThread(host =>
            {
                var control = host.BasicsPanel.treePropertiesControl;
                host.Dialogs.Enqueue(editor =>
                {
                    // Two properties are added, each with its own answer queued before Add.
                    foreach (var name in new[] { "Height class", "Crown class" })
                    {
                        // The lambda captures the loop variable name; since C# 5 each foreach
                        // iteration has its own variable, so the answers type Height class and
                        // Crown class in turn.
                        host.Dialogs.Enqueue(newProperty =>
                        {
                            Field<TextBox>(newProperty, "tBoxName").Text = name;
                            Click(newProperty, "btnOK");
                        });
                        Field<ToolStripButton>(editor, "toolStripBtnAdd").PerformClick();
                    }
                    host.Dialogs.Enqueue(saveAs =>
                    {
                        Field<ComboBox>(saveAs, "coBoxFileName").Text = "Pruned";
                        Click(saveAs, "btnOK");
                    });
                    Field<ToolStripButton>(editor, "toolStripBtnSave").PerformClick();
                    // the new "Crown class" is selected; deleting it is the only change, kept by Yes
                    Field<ToolStripButton>(editor, "toolStripBtnDelete").PerformClick();
                    // The save prompt opens on Close, so its Yes answer is queued after the delete
                    // and before the close.
                    host.Dialogs.Enqueue(prompt => prompt.DialogResult = DialogResult.Yes);
                    editor.Close();
                });
                typeof(TreePropertiesControl).GetMethod("NewMenuItem_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { null, EventArgs.Empty });

                // Saved as Pruned in en-US: the file must keep Height class and lack the deleted
                // Crown class, which only the Yes on the prompt writes.
                string template = Path.Combine(TestApp.Paths.WritableDir, "TreeProperties", "Pruned.en-US.xml");
                Assert.Contains("Height class", File.ReadAllText(template));
                Assert.DoesNotContain("Crown class", File.ReadAllText(template));
            });
        }

        [Fact]
        public void TypedGpsIsStoredInTheProjectAndAsTheLastPosition()
        {
            OnUiThread(host =>
            {
                // The tree's GPS and the panel's shown position are both cleared, so the typed
                // text is the only source of the coordinate.
                host.Tree.GPS.Value = null;
                host.BasicsPanel.SetProjectGps(null, TestApp.Settings);
                host.Dialogs.Enqueue(dialog =>
                {
                    // Latitude first, then longitude, separated by a comma.
                    Field<TextBox>(dialog, "Gps_TextBox").Text = "47.5, 19.04";
                    Click(dialog, "OK_Button");
                });
                Click(host.BasicsPanel, "EditGps_Button");

                var gps = host.Tree.GPS.Value.LastKnownGps;
                // Compared to six decimal places, since the parsed doubles need not match exactly.
                Assert.Equal(47.5, gps.Latitude, 6);
                Assert.Equal(19.04, gps.Longitude, 6);
                // The settings hold the same coordinate under /LastUsedData/LastGps, in the form
                // ParseRoundTrip reads back.
                Assert.Equal(gps, GpsCoordinate.ParseRoundTrip(TestApp.Settings.ReadString("/LastUsedData/LastGps", "")));
                // With a position set, the link label is shown.
                Assert.True(Field<LinkLabel>(host.BasicsPanel, "Gps_LinkLabel").Visible);
            });
        }

        [Fact]
        public void StoredTreePropertiesTemplateThatFailsToLoadStaysInTheProject()
        {
            TestApp.OnStaThread(() =>
            {
                // The project is made without a tab by the non-public static factory
                // CreateNewProjectContent, from the registry and a new extraction folder path.
                var project = (ProjectContent)typeof(ProjectController).GetMethod("CreateNewProjectContent", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { TestApp.Registry, ProjectContent.CreateNewExtractionDirPath(TestApp.Registry), true });
                var tree = (TreeContent)project.Find("Tree");
                // as an older version stored it: the template's file name and one state, the file not on this machine
                var stored = GeneralContent.FindDynamicPropertiesContent(tree).SettingTree.Value.GetOrSetObject("TreeProperties");
                stored.GetOrSetValue("File").Write("Park trees.en-US.xml");
                stored.GetOrSetArrayOfObjects("States").Add(new Zennorio.ArborSonic3D.Utils.IO.Settings.SettingObject());

                // Building the controller over the tree meets the stored template; the checks
                // inside the using prove that a failed load leaves the stored file name and its
                // one state as they were.
                using (new BasicsController(TestApp.Registry, tree, false))
                {
                    Assert.Equal("Park trees.en-US.xml", stored.GetValue("File").ReadString());
                    Assert.Equal(1, stored.GetArrayOfObjects("States").Count);
                }
                // The controller is disposed by the using before the project's tree is.
                project.DisposeTree();
            });
        }

        [Fact]
        public void LayersAreAddedCopiedRenamedAndRemoved()
        {
            OnUiThread(host =>
            {
                // The setup pushes Quercus robur, so a species is set and Spatial can be selected.
                host.Panels.SelectPanel(host.SpatialPanel);
                var panel = host.SpatialPanel;
                var first = host.Tree.Layers[0];
                panel.LayerList.SelectedIndex = 0;
                // Add puts a new layer at the selected layer's height rounded, plus 1: a first
                // layer at 99.6 gives 101; Math.Round rounds halves to even, so 100.5 would give
                // 101 as well.
                panel.LayerAddButton.PerformClick();
                Assert.Equal(2, host.Tree.Layers.Count);
                Assert.NotSame(first, panel.LayerList.SelectedLayer);
                Assert.Equal(Math.Round(Spatial(first).PlaneHeight.Value) + 1, Spatial(panel.LayerList.SelectedLayer).PlaneHeight.Value);

                // The first layer is found again by IndexOf, since the add may have moved it in
                // the list.
                panel.LayerList.SelectedIndex = host.Tree.Layers.IndexOf(first);
                panel.LayerCopyButton.PerformClick();
                Assert.Equal(3, host.Tree.Layers.Count);
                var copy = panel.LayerList.SelectedLayer;
                Assert.NotSame(first, copy);
                // The copy's sensor position values must equal the first layer's, element by
                // element and in order.
                Assert.Equal(Spatial(first).SensorPositions.Value.RawData.Select(lv => lv.Value), Spatial(copy).SensorPositions.Value.RawData.Select(lv => lv.Value));
                // one above the first is taken by the added layer: the copy moves up once more
                Assert.Equal(Math.Round(Spatial(first).PlaneHeight.Value) + 2, Spatial(copy).PlaneHeight.Value);

                // Typing into the name box renames the selected layer, which is the copy.
                panel.LayerNameEdit.Text = "Base";
                Assert.Equal("Base", copy.LayerName.Value);

                // The removal asks for confirmation; its Yes is queued before the click.
                host.Dialogs.Enqueue(dialog => dialog.DialogResult = DialogResult.Yes);
                panel.LayerRemoveButton.PerformClick();
                Assert.Equal(2, host.Tree.Layers.Count);
                Assert.DoesNotContain(copy, host.Tree.Layers);
            }, () => Program.RecentTreeSpeciesList.Push(QuercusRobur));
        }

        [Fact]
        public void LayersCloserThanOneCentimetreBlockLeavingTheSpatialPanel()
        {
            OnUiThread(host =>
            {
                // The setup's species makes the Basics data valid, so only the layer heights can
                // block leaving Spatial.
                Assert.True(host.Basics.IsTaxonomicNodeValid);
                host.Panels.SelectPanel(host.SpatialPanel);
                host.SpatialPanel.LayerList.SelectedIndex = 0;
                host.SpatialPanel.LayerAddButton.PerformClick();
                Spatial(host.Tree.Layers[0]).PlaneHeight.Value = 100;
                // 100 and 100.5 are 0.5 cm apart, closer than 1 cm, so selecting Basics keeps
                // Spatial selected and shows "Invalid layer heights".
                Spatial(host.Tree.Layers[1]).PlaneHeight.Value = 100.5;

                host.Panels.SelectPanel(host.BasicsPanel);
                Assert.Same(host.SpatialPanel, host.Panels.SelectedPanel);
                Assert.Contains("Invalid layer heights", host.Captions);
            }, () => Program.RecentTreeSpeciesList.Push(QuercusRobur));
        }

        [Fact]
        public void PositionSchemeAndPlaneHeightEditedInTheSpatialEditorReachTheLayer()
        {
            OnUiThread(host =>
            {
                // The first layer's content object is kept; every later edit is checked on this
                // same object.
                host.SpatialPanel.LayerList.SelectedIndex = 0;
                var layer = Spatial(host.SpatialPanel.LayerList.SelectedLayer);
                var editor = Controls<Zennorio.Gui.OuterExtSpatialContentEditor>(host.SpatialPanel);
                // Choosing Circle in the editor changes the layer's scheme at once.
                Field<ComboBox>(editor, "scheme_ComboBox").SelectedItem = OuterExtPositionScheme.Circle;
                Assert.Equal(OuterExtPositionScheme.Circle, layer.SensorPositions.Value.Scheme);

                // circle: circumference, penetration depth, bark thickness (cm)
                var grid = Field<DataGridView>(editor, "rawData_Grid");
                // With Circle the raw data rows are labelled C, PD and BT, the order that SetRaw's
                // row numbers follow.
                Assert.Equal(new[] { "C", "PD", "BT" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));
                // Row 0 gets a circumference of 100π, rows 1 and 2 a penetration depth of 2 and a
                // bark thickness of 1; with these three the positions are valid.
                SetRaw(editor, 0, 100 * Math.PI);
                SetRaw(editor, 1, 2);
                SetRaw(editor, 2, 1);
                Assert.True(layer.SensorPositions.Value.IsValid);
                Assert.Equal(2, layer.SensorPositions.Value.PenetrationDepth, 6);
                Assert.Equal(1, layer.SensorPositions.Value.BarkThickness, 6);

                var height = Field<ZennorioNumericUpDown>(editor, "planeHeight_NumericUpDown");
                // The decimal 130 set on the up-down control reaches the layer as the double 130.
                height.Value = 130m;
                Assert.Equal(130, layer.PlaneHeight.Value);

                // "1.5" typed over the last digit of a layer below another at 131: it moves up past that one and stays selected
                host.SpatialPanel.LayerAddButton.PerformClick();
                host.SpatialPanel.LayerList.SelectedIndex = 1;
                var text = Field<TextBox>(height, "textBox");
                // Selects the third character of 130; typing 1, . and 5 over it gives 131, 131.
                // and 131.5 in turn, passing the other layer's 131.
                text.Select(2, 1);
                foreach (char key in "1.5")
                    text.SelectedText = key.ToString();
                // The final 131.5 lies above the other layer, and the edited layer is still the
                // selected one.
                Assert.Equal(131.5, layer.PlaneHeight.Value);
                Assert.Same(layer, Spatial(host.SpatialPanel.LayerList.SelectedLayer));
            });
        }

        [Fact]
        public void CaliperLineReachesTheSelectedRowOfTheSpatialEditor()
        {
            OnUiThread(host =>
            {
                host.Panels.SelectPanel(host.SpatialPanel);
                host.SpatialPanel.LayerList.SelectedIndex = 0;
                var layer = Spatial(host.SpatialPanel.LayerList.SelectedLayer);
                var editor = Controls<Zennorio.Gui.OuterExtSpatialContentEditor>(host.SpatialPanel);
                Field<ComboBox>(editor, "scheme_ComboBox").SelectedItem = OuterExtPositionScheme.Circle;
                var grid = Field<DataGridView>(editor, "rawData_Grid");
                // The value cell of row 0 (C) is made current, so the reading is written into that
                // row.
                grid.CurrentCell = grid.Rows[0].Cells[1];

                // the reader's line arrives off the UI thread, as from the serial port
                var reader = Field<BTCaliper>(editor, "caliper").Reader;
                var line = typeof(BtCaliperReader).GetMethod("OnLineRead", BindingFlags.Instance | BindingFlags.NonPublic);
                // Run on its own thread and joined; the UI thread then pumps for 300 ms so that
                // work the reading hands to it can run.
                var reading = new Thread(() => line.Invoke(reader, new object[] { "DATA=+123mm,BAT=3900mV", System.Text.Encoding.ASCII.GetBytes("DATA=+123mm,BAT=3900mV") }));
                reading.Start();
                reading.Join();
                host.Pump(300);

                // DATA=+123mm is 123 mm, stored as 12.3 cm in row 0, whose label stays C.
                Assert.Equal("C", layer.SensorPositions.Value.RawData[0].Text);
                Assert.Equal(12.3, layer.SensorPositions.Value.RawData[0].Value, 6);
            }, () => Program.RecentTreeSpeciesList.Push(QuercusRobur));
        }

        [Fact]
        public void LayerImageIsExportedThroughTheSnapshotForm()
        {
            OnUiThread(host =>
            {
                host.Panels.SelectPanel(host.SpatialPanel);
                host.SpatialPanel.LayerList.SelectedIndex = 0;
                var editor = Controls<Zennorio.Gui.OuterExtSpatialContentEditor>(host.SpatialPanel);
                Field<ComboBox>(editor, "scheme_ComboBox").SelectedItem = OuterExtPositionScheme.Circle;
                SetRaw(editor, 0, 100 * Math.PI);
                // Pumped after the edit so the editor's queued UI work runs before the export.
                host.Pump(100);

                string file = Path.Combine(TestApp.Dir, "layer.jpg");
                // The snapshot form is answered by setting its save path to layer.jpg in the test
                // folder and returning OK.
                host.Dialogs.Enqueue(dialog =>
                {
                    ((SnapshotPictureForm)dialog).SaveFilePath = file;
                    dialog.DialogResult = DialogResult.OK;
                });
                Click(editor, "exportImage_Button");

                // The saved file is checked by its decoded format rather than its extension; the
                // using releases the file.
                using (var image = Image.FromFile(file))
                    Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg.Guid, image.RawFormat.Guid);
            }, () => Program.RecentTreeSpeciesList.Push(QuercusRobur));
        }

        /// <summary>
        /// Calls the editor's non-public UpdateRawDataValue with the row and the value as text in
        /// the current culture, so a fraction is written with that culture's decimal separator.
        /// </summary>
        private static void SetRaw(Zennorio.Gui.OuterExtSpatialContentEditor editor, int row, double value)
        {
            typeof(Zennorio.Gui.OuterExtSpatialContentEditor).GetMethod("UpdateRawDataValue", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(editor, new object[] { row, value.ToString(System.Globalization.CultureInfo.CurrentCulture) });
        }
    }
}
