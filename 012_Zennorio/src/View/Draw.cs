using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Model.Math;
using static Tao.OpenGl.Gl;
namespace Zennorio.View
{
	/// <summary>
	/// Helper functions using Tao.OpenGl.
	/// </summary>
	internal class Draw
	{
		#region Line
		/// <summary>
		/// Draws a line using <see cref="Tao.OpenGl.Gl"/> commands.
		/// </summary>
		/// <param name="start_x">The x coordinate of the starting point.</param>
		/// <param name="start_y">The y coordinate of the starting point.</param>
		/// <param name="start_z">The z coordinate of the starting point.</param>
		/// <param name="end_x">The x coordinate of the end point.</param>
		/// <param name="end_y">The y coordinate of the end point.</param>
		/// <param name="end_z">The z coordinate of the end point.</param>
		public static void Line(double start_x, double start_y, double start_z, double end_x, double end_y, double end_z)
		{
			// Issues a single GL_LINES pair between glBegin and glEnd; must not be called while
			// another glBegin is open, since OpenGL does not allow nested begin/end blocks.
			glBegin(GL_LINES);
			glVertex3d(start_x, start_y, start_z);
			glVertex3d(end_x, end_y, end_z);
			glEnd();
		}
		/// <summary>
		/// Draws a line using <see cref="Tao.OpenGl.Gl"/> commands.
		/// </summary>
		/// <param name="p1">The starting point.</param>
		/// <param name="p2">The end point.</param>
		public static void Line(Vector2D p1, Vector2D p2)
		{
			// Emits 2D vertices, so the line lies in the z = 0 plane of the current modelview
			// transform.
			glBegin(GL_LINES);
			glVertex2d(p1.X, p1.Y);
			glVertex2d(p2.X, p2.Y);
			glEnd();
		}
		/// <summary>
		/// Draws a line using <see cref="Tao.OpenGl.Gl"/> commands.
		/// </summary>
		/// <param name="p1">The starting point.</param>
		/// <param name="p2">The end point.</param>
		public static void Line(Vector3D p1, Vector3D p2)
		{
			glBegin(GL_LINES);
			glVertex3d(p1.X, p1.Y, p1.Z);
			glVertex3d(p2.X, p2.Y, p2.Z);
			glEnd();
		}
		#endregion
		#region Rectangle
		/// <summary>
		/// Draws a rectangle using <see cref="Tao.OpenGl.Gl"/> commands.
		/// </summary>
		/// <param name="left">The x coordinate of the left side of the rectangle.</param>
		/// <param name="bottom">The y coordinate of the bottom side of the rectangle.</param>
		/// <param name="right">The x coordinate of the right side of the rectangle.</param>
		/// <param name="top">The y coordinate of the top side of the rectangle.</param>
		public static void Rectangle(double left, double bottom, double right, double top)
		{
			// Only the vertices are issued; whether the quad is filled or outlined depends on the
			// polygon mode already in effect, which is why the Filled variants set it first.
			glBegin(GL_QUADS);
			glVertex2d(left, bottom);
			glVertex2d(right, bottom);
			glVertex2d(right, top);
			glVertex2d(left, top);
			glEnd();
		}
		/// <summary>
		/// Draws a rectangle using <see cref="Tao.OpenGl.Gl"/>.
		/// </summary>
		/// <param name="lower_left">The coordinates of the lower left corner of the rectangle.</param>
		/// <param name="upper_right">The coordinates of the upper right corner of the rectangle.</param>
		public static void Rectangle(Vector2D lower_left, Vector2D upper_right)
		{
			// Corners are emitted counter-clockwise when lower_left really is lower and left of
			// upper_right; swapped corners flip the winding, which matters if face culling is
			// enabled.
			glBegin(GL_QUADS);
			glVertex2d(lower_left.X, lower_left.Y);
			glVertex2d(upper_right.X, lower_left.Y);
			glVertex2d(upper_right.X, upper_right.Y);
			glVertex2d(lower_left.X, upper_right.Y);
			glEnd();
		}
		/// <summary>
		/// Draws a filled rectangle using <see cref="Tao.OpenGl.Gl"/>.
		/// </summary>
		/// <param name="left">The x coordinate of the left side of the rectangle.</param>
		/// <param name="bottom">The y coordinate of the bottom side of the rectangle.</param>
		/// <param name="right">The x coordinate of the right side of the rectangle.</param>
		/// <param name="top">The y coordinate of the top side of the rectangle.</param>
		public static void FilledRectangle(double left, double bottom, double right, double top)
		{
			// This changes global polygon mode and does not restore it, so later polygons are also
			// drawn filled until someone resets it.
			glPolygonMode(GL_FRONT_AND_BACK, GL_FILL);
			Rectangle(left, bottom, right, top);
		}
		/// <summary>
		/// Draws a filled rectangle using <see cref="Tao.OpenGl.Gl"/>.
		/// </summary>
		/// <param name="lower_left">The coordinates of the lower left corner of the rectangle.</param>
		/// <param name="upper_right">The coordinates of the upper right corner of the rectangle.</param>
		public static void FilledRectangle(Vector2D lower_left, Vector2D upper_right)
		{
			// Like the other overload, the fill mode stays set after this call returns.
			glPolygonMode(GL_FRONT_AND_BACK, GL_FILL);
			Rectangle(lower_left, upper_right);
		}
		#endregion
		#region CoordinateAxes
		/// <summary>
		/// Renders 3D coordinate axes.
		/// </summary>
		/// <param name="line_length">The length of the coordinate axes.</param>
		/// <param name="line_width">The width of the coordinate axes.</param>
		public static void CoordinateAxes(double line_length, float line_width)
		{
			// glLineWidth may not be called inside glBegin/glEnd, so it has to come before the
			// block; the width stays in effect after the call.
			glLineWidth(line_width);
			glBegin(GL_LINES);
			// Color is per vertex, so each glColor3d applies to the following pair: x red, y
			// green, z blue. The last color (blue) remains the current color afterwards.
			glColor3d(1, 0, 0);
			glVertex3d(0, 0, 0);
			glVertex3d(line_length, 0, 0);
			glColor3d(0, 1, 0);
			glVertex3d(0, 0, 0);
			glVertex3d(0, line_length, 0);
			glColor3d(0, 0, 1);
			glVertex3d(0, 0, 0);
			glVertex3d(0, 0, line_length);
			glEnd();
		}
		/// <summary>
		/// Renders 3D coordinate axes with line width of 1.
		/// </summary>
		/// <param name="line_length">The length of the coordinate axes.</param>
		public static void CoordinateAxes(double line_length)
		{
			CoordinateAxes(line_length, 1.0f);
		}
		#endregion
		#region Vertex
		/// <summary>
		/// Adds a vertex to the current path (see Gl.glBegin and Gl.glEnd).
		/// </summary>
		/// <param name="vector">The 2D coordinates of the vertex to be added.</param>
		public static void Vertex(Vector2D vector)
		{
			// Valid only between a caller's glBegin and glEnd, for example after
			// BeginTriangleStrip.
			glVertex2d(vector.X, vector.Y);
		}
		/// <summary>
		/// Adds a vertex to the current path (see Gl.glBegin and Gl.glEnd).
		/// </summary>
		/// <param name="vector">The 3D coordinates of the vertex to be added.</param>
		public static void Vertex(Vector3D vector)
		{
			glVertex3d(vector.X, vector.Y, vector.Z);
		}
		#endregion
		#region Circle
		/// <summary>
		/// Invokes <see cref="glBegin"/> with <see cref="GL_POLYGON"/> and touches the positions of
		/// the unit circle in a loop with the parameter resolution times, then calls <see cref="glEnd"/>, 
		/// effectively using <see cref="glVertex2d"/> resolution times.
		/// </summary>
		/// <param name="resolution">
		/// The resolution of the circle, i.e. how many vertices will be created.
		/// </param>
		public static void Circle(int resolution)
		{
			// Zero would divide by zero in the step below; a negative count would never reach the
			// != loop bound.
			Ensure.IsPositive(resolution, nameof(resolution));

			// Angles are in radians despite the names; for example, resolution 4 gives a step of
			// pi/2 and the vertices (1,0), (0,1), (-1,0), (0,-1).
			double delta_degree = 2 * System.Math.PI / resolution;
			double curr_degree = 0.0;

			glBegin(GL_POLYGON);
			// GL_POLYGON closes the shape itself, so the starting point is not repeated and
			// exactly resolution vertices are sent.
			for (int i = 0; i != resolution; i++)
			{
				glVertex2d(System.Math.Cos(curr_degree), System.Math.Sin(curr_degree));
				curr_degree += delta_degree;
			}
			glEnd();
		}
		/// <summary>
		/// Invokes <see cref="glBegin"/> with <see cref="GL_LINE_STRIP"/> and touches the portions of
		/// the unit circle located between <paramref name="begin_degree"/> and 
		/// <paramref name="end_degree"/> in a loop with the parameter resolution + 1 times, then
		/// calls <see cref="glEnd"/>, effectively using <see cref="glVertex2d"/> resolution + 1
		/// times.
		/// </summary>
		/// <param name="begin_degree">The degree where the drawing should start.</param>
		/// <param name="end_degree">The degree where the drawing should end.</param>
		/// <param name="resolution">
		/// The resolution of the circle section, i.e. how many segments will be created.
		/// </param>
		public static void CircleSection(double begin_degree, double end_degree, int resolution)
		{
			// The bounds are in radians: begin must lie in [0, 2pi] and end in [begin, 2pi], so an
			// arc never wraps past 2pi.
			Ensure.IsNonNegative(begin_degree, nameof(begin_degree));
			Ensure.IsLessThanOrEqualTo(begin_degree, nameof(begin_degree), 2.0 * System.Math.PI, "2Pi");
			Ensure.IsGreaterThanOrEqualTo(end_degree, nameof(end_degree), begin_degree, nameof(begin_degree));
			Ensure.IsLessThanOrEqualTo(end_degree, nameof(end_degree), 2.0 * System.Math.PI, "2Pi");
			Ensure.IsPositive(resolution, nameof(resolution));

			// end == begin gives a zero step, and all resolution + 1 vertices fall on the same
			// point.
			double delta_degree = (end_degree - begin_degree) / resolution;
			double curr_degree = begin_degree;

			glBegin(GL_LINE_STRIP);
			// The <= runs resolution + 1 times so the strip reaches end_degree; for example, begin
			// 0, end pi and resolution 2 give vertices at 0, pi/2 and pi.
			for (int i = 0; i <= resolution; i++)
			{
				glVertex2d(System.Math.Cos(curr_degree), System.Math.Sin(curr_degree));
				curr_degree += delta_degree;
			}
			glEnd();
		}
		#endregion
		/// <summary>
		/// Starts a primitive of type <see cref="GL_TRIANGLE_STRIP"/>.
		/// </summary>
		public static void BeginTriangleStrip()
		{
			// Must be paired with End(); the vertices between them alternate to form consecutive
			// triangles.
			glBegin(GL_TRIANGLE_STRIP);
		}
		/// <summary>
		/// Terminates a primitive, depending on the previously called primitive-opening method.
		/// </summary>
		public static void End()
		{
			glEnd();
		}
	}
}
