/*
 * ListView that paints through an off-screen buffer, reducing flicker on redraw.
 */
using System.Windows.Forms;

namespace Zennorio.Gui
{
    public class CustomListView : ListView
    {
        public CustomListView()
        {
            // DoubleBuffered is protected on Control, so only a subclass can set it.
            DoubleBuffered = true;
        }
    }
}
