/*
 * Typed data provider whose Value can be written as well as read.
 */
namespace Zennorio.DataFlow
{
	public interface IDataInput<T> : IDataProvider<T>, IDataInput
	{
		new T Value { get; set; }
	}
}
