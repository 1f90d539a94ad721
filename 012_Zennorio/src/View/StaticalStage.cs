/*
 * Renders a flat, orthographic top-down view: a calibration grid on the bottom plane, a color map,
 * the layer outline with sensor nodes and labels, an optional polar stress graph with a direction
 * line, and a compass set. MaxRadius and SensorLabelPadding together set the grid size and the
 * overall scale, and Screen2Plane inverts that scale for screen points. Axis units are re-read
 * when the units service, unit group or measurement system changes. Nothing is drawn until the
 * map, standardizer, color scheme and plane coordinates are all set. StressStandardizer expresses
 * values as fractions of a yield strength.
 */
using System;
using System.Collections.Generic;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Model.Math;
using static Zennorio.Model.OuterExtSensorPositions;
using Zennorio.Model.Units;

namespace Zennorio.View
{
    internal class StaticalStage : Stage
    {
        protected CalibrationBoxRenderer cb_rnd;
        protected CalibrationBox.Line cb_simple_line;
        protected CalibrationBox.Line cb_labeled_line;
        protected LayerExteriorRenderer ext_rnd;
        private MapRenderer map_rnd;
        private PolarGraphRenderer stress_graph_rnd;
        private LineStyle direction_line = new LineStyle
        {
            Color = Color.Red,
            Width = DefaultDirectionLineWidth
        };

        private const float DefaultDirectionLineWidth = 1.0f;


        /// <summary>
        /// View scale, 1 / (MaxRadius × (1 + SensorLabelPadding) × 2.15); set to 1 when MaxRadius
        /// is 0.
        /// </summary>
        protected double scale;
        private double sens_label_padding;
        private IRasterFont unscaledSensorLabelFont;
        private IUnitsService units_srv;
        private IUnitMagnitudeGroup length_unit_grp;
        private IRasterFont unscaledCalibrationLabelFont;
        private double max_radius;
        private CompassStageSet compass_set;

        public StaticalStage()
        {
            Quality.Blending = true;
            Quality.LineSmooth = true;
            Quality.PointSmooth = true;
            Quality.PolygonSmooth = true;
            Quality.DepthTest = false;

            Camera.Projection = CameraProjection.Orthogonal;
            Camera.Position = new Vector3D(0, 0, 10);

            // create calibration box rnd
            SetupCalibrationBoxRnd();

            // setup exterior
            SetupExterior();

            // setup map
            SetupMap();

            // stress graph
            SetupStressGraph();

            // compass set
            compass_set = new CompassStageSet(this);
            compass_set.IsGrabberEnabled = false;
            compass_set.GrabberNormalColor = Color.FromRGBA(0.25f, 0.25f, 0.25f, 1.0f);

            // Order matters: MaxRadius is set while padding is still 0, giving scale 1/2.15 ≈
            // 0.465 and label offset 0. The padding then recomputes scale as 1/(1 × 1.1 × 2.15) ≈
            // 0.423 and sets the label offset to 0.1.
            MaxRadius = 1.0;
            SensorLabelPadding = 0.1;
            MouseRotationEnabled = false;
        }

        public IRasterFont SensorLabelFont
        {
            get { return unscaledSensorLabelFont; }
            set
            {
                unscaledSensorLabelFont = value;
                // The renderer gets the font from TryGetScaledRasterFont for the current text
                // scale; the unscaled font is kept so OnCustomTextScaleFactorChanged can rescale
                // from it.
                ext_rnd.SensorNames.Font = TryGetScaledRasterFont(unscaledSensorLabelFont);
            }
        }

        public double SensorLabelPadding
        {
            get { return sens_label_padding; }
            set
            {
                Ensure.IsNonNegative(value, nameof(value));

                if (sens_label_padding != value)
                {
                    sens_label_padding = value;
                    ext_rnd.SensorNames.ZOffset = max_radius * sens_label_padding;
                    // With MaxRadius 0 the scale is left as it is here; the MaxRadius setter sets
                    // it to 1 in that case.
                    if (max_radius != 0)
                    {
                        scale = 1 / (max_radius * (1 + sens_label_padding) * 2.15);
                    }
                }
            }
        }

