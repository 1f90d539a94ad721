/*
 * Anything whose ongoing work can be stopped through a single Cancel call.
 */
namespace Zennorio
{
	public interface ICancellable
	{
		void Cancel();
	}
}
