/*
 * Unit-magnitude group for dimensionless values: both conversions return their input unchanged,
 * whatever measurement system is passed.
 */
namespace Zennorio.Model.Units
{
    struct ScalarGroup : IUnitMagnitudeGroup
    {
        public static readonly ScalarGroup Default = new ScalarGroup();
        public double ConvertToUnit(MeasurementSystem system, double dSI)
        {
            return dSI;
        }

        public double ConvertToSI(MeasurementSystem system, double dUnit)
        {
            return dUnit;
        }
    }
}
