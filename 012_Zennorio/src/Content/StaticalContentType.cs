/*
 * Factory that creates a StaticalContent bound to this type.
 */
namespace Zennorio.Content
{
    public class StaticalContentType : ContentType
    {
        public override Content Create()
        {
            return new StaticalContent(this);
        }
    }
}