        public IRasterFont CalibrationLabelFont
        {
            get { return unscaledCalibrationLabelFont; }
            set
            {
                if (CalibrationLabelFont != value)
                {
                    unscaledCalibrationLabelFont = value;
                    UpdateCalibrationLabelFont();
                }
            }
        }

        private void UpdateCalibrationLabelFont()
        {
            var scaledFont = TryGetScaledRasterFont(unscaledCalibrationLabelFont);
            cb_labeled_line.Font = scaledFont;
            // Grid line labels are switched off when no scaled font is available.
            cb_labeled_line.Labeled = scaledFont != null;
        }

        public IUnitMagnitudeGroup LengthUnitGroup
        {
            get { return length_unit_grp; }
            set
            {
                length_unit_grp = value;
                UpdateCalibration();
            }
        }

        public IUnitsService UnitsService
        {
            get { return units_srv; }
            set
            {
                // Unsubscribes from the previous service before swapping, so that service no
                // longer triggers calibration updates here.
                if (units_srv != null)
                {
                    units_srv.MeasurementSystemChanged -= MeasurementSystemChanged;
                }
                units_srv = value;
                if (units_srv != null)
                {
                    units_srv.MeasurementSystemChanged += MeasurementSystemChanged;
                }
                UpdateCalibration();
            }
        }

        private void MeasurementSystemChanged(object sender, EventArgs e)
        {
            UpdateCalibration();
        }

        public double MaxRadius
        {
            get { return max_radius; }
            set
            {
                Ensure.IsNonNegative(value, nameof(value));

                if (max_radius != value)
                {
                    max_radius = value;
                    if (value != 0)
                    {
                        // The grid box is 2.1 × MaxRadius per side. Example: MaxRadius 5 and
                        // padding 0.1 give a 10.5 box, label offset 0.5 and scale 1/(5 × 1.1 ×
                        // 2.15) ≈ 0.0846.
                        cb_rnd.CalibrationBox.BoxSize = new Vector3D(2.1 * max_radius, 2.1 * max_radius, 0);
                        scale = 1 / (max_radius * (1 + sens_label_padding) * 2.15);
                        ext_rnd.SensorNames.ZOffset = max_radius * sens_label_padding;
                    }
                    else
                    {
                        // Box size and label offset keep their previous values when the radius
                        // drops to 0.
                        scale = 1;
                    }
                }
            }
        }

        public Vector2D Map2PlaneScale { get; set; }

        /// <summary>
        /// Inverts the scale about the window center, dividing both axes by the window height so X
        /// and Y share one unit. Example: window 800×600, scale 0.5, point (500, 300) gives x =
        /// 100/600/0.5 ≈ 0.333, y = 0.
        /// </summary>
        public Vector2D Screen2Plane(double scr_x, double scr_y, Vector2D render_window_size)
        {
            var y = (scr_y - render_window_size.Y / 2) / render_window_size.Y / scale;
            var x = (scr_x - render_window_size.X / 2) / render_window_size.Y / scale;

            return new Vector2D(x, y);
        }

        public IList<LayoutValue<Vector2D>> PlaneCoordinates
        {
            get { return ext_rnd.PlaneCoordinates; }
            set { ext_rnd.PlaneCoordinates = value; }
        }

        public Zennorio.Model.Math.IMatrix Map
        {
            get { return map_rnd.Map; }
            set { map_rnd.Map = value; }
        }

        public IValueStandardizer ValueStandardizer
        {
            get { return map_rnd.ValueStandardizer; }
            set { map_rnd.ValueStandardizer = value; }
        }

