/*
 * Tests the wind-load evaluation end to end on a single-threaded apartment UI thread. Each test
 * builds a fresh project tree and an EvaluationController whose panel is docked in a shown form,
 * sets values on the panel, lets the UI run with Pump, and then asserts on the crown and layer
 * contents. Modal dialogs opened by a panel action are answered by a timer on the same thread, so
 * a test's dialog callback runs while the action's call is still blocked. Private fields, handlers
 * and protected methods are reached by reflection so the tests act as a user would. Settings live
 * on the shared TestApp.Registry, so a test that changes one restores it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zennorio.Content;
using Zennorio.Controller;
using Zennorio.Evaluation;
using Zennorio.F3DModel.Evaluation;
using Zennorio.F3DModel.Evaluation.EN1991;
using Zennorio.Gui;
using Zennorio.Model.Units;
using Zennorio.OldCommon;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;
using Zennorio.Taxonomy2;
using Zennorio.View;
using Zennorio.View.PlatformBinding;

namespace Zennorio.Tests
{
    /// <summary>
    /// The wind-load evaluation as the project tab joins it: EvaluationController over a new
    /// project's tree, driven through its EvaluationPanel.
    /// </summary>
    public class EvaluationTests
    {
        /// <summary>
        /// Invokes a private static method of ProjectController by name and rethrows the exception
        /// the method itself threw instead of the TargetInvocationException wrapper. A failing
        /// setup step therefore shows its own exception type and message.
        /// </summary>
        private static object CallProjectController(string name, params object[] args)
        {
            try
            {
                return typeof(ProjectController).GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        /// <summary>
        /// A new project's tree with a species set, and its evaluation tab shown in a window.
        /// </summary>
        private sealed class Evaluation : IDisposable
        {
            public readonly Form Form = new Form { Size = new System.Drawing.Size(1280, 900) };
            public readonly TreeContent Tree;
            public readonly CrownContent Crown;
            public readonly EvaluationController Controller;
            public EvaluationPanel Panel => (EvaluationPanel)Controller.Panel;

            /// <summary>
            /// Builds the project as the tab would: a new project content, layerCount minus one
            /// extra layers, the species, and then the controller over the tree. The panel is shown
            /// and pumped before the constructor returns, so the body starts with a laid-out panel.
            /// </summary>
            public Evaluation(int layerCount = 1)
            {
                var registry = TestApp.Registry;
                var project = (ProjectContent)CallProjectController("CreateNewProjectContent", registry, ProjectContent.CreateNewExtractionDirPath(registry), true);
                Tree = (TreeContent)project.Find("Tree");
                // Layer 1 comes with the new project, and each added layer i gets plane height 100
                // + 50·i. With layerCount 3, the added layers sit at 150 and 200.
                for (int i = 1; i < layerCount; i++)
                {
                    var layer = (LayerContent)CallProjectController("LayerAdd", registry, Tree);
                    ((OuterExtSpatialContent)layer.Find("Spatial")).PlaneHeight.Value = 100 + 50 * i;
                }
                // First() throws if the taxonomy has no match, so the test fails during setup
                // instead of running with no species.
                Tree.TreeSpecies.Value = LatestTaxonomy.GetOrWaitForDB().FindNodesMatching("Quercus robur", System.Globalization.CultureInfo.GetCultureInfo("en-US"), System.Globalization.CompareOptions.IgnoreCase).First().Node;
                Crown = (CrownContent)Tree.Find("Crown");
                // Created after the species and layers are set, so the controller starts from the
                // finished tree.
                Controller = new EvaluationController(registry, Tree);
                Controller.Panel.Dock = DockStyle.Fill;
                Form.Controls.Add(Controller.Panel);
                Form.Show();
                Pump();
            }

            public void Pump() => Ui.Pump(200);

            public void Dispose()
            {
                Controller.Dispose();
                Form.Dispose();
            }
        }

        /// <summary>
        /// Runs the body on a UI thread of its own, as the main window's thread; a modal dialog
        /// that opens is handed to <paramref name="dialog"/> (or cancelled).
        /// </summary>
        private static void OnUiThread(Action<Evaluation> body, int layerCount = 1, Action<Form> dialog = null)
        {
            // Everything, the timer included, is created on this one STA thread, because a Windows
            // Forms timer ticks only through the message loop of the thread that created it. A
            // modal dialog's own loop keeps pumping, so ticks still arrive while ShowDialog blocks
            // the body.
            TestApp.OnStaThread(() =>
            {
                using (var answerer = new System.Windows.Forms.Timer { Interval = 100 })
                {
                    answerer.Tick += (s, e) =>
                    {
                        // ToArray takes a snapshot because answering a dialog closes it, which
                        // changes OpenForms during the loop. A dialog that is still open at the
                        // next tick, 100 ms later, is handed to the callback again.
                        foreach (Form modal in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
                        {
                            if (dialog != null)
                                dialog(modal);
                            else
                                modal.DialogResult = DialogResult.Cancel;
                        }
                    };
                    // Started before the evaluation is built, so a dialog raised during setup is
                    // also answered instead of hanging the test.
                    answerer.Start();
                    using (var evaluation = new Evaluation(layerCount))
                        body(evaluation);
                }
            });
        }

        [Fact]
        public void UniformChoicesAndManualCrownReachTheCrownContent()
        {
            OnUiThread(e =>
            {
                e.Panel.SelectedWindModel = WindModel.Uniform;
                e.Panel.SelectedCrownModel = CrownModel.Manual;
                e.Panel.ManualCrownAreaInSquareMeters = 60;
                e.Panel.ManualCrownTopHeightInMeters = 20;
                e.Panel.UniformWindVelocityInMps = 25;
                // The asserts come only after Pump, so the work the panel's setters queue on the
                // UI thread has run.
                e.Pump();

                Assert.Equal(WindModel.Uniform, e.Crown.WindModelToUse.Value);
                Assert.Equal(60, e.Crown.ManualCrownArea.Value);
                Assert.Equal(25, e.Crown.UniformWindVelocity.Value);
                Assert.Equal(20, e.Crown.ManualCrownTopHeight.Value);
                Assert.Equal(CrownModel.Manual, e.Crown.CrownModel.Value);
            });
        }

        [Fact]
        public void EN1991ChoicesReachTheCrownContent()
        {
            OnUiThread(e =>
            {
                e.Panel.SelectedWindModel = WindModel.EN1991;
                e.Panel.SelectedTerrainCategory = TerrainCategory.City;
                e.Panel.SelectedCrownModel = CrownModel.Drawn;
                e.Panel.EN1991BaseWindVelocityInMps = 23.6;
                e.Panel.DryAirTemperatureInCelsius = 5;
                e.Pump();

                // a language switch, as Options makes it, keeps the choices and changes no data
                var changed = false;
                // Hooked only after the first Pump, so the EN1991 choices themselves don't count.
                // Only a data change caused by the language switch sets the flag.
                e.Tree.Root.HardDataChangedCallback = () => changed = true;
                TestApp.SwitchLanguage("hu-HU", "en-US");
                e.Pump();
                Assert.False(changed);
                Assert.Equal(WindModel.EN1991, e.Panel.SelectedWindModel);
                // Assert.Same checks that the panel and the content still hold the same
                // TerrainCategory instance, not an equal one recreated with the new texts.
                Assert.Same(TerrainCategory.City, e.Panel.SelectedTerrainCategory);
                Assert.Equal(WindModel.EN1991, e.Crown.WindModelToUse.Value);
                Assert.Same(TerrainCategory.City, e.Crown.TerrainCategory.Value);
                // The last argument compares to 6 decimal places, which allows for round-off in
                // unit conversion.
                Assert.Equal(23.6, e.Crown.EN1991BaseWindVelocity.Value, 6);
                Assert.Equal(5, e.Crown.DryAirTemperatureInCelsius.Value, 6);
            });
        }

        [Fact]
        public void DryAirTemperatureBoxStepsByATenthOfADegree()
        {
            OnUiThread(e =>
            {
                // A unit-aware editor whose inner NumericUpDown shows the value in the current
                // unit.
                var numeric = (MeasurementUnitNumeric.NoPanel)Field(e.Panel, "DryAirTemperature_UnitNumeric");
                Assert.Equal(0.1m, numeric.NumericUpDown.Increment);

                // a unit system switch, as Options makes it, steps by the same 0.1 K in Fahrenheit
                var units = TestApp.Registry.GetOne<IUnitsService>();
                units.MeasurementSystem = MeasurementSystem.American;
                try
                {
                    // A step of 0.1 K is 0.1 × 1.8 = 0.18 °F, so the increment follows the
                    // displayed unit instead of staying at 0.1.
                    Assert.Equal(0.18m, numeric.NumericUpDown.Increment);
                }
                finally
                {
                    // The units service sits on the shared TestApp.Registry, so Metric is restored
                    // even when the assert fails, keeping later tests in metric.
                    units.MeasurementSystem = MeasurementSystem.Metric;
                }
            });
        }

        [Fact]
        public void CalculatorOkSwitchesTheCrownModelToCalculator()
        {
            OnUiThread(e =>
            {
                e.Panel.SelectedWindModel = WindModel.Uniform;
                e.Panel.SelectedCrownModel = CrownModel.Manual;
                // The button is private, so it is read by reflection, and its protected OnClick is
                // raised as a real click would raise it. The asserts that follow rely on the
                // calculator dialog having been answered by the timer within that call.
                var button = (Button)typeof(EvaluationPanel).GetField("CalculatorCrownArea_Button", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(e.Panel);
                typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, new object[] { EventArgs.Empty });

                Assert.Equal(CrownModel.Calculator, e.Crown.CrownModel.Value);
                Assert.Equal(CrownModel.Calculator, e.Panel.SelectedCrownModel);
                var parameters = e.Crown.CrownCalculatorParams.Value;
                Assert.Equal(CalculatorCrownShape.Ellipse, parameters.Shape);
                // These are the 8 and 10 entered in the dialog callback below, and the asserts
                // expect them unchanged in the stored parameters.
                Assert.Equal(8, parameters.Width);
                Assert.Equal(10, parameters.Height);
            }, dialog: form =>
            {
                var calculator = (CrownAreaCalculatorForm)form;
                calculator.CrownShape = CalculatorCrownShape.Ellipse;
                calculator.WidthInMetres = 8;
                calculator.HeightInMetres = 10;
                // Setting DialogResult on a modal form closes it, which ends its ShowDialog call
                // with OK.
                calculator.DialogResult = DialogResult.OK;
            });
        }

        [Fact]
        public void CalculatorCancelKeepsTheCrownModel()
        {
            OnUiThread(e =>
            {
                e.Panel.SelectedWindModel = WindModel.Uniform;
                e.Panel.SelectedCrownModel = CrownModel.Manual;
                var button = (Button)typeof(EvaluationPanel).GetField("CalculatorCrownArea_Button", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(e.Panel);
                // No dialog callback is given, so the timer cancels the calculator, and the Manual
                // choice must survive.
                typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, new object[] { EventArgs.Empty });

                Assert.Equal(CrownModel.Manual, e.Crown.CrownModel.Value);
            });
        }

        /// <summary>
        /// Reads a non-public instance field declared on the owner's runtime type. Used to reach
        /// the private controls of the panel, the controller and the dialogs.
        /// </summary>
        private static object Field(object owner, string name) =>
            owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        /// <summary>
        /// Raises Click through the protected OnClick, so the control's Click handlers run as they
        /// would on a user click.
        /// </summary>
        private static void Click(Control control) =>
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });

        /// <summary>
        /// A measured layer as the spatial and time editors leave it: a circle of 8 sensors with the
        /// circumference entered (cm, penetration depth 1 cm) and rows of sound times of sound wood.
        /// </summary>
        private static void Measure(LayerContent layer, double circumferenceInCm)
        {
            var spatial = (OuterExtSpatialContent)layer.SpatialContent.Value;
            // Replaces the sensor positions with 8 sensors on a circle. The array gives the
            // scheme's inputs: the circumference in cm first and the 1 cm penetration depth
            // second.
            spatial.SensorPositions.Value = Zennorio.Model.OuterExtSensorPositions.ReplaceWith(spatial.SensorPositions.Value,
                Zennorio.Model.OuterExtPositionScheme.Circle, 8, new[] { circumferenceInCm, 1, 0 }, false);
            var time = (RowBasedTimeContent)layer.TimeContent.Value;
            // 3 repeats × 8 struck sensors give 24 rows. The repeat adds 0, 1 or 2 µs, so the rows
            // are not identical.
            for (int repeat = 0; repeat < 3; repeat++)
                for (int hit = 0; hit < 8; hit++)
                {
                    var data = new int[8];
                    for (int s = 0; s < 8; s++)
                        data[s] = s == hit ? 0 : (int)(Math.Sin(Math.Abs(s - hit) * Math.PI / 8) * circumferenceInCm / Math.PI / 100 / 1500 * 1e6) + repeat;
                    // addToFront puts each row first, so the last row added leads the list.
                    time.TimeRows.Value.Add(new Zennorio.Model.TimeRows.Row(data, null), addToFront: true, expectedSensorCount: 8);
                }
        }

        [Fact]
        public void SafetyFactorPerLayerHasTheGlobalMinimumAndAHigherWindLowersIt()
        {
            OnUiThread(e =>
            {
                // Circumferences of 100π and 80π cm give trunks 100 and 80 cm across, so the two
                // layers get different factors.
                Measure(e.Tree.Layers[0], 100 * Math.PI);
                Measure(e.Tree.Layers[1], 80 * Math.PI);
                e.Panel.SelectedWindModel = WindModel.Uniform;
                e.Panel.SelectedCrownModel = CrownModel.Manual;
                e.Panel.ManualCrownAreaInSquareMeters = 60;
                e.Panel.ManualCrownTopHeightInMeters = 20;
                e.Panel.ManualCrownCenterOfGravityHeightInMeters = 12;
                e.Panel.ManualCrownBottomHeightInMeters = 5;
                e.Panel.UniformWindVelocityInMps = 25;
                // selecting the evaluation tab activates the panel, which brings the velocity maps up to date
                e.Panel.Activate();
                e.Pump();

                var factors = e.Tree.Layers.Select(l => l.StaticalContent.Value.SafetyFactor).ToArray();
                // Every layer must have a usable factor: valid, positive and finite.
                Assert.All(factors, f => Assert.True(f.IsValid && f.Value > 0 && !double.IsInfinity(f.Value)));
                // The panel's global factor must equal the smallest layer factor exactly.
                Assert.Equal(factors.Min(f => f.Value), e.Panel.GlobalSafetyFactor);

                double before = e.Panel.GlobalSafetyFactor;
                // Raising the wind from 25 to 35 m/s raises the load, so the global factor must
                // fall.
                e.Panel.UniformWindVelocityInMps = 35;
                e.Pump();
                Assert.True(e.Panel.GlobalSafetyFactor < before);
            }, layerCount: 2);
        }

        /// <summary>
        /// Clicks on the photo at an image pixel, mapped to the picture box as the panel shows the image.
        /// </summary>
        private static void ClickOnPhoto(EvaluationPanel panel, int x, int y)
        {
            // Reads the panel's private zoom so image pixels can be turned into picture-box
            // coordinates.
            var zoom = (float)typeof(EvaluationPanel).GetProperty("CurrentZoomFactor", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
            var box = (PictureBox)Field(panel, "pictureBox");
            // Assumes the image is drawn scaled by zoom and centred in the box. With zoom 0.5, box
            // width 700 and image width 800, the drawn width is 400, the left margin is (700 −
            // 400) / 2 = 150, and image x 100 lands at 50 + 150 = 200. The int casts truncate the
            // drawn size and the margin.
            var click = new MouseEventArgs(MouseButtons.Left, 1,
                (int)Math.Round(x * zoom + (int)((box.ClientSize.Width - (int)(box.Image.Width * zoom)) / 2f)),
                (int)Math.Round(y * zoom + (int)((box.ClientSize.Height - (int)(box.Image.Height * zoom)) / 2f)), 0);
            // The handlers run as move, down, up with the same point, so the drawing code sees the
            // pointer arrive, press and release at one spot.
            foreach (var handler in new[] { "pictureBox_MouseMove", "pictureBox_MouseDown", "pictureBox_MouseUp" })
                typeof(EvaluationPanel).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, new object[] { box, click });
        }

        [Fact]
        public void CrownAndTiltDrawnOnAPhotoReachTheEvaluation()
        {
            OnUiThread(e =>
            {
                // A blank 800 × 1000 JPEG under a unique temp name, large enough for every point
                // drawn below.
                string photo = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
                using (var bitmap = new System.Drawing.Bitmap(800, 1000))
                    bitmap.Save(photo, System.Drawing.Imaging.ImageFormat.Jpeg);
                ((ImageContainerContent)e.Tree.Parent.Find("ImageContainer")).AddImageFromFilePath(photo);
                Measure(e.Tree.Layers[0], 100 * Math.PI);
                e.Panel.SelectedWindModel = WindModel.Uniform;
                e.Panel.Activate();
                ((IImageContainerContentEditor)Field(e.Controller, "image_container_editor")).SelectedIndices.Add(0);
                e.Pump();

                // a 200 px reference line, its length (2 m) asked for on confirming
                Click((Control)Field(e.Panel, "DrawRefLength_LeftSide_Button"));
                // From (100, 600) to (100, 400) is 200 px, so the 2 m entered in the dialog gives
                // 1 cm per pixel.
                ClickOnPhoto(e.Panel, 100, 600);
                ClickOnPhoto(e.Panel, 100, 400);
                Click((Control)Field(e.Panel, "ConfirmDrawnChanges_Button"));
                // the crown around a 200 px (2 m) square
                Click((Control)Field(e.Panel, "DrawCrownArea_LeftSide_Button"));
                // At 1 cm per pixel, this 200 px square is 2 m across, so its area is 4 m². Its
                // circumcircle, of radius √2 m, has 2π ≈ 6.28 m², which is the range asserted
                // below.
                foreach (var (x, y) in new[] { (300, 100), (500, 100), (500, 300), (300, 300) })
                    ClickOnPhoto(e.Panel, x, y);
                Click((Control)Field(e.Panel, "ConfirmDrawnChanges_Button"));
                // the trunk leaning 10 degrees: trunk base, along the trunk, along the ground
                Click((Control)Field(e.Panel, "DrawTiltAngle_LeftSide_Button"));
                // The trunk runs straight up from the base. The ground point is 200 px right and
                // 35 px up, atan(35/200) ≈ 9.9° off horizontal, so the trunk is about 9.9° from
                // the ground's normal, inside the asserted 9 to 11 degrees.
                ClickOnPhoto(e.Panel, 400, 700);
                ClickOnPhoto(e.Panel, 400, 300);
                ClickOnPhoto(e.Panel, 600, 665);
                Click((Control)Field(e.Panel, "ConfirmDrawnChanges_Button"));
                e.Pump();

                Assert.Equal(CrownModel.Drawn, e.Crown.CrownModel.Value);
                // the smoothed outline through the corners lies between the square and its circumcircle
                Assert.InRange(e.Crown.TotalCrownAreaInSquareMeters, 4, 2 * Math.PI);
                // The panel displays the same crown area that the content computed.
                Assert.Equal(e.Crown.TotalCrownAreaInSquareMeters, e.Panel.CrownAreaDisplayInSquareMeters);
                Assert.InRange(e.Crown.ManualOrDrawnTiltAngleInRadians.Value * 180 / Math.PI, 9, 11);
                Assert.True(e.Crown.CalculatedWindForce.IsValid);
                Assert.True(e.Tree.Layers[0].StaticalContent.Value.SafetyFactor.IsValid);
                // With one layer, the global factor is that layer's factor.
                Assert.Equal(e.Tree.Layers[0].StaticalContent.Value.SafetyFactor.Value, e.Panel.GlobalSafetyFactor);
            }, dialog: form =>
            {
                // Answers the reference-length dialog. Its private unit numeric takes the length
                // in SI units, here 2.0 m.
                var numeric = Field(form, "numeric");
                numeric.GetType().GetProperty("ValueInSI").SetValue(numeric, 2.0);
                form.DialogResult = DialogResult.OK;
            });
        }

        [Fact]
        public void TiltDrawnFromHighOnTheTrunkStraightensTheCrown()
        {
            // high on the trunk, the trunk base, along the ground; the crown's centre lies between
            var tilt = new TreeTiltAlgorithm();
            // The algorithm is driven directly, with no panel or UI thread. Each point is fed as a
            // mouse-down, and the out value is not checked.
            foreach (var pt in new[] { new System.Drawing.Point(400, 100), new System.Drawing.Point(400, 700), new System.Drawing.Point(600, 65) })
                tilt.HandleMouseDown(pt, out _);

            // Only checks that a transformation and the raw points exist, not their values.
            Assert.NotNull(tilt.GetStraighteningTransformation(new System.Drawing.PointF(400, 300)));
            Assert.NotNull(tilt.RawPoints);
        }

        [Fact]
        public void ManualTiltDirectionFromItsDialogReachesTheCrownContent()
        {
            OnUiThread(e =>
            {
                var combo = (ComboBox)Field(e.Panel, "TiltDirection_ComboBox");
                // The combo's index order matches the BasicOptions enum, so the cast selects the
                // Manual entry.
                combo.SelectedIndex = (int)Zennorio.Model.TreeTiltDirection.BasicOptions.Manual;
                // Setting SelectedIndex from code does not raise SelectionChangeCommitted, so the
                // protected method is invoked to act like a user's choice. The dialog opens within
                // this call.
                typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(combo, new object[] { EventArgs.Empty });

                // The expected value goes through the same ToOldDegrees and ConvertToRadians steps
                // as the dialog's 30. The test therefore checks only that the value reaches the
                // content, not the conversion's numbers.
                Assert.Equal(Zennorio.Model.TreeTiltDirection.ConvertToRadians(Zennorio.Model.TreeTiltDirection.ToOldDegrees(30)), e.Crown.TiltDirectionInRadians.Value, 6);
            }, dialog: form =>
            {
                ((ManualTiltDirectionForm)form).TiltDirectionInOldDegrees = Zennorio.Model.TreeTiltDirection.ToOldDegrees(30);
                form.DialogResult = DialogResult.OK;
            });
        }

        [Fact]
        public void CancelledManualTiltDirectionDialogKeepsTheChosenDirection()
        {
            OnUiThread(e =>
            {
                var combo = (ComboBox)Field(e.Panel, "TiltDirection_ComboBox");
                combo.SelectedIndex = (int)Zennorio.Model.TreeTiltDirection.BasicOptions.East;
                // East comes first, so the Manual dialog, cancelled by the timer since no callback
                // is given, has a previous choice to fall back to.
                combo.SelectedIndex = (int)Zennorio.Model.TreeTiltDirection.BasicOptions.Manual;
                typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(combo, new object[] { EventArgs.Empty });

                Assert.Equal((int)Zennorio.Model.TreeTiltDirection.BasicOptions.East, combo.SelectedIndex);
                // East's direction is expected to be the radians of 90 through the same
                // conversions.
                Assert.Equal(Zennorio.Model.TreeTiltDirection.ConvertToRadians(Zennorio.Model.TreeTiltDirection.ToOldDegrees(90)), e.Crown.TiltDirectionInRadians.Value, 6);
            });
        }
    }
}
