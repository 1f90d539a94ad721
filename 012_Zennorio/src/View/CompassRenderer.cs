/*
 * Draws a compass in the current OpenGL transform: a half-scaled outline circle, an arrow pointing
 * along +Y whose left half is filled black and right half outlined, optional labels above and
 * below the centre, and an optional needle rotated about Z by Angle with a GrabberColor dot at its
 * tip. The constructor sets default styles and label looks, the properties can swap them between
 * frames, and Render reads them all in one pass. Render changes the shared GL line width, colour
 * and polygon mode and does not reset them.
 */
using System;
using Tao.OpenGl;

using Zennorio.ArborSonic3D;
using Zennorio.Model.Math;

namespace Zennorio.View
{
    /// <summary>
    /// Class that renders a compass.
    /// </summary>
    /// <remarks>Compass points to North.</remarks>
    class CompassRenderer: IRenderer
    {
        private LineStyle circle_style;
        private LineStyle grabbel_line_style;
        private Color grabber_clr;

        private double angle;
        private bool is_grabber_visible;
        private Label north_label;
        private bool is_north_label_visible;
        private bool is_angle_label_visible;
        private Label angle_label;

        public CompassRenderer()
        {
            this.circle_style = new LineStyle() { Color = Color.FromRGBA(0.25f, 0.25f, 0.25f, 0.5f), Width = 1.25f };
            this.is_grabber_visible = true;
            this.grabbel_line_style = new LineStyle() { Color = Color.FromRGBA(0.5f, 0.5f, 0.5f, 0.5f), Width = 1.0f};
            this.grabber_clr = Color.Red;
            
            // The North label
            this.north_label = new Label();
            this.north_label.Text = "N";
            this.north_label.TextColor = Color.Black;
            this.north_label.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.north_label.FrameVisible = false;
            this.north_label.BackgroundVisible = false;
            this.north_label.AlwaysVisible = true;

            // The angle label
            this.angle_label = new Label();
            this.angle_label.TextColor = Color.Black;
            this.angle_label.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.angle_label.FrameVisible = false;
            this.angle_label.BackgroundVisible = false;
            this.angle_label.AlwaysVisible = true;
            
        }

        public LineStyle BaseCircleStyle { get { return this.circle_style; } set { this.circle_style = value; } }
        public LineStyle GrabberLineStyle { get { return this.grabbel_line_style; } set { this.grabbel_line_style = value; } }
        public Color GrabberColor { get { return this.grabber_clr; } set { this.grabber_clr = value; } }
        
        /// <summary>
        /// Angle to be displayed on the compass. In degrees.
        /// North => 0 deg.
        /// </summary>
        public double Angle { get { return this.angle; } set { this.angle = value; } }
        public bool IsGrabberVisible { get { return this.is_grabber_visible; } set {this.is_grabber_visible = value;} }
        
        /// <summary>
        /// Styling of the 'N' label. Allows to hide or change font.
        /// </summary>
        public Label NorthLabel { get { return this.north_label; } }
        /// <summary>
        /// This flag and the angle-label flag are not set in the constructor, so they start false
        /// and both labels stay hidden until a caller turns them on.
        /// </summary>
        public bool IsNorthLabelVisible {get {return this.is_north_label_visible;} set{this.is_north_label_visible = value;}}
        
        public bool IsAngleLabelVisible {get {return this.is_angle_label_visible;} set{this.is_angle_label_visible = value;}}
        
        /// <summary>
        /// Styling of the angle label.
        /// </summary>
        public Label AngleLabel { get { return this.angle_label; } }

        public void Render()
        {
            Transformation.Store();
            // The half scale covers only the circle; the Restore after it returns to the unscaled
            // frame for the arrow.
            Transformation.Scale(0.5,0.5,1);
            Gl.glPolygonMode(Gl.GL_FRONT, Gl.GL_LINE);
            
            this.circle_style.Apply();
            Draw.Circle(72);
            Transformation.Restore();

            Color.Black.Use();
            Gl.glLineWidth(1.0f);
            Gl.glPolygonMode(Gl.GL_FRONT, Gl.GL_FILL);
            // Both triangles share the edge from the centre to (0, 0.5) and list their vertices
            // counterclockwise, so they are front faces and the GL_FRONT polygon modes apply: the
            // left half is filled, the right half outlined.
            Gl.glBegin(Gl.GL_TRIANGLES);
                Gl.glVertex2d(0, 0);
                Gl.glVertex2d(0, 0.5);
                Gl.glVertex2d(-0.125, -0.125);
            Gl.glEnd();
            Gl.glPolygonMode(Gl.GL_FRONT, Gl.GL_LINE);
            Gl.glBegin(Gl.GL_TRIANGLES);
                Gl.glVertex2d(0, 0);
                Gl.glVertex2d(0.125, -0.125);
                Gl.glVertex2d(0, 0.5);
            Gl.glEnd();

            // Render the label with 'N'.
            if (this.is_north_label_visible)
            {

                // Moves to the arrow-tip height and sets the raster position there before the
                // label renders; the opposite translation afterwards restores the frame without a
                // Store/Restore pair.
                Transformation.Translate(0, 0.5, 0);
                Transformation.RasterPosition(0, 0, 0);

                this.north_label.Render();

                Transformation.Translate(0, -0.5, 0);
            }

            if (this.is_angle_label_visible)
            {
                // Same pattern, mirrored below the centre at y -0.5.
                Transformation.Translate(0, -0.5, 0);
                Transformation.RasterPosition(0, 0, 0);

                this.angle_label.Render();

                Transformation.Translate(0, 0.5, 0);
            }
            
            // Render the angle.
            if (this.is_grabber_visible)
            {
                // Store and Restore keep the rotation, tip translation and dot scale from leaking
                // past the needle.
                Transformation.Store();

                Transformation.Rotate(0, 0, 1, this.angle * 180 / Math.PI);

                this.grabbel_line_style.Apply();
                Draw.Line(0, 0, 0, 0, 0.5, 0);

                this.grabber_clr.Use();
                // Leaves the polygon mode at GL_FILL after Render when the needle is shown;
                // otherwise it ends at GL_LINE.
                Gl.glPolygonMode(Gl.GL_FRONT, Gl.GL_FILL);

                Transformation.Translate(0, 0.5, 0);
                // The dot sits at the needle tip, at 0.07 of the unscaled size.
                Transformation.Scale(0.07, 0.07, 1);

                Draw.Circle(36);

                Transformation.Restore();
            }
        }
    }
}
