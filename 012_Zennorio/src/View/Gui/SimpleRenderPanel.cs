/*
 * A Windows Forms panel that owns a render target bound to itself, plus a full-window view of that
 * target. Both are created in the constructor and released when the panel is disposed. Callers
 * wrap their drawing between BeginRender, which activates the view, and EndRender, which flushes
 * the target.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using Zennorio.View.PlatformBinding;

namespace Zennorio.View.Gui
{
    internal class SimpleRenderPanel : Panel
    {
        public SimpleRenderPanel() : base()
        {
            SetupRenderer();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseRenderer();
            }

            base.Dispose(disposing);
        }

        private void SetupRenderer()
        {
            RenderTarget = new ControlRenderTarget(this);
            RenderWindow = RenderTarget.GetFullWindow();
        }

        private void ReleaseRenderer()
        {
            // RenderTarget is typed as the base class, so it is cast back to ControlRenderTarget
            // to reach IsDisposed. A second call finds null, skips disposal, and just clears both
            // properties again.
            var trg = (ControlRenderTarget)RenderTarget;
            if (trg != null && !trg.IsDisposed)
                trg.Dispose();

            RenderTarget = null;
            RenderWindow = null;
        }

        [Browsable(false)]
        public RenderTarget RenderTarget { get; private set; }

        [Browsable(false)]
        public RenderWindow RenderWindow { get; private set; }

        [Browsable(true)]
        [DefaultValue(false)]
        [Category("Behavior")]
        public bool RedrawOnResize
        {
            get
            {
                // When true, the control repaints its whole surface whenever it is resized.
                return GetStyle(ControlStyles.ResizeRedraw);
            }
            set
            {
                SetStyle(ControlStyles.ResizeRedraw, value);
            }
        }

        /// <summary>
        /// This must run before drawing and be paired with EndRender. After disposal both
        /// properties are null, so neither method may be called.
        /// </summary>
        public void BeginRender()
        {
            RenderWindow.Activate(true);
        }
        public void EndRender()
        {
            RenderTarget.Flush();
        }
    }
}
