/*
 * Models per-tag camera poses, each a 3x3 rotation and a translation, plus a focal length factor,
 * and flattens them to and from named scalar parameters. ToParameters turns each rotation matrix
 * into a three-element rotation vector with Rodrigues.ToVector and emits six values per tag plus
 * the focal factor. FromParameters reads these back by name and rebuilds the matrices with
 * Rodrigues.ToMatrix. The shared "R_" name prefix lets these entries be told apart from other
 * parameters in the same dictionary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

#nullable enable

namespace Zennorio.F3DModel
{
    public sealed class TagPose
    {
        /// <summary>
        /// Only the lengths are checked, not that the matrix is orthonormal. Both arrays are kept
        /// as given, so later changes by the caller show through.
        /// </summary>
        public TagPose(double[] rotation, double[] translation)
        {
            if (rotation == null)
                throw new ArgumentNullException(nameof(rotation));
            if (translation == null)
                throw new ArgumentNullException(nameof(translation));
            if (rotation.Length != 9)
                throw new ArgumentException("Rotation must have 9 elements (3x3, row-major)!", nameof(rotation));
            if (translation.Length != 3)
                throw new ArgumentException("Translation must have 3 elements!", nameof(translation));

            Rotation = rotation;
            Translation = translation;
        }

        /// <summary>
        /// 3x3 matrix (row-major) in camera frame.
        /// </summary>
        public double[] Rotation { get; }
        public double[] Translation { get; }
    }

    public sealed class ReconstructionData
    {
        /// <summary>
        /// Copies the dictionary, so later changes to the caller's map do not reach TagPoses,
        /// though the TagPose objects themselves are shared. NaN or infinite focal factors throw,
        /// while zero is accepted.
        /// </summary>
        public ReconstructionData(IDictionary<int, TagPose> tagPoses, double focalLengthFactor)
        {
            if (tagPoses == null)
                throw new ArgumentNullException(nameof(tagPoses));
            if (double.IsNaN(focalLengthFactor) || double.IsInfinity(focalLengthFactor))
                throw new ArgumentException("Invalid focal length factor!", nameof(focalLengthFactor));

            TagPoses = new Dictionary<int, TagPose>(tagPoses);
            FocalLengthFactor = focalLengthFactor;
        }

        /// <summary>
        /// Maps tag ID (0 .. SensorCount - 1) to pose.
        /// </summary>
        public Dictionary<int, TagPose> TagPoses { get; }
        public double FocalLengthFactor { get; }
    }

    public static class ReconstructionParameters
    {
        /// <summary>
        /// Prefix used for all reconstruction parameter names to be distinguished.
        /// </summary>
        private const string Prefix = "R_";
        public const string FocalLengthFactorName = Prefix + "focal";
        /// <summary>
        /// Order matters: indexes 0-2 are the rotation vector and 3-5 the translation, matching how
        /// ToParameters and FromParameters fill and read them.
        /// </summary>
        private static readonly string[] ComponentNames = new[] { "rx", "ry", "rz", "tx", "ty", "tz" };
        public const int ParametersPerTag = 6;

        /// <summary>
        /// Builds names such as "R_2_ty" for tagId 2 and componentIndex 4; the tag id itself is not
        /// range-checked.
        /// </summary>
        public static string ParameterName(int tagId, int componentIndex)
        {
            if (componentIndex < 0 || componentIndex >= ParametersPerTag)
                throw new ArgumentOutOfRangeException(nameof(componentIndex));

            return string.Format(
                CultureInfo.InvariantCulture, "{0}{1}_{2}", Prefix, tagId, ComponentNames[componentIndex]
                );
        }

        public static bool IsReconstructionParameter(string parameterName)
        {
            return parameterName != null && parameterName.StartsWith(Prefix, StringComparison.Ordinal);
        }

        /// <summary>
        /// Tag ids are sorted so the output order does not depend on dictionary order. For n tags
        /// the list holds 6n + 1 entries, with the focal factor last.
        /// </summary>
        public static IList<KeyValuePair<string, double>> ToParameters(ReconstructionData reconstruction)
        {
            if (reconstruction == null)
                throw new ArgumentNullException(nameof(reconstruction));

            var result = new List<KeyValuePair<string, double>>();

            var tagIds = new List<int>(reconstruction.TagPoses.Keys);
            tagIds.Sort();

            foreach (int tagId in tagIds)
            {
                var pose = reconstruction.TagPoses[tagId];
                var rotation = Rodrigues.ToVector(pose.Rotation);

                for (int i = 0; i < 3; i++)
                    result.Add(new KeyValuePair<string, double>(ParameterName(tagId, i), rotation[i]));

                for (int i = 0; i < 3; i++)
                    result.Add(new KeyValuePair<string, double>(ParameterName(tagId, 3 + i), pose.Translation[i]));
            }

            result.Add(new KeyValuePair<string, double>(FocalLengthFactorName, reconstruction.FocalLengthFactor));

            return result;
        }

        /// <summary>
        /// Checks all six components for every tag from 0 to sensorCount - 1 and returns false at
        /// the first missing name. The focal factor is not required, and a non-positive count
        /// returns false.
        /// </summary>
        public static bool ContainsCompleteReconstruction(IDictionary<string, double> parameters, int sensorCount)
        {
            if (parameters == null)
                throw new ArgumentNullException(nameof(parameters));
            if (sensorCount <= 0)
                return false;

            for (int tagId = 0; tagId < sensorCount; tagId++)
            {
                for (int i = 0; i < ParametersPerTag; i++)
                {
                    if (!parameters.ContainsKey(ParameterName(tagId, i)))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns null when no tag has all six components, which includes the case where
        /// sensorCount is 0 or less.
        /// </summary>
        public static ReconstructionData? FromParameters(IDictionary<string, double> parameters, int sensorCount)
        {
            if (parameters == null)
                throw new ArgumentNullException(nameof(parameters));

            // For this function, it is sufficient to only find partial results, rather than a complete set of
            // parameters. The above ContainsCompleteReconstruction could be used for checking validity, if desired.

            var tagPoses = new Dictionary<int, TagPose>();

            for (int tagId = 0; tagId < sensorCount; tagId++)
            {
                var tagParams = new double[ParametersPerTag];

                bool incomplete = false;

                for (int componentIndex = 0; componentIndex < ParametersPerTag; componentIndex++)
                {
                    // TryGetValue writes straight into the array slot. On the first missing
                    // component the loop stops and the tag is skipped, so any values already read
                    // for it are discarded.
                    if (!parameters.TryGetValue(ParameterName(tagId, componentIndex), out tagParams[componentIndex]))
                    {
                        incomplete = true;
                        break;
                    }
                }

                if (!incomplete)
                {
                    tagPoses.Add(tagId, new TagPose(
                        Rodrigues.ToMatrix(new[] { tagParams[0], tagParams[1], tagParams[2] }),
                        new[] { tagParams[3], tagParams[4], tagParams[5] }
                        ));
                }
            }

            if (tagPoses.Count == 0)
                return default;

            // A missing focal factor leaves focalLengthFactor at 0, which the constructor accepts.
            parameters.TryGetValue(FocalLengthFactorName, out double focalLengthFactor);

            return new ReconstructionData(
                tagPoses: tagPoses,
                focalLengthFactor: focalLengthFactor
                );
        }
    }

    /// <summary>
    /// https://en.wikipedia.org/wiki/Rodrigues%27_rotation_formula
    /// </summary>
    public static class Rodrigues
    {
        /// <summary>
        /// Below this angle, series expansions replace ratios that would otherwise divide by a
        /// value near zero.
        /// </summary>
        private const double ThetaEpsilon = 1e-10;

        /// <summary>
        /// Converts a given rotation vector into a 3x3 rotation matrix (row-major).
        /// </summary>
        public static double[] ToMatrix(double[] rotationVector)
        {
            if (rotationVector == null)
                throw new ArgumentNullException(nameof(rotationVector));
            if (rotationVector.Length != 3)
                throw new ArgumentException("Rotation vector must have 3 elements!", nameof(rotationVector));

            double x = rotationVector[0];
            double y = rotationVector[1];
            double z = rotationVector[2];

            // theta is the rotation angle, which is the vector's length. The result is I + (sin
            // θ/θ)K + ((1 - cos θ)/θ²)K², where K is the cross-product matrix built below.
            double theta = Math.Sqrt(x * x + y * y + z * z);

            // Despite their names, these hold the coefficients sin θ/θ and (1 - cos θ)/θ². Near
            // zero, their Taylor series 1 - θ²/6 and 1/2 - θ²/24 give the same values without
            // division, and a zero vector yields the identity.
            double sinTheta = Math.Abs(theta) > ThetaEpsilon ? Math.Sin(theta) / theta : 1 - theta * theta / 6;
            double cosTheta = Math.Abs(theta) > ThetaEpsilon ? (1 - Math.Cos(theta)) / theta / theta : 0.5 - theta * theta / 24;

            double[] mat = new[] { 0.0, -z, y, z, 0.0, -x, -y, x, 0.0 };
            double[] matSq = new double[9];

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    double S = 0;

                    for (int k = 0; k < 3; k++)
                        S += mat[i * 3 + k] * mat[k * 3 + j];

                    matSq[i * 3 + j] = S;
                }
            }

            double[] result = new double[9];

            for (int i = 0; i < 9; i++)
                result[i] = sinTheta * mat[i] + cosTheta * matSq[i];

            // Adding 1 to the diagonal adds the identity. Example: the vector (0, 0, π/2) gives θ
            // = π/2, coefficients 2/π and 4/π², and the matrix [0 -1 0; 1 0 0; 0 0 1], a quarter
            // turn about z.
            result[0]++;
            result[4]++;
            result[8]++;

            return result;
        }

        /// <summary>
        /// Converts a given 3x3 rotation matrix (row-major) into a rotation vector.
        /// </summary>
        public static double[] ToVector(double[] rotationMatrix)
        {
            if (rotationMatrix == null)
                throw new ArgumentNullException(nameof(rotationMatrix));
            if (rotationMatrix.Length != 9)
                throw new ArgumentException("Rotation matrix must have 9 elements (3x3, row-major)!", nameof(rotationMatrix));

            // The trace of a rotation matrix is 1 + 2cos θ, so val is cos θ. Clamping keeps
            // rounding error from pushing it outside the domain of Acos, and theta lands in [0,
            // π].
            double val = (rotationMatrix[0] + rotationMatrix[4] + rotationMatrix[8] - 1) / 2;
            if (val > 1)
                val = 1;
            if (val < -1)
                val = -1;

            double theta = Math.Acos(val);

            if (val < 0)
            {
                // Past 90 degrees the axis is read from the symmetric part, which stays well
                // conditioned up to theta = pi, where the antisymmetric part vanishes.
                double oneMinusCos = 1 - val;
                // Picks the axis component with the largest diagonal entry, which is also the
                // largest axis component, so its square is at least 1/3 and the divisor below
                // stays well away from zero.
                int a = 0;
                if (rotationMatrix[4] > rotationMatrix[a * 4])
                    a = 1;
                if (rotationMatrix[8] > rotationMatrix[a * 4])
                    a = 2;

                double[] axis = new double[3];
                // The symmetric part satisfies R + Rᵀ = 2cos θ·I + 2(1 - cos θ)nnᵀ. The diagonal
                // entry gives n_a, and each off-diagonal pair then gives n_b; Max(0, ...) absorbs
                // small negative rounding results.
                axis[a] = Math.Sqrt(Math.Max(0, (rotationMatrix[a * 4] - val) / oneMinusCos));
                for (int b = 0; b < 3; b++)
                {
                    if (b != a)
                        axis[b] = (rotationMatrix[a * 3 + b] + rotationMatrix[b * 3 + a]) / (2 * oneMinusCos * axis[a]);
                }

                // The symmetric part fixes the axis only up to sign, and this dot product with the
                // antisymmetric part, which equals 2 sin θ·n, picks the sign. At θ = π the dot
                // product is 0 and the sign is kept, since both directions give the same rotation.
                // Example: diag(1, -1, -1) gives a = 0, axis (1, 0, 0), sign 0 and result (π, 0,
                // 0).
                double sign = (rotationMatrix[7] - rotationMatrix[5]) * axis[0]
                    + (rotationMatrix[2] - rotationMatrix[6]) * axis[1]
                    + (rotationMatrix[3] - rotationMatrix[1]) * axis[2];
                double scale = sign < 0 ? -theta : theta;

                return new[] { axis[0] * scale, axis[1] * scale, axis[2] * scale };
            }

            // Near zero, theta/(2 sin theta) tends to 0.5. Angles past 90 degrees are handled
            // above, so sin stays away from zero here.
            double delta = Math.Abs(theta) > ThetaEpsilon ? theta / (2 * Math.Sin(theta)) : 0.5;

            // The antisymmetric part R - Rᵀ holds 2 sin θ·n, so scaling by delta gives θ·n.
            // Example: [0 -1 0; 1 0 0; 0 0 1] has val 0, θ = π/2 and delta = π/4, and it returns
            // (0, 0, π/2), inverting ToMatrix.
            return new[]
            {
                (rotationMatrix[7] - rotationMatrix[5]) * delta,
                (rotationMatrix[2] - rotationMatrix[6]) * delta,
                (rotationMatrix[3] - rotationMatrix[1]) * delta,
            };
        }
    }
}
