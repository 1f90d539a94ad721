/*
 * Converts a magnitude between SI values and a measurement system's unit.
 */
namespace Zennorio.Model.Units
{
	public interface IUnitMagnitudeGroup
	{
		double ConvertToUnit(MeasurementSystem system, double dSI);
		double ConvertToSI(MeasurementSystem system, double dUnit);
	}
}
