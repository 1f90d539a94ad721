/*
 * Keeps a render window's rectangle equal to its render target's buffer size. The constructor
 * starts the window at the origin with the buffer's size and subscribes Resize to
 * BufferSizeChanged. Dispose(true) unsubscribes Resize again.
 */
using System;
using System.Drawing;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.OldCommon;
using Tao.OpenGl;

namespace Zennorio.View
{
	/// <summary>
	/// Window that resizes based on targets buffer size.
	/// </summary>
	internal class AutoResizingWindow : RenderWindow, IDisposableObject, IDisposable
	{
		#region Construction

		internal AutoResizingWindow(RenderTarget target)
			: base(target, new Rectangle(Point.Empty, target.BufferSize))
		{
			target.BufferSizeChanged += Resize;
		}

		#endregion

		#region Dispose

		public bool IsDisposed
		{
			get { return m_bIsDisposed; }
		}

		public event DisposingEventHandler Disposing;
		protected void RaiseDisposing(bool bIsDisposeCall)
		{
			if (Disposing != null)
			{
				Disposing(this, new DisposingEventArgs(bIsDisposeCall));
				// Clearing the handler list means Disposing fires at most once, even if
				// RaiseDisposing is called again.
				Disposing = null;
			}
		}

		~AutoResizingWindow()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool bIsDisposing)
		{
			if (!m_bIsDisposed)
			{
				RaiseDisposing(bIsDisposing);

				if (bIsDisposing)
				{
					if (RenderTarget != null)
					{
						RenderTarget.BufferSizeChanged -= Resize;
					}
				}
				
				m_bIsDisposed = true;
			}
		}

		private bool m_bIsDisposed;

		#endregion

		#region Core

		private void Resize(object sender, EventArgs e)
		{
			Rectangle = new Rectangle(Point.Empty, RenderTarget.BufferSize);
			// Only an active window is Reset. An inactive one just takes the new rectangle.
			if (IsActive)
			{
				Reset();
			}
		}

		#endregion
	}
}
