/*
 * Draws a closed outline through points given as (angle, radius) pairs, converting each pair to x
 * and y in the plane with the angle in radians. The line width comes from ScaledContureStyleWidth,
 * which stays 0 until OnCustomTextScaleFactorChanged has been called with a stage.
 */
using System;
using System.Collections.Generic;

using Tao.OpenGl;

namespace Zennorio.View
{
    using Gl = Tao.OpenGl.Gl;

    class PolarGraphRenderer : IRenderer
    {
        public IList<KeyValuePair<double, double>> Values { get; set; }

        public bool ContureVisible { get; set; }
        public LineStyle ContureStyle { get; set; }

        float ScaledContureStyleWidth { get; set; }

        public bool AreaFilled { get; set; }
        public Color AreaColor { get; set; }

        public void OnCustomTextScaleFactorChanged(Stage currentStage)
        {
            // The style width times the stage's text scale factor, so 2 x 1.25 gives 2.5. A
            // missing ContureStyle gives 0.
            ScaledContureStyleWidth = (ContureStyle?.Width ?? 0.0f) * currentStage.CurrentCustomTextScaleFactor;
        }

        public void Render()
        {
            if (ContureVisible)
            {
                Gl.glPolygonMode(Gl.GL_FRONT, Gl.GL_LINE);

                ContureStyle.UseColor();
                Gl.glLineWidth(ScaledContureStyleWidth);
                DrawVertices();
            }
        }

        void DrawVertices()
        {
            Gl.glBegin(Gl.GL_LINE_LOOP);
            for (int i = 0; i != Values.Count; ++i)
            {
                // A pair (π/2, 3) gives x ≈ 0 and y = 3.
                double x = Math.Cos(Values[i].Key) * Values[i].Value;
                double y = Math.Sin(Values[i].Key) * Values[i].Value;

                Gl.glVertex2d(x, y);
            }
            Gl.glEnd();
        }
    }
}
