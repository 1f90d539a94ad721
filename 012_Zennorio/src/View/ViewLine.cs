using Zennorio.Model.Math;

namespace Zennorio.View
{
	/// <summary>
	/// Renders a line using <see cref="Tao.OpenGl.Gl"/> commands.
	/// </summary>
	class ViewLine : IRenderer
	{
		/// <summary>
		/// Gets or sets the starting point of the line in the XY plane.
		/// </summary>
		public Vector2D Point1
		{
			get;
			set;
		}
		/// <summary>
		/// Gets or sets the end point of the line in the XY plane.
		/// </summary>
		public Vector2D Point2
		{
			get;
			set;
		}
		/// <summary>
		/// Gets or sets the constant Z coordinate of the line.
		/// </summary>
		public double Z
		{
			get;
			set;
		}
		/// <summary>
		/// Gets or sets the color to be used when rendering the line.
		/// </summary>
		public Color Color
		{
			get;
			set;
		} = Color.White;

		/// <summary>
		/// Gets or sets the width of the line.
		/// </summary>
		public float Width
		{
			get;
			set;
		} = 1;

		/// <summary>
		/// Gets or sets a value indicating whether the line is visible.
		/// </summary>
		public bool IsVisible
		{
			get;
			set;
		} = true;

		private bool GL_LineSmooth
		{
			get
			{
				int _status;
				Tao.OpenGl.Gl.glGetBooleanv(Tao.OpenGl.Gl.GL_LINE_SMOOTH, out _status);
				return (_status == 1) ? true : false;
			}
			set
			{
				if (value)
				{
					Tao.OpenGl.Gl.glEnable(Tao.OpenGl.Gl.GL_LINE_SMOOTH);
				}
				else
				{
					Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_LINE_SMOOTH);
				}
			}
		}
		/// <summary>
		/// Uses <see cref="Tao.OpenGl.Gl"/> commands to render the line.
		/// </summary>
		public void Render()
		{
			if (!IsVisible)
				return;
			// Depth testing is turned off so the line draws over the scene; the prior state is
			// restored at the end.
			int current_depth_test = 0;
			Tao.OpenGl.Gl.glGetBooleanv(Tao.OpenGl.Gl.GL_DEPTH_TEST, out current_depth_test);
			if (current_depth_test == 1)
			{
				Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_DEPTH_TEST);
			}

			bool line_smooth_was_just_switched = false;
			// Smoothing is only switched back off if it was turned on here, so a state the caller
			// had set is left as it was.
			if (GL_LineSmooth == false)
			{
				GL_LineSmooth = true;
				line_smooth_was_just_switched = true;
			}

			Color.Use();
			// The line is drawn as a quad of the given width; Z is not passed, so the line is not
			// placed at that depth by this call.
			VelocityGraphRenderer.DrawQuad(Point1, Point2, Width);

			if (line_smooth_was_just_switched == true)
			{
				GL_LineSmooth = false;
			}

			if (current_depth_test == 1)
			{
				Tao.OpenGl.Gl.glEnable(Tao.OpenGl.Gl.GL_DEPTH_TEST);
			}
		}
	}
}
