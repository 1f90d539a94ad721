/*
 * Declares providers of per-layer momentum and of Radon travel times, plus legacy crown shapes and
 * outer position schemes.
 */
namespace Zennorio.Model
{
    public interface IMomentumProvider
    {
        double GetMomentumForLayer(double layer_height, int resolution);
    }

    internal interface IRadonTransformator
    {
        double GetTravelTime(double ray_d, double ray_phi);
    }

    /// <summary>
    /// Unknown has value 0, so an unset legacy shape reads as unknown.
    /// </summary>
    internal enum LegacyCrownShape
    {
        Unknown,
        Ellipse,
        Triangle,
        Rectangle,
        DrawnAround
    }

    public enum OuterExtPositionScheme
    {
        Irregular,
        Ellipse,
        Circle,
        Rectangle,
        Irregular3
    }
}
