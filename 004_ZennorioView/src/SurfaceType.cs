namespace Zennorio.View
{
    /// <summary>
    /// Surface types supported.
    /// </summary>
    public enum SurfaceType
    {
        /// <summary>
        /// Points.
        /// </summary>
        Points = 0,
        /// <summary>
        /// Simple lines.
        /// </summary>
        WireFrame = 1,
        /// <summary>
        /// Filled surface.
        /// </summary>
        Filled = 2
    }
}
