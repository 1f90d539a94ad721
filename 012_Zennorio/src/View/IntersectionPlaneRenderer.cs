using System;
using System.Collections.Generic;
using Zennorio.Model.Math;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.View
{
	/// <summary>
	/// Renders a rectangle-like surface constructed from two lists of colors using
	/// <see cref="Tao.OpenGl.Gl"/> commands.
	/// </summary>
	class IntersectionPlaneRenderer : IRenderer
	{
		#region PublicProperties
		/// <summary>
		/// Gets or sets the upper left corner of the rectangle-like surface.
		/// </summary>
		public Vector3D UpperLeft
		{
			get;
			set;
		}
		/// <summary>
		/// Gets or sets the upper right corner of the rectangle-like surface.
		/// </summary>
		public Vector3D UpperRight
		{
			get;
			set;
		}
		/// <summary>
		/// Gets or sets the lower left corner of the rectangle-like surface.
		/// </summary>
		public Vector3D LowerLeft
		{
			get;
			set;
		}
		/// <summary>
		/// Gets or sets the lower right corner of the rectangle-like surface.
		/// </summary>
		public Vector3D LowerRight
		{
			get;
			set;
		}
		/// <summary>
		/// Gets or sets the list of colors which will be used when rendering the upper edge of
		/// the rectangle-like surface.
		/// </summary>
		public IList<Color> UpperPoints
		{
			get;
			set;
		}
		/// <summary>
		/// Gets or sets the list of colors which will be used when rendering the lower edge of
		/// the rectangle-like surface.
		/// </summary>
		public IList<Color> LowerPoints
		{
			get;
			set;
		}
		/// <summary>
		/// Gets or sets the transparency option which governs the rendering of the rectangle-like surface.
		/// </summary>
		public Transparency Transparency { get; set; }
		/// <summary>
		/// Gets or sets the opacity of the rectangle-like surface when <see cref="Transparency"/> is set
		/// to <see cref="Transparency.Fixed"/>.
		/// </summary>
		public float FixedTrancparency { get; set; }
		#endregion
		#region IRenderer
		/// <summary>
		/// Renders the rectangle-like surface using <see cref="Tao.OpenGl.Gl"/> commands.
		/// </summary>
		public void Render()
		{
			// A list with one color would divide by zero below and give an infinite or NaN step,
			// so each list needs at least two entries for a meaningful strip.
			Ensure.IsNotNullOrEmpty(UpperPoints, nameof(UpperPoints));
			Ensure.IsNotNullOrEmpty(LowerPoints, nameof(LowerPoints));

			Vector3D upperLeft = UpperLeft;
			Vector3D lowerLeft = LowerLeft;
			// With n colors there are n - 1 intervals; for example, 5 colors across 4 units give a
			// step of 1.
			Vector3D upperStep = (UpperRight - UpperLeft) / (UpperPoints.Count - 1);
			Vector3D lowerStep = (LowerRight - LowerLeft) / (LowerPoints.Count - 1);

			Draw.BeginTriangleStrip();
			// When the lists differ in length, the shorter edge stays at its last point and color
			// while the longer one advances, forming a fan at the end.
			int max_point_count = Math.Max(UpperPoints.Count, LowerPoints.Count);
			int upperLine = 0, lowerLine = 0;
			for (int i = 0; i != max_point_count; ++i)
			{
				// Lower and then upper vertex at each step, so the strip zigzags across the
				// surface and each pair of steps forms a quad.
				UseColor(LowerPoints[lowerLine]);
				Draw.Vertex(lowerLeft);

				UseColor(UpperPoints[upperLine]);
				Draw.Vertex(upperLeft);

				if (i < LowerPoints.Count - 1)
				{
					lowerLeft += lowerStep;
					++lowerLine;
				}
				if (i < UpperPoints.Count - 1)
				{
					upperLeft += upperStep;
					++upperLine;
				}
			}
			Draw.End();
		}

		private void UseColor(Color clr)
		{
			switch (Transparency)
			{
				// An unlisted Transparency value sets no color, so the vertex keeps the previous
				// current color.
				case Transparency.Opacque:
					clr.Use(1.0f);
					break;
				case Transparency.Fixed:
					clr.Use(FixedTrancparency);
					break;
				case Transparency.ColorSchemaDefined:
					clr.Use();
					break;
			}
		}
		#endregion
	}
}
