using System;
using Zennorio.Model.Math;
using static Zennorio.Model.OuterExtSensorPositions;
using Zennorio.Model.Units;

namespace Zennorio.View {
    /// <summary>This stage shows the velocity map of a layer as a 3D surface.</summary>
    internal class LayerVelocity3DMapStage : Stage {
        /// \cond INTERNAL: Attributes or base classes
        //<summary>The vertical scale of the 3D graph's unit length.</summary>
        // Z axis unit: 0.01m/s<=1.0
        public const double Vertical3DMapVelocityScale = 0.01;

        /// <summary>The scaled max radius from outer sensors to center.</summary>
        double max_radius;

        /// <summary>The vertical offset of sensor names on the layer.</summary>
        double sens_label_padding;

        /// <summary>The unscaled bitmap font to use when rendering the sensor labels.</summary>
        IRasterFont unscaledSensorLabelFont;

        /// <summary>The unit service.</summary>
        IUnitsService units_srv;

        /// <summary>The length unit group.</summary>
        IUnitMagnitudeGroup length_unit_grp;

        /// <summary>The unscaled calibration label font.</summary>
        IRasterFont unscaledCalibrationLabelFont;

        /// <summary>The compass set.</summary>
        CompassStageSet compass_set;

        /// <summary>The calibration box renderer.</summary>
        CalibrationBoxRenderer cb_rnd;

        /// <summary>The axes' plane padding sizer.</summary>
        Sizer cb_plane_padding;

        /// <summary>The calibration lines.</summary>
        CalibrationBox.Line cb_dist_line;

        /// <summary>The calibration labeled lines.</summary>
        CalibrationBox.Line cb_dist_labeled_line;

        /// <summary>The veolcity line.</summary>
        CalibrationBox.Line cb_velo_line;

        /// <summary>The velocity labeled line.</summary>
        CalibrationBox.Line cb_velo_labeled_line;

        /// <summary>The exterior renderer.</summary>
        protected LayerExteriorRenderer ext_rnd;

        /// <summary>The map renderer.</summary>
        MapRenderer map_rnd;

        /// <summary>The minimum velocity in the 2D matrix.</summary>
        double min_velo;

        /// <summary>The maximum velocity in the 2D matrix.</summary>
        double max_velo;

        /// <summary>The scale of the map.</summary>
        double scale;
        /// \endcond

        /// <summary>Creates a new 3D map stage.</summary>
        public LayerVelocity3DMapStage () {
            // The stage quality is increased higher than Settings as we have polygons and text at the same time
            Quality.PolygonSmooth   = false;
            Quality.LineSmooth      = true;
            Quality.PointSmooth     = true;

            // Camera
            Camera.Projection    = CameraProjection.Perspective;
            Camera.Position      =  new Vector3D(0, 0, 5.5);

            // Calibration box
            this.SetupCalibrationBoxRnd();
            // The exterior and map renderers must exist before the property setters that forward
            // to them are used.
            this.SetupExterior();
            this.SetupMapRnd();

            // Runs after SetupExterior because the setter writes to ext_rnd.SensorNames.
            this.SensorLabelPadding = 0.1;

            this.MouseRotationEnabled = true;
            compass_set = new CompassStageSet( this );
            compass_set.IsGrabberEnabled           = false;
            compass_set.GrabberNormalColor         = Color.FromRGBA(0.25f, 0.25f, 0.25f, 1);
        }

        /// <summary>Gets or sets the coordinates of the sensors in the x-y plane.</summary>
        /// <value>The x-y coordinates.</value>
        public System.Collections.Generic.IList<LayoutValue<Vector2D>> PlaneCoordinates {
            get { return this.ext_rnd.PlaneCoordinates; }
            set { this.ext_rnd.PlaneCoordinates = value; }
        }

        /// <summary>Gets or sets the scale to transform the maded to the plane.</summary>
        /// <value>The map to plane scale.</value>
        public Vector2D Map2PlaneScale { get; set; }

