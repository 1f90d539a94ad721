using System.Windows.Forms;

namespace Zennorio.Gui
{
	/// <summary>
	/// Customized ListView component that supports DoubleBuffering (default is false)
	/// </summary>
	internal class CustomListView : System.Windows.Forms.ListView
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CustomListView"/> class.
		/// </summary>
		public CustomListView()
		{
			// DoubleBuffered is protected, so it is set here to reduce repaint flicker.
			this.DoubleBuffered = true;
		}
	}
}
