/*
 * Sets up the shared ground for flat top-down layer stages: an orthographic stage without depth
 * testing, a calibration box showing only its bottom plane, and an exterior renderer drawing black
 * sensor nodes with always-visible names. MaxRadius and SensorLabelPadding together set the
 * protected scale, which maps plane units to view units normalized by window height; they also set
 * the box size and the sensor label offset. The units service and length unit group set the
 * calibration axis symbols and unit scale, refreshed whenever either is assigned or the
 * measurement system changes. Unscaled fonts are kept so text-scale changes can reapply scaling,
 * and an optional ColorSchemeBar is drawn after the base render.
 */
using System;
using System.Drawing;

using Zennorio.Model;
using Zennorio.Model.Math;
using Zennorio.Model.Units;
using Zennorio.View;
using Zennorio.ArborSonic3D.Utils.Validation;


namespace Zennorio.View
{
    internal abstract class LayerFlatStageBase : Stage
    {
        public LayerFlatStageBase()
        {
            this.Quality.DepthTest = false;

            this.Quality.LineSmooth = true;
            this.Quality.PointSmooth = true;
            this.Quality.PolygonSmooth = false;


            this.Camera.Projection = CameraProjection.Orthogonal;
            this.Camera.Position = new Vector3D(0, 0, 10);

            // Both renderers must exist before MaxRadius and SensorLabelPadding are assigned
            // below, because those setters write to cb_rnd and ext_rnd.
            this.SetupCalibrationBoxRnd();
            this.SetupExterior();

            // MaxRadius runs while padding is still 0, giving scale 1/2.15 ≈ 0.465 and ZOffset 0.
            // The padding setter then recomputes scale as 1/(1·1.1·2.15) ≈ 0.423 and sets ZOffset
            // to 0.1.
            this.MaxRadius = 1.0; // default value
            this.SensorLabelPadding = 0.1; // default value

            this.MouseRotationEnabled = false;
        }

        public IRasterFont SensorLabelFont
        {
            get { return this.unscaledSensorLabelFont; }
            set
            {
                this.unscaledSensorLabelFont = value;
                // The font is scaled for this stage's current text scale, while the unscaled
                // original is kept for later rescaling.
                ext_rnd.SensorNames.Font = this.TryGetScaledRasterFont(this.unscaledSensorLabelFont);
            }
        }

        public double SensorLabelPadding
        {
            get { return this.sens_label_padding; }
            set
            {
                if (sens_label_padding != value)
                {
                    this.sens_label_padding = value;
                    ext_rnd.SensorNames.ZOffset = this.max_radius * this.sens_label_padding;
                    if (this.max_radius != 0)
                    {
                        // At radius 0 the scale is left unchanged rather than dividing by zero;
                        // ZOffset above is updated anyway and becomes 0.
                        this.scale = 1 / (this.max_radius * (1 + this.sens_label_padding) * 2.15);
                    }
                }
            }
        }

        public IRasterFont CalibrationLabelFont
        {
            get
            {
                return this.unscaledCalibrationLabelFont;
            }

            set
            {
                // The comparison is against the stored unscaled font, so assigning the same font
                // skips rescaling.
                if (this.CalibrationLabelFont != value)
                {
                    this.unscaledCalibrationLabelFont = value;
                    this.UpdateCalibrationLabelFont();
                }
            }
        }
        private void UpdateCalibrationLabelFont()
        {
            var scaled_font = this.TryGetScaledRasterFont(this.unscaledCalibrationLabelFont);

            this.cb_labeled_line.Font = scaled_font;
            // Labeled lines show labels only when a scaled font is available.
            this.cb_labeled_line.Labeled = scaled_font != null;
        }

