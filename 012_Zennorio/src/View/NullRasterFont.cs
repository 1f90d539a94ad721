/*
 * A do-nothing raster font shared through the static Instance. Every DrawText overload ignores its
 * arguments, and TextBoundingBox reports an empty box. Stage.TryGetScaledRasterFont passes it to
 * the font registry as the fallback font.
 */
using System.Drawing;
using Rectangle = System.Drawing.Rectangle;

using Zennorio.Model.Math;

namespace Zennorio.View
{
    sealed class NullRasterFont : IRasterFont
    {
        NullRasterFont()
        {
        }

        public FontSpecification Specification
        {
            get
            {
                // A new specification is built on each read. Its character set spans every char
                // from '\0' to 0xFFFF, with an empty family and a height of 0.
                return new FontSpecification(
                  new CharacterSet().Add('\0', (char)0xFFFF), string.Empty, 0
                );
            }
        }

        public static NullRasterFont Instance = new NullRasterFont();

        public void DrawText(double x, double y, double z, string text, bool always_visible)
        {
        }

        public void DrawText(Vector3D pos, string text, bool always_visible)
        {
        }

        public void DrawText(string text, bool always_visible)
        {
        }

        public void DrawText(string text)
        {
        }

        public Rectangle TextBoundingBox(string text)
        {
            return Rectangle.Empty;
        }
    }
}
