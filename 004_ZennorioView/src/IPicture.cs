namespace Zennorio.View
{
    /// <summary>
    /// Draw-able content.
    /// </summary>
    public interface IPicture
    {
        /// <summary>
        /// Gets the width of the picture.
        /// </summary>
        int Width { get; }
        /// <summary>
        /// Gets the height of the picture.
        /// </summary>
        int Height { get; }

        /// <summary>
        /// Draws this picture at <c>origo</c> + <c>move</c>.
        /// </summary>
        /// <param name="origo_x"></param>
        /// <param name="origo_y"></param>
        /// <param name="move_x"></param>
        /// <param name="move_y"></param>
        void Draw(float origo_x, float origo_y, float move_x, float move_y);
    }
}
