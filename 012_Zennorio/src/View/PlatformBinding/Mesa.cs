/*
 * Loads the opengl32.dll found in a "mesa" folder beside this assembly into the current process.
 */
namespace Zennorio.View.PlatformBinding
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.InteropServices;

    internal static class Mesa
    {
        #region Methods

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = false)]
#pragma warning disable CA1401 // P/Invokes should not be visible
        private static extern IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPStr)]string libname);
#pragma warning restore CA1401 // P/Invokes should not be visible

        public static void LoadDLL()
        {
            string location = Path.GetDirectoryName(typeof(Mesa).Assembly.Location);
            // The full path makes Windows load this exact file rather than searching its usual
            // locations. The returned handle is never freed, so the library stays loaded for the
            // life of the process.
            string fullPath = Path.Combine(location, "mesa", "opengl32.dll");

            if (LoadLibrary(fullPath) == IntPtr.Zero)
            {
                // SetLastError = true on the import keeps the failure code readable through
                // Marshal.GetLastWin32Error.
                throw new Exception(
                    @"Failed to load .DLL: """ + fullPath + @"""!",
                    new Win32Exception(Marshal.GetLastWin32Error()));
            }
        }
        #endregion
    }
}
