using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MathNet.Numerics.LinearAlgebra;
    
using ScipyLeastSquares;

namespace Stitching
{
    internal static class Stitching
    {
        public static double RandomNormal(Random rng, double mean, double sigma)
        {
            // Subtracting from 1 maps NextDouble's [0,1) to (0,1], so Log never sees zero.
            double u1 = 1.0 - rng.NextDouble();
            double u2 = 1.0 - rng.NextDouble();
            // Box-Muller transform: z is standard normal; only the cosine branch is used.
            double z = Math.Sqrt(-2.0 * Math.Log(u1))
                       * Math.Cos(2.0 * Math.PI * u2);
            return mean + sigma * z;
        }

        private static double[] Array2(double x, double y) => new[] { x, y };

        public static IEnumerable<double[]> CreateCircularCoords(int N, double r)
        {
            for (int i = 0; i < N; i++)
            {
                double theta = (2.0 * Math.PI / N) * i;
                yield return new[]
                {
                    r * Math.Cos(theta),
                    r * Math.Sin(theta)
                };
            }
        }

        public static Dictionary<(int,int), double> DistdictFromCoords(double[,] coords)
        {
            int len = coords.GetLength(0);
            var result = new Dictionary<(int,int), double>();
            for (int i = 0; i < len; i++)
            {
                // Each node is linked to its next three neighbours around the ring, e.g. with 8
                // nodes node 6 pairs with 7, 0 and 1. With fewer than four nodes a pair repeats or
                // a node pairs with itself.
                for (int j = 1; j <= 3; j++)
                {
                    int k = (i + j) % len;
                    double dx = coords[i,0] - coords[k,0];
                    double dy = coords[i,1] - coords[k,1];
                    result[(i,k)] = Math.Sqrt(dx*dx + dy*dy);
                }
            }
            return result;
        }

        private static double[] GetRandnormVector(double sigma, Random rng)
        {
            var magnitude = Math.Abs(RandomNormal(rng, 0, sigma));
            var direction = rng.NextDouble() * Math.PI * 2;
            var x = magnitude * Math.Cos(direction);
            var y = magnitude * Math.Sin(direction);
            return new[] { x, y };
        }

        /// <summary>
        /// Refit a mesh of 2D vertices to a target set of node-to-node distances.
        /// </summary>
        public static (double[,] coords, double cost) RefitCoords(
            double[,] coords, // Nx2 array of initial [x,y] guesses
            Dictionary<(int,int), double> distsNoise, // target distances
            double gtol = 1e-10, // gradient tolerance
            double ftol = 1e-10  // function tolerance
        )
        {
            // Flatten initial parameters (first two fixed for alignment)
            double[] x0 = ParamsFromCoords(coords);

            // Residual function for optimization
            Func<double[], double[]> residualFn = paramsv =>
            {
                // Reconstruct full coords
                var coordsFit = CoordsFromParams(coords, paramsv);
                // Compute distance residuals
                var testfitDists = DistdictFromCoords(coordsFit);
                // Residuals follow the fitted dictionary's keys, so distsNoise must contain every
                // (i, (i+j) % N) key for j = 1..3 or the lookup throws.
                return testfitDists.Keys
                    .Select(k => Math.Abs(testfitDists[k] - distsNoise[k]))
                    .ToArray();
            };

            // Perform LM optimization
            OptimizeResult result = LeastSquaresSolver.LeastSquares(
                residualFn,
                x0,
                method: "lm",
                ftol: ftol,
                xtol: 1e-8,
                gtol: gtol
            );

            // Reconstruct final coords
            double[,] refittedCoords = CoordsFromParams(coords, result.x);

            // Cost is the solver's reported cost for the best parameters, used to rank repeated
            // refits.
            return (refittedCoords, result.cost);
        }

        /// <summary>
        /// Initialize the starting parameters for refit with the first two node xy[0] = [0,0] fixed (for understanding and comparison).
        /// </summary>
        private static double[] ParamsFromCoords(double[,] coords)
        {
            int N = coords.GetLength(0);

            double[] paramsAll = new double[N * 2];

            for (int i = 0; i < N; i++)
            {
                paramsAll[2 * i] = coords[i, 0];
                paramsAll[2 * i + 1] = coords[i, 1];
            }

            // The first three values (node 0 x,y and node 1 x) are held fixed, removing
            // translation and, together with node 1 free only in y, rotation. For 8 nodes that
            // leaves 13 free parameters.
            double[] paramsv = new double[N * 2 - 3];
            Array.Copy(paramsAll, 3, paramsv, 0, paramsv.Length);
            return paramsv;
        }

