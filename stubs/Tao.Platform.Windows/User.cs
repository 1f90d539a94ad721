// Stand-in for Tao.Platform.Windows.User (the Windows user32 binding of the Tao Framework, not served
// on NuGet). There is no Windows display host here: a window's device context is a handle of its own.
using System;
using System.Threading;

namespace Tao.Platform.Windows
{
    public static class User
    {
        private static long lastHandle;

        internal static IntPtr NewHandle()
        {
            return new IntPtr(Interlocked.Increment(ref lastHandle));
        }

        public static IntPtr GetDC(IntPtr windowHandle)
        {
            return windowHandle == IntPtr.Zero ? IntPtr.Zero : NewHandle();
        }

        public static int ReleaseDC(IntPtr windowHandle, IntPtr deviceContext)
        {
            return deviceContext == IntPtr.Zero ? 0 : 1;
        }
    }
}
