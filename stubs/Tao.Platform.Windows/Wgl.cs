// Stand-in for Tao.Platform.Windows.Wgl (the WGL context binding of the Tao Framework, not served on
// NuGet). The contexts it hands out belong to the Tao.OpenGl stand-in, which draws nothing, so
// swapping buffers shows nothing.
using System;

namespace Tao.Platform.Windows
{
    public static class Wgl
    {
        public static IntPtr wglCreateContext(IntPtr deviceContext)
        {
            return deviceContext == IntPtr.Zero ? IntPtr.Zero : User.NewHandle();
        }

        public static bool wglDeleteContext(IntPtr renderingContext)
        {
            return renderingContext != IntPtr.Zero;
        }

        public static bool wglMakeCurrent(IntPtr deviceContext, IntPtr renderingContext)
        {
            return true;
        }

        public static bool wglSwapBuffers(IntPtr deviceContext)
        {
            return deviceContext != IntPtr.Zero;
        }
    }
}
