/*
 * Wraps a named system mutex so that separate processes can take turns at a critical section, with
 * one object per attempt. Each constructor opens or creates the mutex without requesting initial
 * ownership, then waits up to the given timeout and keeps the outcome, which IsInCriticalSection
 * exposes. Dispose releases the mutex only when it was acquired, then closes the handle. The
 * static factories pair one of the fixed identifiers with either timeout form. The Global\ prefix
 * makes a name shared across sessions on Windows.
 */
namespace Zennorio.OldCommon {
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Threading;
	using Zennorio.ArborSonic3D.Utils;
	using Zennorio.ArborSonic3D.Utils.Validation;


	class OSMutex : DisposableObject {
		public const string UpdaterID = @"Global\6fdf8ab3-1336-48f0-935b-c5f9cd2bd338";
		public const string ApplicationID = @"Global\d9ad41be-9828-428a-b229-8c4c4257d82c";
		public const string AppLogFileID = @"Global\5fb04c8b-1453-454f-8906-062e304e55a9";
		public const string UpdLogFileID = @"Global\a7081e83-ece3-4348-9018-cfab289f5b13";

		public OSMutex(string sID, int iMillisecondsTimeout) {
			Ensure.IsNotNullOrEmptyOrLengthy(sID, nameof(sID));
			mutex = new Mutex(false, sID);
			try {
				// WaitOne returns false on timeout, leaving this object outside the critical
				// section; a timeout of 0 only tests the mutex and returns at once.
				bRecievedSignal = mutex.WaitOne(iMillisecondsTimeout, false);
			} catch (AbandonedMutexException) {
				// Ownership passes to this thread even when the previous owner did not release it.
				bRecievedSignal = true;
			}
		}

		public OSMutex(string sID, TimeSpan timeout) {
			Ensure.IsNotNullOrEmptyOrLengthy(sID, nameof(sID));
			mutex = new Mutex(false, sID);
			try {
				bRecievedSignal = mutex.WaitOne(timeout, false);
			} catch (AbandonedMutexException) {
				// Ownership passes to this thread even when the previous owner did not release it.
				bRecievedSignal = true;
			}
		}

		protected override void Dispose(bool bIsDisposing) {
			if (!IsDisposed) {
				RaiseDisposing(bIsDisposing);
				if (bIsDisposing && mutex is not null) {
					// Releasing a mutex that this thread does not own throws, so the release
					// depends on the wait having succeeded.
					if (bRecievedSignal) {
						mutex.ReleaseMutex();
					}
					mutex.Close();
					// Clearing the field makes a later dispose skip this block.
					mutex = null;
				}
			}

			base.Dispose(bIsDisposing);
		}

		public bool IsInCriticalSection {
			get {
				Ensure.IsNotDisposed(this, nameof(OSMutex));
				return bRecievedSignal;
			}
		}

		[return: NotNull]
		public static OSMutex Updater(int iMillisecondsTimeout) {
			return new OSMutex(UpdaterID, iMillisecondsTimeout);
		}

		[return: NotNull]
		public static OSMutex Updater(TimeSpan timeout) {
			return new OSMutex(UpdaterID, timeout);
		}

		[return: NotNull]
		public static OSMutex Application(int iMillisecondsTimeout) {
			return new OSMutex(ApplicationID, iMillisecondsTimeout);
		}

		[return: NotNull]
		public static OSMutex Application(TimeSpan timeout) {
			return new OSMutex(ApplicationID, timeout);
		}

		[return: NotNull]
		public static OSMutex AppLogFile(int iMillisecondsTimeout) {
			return new OSMutex(AppLogFileID, iMillisecondsTimeout);
		}

		[return: NotNull]
		public static OSMutex AppLogFile(TimeSpan timeout) {
			return new OSMutex(AppLogFileID, timeout);
		}

		[return: NotNull]
		public static OSMutex UpdLogFile(int iMillisecondsTimeout) {
			return new OSMutex(UpdLogFileID, iMillisecondsTimeout);
		}

		[return: NotNull]
		public static OSMutex UpdLogFile(TimeSpan timeout) {
			return new OSMutex(UpdLogFileID, timeout);
		}

		#region Fields
		Mutex? mutex;
		bool bRecievedSignal = false;
		#endregion
	}
}
