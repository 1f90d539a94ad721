using System.Drawing;


namespace Zennorio.View {
	internal class NullRenderTarget : RenderTarget {

		private Size buff_size = new Size(100, 100);

		public override void Flush() {
			// do nothing
		}


		public override Size BufferSize {

			get { return buff_size; }

		}


		/// <summary>
		/// Does not call the base Activate, so the static active target is left unchanged and
		/// IsActive stays false for this target.
		/// </summary>
		public override void Activate() {
			// do nothing
		}


		public override void CopyBuffer(Rectangle source, Point dest, Bitmap bmp) {
			// do nothing
		}


		public override RenderWindow GetFullWindow() {
			return new NullRenderWindow(
				this, new Rectangle(Point.Empty, buff_size));
		}


		public override RenderWindow GetWindow(Rectangle rect) {
			return new NullRenderWindow(this, rect);
		}

	}


	internal class NullRenderWindow : RenderWindow {

		public NullRenderWindow(NullRenderTarget target, Rectangle rect)
			: base(target, rect)
		{
			// do nothing
		}


		public override void Activate() {
			// do nothing
		}


		public override bool Activate(bool force) {
			// do nothing
			return false;
		}


		public override void Reset() {
			// do nothing
		}

	}

}
