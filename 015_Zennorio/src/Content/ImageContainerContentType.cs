using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.Content
{
    /// <summary>
    /// Child content type for <see cref="ImageContainerContent"/>.
    /// </summary>
    /// <remarks>
    /// To avoid calling <see cref="Ensure"/> parameter validation too often,
    /// some classes (e.g. ImageContainerContent,...) trust that the passed content type is <see cref="ImageContainerContentType"/>.
    /// </remarks>
    public class ImageContainerContentType : ContentType
    {
        /// <summary>
        /// Each call returns a new content bound to this type, so the content can rely on its type
        /// being an ImageContainerContentType.
        /// </summary>
        public override Content Create()
        {
            return new ImageContainerContent(this);
        }
    }
}
