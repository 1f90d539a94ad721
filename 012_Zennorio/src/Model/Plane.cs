using System;
using System.Diagnostics.CodeAnalysis;

using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Model.Math;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

namespace Zennorio.Model
{
    /// <summary>
    /// Definition of Cutting plane
    /// </summary>
    public class Plane : IFreezable, ICloneable, IEquatable<Plane>
    {

        #region Fields

        /// <summary>
        /// Center of the plane, or stress transfer point
        /// It should contain the Z coordinate (Height)
        /// </summary>
        private Vector3D center;

        /// <summary>
        /// Normal Vector of the plane (z=1.0)
        /// If default value (Z=1.0) is set the plane is horizontal
        /// </summary>
        [NotNull]
        private Vector3D normal;

        /// <summary>
        /// Side of the plane. Angle between vertical direction and X axis
        /// </summary>
        [NotNull]
        private BoundedVariable spin;

        #endregion


        /// <summary>
        /// Constructor with default values
        /// </summary>
        public Plane()
        {
            // The default normal points along +Z, so a plane built without arguments is
            // horizontal.
            this.normal = new Vector3D(0, 0, 1);
            // Spin wraps around the full circle, so setting 2π + 0.5 is stored as 0.5 rather than
            // being rejected or clamped.
            this.spin = new BoundedVariable(0, 2*System.Math.PI, OutOfRangePolicy.ContinueCircular);
        }

        /// <summary>
        /// Copy constructor. The result is never frozen and has no Frozen subscribers, even when
        /// the source is frozen.
        /// </summary>
        public Plane([NotNull] Plane other) : this()
        {
            this.center = other.center;
            this.normal = other.normal;
            // Only the spin value is copied, so the copy keeps its own BoundedVariable with the
            // circular range set up by this().
            this.spin.Value = other.spin.Value;
        }

        /// <summary>
        /// Constructor witch center normal and spin.
        /// If normal Vector is vector Null an exception is thrown
        /// </summary>
        /// <param name="center">Center of the plane. Must contain Z (height)</param>
        /// <param name="normal">Normal vector of the plane. Must not be Vector3D.Null</param>
        /// <param name="spin">The orientation of the plane.</param>
        public Plane(Vector3D center, Vector3D normal, double spin) : this()
        {
            // A zero normal cannot be normalized, so it is rejected before anything is assigned.
            Ensure.AreNotEqual(normal, "normal", Vector3D.Null, "Vector3D.Null");
            this.center = center;
            // The normal is always stored normalized, so equality compares directions and not
            // lengths.
            this.normal = normal.Normalize();
            // Setting AsDouble goes through the circular policy, so any angle is wrapped into [0,
            // 2π).
            this.spin.AsDouble = spin;
        }

        /// <summary>
        /// Gets the plane's center
        /// </summary>
        public Vector3D Center
        {
            get { return this.center; }
            set
            {
                // Every setter checks the frozen flag first, so a frozen plane keeps its center,
                // normal and spin for good.
                if (this.IsFrozen)
                {
                    throw new ObjectFrozenException();
                }
                this.center = value;
            }
        }

        /// <summary>
        /// Gets the normal vector of the plane
        /// </summary>
        public Vector3D Normal
        {
            get { return this.normal; }
            set
            {
                if (this.IsFrozen)
                {
                    throw new ObjectFrozenException();
                }
                // The setter enforces the same non-zero rule as the constructor, so normal can
                // never hold Vector3D.Null.
                Ensure.AreNotEqual(value, "value", Vector3D.Null, "Vector3D.Null");
                this.normal = value.Normalize();
            }
        }

        /// <summary>
        /// Gets spin of the plane. Angle between vertical direction and X axis
        /// </summary>
        public double Spin
        {
            get { return this.spin.AsDouble; }
            set
            {
                if (this.IsFrozen)
                {
                    throw new ObjectFrozenException();
                }
                this.spin.AsDouble = value;
            }
        }

        #region IFreezable

        /// <summary>
        /// Freezes the instance
        /// </summary>
        public void Freeze()
        {
            // Freezing is one-way and idempotent. Frozen is raised only on the first call.
            if (!this.IsFrozen)
            {
                this.IsFrozen = true;
                
                // The handler is copied to a local so that a subscriber removed on another thread
                // cannot cause a null call between the check and the invoke.
                EventHandler handler = Frozen;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Checks whether the instance is frozen
        /// </summary>
        public bool IsFrozen { get; private set; }

        /// <summary>
        /// This event occurs after the instance is frozen
        /// </summary>
        public event EventHandler Frozen;
        #endregion

        #region ICloneable

        /// <summary>
        /// Clone returns an unfrozen copy through the copy constructor.
        /// </summary>
        public object Clone()
        {
            return new Plane(this);
        }
        #endregion


        #region Equals, GetHashCode, ==, !=

        public bool Equals(Plane other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            // Spin values are compared exactly as doubles. Because spin is wrapped, 0 and 2π
            // compare equal only when wrapping maps both to the same stored value.
            return this.center == other.center && this.normal == other.normal && this.spin.AsDouble == other.spin.AsDouble;
        }

        public static bool Equals([CanBeNull] Plane left, [CanBeNull] Plane right)
        {
            // Two null references are equal to each other. A null is never equal to a non-null
            // plane.
            return ReferenceEquals(left, right) || !ReferenceEquals(left, null) && left.Equals(right);
        }

        public override bool Equals(object obj)
        {
            return obj is Plane ? Equals((Plane)obj) : base.Equals(obj);
        }

        [SuppressMessage("ReSharper", "ImpureMethodCallOnReadonlyValueField")]
        public override int GetHashCode()
        {
            // The hash combines the same three values that Equals compares, so equal planes hash
            // alike. A plane used as a dictionary key must not be changed while it is stored;
            // freezing it guarantees this.
            return this.center.GetHashCode() ^ this.normal.GetHashCode() ^ this.spin.AsDouble.GetHashCode();
        }

        public static bool operator == ([CanBeNull] Plane left, [CanBeNull] Plane right)
        {
            return Equals(left, right);
        }

        public static bool operator != ([CanBeNull] Plane left, [CanBeNull] Plane right)
        {
            return !Equals(left, right);
        }
        #endregion
    }
}
