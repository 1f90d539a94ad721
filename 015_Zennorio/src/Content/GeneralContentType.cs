namespace Zennorio.Content
{
    public class GeneralContentType : ContentType
	{
		/// <summary>
		/// Each call returns a new general content bound to this type.
		/// </summary>
		public override Content Create ()
		{
			return new GeneralContent(this);
		}
	}
}
