/*
 * An abstract base for text output streams. Subclasses supply the open state, the encoding, Close,
 * Flush, and two raw writes: one for a string and one for a char range. Every other write is built
 * from those two. Typed values are turned into text with ToString using the stream's format
 * provider, which is the invariant culture unless one is given. Format strings go through
 * string.Format with the same provider. Each WriteLine variant writes the value and then, as a
 * separate write, the NewLine string.
 */
using Zennorio.ArborSonic3D.Utils.Validation;
using System;
using System.Globalization;
using System.Text;

namespace Zennorio.ArborSonic3D.Utils.IO.Streams
{
    internal abstract class TextOutputStreamBase : DisposableObject, ITextOutputStream
    {
        #region Privates.

        /// <summary>
        /// The NewLine setter enforces that this is neither null nor empty, and the constructor
        /// also goes through that setter.
        /// </summary>
        private string newLine;
        private IFormatProvider formatProvider;

        #endregion

        #region Abstract interface definition.

        public abstract bool IsOpen { get; }

        public abstract Encoding Encoding { get; }

        public abstract void Close();

        public abstract void Flush();

        public abstract void Write(string str);

        public abstract void Write(char[] buffer, int iOffset, int iCnt);

        #endregion // Abstract interface definition.

        #region Constructors/destructors.

        /// <summary>
        /// The defaults are the platform line ending and the invariant culture, so numbers are
        /// formatted the same way on every machine.
        /// </summary>
        protected TextOutputStreamBase()
            : this(Environment.NewLine, CultureInfo.InvariantCulture)
        {
        }

        protected TextOutputStreamBase(string new_line)
            : this(new_line, CultureInfo.InvariantCulture)
        {
        }

        protected TextOutputStreamBase(string new_line, IFormatProvider format_provider)
            : base()
        {
            Ensure.IsNotNull(format_provider, "format_provider");
            // This uses the property rather than the field so the null and empty checks apply; for
            // example, passing "" as new_line throws.
            NewLine = new_line;
            formatProvider = format_provider;
        }

        protected override void Dispose(bool bIsDisposing)
        {
            if (!this.IsDisposed)
            {
                RaiseDisposing(bIsDisposing);

                // IsOpen is the subclass's override. TextWriterStream marks itself closed before
                // it calls this method, so Close is not run a second time on a writer it has
                // already released.
                if (bIsDisposing && this.IsOpen) this.Close();

                formatProvider = null;
                newLine = null;
            }
            base.Dispose(bIsDisposing);
        }

        #endregion // Constructors/destructors.

        #region ITextOutputStream Members.

        public string NewLine
        {
            get
            {
                Ensure.IsNotDisposed(this, "this");
                return newLine;
            }
            set
            {
                Ensure.IsNotDisposed(this, "this");
                Ensure.IsNotNull(value, "value");
                Ensure.IsNotEmpty(value, "value");
                newLine = value;
            }
        }

        public IFormatProvider FormatProvider
        {
            get
            {
                Ensure.IsNotDisposed(this, "this");
                return formatProvider;
            }
        }

        /// <summary>
        /// Writes the whole array through the range overload, using offset 0 and a count of
        /// buffer.Length.
        /// </summary>
        public void Write(char[] buffer)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.IsNotNull(buffer, "buffer");
            Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// string.Format uses the stream's provider; with the invariant culture, Write("{0:N1}",
        /// 1234.5) writes "1,234.5".
        /// </summary>
        public void Write(string format, params object[] args)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.IsNotNull(format, "format");
            Ensure.IsNotNull(args, "args");
            Write(string.Format(formatProvider, format, args));
        }

        public void WriteLine(string format, params object[] args)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.IsNotNull(format, "format");
            Ensure.IsNotNull(args, "args");
            // The formatted text and the newline reach the subclass as two separate Write(string)
            // calls.
            Write(string.Format(formatProvider, format, args));
            Write(newLine);
        }

        #region IBuiltInTypesOutputStream Members.

        /// <summary>
        /// The typed overloads do no disposed or open checks of their own; they depend on the
        /// subclass's Write(string) to make them.
        /// </summary>
        public void Write(char ch)
        {
            Write(ch.ToString(formatProvider));
        }

        public void Write(bool value)
        {
            Write(value.ToString(formatProvider));
        }

        public void Write(byte value)
        {
            Write(value.ToString(formatProvider));
        }

        public void Write(sbyte value)
        {
            Write(value.ToString(formatProvider));
        }

        public void Write(decimal value)
        {
            Write(value.ToString(formatProvider));
        }

        public void Write(double value)
        {
            // Under the default invariant culture, 0.5 is written as "0.5" whatever culture the
            // machine uses.
            Write(value.ToString(formatProvider));
        }

        public void Write(float value)
        {
            Write(value.ToString(formatProvider));
        }

        public void Write(short value)
        {
            Write(value.ToString(formatProvider));
        }

        public void Write(ushort value)
        {
            Write(value.ToString(formatProvider));
        }

        public void Write(int value)
        {
            Write(value.ToString(formatProvider));
        }

        public void Write(uint value)
        {
            Write(value.ToString(formatProvider));
        }

        public void Write(long value)
        {
            Write(value.ToString(formatProvider));
        }

        public void Write(ulong value)
        {
            Write(value.ToString(formatProvider));
        }

        /// <summary>
        /// Writes only the stream's NewLine string, which need not match the platform line ending.
        /// </summary>
        public void WriteLine()
        {
            Write(newLine);
        }

        /// <summary>
        /// A null str is handled by the subclass's Write(string); both subclasses here reject it
        /// with Ensure.IsNotNull.
        /// </summary>
        public void WriteLine(string str)
        {
            Write(str);
            Write(newLine);
        }

        public void WriteLine(char ch)
        {
            Write(ch.ToString(formatProvider));
            Write(newLine);
        }

        public void WriteLine(bool value)
        {
            Write(value.ToString(formatProvider));
            Write(newLine);
        }

        public void WriteLine(byte value)
        {
            Write(value.ToString(formatProvider));
            Write(newLine);
        }

        public void WriteLine(sbyte value)
        {
            Write(value.ToString(formatProvider));
            Write(newLine);
        }

        public void WriteLine(decimal value)
        {
            Write(value.ToString(formatProvider));
            Write(newLine);
        }

        public void WriteLine(double value)
        {
            Write(value.ToString(formatProvider));
            Write(newLine);
        }

        public void WriteLine(float value)
        {
            Write(value.ToString(formatProvider));
            Write(newLine);
        }

        public void WriteLine(short value)
        {
            Write(value.ToString(formatProvider));
            Write(newLine);
        }

        public void WriteLine(ushort value)
        {
            Write(value.ToString(formatProvider));
            Write(newLine);
        }

        public void WriteLine(int value)
        {
            Write(value.ToString(formatProvider));
            Write(newLine);
        }

        public void WriteLine(uint value)
        {
            Write(value.ToString(formatProvider));
            Write(newLine);
        }

        public void WriteLine(long value)
        {
            Write(value.ToString(formatProvider));
            Write(newLine);
        }

        public void WriteLine(ulong value)
        {
            Write(value.ToString(formatProvider));
            Write(newLine);
        }
        #endregion

        #endregion // ITextOutputStream Members.
    }
}
