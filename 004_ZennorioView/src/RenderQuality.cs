/*
 * Describes which OpenGL rendering features should be on and applies them. The instance flags are
 * only requests; the static Actual properties read or switch the live GL state, and Setup copies
 * each request into its Actual property, so it must run while a GL context is current.
 */
using Tao.OpenGl;

namespace Zennorio.View {

	public class RenderQuality {

		public RenderQuality() {
			Blending = false;
			PointSmooth = false;
			LineSmooth = false;
			PolygonSmooth = false;
		}


		/// <summary>
		/// Not set by the constructor, so it starts false.
		/// </summary>
		public bool DepthTest { get; set; }
		public bool Blending { get; set; }
		public bool PointSmooth { get; set; }
		public bool LineSmooth { get; set; }
		public bool PolygonSmooth { get; set; }


		public static bool ActualBlending {
			get {
				int ret;
				Gl.glGetBooleanv(Gl.GL_BLEND, out ret);
				// glGetBooleanv writes GL_TRUE or GL_FALSE, so comparing with GL_TRUE yields the
				// flag.
				return ret == Gl.GL_TRUE;
			}
			set {
				if (value) {
					Gl.glEnable(Gl.GL_BLEND);
					// Standard alpha blending: the source is weighted by its alpha and the
					// destination by one minus it.
					Gl.glBlendFunc(
						Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);

					Gl.glEnable(Gl.GL_ALPHA_TEST);
					// Fragments with alpha exactly 0 are discarded, so fully transparent pixels
					// also leave the depth buffer untouched.
					Gl.glAlphaFunc(Gl.GL_GREATER, 0f);
				}
				else {
					Gl.glDisable(Gl.GL_BLEND);
					Gl.glDisable(Gl.GL_ALPHA_TEST);
				}
			}
		}


		public static bool ActualPointSmooth {
			get {
				int ret;
				Gl.glGetBooleanv(Gl.GL_POINT_SMOOTH, out ret);
				return ret == Gl.GL_TRUE;
			}
			set {
				if (value) {
					Gl.glEnable(Gl.GL_POINT_SMOOTH);
					Gl.glHint(Gl.GL_POINT_SMOOTH_HINT, Gl.GL_FASTEST);
				}
				else {
					Gl.glDisable(Gl.GL_POINT_SMOOTH);
				}
			}
		}


		public static bool ActualLineSmooth {
			get {
				int ret;
				Gl.glGetBooleanv(Gl.GL_LINE_SMOOTH, out ret);
				return ret == Gl.GL_TRUE;
			}
			set {
				if (value) {
					Gl.glEnable(Gl.GL_LINE_SMOOTH);
					Gl.glHint(Gl.GL_LINE_SMOOTH_HINT, Gl.GL_FASTEST);
				}
				else {
					Gl.glDisable(Gl.GL_LINE_SMOOTH);
				}
			}
		}


		public static bool ActualPolygonSmooth {
			get {
				int ret;
				Gl.glGetBooleanv(Gl.GL_POLYGON_SMOOTH, out ret);
				return ret == Gl.GL_TRUE;
			}
			set {
				if (value) {
					Gl.glEnable(Gl.GL_POLYGON_SMOOTH);
					Gl.glHint(Gl.GL_POLYGON_SMOOTH_HINT, Gl.GL_FASTEST);
				}
				else {
					Gl.glDisable(Gl.GL_POLYGON_SMOOTH);
				}
			}
		}


		public static bool ActualDepthTest {
			get {
				int ret;
				Gl.glGetBooleanv(Gl.GL_DEPTH_TEST, out ret);
				return ret == Gl.GL_TRUE;
			}
			set {
				if (value) {
					Gl.glEnable(Gl.GL_DEPTH_TEST);
					// LEQUAL lets a fragment at the same depth as one already drawn pass, so
					// geometry drawn twice at one depth still shows.
					Gl.glDepthFunc(Gl.GL_LEQUAL);
				}
				else {
					Gl.glDisable(Gl.GL_DEPTH_TEST);
				}
			}
		}


		public void Setup() {
			ActualDepthTest = DepthTest;
			ActualBlending = Blending;
			ActualPointSmooth = PointSmooth;
			ActualLineSmooth = LineSmooth;
			ActualPolygonSmooth = PolygonSmooth;
		}

	}

}
