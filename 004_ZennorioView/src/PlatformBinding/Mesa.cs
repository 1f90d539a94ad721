using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace Zennorio.View.PlatformBinding
{
    /// <summary>
    /// Mesa OpenGL DLL rendering tool. Put these DLLs besides the .exe and call this before initializing your stuff
    /// </summary>
    public static class Mesa
    {

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPStr)] string libname);


        /// <summary>
        /// Loads Mesa OpenGL .DLLs (mesa/{x86, x64}/opengl32.dll) across P/Invoke
        /// </summary>
        /// <exception cref="Exception">Throws if Mesa .DLL could not be loaded.</exception>
        public static void LoadDLL()
        {
            // The DLL is looked up next to this assembly, under a folder that matches the process
            // bitness. A 64-bit process cannot load an x86 DLL.
            string assembly_location_dir = Path.GetDirectoryName(typeof(Mesa).Assembly.Location);
            string path = Path.Combine(assembly_location_dir, "mesa", Environment.Is64BitProcess ? "x64" : "x86", "opengl32.dll");
            // LoadLibrary has to run before anything binds opengl32.dll. Otherwise the system DLL
            // is already loaded and is the one used.
            IntPtr handle = LoadLibrary(path);

            if (handle == IntPtr.Zero)
            {
                throw new Exception("Failed to load .DLL: \"" + path + "\"!", new Win32Exception(Marshal.GetLastWin32Error()));
            }
        }
    }
}
