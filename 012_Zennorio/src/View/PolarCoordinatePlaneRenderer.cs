/*
 * Draws polar grid guides: two axis lines through the origin spanning ±MaxRadius in x and y, and
 * concentric circles of radius Step, 2 Step and so on. Each style is applied before its shapes are
 * drawn.
 */
using Tao.OpenGl;

namespace Zennorio.View
{
    using Gl = Tao.OpenGl.Gl;

    class PolarCoordinatePlaneRenderer : IRenderer
    {
        public double MaxRadius { get; set; }

        public bool AxisVisible { get; set; }
        public LineStyle AxisStyle { get; set; }

        public int Resolution { get; set; }

        public double Step { get; set; }
        public bool CirclesVisible { get; set; }
        public LineStyle CircleStyle { get; set; }

        public void Render()
        {
            if (AxisVisible)
            {
                AxisStyle.Apply();

                Draw.Line(-MaxRadius, 0.0, 0.0, MaxRadius, 0.0, 0.0);
                Draw.Line(0.0, -MaxRadius, 0.0, 0.0, MaxRadius, 0.0);
            }

            if (CirclesVisible)
            {
                CircleStyle.Apply();

                // Step must be positive for this loop to end. With Step 0.5 and MaxRadius 2 the
                // radii are 0.5, 1, 1.5 and 2. Store and Restore keep each scale from compounding
                // on the next circle.
                for (double r = Step; r <= MaxRadius; r += Step)
                {
                    Transformation.Store();
                    Transformation.Scale(r);

                    Draw.Circle(Resolution);

                    Transformation.Restore();
                }
            }
        }
    }
}
