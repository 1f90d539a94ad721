using MathNet.Numerics.LinearAlgebra.Factorization;

namespace Zennorio.Model.Math
{
    /// <summary>
    /// QR decomposition of a GeneralMatrix with at least as many rows as columns (MathNet.Numerics
    /// does the factorization).
    /// </summary>
    public class QRDecomposition
    {
        private readonly QR<double> qr;

        public QRDecomposition(GeneralMatrix matrix)
        {
            this.qr = matrix.ToMathNetMatrix().QR();
        }

        /// <summary>
        /// Least-squares solution X of A * X = B.
        /// </summary>
        public GeneralMatrix Solve(GeneralMatrix B)
        {
            return GeneralMatrix.FromMathNetMatrix(this.qr.Solve(B.ToMathNetMatrix()));
        }
    }
}
