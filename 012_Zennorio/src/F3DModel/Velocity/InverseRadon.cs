/*
 * Reconstructs a square velocity image from pairwise sensor travel times by filtered back
 * projection. The constructor centres the sensor polygon and fixes the direction angles and the
 * signed ray offsets in p. Once RegularizedTimes supplies the n×n time matrix, RadonTransform
 * fills f with line integrals, Filtering convolves each row of f into _Q, and BackProject sums _Q
 * into map. Rescale fits map to the measured times, Blur smooths it, and InvertMap turns it into
 * velocities and publishes it as VelocityMap. Each step reads the matrix the previous one wrote,
 * so the steps only give consistent results in that order.
 */
using MathNet.Numerics.LinearAlgebra;
using Mechanical.Conditions;
using System;
using System.Threading;

namespace Zennorio.F3DModel.Velocity
{
    /// <summary>
    /// Inverse Radon calculator
    /// </summary>
    internal class InverseRadon
    {
        /// <summary>
        /// Sensor coordinates shifted so that their centroid is the origin; every later geometric
        /// step works in this centred frame.
        /// </summary>
        private Vector2D[] coords;
        /// <summary>
        /// map_r_orig is the largest sensor distance from the centroid and sets the image extent;
        /// map_r_ext is 1.5 times that and sets the span of ray offsets, so the outermost rays miss
        /// the polygon.
        /// </summary>
        private double map_r_orig, map_r_ext;
        /// <summary>
        /// Pairwise times set through RegularizedTimes; RadonTransform and Rescale read it, so it
        /// must be assigned before either runs.
        /// </summary>
        private MathNet.Numerics.LinearAlgebra.Matrix<double> reg_times;

        /// <summary>
        /// Square sparing matrix, its size depends on the resolution of the image representation.
        /// </summary>
        private MathNet.Numerics.LinearAlgebra.Matrix<double> map;
        /// <summary>
        /// Direction angles in [0, π), with cosines and sines cached for BackProject.
        /// </summary>
        private double[] phi;
        private double[] cosphi;
        private double[] sinphi;
        /// <summary>
        /// p, f and _Q are direction × ray matrices: p holds each ray's signed offset from the
        /// origin, f its travel-time integral, and _Q the filtered f.
        /// </summary>
        private MathNet.Numerics.LinearAlgebra.Matrix<double> p;
        private MathNet.Numerics.LinearAlgebra.Matrix<double> f;
        private MathNet.Numerics.LinearAlgebra.Matrix<double> _Q;

        // Default parameters
        public InverseRadon(System.Collections.ObjectModel.ReadOnlyCollection<Vector2D> plane_coords, int map_resolution) : this(plane_coords, map_resolution, (int)Math.Round(2 * Math.PI * map_resolution), 2 * map_resolution) { }

        // Velocity bias
        private double alpha = 1.0;

