using System;

namespace Zennorio.Model.Math
{
    /// <summary>
    /// An axis-aligned rectangle in a plane, with X running left to right and Y bottom to top.
    /// </summary>
    public struct Rectangle : IEquatable<Rectangle>
    {
        /// <summary>
        /// A default struct with every side at 0.
        /// </summary>
        public static Rectangle Empty;

        public Rectangle(double left, double bottom, double right, double top) : this()
        {
            Left = left;
            Bottom = bottom;
            Right = right;
            Top = top;
        }

        public double Left { get; set; }

        public double Bottom { get; set; }

        public double Right { get; set; }

        public double Top { get; set; }

        /// <summary>
        /// Nothing orders the sides, so Right below Left gives a negative Width. For example, Left
        /// 5 and Right 2 give -3.
        /// </summary>
        public double Width { get { return Right - Left; } }

        public double Height { get { return Top - Bottom; } }

        public static bool operator ==(Rectangle left, Rectangle right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Rectangle left, Rectangle right)
        {
            return !left.Equals(right);
        }

        public bool Equals(Rectangle other)
        {
            // This uses ==, so a rectangle with a NaN side is not equal to itself.
            return Left == other.Left && Bottom == other.Bottom && Right == other.Right && Top == other.Top;
        }

        public override bool Equals(object obj)
        {
            return obj is Rectangle && Equals((Rectangle)obj);
        }

        public override int GetHashCode()
        {
            // XOR lets swapped sides collide. For example, (0,0,1,1) and (1,1,0,0) hash alike.
            return Left.GetHashCode() ^ Bottom.GetHashCode() ^ Right.GetHashCode() ^ Top.GetHashCode();
        }
    }
}
