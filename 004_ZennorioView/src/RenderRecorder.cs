/*
 * Wraps a single OpenGL display list: rendering done between StartRecording and StopRecording is
 * captured, and Replay plays it back. Changed marks when the list needs re-recording; recording
 * clears it and SetChanged raises it.
 */
using System;
using Tao.OpenGl;
using Zennorio.ArborSonic3D.Utils;

namespace Zennorio.View
{
	public sealed class RenderRecorder : DisposableObject {

		private int dlIndex;


		public RenderRecorder() {
			dlIndex = Gl.glGenLists(1);
			if (dlIndex == 0) {
				throw new ApplicationException("glGenLists(1) failed. Must have an active RenderTarget.");
			}
			// Records an empty list so Replay is valid before the first real recording; Changed is
			// then set again because StopRecording cleared it.
			Clear();
			Changed = true;
		}



		public bool Changed { get; private set; }

		public void SetChanged() {
			Changed = true;
		}



		public void StartRecording(bool record_and_render) {
			Gl.glNewList(
				dlIndex,
				record_and_render
					? Gl.GL_COMPILE_AND_EXECUTE
					: Gl.GL_COMPILE);
		}


		public void StartRecording() {
			StartRecording(false);
		}


		public void StopRecording() {
			Gl.glEndList();
			Changed = false;
		}


		public void Clear() {
			StartRecording();
			StopRecording();
		}


		public void Record(IRenderer rnd) {
			// Compile only: the renderer's GL calls are stored but not drawn until Replay. A null
			// renderer leaves an empty list.
			StartRecording(false);
			if (rnd != null) {
				rnd.Render();
			}
			StopRecording();
		}


		public void Record(IRenderer rnd, bool record_and_render) {
			StartRecording(record_and_render);
			if (rnd != null) {
				rnd.Render();
			}
			StopRecording();
		}


		public void Replay() {
			Gl.glCallList(dlIndex);
		}


		protected override void Dispose(bool bIsDisposing) {
			//few containers call owned objects to dispose
			if (!IsDisposed)
			{
				if (bIsDisposing && dlIndex != 0)
				{
					try
					{
						Gl.glDeleteLists(dlIndex, 1);
					}
					catch (AccessViolationException)
					{
						// see devel-notes
					}
					// Zeroed so a second Dispose does not delete the list again.
					dlIndex = 0;
				}
			}
			base.Dispose(bIsDisposing);
		}
	}

}
