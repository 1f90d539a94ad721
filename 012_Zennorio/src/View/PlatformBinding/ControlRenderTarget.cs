/*
 * Binds an OpenGL rendering context to a Windows Forms control through WGL. The constructor takes
 * the control's device context, sets its pixel format and creates the context, releasing the
 * device context again if any of those steps fails. Activate makes the context current, Flush
 * swaps the back buffer to the screen, and control resizes are forwarded as buffer-size changes.
 * Dispose raises Disposing once, then unbinds and deletes the context, releases the device context
 * and unhooks the resize handler.
 */
namespace Zennorio.View.PlatformBinding
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Windows.Forms;

    using Zennorio.ArborSonic3D.Utils;
    using Tao.Platform.Windows;

    internal class ControlRenderTarget : RenderTarget, IDisposableObject, IDisposable
    {
        // Prevent double disposal
        #region Simple IDisposable methods
        private bool m_bIsDisposed;

        public bool IsDisposed
        {
            get { return m_bIsDisposed; }
        }

        public event DisposingEventHandler Disposing;

        /// <summary>
        /// Handlers are cleared after being raised, so they run at most once and the object stops
        /// referencing them.
        /// </summary>
        protected void RaiseDisposing(bool bIsDisposeCall)
        {
            if (Disposing != null)
            {
                Disposing(this, new DisposingEventArgs(bIsDisposeCall));
                Disposing = null;
            }
        }
        #endregion

        Control control;
        IntPtr hWnd;
        IntPtr hDc;
        IntPtr hRc;

        public ControlRenderTarget(Control control)
        {
            if (control == null)
            {
                throw new ArgumentNullException("Control must not be null.");
            }

            if (control.Handle == IntPtr.Zero)
            {
                throw new ArgumentException("Control has no valid handle.");
            }

            this.control = control;
            hWnd = control.Handle;
            hDc = User.GetDC(hWnd);
            if (hDc == IntPtr.Zero)
            {
                throw new ApplicationException("GetDC() failed.");
            }

            // The device context is already held at this point, so any later failure must release
            // it before the exception propagates.
            try
            {
                PixelFormatHelper.SetupPixelFormat(hDc);

                hRc = Wgl.wglCreateContext(hDc);
                if (hRc == IntPtr.Zero)
                {
                    throw new ApplicationException("wglCreateContext() failed.");
                }

                control.SizeChanged += ControlResized;
            }
            catch
            {
                if (hDc != IntPtr.Zero)
                {
                    User.ReleaseDC(hWnd, hDc);
                }
                throw;
            }
        }

        ~ControlRenderTarget()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Native handles are released only on an explicit Dispose; the finalizer path just raises
        /// Disposing and marks the object disposed. The flag turns repeated calls into no-ops.
        /// </summary>
        protected virtual void Dispose(bool bIsDisposing)
        {
            if (!m_bIsDisposed)
            {
                RaiseDisposing(bIsDisposing);

                if (bIsDisposing)
                {
                    // When this target is the active one, its context is made non-current before
                    // it is deleted.
                    if (IsActive)
                    {
                        Wgl.wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);

                    }

                    if (hRc != IntPtr.Zero)
                    {
                        Wgl.wglDeleteContext(hRc);
                    }

                    if (hDc != IntPtr.Zero)
                    {
                        User.ReleaseDC(hWnd, hDc);
                    }

                    // Unhooking is skipped when the control has already been disposed.
                    if (!control.IsDisposed)
                    {
                        control.SizeChanged -= ControlResized;
                    }
                }

                m_bIsDisposed = true;
            }
        }

        /// <summary>
        /// wglMakeCurrent binds the context to the calling thread before the base class runs its
        /// own activation work.
        /// </summary>
        public override void Activate()
        {
            Wgl.wglMakeCurrent(hDc, hRc);
            base.Activate();
        }

        /// <summary>
        /// Presents the finished frame, turning a false return from wglSwapBuffers into an
        /// exception.
        /// </summary>
        public override void Flush()
        {
            if (!Wgl.wglSwapBuffers(hDc))
            {
                throw new ApplicationException("wglSwapBuffers() failed.");
            }
        }

        public override Size BufferSize
        {
            get { return control.Size; }
        }

        private void ControlResized(object sender, EventArgs e)
        {
            OnBufferSizeChanged();
        }
    }
}
