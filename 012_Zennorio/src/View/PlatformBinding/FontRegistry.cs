/*
 * Keeps one FreeType library handle, a catalogue of TrueType font files grouped by family and
 * style, and a cache of bitmap fonts built from those files. The constructor refuses a second
 * instance, initialises FreeType and can scan the system fonts folder. RegisterFont reads each
 * file's family and style names into the catalogue. TryGetRasterFont turns a font specification
 * into a cached MonoBitmapFont, or falls back to a caller-supplied font when loading fails.
 * Dispose releases the FreeType library.
 */
namespace Zennorio.View.PlatformBinding
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;

    using Zennorio.Log;
    using Zennorio.OldCommon.Module;

    using Mechanical.Core;

    using Tao.FreeType;

    internal sealed class FontRegistry : ServiceBase, IFontRegistry, IDisposable
    {
        private IntPtr ftLib;
        /// <summary>
        /// Maps each family name to its style-to-file map; keys use the default string comparer, so
        /// lookups are case-sensitive.
        /// </summary>
        private Dictionary<string, FontFamilyFiles> families;
        /// <summary>
        /// Holds the fonts built so far, keyed by specification; failed loads are never stored
        /// here.
        /// </summary>
        private Dictionary<FontSpecification, IRasterFont> rasterFontBuff;

        public static FontRegistry Instance { get; private set; }

        public FontRegistry(bool load_system_fonts)
        {
            if (Instance != null)
            {
                throw new InvalidOperationException("Font registry must be singleton!");
            }

            // Instance is set here for static access, and from now on any further constructor call
            // throws.
            Instance = this;

            int error;

            error = FT.FT_Init_FreeType(out ftLib);

            if (error != 0)
            {
                FLog.Error(String.Format("FT_Init_FreeType() failed, code: {0}", error), null);
                throw new ApplicationException(String.Format("FT_Init_FreeType() failed (code: {0}).", error));
            }

            families = new Dictionary<string, FontFamilyFiles>();

            if (load_system_fonts)
            {
                // Scans the Windows fonts folder; RegisterFontDirectory skips files that fail to
                // register.
                RegisterFontDirectory(WinAPI.GetFolderPath(WinAPI.Folder_Fonts));
            }

            rasterFontBuff = new Dictionary<FontSpecification, IRasterFont>();
        }

        #region IFontRegistry Members
        public System.Collections.Generic.ICollection<string> FontFamilies
        {
            get { return families.Keys; }
        }

        public void RegisterFont(string font_file)
        {
            IntPtr C_Face = IntPtr.Zero;
            try
            {
                // Only face index 0 of the file is opened. The face is read just for its names and
                // is freed in the finally block.
                int error = FT.FT_New_Face(ftLib, font_file, 0, out C_Face);

                if (error != 0)
                {
                    throw new ApplicationException(String.Format("FT_New_Face() failed (code: {0}).", error));
                }

                FT_FaceRec face = (FT_FaceRec)System.Runtime.InteropServices.Marshal.PtrToStructure(C_Face, typeof(FT_FaceRec));

                if (face.family_name == IntPtr.Zero)
                {
                    throw new ArgumentNullException("Font has no name.");
                }

                string fontfamily = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(face.family_name);
                // Style names are lowercased, and a missing or empty one becomes "regular", so
                // "Bold" and "bold" share one key.
                string stylename = "regular";

                if (face.style_name != IntPtr.Zero)
                {
                    stylename = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(face.style_name).ToLower();
                    if (stylename == "")
                    {
                        stylename = "regular";
                    }
                }

                FontFamilyFiles family;

                if (families.TryGetValue(fontfamily, out family) == false)
                {
                    family = new FontFamilyFiles(fontfamily);
                    families.Add(fontfamily, family);
                }

                // A second file with the same family and style makes Dictionary.Add throw. The
                // failure is logged and rethrown, and the file registered first keeps the slot.
                family.Add(stylename, font_file);
            }
            catch (Exception ex)
            {
                // Every failure here, including a duplicate style, is logged as a warning and
                // rethrown to the caller.
                FLog.Warn(SafeString.InvariantFormat("Failed to register font file: {0}", font_file), ex);
                throw;
            }
            finally
            {
                if (C_Face != IntPtr.Zero)
                {
                    FT.FT_Done_Face(C_Face);
                }
            }
        }

        public void RegisterFontDirectory(string path)
        {
            // Looks only at the top folder for the "*.ttf" pattern. Each file's exception is
            // swallowed, so one bad or duplicate file does not stop the scan.
            foreach (string filename in Directory.GetFiles(path, "*.ttf"))
            {
                try
                {
                    RegisterFont(filename);
                }
                catch (Exception)
                {
                    continue;
                }
            }
        }

        private IRasterFont LoadRasterFont(FontSpecification spec)
        {
            try
            {
                // An unknown family throws KeyNotFoundException, which the outer handler logs as
                // an error and rethrows.
                FontFamilyFiles family = families[spec.FontFamily];
                string filename;

                try
                {
                    // The requested style is lowercased to match the registered keys, and an
                    // unregistered style falls back to the family's Regular file. For example, a
                    // "Light" request for a family holding only "bold" and "regular" loads the
                    // "regular" file.
                    filename = family[spec.StyleName.ToLower()];
                }
                catch (KeyNotFoundException)
                {
                    filename = family.Regular;
                }

                return new MonoBitmapFont(ftLib, filename, spec);
            }
            catch (Exception ex)
            {
                FLog.Error(
                    SafeString.DebugFormat("Font family {0},{1},{2} not found!", spec.FontFamily, spec.Height, spec.StyleName),
                    ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the cached font when the specification is already known, and otherwise loads and
        /// caches it. On failure default_font is returned but not cached, so the next call with
        /// that specification tries to load again.
        /// </summary>
        public IRasterFont TryGetRasterFont(FontSpecification font_spec, IRasterFont default_font)
        {
            if (font_spec == null)
            {
                throw new ArgumentNullException("Font specification must not be null.");
            }

            IRasterFont font;
            if (!rasterFontBuff.TryGetValue(font_spec, out font))
            {
                try
                {
                    font = LoadRasterFont(font_spec);
                    rasterFontBuff.Add(font_spec, font);
                }
                catch (Exception ex)
                {
                    FLog.Warn(
                        SafeString.DebugFormat(
                            "Failed to load font {0},{1},{2}, defualt font will be returned.",
                            font_spec.FontFamily,
                            font_spec.Height,
                            font_spec.StyleName),
                        ex);
                    font = default_font;
                }
            }

            return font;
        }

        #endregion

        private class FontFamilyFiles : Dictionary<string, string>
        {
            /// <summary>
            /// Prefers the "regular" entry, otherwise takes the first file the dictionary
            /// enumerates, and throws only when the family holds no files.
            /// </summary>
            public string Regular
            {
                get
                {
                    try
                    {
                        return this["regular"];
                    }
                    catch (KeyNotFoundException)
                    {
                        foreach (string filename in this.Values)
                        {
                            return filename;
                        }
                    }

                    throw new ApplicationException("Internal Error: No file for this FontFamily.");
                }
            }

            public FontFamilyFiles(string name)
            {
                FamilyName = name;
            }

            public string FamilyName { get; private set; }
        }

        ~FontRegistry()
        {
            Dispose(false);
        }

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Zeroing the handle makes any later call skip FT_Done_FreeType, so the library is
        /// released only once.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (ftLib != IntPtr.Zero)
            {
                FT.FT_Done_FreeType(ftLib);
                ftLib = IntPtr.Zero;
            }
        }
        #endregion
    }
}
