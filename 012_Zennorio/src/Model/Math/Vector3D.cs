/*
 * Represents a three-component double vector with arithmetic, inner and cross products, per-axis
 * rotation, projection onto chosen axes, and conversions to and from text and SettingObject.
 * Length is cached by the main constructor, and every arithmetic result is built through it.
 * Projection to a Vector2D lets NormalTo and GetRotationFromX reuse two-dimensional logic.
 * ToString writes the "(x,y,z)" form that Parse reads back. AsSettingObject and FromSettingObject
 * form a second round trip using values named X, Y and Z.
 */
using Zennorio.ArborSonic3D.Utils.Validation;
using System;
using System.Globalization;
using System.Linq;

namespace Zennorio.Model.Math
{
    using Zennorio.ArborSonic3D.Utils.IO.Settings;
    using static Zennorio.ArborSonic3D.Utils.Validation.Ensure;

    public struct Vector3D : IComparable<Vector3D>, IEquatable<Vector3D>
    {
        /// <summary>
        /// Left at its default value, so it is (0, 0, 0) with Length 0.
        /// </summary>
        public static readonly Vector3D Null;

        public double X { get; private set; }

        public double Y { get; private set; }

        public double Z { get; private set; }

        public Vector3D(double x, double y, double z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
            this.Length = System.Math.Sqrt(this.X * this.X + this.Y * this.Y + this.Z * this.Z);
        }

        /// <summary>
        /// Builds a vector in the XY plane with Z set to 0; the implicit conversion from Vector2D
        /// also uses it.
        /// </summary>
        public Vector3D(double x, double y) : this(x, y, 0) { }

        public static implicit operator Vector3D(Vector2D v2d)
        {
            return new Vector3D(v2d.X, v2d.Y);
        }

        /// <summary>
        /// Returns the single coordinate for dim; any value other than X, Y or Z throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public double Project(Dim dim)
        {
            switch (dim)
            {
                case Dim.X: return X;
                case Dim.Y: return Y;
                case Dim.Z: return Z;
                default: throw new ArgumentOutOfRangeException("Invalid Dimension.");
            }
        }

        /// <summary>
        /// Picks two coordinates as a Vector2D in the given order. Example: (Dim.Y, Dim.Z) on (1,
        /// 2, 3) gives (2, 3).
        /// </summary>
        public Vector2D Project(Dim dim1, Dim dim2)
        {
            return new Vector2D(
                    Project(dim1), Project(dim2)
                );
        }

        public double Length { get; private set; }

        public Vector3D Normalize()
        {
            // Returns the zero vector unchanged instead of dividing by a zero Length.
            if (this.Length == 0) return this;
            return new Vector3D(X / Length, Y / Length, Z / Length);
        }

