/*
 * Keeps the wanted OpenGL quality flags as instance properties and applies them to the current
 * context through the static Actual* properties, which read and write GL state directly. Setup
 * copies every flag across. Enabling a feature also sets its companion setting, such as the blend
 * function or a smoothing hint, while disabling a feature leaves that setting alone.
 */
using Tao.OpenGl;

namespace Zennorio.View
{
    using Gl = Tao.OpenGl.Gl;

    public class RenderQuality
    {
        public bool DepthTest { get; set; }

        public bool Blending { get; set; }
        public bool PointSmooth { get; set; }
        public bool LineSmooth { get; set; }
        public bool PolygonSmooth { get; set; }

        /// <summary>
        /// DepthTest is not set here, so it starts false like the others.
        /// </summary>
        public RenderQuality()
        {
            Blending = false;
            PointSmooth = false;
            LineSmooth = false;
            PolygonSmooth = false;
        }

        /// <summary>
        /// Needs a current GL context. Call it before drawing so that flags changed by other code
        /// since the last frame are put back, as Stage.Render does.
        /// </summary>
        public void Setup()
        {
            ActualDepthTest = DepthTest;
            ActualBlending = Blending;
            ActualPointSmooth = PointSmooth;
            ActualLineSmooth = LineSmooth;
            ActualPolygonSmooth = PolygonSmooth;
        }

        public static bool ActualBlending
        {
            get
            {
                int active;
                // glGetBooleanv writes GL_TRUE, which is 1, when the capability is enabled.
                Gl.glGetBooleanv(Gl.GL_BLEND, out active);

                return active == 1;
            }

            set
            {
                if (value)
                {
                    Gl.glEnable(Gl.GL_BLEND);
                    // Weights the incoming color by its alpha and the existing color by one minus
                    // alpha, so a source alpha of 0.25 keeps three quarters of what is already
                    // drawn.
                    Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
                }
                else
                {
                    Gl.glDisable(Gl.GL_BLEND);
                }
            }
        }

        public static bool ActualPointSmooth
        {
            get
            {
                int active;
                Gl.glGetBooleanv(Gl.GL_POINT_SMOOTH, out active);

                return active == 1;
            }

            set
            {
                if (value)
                {
                    Gl.glEnable(Gl.GL_POINT_SMOOTH);
                    // GL_NICEST asks the driver for its best-quality smoothing; the same pattern
                    // follows for lines and polygons.
                    Gl.glHint(
                      Gl.GL_POINT_SMOOTH_HINT, Gl.GL_NICEST
                    );
                }
                else
                {
                    Gl.glDisable(Gl.GL_POINT_SMOOTH);
                }
            }
        }

        public static bool ActualLineSmooth
        {
            get
            {
                int active;
                Gl.glGetBooleanv(Gl.GL_LINE_SMOOTH, out active);

                return active == 1;
            }

            set
            {
                if (value)
                {
                    Gl.glEnable(Gl.GL_LINE_SMOOTH);
                    Gl.glHint(
                      Gl.GL_LINE_SMOOTH_HINT, Gl.GL_NICEST
                    );
                }
                else
                {
                    Gl.glDisable(Gl.GL_LINE_SMOOTH);
                }
            }
        }

        public static bool ActualPolygonSmooth
        {
            get
            {
                int active;
                Gl.glGetBooleanv(Gl.GL_POLYGON_SMOOTH, out active);

                return active == 1;
            }

            set
            {
                if (value)
                {
                    Gl.glEnable(Gl.GL_POLYGON_SMOOTH);
                    Gl.glHint(
                      Gl.GL_POLYGON_SMOOTH_HINT, Gl.GL_NICEST
                    );
                }
                else
                {
                    Gl.glDisable(Gl.GL_POLYGON_SMOOTH);
                }
            }
        }

        public static bool ActualDepthTest
        {
            get
            {
                int active;
                Gl.glGetBooleanv(Gl.GL_DEPTH_TEST, out active);

                return active == 1;
            }

            set
            {
                if (value)
                {
                    Gl.glEnable(Gl.GL_DEPTH_TEST);
                    // LEQUAL lets a fragment pass when its depth equals the stored one, so
                    // geometry drawn twice at the same depth still shows.
                    Gl.glDepthFunc(Gl.GL_LEQUAL);
                }
                else
                {
                    Gl.glDisable(Gl.GL_DEPTH_TEST);
                }
            }
        }
    }
}
