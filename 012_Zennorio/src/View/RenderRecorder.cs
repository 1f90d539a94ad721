/*
 * Wraps one OpenGL display list. Commands issued between StartRecording and StopRecording, or by a
 * renderer passed to Record, are stored and later run by Replay. Changed is true after
 * construction or SetChanged and false after each recording, so callers can tell when to record
 * again. The list id is released on Dispose.
 */
using System;

using Tao.OpenGl;

using Zennorio.ArborSonic3D.Utils;

namespace Zennorio.View
{
    using Gl = Tao.OpenGl.Gl;

    sealed class RenderRecorder : DisposableObject
    {
        int dlIndex;

        public RenderRecorder()
        {
            // Needs a current GL context; an id of 0 means the allocation failed.
            dlIndex = Gl.glGenLists(1);

            if (dlIndex == 0)
            {
                throw new ApplicationException(
                  "glGenLists(1) failed. Must have an active RenderTarget."
                );
            }

            // Recording an empty list first makes Replay valid before any content is recorded.
            // Changed is then set back to true because StopRecording cleared it.
            Clear();
            Changed = true;
        }

        public bool Changed { get; private set; }

        public void SetChanged()
        {
            Changed = true;
        }

        public void StartRecording(bool record_and_render)
        {
            // GL_COMPILE_AND_EXECUTE also runs the commands while storing them, so the first pass
            // is drawn at once.
            Gl.glNewList(
              dlIndex, record_and_render ? Gl.GL_COMPILE_AND_EXECUTE : Gl.GL_COMPILE
            );
        }

        public void StartRecording()
        {
            StartRecording(false);
        }

        public void StopRecording()
        {
            Gl.glEndList();

            Changed = false;
        }

        public void Clear()
        {
            StartRecording();
            StopRecording();
        }

        public void Record(IRenderer rnd)
        {
            StartRecording(false);

            // A null renderer still records an empty list, which clears the previous content.
            if (rnd != null)
            {
                rnd.Render();
            }

            StopRecording();
        }

        public void Record(IRenderer rnd, bool record_and_render)
        {
            StartRecording(record_and_render);

            if (rnd != null)
            {
                rnd.Render();
            }

            StopRecording();
        }

        public void Replay()
        {
            Gl.glCallList(dlIndex);
        }

        protected override void Dispose(bool bIsDisposing)
        {
            if (!IsDisposed)
            {
                if (bIsDisposing)
                {
                    if (dlIndex != 0)
                    {
                        try
                        {
                            Gl.glDeleteLists(dlIndex, 1);
                        }
                        catch (AccessViolationException)
                        {
                            // The display list ID may already be invalid for the driver,
                            // deleting it then causes an access violation.
                        }

                        // Zeroing the id keeps a second disposal from deleting it again.
                        dlIndex = 0;
                    }
                }
            }

            base.Dispose(bIsDisposing);
        }
    }
}
