namespace Zennorio.ZipRecovery
{
    /// <summary>
    /// ZIP compression method codes, compared with the ushort read from the headers.
    /// </summary>
    internal static class CompressionMethod
    {
        internal const ushort None = 0;
        internal const ushort Deflate = 8;
    }
}
