using Tao.OpenGl;
using System.Drawing;
using Zennorio.ArborSonic3D;
using Zennorio.Model.Math;
using Zennorio.ArborSonic3D.Utils;

namespace Zennorio.View
{
	/// <summary>
	/// Decoration is an extra information that can be added to a VelocityPlane or a VelocityCircle
	/// A decoration is graphical information that helps to understand if the atmospheric scenario has been correctly defined
	/// </summary>
	internal class Decoration
	{
		/// <summary>
		/// Only Offset can be changed after construction, so a decoration can be moved but not
		/// restyled.
		/// </summary>
		public bool Visible { get; }

		public Vector3D Offset { get; set; }
		public bool HintLineVisible { get; }
		public float HintLineWidth { get;}
		public Color HintLineColor { get; }

		public IRenderer Renderer { get; }

		public Decoration(bool visible, Vector3D offset, bool hint_line_visible, float hint_line_width, Color hint_line_color, IRenderer renderer)
		{
			Visible = visible;
			Offset = offset;
			HintLineVisible = hint_line_visible;
			HintLineWidth = hint_line_width;
			HintLineColor = hint_line_color;
			Renderer = renderer;
		}

		/// <summary>
		/// This constructor makes a visible decoration that always shows a hint line.
		/// </summary>
		public Decoration(Vector3D offset, float hint_line_width, Color hint_line_color, IRenderer renderer): this(true, offset, true, hint_line_width, hint_line_color, renderer) { }

		/// <summary>
		/// This constructor makes a visible decoration without a hint line; its width and colour
		/// are never read.
		/// </summary>
		public Decoration(Vector3D offset, IRenderer renderer): this(true, offset, false, 0.0f, new Color(), renderer) { }
	}
}
