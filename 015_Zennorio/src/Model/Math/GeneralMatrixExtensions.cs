using System;

namespace Zennorio.Model.Math
{
    /// <summary>
    /// A static extension class for GeneralMatrix to implement methods that the Matrix class has, but GM does not.
    /// </summary>
    public static class GeneralMatrixExtensions
    {
        /// <summary>
        /// Compute and return the LU decomposition of this matrix
        /// </summary>
        /// <returns>An instance of LU decomposition for this matrix</returns>
        public static LUDecomposition LUD(this GeneralMatrix matrix)
        {
            return new LUDecomposition(matrix);
        }

        /// <summary>
        /// Compute and return the QR decomposition of this matrix
        /// </summary>
        /// <returns>An instance of QR decomposition for this matrix</returns>
        public static QRDecomposition QRD(this GeneralMatrix matrix)
        {
            return new QRDecomposition(matrix);
        }

        /// <summary>
        /// Solve the equation Ax = B
        /// </summary>
        /// <param name="B">The B in the above equation</param>
        /// <returns>The vector X in the above equation</returns>
        public static GeneralMatrix Solve(this GeneralMatrix matrix, GeneralMatrix B)
        {
            // Non-square systems go through QR, which gives the least-squares solution; square
            // ones use LU.
            if (matrix.RowDimension != matrix.ColumnDimension)
                return matrix.QRD().Solve(B);
            else
                return matrix.LUD().Solve(B);
        }

        /// <summary>
        /// Solve the equation transpose(X)A = transpose(B)
        /// </summary>
        /// <param name="B">The B in the above equation</param>
        /// <returns>The X in the above equation</returns>
        public static GeneralMatrix SolveTranspose(this GeneralMatrix matrix, GeneralMatrix B)
        {
            // Turns xA = B into Aᵀxᵀ = Bᵀ, so the result comes back as a column-form solution of
            // the transposed system.
            return matrix.Transpose().Solve(B.Transpose());
        }

        /// <summary>
        /// Computes the inverse of a square matrix
        /// </summary>
        /// <returns>Inverse of the matrix</returns>
        public static GeneralMatrix Inverse(this GeneralMatrix matrix)
        {
            // Solving against the identity gives the inverse; a non-square input would take the QR
            // path and return a least-squares pseudo-solution instead.
            return matrix.Solve(GeneralMatrix.Identity(matrix.RowDimension, matrix.RowDimension));
        }

        /// <summary>
        /// Compute and return the determinant of this matrix
        /// </summary>
        /// <returns>The determinant of this matrix</returns>
        public static double Determinant(this GeneralMatrix matrix)
        {
            // Determinant is taken from the LU factors, so it is meaningful only for square
            // matrices.
            return matrix.LUD().Determinant();
        }
    }
}
