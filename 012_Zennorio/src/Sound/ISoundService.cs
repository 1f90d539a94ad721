/*
 * Looks up sounds by key and queues them for asynchronous play.
 */
namespace Zennorio.Sound
{
    interface ISoundService
    {
        ISound this[string key] { get; }
        void QueueForAsyncPlay(ISound sound);
        void StopAndClearQueue();
    }
}
