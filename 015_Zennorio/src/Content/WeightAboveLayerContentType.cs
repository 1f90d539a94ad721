/*
 * Content type whose Create builds a new WeightAboveLayerContent tied to this type instance.
 */
namespace Zennorio.Content
{
    public class WeightAboveLayerContentType : ContentType
    {
        #region Content creation
        public override Content Create()
        {
            return new WeightAboveLayerContent(this);
        }
        #endregion
    }
}
