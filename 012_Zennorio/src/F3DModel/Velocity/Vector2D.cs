/*
 * An immutable two-dimensional point or vector whose length is cached at construction. Every
 * operator and transform returns a new instance built through the constructor, so Length always
 * matches X and Y. Equality and ordering compare the exact coordinates, X first and then Y.
 */
using System;
using System.Globalization;
using MathNet.Numerics.LinearAlgebra;

namespace Zennorio.F3DModel.Velocity
{
   internal struct Vector2D : IComparable<Vector2D>, IEquatable<Vector2D>
   {
      public static readonly Vector2D Null = new Vector2D(0, 0);
      public readonly double X;
      public readonly double Y;
      /// <summary>
      /// default(Vector2D) leaves all three fields at zero, which still agrees with the cached
      /// length.
      /// </summary>
      public readonly double Length;

      public Vector2D(double x, double y)
      {
         X = x;
         Y = y;
         Length = Math.Sqrt(X * X + Y * Y);
      }

      public Vector2D Normalize()
      {
         // A zero vector has no direction, so it is returned unchanged rather than divided by a
         // zero length.
         if (Length == 0)
            return this;

         return new Vector2D(
            X / Length,
            Y / Length);
      }


      public static double InnerProduct(Vector2D left, Vector2D right)
      {
         return left.X * right.X + left.Y * right.Y;
      }

      /// <summary>
      /// Rotates counter-clockwise by angle, given in radians.
      /// </summary>
      public Vector2D Rotate(double angle)
      {
         return new Vector2D(Math.Cos(angle) * X - Math.Sin(angle) * Y,
                              Math.Sin(angle) * X + Math.Cos(angle) * Y);
      }

      /// <summary>
      /// Returns the angle from the positive X axis, in [0, 2π). For example, (0, −1) gives
      /// asin(−1) = −π/2, which is moved to 3π/2; (−1, 1) gives π/4, which is mirrored to 3π/4.
      /// </summary>
      public double GetRotationFromX()
      {
         double ang180_360 = 0;
         if (Y != 0)
         {
            double temp = Y / Length;

            if (temp < -1)
               temp += Math.Ceiling(temp / -2d) * 2d;

            if (temp > 1)
               temp -= Math.Ceiling(temp / 2d) * 2d;

            ang180_360 = Math.Asin(temp); // -90° <-> +90°

            if (X < 0)
               ang180_360 = Math.PI - ang180_360; // 90°-270°
            else if (X >= 0 && Y < 0)
               ang180_360 = 2 * Math.PI + ang180_360;
         }
         // Y == 0!
         else if (X < 0)
            ang180_360 = Math.PI;
         return ang180_360;
      }

      public void GetRotationFromX(out double alpha)
      {
         alpha = GetRotationFromX();
      }
      public Vector2D Transform(Matrix<double> tr)
      {
         // tr is read as a 3×3 homogeneous affine matrix. Its third row must map the point's
         // homogeneous coordinate to 1 within 1e-9, as a last row of (0, 0, 1) does.
         if (Math.Abs(X * tr[2, 0] + Y * tr[2, 1] + tr[2, 2] - 1) > 10E-10)
            throw new ArgumentException("Not a valid transformation matrix.");
         return new Vector2D(
                 X * tr[0, 0] + Y * tr[0, 1] + tr[0, 2],
                 X * tr[1, 0] + Y * tr[1, 1] + tr[1, 2]
         );
      }

      public override string ToString()
      {
         // The doubled braces print literal braces, for example {1.5; -2}. The invariant culture
         // keeps the decimal point the same on every locale.
         return string.Format(CultureInfo.InvariantCulture, "{{{0}; {1}}}", X, Y);
      }

      /// <summary>
      /// Orders by X, then by Y when the X values are equal.
      /// </summary>
      public int CompareTo(Vector2D other)
      {
         int xComp = X.CompareTo(other.X);
         if (xComp != 0)
            return xComp;
         return Y.CompareTo(other.Y);
      }

      public bool Equals(Vector2D other)
      {
         return X == other.X && Y == other.Y;
      }

      public override bool Equals(object obj)
      {
         if (obj == null)
            return false;
         // Only a boxed Vector2D can be equal; any other type gives false.
         return obj is Vector2D && Equals((Vector2D)obj);
      }

      public override int GetHashCode()
      {
         return X.GetHashCode() ^ Y.GetHashCode();
      }

      public static bool operator ==(Vector2D left, Vector2D right)
      {
         return left.Equals(right);
      }
      public static bool operator !=(Vector2D left, Vector2D right)
      {
         return !left.Equals(right);
      }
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
   }
}
