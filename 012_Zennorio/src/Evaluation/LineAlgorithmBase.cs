/*
 * Geometry helpers for two-point lines drawn over a picture box. MeasureLength gives the Euclidean
 * pixel distance, and CalculateLineCenter finds the line's midpoint and shifts it sideways along
 * the line's normal so a label can sit beside the line.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Zennorio.Model.Math;

namespace Zennorio.Evaluation
{
    public abstract class LineAlgorithmBase : PictureBoxAlgorithmBase
    {
        /// <summary>
        /// Pythagoras on the absolute coordinate differences, e.g. (0,0) and (3,4) give 5.
        /// </summary>
        public static float MeasureLength(Point ptA, Point ptB)
        {
            double x = Math.Abs(ptA.X - ptB.X);
            double y = Math.Abs(ptA.Y - ptB.Y);

            return (float)Math.Sqrt(x * x + y * y);
        }

        protected PointF CalculateLineCenter(Point ptA, Point ptB, double offset)
        {
            // Ordering by Y makes the direction vector, and so the normal's side, independent of
            // which argument came first.
            var points = new[] { ptA, ptB }
                .OrderBy(pt => pt.Y).ToArray();

            var vec1 = new Vector2D(points[0].X, points[0].Y);
            var vec2 = new Vector2D(points[1].X, points[1].Y);

            var midLineVec = vec2 - vec1;
            var midLineNormalVec = midLineVec.Rotate(Math.PI * 0.5d);

            // Stepping back half the length from vec2 lands on the midpoint, e.g. (0,0) and (0,10)
            // give (0,5).
            var lineCenterVec = vec2 - midLineVec.Normalize()
                * (midLineVec.Length / 2.0d);

            var textCenterVec = lineCenterVec
                - midLineNormalVec.Normalize() * offset;

            return new PointF(
                (float)textCenterVec.X,
                (float)textCenterVec.Y);
        }
    }
}
