/*
 * Holds one typed setting value as a slice of a byte array plus a type tag, and exposes it both as
 * a leaf node in a settings tree and as a single-value read/write stream. Every Write overload and
 * the Set methods replace the slice, set the type tag and raise ValueChanged; the Read methods
 * decode the slice at the start index without moving it, so repeated reads return the same value.
 * Parse and TryParse turn invariant-culture text into a value through the matching Write, while
 * ToString and ToObject go back through the typed Read methods. Name and parent are attached by
 * SetNameAndParent, and GetPath builds the node's path from that chain.
 */
using System;
using System.Globalization;
using System.Text;

using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.IO.Streams;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Log;

namespace Zennorio.ArborSonic3D.Utils.IO.Settings
{
    public class SettingValue : DisposableObject, ISettingNode, IBuiltInTypesIOStream
    {
        /// <summary>
        /// Starts with an empty name, so GetPath reports a detached value as the root path until
        /// SetNameAndParent attaches it.
        /// </summary>
        public SettingValue()
        {
            sName = String.Empty;
        }

        /// <summary>
        /// Raises ValueChanged with empty arguments after every change of the stored value,
        /// including Clear; nothing happens when there are no subscribers.
        /// </summary>
        private void OnValueChanged ()
        {
            if (ValueChanged != null)
                ValueChanged ( this, EventArgs.Empty );
        }

        /// <summary>
        /// Tear-down order: announce disposing, clear the value on explicit disposal, drop the
        /// subscribers, then hand over to the base class.
        /// </summary>
        protected override void Dispose ( Boolean bIsDisposing )
        {
            if (!IsDisposed)
            {
                RaiseDisposing ( bIsDisposing );
                // Clear runs only on explicit disposal, so subscribers get one last ValueChanged
                // with the value emptied; on the finalizer path the managed state is left alone.
                if (bIsDisposing)
                    try
                    {
                        Clear ();
                    }
                    catch (Exception errClear)
                    {
                        // An exception from Clear, including one thrown by a ValueChanged handler,
                        // is logged rather than rethrown so that the handlers are still dropped
                        // and base.Dispose still runs.
                        FLog.Error ( "SettingValue.Clear throws.", errClear, "C:\\projects\\work\\brabelor-desktop\\development\\Zennorio.ArborSonic3D.Utils\\IO\\Settings\\SettingValue.cs", "Dispose", 80 );
                    }
                // Dropping the handlers releases the subscribers' references, so a disposed value
                // keeps none of them alive.
                ValueChanged = null;
            }
            base.Dispose ( bIsDisposing );
        }

        /// <summary>
        /// Set only through SetNameAndParent; GetPath reads it through the Parent property.
        /// </summary>
        private ISettingNode parent;
        private String sName;
        /// <summary>
        /// Backing storage for the value. It may be an array the caller passed to SetNonString or
        /// SetString and still shares, so the value can start anywhere inside it.
        /// </summary>
        private Byte[] bytes;
        /// <summary>
        /// Type tag that every typed Read compares against; None after Clear.
        /// </summary>
        private SettingValueType valueType;
        private Encoding strEncoding;
        /// <summary>
        /// Start of the value in bytes; -1 means no value is held, which IsAtEnd reports.
        /// </summary>
        private Int32 iAt = -1;
        /// <summary>
        /// Number of encoded bytes of a string value; -1 whenever SetNonString or Clear last set
        /// the value.
        /// </summary>
        private Int32 iStrLen = -1;

        /// <summary>
        /// The node-kind members below return constants, because a value is always a leaf; each
        /// still refuses to run after disposal.
        /// </summary>
        public SettingNodeType NodeType
        {
            get
            {
                Ensure.IsNotDisposed ( this, "this" );
                return SettingNodeType.Value;
            }
        }
        public Boolean IsValue
        {
            get
            {
                Ensure.IsNotDisposed ( this, "this" );
                return true;
            }
        }
        public Boolean IsObject
        {
            get
            {
                Ensure.IsNotDisposed ( this, "this" );
                return false;
            }
        }
        public Boolean IsArray
        {
            get
            {
                Ensure.IsNotDisposed ( this, "this" );
                return false;
            }
        }
        public ISettingNode Parent
        {
            get
            {
                Ensure.IsNotDisposed ( this, "this" );
                return parent;
            }
        }
        public String Name
        {
            get
            {
                Ensure.IsNotDisposed ( this, "this" );
                return sName;
            }
        }
        /// <summary>
        /// Delegates to GetPath, whose read of Name performs the disposal check.
        /// </summary>
        public SettingPath Path
        {
            get { return GetPath ( this ); }
        }
        /// <summary>
        /// Path lookup is handled by Setting.GetNodeAt, with this node as the starting point.
        /// </summary>
        public ISettingNode GetNodeAt ( SettingPath path )
        {
            Ensure.IsNotDisposed ( this, "this" );
            return Setting.GetNodeAt ( this, path );
        }

