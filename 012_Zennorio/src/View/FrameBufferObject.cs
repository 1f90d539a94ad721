using System;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Info;
using Tao.OpenGl;

using System.Drawing;
using System.Drawing.Imaging;


namespace Zennorio.View
{
	/// <summary>
	/// A framebuffer object which can be used as an output surface of a rendering processes.
	/// </summary>
	class FrameBufferObject : IDisposableObject
	{
		private bool m_bIsDisposed = false;

		/// <summary>
		/// Gets a value indicating whether the buffer object is disposed (aka destroyed).
		/// </summary>
		public bool IsDisposed
		{
			get { return m_bIsDisposed; }
		}

		/// <summary>
		/// The event is raised before the buffer object is being disposed.
		/// </summary>
		public event DisposingEventHandler Disposing;

		/// <summary>
		/// Raises the <see cref="Disposing"/> event.
		/// </summary>
		/// <param name="bIsDisposeCall">
		/// Indicates whether the <see cref="FrameBufferObject.Dispose()"/> method was called explicitly or
		/// implicitly (via destructor).
		/// </param>
		protected void RaiseDisposing(bool bIsDisposeCall)
		{
			if (Disposing != null)
			{
				Disposing(this, new DisposingEventArgs(bIsDisposeCall));
				// The handlers are dropped after firing, so they run at most once and the
				// subscribers are no longer referenced.
				Disposing = null;
			}
		}

		/// <summary>
		/// Destroys the buffer object.
		/// </summary>
		~FrameBufferObject()
		{
			Dispose(false);
		}

		/// <summary>
		/// Implements the <see cref="System.IDisposable"/> interface.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// Once explicitly disposed, the finalizer is skipped so the GL cleanup is not
			// repeated.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Destroys the buffer object.
		/// </summary>
		/// <param name="bIsDisposing">Indicates whether the method is called by <see cref="FrameBufferObject.Dispose()"/>.</param>
		protected virtual void Dispose(bool bIsDisposing)
		{
			// When this runs from the finalizer, it runs on the GC thread, where the GL context is
			// normally not current; the delete calls then cannot be relied on to free anything.
			if (!m_bIsDisposed)
			{
				RaiseDisposing(bIsDisposing);

				// A zero id means the object was never generated, so only objects that were
				// created get deleted.
				if (tex_id != 0)
				{
					// unbind the texture
					Gl.glBindTexture(Gl.GL_TEXTURE_2D, 0);
					Gl.glDeleteTextures(1, ref tex_id);
				}
				if (rb_depth_id != 0)
				{
					// unbind the depth buffer
					Gl.glBindRenderbufferEXT(Gl.GL_RENDERBUFFER_EXT, 0);
					Gl.glDeleteRenderbuffersEXT(1, ref rb_depth_id);
				}
				if (fbo_id != 0)
				{
					// unbind the framebuffer object
					Gl.glBindFramebufferEXT(Gl.GL_FRAMEBUFFER_EXT, 0);
					Gl.glDeleteFramebuffersEXT(1, ref fbo_id);
				}

				m_bIsDisposed = true;
			}
		}

