/*
 * Typed Data on top of the object-typed Data inherited from IEditor.
 */
namespace Zennorio
{
	public interface IDataEditor<TData> : IEditor
	{
		TData Data { get; set; }
	}
}