        /// <summary>
        /// There is nothing to open, close or flush, so IsOpen is always true and Close and Flush
        /// only check disposal.
        /// </summary>
        public Boolean IsOpen
        {
            get
            {
                Ensure.IsNotDisposed ( this, "this" );
                return true;
            }
        }
        public void Close ()
        {
            Ensure.IsNotDisposed ( this, "this" );
        }
        /// <summary>
        /// The stream is at its end exactly when no value is stored (a fresh or cleared instance),
        /// not after a read, since reads never move the start index.
        /// </summary>
        public Boolean IsAtEnd
        {
            get
            {
                Ensure.IsNotDisposed ( this, "this" );
                return iAt == -1;
            }
        }
        public void Flush ()
        {
            Ensure.IsNotDisposed ( this, "this" );
        }

        /// <summary>
        /// Each typed read checks disposal, then that a value is present, then that the stored type
        /// tag matches exactly; reading an Int value as Int64, for example, fails instead of
        /// converting.
        /// </summary>
        public Boolean ReadBoolean ()
        {
            Ensure.IsNotDisposed ( this, "this" );
            Ensure.That<IInputStreamBase> ( this, "this", StreamConditions.IsNotAtEnd );
            Ensure.AreEqual<Byte> ( (Byte) valueType, "this.valueType", (Byte) SettingValueType.Boolean, "SettingValueType.Boolean" );
            // BitConverter decodes in the machine's byte order, the same order the matching Write
            // used through BitConverter.GetBytes.
            return BitConverter.ToBoolean ( bytes, iAt );
        }
        public Byte ReadByte ()
        {
            Ensure.IsNotDisposed ( this, "this" );
            Ensure.That<IInputStreamBase> ( this, "this", StreamConditions.IsNotAtEnd );
            Ensure.AreEqual<Byte> ( (Byte) valueType, "this.valueType", (Byte) SettingValueType.Byte, "SettingValueType.Byte" );
            return bytes [ iAt ];
        }
        public SByte ReadSByte ()
        {
            Ensure.IsNotDisposed ( this, "this" );
            Ensure.That<IInputStreamBase> ( this, "this", StreamConditions.IsNotAtEnd );
            Ensure.AreEqual<Byte> ( (Byte) valueType, "this.valueType", (Byte) SettingValueType.SByte, "SettingValueType.SByte" );
            // The cast restores the sign written by Write(SByte): stored byte 255 reads back as
            // -1.
            return (SByte) bytes [ iAt ];
        }
        public Char ReadChar ()
        {
            Ensure.IsNotDisposed ( this, "this" );
            Ensure.That<IInputStreamBase> ( this, "this", StreamConditions.IsNotAtEnd );
            Ensure.AreEqual<Byte> ( (Byte) valueType, "this.valueType", (Byte) SettingValueType.Char, "SettingValueType.Char" );
            return BitConverter.ToChar ( bytes, iAt );
        }
        /// <summary>
        /// Decodes the 16-byte layout written by Write(Decimal): four little-endian 32-bit words in
        /// the order low, middle, high and flags, which is the order the Decimal(Int32[])
        /// constructor takes.
        /// </summary>
        public Decimal ReadDecimal ()
        {
            Ensure.IsNotDisposed ( this, "this" );
            Ensure.That<IInputStreamBase> ( this, "this", StreamConditions.IsNotAtEnd );
            Ensure.AreEqual<Byte> ( (Byte) valueType, "this.valueType", (Byte) SettingValueType.Decimal, "SettingValueType.Decimal" );
            Int32 [] ints = new Int32 [ 4 ];
            // Each word puts its lowest byte first; for 1.5m the flags word comes from bytes 0, 0,
            // 1, 0 at offsets 12 to 15, giving 1 << 16 = 65536, which means scale 1.
            ints [ 0 ] = (Int32) ( bytes [ iAt + 0 ] << 0 | bytes [ iAt + 1 ] << 8 | bytes [ iAt + 2 ] << 16 | bytes [ iAt + 3 ] << 24 );
            ints [ 1 ] = (Int32) ( bytes [ iAt + 4 ] << 0 | bytes [ iAt + 5 ] << 8 | bytes [ iAt + 6 ] << 16 | bytes [ iAt + 7 ] << 24 );
            ints [ 2 ] = (Int32) ( bytes [ iAt + 8 ] << 0 | bytes [ iAt + 9 ] << 8 | bytes [ iAt + 10 ] << 16 | bytes [ iAt + 11 ] << 24 );
            ints [ 3 ] = (Int32) ( bytes [ iAt + 12 ] << 0 | bytes [ iAt + 13 ] << 8 | bytes [ iAt + 14 ] << 16 | bytes [ iAt + 15 ] << 24 );
            // The Decimal constructor throws if the flags word carries bits that are not valid for
            // a decimal.
            return new Decimal ( ints );
        }
        public Double ReadDouble ()
        {
            Ensure.IsNotDisposed ( this, "this" );
            Ensure.That<IInputStreamBase> ( this, "this", StreamConditions.IsNotAtEnd );
            Ensure.AreEqual<Byte> ( (Byte) valueType, "this.valueType", (Byte) SettingValueType.Double, "SettingValueType.Double" );
            return BitConverter.ToDouble ( bytes, iAt );
        }
        public Single ReadSingle ()
        {
            Ensure.IsNotDisposed ( this, "this" );
            Ensure.That<IInputStreamBase> ( this, "this", StreamConditions.IsNotAtEnd );
            Ensure.AreEqual<Byte> ( (Byte) valueType, "this.valueType", (Byte) SettingValueType.Float, "SettingValueType.Single" );
            return BitConverter.ToSingle ( bytes, iAt );
        }
        public Int16 ReadInt16 ()
        {
            Ensure.IsNotDisposed ( this, "this" );
            Ensure.That<IInputStreamBase> ( this, "this", StreamConditions.IsNotAtEnd );
            Ensure.AreEqual<Byte> ( (Byte) valueType, "this.valueType", (Byte) SettingValueType.Short, "SettingValueType.Int16" );
            return BitConverter.ToInt16 ( bytes, iAt );
        }
        public UInt16 ReadUInt16 ()
        {
            Ensure.IsNotDisposed ( this, "this" );
            Ensure.That<IInputStreamBase> ( this, "this", StreamConditions.IsNotAtEnd );
            Ensure.AreEqual<Byte> ( (Byte) valueType, "this.valueType", (Byte) SettingValueType.UShort, "SettingValueType.UInt16" );
            return BitConverter.ToUInt16 ( bytes, iAt );
        }
        public Int32 ReadInt32 ()
        {
            Ensure.IsNotDisposed ( this, "this" );
            Ensure.That<IInputStreamBase> ( this, "this", StreamConditions.IsNotAtEnd );
            Ensure.AreEqual<Byte> ( (Byte) valueType, "this.valueType", (Byte) SettingValueType.Int, "SettingValueType.Int32" );
            return BitConverter.ToInt32 ( bytes, iAt );
        }
        public UInt32 ReadUInt32 ()
        {
            Ensure.IsNotDisposed ( this, "this" );
            Ensure.That<IInputStreamBase> ( this, "this", StreamConditions.IsNotAtEnd );
            Ensure.AreEqual<Byte> ( (Byte) valueType, "this.valueType", (Byte) SettingValueType.UInt, "SettingValueType.UInt32" );
            return BitConverter.ToUInt32 ( bytes, iAt );
        }
        public Int64 ReadInt64 ()
        {
            Ensure.IsNotDisposed ( this, "this" );
            Ensure.That<IInputStreamBase> ( this, "this", StreamConditions.IsNotAtEnd );
            Ensure.AreEqual<Byte> ( (Byte) valueType, "this.valueType", (Byte) SettingValueType.Long, "SettingValueType.Int64" );
            return BitConverter.ToInt64 ( bytes, iAt );
        }
        public UInt64 ReadUInt64 ()
        {
            Ensure.IsNotDisposed ( this, "this" );
            Ensure.That<IInputStreamBase> ( this, "this", StreamConditions.IsNotAtEnd );
            Ensure.AreEqual<Byte> ( (Byte) valueType, "this.valueType", (Byte) SettingValueType.ULong, "SettingValueType.UInt64" );
            return BitConverter.ToUInt64 ( bytes, iAt );
        }
        public String ReadString ()
        {
            Ensure.IsNotDisposed ( this, "this" );
            Ensure.That<IInputStreamBase> ( this, "this", StreamConditions.IsNotAtEnd );
            Ensure.AreEqual<Byte> ( (Byte) valueType, "this.valueType", (Byte) SettingValueType.String, "SettingValueType.String" );
            // Decodes exactly StringByteCount bytes from the start index with the stored encoding;
            // bytes after the slice in a shared array are ignored.
            return strEncoding.GetString ( bytes, iAt, iStrLen );
        }
        /// <summary>
        /// Out-parameter forms of the typed reads, with the same checks and failures.
        /// </summary>
        public void Read ( out Boolean obj ) { obj = ReadBoolean (); }
        public void Read ( out Byte obj ) { obj = ReadByte (); }
        public void Read ( out SByte obj ) { obj = ReadSByte (); }
        public void Read ( out Char obj ) { obj = ReadChar (); }
        public void Read ( out Decimal obj ) { obj = ReadDecimal (); }
        public void Read ( out Double obj ) { obj = ReadDouble (); }
        public void Read ( out Single obj ) { obj = ReadSingle (); }
        public void Read ( out Int16 obj ) { obj = ReadInt16 (); }
        public void Read ( out UInt16 obj ) { obj = ReadUInt16 (); }
        public void Read ( out Int32 obj ) { obj = ReadInt32 (); }
        public void Read ( out UInt32 obj ) { obj = ReadUInt32 (); }
        public void Read ( out Int64 obj ) { obj = ReadInt64 (); }
        public void Read ( out UInt64 obj ) { obj = ReadUInt64 (); }
        public void Read ( out String obj ) { obj = ReadString (); }

