using Tao.OpenGl;
using System;
using Zennorio.Model;
using Zennorio.F3DModel.Velocity;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.View
{
    public class Draw
    {
        #region Line

        /// <summary>
        /// Issues a single GL_LINES pair, so it must not be called between another glBegin and
        /// glEnd.
        /// </summary>
        public static void Line(double start_x, double start_y, double start_z, double end_x, double end_y, double end_z)
        {
            Gl.glBegin(Gl.GL_LINES);
                Gl.glVertex3d(start_x, start_y, start_z);
                Gl.glVertex3d(end_x, end_y, end_z);
            Gl.glEnd();
        }

        /// <summary>
        /// Draws in the z = 0 plane of the current modelview transform.
        /// </summary>
        public static void Line(Vector2D p1, Vector2D p2)
        {
            Gl.glBegin(Gl.GL_LINES);
                Gl.glVertex2d(p1.X, p1.Y);
                Gl.glVertex2d(p2.X, p2.Y);
            Gl.glEnd();
        }

        public static void Line(Model.Math.Vector3D p1, Model.Math.Vector3D p2)
        {
            Gl.glBegin(Gl.GL_LINES);
            Gl.glVertex3d(p1.X, p1.Y, p1.Z);
            Gl.glVertex3d(p2.X, p2.Y, p2.Z);
            Gl.glEnd();
        }

        #endregion

        #region Rectangle

        public static void Rectangle(double left, double bottom, double right, double top)
        {
            Gl.glBegin(Gl.GL_QUADS);
                Gl.glVertex2d(left, bottom);
                Gl.glVertex2d(right, bottom);
                Gl.glVertex2d(right, top);
                Gl.glVertex2d(left, top);
            Gl.glEnd();
        }

        public static void Rectangle(Vector2D lower_left, Vector2D upper_right)
        {
            Gl.glBegin(Gl.GL_QUADS);
                Gl.glVertex2d(lower_left.X, lower_left.Y);
                Gl.glVertex2d(upper_right.X, lower_left.Y);
                Gl.glVertex2d(upper_right.X, upper_right.Y);
                Gl.glVertex2d(lower_left.X, upper_right.Y);
            Gl.glEnd();
        }

        /// <summary>
        /// Switches polygon mode to fill for both faces and leaves it that way after returning, so
        /// later polygons are filled too.
        /// </summary>
        public static void FilledRectangle(double left, double bottom, double right, double top)
        {
            Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_FILL);
                Draw.Rectangle(left, bottom, right, top);
        }

        public static void FilledRectangle(Vector2D lower_left, Vector2D upper_right)
        {
            Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_FILL);
                Draw.Rectangle(lower_left, upper_right);
        }
        #endregion

        /// <summary>
        /// The colours are set inside glBegin, so each axis keeps its colour, and the last one,
        /// blue, stays current after the call.
        /// </summary>
        public static void CoordinateAxes(double line_length, float line_width)
        {
            // Line width is global state and is not restored afterwards.
            Gl.glLineWidth(line_width);

            Gl.glBegin(Gl.GL_LINES);

                //draw red line of x axis
                Gl.glColor3d(1.0, 0.0, 0.0); //clr_r
                Gl.glVertex3d(0, 0, 0);
                Gl.glVertex3d(line_length, 0, 0);

                // draw green line for y axis
                Gl.glColor3d(0.0, 1.0, 0.0); //clr_g
                Gl.glVertex3d(0, 0, 0);
                Gl.glVertex3d(0, line_length, 0);

                // draw blue line for z axis
                Gl.glColor3d(0.0, 0.0, 1.0); //clr_b
                Gl.glVertex3d(0, 0, 0);
                Gl.glVertex3d(0, 0, line_length);

            Gl.glEnd();
        }

        public static void CoordinateAxes(double line_length)
        {
            Draw.CoordinateAxes(line_length, 1.0f);
        }

        public static void Vertex(Vector2D vector)
        {
            Gl.glVertex2d(vector.X, vector.Y);
        }

        public static void Vertex(Model.Math.Vector3D vector)
        {
            Gl.glVertex3d(vector.X, vector.Y, vector.Z);
        }

        /// <summary>
        /// Draws a circle using glBegin(<see cref="Gl.GL_POLYGON"/>).
        /// </summary>
        /// <param name="resolution">
        /// The resolution, i.e. how many point
        /// the circle will consist of.
        /// </param>
        public static void Circle(int resolution) {
            // A resolution of zero would divide by zero in the angle step below.
            Ensure.IsPositive(resolution, nameof(resolution));

            // For example, resolution 4 gives a step of Pi/2 and vertices at 0, Pi/2, Pi and 3Pi/2
            // on the unit circle; the polygon closes itself, so 2Pi is not repeated.
            double inc = System.Math.PI * 2 / resolution;
            double angle = 0;            
            Gl.glBegin(Gl.GL_POLYGON);
                for (int i = 0; i < resolution; i++) {
                    Gl.glVertex2d(System.Math.Cos(angle), System.Math.Sin(angle));
                    angle += inc;
                }
            Gl.glEnd();
        }

        /// <summary>
        /// Draws a circle section with given start and stop coordinates using glBegin(<see cref="Gl.GL_LINE_STRIP"/>).
        /// </summary>
        /// <param name="begin_degree">
        /// The starting angle of the sector in radians.
        /// </param>
        /// <param name="end_degree">
        /// The end angle of the sector in radians.
        /// </param>
        /// <param name="resolution">
        /// The resolution of the circle sector, i.e.
        /// how many points this section will consist of.
        /// </param>
        public static void CircleSection(double begin_degree, double end_degree, int resolution) {
            // Both angles must lie in [0, 2Pi] with end not before begin; an equal begin and end
            // draws a degenerate strip at one point.
            Ensure.IsNonNegative(begin_degree, nameof(begin_degree));
            Ensure.IsLessThanOrEqualTo(begin_degree, nameof(begin_degree), 2*System.Math.PI, "2Pi");
            Ensure.IsGreaterThanOrEqualTo(end_degree, nameof(end_degree), begin_degree, nameof(begin_degree));
            Ensure.IsLessThanOrEqualTo(end_degree, nameof(end_degree), 2*System.Math.PI, "2Pi");
            Ensure.IsPositive(resolution, nameof(resolution));

            double inc = (end_degree-begin_degree) / resolution;
            double angle = begin_degree;
            Gl.glBegin(Gl.GL_LINE_STRIP);
                // Uses <= so resolution + 1 vertices are emitted, putting the last one on
                // end_degree; resolution 2 over [0, Pi] gives 0, Pi/2 and Pi.
                for (int i = 0; i <= resolution; i++) {
                    Gl.glVertex2d(System.Math.Cos(angle), System.Math.Sin(angle));
                    angle += inc;
                }
            Gl.glEnd();
        }

        /// <summary>
        /// Begines a GL_TRIANGLE_STRIP primitive.
        /// </summary>
        public static void BeginTriangleStrip() {
            Gl.glBegin(Gl.GL_TRIANGLE_STRIP);
        }

        /// <summary>
        /// Closes the current primitive, created manually via <see cref="Gl.glBegin(int)"/>.
        /// </summary>
        /// <remarks>Just wraps the <see cref="Gl.glEnd"/> method.</remarks>
        public static void End() {
            Gl.glEnd();
        }
    }
}
