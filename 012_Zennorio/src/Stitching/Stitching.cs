/*
 * Reconstructs the 2D positions of sensors in a ring from noisy pairwise distances by
 * least-squares fitting, and adds helpers to generate, perturb and normalize coordinates.
 * Distances are keyed by (i, j) pairs linking each sensor to its next three neighbours around the
 * ring, as DistdictFromCoords produces them. RepeatedNoiseSeededRefit runs NoiseSeededRefit N
 * times. Each run starts from a circle sized from the neighbour distances, jitters it with random
 * vectors, and calls RefitCoords, which fits every coordinate except the first point and the
 * second point's x. The run with the lowest cost is returned, and NormalizeCoords can put a result
 * into a fixed orientation.
 */
namespace Stitching{
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Linq;
	using System.Threading;
	
	using Mechanical.Collections;
	using Mechanical.Core;
	using MathNet.Numerics.LinearAlgebra;
	using ScipyLeastSquares;

	static class Stitching
	{
		/// <summary>
		/// Uses the Box-Muller transform. Because 1 - NextDouble lies in (0, 1], Log never receives
		/// zero.
		/// </summary>
		public static double RandomNormal(Random rng, double mean, double sigma)
		{
		    var u1 = 1.0-rng.NextDouble();
		    var u2 = 1.0-rng.NextDouble();
		    var randStdNormal = Math.Sqrt(-2.0 * Math.Log(u1)) * Math.Cos(2.0 * Math.PI * u2);
			return mean + sigma * randStdNormal;
		}
		static double[] Array2(double x, double y) => new[]{x, y};
		public static IEnumerable<double[]> CreateCircularCoords(int N, double r)
		{
			for (int i = 0; i < N; ++i)
			{
				// The points are evenly spaced by angle; for example, N = 4 and r = 1 gives about
				// (1,0), (0,1), (-1,0), (0,-1).
				double a = (2.0 * Math.PI / N) * i;

				yield return new [] {r*Math.Cos(a), r*Math.Sin(a)};
			}
		}

		public static Dictionary<(int, int), double> DistdictFromCoords(double[,] coords)
		{
			int N = coords.GetLength(0);
			
			var distdict = new Dictionary<(int, int), double>();
			
			for (int i = 0; i < N; i++)
			{
			    // Links each sensor to the next three around the ring with wraparound; for N = 5,
			    // sensor 4 gets keys (4,0), (4,1) and (4,2).
			    for (int di = 1; di <= 3; di++)
			    {
			        int j = (i + di) % N;
			        double xd = coords[i,0] - coords[j,0];
			        double yd = coords[i,1] - coords[j,1];
			        distdict[(i, j)] = Math.Sqrt(xd * xd + yd * yd);
			    }
			}

			return distdict;
		}

		static double[] GetRandnormVector(double sigma, Random rng)
		{
			double mag = Math.Abs(RandomNormal(rng, 0, sigma));
			double angle = rng.NextDouble() * 2 * Math.PI;
			return new [] {mag * Math.Cos(angle), mag * Math.Sin(angle)};
		}

		/// <summary>
		/// Returns the refitted coordinates together with the solver's cost. distsNoise must
		/// contain every key that DistdictFromCoords produces for this point count, because each
		/// residual looks its key up by indexer.
		/// </summary>
		public static (double[,], double) RefitCoords(double[,] coords, Dictionary<(int, int), double> distsNoise,
		                                              double gtol = 1e-10, double ftol = 1e-10)
		{
			double[] pars0 = ParamsFromCoords(coords);
			var opt = LeastSquaresSolver.LeastSquares(paramsv =>
				{
					double[,] testfitCoords = CoordsFromParams(coords, paramsv);
			        var testfitDists = DistdictFromCoords(testfitCoords);
			        
			        // Residuals follow the key order of the trial dictionary, and each one is
			        // matched to the noisy distance stored under the same key.
			        return testfitDists.Keys.Select(k => Math.Abs(testfitDists[k] - distsNoise[k])).ToArray();
				}, 
				pars0,
				method: "lm",
				ftol:ftol,
				xtol:1e-08,
				gtol:gtol);

			return (CoordsFromParams(coords, opt.x), opt.cost);
		}
		
