/*
 * Holds fixed fallback values for PD, BT and the sensor layout shape, exposed through one shared
 * instance.
 */
namespace Zennorio.Common
{
	using F3DModel;
	using Mechanical.Conditions;
	using Mechanical.Core;

	internal class Application{
		public double LastValidPD => 1.0;
		public double LastValidBT => 0.0;

		public SensorLayoutShape LastSensorLayoutShape => SensorLayout.DefaultSensorLayoutShape;
		
		public static readonly Application DefaultValues = new Application();
	}
}
