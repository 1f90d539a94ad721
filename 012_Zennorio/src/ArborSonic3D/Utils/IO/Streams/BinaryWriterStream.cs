/*
 * Wraps a BinaryWriter in a guarded, typed write API: each write checks that the wrapper is not
 * disposed and is still open, then passes the value to the matching BinaryWriter overload. Close
 * and Dispose set a local flag that IsOpen reports. The wrapping options decide whether disposal
 * also closes the writer. Two static helpers write the nullable-string and DateTime layouts that
 * BinaryReaderStream's static helpers read back, so their field order must stay in step with those
 * readers.
 */
using System;
using System.IO;

using Zennorio.ArborSonic3D.Utils.IO.Streams;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.ArborSonic3D.Utils.IO.Streams
{
    /// <summary>
    /// Abstract, so a concrete subclass supplies the instance; state is only the writer, its
    /// wrapping options and the closed flag.
    /// </summary>
    internal abstract class BinaryWriterStream : DisposableObject, IBinaryOutputStream
    {
        /// <summary>
        /// With StreamWrappingOptions.None, Dispose drops the writer without closing it, leaving
        /// flushing and closing to the caller that owns it.
        /// </summary>
        public BinaryWriterStream(BinaryWriter writer) : this(writer, StreamWrappingOptions.None) { }
        /// <summary>
        /// Null is rejected before anything is stored, so the writer field is non-null until
        /// Dispose clears it.
        /// </summary>
        public BinaryWriterStream(BinaryWriter writer, StreamWrappingOptions wrapping_options)
        {
            Ensure.IsNotNull(writer, "writer");
            this.writer = writer;

            this.WrappingOptions = wrapping_options;
        }

        // IBinaryOutputStream implementation
        #region IBinaryOutputStream implementation
        // IOutputStreamBase
        #region IOutputStreamBase implementation
        // DisposableObject
        #region DisposableObject override
        protected override void Dispose(bool bIsDisposing)
        {
            // A repeated Dispose skips local cleanup and only reaches base.Dispose.
            if (!this.IsDisposed)
            {
                this.RaiseDisposing(bIsDisposing);
                if (bIsDisposing)
                {
                    // Either flag alone makes disposal close the writer; with neither, the writer
                    // is released but left open.
                    if (((this.wrapperOptions & StreamWrappingOptions.CanClose) == StreamWrappingOptions.CanClose) || ((this.wrapperOptions & StreamWrappingOptions.CanDispose) == StreamWrappingOptions.CanDispose))
                        if (this.IsOpen)
                            this.Close();
                }
                // Cleared even on the finalizer path, where nothing is closed.
                this.writer = null;
                this.writerDisposed = true;
            }
            base.Dispose(bIsDisposing);
        }
        #endregion // DisposableObject

        // IStreamBase
        #region IStreamBase implementation
        public bool IsOpen
        {
            get
            {
                Ensure.IsNotDisposed(this, "this");

                // Reflects only this wrapper's flag, not the state of the underlying stream.
                return !this.writerDisposed;
            }
        }
        #endregion // IStreamBase

        // StreamWrappable
        #region StreamWrappable implementation
        public StreamWrappingOptions WrappingOptions
        {
            get
            {
                Ensure.IsNotDisposed(this, "this");

                return this.wrapperOptions;
            }
            set
            {
                Ensure.IsNotDisposed(this, "this");

                this.wrapperOptions = value;
            }
        }
        #endregion // StreamWrappable


        public BinaryWriter BinaryWriter
        {
            get
            {
                Ensure.IsNotDisposed(this, "this");

                return this.writer;
            }
        }
        #endregion // IOutputStreamBase implementation

        public void Close()
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);

            // BinaryWriter.Close flushes and closes its base stream unless the writer was built to
            // leave it open.
            this.writer.Close();
            this.writerDisposed = true;
        }
        public void Flush()
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);

            // Pushes buffered data to the underlying stream; the stream stays open.
            this.writer.Flush();
        }
        #endregion // IBinaryOutputStream implementation

        // IOutputStream<Byte>
        #region IOutputStream<Byte> implementation
        public void Write(byte[] buffer)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.IsNotNull(buffer, "buffer");

            // Writes the raw bytes with no length prefix, so a reader must know the count in
            // advance.
            this.writer.Write(buffer);
        }
        public void Write(byte[] buffer, int iOffset, int iCnt)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.IsNotNull(buffer, "buffer");
            // The offset must index an existing element, so an empty buffer fails here even when
            // iCnt is 0.
            Ensure.IsInRange(iOffset, "iOffset", 0, "0", buffer.Length - 1, "buffer.Length - 1");
            // Example: for an 8-byte buffer and iOffset 3, iCnt may be 0 through 5.
            Ensure.IsInRange(iCnt, "iCnt", 0, "0", buffer.Length - iOffset, "buffer.Length - iOffset");

            this.writer.Write(buffer, iOffset, iCnt);
        }
        #endregion // IOutputStream<Byte>

        // IOutputStream<String>
        #region IOutputStream<String> implementation
        public void Write(string str)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            // Null is rejected here; WriteNullable is the path for a string that may be null.
            Ensure.IsNotNull(str, "str");

            // BinaryWriter writes a 7-bit-encoded length prefix followed by the encoded bytes, the
            // layout that ReadString expects.
            this.writer.Write(str);
        }
        #endregion // IOutputStream<String>

        // IOutputStream<Char>
        #region IOutputStream<Char> implementation
        public void Write(char ch)
        {
            // Writes check only disposal and open state; unlike reads, there is no end-of-stream
            // guard.
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);

            // Encoded with the writer's encoding, so one char can produce more than one byte.
            this.writer.Write(ch);
        }
        #endregion // IOutputStream<Char>

        // IOutputStream<Boolean>
        #region IOutputStream<Boolean> implementation
        public void Write(bool value)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);

            this.writer.Write(value);
        }
        #endregion // IOutputStream<Boolean>

        // IOutputStream<Byte>
        #region IOutputStream<Byte> implementation
        public void Write(byte value)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);

            this.writer.Write(value);
        }
        #endregion // IOutputStream<Byte>

        // IOutputStream<SByte>
        #region IOutputStream<SByte> implementation
        public void Write(sbyte value)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);

            this.writer.Write(value);
        }
        #endregion // IOutputStream<SByte>

        // IOutputStream<Decimal>
        #region IOutputStream<Decimal> implementation
        public void Write(decimal value)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);

            // Writes 16 bytes.
            this.writer.Write(value);
        }
        #endregion // IOutputStream<Decimal>

        // IOutputStream<Double>
        #region IOutputStream<Double> implementation
        public void Write(double value)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);

            this.writer.Write(value);
        }
        #endregion // IOutputStream<Double>

        // IOutputStream<Single>
        #region IOutputStream<Single> implementation
        public void Write(float value)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);

            this.writer.Write(value);
        }
        #endregion // IOutputStream<Single>

        // IOutputStream<Int16>
        #region IOutputStream<Int16> implementation
        public void Write(short value)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);

            this.writer.Write(value);
        }
        #endregion // IOutputStream<Int16>

        // IOutputStream<UInt16>
        #region IOutputStream<UInt16> implementation
        public void Write(ushort value)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);

            this.writer.Write(value);
        }
        #endregion // IOutputStream<UInt16>

        // IOutputStream<Int32>
        #region IOutputStream<Int32> implementation
        public void Write(int value)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);

            this.writer.Write(value);
        }
        #endregion // IOutputStream<Int32>

        // IOutputStream<UInt32>
        #region IOutputStream<UInt32> implementation
        public void Write (uint value)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);

            this.writer.Write(value);
        }
        #endregion // IOutputStream<UInt32>

        // IOutputStream<Int64>
        #region IOutputStream<Int64> implementation
        public void Write(long value)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);

            this.writer.Write(value);
        }
        #endregion // IOutputStream<Int64>

        // IOutputStream<UInt64>
        #region IOutputStream<UInt64> implementation
        public void Write(ulong value)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);

            this.writer.Write(value);
        }
        #endregion // IOutputStream<UInt64>

        /// <summary>
        /// Static so it works on any IBuiltInTypesOutputStream; it writes a one-byte presence flag
        /// that ReadNullableString checks first.
        /// </summary>
        public static void WriteNullable(IBuiltInTypesOutputStream stream, string str)
        {
            Ensure.IsNotNull(stream, "stream");

            // Null produces only the false flag. Example: null becomes byte 00, while "hi" becomes
            // 01, then length 02, then the encoded characters.
            if (str == null)
                stream.Write(false);
            else
            {
                stream.Write(true);
                stream.Write(str);
            }
        }
        /// <summary>
        /// Writes 12 bytes, and the order (ticks, then kind) must match ReadDateTime.
        /// </summary>
        public static void Write(IBuiltInTypesOutputStream stream, DateTime dt)
        {
            Ensure.IsNotNull(stream, "stream");
            stream.Write(dt.Ticks);
            // The kind is stored as its enum number, for example 1 for DateTimeKind.Utc, so a
            // Local or Utc value comes back with the same kind.
            stream.Write((int)dt.Kind);
        }
        #region Internals
        /// <summary>
        /// Null after Dispose; non-null from construction until then.
        /// </summary>
        private BinaryWriter    writer;
        private StreamWrappingOptions   wrapperOptions;

        /// <summary>
        /// Set by Close and by Dispose; IsOpen is its negation.
        /// </summary>
        private bool                    writerDisposed;
        #endregion
    }
} // namespace Zennorio.ArborSonic3D.Utils.IO.Streams
