/*
 * A render target with a fixed 100 x 100 buffer whose Flush, Activate and CopyBuffer do nothing.
 * It hands out NullRenderWindow instances for any requested rectangle.
 */
using System.Drawing;

namespace Zennorio.View
{
    class NullRenderTarget : RenderTarget
    {
        readonly Size buff_size = new Size(100, 100);

        public override void Flush()
        {
        }

        public override Size BufferSize
        {
            get
            {
                return buff_size;
            }
        }

        /// <summary>
        /// This does not call the base, so this target never becomes the shared active target and
        /// IsActive stays false.
        /// </summary>
        public override void Activate()
        {
        }

        public override void CopyBuffer(Rectangle source, Point dest, Bitmap bmp)
        {
        }

        public override RenderWindow GetFullWindow()
        {
            return new NullRenderWindow(this, new Rectangle(Point.Empty, buff_size));
        }

        public override RenderWindow GetWindow(Rectangle rect)
        {
            return new NullRenderWindow(this, rect);
        }
    }
}
