/*
 * Wraps a System.IO.TextReader as a text input stream. Before each read it checks that the stream
 * is not disposed, is open, and is not at its end, then passes the read to the reader. The
 * wrapping options decide whether disposing the wrapper also closes and/or disposes the reader;
 * with None the reader is left as it is. End detection uses Peek only when the caller says the
 * underlying stream can seek; otherwise IsAtEnd is always false, and the end shows up in what the
 * reader calls return.
 */
using Zennorio.ArborSonic3D.Utils.Validation;
using System.IO;

namespace Zennorio.ArborSonic3D.Utils.IO.Streams
{
    internal class TextReaderStream : DisposableObject, ITextInputStream
    {
        private TextReader reader;
        private StreamWrappingOptions wrapperOptions;
        /// <summary>
        /// Set by Close or Dispose; IsOpen returns the negation of this flag.
        /// </summary>
        private bool readerDisposed;
        /// <summary>
        /// TextReader.Peek returns -1 both at the end and when the reader cannot peek, so Peek is
        /// trusted only when the caller sets this flag.
        /// </summary>
        private bool seekingSupported;

        public TextReaderStream(TextReader reader, bool base_stream_can_seek)
            : this(reader, base_stream_can_seek, StreamWrappingOptions.None)
        {
        }

        public TextReaderStream(TextReader reader, bool base_stream_can_seek, StreamWrappingOptions wrapping_options)
            : base()
        {
            Ensure.IsNotNull(reader, "reader");
            this.reader = reader;
            this.WrappingOptions = wrapping_options;
            seekingSupported = base_stream_can_seek;
        }

        protected override void Dispose(bool bIsDisposing)
        {
            if (!this.IsDisposed)
            {
                RaiseDisposing(bIsDisposing);

                if (bIsDisposing)
                {
                    // Close sets readerDisposed, so when both CanClose and CanDispose are set the
                    // CanDispose branch is skipped; TextReader.Close already releases the reader.
                    if (((wrapperOptions & StreamWrappingOptions.CanClose) == StreamWrappingOptions.CanClose) && this.IsOpen)
                    {
                        this.Close();
                    }

                    if (((wrapperOptions & StreamWrappingOptions.CanDispose) == StreamWrappingOptions.CanDispose) && !readerDisposed)
                    {
                        reader.Dispose();
                    }
                }

                // This runs on the finalizer path too, so the wrapper drops its reference even
                // when it leaves the reader itself alone.
                reader = null;
                readerDisposed = true;
            }
            base.Dispose(bIsDisposing);
        }

        #region ITextInputStream Members

        public bool IsOpen
        {
            get
            {
                Ensure.IsNotDisposed(this, "this");
                return !readerDisposed;
            }
        }

        public bool IsAtEnd
        {
            get
            {
                Ensure.IsNotDisposed(this, "this");
                Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
                // Peek does not consume a character, so checking IsAtEnd does not change what the
                // next read returns.
                return seekingSupported ? reader.Peek() == -1 : false;
            }
        }

        public StreamWrappingOptions WrappingOptions
        {
            get
            {
                Ensure.IsNotDisposed(this, "this");
                return wrapperOptions;
            }
            set
            {
                Ensure.IsNotDisposed(this, "this");
                wrapperOptions = value;
            }
        }

        public TextReader TextReader
        {
            get
            {
                Ensure.IsNotDisposed(this, "this");
                return reader;
            }
        }

        public void Close()
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            // Closes the reader whatever the wrapping options are; those options affect only
            // Dispose.
            reader.Close();
            readerDisposed = true;
        }

        public void Read(out string str)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);
            // ReadLine removes the line terminator; when the end is not detected beforehand, it
            // returns null instead of throwing.
            str = reader.ReadLine();
        }

        public void Read(out char ch)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);
            int value = reader.Read();
            // The end can still be reached here when seeking is not flagged, so it is reported as
            // an exception rather than cast to a char.
            if (value == -1)
            {
                throw new EndOfStreamException();
            }
            ch = (char)value;
        }

        public int Read(char[] buffer, int iOffset, int iCnt)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);
            Ensure.IsNotNull(buffer, "buffer");
            // With a buffer of length 8 and iOffset 3, iCnt can be at most 5; the reader may
            // return fewer characters, and returns 0 at the end.
            Ensure.IsInRange(iOffset, "iOffset", 0, "0", buffer.Length - 1, "buffer.Length - 1");
            Ensure.IsInRange(iCnt, "iCnt", 0, "0", buffer.Length - iOffset, "buffer.Length - iOffset");

            return reader.Read(buffer, iOffset, iCnt);
        }

        public string ReadToEnd()
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);
            // Returns everything left in the reader, starting from the current position.
            return reader.ReadToEnd();
        }

        #endregion // ITextInputStream Members.
    }
}
