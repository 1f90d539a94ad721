/*
 * Uses FreeType to rasterize every character of a font specification into a monochrome bitmap,
 * once, in the constructor. Text is then drawn or measured from that cache. The constructor opens
 * the face, sets the pixel height, renders each requested character, and stores its bitmap, origin
 * offsets and whole-pixel advance; it then frees the face, so no FreeType object outlives
 * construction. Drawing starts at the current OpenGL raster position, or first sets it from a 3D
 * point. Characters missing from the cache are drawn and measured as '_'.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Rectangle = System.Drawing.Rectangle;
using System.IO;
using Zennorio.Model.Math;
using Tao.FreeType;
using Tao.OpenGl;

namespace Zennorio.View.PlatformBinding
{
    internal class MonoBitmapFont : IRasterFont
    {
        /// <summary>
        /// One cached glyph: its bitmap, the offset from the pen position to the bitmap's
        /// lower-left corner, the pen advance in whole pixels, and the bitmap height.
        /// </summary>
        private struct CharData
        {
            public char Code;
            public MonoBitmap Bitmap;
            public int OrigoX;
            public int OrigoY;
            public int IncX;
            public int IncY;
            public int Height;
        }

        /// <summary>
        /// The key set is exactly Specification.CharacterSet. The '_' fallback therefore needs '_'
        /// in that set, or the lookup throws KeyNotFoundException.
        /// </summary>
        private IDictionary<char, CharData> chars;

        public MonoBitmapFont(IntPtr ft_lib, string font_file, FontSpecification spec)
        {
            FT_FaceRec r;
            FT_GlyphSlotRec g;
            IntPtr f;
            int err;

            if (spec == null)
            {
                throw new ArgumentNullException("Specification must not be null.");
            }
            if (spec.CharacterSet.Count == 0)
            {
                throw new ArgumentException("CharacterSet is empty.");
            }

            Specification = spec;
            // This is sized for the whole character set, because every character is added before
            // the constructor returns.
            chars = new Dictionary<char, CharData>(Specification.CharacterSet.Count);

            // The switch lists the default case before FT_Err_Ok, which C# permits. Every error
            // code throws a FileLoadException, with a specific message for three known codes. Only
            // success goes on to load glyphs.
            err = FT.FT_New_Face(ft_lib, font_file, 0, out f);
            switch (err)
            {
                case FT.FT_Err_Cannot_Open_Resource: throw new FileLoadException(string.Format("FT_New_Face() failed. Can not load resource from :{0}", font_file));
                case FT.FT_Err_Unknown_File_Format: throw new FileLoadException(string.Format("FT_New_Face() failed. Unknown file format :{0}", font_file));
                case FT.FT_Err_Invalid_File_Format: throw new FileLoadException(string.Format("FT_New_Face() failed. Invalid file format :{0}", font_file));
                default: throw new FileLoadException(string.Format("FT_New_Face() failed (code: {0}). Font file: {1}", err, font_file));
                case FT.FT_Err_Ok:
                    {
                        try
                        {
                            // This copies the face record so its glyph slot pointer can be read.
                            // The slot is reused for every character, so it is read again after
                            // each load.
                            r = (FT_FaceRec)System.Runtime.InteropServices.Marshal.PtrToStructure(f, typeof(FT_FaceRec));

                            // A width of 0 asks FreeType to derive the width from the requested
                            // pixel height.
                            err = FT.FT_Set_Pixel_Sizes(f, 0, (uint)spec.Height);
                            if (err != FT.FT_Err_Ok)
                            {
                                throw new ApplicationException(string.Format("FT_Set_Pixel_Sizes() failed (code: {0}).", err));
                            }

                            foreach (char c in Specification.CharacterSet)
                            {
                                // The UTF-16 code unit is used directly as the character code for
                                // the lookup.
                                var glyph_index = FT.FT_Get_Char_Index(f, System.Convert.ToUInt32(c));
                                err = FT.FT_Load_Glyph(f, glyph_index, FT.FT_LOAD_DEFAULT);
                                if (err != FT.FT_Err_Ok)
                                {
                                    throw new ApplicationException(string.Format("FT_Load_Glyph() failed (code: {0}).", err));
                                }

                                g = (FT_GlyphSlotRec)System.Runtime.InteropServices.Marshal.PtrToStructure(r.glyph, typeof(FT_GlyphSlotRec));

                                MonoBitmap bitmap;
                                // Glyphs with no outline and rendered glyphs with an empty bitmap,
                                // such as a space, get a 1×1 placeholder. They still keep their
                                // advance, so they take up room in the text.
                                if (g.format == FT_Glyph_Format.FT_GLYPH_FORMAT_NONE)
                                {
                                    bitmap = new MonoBitmap(1, 1, true);
                                }
                                else
                                {
                                    err = FT.FT_Render_Glyph(ref g, FT_Render_Mode.FT_RENDER_MODE_MONO);
                                    if (err != FT.FT_Err_Ok)
                                    {
                                        throw new ApplicationException(string.Format("FT_Render_Glyph() failed (code: {0}).", err));
                                    }
                                    if (g.bitmap.width > 0 && g.bitmap.rows > 0)
                                    {
                                        // The width is the absolute row pitch in bytes times 8
                                        // pixels, so the row padding becomes extra blank columns.
                                        // For example, a pitch of 2 gives a bitmap 16 pixels wide.
                                        bitmap = new MonoBitmap(Math.Abs(g.bitmap.pitch) * 8, g.bitmap.rows, false);
                                        for (int y = 0; y != bitmap.Height; y++)
                                        {
                                            // FreeType stores the top row first. Each source row y
                                            // is written to destination row Height−y−1, so the
                                            // buffer runs from bottom to top. With 12 rows, row 0
                                            // lands at row 11.
                                            System.Runtime.InteropServices.Marshal.Copy((IntPtr)((long)g.bitmap.buffer + (y * bitmap.ByteWidth)), bitmap.Buffer, (bitmap.Height - y - 1) * bitmap.ByteWidth, bitmap.ByteWidth);
                                        }
                                    }
                                    else
                                    {
                                        bitmap = new MonoBitmap(1, 1, true);
                                    }
                                }

                                var cd = new CharData();
                                cd.Code = c;
                                cd.Bitmap = bitmap;
                                // OrigoY is the number of rows that hang below the baseline.
                                // Example: a 12-row bitmap whose top is 10 above the baseline
                                // gives OrigoY = 2.
                                cd.OrigoX = -g.bitmap_left;
                                cd.OrigoY = bitmap.Height - g.bitmap_top;
                                // FreeType advances are in 26.6 fixed point; shifting right by 6
                                // keeps the whole pixels. Example: 640 >> 6 = 10.
                                cd.IncX = g.advance.x >> 6;
                                cd.IncY = g.advance.y >> 6;
                                cd.Height = bitmap.Height;
                                // A character repeated in CharacterSet would make Add throw.
                                chars.Add(c, cd);
                            }
                        }
                        finally
                        {
                            // The face is released on success and also when any glyph step throws.
                            // In the failure case the constructor still throws, so the partly
                            // filled cache is never used.
                            FT.FT_Done_Face(f);
                        }
                        break;
                    }
            }
        }

        public FontSpecification Specification { get; private set; }

        /// <summary>
        /// This sets the raster position, then draws from it.
        /// </summary>
        public void DrawText(double x, double y, double z, string text, bool always_visible)
        {
            Gl.glRasterPos3d(x, y, z);
            DrawText(text, always_visible);
        }
        public void DrawText(Vector3D pos, string text, bool always_visible)
        {
            DrawText(pos.X, pos.Y, pos.Z, text, always_visible);
        }
        /// <summary>
        /// Characters are drawn in order. Each Draw call gets the glyph's origin offsets and its
        /// advance.
        /// </summary>
        public void DrawText(string text, bool always_visible)
        {
            for (int i = 0, e = text.Length; i != e; i++)
            {
                CharData cd;
                if (!chars.TryGetValue(text[i], out cd))
                {
                    cd = chars['_'];
                }
                cd.Bitmap.Draw(cd.OrigoX, cd.OrigoY, cd.IncX, cd.IncY);
            }
        }
        public void DrawText(string text)
        {
            DrawText(text, false);
        }
        /// <summary>
        /// Width is the sum of the horizontal advances; the vertical advance is ignored. Y is the
        /// largest OrigoY, and Height is the tallest bitmap plus that Y. Example: glyphs of height
        /// 10 and 12 with OrigoY 0 and 3 give Y = 3 and Height = 15. An empty string returns an
        /// all-zero rectangle.
        /// </summary>
        public Rectangle TextBoundingBox(string text)
        {
            Rectangle tbb = new Rectangle(0, 0, 0, 0);
            int height = 0;
            int y = 0;
            for (int i = 0, e = text.Length; i != e; i++)
            {
                if (!chars.TryGetValue(text[i], out CharData cd))
                {
                    cd = chars['_'];
                }

                tbb.Width += cd.IncX;

                if (height < cd.Height)
                    height = cd.Height;
                if (y < cd.OrigoY)
                    y = cd.OrigoY;

                // These are updated inside the loop on each character, so after the last character
                // they hold the maxima over the whole string.
                tbb.Y = y;
                tbb.Height = height + y;
            }

            return tbb;
        }
    }
}
