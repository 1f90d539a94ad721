using Zennorio.Model.Math;
using System;
using System.Collections.Generic;

namespace Zennorio.Model
{
    /// <summary>
    /// Line-integral sampler over the sensor polygon: the slowness along a chord between sensors a
    /// and b is reg_times[a,b] divided by their distance, and a ray's value is an interpolated
    /// slowness times its length inside the polygon.
    /// </summary>
    public class LinSRadonTransformator : IRadonTransformator
    {
        #region Private Implementation
        private Vector2D[] plane_coords;
        private IMatrix reg_times;
        private GeneralMatrix slowness;
        private double alpha;
        const double PI_Half = System.Math.PI / 2;

        /// <summary>
        /// One crossing of the ray with polygon edge (i, j); t is the signed position along the
        /// ray, and sorting by t puts the entry point first and the exit point last.
        /// </summary>
        struct PolygonIntersectionPoint: IComparable<PolygonIntersectionPoint>
        {
            public int i;
            public int j;
            public double t;
            public Vector2D IntersectionPoint;

            public int CompareTo(PolygonIntersectionPoint other)
            {
                return t.CompareTo(other.t);
            }
        }

        //Megkeresi a sugár első és utolsó metszéspontját a sokszöggel
        private bool IntersectWithThePolygon(double ray_d, double ray_phi, out PolygonIntersectionPoint first_isec, out PolygonIntersectionPoint last_isec)
        {
            //A sugarat jelöli
            Vector2D ray_vect = new Vector2D(1.0, 0.0).Rotate(ray_phi);
            // The ray is the line at signed distance ray_d from the origin along direction
            // ray_phi, so coordinates must already be centred on the origin, as InverseRadon does.
            Vector2D ray_base = ray_d * ray_vect;
            Vector2D ray_n = ray_vect.Rotate(PI_Half);
            List<PolygonIntersectionPoint> intersections = new List<PolygonIntersectionPoint>();

            //megpróbáljuk az összes szakaszt végigpróbálni és megkeresni, hogy metszik-e a sugarat
            for (int i = 0, j = plane_coords.Length - 1; i < plane_coords.Length; j = i++)
            {
                //mi a metszéspont ezen két pont között haladva
                Vector2D corners;
                if (Intersection.Line2DWithSection2D(ray_base, ray_vect, plane_coords[i], plane_coords[j], out corners) == Intersection.Result.Exact)
                {
                    // Projects the crossing onto the unit direction ray_n along the ray, so a ray
                    // parallel to either axis still yields a finite, distinct t.
                    double t = (corners.X - ray_base.X) * ray_n.X + (corners.Y - ray_base.Y) * ray_n.Y;
                    intersections.Add(new PolygonIntersectionPoint { t = t, i = i, j = j, IntersectionPoint = corners });
                }
            }
            // Fewer than two crossings means the ray misses the polygon or only touches it, and
            // the caller then returns zero time.
            if (intersections.Count < 2)
            {
                first_isec = new PolygonIntersectionPoint();
                last_isec = new PolygonIntersectionPoint();
                return false;
            }
            intersections.Sort();

            first_isec = intersections[0];
            last_isec = intersections[intersections.Count - 1];
            //Ha a két metszéspont egybeesik, akkor nincs mit súlyozni
            return first_isec.IntersectionPoint != last_isec.IntersectionPoint;
        }

