/*
 * Exposes the EnumHelperU8 checks for a byte-backed enum as reusable validation conditions. Each
 * condition is a private class created once per TEnum and returned through a static property. Its
 * Test method asks EnumHelperU8 and throws an ArgumentException naming the given id when the check
 * fails. The conditions on TEnum values also put the value's name from GetNameFromValid into the
 * message, or empty text when that name is null. IsValid alone takes the raw byte.
 */
using System;
using System.Reflection;

using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.ArborSonic3D.Utils.Reflection;
using Zennorio.ArborSonic3D.Utils.Info;

namespace Zennorio.ArborSonic3D.Utils
{
internal static class EnumConditionsU8<TEnum>
    where TEnum : struct, IComparable, IFormattable, IConvertible
{
    private static IsDefinedCondition           isDefinedCondition = new IsDefinedCondition();
    private static IsValidCondition             isValidCondition = new IsValidCondition();
    private static IsSingleFlagCondition        isSingleFlagCondition = new IsSingleFlagCondition();
    private static IsMultiFlagDefinedCondition  isMultiFlagDefinedCondition = new IsMultiFlagDefinedCondition();
    private static IsSingleFlagOrDefaultCondition isSingleFlagOrDefaultCondition = new IsSingleFlagOrDefaultCondition();

    public static IValidationCondition<TEnum>   IsDefined                   { get { return isDefinedCondition; } }
    /// <summary>
    /// Takes the raw byte, so numbers outside the declared set can be tested without first
    /// converting them to TEnum.
    /// </summary>
    public static IValidationCondition<byte>    IsValid                     { get { return isValidCondition; } }
    public static IValidationCondition<TEnum>   IsSingleFlag                { get { return isSingleFlagCondition; } }
    public static IValidationCondition<TEnum>   IsMultiFlagDefined          { get { return isMultiFlagDefinedCondition; } }
    public static IValidationCondition<TEnum>   IsSingleFlagOrDefault       { get { return isSingleFlagOrDefaultCondition; } }



    private class IsDefinedCondition : IValidationCondition<TEnum>
    {
        public void Test(TEnum value, string id)
        {
            if (!EnumHelperU8<TEnum>.IsDefined(value))
            {
                // Convert.ToByte turns the enum into its underlying byte so GetNameFromValid can
                // build a flag-joined name for an undeclared combination.
                var name = EnumHelperU8<TEnum>.GetNameFromValid(Convert.ToByte(value));
                throw new ArgumentException(
                    string.Format("The enum value ({0}) is not defined! (GetNameFromValid: {1})", id, name ?? string.Empty));
            }
        }
    }

    private class IsValidCondition : IValidationCondition<byte>
    {
        public void Test(byte value, string id)
        {
            if (!EnumHelperU8<TEnum>.IsValid(value))
            {
                throw new ArgumentException(
                    string.Format("The enum value ({0}) is not valid!", id));
            }
        }
    }
    private class IsSingleFlagCondition : IValidationCondition<TEnum>
    {
        public void Test(TEnum value, string id)
        {
            if (!EnumHelperU8<TEnum>.IsSingleFlag(value))
            {
                var name = EnumHelperU8<TEnum>.GetNameFromValid(Convert.ToByte(value));
                throw new ArgumentException(
                    string.Format("The enum value ({0}) is not a single flag! (GetNameFromValid: {1})", id, name ?? string.Empty));
            }
        }
    }

    private class IsMultiFlagDefinedCondition : IValidationCondition<TEnum>
    {
        public void Test(TEnum value, string id)
        {
            // Zero and single flags fail here, as do undeclared values.
            if (!EnumHelperU8<TEnum>.IsMultiFlagDefined(value))
            {
                var name = EnumHelperU8<TEnum>.GetNameFromValid(Convert.ToByte(value));
                throw new ArgumentException(
                    string.Format("The enum value ({0}) is not a predefined multi-flag constant! (GetNameFromValid: {1})", id, name ?? string.Empty));
            }
        }
    }

    private class IsSingleFlagOrDefaultCondition : IValidationCondition<TEnum>
    {
        public void Test(TEnum value, string id)
        {
            // Zero passes even when the enum does not declare it; undeclared combinations fail.
            if (!EnumHelperU8<TEnum>.IsSingleFlagOrDefault(value))
            {
                var name = EnumHelperU8<TEnum>.GetNameFromValid(Convert.ToByte(value));
                throw new ArgumentException(
                    string.Format("The enum value ({0}) is not a single flag or the default value! (GetNameFromValid: {1})", id, name ?? string.Empty));
            }
        }
    }
}
}