        public ColorScheme ColorScheme
        {
            get { return map_rnd.ColorScheme; }
            set { map_rnd.ColorScheme = value; }
        }

        public bool StressGraphVisible { get; set; }

        public IList<KeyValuePair<double, double>> StressValues
        {
            get { return stress_graph_rnd.Values; }
            set { stress_graph_rnd.Values = value; }
        }

        public double MaxStressValue { get; set; }

        public double MaxStressDir { get; set; }

        public CompassStageSet CompassStageSet
        {
            get { return compass_set; }
        }

        protected override void OnCustomTextScaleFactorChanged()
        {
            // Reassigning the property runs its setter, which rescales the label font for the new
            // factor.
            SensorLabelFont = SensorLabelFont;
            UpdateCalibrationLabelFont();
            cb_rnd.OnCustomTextScaleFactorChanged(this);
            cb_simple_line.OnCustomTextScaleFactorChanged(this);
            cb_labeled_line.OnCustomTextScaleFactorChanged(this);
            ext_rnd.OnCustomTextScaleFactorChanged(this);
            stress_graph_rnd.OnCustomTextScaleFactorChanged(this);
            // Example: text scale factor 2 gives a direction line width of 2.
            direction_line.Width = DefaultDirectionLineWidth * (float)CurrentCustomTextScaleFactor;
        }

        public override bool IsReady()
        {
            // The stress graph values are not part of this check.
            return map_rnd.Map != null && map_rnd.ValueStandardizer != null && map_rnd.ColorScheme != null && ext_rnd.PlaneCoordinates != null;
        }

        private void SetupCalibrationBoxRnd()
        {
            cb_rnd = new CalibrationBoxRenderer();
            cb_rnd.CalibrationBox = new CalibrationBox();
            cb_rnd.CalibrationBox.HidePlanes(BoxPlanes.All);
            cb_rnd.CalibrationBox.ShowPlanes(BoxPlanes.Bottom);
            cb_rnd.CalibrationBox.GetPlane(BoxPlanes.Left).Padding = new Sizer(SizerMode.Relative, 0.10);
            cb_rnd.CalibrationBox.GetPlane(BoxPlanes.Right).Padding = new Sizer(SizerMode.Relative, 0.05);
            cb_rnd.CalibrationBox.GetPlane(BoxPlanes.Back).Padding = new Sizer(SizerMode.Relative, 0.025);
            cb_rnd.CalibrationBox.GetPlane(BoxPlanes.Front).Padding = new Sizer(SizerMode.Relative, 0.05);

            cb_simple_line = new CalibrationBox.Line(2, 1.0f, Color.FromRGBA(0.7f, 0.7f, 0.7f, 1.0f));

            cb_labeled_line = new CalibrationBox.Line(10, 1.0f, Color.Black);
            cb_labeled_line.LabelColor = Color.Black;

            // Both axes share the same two line objects, so changing cb_labeled_line's font or
            // labeling affects X and Y together.
            var x = cb_rnd.CalibrationBox.GetAxis(Dim.X);
            x.Name = "X";
            x.Unit = "cm";
            x.Lines.Add(cb_simple_line);
            x.Lines.Add(cb_labeled_line);

            var y = cb_rnd.CalibrationBox.GetAxis(Dim.Y);
            y.Name = "Y";
            y.Unit = "cm";
            y.Lines.Add(cb_simple_line);
            y.Lines.Add(cb_labeled_line);

            // Neither units service nor unit group is set yet during construction, so the "cm"
            // defaults stay until both are assigned.
            UpdateCalibration();
        }

