/*
 * Content type whose Create returns a new WeightAboveLayerContent tied to this type.
 */
namespace Zennorio.Content
{
    internal class WeightAboveLayerContentType : ContentType
    {
        public override Content Create()
        {
            return new WeightAboveLayerContent(this);
        }
    }
}
