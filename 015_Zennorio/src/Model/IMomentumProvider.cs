/*
 * Gives a momentum value for a layer height at a given resolution.
 */
namespace Zennorio.Model
{
	public interface IMomentumProvider
	{
		double GetMomentumForLayer(double layer_height, int resolution);
	}
}
