/*
 * Holds an image as a tightly packed RGBA byte array in bottom-up row order, so that glDrawPixels
 * can draw it directly. FromBitmap copies a GDI+ bitmap into that layout, swapping the channel
 * order and flipping the rows. Render then moves the raster position to Position and draws there.
 */
using System;
using System.Drawing;
using Rectangle = System.Drawing.Rectangle;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using Tao.OpenGl;

using Zennorio.Model.Math;

namespace Zennorio.View
{
    class Picture : IPicture, IRenderer
    {
        byte[] pic;

        /// <summary>
        /// Private, so instances come only from FromBitmap. A width or height of zero or less
        /// throws. The array holds 4 bytes per pixel, so 2 x 3 gives 24 bytes.
        /// </summary>
        Picture(int width, int height)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentOutOfRangeException(
                  "Picture size must be positive."
                );
            }

            Width = width;
            Height = height;
            pic = new byte[Width * Height * 4];
        }

        public static Picture FromBitmap(Bitmap bmp)
        {
            Picture pic = new Picture(bmp.Width, bmp.Height);

            // Locks the whole bitmap as 32-bit ARGB, so each source row is Width * 4 bytes long,
            // which the colorIdx arithmetic below relies on.
            BitmapData bmp_data = bmp.LockBits(
              new Rectangle(0, 0, pic.Width, pic.Height),
              ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb
            );

            try
            {
                for (int y = 0; y != pic.Height; ++y)
                {
                    // Texture bitmaps are upside-down in memory
                    for (int x = 0; x != pic.Width; ++x)
                    {
                        // Source row y lands in destination row Height - y - 1. With Height 3 and
                        // Width 2, pixel (1, 0) goes to byte ((3 - 0 - 1) * 2 + 1) * 4 = 20.
                        int idx = ((pic.Height - y - 1) * pic.Width + x) * 4;
                        int colorIdx = (y * pic.Width + x) * 4;

                        // Position in memory:
                        // R = 2, G = 1, B = 0, A = 3
                        // Position in OpenGL:
                        // R = 0, G = 1, B = 2, A = 3
                        pic.pic[idx + 0] = Marshal.ReadByte(
                          bmp_data.Scan0, colorIdx + 2
                        ); // R
                        pic.pic[idx + 1] = Marshal.ReadByte(
                          bmp_data.Scan0, colorIdx + 1
                        ); // G
                        pic.pic[idx + 2] = Marshal.ReadByte(
                          bmp_data.Scan0, colorIdx + 0
                        ); // B
                        pic.pic[idx + 3] = Marshal.ReadByte(
                          bmp_data.Scan0, colorIdx + 3
                        ); // A
                    }
                }
            }
            finally
            {
                bmp.UnlockBits(bmp_data);
            }

            return pic;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public Vector3D Position { get; set; }

        /// <summary>
        /// The four parameters are not used; the pixels go to the current raster position.
        /// </summary>
        public void Draw(float origo_x, float origo_y, float move_x, float move_y)
        {
            // The array rows are packed without padding, so unpack alignment is set to 1 before GL
            // reads them.
            Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);
            Gl.glDrawPixels(
              Width, Height, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, pic
            );
        }

        public void Render()
        {
            Transformation.RasterPosition(Position);
            Draw(0f, 0f, 0f, 0f);
        }
    }
}
