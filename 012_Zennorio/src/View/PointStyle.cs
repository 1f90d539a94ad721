/*
 * Holds a point's color and size; the size starts at 1.
 */
namespace Zennorio.View
{
    class PointStyle
    {
        public PointStyle()
        {
            Size = 1f;
        }

        public Color Color { get; set; }

        public float Size { get; set; }
    }
}
