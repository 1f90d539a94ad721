/*
 * Declares contracts for rendering text. A font registry lists font families and looks up a raster
 * font by specification, also taking a default font. A raster font draws text at a 3D position or
 * with no position given, and measures text.
 */
using System.Collections.Generic;
using System.Drawing;
using Rectangle = System.Drawing.Rectangle;
using System.Drawing.Imaging;
using System.Drawing.Text;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.Model.Math;

namespace Zennorio.View
{
    interface IRenderer
    {
        void Render();
    }

    interface IFontRegistry
    {
        System.Collections.Generic.ICollection<string> FontFamilies { get; }
        IRasterFont TryGetRasterFont(FontSpecification font_spec, IRasterFont default_font);
    }

    public interface IRasterFont
    {
        FontSpecification Specification { get; }
        void DrawText(double x, double y, double z, string text, bool always_visible);
        void DrawText(Vector3D pos, string text, bool always_visible);
        void DrawText(string text, bool always_visible);
        void DrawText(string text);
        Rectangle TextBoundingBox(string text);
    }
}
