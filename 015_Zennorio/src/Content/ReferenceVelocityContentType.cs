/*
 * Factory producing ReferenceVelocityContent instances for this content type.
 */
namespace Zennorio.Content
{
    public class ReferenceVelocityContentType : ContentType
    {
        public override Content Create()
        {
            return new ReferenceVelocityContent(this);
        }
    }
}