        public IUnitMagnitudeGroup LengthUnitGroup
        {
            get { return this.length_unit_grp; }
            set
            {
                this.length_unit_grp = value;
                this.UpdateCalibration();
            }
        }
        public IUnitsService UnitsService
        {
            get { return this.units_srv; }
            set
            {
                // Unsubscribing from the old service stops its measurement-system changes from
                // reaching this stage.
                if (this.units_srv != null)
                    this.units_srv.MeasurementSystemChanged -= this.MeasurementSystemChanged;

                this.units_srv = value;

                if (this.units_srv != null)
                    this.units_srv.MeasurementSystemChanged += this.MeasurementSystemChanged;

                this.UpdateCalibration();
            }
        }
        protected virtual void MeasurementSystemChanged(object sender, EventArgs e)
        {
            this.UpdateCalibration();
        }

        public double MaxRadius
        {
            get { return this.max_radius; }
            set
            {
                // Negative radii are rejected before the equality check.
                Ensure.IsNonNegative(value, nameof(value));
                if (this.max_radius != value)
                {
                    this.max_radius = value;
                    if (value != 0)
                    {
                        // The box spans 2.1 radii per side, slightly more than the diameter; at
                        // radius 0 the box size is kept and the scale resets to 1.0.
                        this.cb_rnd.CalibrationBox.BoxSize = new Vector3D(2.1 * this.max_radius, 2.1 * this.max_radius, 0);
                        // The scale also depends on SensorLabelPadding, whose setter recomputes it.
                        this.scale = 1 / (this.max_radius * (1 + this.sens_label_padding) * 2.15);
                        this.ext_rnd.SensorNames.ZOffset = this.max_radius * this.sens_label_padding;
                    }
                    else
                    {
                        this.scale = 1.0;
                    }
                }
            }
        }
        public Vector2D Screen2Plane(double scr_x, double scr_y, Vector2D render_window_size)
        {
            // Both axes are divided by the window height and then by scale. Screen y is not
            // flipped, so points below the center give positive plane y. Example: in an 800x600
            // window with scale ≈ 0.423, the point (500, 150) maps to about (0.394, -0.591).
            double plane_y = (scr_y - render_window_size.Y / 2) / render_window_size.Y / this.scale;
            double plane_x = (scr_x - render_window_size.X / 2) / render_window_size.Y / this.scale;

            return new Vector2D(plane_x, plane_y);
        }

        public ColorSchemeBar ColorSchemeStageRenderer { get; set; }

        protected override void OnCustomTextScaleFactorChanged()
        {
            // Assigning the property to itself reruns its setter, which rescales from the unscaled
            // font.
            this.SensorLabelFont = this.SensorLabelFont; // update the font itself
            this.UpdateCalibrationLabelFont();

            if (this.ColorSchemeStageRenderer != null)
                this.ColorSchemeStageRenderer.OnCustomTextScaleFactorChanged(this);

            this.cb_rnd.OnCustomTextScaleFactorChanged(this);

            this.cb_simple_line.OnCustomTextScaleFactorChanged(this);
            this.cb_labeled_line.OnCustomTextScaleFactorChanged(this);

            this.ext_rnd.OnCustomTextScaleFactorChanged(this);
        }

