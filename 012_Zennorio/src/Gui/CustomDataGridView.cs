using System.Windows.Forms;

namespace Zennorio.Gui
{
	/// <summary>
	/// Customized DataGridView component that supports DoubleBuffering (default is false).
	/// </summary>
	internal class CustomDataGridView : System.Windows.Forms.DataGridView
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CustomDataGridView"/> class.
		/// </summary>
		public CustomDataGridView()
		{
			// DoubleBuffered is protected on Control, so a subclass is needed to enable it and cut
			// repaint flicker.
			this.DoubleBuffered = true;
		}
	}
}
