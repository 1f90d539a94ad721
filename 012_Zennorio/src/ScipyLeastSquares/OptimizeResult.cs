using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ScipyLeastSquares
{
    /// <summary>
    /// Holds the solver outcome. The typed properties and the string indexer are separate stores,
    /// so setting one never updates the other.
    /// </summary>
    internal class OptimizeResult
    {
        private readonly Dictionary<string, object> _dict = new Dictionary<string, object>();

        // Optional generic indexer to behave like Python dict (result['x'])
        public object this[string key]
        {
            // A missing key returns null instead of throwing.
            get => _dict.TryGetValue(key, out var v) ? v : null;
            set => _dict[key] = value;
        }

        // Strongly typed common properties (corresponding to Python fields)
        public double[] x { get; set; }
        public double cost { get; set; }
        public double[] fun { get; set; }
        /// <summary>
        /// Holds a Matrix&lt;double&gt;, or a LinearOperator when the Jacobian is matrix-free.
        /// </summary>
        public object jac { get; set; } // could be Matrix<double> or LinearOperator
        public double[] grad { get; set; }
        public double optimality { get; set; }
        public int[] active_mask { get; set; }
        public int nfev { get; set; }
        /// <summary>
        /// Null when Jacobian evaluations were not counted.
        /// </summary>
        public int? njev { get; set; }
        public int status { get; set; }
        public string message { get; set; }
        public bool success { get; set; }

        public int nit { get; set; }

        // Convenience methods similar to Python's `in` usage
        public bool Has(string key) => _dict.ContainsKey(key);

        // Pretty print similar to Python's __repr__ (selected fields)
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine($"status: {status}");
            sb.AppendLine($"success: {success}");
            sb.AppendLine($"message: {message}");
            sb.AppendLine($"cost: {cost}");
            sb.AppendLine($"optimality: {optimality}");
            sb.AppendLine($"nfev: {nfev}, njev: {njev}");
            // Fields other than x are always printed. x is printed only when it is set.
            if (x != null) sb.AppendLine("x: [" + string.Join(", ", x) + "]");
            return sb.ToString();
        }
    }
}
