/*
 * Holds the clear color, opaque white by default, and clears the color and depth buffers. Setup
 * must run before Clear for the color to take effect.
 */
using Tao.OpenGl;

using Zennorio.ArborSonic3D.Utils;

namespace Zennorio.View
{
	using Gl = Tao.OpenGl.Gl;

	public class Scene
	{
		public Scene()
		{
			BackgroundColor = Color.FromRGBA(1.0f, 1.0f, 1.0f, 1.0f);
		}
		
		public Color BackgroundColor { get; set; }

		public virtual void Setup()
		{
			Gl.glClearColor(BackgroundColor.R, BackgroundColor.G,
							BackgroundColor.B, BackgroundColor.A);
		}

		public virtual void Clear()
		{
			Gl.glClear(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT);
		}
	}
}