        #region Operators
        #region Arithmetic
        public static Vector3D operator +(Vector3D left, Vector3D right)
        {
            return new Vector3D(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
        }

        public static Vector3D operator -(Vector3D left, Vector3D right)
        {
            return new Vector3D(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
        }

        public static Vector3D operator *(Vector3D vect, double scalar)
        {
            return new Vector3D(vect.X * scalar, vect.Y * scalar, vect.Z * scalar);
        }

        public static Vector3D operator *(double scalar, Vector3D vect)
        {
            return new Vector3D(vect.X * scalar, vect.Y * scalar, vect.Z * scalar);
        }

        public static Vector3D operator /(Vector3D vect, double scalar)
        {
            return new Vector3D(vect.X / scalar, vect.Y / scalar, vect.Z / scalar);
        }
        #endregion
        #endregion

        public static double InnerProduct(Vector3D left, Vector3D right)
        {
            return left.X * right.X + left.Y * right.Y + left.Z * right.Z;
        }

        /// <summary>
        /// Standard cross product. Example: (1, 0, 0) × (0, 1, 0) gives (0, 0, 1).
        /// </summary>
        public static Vector3D CrossProduct(Vector3D left, Vector3D right)
        {
            return new Vector3D(
                    left.Y * right.Z - left.Z * right.Y,
                    left.Z * right.X - left.X * right.Z,
                    left.X * right.Y - left.Y * right.X);
        }

        /// <summary>
        /// Returns a vector perpendicular to vect, not normalized. With X nonzero it turns the XY
        /// projection a quarter turn and sets Z to 0; otherwise it does the same in the YZ plane
        /// with X set to 0. Example: (1, 2, 3) gives (-2, 1, 0), and 1·-2 + 2·1 = 0.
        /// </summary>
        public static Vector3D NormalTo(Vector3D vect)
        {
            // The zero vector has no perpendicular direction to choose, so it is returned
            // unchanged.
            if (vect.Length == 0)
                return vect;

            // Branching on X keeps the result nonzero: when X is 0, Y or Z must be nonzero, and
            // the YZ branch uses those.
            if (vect.X != 0)
            {
                var tmp = vect.Project(Dim.X, Dim.Y);
                return new Vector3D(-tmp.Y, tmp.X);
            }
            else
            {
                var tmp = vect.Project(Dim.Y, Dim.Z);
                return new Vector3D(0, -tmp.Y, tmp.X);
            }

        }

        public Vector3D Rotate(Dim axis, double angle)
        {
            // Starts from copies of all three coordinates. The two that change are computed from
            // the original properties, so the first updated value does not feed into the second.
            double x = X, y = Y, z = Z;
            double c = System.Math.Cos(angle);
            double s = System.Math.Sin(angle);

            // The coordinate along axis is kept and the other two are rotated by angle in radians.
            // Example: (1, 0, 0) about Dim.Z by π/2 gives about (0, 1, 0).
            switch (axis)
            {
                case Dim.X:
                    y = c * Y - s * Z;
                    z = s * Y + c * Z;
                    break;
                case Dim.Y:
                    x = c * X - s * Z;
                    z = s * X + c * Z;
                    break;
                case Dim.Z:
                    x = c * X - s * Y;
                    y = s * X + c * Y;
                    break;
                default:
                    throw new ArgumentException("Invalid axis index.");
            }

            return new Vector3D(x, y, z);
        }

        /// <summary>
        /// Gives alpha as the angle of the XY projection from the X axis, in [0, 2π). Gives beta as
        /// the elevation Asin(Z / Length), in [-π/2, π/2], left at 0 when Z is 0. Example: (0, 0,
        /// 1) projects to (0, 0), giving alpha 0 and beta π/2.
        /// </summary>
        public void GetRotationFromX(out double alpha, out double beta)
        {
            this.Project(Dim.X, Dim.Y).GetRotationFromX(out alpha);
            beta = 0;
            if (this.Z != 0)
            {
                double sinBeta = this.Z / this.Length;
                // Together with the line above, shifts an out-of-range ratio by a multiple of 2 so
                // Asin gets an argument in [-1, 1].
                if (sinBeta < -1) sinBeta += System.Math.Ceiling(sinBeta / -2) * 2;
                if (sinBeta > 1) sinBeta -= System.Math.Ceiling(sinBeta / 2) * 2;
                beta = System.Math.Asin(sinBeta);
            }
        }

        public override string ToString()
        {
            // Invariant culture keeps the decimal separator a period, so the commas here only
            // separate components and Parse can split on them.
            return string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
        }

        /// <summary>
        /// Reads the ToString form. The text must start with '(', end with ')' and hold exactly
        /// three comma-separated numbers in invariant culture; if the parentheses or the count are
        /// wrong it throws FormatException. Example: "(1.5,2,-3)" gives (1.5, 2, -3).
        /// </summary>
        public static Vector3D Parse(string from)
        {
            if (!from.StartsWith("(") || !from.EndsWith(")"))
                throw new System.FormatException();

            string[] strElements = from.Substring(1, from.Length - 2).Split(',');

            if (strElements.Length != 3)
                throw new System.FormatException();

            double x = double.Parse(strElements[0], CultureInfo.InvariantCulture);
            double y = double.Parse(strElements[1], CultureInfo.InvariantCulture);
            double z = double.Parse(strElements[2], CultureInfo.InvariantCulture);

            return new Vector3D(x, y, z);
        }

        /// <summary>
        /// Lexicographic order: X decides, then Y, then Z.
        /// </summary>
        public int CompareTo(Vector3D other)
        {
            int cmp;
            if ((cmp = X.CompareTo(other.X)) != 0) return cmp;
            if ((cmp = Y.CompareTo(other.Y)) != 0) return cmp;
            return Z.CompareTo(other.Z);
        }

        /// <summary>
        /// Exact comparison of all three components with no tolerance.
        /// </summary>
        public bool Equals(Vector3D other)
        {
            return this.X == other.X && this.Y == other.Y && this.Z == other.Z;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            return obj is Vector3D && this.Equals((Vector3D)obj);
        }

        public override int GetHashCode()
        {
            // XOR of the component hashes keeps equal vectors hashing alike.
            return this.X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
        }

        public static bool operator ==(Vector3D left, Vector3D right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Vector3D left, Vector3D right)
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
        /// Each read builds a new SettingObject with Double values X, Y and Z, the layout
        /// FromSettingObject checks.
        /// </summary>
        public SettingObject AsSettingObject
        {
            get
            {
                this.setting = new SettingObject();
                this.setting.AddValue("X").Write(this.X);
                this.setting.AddValue("Y").Write(this.Y);
                this.setting.AddValue("Z").Write(this.Z);
                return this.setting;
            }
        }

        public static Vector3D FromSettingObject(SettingObject setting)
        {
            // Checks for a non-null setting holding Double values X, Y and Z before any read.
            IsNotNull(setting, "setting");
            That(setting, "setting", SettingConditions.ContainsValue, "X", "X", SettingValueType.Double, "SettingValueType.Double");
            That(setting, "setting", SettingConditions.ContainsValue, "Y", "Y", SettingValueType.Double, "SettingValueType.Double");
            That(setting, "setting", SettingConditions.ContainsValue, "Z", "Z", SettingValueType.Double, "SettingValueType.Double");
            return new Vector3D(setting.GetValue("X").ReadDouble(), setting.GetValue("Y").ReadDouble(), setting.GetValue("Z").ReadDouble());
        }
    }
}
