/*
 * Holds a 32-bit ARGB bitmap in a PinnedBitmap and draws it at the OpenGL raster position.
 * FromText renders a string into it: background first, then a one-pixel frame written straight
 * into the byte buffer, then the text. The rows are then flipped, because glDrawPixels reads the
 * bottom row first. MeasureTextMetrics measures text with the same StringFormat used for drawing,
 * so the measured layout size fits the drawn text. Pixel offsets everywhere assume 4 bytes per
 * pixel, matching PixelFormat.
 */
using System;
using System.Drawing;
using Tao.OpenGl;
using Zennorio.ArborSonic3D.Utils;
using System.Runtime.InteropServices;
using Zennorio.Gui;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Zennorio.View {
	internal class WinFormsBitmap : IPicture, IDisposable {
		/// <summary>
		/// Every instance uses the one fixed PixelFormat, which the byte-offset math in this class
		/// relies on.
		/// </summary>
		internal WinFormsBitmap(int width, int height) {
			bitmap = new PinnedBitmap(width, height, PixelFormat);
		}

		internal static WinFormsBitmap FromText(string text, Font font, Color backColor, Color frameColor, Color textColor) {
			// Empty text or a null font measures as 0×0, so the size check in the other overload
			// throws for them.
			Size layoutSize = MeasureTextMetrics(text, font).LayoutSize;
			return FromText(text, font, layoutSize, new PointF(0, 0), backColor, frameColor, textColor);
		}
		internal static WinFormsBitmap FromText(string text, Font font, Size bitmapSize, PointF textLocation, Color backColor, Color frameColor, Color textColor) {
			if (bitmapSize.Width <= 0 || bitmapSize.Height <= 0)
				throw new ArgumentOutOfRangeException(nameof(bitmapSize));

			var bitmap = new WinFormsBitmap(bitmapSize.Width, bitmapSize.Height);
			using (var gr = Graphics.FromImage(bitmap.bitmap.Image)) {
				gr.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
				gr.CompositingQuality = CompositingQuality.HighQuality;

				var sysBackColor = ToSystemDrawingColor(backColor);
				// A background with zero alpha is not painted. The image is made transparent
				// instead, and the text is then drawn over it.
				if (sysBackColor.A == 0) {
					bitmap.bitmap.Image.MakeTransparent();
				} else {
					gr.Clear(sysBackColor);
				}

				// The frame is written byte by byte, covering only pixels on the outermost rows
				// and columns. It goes down before DrawString, so the text can draw over it.
				if (frameColor.A != 0f) {
					var sysFrameColor = ToSystemDrawingColor(frameColor);
					for (int y = 0; y < bitmapSize.Height; y++)
						for (int x = 0; x < bitmapSize.Width; x++)
							if (x == 0 || y == 0 || x == bitmapSize.Width - 1 || y == bitmapSize.Height - 1)
								bitmap.SetPixel(x, y, sysFrameColor);
				}

				using (var brush = new SolidBrush(ToSystemDrawingColor(textColor))) {
					using (var stringFormat = CreateStringFormat()) {
						gr.DrawString(text, font, brush, textLocation, stringFormat);
						// Flush(Sync) waits for GDI+ to finish drawing before the raw bytes are
						// flipped. Flipping must come last because all drawing above uses top-down
						// coordinates.
						gr.Flush(FlushIntention.Sync);
						bitmap.FlipVertically();
						return bitmap;
					}
				}
			}
		}

		private static StringFormat CreateStringFormat() {
			// Use the generic typographic formatting object as a base,
			// because GenericDefault is mutable and not thread-safe.
			var sf = (StringFormat)StringFormat.GenericTypographic.Clone();
			// The same flags serve measuring and drawing: trailing spaces count toward the width,
			// and text is neither wrapped nor clipped, so the measured size matches the rendered
			// one.
			sf.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces |
							  StringFormatFlags.NoWrap |
							  StringFormatFlags.NoClip;
			return sf;
		}

		private static int GetByteArraySize(Size pixelBufferSize) => pixelBufferSize.Width * pixelBufferSize.Height * bytesPerPixel;

		private System.Drawing.Color GetPixel(int x, int y) {
			int stride = this.bitmap.Stride;
			byte[] currPixelBuffer = this.bitmap.Bytes;
			int pixOffset = x * bytesPerPixel + y * stride;

			// https://msdn.microsoft.com/en-us/library/system.drawing.imaging.pixelformat.aspx
			// alpha, red, green, blue order, where blue is the least significant bits of the int
			byte a = currPixelBuffer[pixOffset];
			byte r = currPixelBuffer[pixOffset + 1];
			byte g = currPixelBuffer[pixOffset + 2];
			byte b = currPixelBuffer[pixOffset + 3];

			return System.Drawing.Color.FromArgb(b, g, r, a);
		}
		private void SetPixel(int x, int y, System.Drawing.Color color) {
			int stride = this.bitmap.Stride;
			byte[] currPixelBuffer = this.bitmap.Bytes;
			int pixOffset = x * bytesPerPixel + y * stride;

			// https://msdn.microsoft.com/en-us/library/system.drawing.imaging.pixelformat.aspx
			// alpha, red, green, blue order, where blue is the least significant bits of the int
			currPixelBuffer[pixOffset] = color.B;
			currPixelBuffer[pixOffset + 1] = color.G;
			currPixelBuffer[pixOffset + 2] = color.R;
			currPixelBuffer[pixOffset + 3] = color.A;
		}
		private void FlipVertically() {
			int stride = this.bitmap.Stride;
			int height = this.bitmap.Image.Height;
			byte[] currPixelBuffer = this.bitmap.Bytes;

			byte[] rowBuffer = new byte[stride];
			// Swaps rows from both ends toward the middle. With height 5, rows (0,4) and (1,3)
			// swap and row 2 stays put.
			for (int i = 0, j = height - 1; i < j; i++, j--) {
				System.Buffer.BlockCopy(currPixelBuffer, i * stride, rowBuffer, 0, stride);
				System.Buffer.BlockCopy(currPixelBuffer, j * stride, currPixelBuffer, i * stride, stride);
				System.Buffer.BlockCopy(rowBuffer, 0, currPixelBuffer, j * stride, stride);
			}
		}

		public bool IsDisposed => this.bitmap.IsDisposed;
		private void ThrowIfDisposed() {
			if (this.IsDisposed)
				throw new ObjectDisposedException(null);
		}
		public void Dispose() => this.bitmap.Dispose();

		public int Width {
			get {
				this.ThrowIfDisposed();
				return this.bitmap.Image.Width;
			}
		}
		public int Height {
			get {
				this.ThrowIfDisposed();
				return this.bitmap.Image.Height;
			}
		}

		public void Draw(float orig_x, float orig_y, float move_x, float move_y) {
			this.ThrowIfDisposed();
			Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 4);
			// Gl.glBitmap moves
			Gl.glBitmap(0, 0, 0f, 0f, -orig_x, -orig_y, null);
			Gl.glDrawPixels(this.Width, this.Height, Gl.GL_BGRA, Gl.GL_UNSIGNED_BYTE, bitmap.Bytes);
			// move it back
			Gl.glBitmap(0, 0, 0f, 0f, orig_x + move_x, orig_y + move_y, null);
		}
		public static void CopyPixels(byte[] srcBuffer, Size srcSize, Bitmap dstBitmap, Point dstPos) {
			if (dstBitmap is null)
				throw new ArgumentNullException(nameof(dstBitmap));
			// srcSize must fit inside dstBitmap at dstPos, and srcBuffer is copied row by row,
			// so it should hold srcSize rows packed without padding.
			var data = dstBitmap.LockBits(new Rectangle(dstPos, srcSize), ImageLockMode.WriteOnly, PixelFormat);
			try {
				// Copying goes row by row because the destination stride can exceed the packed row
				// size; a width of 10 gives 40 bytes per row. UnlockBits is in finally so an error
				// never leaves the bitmap locked.
				int rowBytes = srcSize.Width * bytesPerPixel;
				for (int y = 0; y < srcSize.Height; y++)
					Marshal.Copy(srcBuffer, y * rowBytes, IntPtr.Add(data.Scan0, y * data.Stride), rowBytes);
			} finally {
				dstBitmap.UnlockBits(data);
			}
		}

		internal readonly record struct TextMetrics(
			SizeF LayoutSizeF,
			RectangleF InkBounds,
			float BaselineFromTop) {

			/// <summary>
			/// Both dimensions round up, so 20.3×13.1 becomes 21×14.
			/// </summary>
			internal Size LayoutSize =>
				new Size(
					(int)Math.Ceiling(LayoutSizeF.Width),
					(int)Math.Ceiling(LayoutSizeF.Height));
		}

		internal static TextMetrics MeasureTextMetrics(string text, Font font) {
			if (string.IsNullOrEmpty(text) || font == null)
				return new TextMetrics(SizeF.Empty, RectangleF.Empty, 0f);

			using var gr = Graphics.FromImage(MeasureBitmap);
			using var stringFormat = CreateStringFormat();

			SizeF layoutSize = gr.MeasureString(
				text, font, int.MaxValue, stringFormat);

			// Converts the font size from points to pixels at the measuring surface's DPI. For
			// example, 12 pt at 96 DPI gives 16 px.
			float emSize = font.SizeInPoints * gr.DpiY / 72.0f;

			using var path = new GraphicsPath();
			path.AddString(
				text,
				font.FontFamily,
				(int)font.Style,
				emSize,
				PointF.Empty,
				stringFormat);

			RectangleF inkBounds = path.GetBounds();

			// Some GDI+ builds may return empty bounds for whitespace-only strings.
			// Fall back to layout bounds in that case.
			if (inkBounds.Width <= 0f || inkBounds.Height <= 0f)
				inkBounds = new RectangleF(PointF.Empty, layoutSize);

			int emHeight = font.FontFamily.GetEmHeight(font.Style);
			// Scales the family's cell ascent from design units to pixels. Example: emSize 16,
			// ascent 1854, em height 2048 gives about 14.48 px from the top. A zero em height
			// yields 0.
			float baselineFromTop =
				emHeight == 0
					? 0f
					: emSize * font.FontFamily.GetCellAscent(font.Style) / emHeight;

			return new TextMetrics(layoutSize, inkBounds, baselineFromTop);
		}

		private static System.Drawing.Color ToSystemDrawingColor(View.Color c) {
			// Components run from 0 to 1 and are scaled to 0–255, rounded and clamped; 0.5 gives
			// 128 and 1.2 clamps to 255. FromArgb takes alpha first.
			int toInt(double d) => (int)Math.Round(255 * d);
			return System.Drawing.Color.FromArgb(Math.Max(0, Math.Min(255, toInt(c.A))), Math.Max(0, Math.Min(255, toInt(c.R))), Math.Max(0, Math.Min(255, toInt(c.G))), Math.Max(0, Math.Min(255, toInt(c.B))));
		}

		/// <summary>
		/// This 1×1 image exists only to supply a Graphics object for measuring, and it is shared
		/// by all calls.
		/// </summary>
		internal static System.Drawing.Bitmap MeasureBitmap = new System.Drawing.Bitmap(1, 1, PixelFormat.Format32bppArgb);
		
		// When changing this pixelformat, assure, that bytesPerPixel is set the appropriate value!
		// (CopyPixels & FlipVertically depends on this)
		private const PixelFormat PixelFormat = System.Drawing.Imaging.PixelFormat.Format32bppArgb;
		private const int bytesPerPixel = 4;
		private readonly PinnedBitmap bitmap;
	}
}
