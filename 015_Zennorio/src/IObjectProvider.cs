/*
 * Source of reference-type objects, fetched through one parameterless Get call.
 */
namespace Zennorio
{
	public interface IObjectProvider<T> where T : class
	{
		T Get();
	}
}
