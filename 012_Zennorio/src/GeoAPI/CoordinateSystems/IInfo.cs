// ReSharper disable once CheckNamespace
namespace GeoAPI.CoordinateSystems
{
    /// <summary>
    /// Common base of the coordinate-system objects (systems and units).
    /// </summary>
    public interface IInfo
    {
    }
}
