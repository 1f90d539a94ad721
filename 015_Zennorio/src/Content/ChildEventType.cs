namespace Zennorio.Content
{
	/// <summary>
	/// Whether a child was added or removed.
	/// </summary>
	public enum ChildEventType
	{
		Added,
		Removed
	}
}
