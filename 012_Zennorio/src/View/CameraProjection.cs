/*
 * Lists camera projection modes; Orthogonal has value 0 and is the default.
 */
namespace Zennorio.View
{
    public enum CameraProjection
    {
        Orthogonal,
        Perspective
    }
}
