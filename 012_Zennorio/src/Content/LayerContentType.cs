namespace Zennorio.Content
{
    /// <summary>
    /// Content type for objects of type LayerContent.
    /// </summary>
    public class LayerContentType : ContentType
    {
        /// <summary>
        /// Creates a new instance of LayerContent.
        /// </summary>
        /// <returns>The new instance.</returns>
        public override Content Create()
        {
            // Each call returns a new layer bound to this type.
            return new LayerContent(this);
        }
    }
}