        // Calculates direction angles and rays for integral transformation
        public InverseRadon(System.Collections.ObjectModel.ReadOnlyCollection<Vector2D> plane_coords, int map_resolution, int direction_count, int ray_count)
        {
            // Check sensor params
            Ensure.That(plane_coords).NotNull();
            // A polygon needs at least three sensors.
            Ensure.That(plane_coords.Count).InRange(3, 1024);

            // Check interpolation params
            Ensure.That(map_resolution).InRange(2, 8192);
            // The default constructor gives round(2π·map_resolution) directions, so map_resolution
            // 2 yields 13 and fails this check; resolution 6 (38 directions) is the smallest
            // default that passes.
            Ensure.That(direction_count).GreaterOrEqual(36);
            Ensure.That(ray_count).GreaterOrEqual(10);

            // Increment ray count if sensor count is even
            if (plane_coords.Count % 2 == 0)
            {
                // An odd ray count puts the middle ray exactly at offset 0: with 11 rays, j = 5
                // gives 5·2·ext/10 − ext = 0.
                ray_count += 1;
            }

            // Init image 
            map = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(map_resolution, map_resolution);

            // Calc coord center
            double x_mid = 0, y_mid = 0;
            // Sums the coordinates so that their mean, the centroid, can be taken.
            for (int i = 0; i < plane_coords.Count; ++i)
            {
                x_mid += plane_coords[i].X;
                y_mid += plane_coords[i].Y;
            }
            Vector2D mid_coord = new Vector2D(x_mid / plane_coords.Count, y_mid / plane_coords.Count);

            // Regularize coords and calc max radius
            map_r_orig = 0;
            // Rebuilds the coordinates relative to the centroid and tracks the largest radius in
            // the same pass.
            coords = new Vector2D[plane_coords.Count];
            for (int i = 0; i < plane_coords.Count; ++i)
            {
                coords[i] = plane_coords[i] - mid_coord;
                if (coords[i].Length > map_r_orig)
                {
                    map_r_orig = coords[i].Length;
                }
            }
            map_r_ext = 1.5 * map_r_orig;

            // Calc transformation params
            phi = new double[direction_count];
            cosphi = new double[direction_count];
            sinphi = new double[direction_count];
            double a;
            for (int i = 0; i < direction_count; ++i)
            {
                // The 0.3 offset shifts every angle off the grid points i·π/N, so no direction is
                // exactly 0 or π/2.
                a = (i + 0.3) * Math.PI / direction_count;
                phi[i] = a;
                cosphi[i] = Math.Cos(a);
                sinphi[i] = Math.Sin(a);
            }

            // Res matrices
            f = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(direction_count, ray_count);
            _Q = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(direction_count, ray_count);
            p = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(direction_count, ray_count);

            // Setup transformation points
            for (int i = 0; i < direction_count; ++i)
            {
                for (int j = 0; j < ray_count; ++j)
                {
                    // Offsets run evenly from −map_r_ext at j = 0 to +map_r_ext at j = ray_count −
                    // 1, identical in every row.
                    p[i, j] = j * 2 * map_r_ext / (ray_count - 1) - map_r_ext;
                }
            }
        }

        /// <summary>
        /// Returns null for null; otherwise returns a new array filled by Array.Copy, so callers
        /// cannot replace elements of the internal arrays.
        /// </summary>
        private static T[] CopyArray<T>(T[] array)
        {
            if (array == null)
            {
                return null;
            }

            var array_copy = new T[array.Length];
            Array.Copy(array, array_copy, array.Length);

            return array_copy;
        }

        #region "Properties"
        public Vector2D[] Coords => CopyArray(coords);
        public double[] Phi => CopyArray(phi);

        /// <summary>
        /// Copy of the parameter matrix of the Radon transformation.
        /// </summary>
        public MathNet.Numerics.LinearAlgebra.Matrix<double> P => p.Clone();

        /// <summary>
        /// Copy of the matrix of the values of the Radon integral of the wave field.
        /// </summary>
        public MathNet.Numerics.LinearAlgebra.Matrix<double> F => f.Clone();

        /// <summary>
        /// Copy of the matrix of the values of the Radon integral of the Fourier inverse transform.
        /// </summary>
        public MathNet.Numerics.LinearAlgebra.Matrix<double> Q => _Q.Clone();

        /// <summary>
        /// Number of measurement directions.
        /// </summary>
        public int DirectionCount => phi.Length;

        /// <summary>
        /// Number of rays in each direction.
        /// </summary>
        public int RayCount => p.ColumnCount;

        /// <summary>
        /// Number of accelerometers.
        /// </summary>
        public int SensorCount => reg_times.RowCount;

        /// <summary>
        /// Side-length of the image discretization square in pixels.
        /// </summary>
        public int MapResolution => map.RowCount;

        /// <summary>
        /// Velocity bias
        /// </summary>
        public double Alpha { get => alpha; set => alpha = value; }

        /// <summary>
        /// Calculated velocity map
        /// </summary>
        public MathNet.Numerics.LinearAlgebra.Matrix<double> VelocityMap { get; private set; }

