/*
 * Names the finite-difference Jacobian methods and tests whether a string is one of them.
 */
namespace ScipyLeastSquares
{
    internal static class FdMethods
    {
        public static readonly string[] All = { "2-point", "3-point", "cs" };
        public static bool IsFd(string s) => s == "2-point" || s == "3-point" || s == "cs";
    }
}
