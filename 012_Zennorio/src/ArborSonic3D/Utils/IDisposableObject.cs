using System;

namespace Zennorio.ArborSonic3D.Utils
{
    public delegate void DisposingEventHandler(object sender, DisposingEventArgs e);

    /// <summary>
    /// An IDisposable that tells whether it has been disposed and raises Disposing just before.
    /// </summary>
    public interface IDisposableObject : IDisposable
    {
        bool IsDisposed
        {
            get;
        }

        event DisposingEventHandler Disposing;
    }
}
