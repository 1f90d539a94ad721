using System;
using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra;

namespace Zennorio.F3DModel.Velocity
{
    /// <summary>
    /// Converts times between TX and RX to velocity triology between TX, MID and RX
    ///  </summary>
    internal class LinSRadonTransformator
    {

        #region Support structures
        private struct PolygonIntersectionPoint : IComparable<PolygonIntersectionPoint>
        {
            public int I;
            public int J;
            public double T;
            public Vector2D IntersectionPoint;
            /// <summary>
            /// Ordering by the ray parameter T lets a sort give the entry and exit points.
            /// </summary>
            public int CompareTo(PolygonIntersectionPoint other) => T.CompareTo(other.T);
        }
        #endregion

        #region Fields and Constructor
        private const double PiHalf = Math.PI / 2;
        private Vector2D[] planeCoords;
        private Matrix<double> regTimes, slowness;
        private double alpha;

        /// <summary>
        /// Precalculates the pairwise slowness between the sensors.
        /// </summary>
        /// <param name="plane_coordinates">Rescaled sensor coords array</param>
        /// <param name="regularized_times">Regularized times array</param>
        public LinSRadonTransformator(Vector2D[] plane_coordinates, Matrix<double> regularized_times, double alpha)
        {
            // Store structures
            this.planeCoords = plane_coordinates;
            this.regTimes = regularized_times;
            this.alpha = alpha;

            slowness = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(regTimes.RowCount, regTimes.ColumnCount);
            for (int i = 0; i < slowness.RowCount; ++i)
            {
                for (int j = i + 1; j < slowness.ColumnCount; ++j)
                {
                    var d = (planeCoords[i] - planeCoords[j]).Length;

                    // Slowness is time per distance and symmetric; a zero value means a pair with
                    // no usable data, and InterpolateInPolygon skips it.
                    slowness[i, j] = slowness[j, i] = d > 0 ? regTimes[i, j] / d : 0;
                }
            }
        }
        #endregion

        #region Utils
        /// <summary>
        /// Intersects the ray with the entire polygon.
        /// </summary>
        /// <param name="first_isec">First point</param>
        /// <param name="last_isec">Last point</param>
        /// <returns>True if there are at least two intersections with the polygon and false otherwise.</returns>
        private bool IntersectWithThePolygon(double ray_d, double ray_phi, out PolygonIntersectionPoint first_isec, out PolygonIntersectionPoint last_isec)
        {
            // Unit vector to the ray direction
            Vector2D undirected_ray_point = new Vector2D(1, 0).Rotate(ray_phi);

            // Referential point of the ray
            Vector2D ray_begin = ray_d * undirected_ray_point;

            // Vector in ray direction
            Vector2D ray_point = undirected_ray_point.Rotate(PiHalf);

            // Find all intersections
            var isecs = new List<PolygonIntersectionPoint>();

            // Walks every polygon edge (j, i) with j the previous vertex, including the closing
            // edge from the last vertex to the first.
            for (int i = 0, j = planeCoords.Length - 1; i < planeCoords.Length; j = i++)
            {
                Vector2D isec_pt;
                if (Intersection.Line2DWithSection2D(ray_begin, undirected_ray_point, planeCoords[i], planeCoords[j], out isec_pt) == Intersection.Result.Exact)
                {
                    // Parameter along the ray direction; the larger component is used to divide by.
                    double t = Math.Abs(ray_point.X) < Math.Abs(ray_point.Y) ? (isec_pt.Y - ray_begin.Y) / ray_point.Y : (isec_pt.X - ray_begin.X) / ray_point.X;
                    isecs.Add(new PolygonIntersectionPoint { T = t, I = i, J = j, IntersectionPoint = isec_pt });
                }
            }

            // Check valid result
            if (isecs.Count < 2)
            {
                first_isec = default(PolygonIntersectionPoint);
                last_isec = default(PolygonIntersectionPoint);
                return false;
            }

            // Find parameter interval
            isecs.Sort();
            first_isec = isecs[0];
            last_isec = isecs[isecs.Count - 1];

            // Two hits at one point (a ray touching a vertex) count as no crossing.
            return first_isec.IntersectionPoint != last_isec.IntersectionPoint;
        }

        /// <summary>
        /// Interpolates slowness inside the polygon
        /// </summary>
        /// <param name="sec_a">Section a</param>
        /// <param name="sec_b">Section b</param>
        /// <returns>Interpolated slowness.</returns>
        private double InterpolateInPolygon(PolygonIntersectionPoint sec_a, PolygonIntersectionPoint sec_b)
        {
            // Distances from each hit point to its edge end points, raised to alpha, weight the
            // slowness of the four sensor pairs across the ray.
            var len_a_i = (sec_a.IntersectionPoint - planeCoords[sec_a.I]).Length;
            var len_a_j = (sec_a.IntersectionPoint - planeCoords[sec_a.J]).Length;
            var len_b_i = (sec_b.IntersectionPoint - planeCoords[sec_b.I]).Length;
            var len_b_j = (sec_b.IntersectionPoint - planeCoords[sec_b.J]).Length;

            var a_i = System.Math.Pow(len_a_i, alpha);
            var a_j = System.Math.Pow(len_a_j, alpha);
            var b_i = System.Math.Pow(len_b_i, alpha);
            var b_j = System.Math.Pow(len_b_j, alpha);

            // Slowness
            double s = 0;
            int a, b, c, d;
            a = b = c = d = 0;
            // Each pair is weighted by its distances to the other hit, e.g. pair (a.J, b.J) gets
            // a_i*b_i, so end points nearer the hits count more.
            if (slowness[sec_a.J, sec_b.J] != 0)
            {
                a = 1;
                s += a_i * b_i * slowness[sec_a.J, sec_b.J];
            }
            if (slowness[sec_a.J, sec_b.I] != 0)
            {
                b = 1;
                s += a_i * b_j * slowness[sec_a.J, sec_b.I];
            }
            if (slowness[sec_a.I, sec_b.J] != 0)
            {
                c = 1;
                s += a_j * b_i * slowness[sec_a.I, sec_b.J];
            }
            if (slowness[sec_a.I, sec_b.I] != 0)
            {
                d = 1;
                s += a_j * b_j * slowness[sec_a.I, sec_b.I];
            }
            // Normalises by the weights of the pairs that were used; with none, slowness stays
            // zero.
            if ((a | b | c | d) != 0)
            {
                s *= 1 / (a * a_i * b_i + b * a_i * b_j + c * a_j * b_i + d * a_j * b_j);
            }
            return s;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Calculate travel time from end points
        /// </summary>
        /// <param name="ray_d">Distance from coordinates beginning</param>
        /// <param name="ray_phi">Ray direction angle</param>
        /// <returns>Travel time.</returns>
        public double GetTravelTime(double ray_d, double ray_phi)
        {
            // Check intersections
            PolygonIntersectionPoint sec_a, sec_b;
            if (IntersectWithThePolygon(ray_d, ray_phi, out sec_a, out sec_b))
            {
                // Travel time is the interpolated slowness times the chord length inside the
                // polygon.
                return InterpolateInPolygon(sec_a, sec_b) * (sec_a.IntersectionPoint - sec_b.IntersectionPoint).Length;
            }
            return 0;
        }
        #endregion
    }

}
