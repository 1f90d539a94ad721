/*
 * Base for surfaces that OpenGL draws into. A static field shared by all targets records which one
 * is active, so activating one makes every other target report IsActive false. Each target
 * remembers an ActiveWindow, set by RenderWindow.Activate, whose viewport is re-applied whenever
 * the target is activated. CopyBuffer reads pixels from the GL read buffer into a bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using Tao.OpenGl;

namespace Zennorio.View
{
    using Gl = Tao.OpenGl.Gl;

    public abstract class RenderTarget
    {
        static RenderTarget active_rt;

        public abstract void Flush();

        public abstract Size BufferSize { get; }

        public bool IsActive
        {
            get { return active_rt == this; }
        }

        public virtual void Activate()
        {
            // The window's Reset runs after active_rt is set, so its viewport applies to this
            // target.
            active_rt = this;

            if (ActiveWindow != null)
            {
                ActiveWindow.Reset();
            }
        }

        public event EventHandler BufferSizeChanged;

        protected void OnBufferSizeChanged()
        {
            EventHandler hdl = BufferSizeChanged;

            if (hdl != null)
            {
                hdl(this, EventArgs.Empty);
            }
        }

        public virtual void CopyBuffer(Rectangle source, Point dest, Bitmap bmp)
        {
            // Source is in GL buffer pixels. With a 100 x 100 buffer, (0, 0, 10, 10) passes and
            // (95, 0, 10, 10) throws, since Right is 105.
            if (source.Left < 0 || source.Top < 0
              || source.Right > BufferSize.Width || source.Bottom > BufferSize.Height)
            {
                throw new ArgumentOutOfRangeException(
                  "Source rectangle must be inside the buffer."
                );
            }

            // The source size must also fit at dest within the bitmap: a 10 x 10 source at (95, 0)
            // in a 100-wide bitmap throws.
            if (dest.X < 0 || dest.Y < 0
              || dest.X + source.Width > bmp.Width || dest.Y + source.Height > bmp.Height)
            {
                throw new ArgumentOutOfRangeException(
                  "Destination rectangle must be inside the bmp."
                );
            }

            BitmapData bmp_data = bmp.LockBits(
              new Rectangle(dest, source.Size), ImageLockMode.WriteOnly,
              PixelFormat.Format32bppArgb
            );

            // Reads from the current OpenGL read buffer, so this target must be active. GL_BGRA
            // matches the memory order of Format32bppArgb.
            // glReadPixels fills rows bottom-up, so each row is read on its own and written to the
            // mirrored row of the locked area, using the bitmap's stride.
            for (int row = 0; row < source.Height; row++)
            {
                // With source.Height 4, GL row source.Y is written to locked row 3 and row
                // source.Y + 3 to locked row 0.
                Gl.glReadPixels(
                  source.X, source.Y + row, source.Width, 1,
                  Gl.GL_BGRA, Gl.GL_UNSIGNED_BYTE,
                  new IntPtr(bmp_data.Scan0.ToInt64() + (long)(source.Height - 1 - row) * bmp_data.Stride)
                );
            }

            bmp.UnlockBits(bmp_data); // Unlocks and copies memory back
        }

        public virtual void CopyBuffer(Point source, Bitmap bmp)
        {
            // Copies a region the size of the whole bitmap, starting at source, into the bitmap's
            // top-left corner.
            CopyBuffer(
              new Rectangle(source, bmp.Size),
              Point.Empty, bmp
            );
        }

        public virtual RenderWindow GetFullWindow()
        {
            return new AutoResizingWindow(this);
        }

        public virtual RenderWindow GetWindow(Rectangle rect)
        {
            return new RenderWindow(this, rect);
        }

        public RenderWindow ActiveWindow { get; internal set; }

        protected RenderTarget()
        {
        }
    }
}
