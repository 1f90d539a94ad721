/*
 * Supplies an immutable 2D double vector with arithmetic, exact equality and conversions to
 * System.Drawing and ClipperLib points, together with line-intersection and projection helpers
 * that Polygon relies on. Conversions to integer point types round each coordinate, so a round
 * trip through them can move a vector.
 */
using System;
using System.Diagnostics;

namespace PolygonLib
{
    [DebuggerDisplay("Vector({X}, {Y})")]
    internal struct Vector
    {
        public Vector(double x, double y)
        {
            X = x;
            Y = y;
        }

        public Double X { get; }

        public Double Y { get; }

        public double Length
        {
            get { return Convert.ToSingle(Math.Sqrt(X*X + Y*Y)); }
        }

        public Vector Normalize()
        {
            // A zero vector has length 0, so both components become NaN from the division 0/0.
            return this/Length;
        }

        public double Atan2()
        {
            return Math.Atan2(Y, X);
        }

        public static bool operator ==(Vector a, Vector b)
        {
            // Comparison is exact with no tolerance; Equals and GetHashCode follow the same rule.
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(Vector a, Vector b)
        {
            return !(a == b);
        }

        public static Vector operator +(Vector a, Vector b)
        {
            return new Vector(a.X + b.X, a.Y + b.Y);
        }

        public static Vector operator -(Vector a, Vector b)
        {
            return new Vector(a.X - b.X, a.Y - b.Y);
        }

        public static Vector operator *(double c, Vector v)
        {
            return new Vector(c*v.X, c*v.Y);
        }

        public static Vector operator /(Vector v, double c)
        {
            return new Vector(v.X/c, v.Y/c);
        }

        public static implicit operator Vector(System.Drawing.Point p)
        {
            return new Vector(p.X, p.Y);
        }

        public static explicit operator System.Drawing.PointF(Vector v)
        {
            return new System.Drawing.PointF((float) v.X, (float) v.Y);
        }

        public static implicit operator System.Drawing.Point(Vector v)
        {
            // Convert.ToInt32 rounds halves to even (2.5 becomes 2) and throws OverflowException
            // beyond the int range.
            return new System.Drawing.Point(Convert.ToInt32(v.X), Convert.ToInt32(v.Y));
        }

        public static implicit operator ClipperLib.IntPoint(Vector v)
        {
            // Math.Round also rounds halves to even here, and the long cast keeps large
            // coordinates that would overflow an int.
            return new ClipperLib.IntPoint((long)Math.Round(v.X), (long)Math.Round(v.Y));
        }

        public static implicit operator Vector(ClipperLib.IntPoint p)
        {
            return new Vector(p.X, p.Y);
        }

        /// <summary>
        ///     Calculates an intersect with the line p0-p1 and p2-p3
        /// </summary>
        /// <returns>Null if line's are parallel</returns>
        public static Vector? LineIntersect(Vector p0, Vector p1, Vector p2, Vector p3, bool excludeEndpoints = false)
        {
            var A = p1 - p0;
            var B = p3 - p2;

            double ua, ub;

            var denonminatorUa = -B.X*A.Y + A.X*B.Y;
            var denonminatorUb = -B.X*A.Y + A.X*B.Y;

            // A zero denominator covers parallel and collinear lines and also a zero-length
            // segment, all of which return null.
            if (denonminatorUa == 0.0 || denonminatorUb == 0.0)
            {
                return null; //Lines are parallel 
            }

            // ua and ub are the fractions along p0-p1 and p2-p3 where the two lines meet; values
            // from 0 to 1 place the meeting point within a segment.
            ua = (-A.Y*(p0.X - p2.X) + A.X*(p0.Y - p2.Y))/denonminatorUa;
            ub = (B.X*(p0.Y - p2.Y) - B.Y*(p0.X - p2.X))/denonminatorUb;

            // The default mode accepts fractions within 1e-14 outside [0, 1], so touching at an
            // endpoint counts; excludeEndpoints requires both fractions to be strictly inside, so
            // segments that only meet at an end do not count.
            if (!excludeEndpoints && ua >= -0.00000000000001 && ua <= 1.00000000000001 && ub >= -0.00000000000001 &&
                ub <= 1.00000000000001
                ||
                excludeEndpoints && ua > 0.00000000000001 && ua < 0.99999999999999 && ub > 0.00000000000001 &&
                ub < 0.99999999999999
                )
            {
                return p0 + ub*A;
            }
            return null;
        }

        public Vector? ProjectionOnLine(Vector lineP1, Vector lineP2)
        {
            var currP = this;

            if (lineP1 == lineP2)
            {
                return null;
            }
            // Horizontal and vertical lines are handled first because the slope below would be
            // zero or would divide by zero.
            if (lineP1.Y == lineP2.Y)
            {
                return new Vector(currP.X, lineP1.Y);
            }
            if (lineP1.X == lineP2.X)
            {
                return new Vector(lineP1.X, currP.Y);
            }
            var m = (lineP2.Y - lineP1.Y)/(lineP2.X - lineP1.X);
            var b = lineP1.Y - m*lineP1.X;

            // Foot of the perpendicular onto y = m x + b; for point (0,2) on y = x this gives
            // (1,1). The result lies on the infinite line and is not clamped to the segment.
            var x = (m*currP.Y + currP.X - m*b)/(m*m + 1);
            var y = (m*m*currP.Y + m*currP.X + b)/(m*m + 1);
            return new Vector(x, y);
        }

        public override bool Equals(object obj)
        {
            Vector vecB;
            // Only a boxed Vector can match, so any other type returns false.
            if (obj is Vector @vector)
            {
                vecB = @vector;
            }
            else
            {
                return false;
            }
            return this == vecB;
        }

        public override int GetHashCode()
        {
            var hashCode = 1861411795;
            hashCode = hashCode*-1521134295 + X.GetHashCode();
            hashCode = hashCode*-1521134295 + Y.GetHashCode();
            return hashCode;
        }

        public override string ToString()
        {
            return $"Vector({X}, {Y})";
        }
    }
}
