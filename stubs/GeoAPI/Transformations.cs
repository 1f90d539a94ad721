// Stand-in for GeoAPI.CoordinateSystems.Transformations (GeoAPI is not served on NuGet): a
// transformation between coordinate systems and the math transform that moves coordinates.
using GeoAPI.Geometries;

namespace GeoAPI.CoordinateSystems.Transformations
{
    public interface IMathTransform
    {
        Coordinate Transform(Coordinate point);
        IMathTransform Inverse();
    }

    public interface ICoordinateTransformation
    {
        IMathTransform MathTransform { get; }
    }
}
