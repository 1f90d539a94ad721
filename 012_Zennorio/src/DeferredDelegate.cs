using System;
using System.Threading;

namespace Zennorio
{
    /// <summary>
    /// Represents an action that is delayed at least for a given amount of time upon DelayedInvoke call.
    /// </summary>
    internal class DeferredDelegate : IDisposable
    {
        /// <summary>
        /// Also serves as the lock object for all state changes, since it is readonly and never
        /// null.
        /// </summary>
        private readonly Action action;
        private readonly TimeSpan delayTime;
        private bool isDisposed;
        private CancellationTokenSource cts;
        private bool isDelayingCall;

        /// <summary>
        /// Create a new instance of <see cref="DeferredDelegate"/>.
        /// </summary>
        /// <param name="callback">The callback to execute.</param>
        /// <param name="delay">The delay before invoking. There is no guarantee of elapsing exactly <paramref name="delay"/> time since the DelayedInvoke call.</param>
        public DeferredDelegate(Action callback, TimeSpan delay)
        {
            if (delay < TimeSpan.Zero)
                throw new ArgumentOutOfRangeException(nameof(delay));

            action = callback ?? throw new ArgumentNullException(nameof(callback));

            delayTime = delay;

            // A CancellationTokenSource is single-use, so a fresh one is made per delayed call;
            // cancelling it after the delay fires the registered callback.
            this.CreateNewCTS();
        }

        private void ReleaseCTS()
        {
            if (cts != null)
            {
                cts.Dispose();
                cts = null;
            }
        }

        private void CreateNewCTS()
        {
            cts = new CancellationTokenSource();
            cts.Token.Register(InvokeCallback);
        }

        private void InvokeCallback()
        {
            // The state is reset under the lock but the callback runs outside it, so a
            // DelayedInvoke made from inside the callback does not deadlock and schedules a new
            // call.
            lock (action)
            {
                if (isDisposed || cts == null || !cts.IsCancellationRequested)
                    return;

                ReleaseCTS();
                isDelayingCall = false;
            }

            action();
        }

        /// <summary>
        /// Dispose the object. Cancels any pending callback.
        /// </summary>
        public void Dispose()
        {
            lock (action)
            {
                isDisposed = true;
                ReleaseCTS();
            }
        }

        /// <summary>
        /// Invoke the callback after at least as much time as given in the constructor as the 'delay' time.
        /// </summary>
        public void DelayedInvoke()
        {
            lock (action)
            {
                if (this.isDisposed)
                    throw new ObjectDisposedException(null);

                // After a callback or Cancel the source has been released, so a new one is needed
                // here.
                if (cts == null)
                    CreateNewCTS();

                // Repeated calls while a call is pending do not push the deadline back; the first
                // call's delay decides when it fires.
                if (!isDelayingCall)
                {
                    isDelayingCall = true;
                    cts.CancelAfter(delayTime);
                }
            }
        }

        /// <summary>
        /// Cancel the pending delayed callback (if there is a pending one).
        /// </summary>
        public void Cancel()
        {
            lock (action)
            {
                if (this.isDisposed)
                    throw new ObjectDisposedException(null);

                // Disposing the source without cancelling it drops its registration, so the
                // pending callback never runs.
                ReleaseCTS();
                isDelayingCall = false;
            }
        }
    }
}
