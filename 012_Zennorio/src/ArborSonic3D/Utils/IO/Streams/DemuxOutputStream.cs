/*
 * Sends each written item, and each Flush, Close and Dispose, to every child output stream held in
 * the list this class inherits. The StreamWrappingOptions flags decide whether Close and Dispose
 * reach the children, while Write and Flush always do. Once closed, the demux stays closed, and
 * any child inserted after that is closed on insertion so that it matches. Dispose closes the
 * demux first if it is still open, then disposes the children if allowed, and always empties the
 * list.
 */
using Zennorio.ArborSonic3D.Utils.Collections;
using Zennorio.ArborSonic3D.Utils.IO.Streams;
using Zennorio.ArborSonic3D.Utils.Validation;
using System;

namespace Zennorio.ArborSonic3D.Utils.IO.Streams
{
    internal class DemuxOutputStream<T> : ZennorioList<IOutputStream<T>>, IOutputStream<T>
    {
        private StreamWrappingOptions wrappingOptions;
        /// <summary>
        /// Starts true and is set to false only by Close, and nothing sets it back, so a closed
        /// demux cannot be reopened.
        /// </summary>
        private bool bIsOpen = true;

        public DemuxOutputStream(StreamWrappingOptions wrappingOptions)
        {
            this.wrappingOptions = wrappingOptions;
        }

        private bool m_bIsDisposed;
        public bool IsDisposed
        {
            get
            {
                return m_bIsDisposed;
            }
        }

        public event DisposingEventHandler Disposing;

        /// <summary>
        /// The handler list is cleared after it is invoked, so each subscriber is called at most
        /// once and its reference is released.
        /// </summary>
        protected void RaiseDisposing(bool bIsDisposeCall)
        {
            if (Disposing != null)
            {
                Disposing(this, new DisposingEventArgs(bIsDisposeCall));
                Disposing = null;
            }
        }

        /// <summary>
        /// Passes false so the finalizer path skips closing, disposing and clearing the children
        /// and only marks the object as disposed.
        /// </summary>
        ~DemuxOutputStream()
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
                    // Closing is skipped if the stream was already closed by an earlier Close
                    // call, so Dispose after Close still reaches the children.
                    if (bIsOpen) Close();

                    // Children are disposed only under CanDispose, but Clear below drops them from
                    // the list in every case.
                    if ((wrappingOptions & StreamWrappingOptions.CanDispose) == StreamWrappingOptions.CanDispose)
                    {
                        foreach (IOutputStream<T> chld in this)
                        {
                            chld.Dispose();
                        }
                    }
                    Clear();
                }

                m_bIsDisposed = true;
            }
        }

        /// <summary>
        /// Like Write and Close, this throws StreamClosedException once Close has run, even though
        /// the children themselves may still be open.
        /// </summary>
        public void Flush()
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);

            foreach (IOutputStream<T> chld in this)
            {
                chld.Flush();
            }
        }

        public bool IsOpen
        {
            get
            {
                Ensure.IsNotDisposed(this, "this");
                return bIsOpen;
            }
        }

        public void Close()
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);

            // Without CanClose the children stay open, but the demux still counts itself as closed
            // and rejects further writes.
            if ((wrappingOptions & StreamWrappingOptions.CanClose) == StreamWrappingOptions.CanClose)
            {
                foreach (IOutputStream<T> chld in this)
                {
                    chld.Close();
                }
            }
            bIsOpen = false;
        }

        /// <summary>
        /// The same item goes to each child in list order; if one child throws, the loop stops and
        /// later children do not receive the item.
        /// </summary>
        public void Write(T obj)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);

            foreach (IOutputStream<T> chld in this)
            {
                chld.Write(obj);
            }
        }

        /// <summary>
        /// A child must be non-null and open when added; if the demux is already closed, the child
        /// is closed here whatever the CanClose flag says.
        /// </summary>
        public override void Insert(int index, IOutputStream<T> item)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.IsNotNull(item, "item");
            Ensure.That<IStreamBase>(item, "item", StreamConditions.IsOpen);
            if (!bIsOpen) item.Close();
            base.Insert(index, item);
        }

        /// <summary>
        /// Routes index assignment through Insert so a replacement gets the same null, open and
        /// closed handling; when iIndex is not below Count, nothing is removed first.
        /// </summary>
        protected override void Setter(int iIndex, IOutputStream<T> value)
        {
            if (iIndex < this.Count) this.RemoveAt(iIndex);
            Insert(iIndex, value);
        }

        /// <summary>
        /// Changing the flags affects only later Close and Dispose calls.
        /// </summary>
        public StreamWrappingOptions WrappingOptions
        {
            get
            {
                Ensure.IsNotDisposed(this, "this");
                return wrappingOptions;
            }
            set
            {
                Ensure.IsNotDisposed(this, "this");
                wrappingOptions = value;
            }
        }
    }
}
