namespace Zennorio.Content
{
    /// <summary>
    /// Child content type for <see cref="LayerContent"/>.
    /// </summary>
    /// <remarks>
    /// To avoid calling <see cref="Ensure"/> parameter validation too often,
    /// some classes (e.g. LayerContent,...) trust that the passed content type is <see cref="LayerContentType"/>.
    /// </remarks>
    public class LayerContentType : ContentType
    {
        /// <summary>
        /// Each call returns a new layer bound to this type, so LayerContent can rely on its type
        /// being a LayerContentType.
        /// </summary>
        public override Content Create()
        {
            return new LayerContent(this);
        }        
    }
}