        /// <summary>Gets or sets the velocity matrix to be rendered to a 3D map.</summary>
        /// <value>The velocity matrix.</value>
        public IMatrix VelocityMap {
            get { return this.map_rnd.Map; }

            set {
                this.map_rnd.Map = value;
                if (value != null) {
                    // Starts at MaxValue and skips zero entries, so the box floor is the lowest
                    // nonzero velocity. For example, entries 0, 800 and 1200 give min 800 and max
                    // 1200.
                    this.min_velo = double.MaxValue;
                    value.Foreach(
                        (i, j, e) => {
                            if ((e != 0) && (e < this.min_velo)) {
                                this.min_velo = e;
                            }
                        }
                    );
                    // Zero entries do not affect the maximum while other entries are positive, so
                    // the skip above is not repeated here.
                    this.max_velo = value.Max();
                    // The box height and the Z labels depend on both bounds, so they are
                    // recomputed whenever a non-null map arrives.
                    this.UpdateBoxSize();
                }
            }
        }

        /// <summary>Gets or sets the velocity boundaries.</summary>
        /// <value>The velocity boundaries.</value>
        public IValueStandardizer VelocityBoundaries {
            get { return this.map_rnd.ValueStandardizer; }
            set { this.map_rnd.ValueStandardizer = value; }
        }

        /// <summary>Gets or sets the max radius of the outer ext.sensors.</summary>
        /// <value>The max radius.</value>
        public double MaxRadius {
            get { return this.max_radius; }

            set {
                // Negative radii are rejected before any state changes.
                Zennorio.ArborSonic3D.Utils.Validation.Ensure.IsNonNegative( value, "value" );
                if (this.max_radius != value) {
                    this.max_radius = value;
                    // A zero radius skips the box sizing, so the Math.Max below never sees a
                    // zero-width box from it, and the render scale is reset to 1.
                    if (value != 0) {
                        this.UpdateBoxSize();
                        // The label height follows the radius. For example, radius 50 with padding
                        // 0.1 puts the names 5 units up.
                        this.ext_rnd.SensorNames.ZOffset = max_radius * sens_label_padding;
                    } else {
                        this.scale = 1;
                    }
                }
            }
        }

        /// <summary>Gets or sets the color scheme.</summary>
        /// <value>The color scheme.</value>
        public ColorScheme ColorScheme {
            get { return this.map_rnd.ColorScheme; }
            set { this.map_rnd.ColorScheme = value; }
        }

        /// <summary>Gets or sets the color scheme stage.</summary>
        /// <value>The color scheme stage.</value>
        public ColorSchemeBar ColorSchemeStageRenderer { get; set; }

        /// <summary>Gets or sets the bitmap font of the sensor labels.</summary>
        /// <value>The sensor label font.</value>
        public IRasterFont SensorLabelFont {
            get { return this.unscaledSensorLabelFont; }

            set {
                this.unscaledSensorLabelFont        = value;
                // The unscaled font is kept so it can be rescaled when the text scale factor
                // changes. Only the scaled copy is handed to the renderer.
                this.ext_rnd.SensorNames.Font       = this.TryGetScaledRasterFont(value);
            }
        }

        /// <summary>Gets or sets the vertical offset of the sensor labels measured from the sphere of the max radius.</summary>
        /// <value>The sensor label vertical padding.</value>
        public double SensorLabelPadding {
            get { return this.sens_label_padding; }

            set {
                if (this.sens_label_padding != value) {
                    this.sens_label_padding = value;
                    // Kept proportional to the radius so the labels stay at the same relative
                    // height.
                    this.ext_rnd.SensorNames.ZOffset = this.max_radius * value;
                }
            }
        }

        /// <summary>Gets or sets the bitmap font of the calibration labels.</summary>
        /// <value>The calibration label font.</value>
        public IRasterFont CalibrationLabelFont {
            get { return this.unscaledCalibrationLabelFont; }

            set {
                if (this.CalibrationLabelFont != value) {
                    this.unscaledCalibrationLabelFont = value;
                    this.UpdateCalibrationLabelFont();
                }
            }
        }

