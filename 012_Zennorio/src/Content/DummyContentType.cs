/*
 * Content type whose factory method builds a DummyContent bound to this type.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;

namespace Zennorio.Content
{
    internal class DummyContentType : ContentType
    {
        public override Content Create()
        {
            return new DummyContent(this);
        }
    }
}
