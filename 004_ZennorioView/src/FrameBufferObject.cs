/*
 * Creates an off-screen OpenGL render target, a framebuffer object with an RGBA texture as color
 * attachment and a same-sized depth renderbuffer, and copies its pixels into a Bitmap. The
 * constructor leaves the framebuffer bound, so following drawing and the glReadPixels in
 * CopyBuffer act on it until another framebuffer is bound. Dispose deletes the three GL objects
 * once, raising Disposing first, and GetMaxFrameSize reports the largest size the current context
 * accepts.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Tao.OpenGl;
using Zennorio.ArborSonic3D.Utils;

namespace Zennorio.View
{
    public class FrameBufferObject : IDisposableObject
    {
        /// <summary>
        /// Runs once before the class is first used, so the EXT framebuffer functions called by the
        /// constructor and Dispose are loaded.
        /// </summary>
        static FrameBufferObject()
        {
            // reload the OpenGL entry points, including the fbo-related functions
            Gl.ReloadFunctions();
        }

        private bool m_bIsDisposed = false;

        /// <summary>
        /// GL object names; 0 means none was created, and Dispose skips deleting any that stay 0.
        /// </summary>
        private int fbo_id = 0;
        private int tex_id = 0;
        private int rb_depth_id = 0;

        private int width = 0;
        private int height = 0;

        public FrameBufferObject(int width, int height)
        {
            this.width = width;
            this.height = height;

            if (!Gl.IsExtensionSupported("GL_EXT_framebuffer_object"))
                throw new NotSupportedException("OpenGL FBO extension not supported.");

            // setup framebuffer
            Gl.glGenFramebuffersEXT(1, out this.fbo_id);
            Gl.glBindFramebufferEXT(Gl.GL_FRAMEBUFFER_EXT, this.fbo_id);

            // setup texture
            Gl.glGenTextures(1, out this.tex_id);
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, this.tex_id);
            // Passing null allocates width by height texels without uploading data; the texture
            // becomes the color target.
            Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGBA, width, height, 0, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, (object)null);

            // setup render buffer
            Gl.glGenRenderbuffersEXT(1, out this.rb_depth_id);
            Gl.glBindRenderbufferEXT(Gl.GL_RENDERBUFFER_EXT, this.rb_depth_id);
            Gl.glRenderbufferStorageEXT(Gl.GL_RENDERBUFFER_EXT, Gl.GL_DEPTH_COMPONENT, this.width, this.height);

            // attach texture and render buffer to FBO
            Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT, Gl.GL_TEXTURE_2D, this.tex_id, 0);
            Gl.glFramebufferRenderbufferEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_DEPTH_ATTACHMENT_EXT, Gl.GL_RENDERBUFFER_EXT, this.rb_depth_id);

            // test fbo
            if (Gl.glCheckFramebufferStatusEXT(Gl.GL_FRAMEBUFFER_EXT) != Gl.GL_FRAMEBUFFER_COMPLETE_EXT)
            {
                // Any status other than complete is treated as failure here.
                throw new System.ApplicationException("Failed to setup FBO.");
            }
        }

        #region IDisposable Members

        public bool IsDisposed { get { return m_bIsDisposed; } }
        public event DisposingEventHandler Disposing;
        /// <summary>
        /// Handlers run at most once, because the event is cleared after raising it.
        /// </summary>
        protected void RaiseDisposing(bool bIsDisposeCall)
        {
            if (this.Disposing != null)
            {
                this.Disposing(this, new DisposingEventArgs(bIsDisposeCall));
                this.Disposing = null;
            }
        }

        ~FrameBufferObject()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The m_bIsDisposed flag makes repeated calls do nothing. Each object is unbound before it
        /// is deleted, in the order texture, renderbuffer, framebuffer, after which the default
        /// framebuffer is bound.
        /// </summary>
        protected virtual void Dispose(bool bIsDisposing)
        {
            if (!m_bIsDisposed)
            {
                RaiseDisposing(bIsDisposing);

                // free textrure
                if (this.tex_id != 0)
                {
                    Gl.glBindTexture(Gl.GL_TEXTURE_2D, 0);
                    Gl.glDeleteTextures(1, ref this.tex_id);
                }

                // free renderbuffer
                if (this.rb_depth_id != 0)
                {
                    Gl.glBindRenderbufferEXT(Gl.GL_RENDERBUFFER_EXT, 0);
                    Gl.glDeleteRenderbuffersEXT(1, ref this.rb_depth_id);
                }

                // free framebuffer
                if (this.fbo_id != 0)
                {
                    Gl.glBindFramebufferEXT(Gl.GL_FRAMEBUFFER_EXT, 0);
                    Gl.glDeleteFramebuffersEXT(1, ref this.fbo_id);
                }

                m_bIsDisposed = true;
            }
        }
        #endregion

        public int Width    { get { return width; } }
        public int Height   { get { return height; } }

        /// <summary>
        /// Passing null gets a new 32-bit ARGB bitmap; a given bitmap is filled in place and must
        /// match Width and Height, otherwise an ArgumentException is thrown.
        /// </summary>
        public virtual Bitmap CopyBuffer(Bitmap bmp)
        {
            if (bmp == null)
                bmp = new Bitmap(this.width, this.height, PixelFormat.Format32bppArgb);
            else if (bmp.Width != this.width || bmp.Height != this.height)
                throw new System.ArgumentException("Bitmap size must match buffer size.");

            BitmapData bitmap_data = bmp.LockBits(
                new Rectangle(0, 0, this.width, this.height),
                ImageLockMode.WriteOnly,
                PixelFormat.Format32bppArgb);
                // GL_BGRA with unsigned bytes matches the byte order Format32bppArgb stores in
                // memory, four bytes per pixel, so rows go straight into the locked bits.
                Gl.glReadPixels(0, 0, this.width, this.height, Gl.GL_BGRA, Gl.GL_UNSIGNED_BYTE, bitmap_data.Scan0);
            bmp.UnlockBits(bitmap_data);
            // glReadPixels fills rows from the bottom of the frame upward; Rotate180FlipX equals a
            // vertical flip and puts the top row first.
            bmp.RotateFlip(RotateFlipType.Rotate180FlipX); // flip due to OpenGL inverted coord system

            return bmp;
        }

        /// <summary>
        /// Each dimension is the smallest of the texture limit, the renderbuffer limit and that
        /// axis of the viewport limit. Example: limits 16384 and 16384 with a viewport limit of
        /// 16384 by 8192 give (16384, 8192).
        /// </summary>
        public static (int frame_width, int frame_height) GetMaxFrameSize()
        {
            Gl.glGetIntegerv(Gl.GL_MAX_TEXTURE_SIZE, out int max_texSize);
            Gl.glGetIntegerv(Gl.GL_MAX_RENDERBUFFER_SIZE_EXT, out int max_rbSize);
            int[] max_viewportDim = new int[2];
            Gl.glGetIntegerv(Gl.GL_MAX_VIEWPORT_DIMS, max_viewportDim);

            return (System.Math.Min(System.Math.Min(max_texSize, max_rbSize), max_viewportDim[0]),
                    System.Math.Min(System.Math.Min(max_texSize, max_rbSize), max_viewportDim[1]));
        }
    }
}
