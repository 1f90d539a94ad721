/*
 * Names the three axes, X, Y and Z, as 0, 1 and 2.
 */
namespace Zennorio.Model.Math
{
    public enum Dim
    {
        X,
        Y,
        Z,
    }
}
