/*
 * Draws a polar graph outline: each (angle in radians, radius) pair in Values becomes a Cartesian
 * vertex of one closed line loop, drawn in the contour style's color with a line width scaled by
 * the stage's text scale factor.
 */
using System.Collections.Generic;

using Tao.OpenGl;


namespace Zennorio.View {

	public class PolarGraphRenderer : IRenderer {

		public IList<KeyValuePair<double, double>> Values { get; set; }

		public bool ContureVisible { get; set; }
		public LineStyle ContureStyle { get; set; }
		private float ScaledContureStyleWidth { get; set; }

		public bool AreaFilled { get; set; }
		public Color AreaColor { get; set; }



		public void OnCustomTextScaleFactorChanged(Stage currentStage) {
			// Width 2 at factor 1.25 gives 2.5; the width stays 0 until this is first called, and
			// is 0 when ContureStyle is null.
			ScaledContureStyleWidth = ((ContureStyle?.Width) ?? 0) * currentStage.CurrentCustomTextScaleFactor;
		}

		public void Render() {
			if (ContureVisible) {
				Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_LINE);
				ContureStyle.UseColor();
				Gl.glLineWidth(ScaledContureStyleWidth);
				DrawVertices();
			}
		}


		private void DrawVertices() {
			Gl.glBegin(Gl.GL_LINE_LOOP);
			for (int i = 0; i != Values.Count; i++) {
				double x = System.Math.Cos(Values[i].Key) * Values[i].Value;
				double y = System.Math.Sin(Values[i].Key) * Values[i].Value;
				Gl.glVertex2d(x, y);
			}
			Gl.glEnd();
		}
	}

}