        private void UpdateCalibration()
        {
            if (units_srv != null && length_unit_grp != null)
            {
                cb_rnd.CalibrationBox.GetAxis(Dim.X).Unit = units_srv.GetSymbol(length_unit_grp);
                cb_rnd.CalibrationBox.GetAxis(Dim.Y).Unit = units_srv.GetSymbol(length_unit_grp);

                // One display unit converted to SI metres, times 100, matching the default "cm"
                // axes; a conversion result of 0.01 gives a unit scale of 1.
                var unit_scale = length_unit_grp.ConvertToSI(units_srv.MeasurementSystem, 1.0) * 100;
                cb_rnd.CalibrationBox.GetAxis(Dim.X).UnitScale = unit_scale;
                cb_rnd.CalibrationBox.GetAxis(Dim.Y).UnitScale = unit_scale;
            }
        }

        private void SetupExterior()
        {
            ext_rnd = new LayerExteriorRenderer();
            ext_rnd.CentroidVisible = false;
            ext_rnd.EdgesVisible = true;
            ext_rnd.EdgeStyle = new LineStyle { Color = Color.Black, Width = 2f };
            ext_rnd.SpokesVisible = false;
            ext_rnd.NodesVisible = true;
            ext_rnd.DefaultNodeStyle = new NodeStyle { Color = Color.Black, UnscaledSize = 7.5f };
            ext_rnd.SensorNames.AlwaysVisible = true;
        }

        private void SetupMap()
        {
            map_rnd = new MapRenderer();
            map_rnd.FlatMode = true;
            map_rnd.Transparency = Transparency.ColorSchemaDefined;
        }

        private void SetupStressGraph()
        {
            stress_graph_rnd = new PolarGraphRenderer();
            stress_graph_rnd.AreaFilled = false;
            stress_graph_rnd.ContureVisible = true;
            stress_graph_rnd.ContureStyle = new LineStyle { Color = Color.Red, Width = 3f };
        }

        protected override void RenderActualContent()
        {
            if (this.IsReady())
            {
                // The grid box is drawn from its corner, so the origin is shifted by half the box
                // to center it, then shifted back so later content is drawn about the center.
                Transformation.Scale(scale);
                Transformation.Translate(cb_rnd.CalibrationBox.BoxSize.X / -2.0, cb_rnd.CalibrationBox.BoxSize.Y / -2.0, 0);
                cb_rnd.Render();

                Transformation.Translate(cb_rnd.CalibrationBox.BoxSize.X / 2.0, cb_rnd.CalibrationBox.BoxSize.Y / 2.0, 0.0);
                // Store and Restore bracket the map's own scaling and offset so the outline, graph
                // and compass are not affected by them.
                Transformation.Store();
                Transformation.Scale(Map2PlaneScale.X, Map2PlaneScale.Y, 1.0);
                // Offsets the map by half its column and row counts so its cells sit around the
                // origin before the Map2PlaneScale scaling applies.
                Transformation.Translate(map_rnd.Map.ColumnCount / -2, map_rnd.Map.RowCount / -2, 0);
                map_rnd.Render();
                Transformation.Restore();

                ext_rnd.Render();

                // Scales stress values so MaxStressValue reaches MaxRadius; e.g. MaxRadius 5 and
                // MaxStressValue 20 give 0.25. It is not restored, so the compass set is drawn
                // under it too.
                Transformation.Scale(MaxRadius / MaxStressValue);
                if (StressGraphVisible)
                {
                    stress_graph_rnd.Render();
                    // render direction line
                    direction_line.Apply();
                    // Runs from the origin to MaxStressValue turned by MaxStressDir, so after the
                    // scaling the line ends at MaxRadius.
                    Draw.Line(Vector2D.Null, new Vector2D(MaxStressValue, 0).Rotate(MaxStressDir));
                }

                compass_set.Render();
            }
        }
    }

    /// <summary>
    /// Maps a value to a fraction of the yield strength, e.g. 150 with YieldStrength 300 gives 0.5.
    /// </summary>
    public class StressStandardizer : IValueStandardizer
    {
        public double YieldStrength { get; set; }

        public double Standardize(double value)
        {
            return value / YieldStrength;
        }
    }
}
