namespace Zennorio.View
{
    /// <summary>
    /// A <see cref="Camera"/>'s Projection setting.
    /// </summary>
    /// <seealso cref="Camera.Projection"/>
    public enum CameraProjection
    {
        /// <summary>
        /// The orthogonal projection.
        /// </summary>
        Orthogonal = 0,
        /// <summary>
        /// The perspective projection.
        /// </summary>
        Perspective = 1
    }
}