        /// <summary>
        /// Every Write allocates a new array holding only this value, sets the start index to 0 and
        /// the type tag, and raises ValueChanged; the previous array is not modified.
        /// </summary>
        public void Write ( Boolean obj )
        {
            Ensure.IsNotDisposed ( this, "this" );
            iAt = 0;
            bytes = BitConverter.GetBytes ( obj );
            valueType = SettingValueType.Boolean;
            OnValueChanged ();
        }
        public void Write ( Byte obj )
        {
            Ensure.IsNotDisposed ( this, "this" );
            iAt = 0;
            bytes = new Byte [] { obj };
            valueType = SettingValueType.Byte;
            OnValueChanged ();
        }
        public void Write ( SByte obj )
        {
            Ensure.IsNotDisposed ( this, "this" );
            iAt = 0;
            // The cast keeps the two's-complement bits, so -1 is stored as 255.
            bytes = new Byte [] { (Byte) obj };
            valueType = SettingValueType.SByte;
            OnValueChanged ();
        }
        public void Write ( Char obj )
        {
            Ensure.IsNotDisposed ( this, "this" );
            iAt = 0;
            bytes = BitConverter.GetBytes ( obj );
            valueType = SettingValueType.Char;
            OnValueChanged ();
        }
        /// <summary>
        /// Stores the decimal in a fixed little-endian layout rather than through BitConverter, so
        /// the byte order does not depend on the machine.
        /// </summary>
        public void Write ( Decimal obj )
        {
            Ensure.IsNotDisposed ( this, "this" );
            iAt = 0;
            bytes = new Byte [ 16 ];
            // Decimal.GetBits returns low, middle and high parts of the 96-bit integer, then the
            // flags word that holds the sign and the scale.
            Int32 [] ints = Decimal.GetBits ( obj );
            Int32 low = ints [ 0 ], mid = ints [ 1 ], high = ints [ 2 ], flags = ints [ 3 ];
            bytes [ 0 ] = (Byte) ( low >> 0 );
            bytes [ 1 ] = (Byte) ( low >> 8 );
            bytes [ 2 ] = (Byte) ( low >> 16 );
            bytes [ 3 ] = (Byte) ( low >> 24 );
            bytes [ 4 ] = (Byte) ( mid >> 0 );
            bytes [ 5 ] = (Byte) ( mid >> 8 );
            bytes [ 6 ] = (Byte) ( mid >> 16 );
            bytes [ 7 ] = (Byte) ( mid >> 24 );
            bytes [ 8 ] = (Byte) ( high >> 0 );
            bytes [ 9 ] = (Byte) ( high >> 8 );
            bytes [ 10 ] = (Byte) ( high >> 16 );
            bytes [ 11 ] = (Byte) ( high >> 24 );
            bytes [ 12 ] = (Byte) ( flags >> 0 );
            bytes [ 13 ] = (Byte) ( flags >> 8 );
            bytes [ 14 ] = (Byte) ( flags >> 16 );
            bytes [ 15 ] = (Byte) ( flags >> 24 );
            valueType = SettingValueType.Decimal;
            OnValueChanged ();
        }
        public void Write ( Double obj )
        {
            Ensure.IsNotDisposed ( this, "this" );
            iAt = 0;
            bytes = BitConverter.GetBytes ( obj );
            valueType = SettingValueType.Double;
            OnValueChanged ();
        }
        public void Write ( Single obj )
        {
            Ensure.IsNotDisposed ( this, "this" );
            iAt = 0;
            bytes = BitConverter.GetBytes ( obj );
            valueType = SettingValueType.Float;
            OnValueChanged ();
        }
        public void Write ( Int16 obj )
        {
            Ensure.IsNotDisposed ( this, "this" );
            iAt = 0;
            bytes = BitConverter.GetBytes ( obj );
            valueType = SettingValueType.Short;
            OnValueChanged ();
        }
        public void Write ( UInt16 obj )
        {
            Ensure.IsNotDisposed ( this, "this" );
            iAt = 0;
            bytes = BitConverter.GetBytes ( obj );
            valueType = SettingValueType.UShort;
            OnValueChanged ();
        }
        public void Write ( Int32 obj )
        {
            Ensure.IsNotDisposed ( this, "this" );
            iAt = 0;
            bytes = BitConverter.GetBytes ( obj );
            valueType = SettingValueType.Int;
            OnValueChanged ();
        }
        public void Write ( UInt32 obj )
        {
            Ensure.IsNotDisposed ( this, "this" );
            iAt = 0;
            bytes = BitConverter.GetBytes ( obj );
            valueType = SettingValueType.UInt;
            OnValueChanged ();
        }
        public void Write ( Int64 obj )
        {
            Ensure.IsNotDisposed ( this, "this" );
            iAt = 0;
            bytes = BitConverter.GetBytes ( obj );
            valueType = SettingValueType.Long;
            OnValueChanged ();
        }
        public void Write ( UInt64 obj )
        {
            Ensure.IsNotDisposed ( this, "this" );
            iAt = 0;
            bytes = BitConverter.GetBytes ( obj );
            valueType = SettingValueType.ULong;
            OnValueChanged ();
        }
        /// <summary>
        /// Null is rejected. The text is stored as UTF-8, and the string length is counted in
        /// encoded bytes, not characters: "é" gives a length of 2.
        /// </summary>
        public void Write ( String obj )
        {
            Ensure.IsNotDisposed ( this, "this" );
            Ensure.IsNotNull ( obj, "obj" );
            iAt = 0;
            bytes = Encoding.UTF8.GetBytes ( obj );
            valueType = SettingValueType.String;
            iStrLen = bytes.Length;
            strEncoding = Encoding.UTF8;
            OnValueChanged ();
        }

