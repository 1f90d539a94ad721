namespace Zennorio.ArborSonic3D.Utils.IO.Streams
{
    /// <summary>
    /// Writes every built-in value type and strings; the counterpart of IBuiltInTypesInputStream.
    /// </summary>
    public interface IBuiltInTypesOutputStream
        : IOutputStream<bool>
        , IOutputStream<byte>
        , IOutputStream<sbyte>
        , IOutputStream<char>
        , IOutputStream<decimal>
        , IOutputStream<double>
        , IOutputStream<float>
        , IOutputStream<short>
        , IOutputStream<ushort>
        , IOutputStream<int>
        , IOutputStream<uint>
        , IOutputStream<long>
        , IOutputStream<ulong>
        , IOutputStream<string>
    {
    }

    /// <summary>
    /// A stream that both reads and writes the built-in types.
    /// </summary>
    public interface IBuiltInTypesIOStream
        : IBuiltInTypesInputStream
        , IBuiltInTypesOutputStream
    {
    }
}
