// Stand-in for the structs and enums of Tao.FreeType (not served on NuGet), laid out as native
// FreeType 2.x on 64-bit Linux: FT_Long/FT_Pos/FT_Fixed are C long (8 bytes), FT_Int/FT_UInt 4.
using System;
using System.Runtime.InteropServices;

namespace Tao.FreeType
{
    public enum FT_Glyph_Format
    {
        FT_GLYPH_FORMAT_NONE = 0
    }

    public enum FT_Render_Mode
    {
        FT_RENDER_MODE_MONO = 2
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FT_Generic
    {
        public IntPtr data;
        public IntPtr finalizer;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FT_BBox
    {
        public long xMin, yMin;
        public long xMax, yMax;
    }

    /// <summary>
    /// Native FT_Vector holds two FT_Pos (8 bytes each); the callers read them as int, so each
    /// field is the low (little-endian) half of its FT_Pos.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 16)]
    public struct FT_Vector
    {
        [FieldOffset(0)] public int x;
        [FieldOffset(8)] public int y;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FT_Glyph_Metrics
    {
        public long width;
        public long height;
        public long horiBearingX;
        public long horiBearingY;
        public long horiAdvance;
        public long vertBearingX;
        public long vertBearingY;
        public long vertAdvance;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FT_Bitmap
    {
        public int rows;
        public int width;
        public int pitch;
        public IntPtr buffer;
        public ushort num_grays;
        public byte pixel_mode;
        public byte palette_mode;
        public IntPtr palette;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FT_Outline
    {
        public short n_contours;
        public short n_points;
        public IntPtr points;
        public IntPtr tags;
        public IntPtr contours;
        public int flags;
    }

    /// <summary>
    /// The public part of native FT_FaceRec up to glyph; it is only read (PtrToStructure).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FT_FaceRec
    {
        public long num_faces;
        public long face_index;
        public long face_flags;
        public long style_flags;
        public long num_glyphs;
        public IntPtr family_name;
        public IntPtr style_name;
        public int num_fixed_sizes;
        public IntPtr available_sizes;
        public int num_charmaps;
        public IntPtr charmaps;
        public FT_Generic generic;
        public FT_BBox bbox;
        public ushort units_per_EM;
        public short ascender;
        public short descender;
        public short height;
        public short max_advance_width;
        public short max_advance_height;
        public short underline_position;
        public short underline_thickness;
        public IntPtr glyph;
    }

    /// <summary>
    /// The whole native FT_GlyphSlotRec, private fields included: FT_Render_Glyph receives it by
    /// reference and FreeType reads its internal pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FT_GlyphSlotRec
    {
        public IntPtr library;
        public IntPtr face;
        public IntPtr next;
        public uint glyph_index;
        public FT_Generic generic;
        public FT_Glyph_Metrics metrics;
        public long linearHoriAdvance;
        public long linearVertAdvance;
        public FT_Vector advance;
        public FT_Glyph_Format format;
        public FT_Bitmap bitmap;
        public int bitmap_left;
        public int bitmap_top;
        public FT_Outline outline;
        public uint num_subglyphs;
        public IntPtr subglyphs;
        public IntPtr control_data;
        public long control_len;
        public long lsb_delta;
        public long rsb_delta;
        public IntPtr other;
        public IntPtr @internal;
    }
}
