/*
 * Maps each setting value type to a short text code and back; these codes are written to and read
 * from the type attribute of stored values. The static constructor fills both dictionaries through
 * one registration helper, so each map stays the exact inverse of the other. The two public
 * lookups only read the maps and throw when a type or code is not registered.
 */
using System;
using System.Collections.Generic;

using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.ArborSonic3D.Utils.IO.Settings
{
    internal static class SettingValueTypeHelper
    {
        static SettingValueTypeHelper()
        {
            s_TypeToString = new Dictionary<SettingValueType, string>();
            s_StringToType = new Dictionary<string, SettingValueType>();
            Register(SettingValueType.Boolean, "b");
            Register(SettingValueType.Char, "ch");
            Register(SettingValueType.String, "s");
            Register(SettingValueType.Float, "f");
            Register(SettingValueType.Double, "d");
            Register(SettingValueType.Decimal, "m");
            Register(SettingValueType.SByte, "i8");
            Register(SettingValueType.Byte, "u8");
            Register(SettingValueType.Short, "i16");
            Register(SettingValueType.UShort, "u16");
            Register(SettingValueType.Int, "i");
            Register(SettingValueType.UInt, "u");
            Register(SettingValueType.Long, "i64");
            Register(SettingValueType.ULong, "u64");
        }

        #region Methods

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so registering the same type or the same code
        /// twice fails during type initialization.
        /// </summary>
        private static void Register(SettingValueType type, string str)
        {
            s_TypeToString.Add(type, str);
            s_StringToType.Add(str, type);
        }

        public static string ToShortString(SettingValueType type)
        {
            // None is rejected by comparing numeric values. Any other type that was not registered
            // above fails the dictionary lookup with a KeyNotFoundException.
            Ensure.AreNotEqual((byte) type, nameof(type), (byte) SettingValueType.None, "SettingValueType.None");
            return s_TypeToString[type];
        }

        public static SettingValueType FromShortString(string str)
        {
            Ensure.IsNotNull(str, nameof(str));
            // Surrounding whitespace is dropped, but matching stays case-sensitive. For example, "
            // i16 " yields Short, while "I16" throws a KeyNotFoundException.
            str = str.Trim();
            return s_StringToType[str];
        }

        #endregion

        #region Fields

        private static Dictionary<SettingValueType, string> s_TypeToString;
        private static Dictionary<string, SettingValueType> s_StringToType;

        #endregion
    }
}
