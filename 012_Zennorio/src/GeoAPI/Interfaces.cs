using System;
using System.Collections.Generic;
using GeoAPI.CoordinateSystems.Transformations;

// ReSharper disable once CheckNamespace
namespace GeoAPI
{
    /// <summary>
    /// Obsolete with error set to true, so any use fails to compile rather than only warning.
    /// </summary>
    [Obsolete("Not used", true)]
    delegate TCoordinateSystem GetCoordinateSystemDelegate<TCoordinateSystem>(string init);

    /// <summary>
    /// Keyed by srid, and enumeration yields pairs of srid and coordinate system.
    /// </summary>
    interface ICoordinateSystemRepository : IEnumerable<KeyValuePair<int, CoordinateSystems.ICoordinateSystem>>, System.Collections.IEnumerable
    {
        int Count { get; }
        /// <summary>
        /// Lets a caller check before adding, removing or clearing whether the repository accepts
        /// changes.
        /// </summary>
        bool IsReadOnly { get; }
        void AddCoordinateSystem(int srid, CoordinateSystems.ICoordinateSystem coordinateSystem);
        void Clear();
        /// <summary>
        /// Success comes back as a bool, so removing an absent srid can be reported without
        /// throwing.
        /// </summary>
        bool RemoveCoordinateSystem(int srid);
    }

    interface ICoordinateSystemServices
    {
        CoordinateSystems.ICoordinateSystem GetCoordinateSystem(int srid);
        /// <summary>
        /// A system can be looked up by srid or by an authority name and numeric code.
        /// </summary>
        CoordinateSystems.ICoordinateSystem GetCoordinateSystem(string authority, long code);
        /// <summary>
        /// int? lets GetSRID return null for an authority and code pair that has no srid.
        /// </summary>
        int? GetSRID(string authority, long authorityCode);
        /// <summary>
        /// Transformations can be built from srids or from coordinate system objects; both
        /// overloads take source first, then target.
        /// </summary>
        ICoordinateTransformation CreateTransformation(int sourceSrid, int targetSrid);
        ICoordinateTransformation CreateTransformation(CoordinateSystems.ICoordinateSystem source, CoordinateSystems.ICoordinateSystem target);
    }

    namespace CoordinateSystems
    {
        /// <summary>
        /// Stored as short with explicit numbers, so reordering the members does not change their
        /// values.
        /// </summary>
        public enum AxisOrientationEnum : short
        {
            /// <summary>
            /// The axis has an orientation other than the other ones. 
            /// </summary>
            Other = 0,

            /// <summary>
            /// The axis orientation is North. This is also known as 'upward'.
            /// </summary>
            North = 1,

            /// <summary>
            /// The axis orientation is South. This is also known as 'downward'.
            /// </summary>
            South = 2,

            /// <summary>
            /// The axis orientation is East. This is also known as 'right'.
            /// </summary>
            East = 3,

            /// <summary>
            /// The axis orientation is West. This is also known as 'left'.
            /// </summary>
            West = 4,

            /// <summary>
            /// The axis orientation is Up. This is a vertical orientation.
            /// </summary>
            /// <remarks>
            /// This value wasn't part of the Simple Feature specification, they
            /// can only occur in three-dimensional CoordinateSystems. Contrary to
            /// 'North' and 'East', 'Up' does not have any default meaning for
            /// horizontal distances. An axis using this orientation can not occurs in a
            /// two-dimensional CoordinateSystem.
            /// </remarks>
            Up = 5,

            /// <summary>
            /// The axis orientation is Down. This is a vertical orientation.
            /// </summary>
            /// <remarks>
            /// This value wasn't part of the Simple Feature specification, they
            /// can only occur in three-dimensional CoordinateSystems. Contrary to
            /// 'North' and 'East', 'Down' does not have any default meaning for
            /// horizontal distances. An axis using this orientation can not occurs in a
            /// two-dimensional CoordinateSystem.
            /// </remarks>
            Down = 6
        }

        public interface ICoordinateSystem : IInfo
        {
            /// <summary>
            /// Dimension counts the axes, and GetAxis and GetUnits are queried per axis index.
            /// </summary>
            int Dimension { get; }
            AxisInfo GetAxis(int dimension);
            IUnit GetUnits(int dimension);
            double[] DefaultEnvelope { get; }
        }

        interface ICompoundCoordinateSystem : ICoordinateSystem, IInfo
        {
            /// <summary>
            /// Both parts are themselves ICoordinateSystem, so either may be compound again.
            /// </summary>
            ICoordinateSystem HeadCS { get; }
            ICoordinateSystem TailCS { get; }
        }

        interface IAngularUnit : IUnit, IInfo
        {
            /// <summary>
            /// Multiplying a value in this unit by RadiansPerUnit gives radians. For degrees it is
            /// π/180 ≈ 0.01745, so 90 × 0.01745 ≈ 1.5708. The property is settable, so changing it
            /// alters every later conversion.
            /// </summary>
            double RadiansPerUnit { get; set; }
        }
    }

}
