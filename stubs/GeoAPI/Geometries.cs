// Stand-in for GeoAPI.Geometries (GeoAPI is not served on NuGet): a 2D coordinate and the geometry
// interface that the map code passes around.
using System;

namespace GeoAPI.Geometries
{
    [Serializable]
    public class Coordinate
    {
        public double X;
        public double Y;

        public Coordinate(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>The coordinate itself (read) or its values copied from another (write).</summary>
        public Coordinate CoordinateValue
        {
            get { return this; }
            set
            {
                X = value.X;
                Y = value.Y;
            }
        }

        /// <summary>Euclidean distance in the plane.</summary>
        public double Distance(Coordinate other)
        {
            double dx = X - other.X;
            double dy = Y - other.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0}, {1})", X, Y);
        }
    }

    public interface IGeometry
    {
        /// <summary>A representative point of the geometry (for a point: the point).</summary>
        Coordinate Coordinate { get; }
    }
}
