namespace Zennorio.View
{
    /// <summary>
    /// An enumeration of different <see cref="Sizer"/> reference modes.
    /// </summary>
    public enum SizerMode
    {
        /// <summary>
        /// The <see cref="Sizer.Height3D"/> setting is the actual length to be displayed.
        /// </summary>
        FixSize = 0,
        /// <summary>
        /// The <see cref="Sizer.Height3D"/> setting is relative to the camera's perspective.
        /// </summary>
        Relative = 1
    }
}