        /// <summary>
        /// Calculated transposition matrix from velocity map to the initial velocity field
        /// </summary>
        public MathNet.Numerics.LinearAlgebra.Matrix<double> Map2PlaneHomography { get; private set; }

        /// <summary>
        /// Pairwise regularized times.
        /// </summary>
        public MathNet.Numerics.LinearAlgebra.Matrix<double> RegularizedTimes
        {
            // Setting a new matrix discards VelocityMap so that a stale result is not read against
            // new times.
            get => reg_times;
            set
            {
                Ensure.That(value).NotNull();
                // The matrix must be n×n with n equal to the sensor count, because entries are
                // addressed by sensor index pairs.
                Ensure.That(value.RowCount).Equal(coords.Length);
                Ensure.That(value.ColumnCount).Equal(coords.Length);
                reg_times = value;

                // Clean previous results
                VelocityMap = null;
                Map2PlaneHomography = null;
            }
        }
        #endregion

        /// <summary>
        /// Calculates Radon transform
        /// </summary>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <param name="progress">Progress receiver</param>
        /// <param name="minProgress">Progress value at start</param>
        /// <param name="maxProgress">Progress value at end</param>
        public void RadonTransform(CancellationToken cancellationToken, IProgress<float> progress, float minProgress, float maxProgress)
        {
            // The transformator is built on each call, so a change to Alpha takes effect in the
            // next transform.
            int phi_count = DirectionCount, ray_count = this.RayCount;
            LinSRadonTransformator tr = new LinSRadonTransformator(coords, reg_times, alpha);

            // Cancellation is checked and progress reported once per ray column, at fraction
            // i/ray_count before that column is computed.
            for (int i = 0; i < ray_count; ++i)
            {
                cancellationToken.ThrowIfCancellationRequested();
                Zennorio.F3DModel.Velocity.VelocityMap.ReportProgress(i / (float)ray_count, progress, minProgress, maxProgress);

                for (int j = 0; j < phi_count; ++j)
                {
                    // GetTravelTime draws the line perpendicular to phi[j] at signed distance p[j,
                    // i] from the origin and returns interpolated slowness times the chord length,
                    // or 0 when the line does not cross the polygon.
                    f[j, i] = tr.GetTravelTime(p[j, i], phi[j]);
                }
            }
        }

        /// <summary>
        /// Performs filtering operation, calculates Q matrix.
        /// </summary>
        public void Filtering(CancellationToken cancellationToken, IProgress<float> progress, float minProgress, float maxProgress)
        {
            // half_count is RayCount − 1, the number of gaps between rays.
            int half_count = this.RayCount - 1;
            // filter_dx = (RayCount − 1) / (2·map_r_ext) is the reciprocal of the ray spacing.
            double filter_dx = (1.0 * half_count) / map_r_ext / 2;

            // Precalculate coefficients
            var coef = new double[2 * half_count + 1];
            // Builds the ramp kernel of filtered back projection: each coefficient sums
            // |frequency|·cos over frequencies j/map_r_ext for j in [−half_count/2, half_count/2],
            // then scales by 2·filter_dx/half_count = 1/map_r_ext.
            for (int i = -half_count; i <= half_count; ++i)
            {
                coef[i + half_count] = 0.0;
                for (int j = -half_count / 2; j <= half_count / 2; ++j)
                {
                    coef[i + half_count] += Math.Abs(j * 2 * filter_dx / half_count) * Math.Cos(2 * Math.PI * j * i / half_count);
                }
                coef[i + half_count] *= 2 * filter_dx / half_count;
            }

            // Fill output matrix
            int phi_count = DirectionCount;

            // With 103 rays, half_count/2 is 51, so i runs from −51 to 51 and i + 51 covers
            // columns 0..102.
            for (int i = -half_count / 2; i <= half_count / 2; ++i)
            {
                cancellationToken.ThrowIfCancellationRequested();
                Zennorio.F3DModel.Velocity.VelocityMap.ReportProgress((i + half_count / 2) / (float)(half_count + 1), progress, minProgress, maxProgress);

                for (int j = 0; j < phi_count; ++j)
                {
                    _Q[j, i + half_count / 2] = 0;
                    // Discrete convolution of the row with the kernel: as k runs from i − 51 to i
                    // + 51, the f column i − k + 51 runs from 102 down to 0 and the coef index
                    // stays within 0..2·half_count.
                    for (int k = i - half_count / 2; k <= i + half_count / 2; ++k)
                    {
                        _Q[j, i + half_count / 2] += f[j, i - k + half_count / 2] * coef[k + half_count];
                    }
                    // Dividing by filter_dx multiplies by the ray spacing, the step of the
                    // convolution integral.
                    _Q[j, i + half_count / 2] /= filter_dx;
                }
            }
        }

