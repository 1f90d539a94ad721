/*
 * Holds the background color and clears the color and depth buffers; Setup must come before Clear
 * so glClear uses this color.
 */
using Tao.OpenGl;

namespace Zennorio.View {
	public class Scene {

		public Scene() {
			this.BackgroundColor = Color.FromRGBA(1f, 1f, 1f, 1f);
		}

		public Color BackgroundColor { get; set; }

		public virtual void Setup() {
			Gl.glClearColor(
				this.BackgroundColor.R,
				this.BackgroundColor.G,
				this.BackgroundColor.B,
				this.BackgroundColor.A);
		}

		public virtual void Clear() {
			Gl.glClear(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT);
		}
	}

}