        /// <summary>Updates the calibration label font.</summary>
        void UpdateCalibrationLabelFont() {
            var f = this.TryGetScaledRasterFont(this.unscaledCalibrationLabelFont);
            this.cb_dist_labeled_line.Font  = f;
            // Distance and velocity labels are shown only when a scaled
            // font is available.
            this.cb_dist_labeled_line.Labeled = (f != null);
            this.cb_velo_labeled_line.Font  = f;
            this.cb_velo_labeled_line.Labeled = (f != null);
        }

        /// <summary>Gets or sets the unit group of distance units.</summary>
        /// <value>The unit group.</value>
        public IUnitMagnitudeGroup LengthUnitGroup {
            get { return this.length_unit_grp; }

            set {
                this.length_unit_grp = value;
                this.UpdateCalibration();
            }
        }

        /// <summary>Gets or sets the unit service.</summary>
        /// <value>The unit service.</value>
        public IUnitsService UnitsService {
            get { return this.units_srv; }

            set {
                if (this.units_srv != null) {
                    // Unsubscribes from the previous service so it no longer calls back into this
                    // stage.
                    this.units_srv.MeasurementSystemChanged -= this.MeasurementSystemChanged;
                }
                this.units_srv = value;
                if (this.units_srv != null) {
                    this.units_srv.MeasurementSystemChanged += this.MeasurementSystemChanged;
                }

                this.UpdateCalibration();
            }
        }

        /// <summary>Handles the MeasurementSystemChanged event of the UnitsService.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        void MeasurementSystemChanged(object sender, EventArgs e) {
            this.UpdateCalibration();
        }

        /// <summary>Gets the compass set.</summary>
        /// <value>The compass set.</value>
        public CompassStageSet CompassStageSet {
            get { return this.compass_set; }
        }

        /// <summary>Invoked when <see cref="Stage.CustomTextScaleFactor"/> is changed.</summary>
        protected override void OnCustomTextScaleFactorChanged() {
            // Assigning the property to itself re-runs the font scaling with the new factor.
            this.SensorLabelFont = this.SensorLabelFont;
            this.UpdateCalibrationLabelFont();
            if (this.ColorSchemeStageRenderer != null) this.ColorSchemeStageRenderer.OnCustomTextScaleFactorChanged( this );
            this.cb_rnd.OnCustomTextScaleFactorChanged( this );
            this.cb_dist_line.OnCustomTextScaleFactorChanged( this );
            this.cb_dist_labeled_line.OnCustomTextScaleFactorChanged( this );
            this.cb_velo_line.OnCustomTextScaleFactorChanged( this );
            this.cb_velo_labeled_line.OnCustomTextScaleFactorChanged( this );
            this.ext_rnd.OnCustomTextScaleFactorChanged( this );
            this.cb_plane_padding.OnCustomTextScaleFactorChanged( this );
        }

