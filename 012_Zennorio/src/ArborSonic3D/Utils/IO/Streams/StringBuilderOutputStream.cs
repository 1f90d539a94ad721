/*
 * A text output stream that appends everything written to a StringBuilder, either a new one or one
 * the caller supplies. TextOutputStreamBase turns typed writes, format strings and WriteLine into
 * calls to Write(string), so this class implements only string writes and char-range writes. The
 * stream always reports itself open, and Close and Flush only check for disposal, so writing still
 * works after Close.
 */
using Zennorio.ArborSonic3D.Utils.Validation;
using System;
using System.Text;

namespace Zennorio.ArborSonic3D.Utils.IO.Streams
{
    internal class StringBuilderOutputStream : TextOutputStreamBase
    {
        private StringBuilder sb;

        public StringBuilderOutputStream()
        {
            sb = new StringBuilder();
        }

        /// <summary>
        /// The caller's builder is kept by reference, so text written through this stream appears
        /// directly in that builder.
        /// </summary>
        public StringBuilderOutputStream(StringBuilder sb)
        {
            Ensure.IsNotNull(sb, "sb");
            this.sb = sb;
        }

        public StringBuilderOutputStream(string new_line)
            : base(new_line)
        {
            sb = new StringBuilder();
        }

        public StringBuilderOutputStream(StringBuilder sb, string new_line)
            : base(new_line)
        {
            Ensure.IsNotNull(sb, "sb");
            this.sb = sb;
        }

        public StringBuilderOutputStream(string new_line, IFormatProvider format_provider)
            : base(new_line, format_provider)
        {
            sb = new StringBuilder();
        }

        public StringBuilderOutputStream(StringBuilder sb, string sNewLine, IFormatProvider formatProvider)
            : base(sNewLine, formatProvider)
        {
            Ensure.IsNotNull(sb, "sb");
            this.sb = sb;
        }

        /// <summary>
        /// Only the reference to the builder is dropped; a caller-supplied builder keeps the text
        /// already appended to it.
        /// </summary>
        protected override void Dispose(bool bIsDisposing)
        {
            if (!this.IsDisposed)
            {
                RaiseDisposing(bIsDisposing);

                sb = null;
            }
            base.Dispose(bIsDisposing);
        }

        /// <summary>
        /// Always true, so the open checks in the base class's Write(char[]) and format-string
        /// writes always pass.
        /// </summary>
        public sealed override bool IsOpen
        {
            get
            {
                Ensure.IsNotDisposed(this, "this");
                return true;
            }
        }

        public sealed override Encoding Encoding
        {
            get
            {
                Ensure.IsNotDisposed(this, "this");
                // Encoding.Unicode is UTF-16 little-endian, which is the same form .NET uses for
                // strings in memory.
                return Encoding.Unicode;
            }
        }

        public StringBuilder StringBuilder
        {
            get
            {
                Ensure.IsNotDisposed(this, "this");
                return sb;
            }
        }

        public override void Close()
        {
            Ensure.IsNotDisposed(this, "this");
        }

        public override void Flush()
        {
            Ensure.IsNotDisposed(this, "this");
        }

        /// <summary>
        /// This has no open check, which is consistent with IsOpen always being true.
        /// </summary>
        public override void Write(string str)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.IsNotNull(str, "str");

            sb.Append(str);
        }

        public override void Write(char[] buffer, int iOffset, int iCnt)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.IsNotNull(buffer, "buffer");
            // The offset may equal buffer.Length, so an empty write with iCnt 0 is accepted.
            Ensure.IsInRange(iOffset, "iOffset", 0, "0", buffer.Length, "buffer.Length");
            // With a buffer of length 10 and iOffset 4, iCnt can be at most 6, which covers the
            // characters at indexes 4 through 9.
            Ensure.IsInRange(iCnt, "iCnt", 0, "0", buffer.Length - iOffset, "buffer.Length - iOffset");

            sb.Append(buffer, iOffset, iCnt);
        }
    }
}
