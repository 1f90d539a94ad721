/*
 * Factory that creates ReferenceVelocityContent instances bound to this content type.
 */
using Zennorio.F3DModel;
using Zennorio.DataFlow;

namespace Zennorio.Content
{
    public class ReferenceVelocityContentType : ContentType
    {
        public override Content Create() {
            return new ReferenceVelocityContent(this);
        }
    }
}
