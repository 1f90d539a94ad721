/*
 * Choice of unit system: metric or American.
 */
namespace Zennorio.Model.Units
{
	public enum MeasurementSystem
	{
		Metric,
		American
	}
}