        public event EventHandler ValueChanged;

        /// <summary>
        /// Takes the caller's array by reference without copying, so later changes to that array
        /// change the value that is read back.
        /// </summary>
        public void SetNonString ( Byte [] bytes, Int32 iAt, SettingValueType type )
        {
            Ensure.IsNotDisposed ( this, "this" );
            Ensure.IsNotNull ( bytes, "bytes" );
            // Only the start index is checked against the array; the typed read later takes its
            // full width from that point, and BitConverter or the decimal decoding throws if too
            // few bytes remain.
            Ensure.IsInRange ( iAt, "iAt", 0, "0", bytes.Length - 1, "bytes.Length - 1" );
            // The type must be a defined enum member and neither None nor String; strings go
            // through SetString so that a length and an encoding are recorded.
            Ensure.That ( type, "type", EnumConditionsU8<SettingValueType>.IsDefined );
            Ensure.AreNotEqual<Byte> ( (Byte) type, "type", (Byte) SettingValueType.None, "SettingValueType.None" );
            Ensure.AreNotEqual<Byte> ( (Byte) type, "type", (Byte) SettingValueType.String, "SettingValueType.String" );
            this.bytes = bytes;
            this.iAt = iAt;
            this.valueType = type;
            // Resetting the string fields keeps StringByteCount and StringEncoding from reporting
            // a previous string.
            this.iStrLen = -1;
            this.strEncoding = null;
            OnValueChanged ();
        }
        /// <summary>
        /// Shares the caller's array like SetNonString, but records the slice length and the
        /// encoding that ReadString decodes with.
        /// </summary>
        public void SetString ( Byte [] bytes, Int32 iAt, Int32 iCnt, Encoding encoding )
        {
            Ensure.IsNotDisposed ( this, "this" );
            Ensure.IsNotNull ( bytes, "bytes" );
            Ensure.IsNotNull ( encoding, "encoding" );
            // The count is checked first so that it bounds the start index. With a 10-byte array
            // and a count of 4, the start index may be 0 to 6, so the slice ends at most at the
            // last byte.
            Ensure.IsInRange ( iCnt, "iCnt", 0, "0", bytes.Length, "bytes.Length" );
            Ensure.IsInRange ( iAt, "iAt", 0, "0", bytes.Length - iCnt, "bytes.Length - iCnt" );
            this.bytes = bytes;
            this.iAt = iAt;
            this.valueType = SettingValueType.String;
            this.iStrLen = iCnt;
            this.strEncoding = encoding;
            OnValueChanged ();
        }
        /// <summary>
        /// Returns to the empty state: IsAtEnd becomes true, every typed read fails, and ToString
        /// and ToObject throw. Subscribers are still notified.
        /// </summary>
        public void Clear ()
        {
            Ensure.IsNotDisposed ( this, "this" );
            bytes = null;
            iAt = -1;
            valueType = SettingValueType.None;
            iStrLen = -1;
            strEncoding = null;
            OnValueChanged ();
        }
        /// <summary>
        /// Strict parsing: a null text or a None type is rejected up front, malformed text lets the
        /// framework parse exception escape, and on success the matching Write stores the value and
        /// raises ValueChanged.
        /// </summary>
        public void Parse ( String sValue, SettingValueType type )
        {
            Ensure.IsNotDisposed ( this, "this" );
            Ensure.IsNotNull ( sValue, "sValue" );
            Ensure.AreNotEqual<Byte> ( (Byte) type, "type", (Byte) SettingValueType.None, "SettingValueType.None" );
            switch (type)
            {
                case SettingValueType.Boolean: Write ( Boolean.Parse ( sValue ) ); break;
                case SettingValueType.Char: Write ( Char.Parse ( sValue ) ); break;
                // Text is stored as written, so an empty string is accepted here, unlike in
                // TryParse.
                case SettingValueType.String: Write ( sValue ); break;
                // Floating-point and decimal text uses the Float number style with the invariant
                // culture, so "1.5" and "1e3" are accepted whatever the current culture is.
                case SettingValueType.Float: Write ( Single.Parse ( sValue, NumberStyles.Float, CultureInfo.InvariantCulture ) ); break;
                case SettingValueType.Double: Write ( Double.Parse ( sValue, NumberStyles.Float, CultureInfo.InvariantCulture ) ); break;
                case SettingValueType.Decimal: Write ( Decimal.Parse ( sValue, NumberStyles.Float, CultureInfo.InvariantCulture ) ); break;
                // Integer text uses the Integer style: surrounding whitespace and a leading sign
                // are allowed, thousands separators are not, and a value outside the type's range
                // throws OverflowException.
                case SettingValueType.SByte: Write ( SByte.Parse ( sValue, NumberStyles.Integer, CultureInfo.InvariantCulture ) ); break;
                case SettingValueType.Byte: Write ( Byte.Parse ( sValue, NumberStyles.Integer, CultureInfo.InvariantCulture ) ); break;
                case SettingValueType.Short: Write ( Int16.Parse ( sValue, NumberStyles.Integer, CultureInfo.InvariantCulture ) ); break;
                case SettingValueType.UShort: Write ( UInt16.Parse ( sValue, NumberStyles.Integer, CultureInfo.InvariantCulture ) ); break;
                case SettingValueType.Int: Write ( Int32.Parse ( sValue, NumberStyles.Integer, CultureInfo.InvariantCulture ) ); break;
                case SettingValueType.UInt: Write ( UInt32.Parse ( sValue, NumberStyles.Integer, CultureInfo.InvariantCulture ) ); break;
                case SettingValueType.Long: Write ( Int64.Parse ( sValue, NumberStyles.Integer, CultureInfo.InvariantCulture ) ); break;
                // A type not listed here, such as an undefined enum value, matches no case, so
                // nothing is written and no event is raised.
                case SettingValueType.ULong: Write ( UInt64.Parse ( sValue, NumberStyles.Integer, CultureInfo.InvariantCulture ) ); break;
            }
        }
        /// <summary>
        /// Non-throwing form of Parse with the same styles and culture. It returns false and keeps
        /// the current value when the text is null or empty (even for String), when parsing fails,
        /// or when the type is None.
        /// </summary>
        public Boolean TryParse ( String sValue, SettingValueType type )
        {
            Ensure.IsNotDisposed ( this, "this" );
            if (String.IsNullOrEmpty ( sValue ))
                return false;
            switch (type)
            {
                case SettingValueType.Boolean:
                    if (Boolean.TryParse ( sValue, out Boolean b ))
                    {
                        Write ( b );
                        return true;
                    }
                    return false;
                case SettingValueType.Char:
                    if (Char.TryParse ( sValue, out Char c ))
                    {
                        Write ( c );
                        return true;
                    }
                    return false;
                case SettingValueType.String:
                    Write ( sValue );
                    return true;
                case SettingValueType.Float:
                    if (Single.TryParse ( sValue, NumberStyles.Float, CultureInfo.InvariantCulture, out Single fSingle ))
                    {
                        Write ( fSingle );
                        return true;
                    }
                    return false;
                case SettingValueType.Double:
                    if (Double.TryParse ( sValue, NumberStyles.Float, CultureInfo.InvariantCulture, out Double fDouble ))
                    {
                        Write ( fDouble );
                        return true;
                    }
                    return false;
                case SettingValueType.Decimal:
                    if (Decimal.TryParse ( sValue, NumberStyles.Float, CultureInfo.InvariantCulture, out Decimal fDecimal ))
                    {
                        Write ( fDecimal );
                        return true;
                    }
                    return false;
                case SettingValueType.SByte:
                    if (SByte.TryParse ( sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out SByte iSByte ))
                    {
                        Write ( iSByte );
                        return true;
                    }
                    return false;
                case SettingValueType.Byte:
                    if (Byte.TryParse ( sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out Byte iByte ))
                    {
                        Write ( iByte );
                        return true;
                    }
                    return false;
                case SettingValueType.Short:
                    if (Int16.TryParse ( sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out Int16 iInt16 ))
                    {
                        Write ( iInt16 );
                        return true;
                    }
                    return false;
                case SettingValueType.UShort:
                    if (UInt16.TryParse ( sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out UInt16 iUInt16 ))
                    {
                        Write ( iUInt16 );
                        return true;
                    }
                    return false;
                case SettingValueType.Int:
                    if (Int32.TryParse ( sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out Int32 iIn32 ))
                    {
                        Write ( iIn32 );
                        return true;
                    }
                    return false;
                case SettingValueType.UInt:
                    if (UInt32.TryParse ( sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out UInt32 iUInt32 ))
                    {
                        Write ( iUInt32 );
                        return true;
                    }
                    return false;
                case SettingValueType.Long:
                    if (Int64.TryParse ( sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out Int64 iInt64 ))
                    {
                        Write ( iInt64 );
                        return true;
                    }
                    return false;
                case SettingValueType.ULong:
                    if (UInt64.TryParse ( sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out UInt64 iUInt64 ))
                    {
                        Write ( iUInt64 );
                        return true;
                    }
                    return false;

                case SettingValueType.None:
                    return false;
                default:
                    // Any other type tag is treated as an unsupported type and raises a
                    // NotImplementedException decorated with call information.
                    throw CallInfo.DecorateException ( new NotImplementedException () );
            }
        }
        /// <summary>
        /// Formats through the type-checked reads with the invariant culture, so the text
        /// round-trips through Parse with the same type; an empty value lands in the default case
        /// and throws.
        /// </summary>
        public override String ToString ()
        {
            Ensure.IsNotDisposed ( this, "this" );
            switch (valueType)
            {
                // Boolean formatting ignores the culture and always gives "True" or "False", which
                // Boolean.Parse reads back.
                case SettingValueType.Boolean: return ReadBoolean ().ToString ( CultureInfo.InvariantCulture );
                case SettingValueType.Char: return ReadChar ().ToString ( CultureInfo.InvariantCulture );
                case SettingValueType.String: return ReadString ();
                case SettingValueType.Float: return ReadSingle ().ToString ( CultureInfo.InvariantCulture );
                case SettingValueType.Double: return ReadDouble ().ToString ( CultureInfo.InvariantCulture );
                case SettingValueType.Decimal: return ReadDecimal ().ToString ( CultureInfo.InvariantCulture );
                case SettingValueType.SByte: return ReadSByte ().ToString ( CultureInfo.InvariantCulture );
                case SettingValueType.Byte: return ReadByte ().ToString ( CultureInfo.InvariantCulture );
                case SettingValueType.Short: return ReadInt16 ().ToString ( CultureInfo.InvariantCulture );
                case SettingValueType.UShort: return ReadUInt16 ().ToString ( CultureInfo.InvariantCulture );
                case SettingValueType.Int: return ReadInt32 ().ToString ( CultureInfo.InvariantCulture );
                case SettingValueType.UInt: return ReadUInt32 ().ToString ( CultureInfo.InvariantCulture );
                case SettingValueType.Long: return ReadInt64 ().ToString ( CultureInfo.InvariantCulture );
                case SettingValueType.ULong: return ReadUInt64 ().ToString ( CultureInfo.InvariantCulture );
                default:
                    throw CallInfo.DecorateException ( new NotImplementedException () );
            }
        }
        /// <summary>
        /// Returns the stored value boxed as its own CLR type, for example an Int value as a boxed
        /// Int32; an empty value throws, as in ToString.
        /// </summary>
        public Object ToObject ()
        {
            Ensure.IsNotDisposed ( this, "this" );
            switch (valueType)
            {
                case SettingValueType.Boolean: return ReadBoolean ();
                case SettingValueType.Char: return ReadChar ();
                case SettingValueType.String: return ReadString ();
                case SettingValueType.Float: return ReadSingle ();
                case SettingValueType.Double: return ReadDouble ();
                case SettingValueType.Decimal: return ReadDecimal ();
                case SettingValueType.SByte: return ReadSByte ();
                case SettingValueType.Byte: return ReadByte ();
                case SettingValueType.Short: return ReadInt16 ();
                case SettingValueType.UShort: return ReadUInt16 ();
                case SettingValueType.Int: return ReadInt32 ();
                case SettingValueType.UInt: return ReadUInt32 ();
                case SettingValueType.Long: return ReadInt64 ();
                case SettingValueType.ULong: return ReadUInt64 ();
                default:
                    throw CallInfo.DecorateException ( new NotImplementedException () );
            }
        }

