using MathNet.Numerics.LinearAlgebra.Factorization;

namespace Zennorio.Model.Math
{
    /// <summary>
    /// LU decomposition with partial pivoting of a square GeneralMatrix (MathNet.Numerics does
    /// the factorization).
    /// </summary>
    public class LUDecomposition
    {
        private readonly LU<double> lu;

        public LUDecomposition(GeneralMatrix matrix)
        {
            this.lu = matrix.ToMathNetMatrix().LU();
        }

        /// <summary>
        /// Solves A * X = B.
        /// </summary>
        public GeneralMatrix Solve(GeneralMatrix B)
        {
            return GeneralMatrix.FromMathNetMatrix(this.lu.Solve(B.ToMathNetMatrix()));
        }

        public double Determinant()
        {
            return this.lu.Determinant;
        }
    }
}
