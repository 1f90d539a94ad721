using Zennorio.ArborSonic3D.Utils.IO.Settings;

namespace Zennorio.Content
{
    /// <summary>
    /// Factory type whose Create always yields a new GeneralContent bound to this type.
    /// </summary>
    internal class GeneralContentType : ContentType
    {
        public override Content Create()
        {
            return new GeneralContent(this);
        }
    }
}
