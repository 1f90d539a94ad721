/*
 * Loadable, disposable sound that plays or stops synchronously; the service looks sounds up by key
 * and queues them for async playback.
 */
using Zennorio.ArborSonic3D.Utils;

namespace Zennorio.Sound
{
	public interface ISound : IDisposableObject
	{
		bool IsLoaded { get; }
		void LoadSync();
		void PlaySync();
		void Stop();
	}

	public interface ISoundService
	{
		ISound this[string key] { get; }
		void QueueForAsyncPlay(ISound sound);
		void StopAndClearQueue();
	}
}
