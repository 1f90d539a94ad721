using System;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Model.Math;
using Tao.OpenGl;

namespace Zennorio.View
{
	/// <summary>
	/// Renders a <see cref="System.String"/> using <see cref="Text"/> and <see cref="GL"/> commands.
	/// </summary>
	class Label : IRenderer
	{
		/// <summary>
		/// Initializes a new instance of <see cref="Label"/>.
		/// </summary>
		public Label()
		{
			TextColor = Color.Black;
			TextAlignment = System.Drawing.ContentAlignment.BottomLeft;
			FrameColor = Color.Black;
			BackgroundColor = Color.White;
		}
		/// <summary>
		/// Initializes a new instance of <see cref="Label"/> with the specified <see cref="System.String"/>
		/// and <see cref="IRasterFont"/> instances.
		/// </summary>
		/// <param name="text">The <see cref="System.String"/> to be rendered.</param>
		/// <param name="font">The <see cref="IRasterFont"/> instance to be used.</param>
		public Label(string text, IRasterFont font) : this()
		{
			Text = text;
			Font = font;
		}

		/// <summary>
		/// Gets or sets the offset of the center of the bounding rectangle of the <see cref="Label"/>
		/// from the origin of the current OpenGL viewport.
		/// </summary>
		public Vector3D Offset { get; set; }

		/// <summary>
		/// Gets or sets the text to be rendered.
		/// </summary>
		public string Text { get; set; }
		/// <summary>
		/// Gets or sets the <see cref="IRasterFont"/> to be used during rendering.
		/// </summary>
		public IRasterFont Font { get; set; }
		/// <summary>
		/// Gets or sets the color of the text.
		/// </summary>
		public Color TextColor { get; set; }
		/// <summary>
		/// Gets or sets the alignment of the text within <see cref="Label"/>.
		/// </summary>
		public System.Drawing.ContentAlignment TextAlignment { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether the frame around <see cref="Label"/> is visible.
		/// </summary>
		public bool FrameVisible { get; set; }
		/// <summary>
		/// Gets or sets the color of the frame around <see cref="Label"/>.
		/// </summary>
		public Color FrameColor { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether the background color of <see cref="Label"/> is visible.
		/// </summary>
		public bool BackgroundVisible { get; set; }
		/// <summary>
		/// Gets or sets the background color of <see cref="Label"/>.
		/// </summary>
		public Color BackgroundColor { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether the <see cref="Label"/> has always to be visible.
		/// </summary>
		public bool AlwaysVisible { get; set; }

		public const int DefaultBoundingBoxPadding = 10;
		/// <summary>
		/// Gets or sets the extra space around the bounding rectangle of the displayed text.
		/// </summary>
		public int BoundingBoxPadding { get; set; } = DefaultBoundingBoxPadding;

		/// <summary>
		/// Renders the text in the bounding box using the opttions set.
		/// </summary>
		public void Render()
		{
			// The translation is undone at the end by the opposite offset rather than a matrix
			// push and pop, so an exception between the two leaves the modelview shifted.
			Gl.glTranslated(Offset.X, Offset.Y, Offset.Z);

			int current_depth_test = 0;
			Gl.glGetBooleanv(Gl.GL_DEPTH_TEST, out current_depth_test);
			// Depth testing is disabled only for AlwaysVisible and only if it was on, so the
			// restore below returns it to the caller's state.
			if (AlwaysVisible && current_depth_test == 1)
			{
				Gl.glDisable(Gl.GL_DEPTH_TEST);
			}

			System.Drawing.Rectangle bb = Font.TextBoundingBox(Text);
			// A negative padding selects proportional growth instead: 100x20 becomes 120x56.
			if (BoundingBoxPadding >= 0)
			{
				bb.Width = bb.Width + BoundingBoxPadding;
				bb.Height = bb.Height + BoundingBoxPadding;
			}
			else
			{
				bb.Width = (int)Math.Round(bb.Width * 1.2);
				bb.Height = (int)Math.Round(bb.Height * 2.8);
			}
			int xoffset = 0;
			// xoffset and yoffset act as the bitmap origin, so a larger value moves the box left
			// or down from the raster position.
			if (TextAlignment == System.Drawing.ContentAlignment.BottomCenter
				|| TextAlignment == System.Drawing.ContentAlignment.MiddleCenter
				|| TextAlignment == System.Drawing.ContentAlignment.TopCenter)
			{
				xoffset = bb.Width / 2;
			}
			else if (TextAlignment == System.Drawing.ContentAlignment.BottomRight
				|| TextAlignment == System.Drawing.ContentAlignment.MiddleRight
				|| TextAlignment == System.Drawing.ContentAlignment.TopRight)
			{
				xoffset = bb.Width;
			}
			int yoffset = 0;
			if (TextAlignment == System.Drawing.ContentAlignment.MiddleLeft
				|| TextAlignment == System.Drawing.ContentAlignment.MiddleCenter
				|| TextAlignment == System.Drawing.ContentAlignment.MiddleRight)
			{
				yoffset = bb.Height / 2;
			}
			else if (TextAlignment == System.Drawing.ContentAlignment.TopLeft
				|| TextAlignment == System.Drawing.ContentAlignment.TopCenter
				|| TextAlignment == System.Drawing.ContentAlignment.TopRight)
			{
				yoffset = bb.Height;
			}

			if (FrameVisible || BackgroundVisible)
			{
				// MonoBitmap rounds the width up to a multiple of 8, so the filled area can be up
				// to 7 pixels wider than bb.Width.
				MonoBitmap mb = new MonoBitmap(bb.Width, bb.Height, false);
				if (BackgroundVisible)
				{
					for (int y = 0; y != mb.Height; ++y)
					{
						for (int x = 0; x != mb.Width; ++x)
						{
							mb[x, y] = true;
						}
					}
					BackgroundColor.Use();
					Gl.glRasterPos3d(0, 0, 0);
					mb.Draw(xoffset, yoffset, 0, 0);
				}
				if (FrameVisible)
				{
					if (BackgroundVisible)
					{
						// The background fill is reused by clearing its interior, which leaves a
						// one-pixel border in the bitmap.
						for (int y = 1; y != mb.Height - 1; ++y)
						{
							for (int x = 1; x != mb.Width - 1; ++x)
							{
								mb[x, y] = false;
							}
						}
					}
					else
					{
						for (int y = 0; y != mb.Height; ++y)
						{
							for (int x = 0; x != mb.Width; ++x)
							{
								mb[x, y] = (y == 0 || x == 0 || y == mb.Height - 1 || x == mb.Width - 1);
							}
						}
					}
					FrameColor.Use();
					Gl.glRasterPos3d(0, 0, 0);
					mb.Draw(xoffset, yoffset, 0, 0);
				}
			}
			TextColor.Use();
			// glRasterPos is transformed by the current matrices, so the label is anchored at
			// Offset in scene space while its size stays in screen pixels.
			Gl.glRasterPos3d(0, 0, 0);
			const int sidePadding = 5;
			// Moves the raster position by the pixel offsets; bb.Y adjusts for the font's own
			// baseline offset in the bounding box.
			Transformation.RasterPixelTranslate(sidePadding - xoffset, sidePadding - yoffset + bb.Y);
			Font.DrawText(Text, false);

			if (AlwaysVisible && current_depth_test == 1)
			{
				Gl.glEnable(Gl.GL_DEPTH_TEST);
			}
			Gl.glTranslated(-Offset.X, -Offset.Y, -Offset.Z);
		}
	}
}
