using System.Collections.Generic;
using System.Globalization;
using Zennorio.Model.Math;
using static Zennorio.Model.OuterExtSensorPositions;

namespace Zennorio.View {
    /// <summary>This stage shows the velocities between the ext.sensors of a layer as a graph.</summary>
    internal class LayerVelocityGraphStage : LayerFlatStageBase {
        /// \cond INTERNAL: Attributes or base classes
        /// <summary>The unscaled bitmap font to use when rendering velocity information.</summary>
        IRasterFont unscaledVelocityInfoFont;

        /// <summary>The compass set.</summary>
        CompassStageSet compass_set;

        /// <summary>The graph renderer.</summary>
        VelocityGraphRenderer graph_rnd;

        /// <summary>Show the velocity information.</summary>
        bool velo_info_visible;

        /// <summary>Velocity information label.</summary>
        Label velo_info_label;
        /// \endcond

        /// <summary>Creates a new graph stage.</summary>
        public LayerVelocityGraphStage() {
            this.SetupGraph();
            this.SetupVelocityInfo();

            this.compass_set = new CompassStageSet( this );
            this.compass_set.IsGrabberEnabled           = false;
            this.compass_set.GrabberNormalColor         = Color.FromRGBA(0.25f, 0.25f, 0.25f, 1);
        }

        /// <summary>Gets or sets the color scheme.</summary>
        /// <value>The color scheme.</value>
        public ColorScheme ColorScheme {
            get { return this.graph_rnd.ColorScheme; }
            set { this.graph_rnd.ColorScheme = value; }
        }

        /// <summary>Gets or sets the edge width.</summary>
        /// <value>The edge width.</value>
        public float EdgeWidth {
            get { return this.graph_rnd.UnscaledEdgeWidth; }
            set {
                Zennorio.ArborSonic3D.Utils.Validation.Ensure.IsPositive( value, "value" );
                this.graph_rnd.UnscaledEdgeWidth    = value;
                // The glow is 1.5 times the edge width so it shows around the selected edge. The
                // default 0.36 gives 0.54.
                this.graph_rnd.SelectedEdgeGlowStyle.Width = 1.5f * value;
            }
        }

        /// <summary>Gets or sets the ext sensors.</summary>
        /// <value>The ext sensors.</value>
        public System.Collections.Generic.IList<LayoutValue<Vector2D>> PlaneCoordinates {
            get { return this.graph_rnd.PlaneCoordinates; }
            set {
                // Both renderers are given the same list, so edges and sensor markers always
                // match.
                this.graph_rnd.PlaneCoordinates =
                this.ext_rnd  .PlaneCoordinates = value;
            }
        }

        /// <summary>Gets or sets the velocity graph.</summary>
        /// <value>The velocity graph.</value>
        public IMatrix VelocityGraph {
            get { return this.graph_rnd.Graph; }
            set { this.graph_rnd.Graph = value; }
        }

        /// <summary>Gets or sets the velocity boundaries.</summary>
        /// <value>The velocity boundaries.</value>
        public IValueStandardizer VelocityBoundaries {
            get { return this.graph_rnd.VelocityStandardizer; }
            set { this.graph_rnd.VelocityStandardizer = value; }
        }

        /// <summary>Gets or sets the bitmap font of the velocity information.</summary>
        /// <value>The velocity information font.</value>
        public IRasterFont VelocityInfoFont {
            get { return this.unscaledVelocityInfoFont; }

            set {
                this.unscaledVelocityInfoFont   = value;
                this.velo_info_label.Font        = this.TryGetScaledRasterFont(value);
            }
        }