        public SettingValueType ValueType
        {
            get
            {
                Ensure.IsNotDisposed ( this, "this" );
                return valueType;
            }
        }
        /// <summary>
        /// Returns the internal array itself, which may be larger than the value and shared with a
        /// SetNonString or SetString caller; read it together with StartIndex, and for strings with
        /// StringByteCount.
        /// </summary>
        public Byte [] Bytes
        {
            get
            {
                Ensure.IsNotDisposed ( this, "this" );
                return bytes;
            }
        }
        /// <summary>
        /// Holds -1 when no value is stored.
        /// </summary>
        public Int32 StartIndex
        {
            get
            {
                Ensure.IsNotDisposed ( this, "this" );
                return iAt;
            }
        }
        /// <summary>
        /// Available only while a string is stored; for any other type the type check throws.
        /// </summary>
        public Encoding StringEncoding
        {
            get
            {
                Ensure.IsNotDisposed ( this, "this" );
                Ensure.AreEqual<Byte> ( (Byte) valueType, "this.valueType", (Byte) SettingValueType.String, "SettingValueType.Strine" );
                return strEncoding;
            }
        }
        public Int32 StringByteCount
        {
            get
            {
                Ensure.IsNotDisposed ( this, "this" );
                Ensure.AreEqual<Byte> ( (Byte) valueType, "this.valueType", (Byte) SettingValueType.String, "SettingValueType.Strine" );
                return iStrLen;
            }
        }

        /// <summary>
        /// Called when the value is attached to a container; no disposal check is made here.
        /// </summary>
        internal void SetNameAndParent ( String sNewName, ISettingNode newParent )
        {
            sName = sNewName;
            parent = newParent;
        }
        /// <summary>
        /// Detaches the value: with no parent and an empty name, GetPath reports it as the root.
        /// </summary>
        internal void SetNameAndParent ()
        {
            parent = null;
            sName = String.Empty;
        }
        /// <summary>
        /// A named node's path is its parent's path with the name appended through UnvalidatedAdd,
        /// so each name is added without further checks; for "Volume" under a node at "Audio" this
        /// gives Audio/Volume. An unnamed node is the root, and a null node has no path.
        /// </summary>
        internal static SettingPath GetPath ( ISettingNode node )
        {
            if (node == null)
                return null;
            if (!String.IsNullOrEmpty ( node.Name ))
                return node.Parent.Path.UnvalidatedAdd ( node.Name );
            return SettingPath.Root;
        }
    }
}
