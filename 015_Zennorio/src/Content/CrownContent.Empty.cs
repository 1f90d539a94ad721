/*
 * A content kind that registers no data-flow inputs of its own. It is built through
 * CrownContentType.Create, and it leaves the link-connection hook empty.
 */
namespace Zennorio.Content
{
	using Zennorio.ArborSonic3D.Utils.IO.Settings;
	using Zennorio.ArborSonic3D.Utils.Validation;
	using Zennorio.DataFlow;
	using ISetting = Zennorio.ArborSonic3D.Utils.IO.Settings.ISetting;

	/// <summary>
	/// On this content, nothing of interest
	/// </summary>
	public class CrownContent : Content
	{
		protected internal CrownContent(CrownContentType type) : base(type) { }
		/// <summary>
		/// There are no inputs to subscribe to, so nothing happens once links are connected.
		/// </summary>
		protected override void OnDataLinksConnected () {}
	}
}