        /// <summary>
        /// This call conducts Edge selection on the surface of visible sensors..
        /// </summary>
        /// <param name="scr_x">X coordinate of the cursor on the screen.</param>
        /// <param name="scr_y">Y coordinate of the cursor on the screen.</param>
        /// <param name="render_window_size">Size of the window containing the panel.</param>
        public void ShowEdgeSelection( int scr_x, int scr_y, Vector2D render_window_size ) {
            // Clearing first keeps at most one edge selected and hides the old label when nothing
            // is close enough.
            this.HideEdgeSelection();

            // The tolerance and the cursor mapping use the size of the window containing the panel.
            var window_size_2d = render_window_size;
            var cursor          = this.Screen2Plane( scr_x, scr_y, window_size_2d );

            // Calculate a rough drawing space.
            var window_center        = new Vector2D( window_size_2d.X / 2.0, window_size_2d.Y / 2.0 );
            // The pick tolerance comes from a point 8 pixels off the window centre mapped into
            // plane space, so it follows the current zoom.
            var radius              = this.Screen2Plane( window_center.X + 8, window_center.Y + 8, window_size_2d );
            var max_dist_from_center = radius * radius.X;

            // Find the closest line to the cursor.
            var closest_edge_first_node  = -1;
            var closest_edge_second_node = -1;
            var closest_dist_squared = double.MaxValue;
            var lines_count          = 1;
            var sel_line             = -1; // index Of the selected line

            // Visits each unordered sensor pair once (j > i). lines_count numbers the pairs in
            // this visiting order starting from 1, and that number is what goes into
            // SelectedEdges.
            for (int i = 0; i != this.PlaneCoordinates.Count; ++i) {
                for (int j = i + 1; j != this.PlaneCoordinates.Count; ++j) {
                    var dist_squared_to_line = DistanceSquaredOfPointFromLine(this.PlaneCoordinates[i].Value, this.PlaneCoordinates[j].Value, cursor);
                    // The strict comparison keeps the first pair found when two edges are equally
                    // close.
                    if (
                        dist_squared_to_line <= max_dist_from_center.X &&
                        dist_squared_to_line  < closest_dist_squared
                    ) {
                        closest_dist_squared     = dist_squared_to_line;
                        closest_edge_first_node  = i;
                        closest_edge_second_node = j;
                        sel_line                = lines_count;
                    }
                    ++lines_count;
                }
            }

            // Select the nearest line if it exists.
            if (sel_line != -1) {
                this.graph_rnd.SelectedEdges.Add( sel_line );

                // Create a string with some informations
                this.velo_info_label.Text         = string.Format(
                    CultureInfo.InvariantCulture,
                    "{0} - {1}: {2:0.}m/s",
                    this.PlaneCoordinates[closest_edge_first_node].Text,
                    this.PlaneCoordinates[closest_edge_second_node].Text,
                    this.VelocityGraph[closest_edge_first_node, closest_edge_second_node]
                );
                // The label is anchored at the cursor's plane position.
                this.velo_info_label.Offset      = (Vector3D)cursor;

                this.velo_info_visible          = true;
            }
        }

        /// <summary>Hides the edge selection.</summary>
        public void HideEdgeSelection() {
            this.graph_rnd.SelectedEdges.Clear();
            this.velo_info_visible = false;
        }

        /// <summary>Distances the squared of the point from a line.</summary>
        /// <param name="line1">The first node of the line.</param>
        /// <param name="line2">The second node of the line.</param>
        /// <param name="point">The point compared to the line.</param>
        /// <returns>The distance squared of the point from the line.</returns>
        static double DistanceSquaredOfPointFromLine(Vector2D line1, Vector2D line2, Vector2D point) {
            // See: http://stackoverflow.com/questions/849211/shortest-distance-between-a-point-and-line-segment

            var seg_len_squared = DistanceSquared( line1, line2 );
            // Coinciding sensors give a zero-length segment, and dividing by it would give NaN, so
            // the distance to the point is used instead.
            if (seg_len_squared == 0) {
                return DistanceSquared( line1, point );
            }
            var r1 = (point.X - line1.X) * (line2.X - line1.X);
            var r2 = (point.Y - line1.Y) * (line2.Y - line1.Y);
            // r is the cursor's projection along the segment, where 0 is line1 and 1 is line2. For
            // example, with the segment (0,0)-(10,0) and point (4,3), r = 0.4, the foot is (4,0)
            // and the result is 9.
            var  r = (r1 + r2) / seg_len_squared;

            // Projections outside 0..1 clamp to the nearer end. For example, point (-2,1) on the
            // segment above gives r < 0 and a result of 5.
            if (r < 0) {
                return DistanceSquared( point, line1 );
            }
            if (r > 1) {
                return DistanceSquared( point, line2 );
            }

            var p = line1 + r * (line2 - line1);
            return DistanceSquared( point, p );
        }

