/*
 * Wraps a BinaryReader in a guarded, typed read API: every read first checks that the wrapper is
 * not disposed, is open and is not at the end, and then hands off to the matching BinaryReader
 * call. Open state lives in a local flag that Close and Dispose set, not in the reader itself. End
 * detection depends on whether the base stream could seek when the wrapper was built. The wrapping
 * options decide whether disposing also closes the wrapped reader. Two static helpers read the
 * nullable-string and DateTime layouts that the writer-side helpers produce.
 */
using System;
using System.IO;

using Zennorio.ArborSonic3D.Utils.IO.Streams;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.ArborSonic3D.Utils.IO.Streams
{
    /// <summary>
    /// Abstract, so a concrete subclass supplies the instance; everything here works only through
    /// the wrapped reader and the three state fields at the bottom.
    /// </summary>
    internal abstract class BinaryReaderStream : DisposableObject, IBinaryInputStream
    {
        /// <summary>
        /// Uses StreamWrappingOptions.None, so unless WrappingOptions is changed later, Dispose
        /// drops the reader without closing it and the caller keeps ownership.
        /// </summary>
        public BinaryReaderStream(BinaryReader reader) : this(reader, StreamWrappingOptions.None) { }
        /// <summary>
        /// Null is rejected before anything is stored, so the reader field is non-null from
        /// construction until Dispose clears it.
        /// </summary>
        public BinaryReaderStream(BinaryReader reader, StreamWrappingOptions wrapping_options)
        {
            Ensure.IsNotNull(reader, "reader");
            this.reader = reader;

            this.WrappingOptions = wrapping_options;
            // CanSeek is sampled once here and never refreshed; IsAtEnd relies on this cached
            // value for the life of the wrapper.
            this.seekingSupported = reader.BaseStream.CanSeek;
        }

        // IBinaryInputStream implementation
        #region IBinaryInputStream implementation
        // IInputStreamBase
        #region IInputStreamBase implementation
        // DisposableObject
        #region DisposableObject override
        protected override void Dispose(bool bIsDisposing)
        {
            // A repeated Dispose skips all local cleanup and only reaches base.Dispose.
            if (!this.IsDisposed)
            {
                this.RaiseDisposing(bIsDisposing);
                if (bIsDisposing)
                {
                    // Either flag on its own is enough to make disposal close the reader; with
                    // neither, the reader is released but left open.
                    if (((this.wrapperOptions & StreamWrappingOptions.CanClose) == StreamWrappingOptions.CanClose) || ((this.wrapperOptions & StreamWrappingOptions.CanDispose) == StreamWrappingOptions.CanDispose))
                        if (this.IsOpen)
                            this.Close();
                }
                // The reference is cleared even on the finalizer path, where bIsDisposing is false
                // and nothing is closed, and readerDisposed then makes IsOpen report false.
                this.reader = null;
                this.readerDisposed = true;
            }
            // Runs last, after the reader has been closed and released, and on every call,
            // including repeated ones.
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

                // Reflects only this wrapper's flag, so closing the underlying stream directly is
                // not seen here.
                return !this.readerDisposed;
            }
        }
        #endregion // IStreamBase

        public bool IsAtEnd
        {
            get
            {
                Ensure.IsNotDisposed(this, "this");
                Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);

                // For a non-seekable base stream this is always false, so the IsNotAtEnd guard on
                // reads never blocks, and reading past the end surfaces as BinaryReader's
                // EndOfStreamException instead. For a seekable one, PeekChar returns -1 when no
                // further character can be decoded, without moving the position.
                return this.seekingSupported && (this.reader.PeekChar() == -1);
            }
        }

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

                // Can be changed after construction; only the value held at Dispose time matters.
                this.wrapperOptions = value;
            }
        }
        #endregion // StreamWrappable

        public BinaryReader BinaryReader
        {
            get
            {
                Ensure.IsNotDisposed(this, "this");

                // Returns null once disposal has cleared the field, but the disposal guard throws
                // before that can be seen.
                return this.reader;
            }
        }
        #endregion // IInputStreamBase implementation

        public void Close()
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);

            // BinaryReader.Close also closes its base stream unless the reader was built to leave
            // it open.
            this.reader.Close();
            // After this, IsOpen is false, so every read guard and a second Close fail.
            this.readerDisposed = true;
        }
        #endregion // IBinaryInputStream implementation

        // IInputStream<Byte>
        #region IInputStream<Byte> implementation
        public int Read(byte[] buffer, int iOffset, int iCnt)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);
            Ensure.IsNotNull(buffer, "buffer");
            // The offset must index an existing element, so an empty buffer has no valid offset
            // and fails here even with a count of 0.
            Ensure.IsInRange(iOffset, "iOffset", 0, "0", buffer.Length - 1, "buffer.Length - 1");
            // Example: for a 10-byte buffer and iOffset 4, iCnt may be 0 through 6, which keeps
            // the slice inside the array.
            Ensure.IsInRange(iCnt, "iCnt", 0, "0", buffer.Length - iOffset, "buffer.Length - iOffset");

            // Returns the number of bytes actually read, which can be smaller than iCnt when fewer
            // bytes are available.
            return this.reader.Read(buffer, iOffset, iCnt);
        }
        #endregion // IInputStream<Byte>

        // IInputStream<String>
        #region IInputStream<String> implementation
        public void Read(out string str)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            // BinaryReader reads a 7-bit-encoded length prefix followed by that many encoded
            // bytes, so this only reads strings written in that layout.
            str = this.reader.ReadString();
        }
        #endregion // IInputStream<String>

        // IInputStream<Boolean>
        #region IInputStream<Boolean> implementation
        public void Read(out bool value)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            value = this.reader.ReadBoolean();
        }
        #endregion // IInputStream<Boolean>

        // IInputStream<Char>
        #region IInputStream<Char> implementation
        public void Read(out char ch)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            // Decodes with the reader's encoding, so one char can consume more than one byte.
            ch = this.reader.ReadChar();
        }
        #endregion // IInputStream<Char>

        // IInputStream<Decimal>
        #region IInputStream<Decimal> implementation
        public void Read(out decimal value)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            // Consumes 16 bytes.
            value = this.reader.ReadDecimal();
        }
        #endregion // IInputStream<Decimal>

        // IInputStream<Double>
        #region IInputStream<Double> implementation
        public void Read(out double value)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            value = this.reader.ReadDouble();
        }
        #endregion // IInputStream<Double>

        // IInputStream<Single>
        #region IInputStream<Single> implementation
        public void Read(out float value)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            value = this.reader.ReadSingle();
        }
        #endregion // IInputStream<Single>

        // IInputStream<SByte>
        #region IInputStream<SByte> implementation
        public void Read(out sbyte value)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            value = this.reader.ReadSByte();
        }
        #endregion // IInputStream<SByte>

        // IInputStream<Byte>
        #region IInputStream<Byte> implementation
        public void Read(out byte value)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            value = this.reader.ReadByte();
        }
        #endregion // IInputStream<Byte>

        // IInputStream<Int16>
        #region IInputStream<Int16> implementation
        public void Read(out short value)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            value = this.reader.ReadInt16();
        }
        #endregion // IInputStream<Int16>

        // IInputStream<UInt16>
        #region IInputStream<UInt16> implementation
        public void Read(out ushort value)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            value = this.reader.ReadUInt16();
        }
        #endregion // IInputStream<UInt16>

        // IInputStream<Int32>
        #region IInputStream<Int32> implementation
        public void Read(out int value)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            value = this.reader.ReadInt32();
        }
        #endregion // IInputStream<Int32>

        // IInputStream<UInt32>
        #region IInputStream<UInt32> implementation
        public void Read(out uint value)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            value = this.reader.ReadUInt32();
        }
        #endregion // IInputStream<UInt32>

        // IInputStream<Int64>
        #region IInputStream<Int64> implementation
        public void Read(out long value)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            value = this.reader.ReadInt64();
        }
        #endregion // IInputStream<Int64>

        // IInputStream<UInt64>
        #region IInputStream<UInt64> implementation
        public void Read(out ulong value)
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            value = this.reader.ReadUInt64();
        }
        #endregion // IInputStream<UInt64>

        // IBuiltInTypesInputStream
        #region IBuiltInTypesInputStream implementation
        public bool ReadBoolean()
        {
            // The value-returning methods from here on repeat the out-parameter overloads above,
            // with the same three guards in the same order, so either style can be used on one
            // stream.
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            return this.reader.ReadBoolean();
        }
        public byte ReadByte()
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            return this.reader.ReadByte();
        }
        public sbyte ReadSByte()
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            return this.reader.ReadSByte();
        }
        public char ReadChar()
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            return this.reader.ReadChar();
        }
        public decimal ReadDecimal()
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            return this.reader.ReadDecimal();
        }
        public double ReadDouble()
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            return this.reader.ReadDouble();
        }
        public float ReadSingle()
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            return this.reader.ReadSingle();
        }
        public short ReadInt16()
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            return this.reader.ReadInt16();
        }
        public ushort ReadUInt16()
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            return this.reader.ReadUInt16();
        }
        public int ReadInt32()
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            return this.reader.ReadInt32();
        }
        public uint ReadUInt32()
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            return this.reader.ReadUInt32();
        }
        public long ReadInt64()
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            return this.reader.ReadInt64();
        }
        public ulong ReadUInt64()
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            return this.reader.ReadUInt64();
        }
        public string ReadString()
        {
            Ensure.IsNotDisposed(this, "this");
            Ensure.That<IStreamBase>(this, "this", StreamConditions.IsOpen);
            Ensure.That<IInputStreamBase>(this, "this", StreamConditions.IsNotAtEnd);

            return this.reader.ReadString();
        }
        /// <summary>
        /// Static so it works on any IBuiltInTypesInputStream, not only this class; it reads the
        /// layout produced by BinaryWriterStream.WriteNullable.
        /// </summary>
        public static string ReadNullableString(IBuiltInTypesInputStream stream)
        {
            Ensure.IsNotNull(stream, "stream");

            // A leading false flag means no string follows and null is returned. Example: byte 00
            // gives null, while bytes 01 02 'h' 'i' give "hi" under a single-byte-per-char
            // encoding.
            if (stream.ReadBoolean())
                return stream.ReadString();

            return null;
        }
        public static DateTime ReadDateTime(IBuiltInTypesInputStream stream)
        {
            Ensure.IsNotNull(stream, "stream");
            // Reads 12 bytes: the Int64 tick count and then the Int32 kind, the same order
            // BinaryWriterStream.Write(stream, DateTime) writes them. The DateTime constructor
            // throws if the ticks are out of range or the kind is not a defined DateTimeKind.
            return new DateTime(stream.ReadInt64(), (DateTimeKind)stream.ReadInt32());
        }
        #endregion // IBuiltInTypesInputStream implementation

        #region Internals
        /// <summary>
        /// Null after Dispose; non-null from construction until then.
        /// </summary>
        private BinaryReader    reader;
        /// <summary>
        /// Checked only in Dispose, for the CanClose and CanDispose flags.
        /// </summary>
        private StreamWrappingOptions   wrapperOptions;

        /// <summary>
        /// Set by Close and by Dispose; IsOpen is its negation.
        /// </summary>
        private bool                    readerDisposed;
        /// <summary>
        /// Cached CanSeek of the base stream; gates IsAtEnd.
        /// </summary>
        private bool                    seekingSupported;
        #endregion
    }
} // namespace Zennorio.ArborSonic3D.Utils.IO.Streams
