namespace Zennorio.Content
{
	public class VelocityGraphContentType : ContentType
	{
		#region Content creation
		/// <summary>
		/// Each call returns a new, unconnected content bound to this type.
		/// </summary>
		public override Content Create()
		{
			return new VelocityGraphContent(this);
		}
		#endregion
    }
}
