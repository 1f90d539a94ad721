/*
 * Binds a native OpenGL rendering context to a WinForms control's window handle and follows that
 * handle's lifetime. The device and GL contexts are created when the control's handle is created.
 * They are released when the handle is destroyed or when this target is disposed. Flush swaps the
 * window's buffers, and control resizes are passed on as buffer-size changes. A setup failure is
 * logged and the handles acquired so far are released; when the control is a
 * StageTimerRenderPanel, the panel is told to fall back.
 */
using Zennorio.ArborSonic3D.Utils;
using Zennorio.Log;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Tao.Platform.Windows;

namespace Zennorio.View.PlatformBinding
{
    /// <summary>
    /// When a <see cref="Control"/> is used for (OpenGL) rendering, the control 
    /// can only be used by creating this render target, which can hold and 
    /// provide the necessary environment for proper rendering.
    /// </summary>
    public class ControlRenderTarget : RenderTarget, IDisposableObject
    {
        private bool m_bIsDisposed;

        private Control control;
        /// <summary>
        /// These stay zero while no context exists; Activate and Flush check them before any native
        /// call.
        /// </summary>
        private IntPtr hWnd = IntPtr.Zero; // window handle
        private IntPtr hDc = IntPtr.Zero;  // device context
        private IntPtr hRc = IntPtr.Zero;  // rendering context

        public ControlRenderTarget(Control control)
        {
            if (control == null)
            {
                throw new ArgumentNullException(nameof(control));
            }

            this.control = control;

            // Subscribing before the handle check means a later handle recreation gets a fresh
            // context, and each handle destruction releases it.
            this.control.HandleCreated += Control_HandleCreated;
            this.control.HandleDestroyed += Control_HandleDestroyed;
            this.control.SizeChanged += ControlResized;

            FLog.Debug($"ControlRenderTarget ctor this.control.IsHandleCreated == {this.control.IsHandleCreated}");

            if (this.control.IsHandleCreated)
            {
                Control_HandleCreated(this.control, EventArgs.Empty);
            }
            else
            {
                // Reading Handle makes WinForms create the window handle, which raises
                // HandleCreated and so runs the handler subscribed above.
                IntPtr hwnd = this.control.Handle;
            }
        }

        [DllImport("opengl32.dll", SetLastError = true)]
        private static extern IntPtr wglCreateContext(IntPtr dc);

        [DllImport("opengl32.dll", SetLastError = true)]
        private static extern bool wglMakeCurrent(IntPtr dc, IntPtr context);

        [DllImport("opengl32.dll", SetLastError = true)]
        private static extern bool wglSwapBuffers(IntPtr hdc);

        private void Control_HandleCreated(object sender, EventArgs e)
        {
            // Also returns for a null control, since null != false evaluates to true.
            if (control?.IsDisposed != false) { return; /* Sanity check */ }

            try
            {
                this.hWnd = control.Handle;
                this.hDc = User.GetDC(hWnd);

                if (this.hDc == IntPtr.Zero)
                {
                    throw new Exception("Could not acquire the panel device context!", new Win32Exception());
                }

                PixelFormatHelper.SetupPixelFormat(hDc);

                this.hRc = wglCreateContext(hDc);

                if (this.hRc == IntPtr.Zero)
                {
                    throw new Exception("wglCreateContext() failed!", new Win32Exception());
                }

                // The new context is made current here only if the base target already reports
                // itself active; otherwise Activate does it later.
                if (IsActive && !wglMakeCurrent(hDc, hRc))
                {
                    throw new Exception("wglMakeCurrent() failed!", new Win32Exception());
                }
            }
            catch (Exception err)
            {
                // Failure is logged, partial handles are released, and the error goes to the
                // owning panel rather than escaping the handle event.
                FLog.Error("Failed to create OpenGL context!", err);
                Control_HandleDestroyed(control, EventArgs.Empty);

                (control as Zennorio.View.Gui.StageTimerRenderPanel)?.OnFailedToSetupRendering(err);
            }
            finally
            {
                // Check in finally to be sure
                OpenGLCrashFlag.DeleteFileIfExists();
            }
        }