        /// <summary>
        /// Convert a 2xN array of offsets and the normalized node XY coordinates to a 2xN array of original xy mesh coordinates
        /// </summary>
        private static double[,] CoordsFromParams(double[,] coords, double[] paramsv)
        {
            int N = coords.GetLength(0);
            double[] paramsAll = new double[N * 2];
            paramsAll[0] = coords[0, 0];
            paramsAll[1] = coords[0, 1];
            // Fixed values are restored from the original coords, so they must match what
            // ParamsFromCoords dropped.
            paramsAll[2] = coords[1, 0];

            Array.Copy(paramsv, 0, paramsAll, 3, paramsv.Length);

            double[,] result = new double[N, 2];

            for (int i = 0; i < N; i++)
            {
                result[i, 0] = paramsAll[2 * i];
                result[i, 1] = paramsAll[2 * i + 1];
            }

            return result;
        }

        private static bool IsMeshCcw(double[,] coords)
        {
            double signedArea = 0.0;
            int n = coords.GetLength(0);
            for (int i = 0; i < n; i++)
            {
                int j = (i + 1) % n;
                double xi = coords[i, 0];
                double yi = coords[i, 1];
                double xj = coords[j, 0];
                double yj = coords[j, 1];
                // Shoelace-style sum: a negative value means clockwise winding, which is what the
                // returned flag carries.
                signedArea += (xj - xi) * (yj + yi);
            }
            bool isCw = signedArea < 0;
            return isCw;
        }

        public static double[,] NormalizeCoords(double[,] coords)
        {
            var numCoords = coords.GetLength(0);

            var normld = new double[numCoords, 2];

            // Make sure the coords are transformed into cw order
            var ccw = IsMeshCcw(coords);
            for (var i = 0; i < numCoords; i++)
            {
                // Mirroring x flips the winding, so all outputs share one orientation before
                // translation and rotation.
                normld[i, 0] = ccw ? coords[i, 0] : -coords[i, 0];
                normld[i, 1] = coords[i, 1];
            }
            // Translation
            var translation_x = normld[0, 0];
            var translation_y = normld[0, 1];

            for (var i = 0; i < numCoords; i++)
            {
                normld[i, 0] = normld[i, 0] - translation_x;
                normld[i, 1] = normld[i, 1] - translation_y;
            }

            // Normalize coordinates
            var angle = Math.Atan2(normld[1, 1], normld[1, 0]);
            var rCos = Math.Cos(-angle);
            var rSin = Math.Sin(-angle);

            var rotationalMatrix = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.DenseOfArray(new[,]
            {
                {rCos, -rSin},
                {rSin, rCos}
            });

            var vectorBuilder = MathNet.Numerics.LinearAlgebra.Vector<double>.Build;

            for (var i = 0; i < numCoords; i++)
            {
                var v = vectorBuilder.DenseOfArray(new[] { normld[i, 0], normld[i, 1] });
                var rotated = rotationalMatrix * v;
                // Values within 1e-12 of zero are snapped to zero so rotation rounding does not
                // leave tiny residues.
                var x = Math.Abs(rotated[0]) < 1e-12 ? 0 : rotated[0];
                var y = Math.Abs(rotated[1]) < 1e-12 ? 0 : rotated[1];
                normld[i, 0] = x;
                normld[i, 1] = y;
            }

            return normld;
        }

        public static double[,] CoordsAddNoise(
            double[,] coords, double sigmaNoiseVector, Random rng)
        {
            var numCoords = coords.GetLength(0);
            var noisyCoords = new double[numCoords, 2];
            for (var i = 0; i < numCoords; i++)
            {
                var noise = GetRandnormVector(sigmaNoiseVector, rng);
                noisyCoords[i, 0] = coords[i, 0] + noise[0];
                noisyCoords[i, 1] = coords[i, 1] + noise[1];
            }
            return noisyCoords;
        }

