/*
 * Content type whose factory method builds a CrownContent bound to this type.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;

namespace Zennorio.Content
{
    internal class CrownContentType : ContentType
    {
        public override Content Create()
        {
            return new CrownContent(this);
        }
    }
}