		static double[] ParamsFromCoords(double[,] coords)
		{
			int N = coords.GetLength(0);

			double[] flatCoords = new double[N*2];
			
			for (int i = 0; i < N; ++i)
			{
				flatCoords[2 * i    ] = coords[i, 0];
				flatCoords[2 * i + 1] = coords[i, 1];
			}

			// The first three flattened values (x0, y0, x1) are held fixed, leaving 2N - 3
			// unknowns; for example, N = 4 gives 5 parameters.
			double[] parameters = new double[N*2 - 3];
			
			Array.Copy(sourceArray: flatCoords, sourceIndex: 3, destinationArray: parameters, destinationIndex: 0, length: parameters.Length);

			return parameters;
		}
		
		static double[,] CoordsFromParams(double[,] coords, double[] paramsv)
		{
			int N = coords.GetLength(0);

			double[] flatCoords = new double[N * 2];

			// Restores the three fixed values from the coords passed in, so the same coords must
			// be used here as when building the parameters; RefitCoords does this.
			flatCoords[0] = coords[0, 0];
			flatCoords[1] = coords[0, 1];
			flatCoords[2] = coords[1, 0];
			
			Array.Copy(sourceArray: paramsv, sourceIndex: 0, destinationArray: flatCoords, destinationIndex: 3, length: paramsv.Length);

			double[,] newCoords = new double[N, 2];

			for (int i = 0; i < N; ++i)
			{
				newCoords[i, 0] = flatCoords[2 * i    ];
				newCoords[i, 1] = flatCoords[2 * i + 1];
			}

			return newCoords;
		}
		
		static bool IsMeshCcw(double[,] coords)
		{
			int n = coords.GetLength(0);
			double calcSign = 0;
			
			for (int i = 0; i < n; i++) 
			{
				int j = (i + 1) % n;
				double x1 = coords[i, 0];
				double y1 = coords[i, 1];
				double x2 = coords[j, 0];
				double y2 = coords[j, 1];

				// For counterclockwise order this sum is negative; for example, the square (0,0),
				// (1,0), (1,1), (0,1) sums to -2.
				calcSign += (x2 - x1) * (y2 + y1);
			}

			return (calcSign < 0.0);
		}

		public static double[,] NormalizeCoords(double[,] coords)
		{
			int N = coords.GetLength(0);

			var newCoords = new double[N,2];
			bool wasCCW = IsMeshCcw(coords);

			for (int i = 0; i < N; ++i)
			{
				// Mirroring x turns a clockwise ring into a counterclockwise one, so every result
				// shares the same winding.
				newCoords[i, 0] = wasCCW ? coords[i, 0] : -coords[i, 0];
				newCoords[i, 1] = coords[i, 1];
			}

			// Shifts the points so that point 0 sits at the origin.
			double ox = newCoords[0, 0], oy = newCoords[0, 1];
			for (int i = 0; i < N; ++i)
			{
				newCoords[i, 0] -= ox;
				newCoords[i, 1] -= oy;
			}

			// Rotating by -u puts point 1 on the positive x-axis; for example, (0,2) has u = π/2
			// and ends at (2,0).
			double u = Math.Atan2(newCoords[1, 1], newCoords[1, 0]);
			double cos_u = Math.Cos(-u), sin_u = Math.Sin(-u);
			var H = MathNet.Numerics.LinearAlgebra.Double.Matrix.Build.DenseOfArray(new[,] {{cos_u, -sin_u}, {sin_u, cos_u}});
			var v = MathNet.Numerics.LinearAlgebra.Double.Vector.Build;

			for (int i = 0; i < N; ++i)
			{
				var point = v.DenseOfArray(new[] { newCoords[i, 0], newCoords[i, 1] });
				var rotated = H * point;

				// protect against floating-point errors (was causing -0.0000000000001):
				const double epsilon = 0.000000000001;
				double protectedX = Math.Abs(rotated[0]) < epsilon ? 0.0 : rotated[0];
				double protectedY = Math.Abs(rotated[1]) < epsilon ? 0.0 : rotated[1];
				
				newCoords[i, 0] = protectedX;
				newCoords[i, 1] = protectedY;
			}

			return newCoords;
		}

