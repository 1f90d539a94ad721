// Stand-in for user32's SetForegroundWindow, which Mono lacks (the call throws EntryPointNotFoundException).
// Compiled into the main program only off Windows, where this class nested in Program is taken before
// Zennorio.Gui.Win32: no window is brought forward from here (Mono gives no other process's window handle);
// the first copy activates its own window when the forwarded file arrives.
using System;

namespace Zennorio
{
    static partial class Program
    {
        static class Win32
        {
            internal static bool SetForegroundWindow(IntPtr hWnd) => false;
        }
    }
}
