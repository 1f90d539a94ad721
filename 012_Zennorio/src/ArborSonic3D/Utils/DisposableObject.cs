using Zennorio.ArborSonic3D.Utils.Info;
using System;

namespace Zennorio.ArborSonic3D.Utils
{
    /// <summary>
    /// IsDisposeCall is true for an explicit Dispose and false when disposal comes from the
    /// finalizer.
    /// </summary>
    public class DisposingEventArgs : EventArgs
    {
        public DisposingEventArgs(bool bIsDisposeCall)
            => IsDisposeCall = bIsDisposeCall;

        public bool IsDisposeCall
        {
            get;
            private set;
        }
    }

    /// <summary>
    ///     Represents an object that can be disposed of. In addition to the requirements of the
    ///     IDisposable interface, the <see cref="DisposableObject" /> class provides a way to raise
    ///     the <see cref="Disposing" /> event during disposal, and provides an IsDisposed member
    ///     for determining whether the object has already been disposed. This class is abstract.
    /// </summary>
    [PortedFromModified(LanguageNames.CPlusPlusCli, "Singular", "Struct_Disposable_Object.h")]
    public abstract class DisposableObject : IDisposableObject
    {
        private bool m_bIsDisposed;

        public bool IsDisposed
        {
            get => m_bIsDisposed;
        }

        public event DisposingEventHandler Disposing;

        /// <summary>
        /// The event fires at most once, since its handlers are cleared right after the call. This
        /// also lets subscribers be collected.
        /// </summary>
        protected void RaiseDisposing(bool bIsDisposeCall)
        {
            if (Disposing != null)
            {
                Disposing(this, new DisposingEventArgs(bIsDisposeCall));
                Disposing = null;
            }
        }

        /// <summary>
        /// During finalization, Disposing handlers run on the finalizer thread with IsDisposeCall
        /// false, and the objects they reference may already have been finalized.
        /// </summary>
        ~DisposableObject()
            => Dispose(false);

        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization stops the finalizer from running disposal a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Overrides should call the base method so that the event is raised and IsDisposed is set.
        /// The event fires before the flag is set, so handlers still see IsDisposed as false.
        /// </summary>
        protected virtual void Dispose(bool bIsDisposing)
        {
            if (!m_bIsDisposed)
            {
                RaiseDisposing(bIsDisposing);
                m_bIsDisposed = true;
            }
        }
    }
}
