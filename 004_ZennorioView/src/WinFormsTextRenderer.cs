using System;
using System.Threading;
using System.Drawing;
using System.Drawing.Text;

namespace Zennorio.View {
	internal class WinFormsTextRenderer : IDisposable {
		private int _isDisposed;
		/// <summary>
		/// A CompareExchange with equal values acts as an atomic read of the disposed flag.
		/// </summary>
		public bool IsDisposed => Interlocked.CompareExchange(ref _isDisposed, 0, 0) != 0;
		private void ThrowIfDisposed() {
			if (this.IsDisposed)
				throw new ObjectDisposedException(null);
		}
		public void Dispose() {
			// If it returns 0, then we were the first to set IsDisposed
			// to true, so this is the thread that should call DisposeBitmap().
			int prevValueOfIsDisposed = Interlocked.Exchange(ref _isDisposed, 1);
			if (prevValueOfIsDisposed == 1)
				return;

			DisposeBitmap();
		}

		private WinFormsBitmap textBitmap;
		/// <summary>
		/// Changes only set flags. The bitmap is rebuilt lazily on the next render.
		/// </summary>
		private bool updateBitmap;
		private string _text;
		public string Text {
			get {
				this.ThrowIfDisposed();
				return _text;
			}
			set {
				this.ThrowIfDisposed();
				if (string.Equals(_text, value, StringComparison.Ordinal))
					return;
				_text = value;
				updateBitmap = true;
				// Only text and font affect the metrics. Colour changes only rebuild the bitmap.
				updateTextMetrics = true;
			}
		}
		private bool updateTextMetrics = true;
		private Font _font = DefaultFont;
		public Font Font {
			get {
				this.ThrowIfDisposed();
				return _font;
			}
			set {
				this.ThrowIfDisposed();
				if (_font == value)
					return;
				_font = value;
				updateBitmap = true;
				updateTextMetrics = true;
			}
		}
		private Color _textColor = Color.Black;
		public Color TextColor {
			get {
				this.ThrowIfDisposed();
				return _textColor;
			}
			set {
				this.ThrowIfDisposed();
				// Colours are compared by channel so that an equal value does not trigger a
				// rebuild.
				if (_textColor.A == value.A && _textColor.R == value.R && _textColor.G == value.G && _textColor.B == value.B)
					return;
				_textColor = value;
				updateBitmap = true;
			}
		}
		private Color _backColor = TransparentColor;
		public Color BackColor {
			get {
				this.ThrowIfDisposed();
				return _backColor;
			}
			set {
				this.ThrowIfDisposed();
				if (_backColor.A == value.A && _backColor.R == value.R && _backColor.G == value.G && _backColor.B == value.B)
					return;
				_backColor = value;
				updateBitmap = true;
			}
		}
		private Color _frameColor = TransparentColor;
		public Color FrameColor {
			get {
				this.ThrowIfDisposed();
				return _frameColor;
			}
			set {
				this.ThrowIfDisposed();
				if (_frameColor.A == value.A && _frameColor.R == value.R && _frameColor.G == value.G && _frameColor.B == value.B)
					return;
				_frameColor = value;
				updateBitmap = true;
			}
		}

		public bool IsVisible { get; set; } = true;

		private void DisposeBitmap() {
			this.textBitmap?.Dispose();
			this.textBitmap = null;
		}
		/// <summary>
		/// The alpha of 0 makes FromText leave the background transparent.
		/// </summary>
		internal static readonly Color TransparentColor = Color.FromRGBA(1, 1, 1, 0);
		private static readonly Font DefaultFont = new Font(FontFamily.GenericSansSerif, 9.25f, FontStyle.Regular, GraphicsUnit.Pixel);

		private void UpdateBitmapIfChanged() {
			if (!updateBitmap)
				return;

			updateBitmap = false;
			DisposeBitmap();
			// With empty text or no font, the old bitmap is released and nothing is drawn.
			if (string.IsNullOrEmpty(Text) || Font == null)
				return;

			var stringSize = bitmapSize;
			// A zero size means no explicit layout was set, so the measured text size is used.
			if (stringSize == new Size(0, 0))
				stringSize = TextMetrics.LayoutSize;

			textBitmap = WinFormsBitmap.FromText(Text, Font, stringSize, this.textLocation, BackColor, FrameColor, TextColor);
		}

		private Size bitmapSize = new Size(0, 0);
		private PointF textLocation = PointF.Empty;
		internal WinFormsBitmap.TextMetrics TextMetrics {
			get {
				this.ThrowIfDisposed();
				if (updateTextMetrics) {
					_textMetrics = WinFormsBitmap.MeasureTextMetrics(this.Text, this.Font);
					updateTextMetrics = false;
				}
				return _textMetrics;
			}
		}
		private WinFormsBitmap.TextMetrics _textMetrics;
		/// <summary>
		/// Sets the size of the image used to render the text and the location at which the text is drawn into it.
		/// </summary>
		/// <param name="imageSize">The size of the image which the text is rendered on. Its width must be at least the width of text,
		/// lest it will be rendered incompletely.</param>
		/// <param name="stringLocation">The location of the text's layout rectangle within the image.</param>
		internal void SetLayout(Size imageSize, PointF stringLocation) {
			// Once a layout is set, it cannot be reset to automatic sizing.
			if (imageSize.Width <= 0 || imageSize.Height <= 0)
				throw new ArgumentOutOfRangeException(nameof(imageSize));
			if (bitmapSize == imageSize && textLocation == stringLocation)
				return;
			bitmapSize = imageSize;
			textLocation = stringLocation;
			updateBitmap = true;
		}
		public void Render(float origX, float origY) {
			this.ThrowIfDisposed();
			if (!this.IsVisible)
				return;
			UpdateBitmapIfChanged();
			if (textBitmap == null)
				return;

			textBitmap.Draw(origX, origY, 0, 0);
		}
		public void RenderAtBaseline() {
			this.ThrowIfDisposed();
			if (!this.IsVisible)
				return;
			UpdateBitmapIfChanged();
			if (textBitmap == null)
				return;
			// DrawString draws on y+StringLocation.Y
			// and we need to draw on y+BaselineFromTop
			float unflippedBitmapBaseline = textBitmap.Height - textLocation.Y - TextMetrics.BaselineFromTop;
			textBitmap.Draw(0, unflippedBitmapBaseline, 0, 0);
		}
	}
}
