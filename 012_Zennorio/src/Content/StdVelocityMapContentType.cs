/*
 * Creates standard velocity map content whose MapResolution is connected to this type's
 * map_resolution.
 */
namespace Zennorio.Content
{
    internal class StdVelocityMapContentType : VelocityMapContentType
    {
        public override Content Create()
        {
            var result = new StdVelocityMapContent(this);

            result.MapResolution.Connect(this.map_resolution);

            return result;
        }
    }
}