        /// <summary>
        /// Performs back projection operation, restores image from Q matrix.
        /// </summary>
        public void BackProject(double scale, CancellationToken cancellationToken, IProgress<float> progress, float minProgress, float maxProgress)
        {
            // Pixels whose point scaled by scale falls outside the sensor polygon are not written,
            // so they keep their earlier value (zero on a fresh map).
            int ray_count = RayCount, phi_count = DirectionCount;
            double x, y, sum;
            for (int i = 0; i < map.RowCount; ++i)
            {
                cancellationToken.ThrowIfCancellationRequested();
                Zennorio.F3DModel.Velocity.VelocityMap.ReportProgress(i / (float)map.RowCount, progress, minProgress, maxProgress);

                for (int j = 0; j < map.ColumnCount; ++j)
                {
                    // Row and column indices map linearly onto [−map_r_orig, map_r_orig];
                    // map_resolution ≥ 2 keeps the divisor nonzero.
                    x = i * 2 * map_r_orig / (map.RowCount - 1) - map_r_orig;
                    y = j * 2 * map_r_orig / (map.RowCount - 1) - map_r_orig;
                    if (Intersection.IsPointInPolygon(coords, new Vector2D(scale * x, scale * y)))
                    {
                        sum = 0;
                        for (int k = 0; k < phi_count; ++k)
                        {
                            // Projects the pixel onto direction k and reads the filtered value of
                            // the nearest lower ray.
                            sum += Nearest1DSmooth(p[k, 0], p[k, ray_count - 1], _Q.Row(k), ray_count, x * cosphi[k] + y * sinphi[k]);
                        }
                        // π/phi_count is the angle step between directions, because the directions
                        // span π.
                        sum *= Math.PI / phi_count;
                        map[i, j] = sum * 10;
                    }
                }
            }
        }

        /// <summary>
        /// Scales the whole map by the single factor h that best matches its line integrals to the
        /// measured times in the least-squares sense.
        /// </summary>
        public void Rescale()
        {
            int sensor_count = this.coords.Length;
            // Sample points are divided by dR = 5/map_resolution + 1 (≈1.098 at resolution 51),
            // which pulls them toward the centre so that the pixel index stays below map.RowCount.
            double dR = 5.0 / map.RowCount + 1;
            int side_len = map.RowCount;
            MathNet.Numerics.LinearAlgebra.Double.DenseMatrix a_c = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(sensor_count, sensor_count);
            int x, y;
            double t_a, t_c, h;

            // Only non-adjacent pairs are used: j ≥ i + 2 skips neighbours, and the (0, n − 1)
            // check skips the closing edge.
            for (int i = 0; i < sensor_count; ++i)
            {
                for (int j = i + 2; j < sensor_count; ++j)
                {
                    if (i != 0 || j != sensor_count - 1)
                    {
                        a_c[i, j] = 0;
                        for (int k = 0; k < side_len; ++k)
                        {
                            // Samples side_len points at the segment midpoint fractions (k +
                            // 0.5)/side_len along the chord from sensor i to sensor j.
                            double r_cr = (k + 0.5) / side_len;
                            double x_cr = coords[i].X / dR + r_cr * (coords[j].X - coords[i].X) / dR;
                            double y_cr = coords[i].Y / dR + r_cr * (coords[j].Y - coords[i].Y) / dR;

                            x = (int)(map.RowCount * (x_cr + map_r_orig) / map_r_orig / 2);
                            y = (int)(map.RowCount * (y_cr + map_r_orig) / map_r_orig / 2);
                            a_c[i, j] += map[x, y];
                        }
                        // Sum × chord length / sample count approximates the map's line integral
                        // along the chord.
                        a_c[i, j] *= (coords[i] - coords[j]).Length / side_len;
                    }
                }
            }

            t_a = 0;
            t_c = 0;

            for (int i = 0; i < sensor_count; ++i)
            {
                for (int j = i + 2; j < sensor_count; ++j)
                {
                    if (i != 0 || j != sensor_count - 1)
                    {
                        t_a += a_c[i, j] * reg_times[i, j];
                        t_c += a_c[i, j] * a_c[i, j];
                    }
                }
            }

            // h = Σ a·t / Σ a² minimises Σ (h·a − t)²; this requires at least one nonzero a_c, or
            // t_c is 0.
            h = t_a / t_c;

            for (int i = 0; i < map.RowCount; ++i)
            {
                for (int j = 0; j < map.ColumnCount; ++j)
                {
                    map[i, j] *= h;
                }
            }
        }

