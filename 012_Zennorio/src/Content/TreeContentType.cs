/*
 * Content type whose Create builds a new TreeContent bound to this type.
 */
namespace Zennorio.Content
{
	public class TreeContentType : ContentType
	{
		public override Content Create()
		{
			return new TreeContent(this);
		}
	}
}
