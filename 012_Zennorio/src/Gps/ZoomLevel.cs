/*
 * Lists map zoom presets; Default has value 0 and is therefore the default.
 */
namespace Zennorio.Gps
{
    public enum ZoomLevel
    {
        Default,
        Country,
        World
    }
}