        /// <summary>Distances squared.</summary>
        /// <param name="p1">The first point.</param>
        /// <param name="p2">The second point.</param>
        /// <returns>The distance squared.</returns>
        static double DistanceSquared(Vector2D p1, Vector2D p2) {
            var dx = p1.X - p2.X;
            var dy = p1.Y - p2.Y;
            return dx * dx + dy * dy;
        }

        /// <summary>
        /// Gets the compass set.
        /// </summary>
        public CompassStageSet CompassStageSet {
            get { return this.compass_set; }
        }

        /// <summary>Invoked when the CustomTextScaleFactor is changed.</summary>
        protected override void OnCustomTextScaleFactorChanged() {
            base.OnCustomTextScaleFactorChanged();
            // Assigning the property to itself rescales the label font for the new factor.
            this.VelocityInfoFont = this.VelocityInfoFont;
            this.graph_rnd.OnCustomTextScaleFactorChanged( this, this.MaxRadius );
        }

        /// <summary>Setups the graph.</summary>
        void SetupGraph() {
            this.graph_rnd             = new VelocityGraphRenderer();
            this.graph_rnd.GlowSelectedEdges     =
            this.graph_rnd.FadeNonselectedEdges  = true;
            this.graph_rnd.SelectedEdgeGlowStyle = new LineStyle { Color = Color.White };
            // Set through the property so the glow width is derived as well. This must come after
            // the glow style is created.
            this.EdgeWidth = 0.36f;
        }


        /// <summary>Sets up the velocity information.</summary>
        void SetupVelocityInfo() {
            this.velo_info_label = new Label();
            this.velo_info_label.TextAlignment   = System.Drawing.ContentAlignment.BottomLeft;
            this.velo_info_label.BackgroundColor = Color.FromRGBA(1, 1, 1, 0.75f);
            this.velo_info_label.BackgroundVisible =
            this.velo_info_label.FrameVisible      = true;
        }

        /// <summary>Checks if the stage has the basic content to show.</summary>
        /// <returns><c>true</c> if the stage is ready then <c>false</c> otherwise.</returns>
        public override bool IsReady() {
            // Rendering needs positions, velocities, boundaries and a colour scheme all present.
            return (
                this.PlaneCoordinates  != null &&
                this.VelocityGraph     != null &&
                this.VelocityBoundaries != null &&
                this.ColorScheme       != null
            );
        }

        /// <summary>Renders the actual content of the stage.</summary>
        protected override void RenderActualContent() {
            // Draw Graph
            if (this.VelocityGraph != null && this.PlaneCoordinates != null) {
                // Same centring as the 3D view: the box is centred in X and Y, then the origin
                // moves back to the box centre for the graph.
                Transformation.Scale( this.scale );
                Transformation.Translate( this.cb_rnd.CalibrationBox.BoxSize.X / -2.0, this.cb_rnd.CalibrationBox.BoxSize.Y / -2.0, 0 );
                this.cb_rnd.Render();
                Transformation.Translate( this.cb_rnd.CalibrationBox.BoxSize.X / 2.0, this.cb_rnd.CalibrationBox.BoxSize.Y / 2.0, 0 );
                this.graph_rnd.Render();
                this.ext_rnd.Render();

                // Draw labels
                if (this.velo_info_visible) {
                    this.velo_info_label.Render();
                }
                this.compass_set.Render();
            }
        }
    }
}