        /// <summary>
        /// Weights the four chord slownesses between the endpoints of the two crossed edges by
        /// products of distance^alpha, normalised over the nonzero ones; a zero slowness is left
        /// out of both sum and weights.
        /// </summary>
        private double InterpolateInPolygon(PolygonIntersectionPoint sec_a, PolygonIntersectionPoint sec_b)
        {
            //A távolság az első és a vele szomszédos tanítópontra
            double da = System.Math.Pow((sec_a.IntersectionPoint - plane_coords[sec_a.i]).Length, alpha);
            double db = System.Math.Pow((sec_a.IntersectionPoint - plane_coords[sec_a.j]).Length, alpha);

            //A távolság a második és a vele szomszédos tanítópontra
            double dc = System.Math.Pow((sec_b.IntersectionPoint - plane_coords[sec_b.i]).Length, alpha);
            double dd = System.Math.Pow((sec_b.IntersectionPoint - plane_coords[sec_b.j]).Length, alpha);

            double time = 0.0;
            int c1 = 0, c2 = 0, c3 = 0, c4 = 0;
            if (slowness[sec_a.j, sec_b.j] != 0.0)
            {
                c1 = 1;
                time += da * dc * slowness[sec_a.j, sec_b.j];
            }

            if (slowness[sec_a.j, sec_b.i] != 0.0)
            {
                c2 = 1;
                time += da * dd * slowness[sec_a.j, sec_b.i];
            }

            if (slowness[sec_a.i, sec_b.j] != 0.0)
            {
                c3 = 1;
                time += db * dc * slowness[sec_a.i, sec_b.j];
            }

            if (slowness[sec_a.i, sec_b.i] != 0.0)
            {
                c4 = 1;
                time += db * dd * slowness[sec_a.i, sec_b.i];
            }
            // When all four slownesses are zero the result stays 0, which avoids dividing by zero.
            if ((c1 | c2 | c3 | c4)!=0)
                time *= (1.0 / (c1 * da * dc + c2 * da * dd + c3 * db * dc + c4 * db * dd));
            return time;
        }
        /// <summary>
        /// Megkapja, hogy milyen p távolságra és milyen phi szög alatt húzunk egy sugarat, majd
        /// visszadja, hogy a vizsgált terület hány sebesség egység időt tölt ezen az útvonalon.
        /// </summary>
        /// <param name="ray_d"></param>
        /// <param name="ray_phi"></param>
        /// <returns> A sugáron végighaladó hullám sebessége</returns>
        public double GetTravelTime(double ray_d, double ray_phi)
        {
            Vector2D ray_vect = new Vector2D(1.0, 0.0).Rotate(ray_phi);
            Vector2D ray_base = ray_d * ray_vect;
            Vector2D ray_n = ray_vect.Rotate(PI_Half);

            PolygonIntersectionPoint first_isec, last_isec;
            if (IntersectWithThePolygon(ray_d, ray_phi, out first_isec, out last_isec))
            {
                // Slowness times path length inside the polygon gives a time; for example 0.002
                // ms/mm over 300 mm gives 0.6 ms.
                return InterpolateInPolygon(first_isec, last_isec) * (first_isec.IntersectionPoint - last_isec.IntersectionPoint).Length;
            }
            else
                return 0.0;
        }
        #endregion Private Implementation
        /// <summary>
        /// It initializes a new instance of the LinSRadonTransformator
        /// </summary>
        /// <param name="plane_coordinates">Array containing the screen coordinates of the sensors in mm.</param>
        /// <param name="regularized_times">The regularized traveltimes that are obtained by the use of
        /// RowBasedTimeRegularizationTools.BuildRegularizedTimes(ProjectInstance project, int goodRowCount)</param>
        /// <param name="alpha">Interpolation parameter</param>
        public LinSRadonTransformator(Vector2D[] plane_coordinates, IMatrix regularized_times, double alpha)
        {
            this.plane_coords = plane_coordinates;
            this.reg_times = regularized_times;
            this.alpha = alpha;
            slowness = new GeneralMatrix(reg_times.RowCount, reg_times.ColumnCount);
            // Fills only i<j and mirrors it, so slowness is symmetric and its diagonal stays zero;
            // coincident sensors get zero, which keeps the division finite.
            for (int i = 0; i < slowness.RowCount; ++i)
                for (int j = i + 1; j < slowness.ColumnCount; ++j)
                {
                    double dist = (plane_coords[i] - plane_coords[j]).Length;
                    slowness[i, j] = slowness[j, i] = dist > 0.0 ? reg_times[i, j] / dist : 0.0;
                }
        }
    }
}
