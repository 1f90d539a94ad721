/*
 * Describes a disposable sound that loads and plays synchronously and can be stopped.
 */
using Zennorio.ArborSonic3D.Utils;

namespace Zennorio.Sound
{
    interface ISound : IDisposableObject
    {
        bool IsLoaded { get; }
        void LoadSync();
        void PlaySync();
        void Stop();
    }
}
