/*
 * Immutable 2D vector of doubles whose length is computed once in the constructor and stored, so
 * every operation returns a new vector built through that constructor. It supplies normalization,
 * rotation, the angle from the X axis in the range 0 to 2π, an affine transform with a 3x3 matrix,
 * and ordering, equality and arithmetic operators.
 */
using System;
using System.Globalization;
using MathNet.Numerics.LinearAlgebra;

namespace Zennorio.F3DModel.Velocity
{
    public struct Vector2D : IComparable<Vector2D>, IEquatable<Vector2D>
    {
        /// <summary>
        /// The zero vector; Normalize returns it unchanged.
        /// </summary>
        public static readonly Vector2D Null = new Vector2D(0, 0);

        public readonly double X;
        public readonly double Y;
        public readonly double Length;

        public Vector2D(double x, double y)
        {
            X = x;
            Y = y;
            Length = Math.Sqrt(X * X + Y * Y);
        }

        /// <summary>
        /// Returns a vector with the same direction and a length of 1
        /// </summary>
        /// <returns></returns>
        public Vector2D Normalize()
        {
            // A zero vector has no direction, so it is returned as is rather than divided by a
            // zero length.
            if (Length == 0.0)
            {
                return this;
            }
            else
            {
                return new Vector2D(X / Length, Y / Length);
            }
        }

        /// <summary>
        /// Scalar product between 2 vectors
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static double InnerProduct(Vector2D left, Vector2D right)
        {
            return left.X * right.X + left.Y * right.Y;
        }

        /// <summary>
        /// Rotate the vector by an angle.
        /// </summary>
        /// <returns>The result vector.</returns>
        /// <param name="angle">The angle to rotate, in radians.</param>
        public Vector2D Rotate(double angle)
        {
            // Counterclockwise for a positive angle: (1, 0) rotated by π/2 gives about (0, 1).
            return new Vector2D(
                Math.Cos(angle) * X - Math.Sin(angle) * Y,
                Math.Sin(angle) * X + Math.Cos(angle) * Y
            );
        }

        /// <summary>
        /// Get the rotation of the vector from the X axis. Returns a value from 0 to Pi * 2
        /// </summary>
        /// <returns></returns>
        public double GetRotationFromX()
        {
            double alpha = 0;
            if (Y != 0)
            {
                var value = Y / Length;
                
                // if the Y coordinate is too close to +-1, the asin will return nan, thus we need this checks.
                if (value < -1)     value += Math.Ceiling(value / -2) * 2;
                if (value > 1)      value -= Math.Ceiling(value / 2) * 2;
                
                alpha = Math.Asin(value);
                // Asin only covers -π/2 to π/2, so the quadrant is fixed from the sign of X: (-1,
                // 1) gives 0.785 and then π - 0.785 = 3π/4, while (0, -1) gives -π/2 and then 2π -
                // π/2 = 3π/2.
                if (X < 0)
                {
                    alpha = Math.PI - alpha;
                }
                else if (X >= 0 && Y < 0)
                {
                    alpha = 2 * Math.PI + alpha;
                }
            }
            else if (X < 0)
            {
                alpha = Math.PI;
            }
            return alpha;
        }
        
        public void GetRotationFromX(out double alpha)
        {
            alpha = GetRotationFromX();
        }

        public Vector2D Transform(Matrix<double> tr)
        {
            // The bottom row must map this point to a homogeneous weight of 1 within 1e-9, so the
            // result needs no division; a matrix whose bottom row is 0, 0, 1 always passes.
            if (Math.Abs(X * tr[2, 0] +
                         Y * tr[2, 1] +
                         tr[2, 2] - 1) > 1e-9)
            {
                throw new ArgumentException("Not a valid transformation matrix.");
            }
            
            return new Vector2D(
                X * tr[0, 0] + Y * tr[0, 1] + tr[0, 2],
                X * tr[1, 0] + Y * tr[1, 1] + tr[1, 2]
            );
        }

        public override string ToString()
        {
            // Doubled braces print literal braces, so (1.5, 2) becomes {1.5; 2} in any culture.
            return string.Format(CultureInfo.InvariantCulture, "{{{0}; {1}}}", X, Y);
        }
        
        #region operator overloads

        public int CompareTo(Vector2D other)
        {
            // Orders by X first and uses Y only to break ties, so (1, 5) sorts before (2, 0).
            var cmp = X.CompareTo(other.X);
            return cmp != 0 ? cmp : Y.CompareTo(other.Y);
        }

        /// <summary>
        /// Exact comparison with no tolerance; Length is not compared since it follows from X and
        /// Y.
        /// </summary>
        public bool Equals(Vector2D other) => X == other.X && Y == other.Y;

        public override bool Equals(object obj) =>
            obj != null && obj is Vector2D && Equals((Vector2D) obj);

        public override int GetHashCode() =>
            X.GetHashCode() ^ Y.GetHashCode();

        public static bool operator ==(Vector2D left, Vector2D right) => left.Equals(right);
        public static bool operator !=(Vector2D left, Vector2D right) => !left.Equals(right);

        public static Vector2D operator +(Vector2D left, Vector2D right)
        {
            return new Vector2D(left.X + right.X, left.Y + right.Y);
        }
        
        public static Vector2D operator -(Vector2D left, Vector2D right)
        {
            return new Vector2D(left.X - right.X, left.Y - right.Y);
        }
        
        public static Vector2D operator *(Vector2D vect, double scalar)
        {
            return new Vector2D(vect.X * scalar, vect.Y * scalar);
        }
        
        public static Vector2D operator *(double scalar, Vector2D vect)
        {
            return new Vector2D(vect.X * scalar, vect.Y * scalar);
        }

        public static Vector2D operator /(Vector2D vect, double scalar)
        {
            return new Vector2D(vect.X / scalar, vect.Y / scalar);
        }

        /// <summary>
        /// Width becomes X and Height becomes Y.
        /// </summary>
        public static implicit operator Vector2D(System.Drawing.Size size)
        {
            return new Vector2D(size.Width, size.Height);
        }

        #endregion
    }
}
