// Stand-in for the Mechanical library (not served): Mechanical.Core.IDisposableObject.
using System;

namespace Mechanical.Core
{
    /// <summary>
    /// An <see cref="IDisposable"/> that tells whether it has been disposed.
    /// </summary>
    public interface IDisposableObject : IDisposable
    {
        bool IsDisposed { get; }
    }
}
