using System.Drawing;
using System.Windows.Forms;

namespace Zennorio.Utils
{
    /// <summary>
    /// A window's bounds, which can be put back on a window so that it lies inside the working
    /// area of the screen it is on.
    /// </summary>
    public struct WindowRect
    {
        private readonly Rectangle bounds;

        private WindowRect(Rectangle bounds)
        {
            this.bounds = bounds;
        }

        public static WindowRect From(Form form)
        {
            return new WindowRect(form.Bounds);
        }

        /// <summary>
        /// A window larger than the working area is shrunk to it; then it is moved inside.
        /// </summary>
        public void ApplyTo(Form form)
        {
            Rectangle area = Screen.FromRectangle(bounds).WorkingArea;
            int width = System.Math.Min(bounds.Width, area.Width);
            int height = System.Math.Min(bounds.Height, area.Height);
            int x = System.Math.Max(area.Left, System.Math.Min(bounds.Left, area.Right - width));
            int y = System.Math.Max(area.Top, System.Math.Min(bounds.Top, area.Bottom - height));
            form.Bounds = new Rectangle(x, y, width, height);
        }
    }
}
