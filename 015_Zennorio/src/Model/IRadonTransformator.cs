/*
 * Gives a travel time for the ray described by ray_d and ray_phi.
 */
namespace Zennorio.Model
{
	public interface IRadonTransformator
	{
		double GetTravelTime(double ray_d, double ray_phi);
	}
}
