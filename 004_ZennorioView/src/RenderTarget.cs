/*
 * Base for surfaces that OpenGL draws into. One static field tracks the single active target
 * across all instances; Activate makes this target active and reapplies its active window's
 * viewport. CopyBuffer reads pixels back from GL into a bitmap, and GetFullWindow or GetWindow
 * create the windows that set viewports on it.
 */
using System;

using Tao.OpenGl;
using Tao.Platform.Windows;

using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Zennorio.View {

	public abstract class RenderTarget {

		private static RenderTarget active_rt = null;


		public abstract void Flush();

		public abstract Size BufferSize { get; }

		public bool IsActive {
			get { return active_rt == this; }
		}

		public virtual void Activate() {
			active_rt = this;
			if (ActiveWindow != null) {
				ActiveWindow.Reset();
			}
		}



		public event EventHandler BufferSizeChanged;


		protected void OnBufferSizeChanged() {
			var ev = BufferSizeChanged;
			if (ev != null)
			{
				ev(this, EventArgs.Empty);
			}
		}



		public virtual void CopyBuffer(Rectangle source, Point dest, Bitmap bmp) {
			if (source.Left < 0 || source.Top < 0 ||
				source.Right > BufferSize.Width ||
				source.Bottom > BufferSize.Height)
			{
				throw new ArgumentOutOfRangeException(
					"Source rectangle must be inside the buffer.");
			}
			if (dest.X < 0 || dest.Y < 0 || dest.X + source.Width > bmp.Width ||
				dest.Y + source.Height > bmp.Height)
			{
				throw new ArgumentOutOfRangeException(
					"Destination rectangle must be inside the bmp.");
			}

			BitmapData data = bmp.LockBits(
				new Rectangle(dest, source.Size),
				ImageLockMode.WriteOnly,
				PixelFormat.Format32bppArgb);
			// 4 bytes per pixel: GL_BGRA with unsigned bytes matches the memory layout of
			// Format32bppArgb, so rows copy with no per-pixel swizzle.
			int rowBytes = source.Width * 4;
			byte[] pixels = new byte[rowBytes * source.Height];
			GCHandle handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
			try {
				// glReadPixels treats X and Y as the lower-left corner in window coordinates, so
				// source.Y counts from the bottom of the buffer.
				Gl.glReadPixels(source.X, source.Y, source.Width, source.Height,
					Gl.GL_BGRA, Gl.GL_UNSIGNED_BYTE, handle.AddrOfPinnedObject());
			} finally {
				handle.Free();
			}

			// GL rows run bottom-up; they are written into the locked region in top-down order.
			for (int y = 0; y < source.Height; y++) {
				// For a 3-row copy, GL rows 2, 1, 0 fill locked rows 0, 1, 2; the destination
				// steps by Stride rather than rowBytes, since locked rows may be padded.
				Marshal.Copy(pixels, (source.Height - 1 - y) * rowBytes,
					new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), rowBytes);
			}
			bmp.UnlockBits(data);
		}


		public virtual void CopyBuffer(Point source, Bitmap bmp) {
			CopyBuffer(new Rectangle(source, bmp.Size), Point.Empty, bmp);
		}



		public virtual RenderWindow GetFullWindow() {
			return new AutoResizingWindow(this);
		}


		public virtual RenderWindow GetWindow(Rectangle rect) {
			return new RenderWindow(this, rect);
		}



		public RenderWindow ActiveWindow { get; internal set; }

	}

}
