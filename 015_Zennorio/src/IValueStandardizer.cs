/*
 * Maps one double to its standardized form through Standardize.
 */
namespace Zennorio
{
	public interface IValueStandardizer
	{
		double Standardize(double value);
	}
}
