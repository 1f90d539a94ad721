using System;

namespace Zennorio.ArborSonic3D.Utils.IO.Settings
{
    /// <summary>
    /// An enum used to recognize typed values from JSON (digits and enclosed strings have no type info).
    /// The order of this type is irrelevant for the JSON serializer/deserializer. This can be changed
    /// anytime.
    /// </summary>
    public enum SettingValueType : byte
    {
        /// <summary>
        /// No type information, as with plain digits or quoted strings in JSON.
        /// </summary>
        None = 0,
        Boolean,
        /// <summary>
        /// Each alias has the same numeric value as the member before it, so either name maps to
        /// one type.
        /// </summary>
        Byte, UInt8 = Byte,
        SByte, Int8 = SByte,
        Short, Int16 = Short,
        UShort, UInt16 = UShort,
        Int, Int32 = Int,
        UInt, UInt32 = UInt,
        Long, Int64 = Long,
        ULong, UInt64 = ULong,
        Float, Single = Float,
        Double,
        Decimal,
        String,
        Char,
    }
}
