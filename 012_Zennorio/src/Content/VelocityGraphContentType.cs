/*
 * Content type whose Create makes a VelocityGraphContent bound to itself.
 */
namespace Zennorio.Content
{
    public class VelocityGraphContentType : ContentType
    {
        public override Content Create()
        {
            return new VelocityGraphContent(this);
        }
    }
}
