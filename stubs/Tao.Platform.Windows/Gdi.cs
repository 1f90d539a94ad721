// Stand-in for Tao.Platform.Windows.Gdi (the Windows GDI binding of the Tao Framework, not served on
// NuGet). There is no Windows display host here: every device context accepts pixel format 1.
using System;
using System.Runtime.InteropServices;

namespace Tao.Platform.Windows
{
    public static class Gdi
    {
        public const int PFD_DOUBLEBUFFER = 0x00000001;
        public const int PFD_DRAW_TO_WINDOW = 0x00000004;
        public const int PFD_SUPPORT_OPENGL = 0x00000020;
        public const int PFD_TYPE_RGBA = 0;
        public const int PFD_MAIN_PLANE = 0;

        /// <summary>
        /// Laid out as the Win32 PIXELFORMATDESCRIPTOR (40 bytes), since callers marshal it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PIXELFORMATDESCRIPTOR
        {
            public short nSize;
            public short nVersion;
            public int dwFlags;
            public byte iPixelType;
            public byte cColorBits;
            public byte cRedBits;
            public byte cRedShift;
            public byte cGreenBits;
            public byte cGreenShift;
            public byte cBlueBits;
            public byte cBlueShift;
            public byte cAlphaBits;
            public byte cAlphaShift;
            public byte cAccumBits;
            public byte cAccumRedBits;
            public byte cAccumGreenBits;
            public byte cAccumBlueBits;
            public byte cAccumAlphaBits;
            public byte cDepthBits;
            public byte cStencilBits;
            public byte cAuxBuffers;
            public byte iLayerType;
            public byte bReserved;
            public int dwLayerMask;
            public int dwVisibleMask;
            public int dwDamageMask;
        }

        public static int ChoosePixelFormat(IntPtr deviceContext, ref PIXELFORMATDESCRIPTOR pixelFormatDescriptor)
        {
            return deviceContext == IntPtr.Zero ? 0 : 1;
        }

        public static bool SetPixelFormat(IntPtr deviceContext, int pixelFormat, ref PIXELFORMATDESCRIPTOR pixelFormatDescriptor)
        {
            return deviceContext != IntPtr.Zero && pixelFormat == 1;
        }
    }
}
