/*
 * Wraps a named operating-system mutex for exclusion across processes: constructing an instance
 * opens or creates the mutex under the given name and waits up to the timeout to own it. Disposing
 * releases ownership only if it was gained, then closes the handle. The Global\ prefix on the
 * predefined names puts each mutex in the machine-wide namespace, so processes in different
 * sessions share it. The static factories pick one of these names.
 */
using System;
using System.Threading;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.ArborSonic3D.Utils;

namespace Zennorio.OldCommon
{
    /// <summary>
    /// Allows you to implement inter process synchronization!
    /// </summary>
    public class OSMutex : DisposableObject
    {
        public const string UpdaterID = @"Global\6fdf8ab3-1336-48f0-935b-c5f9cd2bd338";
        public const string ApplicationID = @"Global\d9ad41be-9828-428a-b229-8c4c4257d82c";
        public const string AppLogFileID = @"Global\5fb04c8b-1453-454f-8906-062e304e55a9";
        public const string UpdLogFileID = @"Global\a7081e83-ece3-4348-9018-cfab289f5b13";

        private Mutex mutex;
        private bool bRecievedSignal;

        public OSMutex(string sID, int iMillisecondsTimeout)
            : base()
        {
            Ensure.IsNotNullOrEmptyOrLengthy(sID, nameof(sID));

            // initiallyOwned is false: ownership comes only from the wait below, so
            // IsInCriticalSection reports whether that wait succeeded.
            this.mutex = new Mutex(false, sID);

            try
            {
                // A timeout of 0 tries once without blocking, and Timeout.Infinite (-1) waits
                // until the mutex is free; false means another holder kept it for the whole
                // timeout.
                bRecievedSignal = this.mutex.WaitOne(iMillisecondsTimeout, false);
            }
            catch (AbandonedMutexException)
            {
                // Ownership passes to this thread even when the previous owner did not release it.
                bRecievedSignal = true;
            }
        }

        public OSMutex(string sID, TimeSpan timeout)
            : base()
        {
            Ensure.IsNotNullOrEmptyOrLengthy(sID, nameof(sID));

            this.mutex = new Mutex(false, sID);

            try
            {
                bRecievedSignal = this.mutex.WaitOne(timeout, false);
            }
            catch (AbandonedMutexException)
            {
                // Ownership passes to this thread even when the previous owner did not release it.
                bRecievedSignal = true;
            }
        }

        /// <summary>
        /// A mutex belongs to the thread that acquired it, so disposal must happen on that thread
        /// for ReleaseMutex to succeed; the flag keeps a mutex that was never acquired from being
        /// released.
        /// </summary>
        protected override void Dispose(bool bIsDisposing)
        {
            if (!this.IsDisposed)
            {
                this.RaiseDisposing(bIsDisposing);

                if (bIsDisposing && (this.mutex != null))
                {
                    if (bRecievedSignal)
                    {
                        this.mutex.ReleaseMutex();
                    }

                    this.mutex.Close();
                    this.mutex = null;
                }
            }

            base.Dispose(bIsDisposing);
        }

        public bool IsInCriticalSection
        {
            // Throws once disposed, since the ownership flag no longer means anything after
            // release.
            get { Ensure.IsNotDisposed(this, "this"); return this.bRecievedSignal; }
        }

        /// <summary>
        /// Each factory pair differs only in timeout type; the caller owns the result and must
        /// dispose it, typically in a using block.
        /// </summary>
        public static OSMutex Updater(int iMillisecondsTimeout)
        {
            return new OSMutex(OSMutex.UpdaterID, iMillisecondsTimeout);
        }

        public static OSMutex Updater(TimeSpan timeout)
        {
            return new OSMutex(OSMutex.UpdaterID, timeout);
        }

        public static OSMutex Application(int iMillisecondsTimeout)
        {
            return new OSMutex(OSMutex.ApplicationID, iMillisecondsTimeout);
        }

        public static OSMutex Application(TimeSpan timeout)
        {
            return new OSMutex(OSMutex.ApplicationID, timeout);
        }

        public static OSMutex AppLogFile(int iMillisecondsTimeout)
        {
            return new OSMutex(OSMutex.AppLogFileID, iMillisecondsTimeout);
        }

        public static OSMutex AppLogFile(TimeSpan timeout)
        {
            return new OSMutex(OSMutex.AppLogFileID, timeout);
        }

        public static OSMutex UpdLogFile(int iMillisecondsTimeout)
        {
            return new OSMutex(OSMutex.UpdLogFileID, iMillisecondsTimeout);
        }

        public static OSMutex UpdLogFile(TimeSpan timeout)
        {
            return new OSMutex(OSMutex.UpdLogFileID, timeout);
        }
    }
}
