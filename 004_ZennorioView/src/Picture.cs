/*
 * Holds an image as a bottom-up RGBA byte array copied from a GDI+ bitmap, and draws it with
 * glDrawPixels at a raster position. FromBitmap is the only way to build one; Render places the
 * raster at Position and then calls Draw.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using Tao.OpenGl;

using Zennorio.Model.Math;

namespace Zennorio.View {

	public class Picture : IPicture, IRenderer {

		private byte[] pic;


		private Picture(int width, int height) {
			if (width <= 0 || height <= 0) {
				throw new ArgumentOutOfRangeException(
					"Picture size must be positive.");
			}
			this.Width = width;
			this.Height = height;
			pic = new byte[Width * Height * 4]; // RGBA
		}



		public static Picture FromBitmap(Bitmap bmp) {
			Picture ret = new Picture(bmp.Width, bmp.Height);

			BitmapData data = bmp.LockBits(
				new Rectangle(0, 0, ret.Width, ret.Height),
					ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

			try {
				for (int y = 0; y != ret.Height; y++) {
					for (int x = 0; x != ret.Width; x++) {
						// Rows are flipped: bitmap row 0 (the top) lands in the last row of pic,
						// because glDrawPixels fills upward from the raster position.
						// Format32bppArgb keeps bytes as B, G, R, A in memory, so offsets 2, 1, 0,
						// 3 reorder them to R, G, B, A.
						int idx = ((ret.Height - y - 1) * ret.Width + x) * 4;
						int didx = (y * ret.Width + x) * 4;
						ret.pic[idx] =
							Marshal.ReadByte(data.Scan0, didx + 2);
						ret.pic[idx + 1] =
							Marshal.ReadByte(data.Scan0, didx + 1);
						ret.pic[idx + 2] =
							Marshal.ReadByte(data.Scan0, didx);
						ret.pic[idx + 3] =
							Marshal.ReadByte(data.Scan0, didx + 3);
					}
				}
			}
			finally {
				bmp.UnlockBits(data);
			}

			return ret;
		}



		public int Width { get; private set; }
		public int Height { get; private set; }

		public Vector3D Position { get; set; }



		public void Draw(float origo_x, float origo_y,
			float move_x, float move_y)
		{
			Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);
			Gl.glDrawPixels(Width, Height, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, pic);
		}


		public void Render() {
			Transformation.RasterPosition(Position);
			Draw(0f, 0f, 0f, 0f);
		}
	}

}
