/*
 * Windows shcore.dll import that Program.Main uses to set DPI awareness.
 */
using System.Runtime.InteropServices;

namespace Zennorio
{
    internal class SetProcessDpiAwarenessPInvoke
    {
        [DllImport("shcore.dll")]
        public static extern int SetProcessDpiAwareness(int PROCESS_DPI_AWARENESS);
    }
}