		public static double[,] CoordsAddNoise(double[,] coords, double sigmaNoiseVector, Random rng)
		{
			int N = coords.GetLength(0);
			double[,] noisyCoords = new double[N,2];
			
			for (int i = 0; i < N; ++i)
			{
				double[] noiseVector = GetRandnormVector(sigmaNoiseVector, rng);
				
				noisyCoords[i, 0] = coords[i, 0] + noiseVector[0];
				noisyCoords[i, 1] = coords[i, 1] + noiseVector[1];
			}
			
			return noisyCoords;
		}

		static (double[,], double) NoiseSeededRefit(Dictionary<(int, int), double> distsNoise, int sensorCount, Random rng,
		                                     double magnitudeNoiseMult = 1.0, double gtol = 1e-10, double ftol = 1e-10)
		{
			// Sums the (i, i+1) neighbour distances as a ring perimeter, then divides by 2π to get
			// a radius; eight distances of 1 give about 1.27.
			double avgDist = distsNoise.Where(kv => (kv.Key.Item1 + 1) % sensorCount == kv.Key.Item2)
			                           .Sum(kv => kv.Value) / 2.0 / Math.PI;
			
			var coords0list = CreateCircularCoords(sensorCount, avgDist).ToList();
			// The jitter size scales with the start radius, so starting points are perturbed in
			// proportion to the ring's size.
			double sigmaNoiseVector = avgDist*magnitudeNoiseMult;

			return RefitCoords(CoordsAddNoise(To2D(coords0list), sigmaNoiseVector, rng), 
			                   distsNoise, 
			                   gtol, 
			                   ftol);
		}

		public static (double[,], double) RepeatedNoiseSeededRefit(int N, 
		                                                           Dictionary<(int, int), double> distsNoise, 
		                                                           int sensorCount, 
		                                                           Random rng,
		                                                           double magnitudeNoiseMult = 0.25, 
		                                                           double gtol = 1e-10, 
		                                                           double ftol = 1e-10, 
		                                                           IProgress<int> progress = null)
		{
			// Forwards to the cancellable overload using CancellationToken.None.
			return RepeatedNoiseSeededRefit(N, distsNoise, sensorCount, rng, CancellationToken.None, magnitudeNoiseMult, gtol, ftol, progress);
		}

		public static (double[,], double) RepeatedNoiseSeededRefit(int N, 
		                                                           Dictionary<(int , int), double> distsNoise, 
		                                                           int sensorCount, 
		                                                           Random rng,
		                                                           CancellationToken cancellationToken,
		                                                           double magnitudeNoiseMult = 0.25, 
		                                                           double gtol = 1e-10, double ftol = 1e-10, 
		                                                           IProgress<int> progress = null)
		{
			if (rng == null) throw new ArgumentNullException(nameof(rng));

			progress?.Report(0);
			int lastReportedPercent = 0;

			var candidates = new List<(double[,], double)>();
			
			for (int i = 0; i < N; ++i)
			{
				// Cancellation returns (null, NaN) instead of throwing, so callers must check the
				// result.
				if (cancellationToken.IsCancellationRequested) return(null, double.NaN);
				
				// Percent is computed before run i, and a report is sent only when it rises; for
				// example, N = 4 and i = 1 gives 25.
				int percent = Math.Max(0, Math.Min(100, (int)Math.Round(i * 100.0 / N)));
				
				if (percent > lastReportedPercent)
				{
					progress?.Report(percent);
					lastReportedPercent = percent;
				}
			
				candidates.Add(NoiseSeededRefit(distsNoise, sensorCount, rng, magnitudeNoiseMult, gtol, ftol));
			}

			// Sorts ascending by cost, so index 0 is the best fit. N must be at least 1 for that
			// entry to exist.
			candidates.Sort((a, b) => a.Item2.CompareTo(b.Item2));
			// Reports 100% when done, if not reported yet:

			if (lastReportedPercent < 100) progress?.Report(100);
			return candidates[0];
		}

		public static double[,] To2D(List<double[]> list)
		{
			// Only the first two entries of each inner array are copied.
			double[,] result = new double[list.Count, 2];

			for (int i = 0; i < list.Count; ++i)
			{
			    result[i, 0] = list[i][0];
			    result[i, 1] = list[i][1];
			}

			return result;
		}
	}
}
