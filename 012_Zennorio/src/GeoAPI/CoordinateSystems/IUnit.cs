// ReSharper disable once CheckNamespace
namespace GeoAPI.CoordinateSystems
{
    /// <summary>
    /// A unit of measure of a coordinate-system axis.
    /// </summary>
    public interface IUnit : IInfo
    {
    }
}
