/*
 * Estimates the travel time along a straight line crossing the sensor polygon. The constructor
 * turns pairwise times into slowness (time per unit distance); IntersectWithThePolygon finds the
 * first and last crossings of the line with polygon edges; InterpolateInPolygon blends the
 * slowness of the four sensor pairs formed by the two crossed edges' endpoints; GetTravelTime
 * multiplies that blend by the distance between the crossings. The coordinates, times and slowness
 * are fixed at construction and shared by every call.
 */
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using System.Collections.Generic;

namespace Zennorio.F3DModel.Velocity
{
    internal class LinSRadonTransformator
    {
        private struct PolygonIntersectionPoint : IComparable<PolygonIntersectionPoint>
        {
            public int I;
            public int J;
            public double T;
            public Vector2D IntersectionPoint;

            public int CompareTo(PolygonIntersectionPoint other) => this.T.CompareTo(other.T);
        }

        private const double PiHalf = Math.PI / 2.0;

        private Vector2D[] planeCoords;
        private Matrix<double> regTimes;
        private Matrix<double> slowness;
        private double alpha;

        public LinSRadonTransformator(Vector2D[] plane_coordinates, Matrix<double> regularized_times, double alpha)
        {
            this.planeCoords = plane_coordinates;
            this.regTimes = regularized_times;
            this.alpha = alpha;

            slowness = new DenseMatrix(this.regTimes.RowCount, this.regTimes.ColumnCount);
            for (int i = 0; i < slowness.RowCount; i++)
            {
                // Only the upper triangle is computed and mirrored, the diagonal stays zero, and
                // coincident points get slowness zero instead of dividing by zero.
                for (int j = i + 1; j < slowness.ColumnCount; j++)
                {
                    double d = (planeCoords[i] - planeCoords[j]).Length;
                    slowness[i, j] = slowness[j, i] = d > 0 ? regTimes[i, j] / d : 0;
                }
            }
        }

        private bool IntersectWithThePolygon(double ray_d, double ray_phi, out PolygonIntersectionPoint first_isec, out PolygonIntersectionPoint last_isec)
        {
            Vector2D e = new Vector2D(1, 0).Rotate(ray_phi);
            Vector2D r = ray_d * e;
            Vector2D e2 = e.Rotate(PiHalf);

            var intersectionPoints = new List<PolygonIntersectionPoint>();

            // j trails i by one and starts at the last point, so every edge of the closed polygon,
            // including last-to-first, is tested once.
            for(int i=0, j = this.planeCoords.Length-1; i<this.planeCoords.Length; j=i++)
            {
                if(Intersection.Line2DWithSection2D(r, e, this.planeCoords[i], this.planeCoords[j], out var p)
                    == Intersection.Result.Exact)
                {
                    // t is the position along e2; the division uses the larger component of e2.
                    double t = Math.Abs(e2.X) < Math.Abs(e2.Y) ? (p.Y - r.Y) / e2.Y : (p.X - r.X) / e2.X;
                    intersectionPoints.Add(new PolygonIntersectionPoint { T = t, I = i, J = j, IntersectionPoint = p });
                }
            }

            // Fewer than two exact crossings means the line misses the polygon or touches just one
            // edge.
            if(intersectionPoints.Count < 2)
            {
                first_isec = last_isec = default(PolygonIntersectionPoint);
                return false;
            }

            intersectionPoints.Sort(); // Use the T parameter for sorting

            first_isec = intersectionPoints[0];
            last_isec = intersectionPoints[intersectionPoints.Count - 1];

            // A line through a single vertex hits both adjacent edges at the same point; first and
            // last then coincide and the result is false.
            return first_isec.IntersectionPoint != last_isec.IntersectionPoint;
        }

        private double InterpolateInPolygon(PolygonIntersectionPoint sec_a, PolygonIntersectionPoint sec_b)
        {
            var wa_I = Math.Pow((sec_a.IntersectionPoint - planeCoords[sec_a.I]).Length, this.alpha);
            var wa_J = Math.Pow((sec_a.IntersectionPoint - planeCoords[sec_a.J]).Length, this.alpha);
            var wb_I = Math.Pow((sec_b.IntersectionPoint - planeCoords[sec_b.I]).Length, this.alpha);
            var wb_J = Math.Pow((sec_b.IntersectionPoint - planeCoords[sec_b.J]).Length, this.alpha);

            double result = 0;

            int er1 = 0, er2 = 0, er3 = 0, er4 = 0;
            if(slowness[sec_a.J, sec_b.J] != 0)
            {
                er1 = 1;
                result += wa_I * wb_I * slowness[sec_a.J, sec_b.J];
            }
            if(slowness[sec_a.J, sec_b.I] != 0)
            {
                er2 = 1;
                result += wa_I * wb_J * slowness[sec_a.J, sec_b.I];
            }
            if(slowness[sec_a.I, sec_b.J] != 0)
            {
                er3 = 1;
                result += wa_J * wb_I * slowness[sec_a.I, sec_b.J];
            }
            if(slowness[sec_a.I, sec_b.I] != 0)
            {
                er4 = 1;
                result += wa_J * wb_J * slowness[sec_a.I, sec_b.I];
            }

            // Pairs with zero slowness are left out of both the sum and the normalizing weight; if
            // all four are zero the result stays 0.
            if((er1|er2|er3|er4) != 0)
            {
                result *= 1.0 / (er1 * wa_I * wb_I + er2 * wa_I * wb_J + er3 * wa_J * wb_I + er4 * wa_J * wb_J);
            }

            return result;
        }

        #region Public methods

        public double GetTravelTime(double ray_d, double ray_phi)
        {
            if(this.IntersectWithThePolygon(ray_d, ray_phi, out PolygonIntersectionPoint isec1, out PolygonIntersectionPoint isec2))
            {
                double s = this.InterpolateInPolygon(isec1, isec2);
                // Example: blended slowness 0.5 between crossings 20 apart gives travel time 10; a
                // line that misses the polygon returns 0.
                return s * (isec1.IntersectionPoint - isec2.IntersectionPoint).Length;
            }
            else
            {
                return 0;
            }
        }

        #endregion
    }
}