		#region TaoFramework-specific implementation
		private int fbo_id;
		private int tex_id;
		private int rb_depth_id;
		private int width;
		private int height;
		/// <summary>
		/// Initializes the necessary extensions and functions required.
		/// </summary>
		static FrameBufferObject()
		{
			// Reloads the GL entry points so the EXT framebuffer functions can be called; this
			// needs a current GL context the first time the type is used.
			Gl.ReloadFunctions();
		}
		/// <summary>
		/// Initializes a new framebuffer object with the specified size. 
		/// </summary>
		/// <param name="width">The width of the buffer area in pixels.</param>
		/// <param name="height">The height of the buffer area in pixels.</param>
		public FrameBufferObject(int width, int height)
		{
			this.width = width;
			this.height = height;
			// Checked before any GL object is generated, so a failure here leaves nothing to clean
			// up.
			if (!Gl.IsExtensionSupported("GL_EXT_framebuffer_object"))
			{
				throw new NotSupportedException("OpenGL FBO extension not supported.").DecorateException();
			}
			// create a framebuffer object
			Gl.glGenFramebuffersEXT(1, out fbo_id);
			Gl.glBindFramebufferEXT(Gl.GL_FRAMEBUFFER_EXT, fbo_id);

			// create the texture in which the rendering to take place
			Gl.glGenTextures(1, out tex_id);
			Gl.glBindTexture(Gl.GL_TEXTURE_2D, tex_id);
			// Null data only allocates width x height RGBA storage, which the rendering then
			// fills.
			Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGBA, width, height, 0, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, (object)null);

			// create the depth buffer
			Gl.glGenRenderbuffersEXT(1, out rb_depth_id);
			Gl.glBindRenderbufferEXT(Gl.GL_RENDERBUFFER_EXT, rb_depth_id);
			// Has the same size as the color texture; attachments of different sizes make the
			// framebuffer incomplete.
			Gl.glRenderbufferStorageEXT(Gl.GL_RENDERBUFFER_EXT, Gl.GL_DEPTH_COMPONENT, this.width, this.height);
			// associate texture and depth buffer with FBO
			Gl.glFramebufferTexture2DEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_COLOR_ATTACHMENT0_EXT, Gl.GL_TEXTURE_2D, tex_id, 0);
			Gl.glFramebufferRenderbufferEXT(Gl.GL_FRAMEBUFFER_EXT, Gl.GL_DEPTH_ATTACHMENT_EXT, Gl.GL_RENDERBUFFER_EXT, rb_depth_id);

			// check FBO status
			if (Gl.glCheckFramebufferStatusEXT(Gl.GL_FRAMEBUFFER_EXT) != Gl.GL_FRAMEBUFFER_COMPLETE_EXT)
			{
				throw new ApplicationException("Failed to setup FBO.").DecorateException();
			}
		}

		/// <summary>
		/// Gets the width of the buffer area.
		/// </summary>
		public int Width
		{
			get { return width; }
		}

		/// <summary>
		/// Gets the height of the buffer area.
		/// </summary>
		public int Height
		{
			get { return height; }
		}

		/// <summary>
		/// Copies the contents of the buffer area to a <see cref="Bitmap"/> instance.
		/// </summary>
		/// <param name="bmp">
		/// The <see cref="Bitmap"/> instance to be used or null if a new <see cref="Bitmap"/> should be created.
		/// If not null, <paramref name="bmp"/> must have the same width and height as the buffer area.
		/// </param>
		/// <returns>
		/// The input <paramref name="bmp"/> instance or the newly created <see cref="Bitmap"/> if <paramref name="bmp"/> is null.
		/// </returns>
		virtual public Bitmap CopyBuffer(Bitmap bmp)
		{
			if (bmp == null)
			{
				bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			}
			else if (bmp.Width != width || bmp.Height != height)
			{
				throw new ArgumentException("Bitmap size must match buffer size.");
			}
			// The bitmap format is 32bpp ARGB, which in memory is B, G, R, A, so reading GL_BGRA
			// fills it byte for byte.
			BitmapData bmp_data = bmp.LockBits(new Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			// Reads from whatever framebuffer is currently bound, not necessarily this one.
			Gl.glReadPixels(0, 0, width, height, Gl.GL_BGRA, Gl.GL_UNSIGNED_BYTE, bmp_data.Scan0);
			bmp.UnlockBits(bmp_data);
			// OpenGL rows start at the bottom; a 180 degree rotation followed by a horizontal flip
			// amounts to a vertical flip, which puts the image upright.
			bmp.RotateFlip(RotateFlipType.Rotate180FlipX);

			return bmp;
		}
		#endregion
	}
}
