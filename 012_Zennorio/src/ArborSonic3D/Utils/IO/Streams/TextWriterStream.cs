/*
 * Adapts any TextWriter to TextOutputStreamBase by passing string writes, char-range writes, Flush
 * and Close on to the writer. The constructors offer the same newline and format-provider choices
 * as the base class, and the wrapping options default to None. Dispose closes and/or disposes the
 * writer only when the options allow it, then drops the writer. WriteLine in the base class writes
 * this stream's NewLine string, not the writer's own NewLine.
 */
using Zennorio.ArborSonic3D.Utils.Validation;
using System;
using System.IO;

namespace Zennorio.ArborSonic3D.Utils.IO.Streams
{
    /// <summary>
    /// The type parameter lets the TextWriter property return the concrete writer type, such as
    /// StringWriter, without a cast.
    /// </summary>
    internal class TextWriterStream<TTextWriter> : TextOutputStreamBase where TTextWriter : TextWriter
    {
        private TTextWriter writer;
        private StreamWrappingOptions wrapperOptions;
        /// <summary>
        /// Set by Close or Dispose, and read by IsOpen; once it is set, the base class's Dispose
        /// does not call Close again.
        /// </summary>
        private bool writerDisposed;

        public TextWriterStream(TTextWriter writer)
            : this(writer, StreamWrappingOptions.None)
        {
        }

        public TextWriterStream(TTextWriter writer, StreamWrappingOptions wrapping_options)
            : base()
        {
            Ensure.IsNotNull(writer, "writer");
            this.writer = writer;
            this.WrappingOptions = wrapping_options;
        }

        public TextWriterStream(TTextWriter writer, string new_line)
            : base(new_line)
        {
            Ensure.IsNotNull(writer, "writer");
            this.writer = writer;
            this.WrappingOptions = StreamWrappingOptions.None;
        }

        public TextWriterStream(TTextWriter writer, StreamWrappingOptions wrapping_options, string new_line)
            : base(new_line)
        {
            Ensure.IsNotNull(writer, "writer");
            this.writer = writer;
            this.WrappingOptions = wrapping_options;
        }

        public TextWriterStream(TTextWriter writer, string new_line, IFormatProvider format_provider)
            : base(new_line, format_provider)
        {
            Ensure.IsNotNull(writer, "writer");
            this.writer = writer;
            this.WrappingOptions = StreamWrappingOptions.None;
        }

        public TextWriterStream(TTextWriter writer, StreamWrappingOptions wrapping_options, string new_line, IFormatProvider format_provider)
            : base(new_line, format_provider)
        {
            Ensure.IsNotNull(writer, "writer");
            this.writer = writer;
            this.WrappingOptions = wrapping_options;
        }

        protected override void Dispose(bool bIsDisposing)
        {
            if (!this.IsDisposed)
            {
                RaiseDisposing(bIsDisposing);

                if (bIsDisposing)
                {
                    // When CanClose and CanDispose are both set, Close marks the writer as
                    // released, so the CanDispose branch does not dispose it a second time.
                    if (((wrapperOptions & StreamWrappingOptions.CanClose) == StreamWrappingOptions.CanClose) && this.IsOpen)
                    {
                        this.Close();
                    }

                    if (((wrapperOptions & StreamWrappingOptions.CanDispose) == StreamWrappingOptions.CanDispose) && !writerDisposed)
                    {
                        writer.Dispose();
                    }
                }

                // Marking the writer as released here, before base.Dispose runs, makes IsOpen
                // false, so the base class does not call Close with a null writer.
                writer = null;
                writerDisposed = true;
            }
            base.Dispose(bIsDisposing);
        }

        #region TextOutputStreamBase Members.

        #region IOutputStreamBase Members.

        public override bool IsOpen
        {
            get
            {
                Ensure.IsNotDisposed(this, "this");
                return !writerDisposed;
            }
        }

        #endregion // IOutputStreamBase Members.

        public override System.Text.Encoding Encoding
        {
            get
            {
                Ensure.IsNotDisposed(this, "this");
                // Reports the wrapped writer's encoding; this stream does not convert text itself.
                return writer.Encoding;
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

        public TTextWriter TextWriter
        {
            get
            {
                Ensure.IsNotDisposed(this, "this");
                return writer;
            }
        }

        public override void Close()
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            // Closes the writer whatever the wrapping options are; those options affect only
            // Dispose.
            writer.Close();
            writerDisposed = true;
        }

        public override void Flush()
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            // Write calls are not buffered by this class; Flush simply passes through to the
            // writer.
            writer.Flush();
        }

        public override void Write(string str)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.IsNotNull(str, "str");
            // The string goes to the writer unchanged, including the NewLine strings that the base
            // class sends through this method.
            writer.Write(str);
        }

        public override void Write(char[] buffer, int iOffset, int iCnt)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.IsNotNull(buffer, "buffer");
            // Here iOffset must be at most buffer.Length - 1, a tighter limit than
            // StringBuilderOutputStream uses; with length 5 and offset 2, iCnt can be at most 3.
            Ensure.IsInRange(iOffset, "iOffset", 0, "0", buffer.Length - 1, "buffer.Length - 1");
            Ensure.IsInRange(iCnt, "iCnt", 0, "0", buffer.Length - iOffset, "buffer.Length - iOffset");
            writer.Write(buffer, iOffset, iCnt);
        }

        #endregion // TextOutputStreamBase Members.
    }
}