        /// <summary>
        /// Initialize from a fake ideal circle (radius from node-to-node dists) with measurement noise, refit.
        /// </summary>
        private static (double[,] coords, double refitCost) NoiseSeededRefit(Dictionary<(int,int), double> distsNoise, int sensorCount, Random rng, double magnitudeNoiseMult = 1.0, double gtol = 1e-10, double ftol = 1e-10)
        {
            // Adjacent-pair distances sum to roughly the perimeter, so dividing by 2π estimates a
            // circle radius, e.g. 8 gaps of 10 give about 12.7.
            var avgNodeToNodeDist = distsNoise.Where(kv => (kv.Key.Item1 + 1) % sensorCount == kv.Key.Item2).Sum(kv => kv.Value) / 2 / Math.PI;

            var coordsCircularNoiseFree = CreateCircularCoords(sensorCount, avgNodeToNodeDist).ToList();

            // Noise sigma scales with that radius, so magnitudeNoiseMult is relative to tree size.
            var coordsCircularNoise11 = CoordsAddNoise(To2D(coordsCircularNoiseFree), avgNodeToNodeDist * magnitudeNoiseMult, rng);
            // Refit from the scaled noise with the true (?) node to node dists, report transformation and cost
            return RefitCoords(coordsCircularNoise11, distsNoise, gtol: gtol, ftol: ftol);
        }

        /// <summary>
        /// Convenience version without cancellation support.
        /// </summary>
        public static (double[,] coords, double refitCost) RepeatedNoiseSeededRefit(
            int N,
            Dictionary<(int, int), double> distsNoise,
            int sensorCount,
            Random rng,
            double magnitudeNoiseMult = 0.25,
            double gtol = 1e-10,
            double ftol = 1e-10,
            IProgress<int> progress = null)
        {
            return RepeatedNoiseSeededRefit(
                N, distsNoise, sensorCount, rng, CancellationToken.None,
                magnitudeNoiseMult, gtol, ftol, progress);
        }

        /// <summary>
        /// Initialize from a fake ideal circle (radius from node-to-node dists) with measurement noise, refit N times, return best overall fit.
        /// </summary>
        /// <param name="N">Number of iterations</param>
        /// <param name="distsNoise">Target distances</param>
        /// <param name="sensorCount">Number of nodes</param>
        /// <param name="rng">Source of random measurement noise</param>
        /// <param name="magnitudeNoiseMult">Amount of noise (1.0 = 1 node-node-dist, 0.1 = 10%)</param>
        /// <param name="gtol">Gradient tolerance for the refit LM solver (default 1e-10)</param>
        /// <param name="ftol">Function tolerance for the refit LM solver (default 1e-10)</param>
        /// <param name="cancellationToken">Token checked between iterations; null-free — pass CancellationToken.None if you don't need it.</param>
        public static (double[,] coords, double refitCost) RepeatedNoiseSeededRefit(
            int N,
            Dictionary<(int, int), double> distsNoise,
            int sensorCount,
            Random rng,
            CancellationToken cancellationToken,
            double magnitudeNoiseMult = 0.25,
            double gtol = 1e-10,
            double ftol = 1e-10,
            IProgress<int> progress = null)
        {
            if (rng == null)
                throw new ArgumentNullException(nameof(rng));

            if (progress != null)
                progress.Report(0);
            int lastReportedPercent = 0;

            // Try k times, report best result
            var refitResults =
                new List<(double[,] coords, double cost)>();
            for (int i = 0; i < N; i++)
            {
                // Cancelling returns (null, NaN) rather than throwing.
                if (cancellationToken.IsCancellationRequested)
                    return (null, double.NaN); // Caller checks token.IsCancellationRequested and discards the result.

                // Progress is reported only when the whole percent rises, so large N does not
                // flood the callback.
                int percent = System.Math.Max(0, System.Math.Min(100, (int)System.Math.Round(i * 100.0 / N)));
                if (percent > lastReportedPercent)
                {
                    if (progress != null)
                        progress.Report(percent);
                    lastReportedPercent = percent;
                }

                refitResults.Add(NoiseSeededRefit(distsNoise, sensorCount, rng, magnitudeNoiseMult, gtol, ftol));
            }

            // Lowest cost first; with N = 0 the list is empty and indexing throws.
            refitResults.Sort((a, b) => a.cost.CompareTo(b.cost));

            if (lastReportedPercent < 100 && progress != null)
                progress.Report(100);

            return refitResults[0];
        }

        public static double[,] To2D(List<double[]> list)
        {
            var arr = new double[list.Count, 2];

            for (int r = 0; r < list.Count; r++)
            {
                arr[r, 0] = list[r][0];
                arr[r, 1] = list[r][1];
            }

            return arr;
        }
    }
}
