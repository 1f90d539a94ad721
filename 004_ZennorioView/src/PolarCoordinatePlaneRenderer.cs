/*
 * Draws polar grid guides: two axis lines through the origin along X and Y, each from minus to
 * plus MaxRadius, and concentric circles at multiples of Step.
 */
using Tao.OpenGl;


namespace Zennorio.View {

	public class PolarCoordinatePlaneRenderer : IRenderer {

		public double MaxRadius { get; set; }

		public bool AxisVisible { get; set; }
		public LineStyle AxisStyle { get; set; }

		public int Resolution { get; set; }
		public double Step { get; set; }

		public bool CirclesVisible { get; set; }
		public LineStyle CircleStyle { get; set; }

		public void Render() {
			if (AxisVisible) {
				AxisStyle.Apply();
				Draw.Line(-MaxRadius, 0, 0,
					   MaxRadius, 0, 0);
				Draw.Line(0, -MaxRadius, 0,
						0,  MaxRadius, 0);
			}

			if (CirclesVisible) {
				CircleStyle.Apply();
				// Step must be positive for the loop to end; with Step 0.25 and MaxRadius 1,
				// circles are drawn at scales 0.25, 0.5, 0.75 and 1.
				for (double i = Step; i <= MaxRadius; i += Step) {
					Transformation.Store();
					Transformation.Scale(i);
					Draw.Circle(Resolution);
					Transformation.Restore();
				}
			}
		}
	}
}
