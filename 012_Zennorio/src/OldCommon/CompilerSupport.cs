// Types that newer compilers use and that .NET Framework 4.8 lacks (or holds only internally).

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Marks init-only setters.
    /// </summary>
    internal static class IsExternalInit
    {
    }
}

namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// The value (or return value) is never null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, Inherited = false)]
    internal sealed class NotNullAttribute : Attribute
    {
    }
}
