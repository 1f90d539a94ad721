namespace Zennorio.View
{
    /// <summary>
    /// <see cref="Box"/> side selector flags.
    /// </summary>
    public enum BoxPlanes
    {
        /// <summary>
        /// No box plane.
        /// </summary>
        None = 0x00,
        /// <summary>
        /// Box bottom (-Y).
        /// </summary>
        Bottom = 0x01,
        /// <summary>
        /// Box top (+Y).
        /// </summary>
        Top = 0x02,
        /// <summary>
        /// Box front (-Z).
        /// </summary>
        Front = 0x04,
        /// <summary>
        /// Box back (+Z).
        /// </summary>
        Back = 0x08,
        /// <summary>
        /// Box left (-X).
        /// </summary>
        Left = 0x10,
        /// <summary>
        /// Box right side (+X).
        /// </summary>
        Right = 0x20,
        /// <summary>
        /// All sides.
        /// </summary>
        All = 0x3f
    }
}