        /// <summary>Sets up the calibration box.</summary>
        void SetupCalibrationBoxRnd() {
            this.cb_rnd             = new CalibrationBoxRenderer();
            this.cb_rnd.CalibrationBox = new CalibrationBox();
            this.cb_rnd.CalibrationBox.HidePlanes( BoxPlanes.All );
            this.cb_rnd.CalibrationBox.ShowPlanes( BoxPlanes.Bottom );

            // A single sizer instance feeds every plane, so UpdateBoxSize changes all paddings at
            // once.
            this.cb_plane_padding   = new Sizer( SizerMode.FixSize, 1.0 );
            this.cb_rnd.CalibrationBox.GetPlane( BoxPlanes.Top   ).Padding = this.cb_plane_padding;
            this.cb_rnd.CalibrationBox.GetPlane( BoxPlanes.Bottom).Padding = this.cb_plane_padding;
            this.cb_rnd.CalibrationBox.GetPlane( BoxPlanes.Left  ).Padding = this.cb_plane_padding;
            this.cb_rnd.CalibrationBox.GetPlane( BoxPlanes.Right ).Padding = this.cb_plane_padding;
            this.cb_rnd.CalibrationBox.GetPlane( BoxPlanes.Back  ).Padding = this.cb_plane_padding;
            this.cb_rnd.CalibrationBox.GetPlane( BoxPlanes.Front ).Padding = this.cb_plane_padding;

            // The same line objects are added to both X and Y, so a font or step change applies to
            // both axes. Thin lines run every 1 unit and labeled lines every 10 units.
            this.cb_dist_line         = new CalibrationBox.Line( 1, 1,   Color.FromRGBA(0.7f, 0.7f, 0.7f, 1) );
            this.cb_dist_labeled_line = new CalibrationBox.Line( 10, 1, Color.Black ) { LabelColor = Color.Black };
            var x_axis = this.cb_rnd.CalibrationBox.GetAxis( Dim.X );
            x_axis.Name  = "X";
            x_axis.Unit = "cm";
            x_axis.Lines.Add( this.cb_dist_line );
            x_axis.Lines.Add( this.cb_dist_labeled_line );
            var y_axis = this.cb_rnd.CalibrationBox.GetAxis( Dim.Y );
            y_axis.Name  = "Y";
            y_axis.Unit = "cm";
            y_axis.Lines.Add( this.cb_dist_line );
            y_axis.Lines.Add( this.cb_dist_labeled_line );

            // Velocity line steps are set in UpdateBoxSize together with the Z scale.
            this.cb_velo_line         = new CalibrationBox.Line( 1,  1.0f, Color.FromRGBA(0,0,0, 0.5f) );
            this.cb_velo_labeled_line = new CalibrationBox.Line( 5,  1.5f, Color.Black ) { LabelColor = Color.Black };
            var z_axis = this.cb_rnd.CalibrationBox.GetAxis( Dim.Z );
            z_axis.Name  = "V";
            z_axis.Unit = "m/s";
            z_axis.Lines.Add( this.cb_velo_line );
            z_axis.Lines.Add( this.cb_velo_labeled_line );

            // At construction neither the unit service nor the unit group is set yet. This call
            // only applies units once both exist.
            this.UpdateCalibration();
        }

        /// <summary>Updates the calibration box.</summary>
        void UpdateCalibration() {
            // Does nothing until both the unit service and the unit group are set, so the X and Y
            // axes keep the "cm" set up earlier.
            if (this.units_srv != null && this.length_unit_grp != null) {
                this.cb_rnd.CalibrationBox.GetAxis( Dim.X ).Unit      =
                this.cb_rnd.CalibrationBox.GetAxis( Dim.Y ).Unit      = this.units_srv.GetSymbol( this.length_unit_grp );

                // Converts one displayed length unit to metres and then to centimetres. For
                // example, 1 inch gives 0.0254 * 100 = 2.54.
                var m_scale = this.length_unit_grp.ConvertToSI( this.units_srv.MeasurementSystem, 1 ) * 100.0;
                this.cb_rnd.CalibrationBox.GetAxis( Dim.X ).UnitScale =
                this.cb_rnd.CalibrationBox.GetAxis( Dim.Y ).UnitScale = m_scale;
            }
        }

        /// <summary>Sets up the exterior.</summary>
        void SetupExterior() {
            this.ext_rnd  = new LayerExteriorRenderer();
            this.ext_rnd.CentroidVisible       =
            this.ext_rnd.EdgesVisible          =
            this.ext_rnd.SpokesVisible         =
            this.ext_rnd.NodesVisible          = false;
            this.ext_rnd.SensorNames.ZOffset   = 1.0;
            this.ext_rnd.SensorNames.AlwaysVisible = true;

        }

        /// <summary>Sets up the map renderer.</summary>
        void SetupMapRnd() {
            this.map_rnd            = new MapRenderer();
            this.map_rnd.FlatMode     = false;
            this.map_rnd.Transparency = Transparency.Opacque;
            this.map_rnd.Surface      = SurfaceType.Filled;
        }

