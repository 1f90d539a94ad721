/*
 * A factory whose Create returns a new CrownContent tied to this type.
 */
namespace Zennorio.Content
{
	public class CrownContentType : ContentType
	{
		public override Content Create ()
		{
			return new CrownContent(this);
		}
	}
}
