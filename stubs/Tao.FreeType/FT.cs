// Stand-in for Tao.FreeType (the FreeType binding of the Tao Framework, not served on NuGet).
// The functions call the native FreeType of the system, Debian's libfreetype6, and the structs
// are laid out as native FreeType 2.x lays them out on 64-bit Linux (C long and pointers 8 bytes).
using System;
using System.Runtime.InteropServices;

namespace Tao.FreeType
{
    public static class FT
    {
        private const string FT_NATIVE_LIBRARY = "libfreetype.so.6";

        public const int FT_Err_Ok = 0x00;
        public const int FT_Err_Cannot_Open_Resource = 0x01;
        public const int FT_Err_Unknown_File_Format = 0x02;
        public const int FT_Err_Invalid_File_Format = 0x03;

        public const int FT_LOAD_DEFAULT = 0x0;

        [DllImport(FT_NATIVE_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        public static extern int FT_Init_FreeType(out IntPtr alibrary);

        [DllImport(FT_NATIVE_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        public static extern int FT_Done_FreeType(IntPtr library);

        [DllImport(FT_NATIVE_LIBRARY, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int FT_New_Face(IntPtr library, string filepathname, long face_index, out IntPtr aface);

        [DllImport(FT_NATIVE_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        public static extern int FT_Done_Face(IntPtr face);

        [DllImport(FT_NATIVE_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        public static extern int FT_Set_Pixel_Sizes(IntPtr face, uint pixel_width, uint pixel_height);

        [DllImport(FT_NATIVE_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint FT_Get_Char_Index(IntPtr face, ulong charcode);

        [DllImport(FT_NATIVE_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        public static extern int FT_Load_Glyph(IntPtr face, uint glyph_index, int load_flags);

        [DllImport(FT_NATIVE_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        public static extern int FT_Render_Glyph(ref FT_GlyphSlotRec slot, FT_Render_Mode render_mode);
    }
}
