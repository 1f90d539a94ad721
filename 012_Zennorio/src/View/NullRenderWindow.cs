/*
 * A window on a NullRenderTarget that never sets the viewport. Activate(bool) reports failure, but
 * the parameterless Activate is a no-op and does not throw.
 */
using System.Drawing;

namespace Zennorio.View
{
    class NullRenderWindow : RenderWindow
    {
        public NullRenderWindow(NullRenderTarget target, Rectangle rect)
          : base(target, rect)
        {
        }

        public override void Activate()
        {
        }

        public override bool Activate(bool force)
        {
            return false;
        }

        public override void Reset()
        {
        }
    }
}