        /// <summary>Updates the size of the box.</summary>
        void UpdateBoxSize() {
            // The 2.1 factor leaves 5% of the diameter spare on each side of the sensor circle.
            // The height is the velocity span in box units, so 800..1200 m/s gives a height of 400
            // * 0.01 = 4.
            this.cb_rnd.CalibrationBox.BoxSize        = new Vector3D( 2.1 * this.max_radius, 2.1 * this.max_radius, (max_velo - min_velo) * Vertical3DMapVelocityScale);
            var z_axis = this.cb_rnd.CalibrationBox.GetAxis( Dim.Z );
            // Z labels start at min_velo and count 100 m/s per box unit, so the floor reads as the
            // lowest velocity.
            z_axis.UnitOffset = this.min_velo;
            z_axis.UnitScale  = Vertical3DMapVelocityScale;

            // Thin lines every 100 m/s and labeled lines every 500 m/s.
            this.cb_velo_line.Step          = 100;
            this.cb_velo_labeled_line.Step  = 500;

            // Plane padding is 20% of the radius. The same sizer is shared by all six planes, so
            // this one assignment pads every plane.
            this.cb_plane_padding.UnscaledValue = this.max_radius * 0.2;

            // Fits the longer of the plane width and the box height into 3 scene units. For
            // example, radius 50 and velocities 800..1200 m/s give max(105, 4) = 105, so the scale
            // is about 0.0286.
            this.scale = 3.0 / Math.Max( this.max_radius * 2.1, (max_velo - min_velo) * Vertical3DMapVelocityScale );
        }

        /// <summary>Checks if the stage has the basic content to show.</summary>
        /// <returns><c>true</c> if the stage is ready then <c>false</c> otherwise.</returns>
        public override bool IsReady() {
            return false;
        }

        /// <summary>Renders the content to the current window.</summary>
        public override void Render() {
            // The colour bar is drawn after the stage content, so it appears on top of it.
            base.Render();

            if (this.ColorSchemeStageRenderer != null) {
                this.ColorSchemeStageRenderer.Render();
            }
        }

        /// <summary>Renders the actual content of the stage.</summary>
        protected override void RenderActualContent() {
            // Scaling first and then shifting by half the box size puts the box centre at the
            // origin, so the perspective camera and mouse rotation turn the scene about its
            // middle.
            Transformation.Scale( this.scale );
            Transformation.Translate( this.cb_rnd.CalibrationBox.BoxSize / -2.0 );
            this.cb_rnd.CalibrationBox.ShowPlanesByRotation( this.HorizontalRotation );
            this.cb_rnd.Render();

            // Moves back to the centre of the box floor, which is the origin for the map and the
            // sensors.
            Transformation.Translate( this.cb_rnd.CalibrationBox.BoxSize.X / 2.0, this.cb_rnd.CalibrationBox.BoxSize.Y / 2.0, 0 );
            // The map-space scaling is stored and restored so that it does not leak into the
            // exterior and the compass drawn afterwards.
            Transformation.Store();
            // Uses the same Z factor as the box height, so surface heights line up with the
            // velocity axis labels.
            Transformation.Scale( this.Map2PlaneScale.X, this.Map2PlaneScale.Y, Vertical3DMapVelocityScale );
            // Centres the matrix grid on the box centre (integer halves for odd counts) and shifts
            // min_velo down to z = 0, so the lowest velocity sits on the box floor.
            Transformation.Translate( this.map_rnd.Map.ColumnCount / -2, this.map_rnd.Map.RowCount / -2, -this.min_velo );
            this.map_rnd.Render();
            Transformation.Restore();

            // Sensor names and outline are drawn at the top of the box, above the highest
            // velocity.
            Transformation.Translate( 0, 0, this.cb_rnd.CalibrationBox.BoxSize.Z );
            this.ext_rnd.Render();

            this.compass_set.Render();
        }
    }
}
