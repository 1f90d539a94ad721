using System.Drawing;
namespace Zennorio.View
{
	/// <summary>
	/// Wraps a set of display properties of lines.
	/// </summary>
	class LineStyle
	{
		/// <summary>
		/// Constructs a <see cref="LineStyle"/> instance using a width of 1.
		/// </summary>
		public LineStyle()
		{
			// Without this, a float would default to 0, which is not a valid glLineWidth value.
			Width = 1.0f;
		}
		/// <summary>
		/// Gets or sets the color of the lines.
		/// </summary>
		public Color Color { get; set; }
		/// <summary>
		/// Gets or sets the width of the lines.
		/// </summary>
		public float Width { get; set; }
		/// <summary>
		/// Using <see cref="Tao.OpenGl.Gl"/>, this method sets the line width and color.
		/// </summary>
		public void Apply()
		{
			// Must be called outside glBegin/glEnd, because glLineWidth is not allowed inside one.
			Tao.OpenGl.Gl.glLineWidth(Width);
			Color.Use();
		}

		/// <summary>
		/// Using <see cref="Tao.OpenGl.Gl"/>, this method sets the color.
		/// </summary>
		public void UseColor()
		{
			Color.Use();
		}
	}
}
