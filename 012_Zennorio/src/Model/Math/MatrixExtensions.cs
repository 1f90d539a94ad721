namespace Zennorio.Model.Math
{
    public static class MatrixExtensions
    {
        /// <summary>
        /// Scale along X and Y of a 2D homogeneous transformation: the lengths of the images of
        /// the two unit axes (its first two columns).
        /// </summary>
        public static Vector2D ScaleFromTransformation(this IMatrix transformation)
        {
            return new Vector2D(
                System.Math.Sqrt(transformation[0, 0] * transformation[0, 0] + transformation[1, 0] * transformation[1, 0]),
                System.Math.Sqrt(transformation[0, 1] * transformation[0, 1] + transformation[1, 1] * transformation[1, 1]));
        }
    }
}
