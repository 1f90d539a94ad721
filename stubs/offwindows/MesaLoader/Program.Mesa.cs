// Stand-in for the load of the Mesa software renderer (mesa/opengl32.dll through kernel32's LoadLibrary, which
// Mono lacks: the call throws EntryPointNotFoundException). Compiled into the main program only off Windows, where
// this class nested in Program is taken before Zennorio.View.PlatformBinding.Mesa: nothing is loaded, and the views
// render through the OpenGL stand-in as they do without "Software render only".
namespace Zennorio
{
    static partial class Program
    {
        static class Mesa
        {
            internal static void LoadDLL()
            {
            }
        }
    }
}
