using Zennorio.ArborSonic3D.Bindings;
using Zennorio.ArborSonic3D.Model.Interfaces;

namespace Zennorio.Content
{
    public abstract class SpatialContentType : ContentType
    {
        public abstract override Content Create();
    }
}
