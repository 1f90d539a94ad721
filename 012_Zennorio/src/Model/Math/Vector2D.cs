/*
 * Represents a two-component double vector with arithmetic, rotation and angle helpers, affine
 * transformation through an IMatrix, ordering and equality, and a round trip through a
 * SettingObject. Length is computed once in the constructor and stored alongside X and Y. Each
 * arithmetic operator builds its result through that constructor instead of changing fields.
 * GetRotationFromX turns a direction into an angle of the kind Rotate takes. AsSettingObject
 * writes the X and Y values that FromSettingObject checks and reads back.
 */
using Zennorio.ArborSonic3D.Utils.Validation;
using System;
using System.Drawing;
using System.Globalization;

namespace Zennorio.Model.Math
{
    using Zennorio.ArborSonic3D.Utils.IO.Settings;
    using static Zennorio.ArborSonic3D.Utils.Validation.Ensure;

    public struct Vector2D : IComparable<Vector2D>, IEquatable<Vector2D>
    {
        /// <summary>
        /// Zero vector; its Length is 0, so Normalize returns it unchanged.
        /// </summary>
        public static readonly Vector2D Null = new Vector2D(0, 0);
        public Vector2D(double x, double y)
        {
            this.X = x;
            this.Y = y;
            // Length is cached here, and the setters are private, so it stays in step with X and
            // Y. Example: (3, 4) gives 5.
            this.Length = System.Math.Sqrt(this.X * this.X + this.Y * this.Y);
        }

        /// <summary>
        /// Converts a System.Drawing.Size by using Width as X and Height as Y.
        /// </summary>
        public static implicit operator Vector2D(Size size)
        {
            return new Vector2D(size.Width, size.Height);
        }

        public double X { get; private set; }

        public double Y { get; private set; }

        public double Length { get; private set; }

        public Vector2D Normalize()
        {
            // A zero-length vector cannot be divided by its length, so it is returned as it is.
            if (this.Length == 0)
            {
                return this;
            }
            else
            {
                return new Vector2D(this.X / this.Length, this.Y / this.Length);
            }
        }

        #region Operators
        #region Arithmetic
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
        #endregion
        #endregion

        public static double InnerProduct(Vector2D left, Vector2D right)
        {
            return left.X * right.X + left.Y * right.Y;
        }

        /// <summary>
        /// Rotates counterclockwise by angle in radians using the standard 2D rotation matrix; the
        /// constructor recomputes Length. Example: (1, 0) rotated by π/2 gives about (0, 1).
        /// </summary>
        public Vector2D Rotate(double angle)
        {
            return new Vector2D(
                System.Math.Cos(angle) * X - System.Math.Sin(angle) * Y,
                System.Math.Sin(angle) * X + System.Math.Cos(angle) * Y);
        }

        /// <summary>
        /// Returns the angle from the positive X axis in [0, 2π). Asin gives a value in [-π/2,
        /// π/2], which is then moved into the right quadrant from the signs of X and Y. Example:
        /// (0, -1) gives Asin(-1) = -π/2, and X &gt;= 0 with Y &lt; 0 adds 2π, giving 3π/2.
        /// </summary>
        public double GetRotationFromX()
        {
            double alpha = 0;
            if (this.Y != 0)
            {
                double sinAlpha = this.Y / this.Length;
                // robustness improvements
                if (sinAlpha < -1) sinAlpha += System.Math.Ceiling(sinAlpha / -2) * 2;
                // Together with the line above, shifts a ratio outside [-1, 1] by a multiple of 2
                // so Asin receives an argument in range.
                if (sinAlpha > 1) sinAlpha -= System.Math.Ceiling(sinAlpha / 2) * 2;
                alpha = System.Math.Asin(sinAlpha);
                if (this.X < 0)
                {
                    // Left half-plane: π - alpha moves a positive alpha into the second quadrant
                    // and a negative alpha into the third.
                    alpha = System.Math.PI - alpha;
                }
                else if (this.X >= 0 && this.Y < 0)
                {
                    alpha = System.Math.PI * 2 + alpha;
                }
            }
            else
            {
                // On the X axis the angle is π for negative X and 0 otherwise, including for the
                // zero vector.
                if (this.X < 0)
                {
                    alpha = System.Math.PI;
                }
                else
                {
                    alpha = 0;
                }
            }

            return alpha;
        }

        public void GetRotationFromX(out double alpha)
        {
            alpha = this.GetRotationFromX();
        }

        /// <summary>
        /// Applies rows 0 and 1 of tr as a 2×3 affine map, as if the vector were (X, Y, 1). Columns
        /// 0 and 1 scale and rotate, and column 2 adds a translation.
        /// </summary>
        public Vector2D Transform(IMatrix tr)
        {
            return new Vector2D(
                    X * tr[0, 0] + Y * tr[0, 1] + tr[0, 2],
                    X * tr[1, 0] + Y * tr[1, 1] + tr[1, 2]
                );
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{{{0}; {1}}}", this.X, this.Y);
        }
        /// <summary>
        /// Orders by X first, then by Y only when X compares equal.
        /// </summary>
        public int CompareTo(Vector2D other)
        {
            int cmp = X.CompareTo(other.X);
            if (cmp != 0) return cmp;
            return Y.CompareTo(other.Y);
        }

        /// <summary>
        /// Exact component comparison with no tolerance; Length is not compared since it follows
        /// from X and Y.
        /// </summary>
        public bool Equals(Vector2D other)
        {
            return this.X == other.X && this.Y == other.Y;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            return (obj is Vector2D) && this.Equals((Vector2D)obj);
        }

        public override int GetHashCode()
        {
            // Combines the component hashes with XOR, so vectors that are Equal hash alike.
            return this.X.GetHashCode() ^ Y.GetHashCode();
        }
        public static bool operator ==(Vector2D left, Vector2D right)
        {
            return left.Equals(right);
        }
        public static bool operator !=(Vector2D left, Vector2D right)
        {
            return !left.Equals(right);
        }


        /// <summary>
        /// Runtime serialization skips this field; it holds the object last built by
        /// AsSettingObject.
        /// </summary>
        [NonSerialized]
        private SettingObject setting;

        /// <summary>
        /// Each read builds a new SettingObject with Double values named X and Y, the layout
        /// FromSettingObject expects.
        /// </summary>
        public SettingObject AsSettingObject
        {
            get
            { 
                this.setting = new SettingObject();
                this.setting.AddValue("X").Write(this.X);
                this.setting.AddValue("Y").Write(this.Y);
                return this.setting;
            }
        }

        public static Vector2D FromSettingObject(SettingObject setting)
        {
            // Validates that setting is not null and holds Double values named X and Y before
            // reading them.
            IsNotNull(setting, "setting");
            That(setting, "setting", SettingConditions.ContainsValue, "X", "X", SettingValueType.Double, "SettingValueType.Double");
            That(setting, "setting", SettingConditions.ContainsValue, "Y", "Y", SettingValueType.Double, "SettingValueType.Double");
            return new Vector2D(setting.GetValue("X").ReadDouble(), setting.GetValue("Y").ReadDouble());
        }
    }
}
