/*
 * A combo box that, when AutoSizeDropDown is on, widens its list on opening to fit the widest item
 * text, adding a scroll bar's width when there are more items than MaxDropDownItems. It never
 * shrinks below the current DropDownWidth.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Zennorio.Gui
{
	/// <summary>
	/// Allows some slight extra customization over the default WinForms.ComboBox
	/// </summary>
	public class ComboBoxEx : ComboBox
	{
		public ComboBoxEx()
		{
			AutoSizeDropDown = true;
		}

		public bool AutoSizeDropDown { get; set; }

		protected override void OnDropDown(System.EventArgs e)
		{
			base.OnDropDown(e);
			if (AutoSizeDropDown)
			{
				int width = DropDownWidth;
				int vScroll = Items.Count > MaxDropDownItems ? SystemInformation.VerticalScrollBarWidth : 0;
				Graphics g = this.CreateGraphics();
				Font font = this.Font;
				foreach (var item in Items)
				{
					// The measured width is cast to int, which truncates it; each item is measured
					// by its ToString text in the control's font.
					int w = (int)g.MeasureString(item.ToString(), font).Width + vScroll;
					if (width < w)
					{
						width = w;
					}
				}
				g.Dispose();
				DropDownWidth = width;
			}
		}
	}
}