        void SetupCalibrationBoxRnd()
        {
            this.cb_rnd = new CalibrationBoxRenderer();
            this.cb_rnd.CalibrationBox = new CalibrationBox();
            // All planes are hidden first, so only the bottom plane is shown regardless of the box
            // defaults.
            this.cb_rnd.CalibrationBox.HidePlanes(BoxPlanes.All);
            this.cb_rnd.CalibrationBox.ShowPlanes(BoxPlanes.Bottom);
            this.cb_rnd.CalibrationBox.GetPlane(BoxPlanes.Left).Padding = new Sizer(SizerMode.Relative, 0.1);
            this.cb_rnd.CalibrationBox.GetPlane(BoxPlanes.Right).Padding = new Sizer(SizerMode.Relative, 0.05);
            this.cb_rnd.CalibrationBox.GetPlane(BoxPlanes.Back).Padding = new Sizer(SizerMode.Relative, 0.025);
            this.cb_rnd.CalibrationBox.GetPlane(BoxPlanes.Front).Padding = new Sizer(SizerMode.Relative, 0.05);

            // simple lines are the light gray lines in calibration box
            this.cb_simple_line = new CalibrationBox.Line(1.0, 1.0f, Color.FromRGBA(0.7f, 0.7f, 0.7f, 1.0f));
            // labeled lines are the black lines of calibration box
            this.cb_labeled_line = new CalibrationBox.Line(10.0, 1.0f, Color.Black);
            this.cb_labeled_line.LabelColor = Color.Black;

            CalibrationBox.Axis x_axis = this.cb_rnd.CalibrationBox.GetAxis(Dim.X);
            x_axis.Name = "X";
            // "cm" stays in place until UpdateCalibration has both a units service and a unit
            // group.
            x_axis.Unit = "cm";
            x_axis.Lines.Add(this.cb_simple_line);
            x_axis.Lines.Add(this.cb_labeled_line);

            CalibrationBox.Axis y_axis = this.cb_rnd.CalibrationBox.GetAxis(Dim.Y);
            y_axis.Name = "Y";
            y_axis.Unit = "cm";
            y_axis.Lines.Add(this.cb_simple_line);
            y_axis.Lines.Add(this.cb_labeled_line);

            this.UpdateCalibration();
        }


        void UpdateCalibration()
        {
            // Until both are set, the axes keep their previous unit symbol and scale.
            if ((this.units_srv != null) && (this.length_unit_grp != null))
            {
                this.cb_rnd.CalibrationBox.GetAxis(Dim.X).Unit = this.units_srv.GetSymbol(this.length_unit_grp);
                this.cb_rnd.CalibrationBox.GetAxis(Dim.Y).Unit = this.units_srv.GetSymbol(this.length_unit_grp);

                // The box works in centimeters, so UnitScale is centimeters per displayed unit; a
                // unit equal to 0.0254 m in SI would give 2.54.
                double magnitude_si_value = this.length_unit_grp.ConvertToSI(this.units_srv.MeasurementSystem, 1.0);
                double magnitude_cm_value = magnitude_si_value * 100.0;

                this.cb_rnd.CalibrationBox.GetAxis(Dim.X).UnitScale = magnitude_cm_value;
                this.cb_rnd.CalibrationBox.GetAxis(Dim.Y).UnitScale = magnitude_cm_value;
            }
        }

        void SetupExterior()
        {
            this.ext_rnd = new LayerExteriorRenderer();
            this.ext_rnd.CentroidVisible = false;
            this.ext_rnd.EdgesVisible = false;
            this.ext_rnd.SpokesVisible = false;
            this.ext_rnd.NodesVisible = true;
            this.ext_rnd.DefaultNodeStyle = new NodeStyle()
            {
                Color = Color.Black,
                UnscaledSize = 7.5f,
            };
            // This initial offset is replaced when the constructor assigns MaxRadius and
            // SensorLabelPadding.
            this.ext_rnd.SensorNames.ZOffset = 1.0;
            this.ext_rnd.SensorNames.AlwaysVisible = true;
        }

        public override void Render()
        {
            // The bar is rendered after the stage content, so it is drawn over it.
            base.Render();

            if (this.ColorSchemeStageRenderer != null)
                this.ColorSchemeStageRenderer.Render();
        }

        double sens_label_padding;
        IRasterFont unscaledSensorLabelFont;
        IUnitsService units_srv;
        IUnitMagnitudeGroup length_unit_grp;
        IRasterFont unscaledCalibrationLabelFont;
        double max_radius;
        protected CalibrationBoxRenderer cb_rnd;
        protected CalibrationBox.Line cb_simple_line;
        protected CalibrationBox.Line cb_labeled_line;
        protected LayerExteriorRenderer ext_rnd;
        /// <summary>
        /// Multiplier from plane units to height-normalized view units, read by subclasses and
        /// Screen2Plane.
        /// </summary>
        protected double scale;
    }
}