        private void Control_HandleDestroyed(object sender, EventArgs e)
        {
            try
            {
                // Teardown reverses setup: unbind the current context, delete it, release the DC.
                // Each step has its own try so one failure does not skip the next, and zeroed
                // handles make a repeated call skip the delete and release.
                if (IsActive && !wglMakeCurrent(IntPtr.Zero, IntPtr.Zero))
                {
                    FLog.Error("Failed to release render context!", new Win32Exception());
                }
            }
            catch (Exception err)
            {
                FLog.Error("Failed to destroy OpenGL context! (wglMakeCurrent)", err);
            }

            try
            {
                if (this.hRc != IntPtr.Zero)
                {
                    if (!Wgl.wglDeleteContext(this.hRc))
                    {
                        FLog.Error("Failed to delete render context!", new Win32Exception());
                    }

                    this.hRc = IntPtr.Zero;
                }
            }
            catch (Exception err)
            {
                FLog.Error("Failed to destroy OpenGL context! (wglDeleteContext)", err);
            }

            try
            {
                if (this.hDc != IntPtr.Zero)
                {
                    if (!User.ReleaseDC(this.hWnd, this.hDc))
                    {
                        FLog.Error("Failed to delete device context!", new Win32Exception());
                    }

                    this.hDc = IntPtr.Zero;
                }
            }
            catch (Exception err)
            {
                FLog.Error("Failed to destroy OpenGL context! (ReleaseDC)", err);
            }
        }

        public bool IsDisposed => this.m_bIsDisposed;

        public event DisposingEventHandler Disposing;

        protected void RaiseDisposing(bool bIsDisposeCall)
        {
            // Handlers run once and are then cleared, so a second dispose path raises nothing.
            if (this.Disposing != null)
            {
                this.Disposing.Invoke(this, new DisposingEventArgs(bIsDisposeCall));
                this.Disposing = null;
            }
        }

        /// <summary>
        /// The finalizer path only raises Disposing and marks the object; native handles and event
        /// subscriptions are freed only by an explicit Dispose.
        /// </summary>
        ~ControlRenderTarget()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool bIsDisposing)
        {
            if (!this.m_bIsDisposed)
            {
                this.RaiseDisposing(bIsDisposing);

                if (bIsDisposing)
                {
                    Control_HandleDestroyed(this.control, EventArgs.Empty);

                    // Unsubscribing is skipped for a control that is already disposed; clearing
                    // control afterwards makes BufferSize report Size.Empty.
                    if (this.control != null && !this.control.IsDisposed)
                    {
                        this.control.HandleCreated -= Control_HandleCreated;
                        this.control.HandleDestroyed -= Control_HandleDestroyed;
                        this.control.SizeChanged -= ControlResized;
                    }

                    this.control = null;
                }

                this.m_bIsDisposed = true;
            }
        }

        public override void Activate()
        {
            // wglMakeCurrent binds the context to the calling thread; with no context the native
            // call is skipped and only the base activation runs.
            if (this.hRc != IntPtr.Zero && !wglMakeCurrent(this.hDc, this.hRc))
            {
                FLog.Error("Failed to set render context!", new Win32Exception());
            }

            base.Activate();
        }

        public override void Flush()
        {
            // Presenting is quietly skipped when disposed or without a context, but a failed swap
            // throws to the caller's render step.
            if (this.IsDisposed || this.hDc == IntPtr.Zero || this.hRc == IntPtr.Zero)
            {
                return;
            }

            if (!wglSwapBuffers(this.hDc))
            {
                throw new ApplicationException("wglSwapBuffers() failed!", new Win32Exception());
            }
        }

        public override Size BufferSize => this.control?.Size ?? Size.Empty;

        private void ControlResized(object sender, EventArgs e)
        {
            if (this.IsDisposed)
            {
                return;
            }

            OnBufferSizeChanged(); // Notify the change with event
        }
    }
}
