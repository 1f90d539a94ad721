/*
 * A factory whose Create returns a new DummyContent tied to this type.
 */
namespace Zennorio.Content
{
	public class DummyContentType : ContentType
	{
		public override Content Create ()
		{
			return new DummyContent(this);
		}
	}
}