        /// <summary>
        /// Averages each nonzero pixel over the nonzero pixels in its (2·kern+1)² window. Zeros
        /// stay zero and are never counted, and because the work is in place, later pixels see
        /// already averaged neighbours; kern = 0 leaves the map unchanged.
        /// </summary>
        public void Blur(int kern)
        {
            for (int i = 0; i < map.RowCount; ++i)
            {
                for (int j = 0; j < map.ColumnCount; ++j)
                {
                    if (map[i, j] != 0)
                    {
                        double avg = 0;
                        int summ = 0;
                        for (int k = -kern; k <= kern; ++k)
                        {
                            if (i + k >= 0 && i + k < map.RowCount)
                            {
                                for (int l = -kern; l <= kern; ++l)
                                {
                                    if (j + l >= 0 && j + l < map.RowCount && map[i + k, j + l] != 0)
                                    {
                                        ++summ;
                                        avg += map[i + k, j + l];
                                    }
                                }
                            }
                        }
                        map[i, j] = summ != 0 ? avg / summ : 0;
                    }
                }
            }
        }

        /// <summary>
        /// Positive values v become 10000/v (20 becomes 500); zero and negative values become 0,
        /// and a positive max_velocity then caps the results.
        /// </summary>
        public void InvertMap(double max_velocity = 0)
        {
            Ensure.That(map).NotNull();
            for (int i = 0; i < MapResolution; ++i)
                for (int j = 0; j < MapResolution; ++j)
                {
                    map[i, j] = map[i, j] > 0 ? (1.0 / map[i, j]) * 10000 : 0;
                }

            if (max_velocity > 0)
            {
                for (int i = 0; i < MapResolution; ++i)
                {
                    for (int j = 0; j < MapResolution; ++j)
                    {
                        if (map[i, j] > max_velocity)
                        {
                            map[i, j] = max_velocity;
                        }
                    }
                }
            }
            // VelocityMap is the same matrix instance as map, so later in-place edits to map also
            // change it.
            VelocityMap = map;
        }

        /// <summary>
        /// Values outside [xmin, xmax] clamp to the end samples; inside, the index is truncated,
        /// not rounded. For example, xmin −3, xmax 3, n 7, x0 0.9 gives (3.9·6/6) = 3.9, so y[3].
        /// </summary>
        public static double Nearest1DSmooth(double xmin, double xmax, MathNet.Numerics.LinearAlgebra.Vector<double> y, int n, double x0)
        {
            if (x0 <= xmin)
            {
                return y[0];
            }
            if (x0 >= xmax)
            {
                return y[n - 1];
            }
            else
            {
                int i = (int)((x0 - xmin) * (n - 1) / (xmax - xmin));
                return y[i];
            }
        }
    }
}
