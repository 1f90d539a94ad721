// Stands in for Mechanical.Core.MathA of the outside library Mechanical: angle constants.
namespace Mechanical.Core
{
    public static class MathA
    {
        /// <summary>Pi / 2.</summary>
        public const double PI_2 = System.Math.PI / 2.0;

        /// <summary>Pi * 2.</summary>
        public const double PI2 = System.Math.PI * 2.0;
    }
}
