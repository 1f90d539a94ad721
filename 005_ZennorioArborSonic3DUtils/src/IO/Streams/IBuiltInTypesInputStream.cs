namespace Zennorio.ArborSonic3D.Utils.IO.Streams
{
    /// <summary>
    /// Provides a input stream for all builtin types.
    /// </summary>
    public interface IBuiltInTypesInputStream
        : IInputStream<bool>
        , IInputStream<byte>
        , IInputStream<sbyte>
        , IInputStream<char>
        , IInputStream<decimal>
        , IInputStream<double>
        , IInputStream<float>
        , IInputStream<short>
        , IInputStream<ushort>
        , IInputStream<int>
        , IInputStream<uint>
        , IInputStream<long>
        , IInputStream<ulong>
        , IInputStream<string>
    {
        /// <summary>
        /// Read a boolean value.
        /// </summary>
        /// <returns>Returns the value read.</returns>
        bool ReadBoolean();

        /// <summary>
        /// Read a byte.
        /// </summary>
        /// <returns>Returns the value read.</returns>
        byte ReadByte();

        /// <summary>
        /// Read a signed byte.
        /// </summary>
        /// <returns>Returns the value read.</returns>
        sbyte ReadSByte();

        /// <summary>
        /// Read a char.
        /// </summary>
        /// <returns>Returns the value read.</returns>
        char ReadChar();

        /// <summary>
        /// Read a decimal value.
        /// </summary>
        /// <returns>Returns the value read.</returns>
        decimal ReadDecimal();

        /// <summary>
        /// Read a double value.
        /// </summary>
        /// <returns>Returns the value read.</returns>
        double ReadDouble();

        /// <summary>
        /// Read a float value.
        /// </summary>
        /// <returns>Returns the value read.</returns>
        float ReadSingle();

        /// <summary>
        /// Read a signed short value.
        /// </summary>
        /// <returns>Returns the value read.</returns>
        short ReadInt16();

        /// <summary>
        /// Read an unsigned short value.
        /// </summary>
        /// <returns>Returns the value read.</returns>
        ushort ReadUInt16();

        /// <summary>
        /// Read a signed int value.
        /// </summary>
        /// <returns>Returns the value read.</returns>
        int ReadInt32();

        /// <summary>
        /// Read an unsigned int value.
        /// </summary>
        /// <returns>Returns the value read.</returns>
        uint ReadUInt32();

        /// <summary>
        /// Read a signed long value.
        /// </summary>
        /// <returns>Returns the value read.</returns>
        long ReadInt64();

        /// <summary>
        /// Read a unsigned long value.
        /// </summary>
        /// <returns>Returns the value read.</returns>
        ulong ReadUInt64();

        /// <summary>
        /// Read a string.
        /// </summary>
        /// <returns>Returns the value read.</returns>
        string ReadString();
    }
}
