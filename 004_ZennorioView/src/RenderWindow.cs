/*
 * A rectangle on a RenderTarget that becomes the GL viewport when the window is active. A target
 * holds at most one ActiveWindow; Activate records this window there and applies its viewport now
 * or when the target next activates. Rectangle changes raise RectangleChanged.
 */
using System;
using System.Drawing;

using Tao.OpenGl;

namespace Zennorio.View {

	public class RenderWindow {

		Rectangle rect = new Rectangle();

		internal RenderWindow(RenderTarget target, Rectangle rect) {
			if (target == null) {
				throw new ArgumentNullException(
					"Target must not be null.");
			}

			if (rect.Width <= 0 || rect.Height <= 0) {
				throw new ArgumentOutOfRangeException(
					"The window's size must be positive.");
			}

			RenderTarget = target;
			this.rect = rect;
		}



		public Rectangle Rectangle {
			get { return rect; }

			protected set {
				rect = value;
				OnRectangelChanged();
			}
		}


		public event EventHandler RectangleChanged;

		protected void OnRectangelChanged() {
			var ev = RectangleChanged;
			if (ev != null)
			{
				ev(this, EventArgs.Empty);
			}
		}



		public RenderTarget RenderTarget { get; private set; }

		public bool IsActive {
			get {
				return RenderTarget.IsActive &&
					RenderTarget.ActiveWindow == this;
			}
		}

		public virtual void Activate() {
			if (!Activate(false)) {
				throw new InvalidOperationException(
					"The RenderTarget is not the active one.");
			}
		}

		public virtual bool Activate(bool force) {
			// Set before the checks, so even when false is returned this window is the one the
			// target's later Activate will Reset.
			RenderTarget.ActiveWindow = this;
			if (RenderTarget.IsActive) {
				Reset();
			}
			else if (force) {
				// The target's Activate calls ActiveWindow.Reset, which is now this window, so the
				// viewport is applied here too.
				RenderTarget.Activate();
			}
			else {
				return false;
			}
			return true;
		}



		public virtual void Reset() {
			Gl.glViewport(rect.X, rect.Y, rect.Width, rect.Height);
		}

		public static int[] GetActualViewport() {
			int[] ret = new int[4];
			Gl.glGetIntegerv(Gl.GL_VIEWPORT, ret);
			return ret;
		}

	}

}
