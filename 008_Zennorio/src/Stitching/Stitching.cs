using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Stitching;
using Mechanical.Core;
using ScipyLeastSquares;

namespace Stitching {
	internal static class Stitching {
		/// <summary>
		/// Generates a normally distributed random variable with given mean and sigma
		/// </summary>
		/// <param name="rng">Random number generator</param>
		/// <param name="mean">The mean/average of the distribution</param>
		/// <param name="sigma">The standard deviation of the distribution</param>
		/// <returns>A normally distributed random variable</returns>
		public static double RandomNormal(Random rng, double mean, double sigma) {
			// Subtracting from 1 maps [0,1) to (0,1], so Log(u1) is never taken of zero.
			double u1 = 1.0-rng.NextDouble(); //uniform(0,1] random doubles
			double u2 = 1.0-rng.NextDouble();
			// Box-Muller transform: two uniform samples give one standard normal sample.
			double randStdNormal = Math.Sqrt(-2.0 * Math.Log(u1)) * Math.Cos(2.0 * Math.PI * u2); //random normal(0,1)
			return mean + sigma * randStdNormal; //random normal(mean,sigma^2)
		}




		private static double[] Array2(double x, double y) {
			return new double[] { x, y };
		}

		/// <summary>
		/// Creates a circular set of coordinates on a circle of radius r
		/// </summary>
		/// <param name="r"> radius</param>
		public static IEnumerable<double[]> CreateCircularCoords(int N, double r) {
			for (int i = 0; i < N; i++) {
				// Sensors are spaced evenly, starting on the positive x axis, e.g. N = 4 gives
				// angles 0, 90, 180 and 270 degrees.
				double theta = (2 * Math.PI / N) * i;
				yield return new[] {
										r * Math.Cos(theta),
										r * Math.Sin(theta)
									};
			}
		}
		/// <summary>
		/// The distances between sensors current-->current+1,current... back to -->current --> current+3
		/// </summary>
		/// <param name="coords">2D-Array representing the 2*N unmodifiable values of the space</param>
		public static Dictionary<(int, int), double> DistdictFromCoords(double[,] coords) {
			var N = coords.GetLength(0);
			var distd = new Dictionary<(int, int), double>();
			for (int current = 0; current < N; current++) {
				// Each sensor is linked to its next three neighbours, wrapping around; with N of 3
				// or fewer, keys repeat and later distances overwrite earlier ones.
				for (int step = 1; step <= 3; step++) //we only go to 3, not 4, as we compare back to the 3-step forward
				{
					// Keys are ordered as (current, next) after wrap-around, so a lookup must use
					// that same order.
					int next = (current + step) % N;

					double x1 = coords[current, 0], y1 = coords[current, 1];
					double x2 = coords[next, 0], y2 = coords[next, 1];
					double dist = Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));
					distd[(current, next)] = dist;
				}
			}
			return distd;
		}
		/// <summary>
		/// Creates random Vector of the norm |sigma|=length
		/// </summary>
		private static double[] GetRandnormVector(double sigma, Random rng) {
			double length = Math.Abs(RandomNormal(rng, 0, sigma));
			double theta = rng.NextDouble() * 2 * Math.PI;
			return new[] { length * Math.Cos(theta), length * Math.Sin(theta) };
		}
		/// <summary>
		/// Given some coordinates, refits them to be as close as possible to their distances
		/// </summary>
		/// <param name="coords">2D-Array representing the 2*N unmodifiable values of the initial space</param>
		/// <param name="distsNoise">Noised Distances</param>
		/// <param name="gtol">Termination tolerance</param>
		/// <param name="ftol">Termination tolerance</param>
		public static (double[,], double) RefitCoords(double[,] coords, Dictionary<(int, int), double> distsNoise, double gtol = 1e-10, double ftol = 1e-10) {
			// We fit sensor positions by reproducing measured sensor distances from the other sensors.
			// but the circumference is set,so we don't touch it.
			var initialParams = ParamsFromCoords(coords);
			// The residual keys come from the fitted layout's dictionary, so distsNoise must hold
			// every one of those keys or the indexer throws.
			Func<double[], double[]> fun = (double[] paramsv) => {
				var testfitCoords = CoordsFromParams(coords, paramsv); // here X-> (C,par) -> Coords -> distsTestfit -> distsTestfit-dists
				var testfitDists = DistdictFromCoords(testfitCoords);
				// The deviations are absolute values; the least-squares cost is the same as for
				// signed ones.
				return testfitDists.Keys.Select(k => Math.Abs(testfitDists[k] - distsNoise[k])).ToArray();//deviations
			};

			// Minimize the distance between fake and actual distances using LM (Levenbergs-Marquardt-Damping-Algorithm for optimap substructure Deviations)
			var optim = LeastSquaresSolver.LeastSquares(fun, initialParams, method: "lm", gtol: gtol, ftol: ftol);
			// Returns the refitted layout with the solver's final cost, which is used to rank
			// results.
			return (CoordsFromParams(coords, optim.x), optim.cost);
		}

		/// <summary>
		/// Retrieves a vector alternating x,y in a nx2 array while the first three elements are thrown away
		/// </summary>
		/// <param name="coords">2D-Array representing the 2*N unmodifiable values of the sensors</param>
		private static double[] ParamsFromCoords(double[,] coords) {
			int count = coords.GetLength(0);
			// First, flatten the xy-paired list of sensors into a coord alternating vector in the form:
			// [x,y,x,y------x,y]
			var initialAlternating = new double[count * 2];
			for (int i = 0; i < count; i++) {
				initialAlternating[2 * i] = coords[i, 0];
				initialAlternating[2 * i + 1] = coords[i, 1];
			}

			// We cannot fit them all, since the circumference is fully determined from just 3 of them, and
			// we gain no knowledge from having them in relative space rather than absolute space. So we fit
			// [x,y,x...]-->[x,y,...,x,y], by dropping the first 3([x,y,x])
			double[] paramsv = new double[count * 2 - 3];
			Array.Copy(initialAlternating, 3, paramsv, 0, paramsv.Length);
			return paramsv;
		}


		private static double[,] CoordsFromParams(double[,] coords, double[] paramsv) {
			int count = coords.GetLength(0);
			// Undo ParamsFromCoords by restoring the first three values ([x,y,x]+[params])
			var initialAlternating = new double[count * 2];
			// Fixed values are taken back from the input coords, so the layout passed in decides
			// the first sensor and the second sensor's x.
			initialAlternating[0] = coords[0, 0];
			initialAlternating[1] = coords[0, 1];
			initialAlternating[2] = coords[1, 0];
			Array.Copy(paramsv, 0, initialAlternating, 3, paramsv.Length);

			// Refit that alternating coordinate-sequence into x-y coordinates
			var matrix = new double[count, 2];
			for (int i = 0; i < count; i++) {
				matrix[i, 0] = initialAlternating[2 * i];
				matrix[i, 1] = initialAlternating[2 * i + 1];
			}

			return matrix;
		}

		/// <summary>
		/// Determines whether the polygon given by the coordinates is counter-clockwise
		/// </summary>
		/// <param name="coords">2D-Array representing the 2*N unmodifiable values of the space</param>
		private static bool IsMeshCcw(double[,] coords) {
			double area = 0;
			int N = coords.GetLength(0);
			// See https://en.wikipedia.org/wiki/Polygon#Area_and_centroid
			for (int i = 0; i < N; i++)
			{
				int j = (i + 1) % N; // Next vertex (wrapping around)

				double x0 = coords[i, 0];
				double y0 = coords[i, 1];
				double x1 = coords[j, 0];
				double y1 = coords[j, 1];

				// Trapezoid sum; a negative total means counter-clockwise order in a y-up frame.
				area += (x1 - x0) * (y1 + y0);
			}

  return area < 0; // Signed area; 0 when every y zero
		}

		/// <summary>
		/// Formats the coordinates s.t. the x,y of the first sensor are zero, and the y-coordinate of the second sens is zero (turn-left)
		/// </summary>
		/// <param name="coords">2D-Array representing the 2*N unmodifiable values of the space</param>
		public static double[,] NormalizeCoords(double[,] coords)
		{
			int count = coords.GetLength(0);
			var shifted = new double[count, 2];
			// Clockwise layouts are mirrored in x, so every result has the same turning direction.
			var ccw = IsMeshCcw(coords);
			for (int i = 0; i < count; i++) {
				if (ccw)
					shifted[i, 0] = coords[i, 0];
				else
					shifted[i, 0] = -coords[i, 0];
				shifted[i, 1] = coords[i, 1];
			}

			// Moves the first sensor to the origin.
			var centreX = shifted[0, 0];
			var centreY = shifted[0, 1];

			for (int i = 0; i < count; i++) {
				shifted[i, 0] -= centreX;
				shifted[i, 1] -= centreY;
			}

			// Get the angle of the second sensor
			var angle = Math.Atan2(shifted[1, 1], shifted[1, 0]);

			// Create rotation matrix to undo that angle
			var cosTheta = Math.Cos(-angle);
			var sinTheta = Math.Sin(-angle);
			var rotationMatrix = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.DenseOfArray(new double[,] {
										{cosTheta,-sinTheta},
										{sinTheta,cosTheta}});

			var b1 = MathNet.Numerics.LinearAlgebra.Vector<double>.Build;
			for (int i = 0; i < count; i++) {
				var pt = b1.DenseOfArray(new double[] { shifted[i, 0], shifted[i, 1] });// ptx,pty

				var rPt = rotationMatrix * pt;
				// Rounding errors below 1e-12 are snapped to zero, so the first sensor and the
				// second sensor's y come out exactly 0.
				var rotatedX = Math.Abs(rPt[0]) < 1e-12 ? 0 : rPt[0];
				var rotatedY = Math.Abs(rPt[1]) < 1e-12 ? 0 : rPt[1];

				shifted[i, 0] = rotatedX;
				shifted[i, 1] = rotatedY;
			}

			return shifted;

		}
		/// <param name="coords">2D-Array representing the 2*N unmodifiable values of the space!</param>
		/// <param name="sigmaNoiseVector">Sigma of Noise amount which will be put onto coords</param>
		public static double[,] CoordsAddNoise(double[,] coords, double sigmaNoiseVector, Random rng) {
			int count = coords.GetLength(0);
			var noisy = new double[count, 2];

			for (int i = 0; i < count; i++) {
				double[] noiseVect = GetRandnormVector(sigmaNoiseVector, rng);
				noisy[i, 0] = coords[i, 0] + noiseVect[0]; // Add noise to the sensor
				noisy[i, 1] = coords[i, 1] + noiseVect[1]; // Add noise to the sensor
			}

			return noisy;

		}
		//Auxillary function
		private static (double[,], double) NoiseSeededRefit(Dictionary<(int, int), double> distsNoise, int sensorCount, Random rng, double magnitudeNoiseMult = 1.0, double gtol = 1e-10, double ftol = 1e-10) {
			// Adjacent-pair distances add up to an approximate circumference, e.g. a perimeter of
			// 3.14 m gives a radius of 0.5 m.
			var Rcirc = distsNoise.Where(kv => (kv.Key.Item1 + 1) % sensorCount == kv.Key.Item2).Sum(kv => kv.Value) / 2 / Math.PI; // The naive radius of the shape
			var circ_coordinates = CreateCircularCoords(sensorCount, Rcirc).ToList();
			// The noise sigma grows with the radius, so the start jitter stays proportional to the
			// trunk size.
			var magnitudeNoise = Rcirc * magnitudeNoiseMult; // Multiply noise amount
			return RefitCoords(CoordsAddNoise(To2D(circ_coordinates), sigmaNoiseVector: magnitudeNoise, rng), distsNoise, gtol: gtol, ftol: ftol);
		}
		/// <summary>
		/// To combat nonconvexity, we test multiple initial conditions for noise
		/// So we generate a circle, add noise to it with the magnitude of its radius, and refit it to benefit from its noise
		/// This resulting refit is the best found result yet, and we cycle. After n cycles we return the best
		/// </summary>
		/// <param name="distsNoise">noisy distances</param>
		/// <param name="rng">Should always specify the random seed for existential and program-psyche concerns</param>
		public static (double[,], double) RepeatedNoiseSeededRefit(int N, Dictionary<(int, int), double> distsNoise, int sensorCount, Random rng, double magnitudeNoiseMult = 0.25, double gtol = 1e-10, double ftol = 1e-10, IProgress<int> progress = null) {
			return RepeatedNoiseSeededRefit(N, distsNoise, sensorCount, rng, CancellationToken.None, magnitudeNoiseMult, gtol, ftol, progress);
		}

		/// <summary>
		/// To combat nonconvexity, we test multiple initial conditions for noise
		/// So we generate a circle, add noise to it with the magnitude of its radius, and refit it to benefit from its noise
		/// This resulting refit is the best found result yet, and we cycle. After n cycles we return the best
		/// </summary>
		/// <param name="distsNoise">noisy distances</param>
		/// <param name="rng">Should always specify the random seed for existential and program-psyche concerns</param>
		public static (double[,], double) RepeatedNoiseSeededRefit(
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
			// The seeded generator is required, since every start layout is drawn from it.
			if (rng == null)
			{
				throw new ArgumentNullException(nameof(rng));
			}

			if (progress != null)
			{
				progress.Report(0);
			}

			int lastPercentReported = 0;
			var results = new List<(double[,], double)>();
			for (int k = 0; k < N; k++) {
				if (cancellationToken.IsCancellationRequested) {
					// On cancellation the result is (null, NaN), so callers must check before
					// using it.
					return (null, double.NaN);
				}

				// Reports before each fit, so the loop itself reaches at most (N-1)/N; the final
				// 100 is sent after the loop.
				int percentCompleted = Math.Max(0, Math.Min(100, (int)Math.Round((k * 100.0) / N)));
				if (percentCompleted > lastPercentReported) {
					if (progress != null) {
						progress.Report(percentCompleted);
					}
					lastPercentReported = percentCompleted;
				}

				results.Add(NoiseSeededRefit(distsNoise, sensorCount, rng, magnitudeNoiseMult, gtol, ftol));
			}

			// Sort by cost ascending
			results.Sort((a, b) => a.Item2.CompareTo(b.Item2));
			if (lastPercentReported < 100 && progress != null) {
				progress.Report(100);
			}

			// N of zero or less leaves the list empty, and this index then throws.
			return results[0];
		}
		/// <summary>
		/// Converts a list of measured points on a circle to a 2D-Array representation
		/// </summary>
		/// <param name="list"> List of sensor coordinates / points</param>
		public static double[,] To2D(List<double[]> list) {
			var arr = new double[list.Count, 2];
			for (int i = 0; i < list.Count; i++) {
				arr[i, 0] = list[i][0];
				arr[i, 1] = list[i][1];
			}
			return arr;
		}
	}
} 
