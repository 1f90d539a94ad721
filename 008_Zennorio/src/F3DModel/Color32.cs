/*
 * Immutable color value made of alpha, red, green and blue bytes; the two-dimensional layer
 * renderer returns arrays of these.
 */
namespace Zennorio.F3DModel
{
    public struct Color32
    {
        public readonly byte A;
        public readonly byte R;
        public readonly byte G;
        public readonly byte B;

        public Color32(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }
    }
}
