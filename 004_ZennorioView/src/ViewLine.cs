/*
 * Draws one colored band from Point1 to Point2 of the given Width through
 * VelocityGraphRenderer.DrawQuad, on top of other content, since depth testing is switched off and
 * line smoothing on only for this draw, after which both return to their earlier state.
 */
using Zennorio.F3DModel.Velocity;
using Tao.OpenGl;

namespace Zennorio.View
{
    public class ViewLine : IRenderer
    {
        /// <summary>
        /// Reads and writes the GL line smoothing flag; glGetBooleanv reports true as 1.
        /// </summary>
        private bool GL_LineSmooth
        {
            get
            {
                int b;
                Gl.glGetBooleanv(Gl.GL_LINE_SMOOTH, out b);
                return b == 1;
            }
            set

            {
                if(value)
                {
                    Gl.glEnable(Gl.GL_LINE_SMOOTH);
                }
                else
                {
                    Gl.glDisable(Gl.GL_LINE_SMOOTH);
                }
            }
        } 

        #region properities
        public Vector2D Point1 { get; set; }
        public Vector2D Point2 { get; set; }

        public Color Color { get; set; } = Color.White;

        public double Z { get; set; }

        public float Width { get; set; } = 1.0f;
        #endregion

        #region IRenderer
        public void Render()
        {
            if (!this.IsVisible) return;

            int depth_test_was_enabled = 0;
            Gl.glGetBooleanv(Gl.GL_DEPTH_TEST, out depth_test_was_enabled);
            if(depth_test_was_enabled == 1)
            {
                Gl.glDisable(Gl.GL_DEPTH_TEST);
            }

            // Enable line smoothing while drawing the line
            bool line_smooth_was_enabled = this.GL_LineSmooth;
            if (!line_smooth_was_enabled)
            {
                this.GL_LineSmooth = true;
            }
 
            this.Color.Use();
            VelocityGraphRenderer.DrawQuad(this.Point1, this.Point2, this.Width);

            // Each state is restored only if this method changed it, so a state the caller had
            // already set stays as it was.
            if(!line_smooth_was_enabled)
            {
                GL_LineSmooth = false;
            }

            if(depth_test_was_enabled == 1)
            {
                Gl.glEnable(Gl.GL_DEPTH_TEST);
            }
        }

        public bool IsVisible { get; set; } = true;
        #endregion
    }
}
