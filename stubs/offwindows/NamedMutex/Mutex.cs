// Stand-in for the Windows named mutex (a kernel object that every process on the machine sees under its name),
// which Mono lacks: its named mutexes are seen only inside one process. Compiled into the main program only off
// Windows, where this class in OSMutex's own namespace is taken before System.Threading.Mutex. The name is a lock
// file in the temporary folder, held with flock(2): the lock is shared by all processes and ends with its holder.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Zennorio.OldCommon
{
	sealed class Mutex
	{
		const int O_RDWR = 2, O_CREAT = 0x40, LOCK_EX = 2, LOCK_NB = 4, LOCK_UN = 8;

		[DllImport("libc", SetLastError = true)]
		static extern int open(string pathname, int flags, int mode);

		[DllImport("libc", SetLastError = true)]
		static extern int flock(int fd, int operation);

		[DllImport("libc")]
		static extern int close(int fd);

		int fd;

		public Mutex(bool initiallyOwned, string name)
		{
			string path = Path.Combine(Path.GetTempPath(), name.Replace('\\', '_') + ".lock");
			fd = open(path, O_RDWR | O_CREAT, Convert.ToInt32("666", 8));
			if (fd < 0)
				throw new IOException("Cannot open the lock file " + path + " (errno " + Marshal.GetLastWin32Error() + ").");
			if (initiallyOwned)
				WaitOne(Timeout.Infinite, false);
		}

		public bool WaitOne(int millisecondsTimeout, bool exitContext)
		{
			var watch = Stopwatch.StartNew();
			while (flock(fd, LOCK_EX | LOCK_NB) != 0) {
				if (millisecondsTimeout != Timeout.Infinite && watch.ElapsedMilliseconds >= millisecondsTimeout)
					return false;
				Thread.Sleep(50);
			}
			return true;
		}

		public bool WaitOne(TimeSpan timeout, bool exitContext)
		{
			return WaitOne((int)timeout.TotalMilliseconds, exitContext);
		}

		public void ReleaseMutex()
		{
			flock(fd, LOCK_UN);
		}

		public void Close()
		{
			if (fd >= 0)
				close(fd);
			fd = -1;
		}
	}
}
