/*
 * Describes a picture with integer width and height, drawn at an origin plus an offset.
 */
namespace Zennorio.View
{
    interface IPicture
    {
        int Width { get; }
        int Height { get; }
        void Draw(float origo_x, float origo_y, float move_x, float move_y);
    }
}
