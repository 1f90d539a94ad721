/*
 * A rectangle of a RenderTarget's buffer that is used as the GL viewport. Activating a window
 * always records it as the target's ActiveWindow. The viewport is applied at once if the target is
 * active, or by the target's own Activate when forced or activated later. Subclasses change the
 * rectangle through the protected setter, which raises RectangleChanged.
 */
using System;
using System.Drawing;

using Tao.OpenGl;

using Zennorio.ArborSonic3D.Utils;

namespace Zennorio.View
{
    using Gl = Tao.OpenGl.Gl;

    public class RenderWindow
    {
        Rectangle rect;

        internal RenderWindow(RenderTarget target, Rectangle rect)
        {
            if (target == null)
            {
                throw new ArgumentNullException(
                  "Target must not be null."
                );
            }

            // A zero or negative width or height throws; the position is not checked.
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                throw new ArgumentOutOfRangeException(
                  "The window's size must be positive."
                );
            }

            RenderTarget = target;
            this.rect = rect;
        }

        public Rectangle Rectangle
        {
            get
            {
                return rect;
            }

            // The setter neither revalidates the size nor re-applies the viewport; listeners such
            // as Stage react to the event instead.
            protected set
            {
                rect = value;
                OnRectangelChanged();
            }
        }

        public event EventHandler RectangleChanged;

        protected void OnRectangelChanged()
        {
            EventHandler hdl = RectangleChanged;

            if (hdl != null)
            {
                hdl(this, EventArgs.Empty);
            }
        }

        public RenderTarget RenderTarget { get; private set; }

        public bool IsActive
        {
            get { return RenderTarget.IsActive
              && RenderTarget.ActiveWindow == this; }
        }

        public virtual void Activate()
        {
            if (!Activate(false))
            {
                throw new InvalidOperationException(
                  "The RenderTarget is not the active one."
                );
            }
        }

        public virtual bool Activate(bool force)
        {
            // This is set before the checks, so even on a false return this window is the one
            // reset when the target is activated later.
            RenderTarget.ActiveWindow = this;

            if (RenderTarget.IsActive)
            {
                Reset();
            }
            else if (force)
            {
                RenderTarget.Activate();
            }
            else
            {
                return false;
            }

            return true;
        }

        public virtual void Reset()
        {
            // Coordinates are in buffer pixels, with GL's origin at the lower-left corner.
            Gl.glViewport(rect.X, rect.Y, rect.Width, rect.Height);
        }

        public static int[] GetActualViewport()
        {
            // GL fills this with the x, y, width and height of the current viewport.
            int[] arr = new int[4];

            Gl.glGetIntegerv(Gl.GL_VIEWPORT, arr);

            return arr;
        }
    }
}
