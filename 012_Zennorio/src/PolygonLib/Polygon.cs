/*
 * Models a closed polygon as an ordered vertex list and provides geometry over it: orientation,
 * convexity, area, centroid, visibility between vertices, Bézier smoothing, and conversion to and
 * from System.Drawing and ClipperLib point types. Most methods read vertices through the wrapping
 * indexer, so index -1 and index Count are the neighbours of the first and last vertex.
 * Orientation is recomputed from the vertices on each call rather than stored. The visibility
 * helpers feed one another: inner-angle ranges and edge-crossing tests decide visibility, visible
 * pairs become weighted edges, and GetVisibilityGraph turns them into a DijkstraNET graph.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using static PolygonLib.Vector;

namespace PolygonLib
{
    internal class Polygon : IEquatable<Polygon>
    {
        /// <summary>
        /// The list passed to the constructor is kept as given, so later changes to it show through
        /// this polygon.
        /// </summary>
        public IList<Vector> Points { get; }

        public Polygon(IList<Vector> points)
        {
            Points = points;
        }

        /// <summary>
        /// Two polygons are equal when B's vertex sequence is a rotation of A's, so [p,q,r] equals
        /// [q,r,p] but not the reversed [r,q,p].
        /// </summary>
        public static bool operator ==(Polygon a, Polygon b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
            var pointsA = a.Points;
            var pointsB = b.Points;
            if (pointsA.Count != pointsB.Count)
                return false;
            // Two empty polygons are equal; this early return also keeps pointsB[0] from being
            // read on an empty list.
            if (pointsA.Count == 0 && pointsB.Count == 0) return true;
            var count = pointsA.Count;
            var firstPointOfB = pointsB[0];
            // IndexOf compares with Vector.Equals, which is exact; if A holds this vertex more
            // than once, only its first occurrence is tried as the start of the alignment.
            var indexOfFirstPointOfBInA = pointsA.IndexOf(firstPointOfB);
            if (indexOfFirstPointOfBInA == -1)
                return false;
            var currentPointOfA = indexOfFirstPointOfBInA;
            for (var i = 0; i < count; i++)
            {
                // The modulo wraps the walk through A; with count 4 and a start at 2, A is read at
                // 2, 3, 0, 1.
                if (pointsA[currentPointOfA % count] != pointsB[i])
                    return false;
                currentPointOfA++;
            }
            return true;
        }

        public static bool operator !=(Polygon a, Polygon b)
        {
            return !(a == b);
        }

        public bool Equals(Polygon other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            var poly = obj as Polygon;
            if (ReferenceEquals(poly, null))
                return false;
            return this == poly;
        }

        public override int GetHashCode()
        {
            // Vertex hashes are added, so the result does not depend on vertex order; rotated
            // polygons that compare equal therefore hash alike.
            var hashCode = 480822998;
            if (Points != null)
                foreach (var point in Points)
                    hashCode = unchecked(hashCode + EqualityComparer<Vector>.Default.GetHashCode(point));
            return hashCode;
        }

        /// <summary>
        ///     Get point with modulo such that index=-1 returns last element and index=Count returns first element
        /// </summary>
        public Vector this[int index]
        {
            get
            {
                // Unlike the % operator, this keeps a negative remainder non-negative: Mod(-1, 4)
                // gives 3, and Mod(4, 4) gives 0.
                int Mod(int a, int b)
                {
                    if (b <= 0)
                    {
                        // An empty polygon reaches this throw on any indexer access.
                        throw new ArgumentOutOfRangeException(nameof(b));
                    }
                    var remainder = a % b;
                    return remainder >= 0 ? remainder : remainder + b;
                }

                return Points[Mod(index, Points.Count)];
            }
        }

        public int Count => Points.Count;

        public bool IsClockwise()
        {
            var sum = 0.0;
            for (var i = 0; i < Count; i++)
            {
                var p1 = this[i];
                var p2 = this[i + 1];
                // This sum equals -2 times SignedArea; for (0,0),(0,1),(1,1),(1,0) the terms are
                // 0, 2, 0, 0, giving 2, so the walk counts as clockwise with y pointing up.
                sum += (p2.X - p1.X)*(p2.Y + p1.Y); //(x2 − x1)(y2 + y1)
            }
            return sum > 0.0;
        }

        public bool IsConcave()
        {
            // Three or fewer vertices return false without any angle test.
            if (Count <= 3)
            {
                return false;
            }

            var cw = IsClockwise();
            for (var i = 0; i < Count; i++)
            {
                var a = this[i - 1];
                var b = this[i];
                var c = this[i + 1];
                var v1 = a - b;
                var v2 = c - b;

                double angle;
                if (cw)
                {
                    // With center PI the difference is mapped into [0, 2PI); the operand order is
                    // swapped by winding so the value measured is always the interior angle at b,
                    // and any value above PI marks a reflex vertex.
                    angle = NormalizeAngle(v2.Atan2() - v1.Atan2(), Math.PI);
                }
                else
                {
                    angle = NormalizeAngle(v1.Atan2() - v2.Atan2(), Math.PI);
                }

                if (angle > Math.PI) return true;
            }
            return false;
        }

        /// <summary>
        /// Normalize the value of the angle so that it lies between center - PI and
        /// center + PI. Can be used to convert from the range
        /// [-Math.PI, Math.PI] to the range [0.0, 2.0 * Math.PI] or vice versa
        /// </summary>
        /// <param name="a">The Angle of which to normalize the value.</param>
        /// <param name="center">Center of the resulting range.</param>
        private double NormalizeAngle(double a, double center = 0)
        {
            // Subtracts whole turns; for a = -PI/2 and center PI the floor is of -0.25, giving -1,
            // so the result is 3PI/2.
            return a - 2*Math.PI*Math.Floor((a + Math.PI - center)/(2*Math.PI));
        }

        /// <summary>
        ///     Returns the angle range in which a line leading away from point with index index is allowed.
        ///     The range is given by the normalized angles of the lines from this point to its two neighbours,
        ///     ordered by the winding direction of the polygon.
        /// </summary>
        private (double, double) GetInnerAngleRange(int index)
        {
            var pivot = this[index];
            Vector a, b;
            // Picking the neighbours by winding puts the interior of the polygon on the same side
            // of the range, so inAngleRange can treat the range uniformly for either orientation.
            if (IsClockwise()) {
                a = this[index - 1];
                b = this[index + 1];
            } else {
                a = this[index + 1];
                b = this[index - 1];
            }
            var aOffset = a - pivot;
            var bOffset = b - pivot;
            var aAngle = NormalizeAngle(aOffset.Atan2(), Math.PI);
            var bAngle = NormalizeAngle(bOffset.Atan2(), Math.PI);
            return (aAngle, bAngle);
        }

        /// <summary>
        ///     Returns if the given angle lies within the given angle range
        /// </summary>
        private bool inAngleRange((double,double) angleRange, double angle)
        {
            var normAngle = NormalizeAngle(angle, Math.PI);
            // Both bounds come from NormalizeAngle with center PI and lie in [0, 2PI); when the
            // start exceeds the end the range crosses 0, so membership is a union of two pieces
            // instead of a single interval.
            if (angleRange.Item1 < angleRange.Item2)
            {
                return angleRange.Item1 <= normAngle && normAngle <= angleRange.Item2;
            }
            else
            {
                //Angle range goes beyond pm Math.PI
                return angleRange.Item1 <= normAngle || normAngle <= angleRange.Item2;
            }
        }

        private bool IsPointVisible(int indexA, int indexB)
        {
            var a = this[indexA];
            var b = this[indexB];
            var aInnerAngleRange = GetInnerAngleRange(indexA);
            var bInnerAngleRange = GetInnerAngleRange(indexB);
            var angle = (b - a).Atan2();
            var angleB = (a - b).Atan2();

            // Both ends are checked because a diagonal must leave a and reach b through the
            // interior; testing one end only would accept lines that run outside the polygon past
            // the other vertex.
            if (!inAngleRange(aInnerAngleRange, angle)) return false;
            if (!inAngleRange(bInnerAngleRange, angleB)) return false;

            for (var i = 0; i < Count; i++)
            {
                // Starting at i = 0 makes this[-1] the last vertex, so the closing edge is tested
                // too; excluding endpoints keeps the edges meeting at a or b from counting as
                // crossings.
                if (Vector.LineIntersect(a, b, this[i-1], this[i], excludeEndpoints: true).HasValue)
                {
                    return false;
                }
            }

            return true;
        }


        public List<(int, Vector)> GetVisiblePointsFrom(int indexFrom)
        {
            var points = new List<(int, Vector)>();

            for (var i = 0; i < this.Count; i++)
            {
                // A vertex is never reported as visible from itself.
                if (i != indexFrom && IsPointVisible(indexFrom, i))
                {
                    points.Add((i, this[i]));
                }
            }
            return points;
        }

        public DijkstraNET.Graph GetVisibilityGraph()
        {
            var graph = new DijkstraNET.Graph();
            // One node per vertex is added in vertex order before any edge, so the vertex indices
            // i and j passed to Connect line up with graph nodes.
            foreach(var p in Points)
            {
                graph.AddNode();
            }
            for (var i = 0; i < this.Count; i++)
            {
                var point = this[i];

                // This runs for every vertex, so a pair seen from both ends is connected once in
                // each direction, with the Euclidean distance as weight.
                var visiblePoints = GetVisiblePointsFrom(i);

                foreach(var vp in visiblePoints)
                {
                    var j = vp.Item1;
                    var pj = vp.Item2;
                    var dist = (pj - point).Length;
                    graph.Connect(i, j, dist);
                }
            }
            return graph;
        }

        public double Area()
        {
            return Math.Abs(SignedArea());
        }

        public double SignedArea()
        {
            double area = 0;
            for (var i = 0; i < Points.Count; i++)
            {
                var x1 = Points[i].X;
                var y1 = Points[i].Y;

                var x2 = Points[(i + 1) % Points.Count].X;
                var y2 = Points[(i + 1) % Points.Count].Y;

                // Shoelace term x1*y2 - x2*y1; the counterclockwise unit square
                // (0,0),(1,0),(1,1),(0,1) sums to 2 and gives +1, and its clockwise reverse gives
                // -1.
                area = area + x1 * y2 - x2 * y1;
            }
            return area / 2.0;
        }

        public Vector? CenterOfMass()
        {
            // Use surveyor's formula to compute the center of mass:
            // http://en.wikipedia.org/wiki/Centroid

            double x = 0;
            double y = 0;
            var A = SignedArea(); // Area without absolute

            // The signed area is a divisor below, so an infinite, NaN or near-zero area returns
            // null instead of a point with infinite or NaN parts.
            if (double.IsInfinity(A) || double.IsNaN(A) || Math.Abs(A) <= 0.0000000001)
            {
                return null; // Error / area is 0
            }

            for (var i = 0; i < Points.Count; i++)
            {
                var P1 = Points[i];
                var P2 = Points[(i + 1) % Points.Count];

                var x1 = P1.X;
                var y1 = P1.Y;

                var x2 = P2.X;
                var y2 = P2.Y;

                // For the counterclockwise unit square A is 1 and the nonzero cross terms are 1 on
                // the edges (1,0)-(1,1) and (1,1)-(0,1), so x = 2/6 + 1/6 = 0.5 and y = 1/6 + 2/6
                // = 0.5.
                x = x + (x1 + x2) * (x1 * y2 - x2 * y1) / (6 * A);
                y = y + (y1 + y2) * (x1 * y2 - x2 * y1) / (6 * A);
            }
            return new Vector(x, y);
        }

        public double Length
        {
            get
            {
                double totalLength = 0;
                try
                {
                    // Aggregate without a seed sums each edge from one vertex to the next; the
                    // edge from the last vertex back to the first is not included, and a single
                    // vertex gives 0.
                    Points.Aggregate((prevV, currentV) =>
                    {
                        totalLength += (currentV - prevV).Length;
                        return currentV;
                    });
                }
                catch (InvalidOperationException)
                {
                    // Aggregate throws InvalidOperationException on an empty sequence, which is
                    // turned into a length of 0.
                    return 0;
                }
                return totalLength;
            }
        }

        public static implicit operator Polygon(List<Point> pts)
        {
            var list = new List<Vector>();
            foreach (var pt in pts) list.Add(pt);

            return new Polygon(list);
        }

        public static implicit operator Polygon(Point[] pts)
        {
            var list = new List<Vector>(pts.Length);
            foreach (var pt in pts) list.Add(pt);
            
            return new Polygon(list);
        }

        public static explicit operator PointF[](Polygon polygon)
        {
            var points = new PointF[polygon.Points.Count];
            for (var i = 0; i < points.Length; i++)
            {
                points[i] = (PointF)polygon[i];
            }

            return points;
        }

        public static implicit operator List<ClipperLib.IntPoint>(Polygon polygon)
        {
            var intPoints = new List<ClipperLib.IntPoint>(polygon.Count);
            foreach (var point in polygon.Points)
            {
                // Each coordinate is rounded to the nearest integer by the Vector-to-IntPoint
                // conversion, so fractional positions are lost before clipping.
                intPoints.Add(point);
            }

            return intPoints;
        }

        public static implicit operator Polygon(List<ClipperLib.IntPoint> intPoints)
        {
            var list = new List<Vector>();
            foreach (var ip in intPoints)
            {
                list.Add(ip);
            }

            return new Polygon(list);
        }

        public List<Vector> LineInsersect(Vector p0, Vector p1)
        {
            var intersects = new List<Vector>();
            if (Count <= 1) return intersects;

            // Only consecutive pairs are tested, so the closing edge from the last vertex to the
            // first is not checked; touches within the tolerance of LineIntersect count as hits.
            Points.Aggregate((prevV, currentV) =>
            {
                var isect = LineIntersect(p0, p1, prevV, currentV);
                if (isect != null)
                {
                    intersects.Add(isect.Value);
                }

                return currentV;
            });

            return intersects;
        }

        public List<Polygon> PolygonIntersect(Polygon other)
        {
            var clip = new ClipperLib.Clipper();
            clip.AddPolygon(this, ClipperLib.PolyType.ptSubject);
            clip.AddPolygon(other, ClipperLib.PolyType.ptClip);

            var listOfPolygons = new List<List<ClipperLib.IntPoint>>();
            // Both inputs use the non-zero fill rule; each output path converts back to a Polygon,
            // so the result may hold zero, one or several polygons.
            clip.Execute(ClipperLib.ClipType.ctIntersection, listOfPolygons, ClipperLib.PolyFillType.pftNonZero, ClipperLib.PolyFillType.pftNonZero);
            var returnPoly = new List<Polygon>();
            foreach (var list in listOfPolygons)
                returnPoly.Add(list);
            return returnPoly;
        }

        public static Polygon GetBezierCurve(Polygon poly, double tension, bool closed)
        {
            // Control damping
            tension = tension / 3.0;

            var list = new List<Vector>();
            var countOfPoints = poly.Points.Count;

            // With fewer than 3 points the same instance is returned, not a copy.
            if (poly.Points.Count < 3)
            {
                // Bezier curve needs at least 3 points
                return poly;
            }

            Func<Vector, Vector, int> resolution =
                (p0, p1) => Math.Max(Convert.ToInt32((p0 - p1).Length / 1.0), 10);

            // A closed curve has one segment per vertex, wrapping back to the first; an open curve
            // has one fewer, since its last vertex starts no segment.
            for (var i = 0; i < countOfPoints - 1 + (closed ? 1 : 0); i++)
            {
                if (i == 0 && !closed)
                {
                    // Special case for first control point on open bezier curve
                    var p0 = poly[i]; var p1 = poly[i + 1]; var p2 = poly[i + 2];
                    // Control points for the current path section
                    GetControlPointsStart(p0, p1, p2, out var c0, out var c1, tension);

                    // Calculate length of bezier curve segment to determine resolution
                    var res = resolution(p0, p1);
                    list.AddRange(CubicBezierSegment(p0, c0, c1, p1, res));

                }
                else if (i == poly.Points.Count - 2 && !closed)
                {
                    // Special case for last control point of open bezier curve
                    var p0 = poly[i - 1]; var p1 = poly[i]; var p2 = poly[i + 1];
                    // Control points for the current path section
                    GetControlPointsEnd(p0, p1, p2, out var c0, out var c1, tension);

                    // Calculate length of bezier curve segment to determine resolution
                    var res = resolution(p1, p2);
                    list.AddRange(CubicBezierSegment(p1, c0, c1, p2, res, true));
                }
                else
                {
                    // Default case
                    var p0 = poly[countOfPoints + i - 1]; var p1 = poly[i]; var p2 = poly[i + 1]; var p3 = poly[i + 2];
                    // Control points for the current path section
                    GetControlPoints(p0, p1, p2, p3, out var c0, out var c1, tension);

                    // Calculate length of bezier curve segment to determine resolution
                    var res = resolution(p1, p2);
                    list.AddRange(CubicBezierSegment(p1, c0, c1, p2, res, i == countOfPoints - 1));
                }
            }

            return new Polygon(list);
        }

        /// <summary>
        ///     http://antigrain.com/research/adaptive_bezier/index.html
        /// </summary>
        private static List<Vector> CubicBezierSegment(Vector p0, Vector c0, Vector c1, Vector p1,
            int resolution, bool includeLastLineSegment = false)
        {
            var polyline = new List<Vector>();

            // t runs from 0 up to (resolution - 1)/resolution, so each segment leaves out its end
            // point, which the next segment starts with; only when includeLastLineSegment is set
            // is t = 1 added, e.g. resolution 10 gives t = 0, 0.1, ..., 0.9 and then 1.0.
            for (var i = 0; i < resolution + (includeLastLineSegment ? 1 : 0); i++)
            {
                var t = 1f * i/resolution;
                // Cubic Bernstein form: the curve starts at p0 at t = 0, ends at p1 at t = 1, and
                // is pulled toward c0 and c1 in between.
                var x = (1.0-t)*(1.0-t)*(1.0-t)*p0 + 
                        3.0*(1.0-t)*(1.0-t)*t*c0 +
                        3.0*(1.0-t)*t*t*c1 +
                        t*t*t*p1;

                polyline.Add(x);
            }
            return polyline;
        }

        /// <summary>
        /// p0, p1, p2, p3 are the points.
        /// c1 and c2 are the outer two control points of the shape.
        /// tension is a modifier to see how far the control points shift.
        /// </summary>
        private static void GetControlPoints(Vector p0, Vector p1, Vector p2, Vector p3,
            out Vector c1, out Vector c2, double tension)
        {
            // The tangent at each inner point follows the chord between its neighbours; with the
            // caller's tension of 1, divided by 3, this is the usual Catmull-Rom to Bézier
            // conversion, c1 = p1 + (p2 - p0)/3.
            c1 = p1 + tension * (p2 -p0);
            c2 = p2 - tension * (p3 - p1);
        }

        private static void GetControlPointsStart(Vector p0, Vector p1, Vector p2, out Vector c0, out Vector c1,
            double tension)
        {
            // With no point before p0, the first control point lies on the chord from p0 toward
            // p1, at the fraction given by tension.
            c0 = p0 + tension * (p1 - p0);
            c1 = p1 - tension * (p2 - p0);
        }

        private static void GetControlPointsEnd(Vector p0, Vector p1, Vector p2, out Vector c1, out Vector c2,
            double tension)
        {
            // The parameter names c1 and c2 receive the caller's c0 and c1; the second control
            // point is pulled back from p2 along the last chord because no point follows p2.
            c1 = p1 + tension*(p2 - p0);
            c2 = p2 - tension*(p2 - p1);
        }
    }
}
