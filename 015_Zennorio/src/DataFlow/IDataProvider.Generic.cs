/*
 * Typed provider; content code calls RaiseChanged after subscribing to force an initial update.
 */
namespace Zennorio.DataFlow
{
	public interface IDataProvider<T> : IDataProvider
	{
		new T Value { get; }

		void RaiseChanged();
	}
}
