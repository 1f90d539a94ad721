/*
 * Shows sensor plane coordinates from above on a white background, with centroid, nodes and edges
 * drawn by a LayerExteriorRenderer, plus a compass overlay whose grabber is enabled. MaxRadius
 * sets the drawing scale to 1/(2.25·radius) and the sensor label offset. RenderActualContent
 * applies that scale only around the exterior renderer and then draws the compass in its own
 * coordinates. Screen2Plane inverts the same scale for mouse positions.
 */
using System.Collections.Generic;

using Zennorio.Model;
using Zennorio.Model.Math;
using Zennorio.View;

using OuterExtSensorPositions = Zennorio.Model.OuterExtSensorPositions;


namespace Zennorio.View
{
    class LayerSpatialStage : Stage
    {
        public LayerSpatialStage()
        {
            this.Quality.DepthTest = false;

            this.Quality.LineSmooth = true;
            this.Quality.PointSmooth = true;
            this.Quality.PolygonSmooth = false;

            this.Camera.Projection = CameraProjection.Orthogonal;
            this.Camera.Position = new Vector3D(0, 0, 10);
            this.Camera.ViewDistance = 20;

            this.Scene.BackgroundColor = Color.White;

            this.MouseRotationEnabled = false;

            this.SetupExteriorRenderer();

            // The compass is built with this stage as owner, so it follows this stage's window and
            // mouse events.
            this.compass_set = new CompassStageSet(this);
            this.compass_set.IsGrabberEnabled = true;
        }

        public double MaxRadius
        {
            set
            {
                // max_r starts at 0, so assigning 0 returns here and scale keeps its default 0
                // until a nonzero radius is set. Example: radius 2 gives scale 1/4.5 ≈ 0.222 and
                // ZOffset 2·0.075 = 0.15.
                if (this.max_r == value)
                    return;

                this.max_r = value;
                this.scale = 1 / (this.max_r * 2.25);
                this.exterior_rnd.SensorNames.ZOffset = this.max_r * sensor_label_padding_factor;
            }
            get { return this.max_r; }
        }

        public IList<OuterExtSensorPositions.LayoutValue<Vector2D>> PlaneCoordinates
        {
            set { this.exterior_rnd.PlaneCoordinates = value; }
            get { return this.exterior_rnd.PlaneCoordinates; }
        }

        public int HighlightedPlaneCoordIndex
        {
            get { return this.exterior_rnd.HighlightedPlaneCoordIndex; }
            set { this.exterior_rnd.HighlightedPlaneCoordIndex = value; }
        }

        public IRasterFont SensorLabelFont
        {
            get { return this.unscaledSensorLabelFont; }
            set
            {
                this.unscaledSensorLabelFont = value;
                this.exterior_rnd.SensorNames.Font = this.TryGetScaledRasterFont(this.unscaledSensorLabelFont);
            }
        }

        public CompassStageSet CompassStageSet { get { return this.compass_set; } }

        protected override void OnCustomTextScaleFactorChanged()
        {
            // Assigning the property to itself reruns its setter, which rescales from the unscaled
            // font.
            this.SensorLabelFont = this.SensorLabelFont;
            this.exterior_rnd.OnCustomTextScaleFactorChanged(this);
        }

        private void SetupExteriorRenderer()
        {
            this.exterior_rnd = new LayerExteriorRenderer();
            this.exterior_rnd.CentroidVisible = true;
            this.exterior_rnd.CentroidStyle = new PointStyle()
            {
                Color = Color.Black,
                Size = 5.0f,
            };

            this.exterior_rnd.NodesVisible = true;
            this.exterior_rnd.DefaultNodeStyle = new NodeStyle()
            {
                Color = Color.Black,
                UnscaledSize = 5.0f,
            };
            this.exterior_rnd.EdgesVisible = true;
            this.exterior_rnd.EdgeStyle = new LineStyle()
            {
                Color = Color.FromRGBA(0.5f, 0.5f, 0.5f, 0.5f),
                Width = 1.4f,
            };
        }

        public override bool IsReady()
        {
            return true;
        }

        protected override void RenderActualContent()
        {
            Transformation.Store();

            Transformation.Scale(this.scale, this.scale, 1.0);

            // Nothing is drawn for the layer until plane coordinates are assigned.
            if (this.exterior_rnd.PlaneCoordinates != null)
                this.exterior_rnd.Render();

            // The transform is restored before the compass is drawn, so the compass is not scaled
            // by this stage's scale.
            Transformation.Restore();

            this.compass_set.Render();
        }
        public Vector2D Screen2Plane(double scr_x, double scr_y, Vector2D render_window_size)
        {
            double plane_y = (scr_y - render_window_size.Y / 2) / render_window_size.Y / this.scale;
            double plane_x = (scr_x - render_window_size.X / 2) / render_window_size.Y / this.scale;

            return new Vector2D(plane_x, plane_y);
        }

        double max_r;

        LayerExteriorRenderer exterior_rnd;

        /// <summary>
        /// The float literal is widened to double, so the stored factor is very close to, but not
        /// exactly, 0.075.
        /// </summary>
        private const double sensor_label_padding_factor = 0.075f; // 7.5%

        double scale;
        IRasterFont unscaledSensorLabelFont;

        CompassStageSet compass_set;
    }
}
