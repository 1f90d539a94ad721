/*
 * Tests for the view layer: color schemes, camera angles, stage text scaling, sizers, sensor label
 * slots, the flat layer screen mapping, raster fonts, multilayer cuts and timer-panel rendering.
 * Each test builds its own objects, and the file-based tests write into fresh temporary
 * directories from NewTempDir. The font test reuses FontRegistry.Instance when one exists. The
 * font and panel tests also depend on TrueType files under /usr/share/fonts and on a WinForms form
 * that can be shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using Zennorio.Model.Math;
using Zennorio.View;
using Zennorio.View.Gui;
using Zennorio.View.PlatformBinding;
using static Zennorio.Model.OuterExtSensorPositions;
using Label = Zennorio.View.Label;
using Rectangle = System.Drawing.Rectangle;

namespace Zennorio.Tests
{
    public class ViewTests
    {
        // A minimal .colorscheme file: a UTF-16 XML setting object with a name and an array of points.
        const string SchemeXml =
            "<?xml version=\"1.0\" encoding=\"utf-16\"?>\n" +
            "<o>\n" +
            "  <Name t=\"s\" v=\"Test\" />\n" +
            "  <Points t=\"o\">\n" +
            "    <o><RelPos t=\"d\" v=\"1\" /><Color t=\"s\" v=\"0000FFFF\" /></o>\n" +
            "    <o><RelPos t=\"d\" v=\"0\" /><Color t=\"s\" v=\"FF0000FF\" /></o>\n" +
            "  </Points>\n" +
            "</o>\n";

        /// <summary>
        /// Path.GetRandomFileName gives each call its own directory, so tests never see each
        /// other's files.
        /// </summary>
        static string NewTempDir()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "view_" + Path.GetRandomFileName())).FullName;
        }

        [Fact]
        public void ColorSchemesLoadFromDirectoryAndInterpolate()
        {
            var dir = NewTempDir();
            // Encoding.Unicode writes UTF-16, which matches the encoding named in the XML
            // declaration.
            File.WriteAllText(Path.Combine(dir, "test.colorscheme"), SchemeXml, Encoding.Unicode);
            // A file outside the *.colorscheme pattern, so the single name below shows the filter
            // skipped it.
            File.WriteAllText(Path.Combine(dir, "other.txt"), "not a scheme");

            var list = new SimpleColorSchemeList();
            list.AddColorSchemesFormDir(dir, "*.colorscheme");

            Assert.Equal(new[] { "Test" }, list.Names);
            var scheme = list.Schemes[0];
            // Points come back sorted although the file lists them high to low.
            Assert.Equal(new[] { 0.0, 1.0 }, scheme.Points.Select(p => p.RelativePosition));
            // Going by these asserts, the point at 0 carries full red and the point at 1 full
            // blue, so a quarter of the way gives R 0.75 and B 0.25.
            var mid = scheme.Evaluate(0.25);
            Assert.Equal(0.75f, mid.R, 3);
            Assert.Equal(0.25f, mid.B, 3);
            // Positions outside 0..1 take the nearest end point: -3 yields the position-0 color
            // and 7 the position-1 color.
            Assert.Equal(1f, scheme.Evaluate(-3).R, 3);
            Assert.Equal(1f, scheme.Evaluate(7).B, 3);
        }

        [Fact]
        public void ColorSchemeWithTakenNameIsRejected()
        {
            var list = new SimpleColorSchemeList();
            int changes = 0;
            list.ListChanged += (s, e) => changes++;
            // AddPoint returns the scheme, so it can be passed straight to AddColorScheme.
            list.AddColorScheme(new ColorScheme("A").AddPoint(Zennorio.View.Color.Red, 0));

            Assert.ThrowsAny<Exception>(() => list.AddColorScheme(new ColorScheme("A")));
            Assert.Single(list.Schemes);
            // The rejected add neither fires ListChanged nor changes the list, so only the first
            // add is counted.
            Assert.Equal(1, changes);
        }

        [Fact]
        public void CameraClampsPitchWrapsTurnsAndNeedsFarPlaneBeyondNear()
        {
            var camera = new Camera();
            // Pitch beyond 90 is clamped to 90, while Y and Z wrap by 360: 190 becomes -170 and
            // -200 becomes 160.
            camera.RotationX.AsDouble = 120;
            camera.RotationY.AsDouble = 190;
            camera.RotationZ.AsDouble = -200;

            Assert.Equal(90, camera.RotationX.AsDouble);
            Assert.Equal(-170, camera.RotationY.AsDouble);
            Assert.Equal(160, camera.RotationZ.AsDouble);
            // A view distance of 1.0 is refused with ArgumentOutOfRangeException instead of being
            // stored.
            Assert.Throws<ArgumentOutOfRangeException>(() => camera.ViewDistance = 1.0);
        }

        [Fact]
        public void StageScalesTextByShorterWindowSideAndBoundsRotation()
        {
            var stage = new EmptyStage();
            // Without a render window the factor is 1.
            Assert.Equal(1f, stage.CurrentCustomTextScaleFactor);

            stage.RenderWindow = new NullRenderTarget().GetWindow(new Rectangle(0, 0, 1728, 1200));
            // Landscape 1728 x 1200: the shorter side 1200 over 864 gives about 1.3889.
            Assert.Equal(1200f / 864f, stage.CurrentCustomTextScaleFactor, 4);
            // 12 x 1.3889 = 16.67, which comes back as 17.
            Assert.Equal(17, stage.GetScaledTextHeight(12));

            // Portrait windows compare their width with 1152.
            stage.RenderWindow = new NullRenderTarget().GetWindow(new Rectangle(0, 0, 1000, 1800));
            // 1000 over 1152 is about 0.868, yet the asserted factor is 1.
            Assert.Equal(1f, stage.CurrentCustomTextScaleFactor);

            // Vertical 30 ends as 0, and horizontal 270 wraps to -90.
            stage.VerticalRotation = 30;
            stage.HorizontalRotation = 270;
            Assert.Equal(0, stage.VerticalRotation);
            Assert.Equal(-90, stage.HorizontalRotation);
        }

        [Fact]
        public void SizerModesFollowTextScale()
        {
            var stage = new EmptyStage();
            // A square 1728 window gives 1728 / 864 = 2 by the landscape rule above.
            stage.RenderWindow = new NullRenderTarget().GetWindow(new Rectangle(0, 0, 1728, 1728));
            var fix = new Sizer(SizerMode.FixSize, 10);
            var relative = new Sizer(SizerMode.Relative, 0.1);

            // FixSize ignores the 500 passed in, while Relative gives 0.1 x 500 = 50.
            Assert.Equal(10, fix.Calculate(500));
            Assert.Equal(50, relative.Calculate(500), 9);

            fix.OnCustomTextScaleFactorChanged(stage);
            // After the stage notification the fixed size becomes 10 / 2^0.15, about 9.01.
            Assert.Equal(10 / Math.Pow(2, 0.15), fix.Calculate(500), 9);
            fix.UnscaledValue = 4;
            // Setting UnscaledValue afterwards returns 4 unchanged, so the earlier scaling no
            // longer applies.
            Assert.Equal(4, fix.Calculate(500));
        }

        [Fact]
        public void SensorNamesGetOneLabelSlotPerSensor()
        {
            var helper = new SensorNamesHelper();
            // Slots is read through the IDecorable view of the helper.
            IDecorable decorable = helper;
            helper.ZOffset = 2;
            helper.SensorCoordinates = new List<LayoutValue<Vector2D>>
            {
                new LayoutValue<Vector2D>(RawDataKind.RegularSensor, 0, "1", new Vector2D(3, 4), -1, -1),
                new LayoutValue<Vector2D>(RawDataKind.RegularSensor, 1, "2", new Vector2D(0, -2), -1, -1),
            };

            Assert.Equal(2, decorable.Slots.Count);
            var slot = decorable.Slots[0];
            Assert.Equal(3, slot.Position.X);
            // The normal is the sensor vector scaled to length 1: (3, 4) / 5 gives Y 0.8.
            Assert.Equal(0.8, slot.Normal.Y, 9);
            // The ZOffset set beforehand shows up as the Z offset of each label decoration.
            Assert.Equal(2, slot.Decorations[0].Offset.Z);
            // Each slot's label text is the sensor's name, in list order.
            Assert.Equal("2", ((Label)decorable.Slots[1].Decorations[0].Renderer).Text);

            // Assigning a new list rebuilds the slots from it, and null leaves none.
            helper.SensorCoordinates = new List<LayoutValue<Vector2D>> { new LayoutValue<Vector2D>(RawDataKind.RegularSensor, 0, "A", new Vector2D(1, 0), -1, -1) };
            Assert.Single(decorable.Slots);
            helper.SensorCoordinates = null;
            Assert.Empty(decorable.Slots);
            Assert.Throws<ArgumentOutOfRangeException>(() => helper.ZOffset = -1);
        }

        [Fact]
        public void FlatLayerStageFitsTheSensorLabelPaddingIntoTheWindow()
        {
            // The padding the velocity views set; the window's right edge then lies at the ring of
            // radius 1 plus its label padding, times half of 2.15.
            var stage = new LayerVelocityGraphStage { SensorLabelPadding = 0.08 };
            // With a 1000 x 1000 window, x 1000 is the right edge and y 500 the middle row.
            Assert.Equal(1.08 * 2.15 / 2, stage.Screen2Plane(1000, 500, new Vector2D(1000, 1000)).X, 9);
        }

        [Fact]
        public void RasterFontIsBuiltWithFreeTypeFromRegisteredFontFile()
        {
            // libgdiplus, which .ci/run installs, brings fontconfig and with it a TrueType font
            // (fonts-dejavu-core by default); any of them will do.
            var font = Directory.GetFiles("/usr/share/fonts", "*.ttf", SearchOption.AllDirectories).First();
            var dir = NewTempDir();
            // Only this one font sits in the registered directory, so FontFamilies.First() is its
            // family.
            File.Copy(font, Path.Combine(dir, "font.ttf"));

            // The singleton is reused when it exists; otherwise a new registry is created with
            // false.
            var registry = FontRegistry.Instance ?? new FontRegistry(false);
            registry.RegisterFontDirectory(dir);
            var family = registry.FontFamilies.First();
            // ' ' to '~' spans the printable ASCII characters.
            var spec = new FontSpecification(new CharacterSet().Add(' ', '~'), family, 12);

            // NullRasterFont.Instance is the fallback, so the type check below shows that building
            // the font did not fail.
            var raster = registry.TryGetRasterFont(spec, NullRasterFont.Instance);

            Assert.IsType<MonoBitmapFont>(raster);
            var narrow = raster.TextBoundingBox("i");
            var wide = raster.TextBoundingBox("WWW");
            Assert.True(narrow.Width > 0 && wide.Width > 2 * narrow.Width);
            Assert.True(wide.Height >= 8);
        }

        [Fact]
        public void MultilayerCutThresholdCountsTheFirstSampledVelocity()
        {
            // A 20 x 20 layer cut along y = 0 from x = 10 to x = -10; the map cell at x = 10 is the
            // slowest, all others are 3000.
            var map = new GeneralMatrix(21, 21);
            // The index c = 20 gets the low velocity, and every other cell gets 3000.
            for (int c = 0; c < 21; c++)
                for (int r = 0; r < 21; r++)
                    map[c, r] = c == 20 ? 1000 : 3000;
            // The translation by (10, 10) maps world -10..10 onto map indices 0..20, so world x =
            // 10 lands on c = 20.
            var world2map = GeneralMatrix.Identity(3, 3);
            world2map[0, 2] = 10;
            world2map[1, 2] = 10;
            var layer = new MultilayerStage.LayerData(new MultilayerStage())
            {
                Plane = new Zennorio.Model.Plane(new Vector3D(0, 0, 0), new Vector3D(0, 0, 1), 0),
                PlaneCoordinates = new[] { new Vector2D(-10, -10), new Vector2D(10, -10), new Vector2D(10, 10), new Vector2D(-10, 10) }
                    .Select((v, i) => new LayoutValue<Vector2D>(RawDataKind.RegularSensor, i, (i + 1).ToString(), v, -1, -1)).ToList(),
                VelocityMap = map,
                World2Map = world2map,
                VelocityStandardizer = new Zennorio.Model.VelocityStandardizer(500, 5000),
            };

            // The plane y = 0 crosses the square's edges at x = -10 and x = 10, giving two
            // intersection points.
            layer.UpdateIntersection(new Zennorio.Model.Plane(new Vector3D(0, 0, 0), new Vector3D(0, 1, 0), 0));
            Assert.Equal(2, layer.IntersectionPointCount);
            layer.UpdateInterpolation(10);

            // The threshold lies halfway between 1000 and 3000, so no cell after the start is below
            // it and the first section shrinks to the start point.
            Assert.Single(layer.InterpolationSections[0]);
        }

        [Fact]
        public void StageRendersInTimerPanelWithStandIns()
        {
            // A real form is shown, so this test needs a windowing environment.
            using (var form = new System.Windows.Forms.Form { Size = new Size(300, 200) })
            using (var panel = new StageTimerRenderPanel { Dock = System.Windows.Forms.DockStyle.Fill })
            {
                form.Controls.Add(panel);
                form.Show();
                var stage = new EmptyStage();
                // Assigning Stage gives the stage the panel's RenderWindow, as the Same assert
                // checks.
                panel.Stage = stage;

                Assert.IsType<ControlRenderTarget>(panel.RenderTarget);
                Assert.Same(panel.RenderWindow, stage.RenderWindow);
                // The window is activated before Render, then Flush and CopyBuffer copy the result
                // into a 10 x 10 bitmap at the origin.
                panel.RenderWindow.Activate(true);
                stage.Render();
                panel.RenderTarget.Flush();
                using (var bmp = new Bitmap(10, 10))
                    panel.RenderTarget.CopyBuffer(Point.Empty, bmp);
                // The window is still active after rendering and copying.
                Assert.True(panel.RenderWindow.IsActive);
                form.Close();
            }
        }
    }
}
