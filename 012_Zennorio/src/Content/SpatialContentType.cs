
/*
 * Abstract content type whose Create must be supplied by subclasses.
 */
namespace Zennorio.Content
{
    public abstract class SpatialContentType : ContentType
    {
        public abstract override Content Create();
    }
}
