namespace Zennorio.Bluetooth.Reflection
{
    /// <summary>
    /// The bytes of a characteristic value.
    /// </summary>
    public interface IBleValue
    {
        int Length { get; }

        /// <summary>
        /// Copies at most count bytes, starting at valueOffset of the value, into buffer at offset.
        /// Returns the number of bytes copied.
        /// </summary>
        int CopyTo(byte[] buffer, int offset, int count, int valueOffset);
    }
}
