/*
 * Win32 interop declarations for creating DIB sections and memory device contexts and for
 * resolving shell folder paths, with the structures those calls need. The structs use C#'s default
 * sequential layout, so fields must stay in the declared order to match the native layout.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Zennorio.View.PlatformBinding
{
    internal class WinAPI
    {
        /// <summary>
        /// This is all bits set, compared against unsigned GDI results.
        /// </summary>
        public const uint GDI_ERROR = 0xFFFFFFFF;
        public const int Folder_Fonts = 0x14;

        // Import the dll that contain the CreateDIBSection function
        [DllImport("gdi32.dll", EntryPoint = "CreateDIBSection", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr CreateDIBSection(IntPtr hdc, [In] ref BitmapInfo pbmi, uint iUsage, out IntPtr ppvBits, IntPtr hSection, uint dwOffset);

        /// <summary>
        /// Every DC created here is meant to be released with DeleteDC.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "CreateCompatibleDC", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll", EntryPoint = "DeleteDC", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int DeleteDC(IntPtr hdc);

        /// <summary>
        /// This is private: callers use GetFolderPath, which supplies the buffer.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "SHGetFolderPath")]
        private static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, uint dwFlags, [Out] StringBuilder pszPath);

        /// <summary>
        /// This passes no owner window and no token, and writes into a 260-character buffer, the
        /// classic MAX_PATH. The returned string ends at the first null character the call writes.
        /// </summary>
        public static string GetFolderPath(int folder)
        {
            StringBuilder path = new StringBuilder(260);
            SHGetFolderPath(IntPtr.Zero, folder, IntPtr.Zero, 0, path);
            return path.ToString();
        }

        /// <summary>
        /// Native bitmap header layout. biSize is expected to hold the size of this struct.
        /// </summary>
        public struct BitampInfoHeader
        {
            public uint biSize;
            public int biWidth;
            public int biHeight;
            public ushort biPlanes;
            public ushort biBitCount;
            public uint biCompression;
            public uint biSizeImage;
            public int biXPelsPerMeter;
            public int biYPelsPerMeter;
            public uint biClrUsed;
            public uint biClrImportant;
        }

        public struct RGBQuad
        {
            public byte Read;
            public byte Green;
            public byte Blue;
            public byte Reserved;
        }

        /// <summary>
        /// bmiColors is marshaled inline as exactly one RGBQuad, following the header.
        /// </summary>
        public struct BitmapInfo
        {
            public BitampInfoHeader bmiHeader;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public RGBQuad[] bmiColors;
        }
    }

}
