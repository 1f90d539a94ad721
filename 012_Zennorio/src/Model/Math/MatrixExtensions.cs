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

        /// <summary>
        /// Applies a 3x3 homogeneous transformation (homography) to a point: the point is taken
        /// as the column (X, Y, 1) and the result is divided by its third coordinate.
        /// </summary>
        public static Vector2D Transform(this IMatrix transformation, Vector2D point)
        {
            double w = transformation[2, 0] * point.X + transformation[2, 1] * point.Y + transformation[2, 2];
            return new Vector2D(
                (transformation[0, 0] * point.X + transformation[0, 1] * point.Y + transformation[0, 2]) / w,
                (transformation[1, 0] * point.X + transformation[1, 1] * point.Y + transformation[1, 2]) / w);
        }

        /// <summary>
        /// Calls the action with row index, column index and value for every element, row by row.
        /// </summary>
        public static void Foreach(this IMatrix matrix, System.Action<int, int, double> action)
        {
            for (int i = 0; i < matrix.RowCount; ++i)
                for (int j = 0; j < matrix.ColumnCount; ++j)
                    action(i, j, matrix[i, j]);
        }

        /// <summary>
        /// The largest element of the matrix.
        /// </summary>
        public static double Max(this IMatrix matrix)
        {
            double max = double.MinValue;
            matrix.Foreach((i, j, e) => { if (e > max) max = e; });
            return max;
        }
    }
}
