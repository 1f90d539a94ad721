/*
 * Supplies fixed fallback settings (a PD of 1, a BT of 0 and the default sensor layout shape),
 * shared through the static DefaultValues instance.
 */
using Zennorio.F3DModel;

namespace Zennorio.Common
{
	public class Application
    {
		public double LastValidPD { get { return 1d; } }
		
		public double LastValidBT { get { return 0; } }

		public SensorLayoutShape LastSensorLayoutShape { get { return SensorLayout.DefaultSensorLayoutShape; } }

		public Application() { }

		public static readonly Application DefaultValues = new Application();
    }
}
