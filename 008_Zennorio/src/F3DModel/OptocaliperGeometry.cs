using Zennorio.F3DModel.Velocity;

using System;
using System.Collections.Generic;

namespace Zennorio.F3DModel
{
    /// <summary>
    /// Derives the two-dimensional cross-section (plane coordinates) of an optocaliper
    /// configuration from the 3D sensor positions estimated by the reconstruction.
    ///
    /// Sensors are mounted in a planar, roughly circular ring which does not need to be
    /// perpendicular to the stem. A planar ring is reconstructed only up to a reflection,
    /// which is removed by requiring a counter-clockwise sensor order in the plane.
    /// </summary>
    internal static class OptocaliperGeometry
    {
        /// <summary>
        /// Tolerance for treating a vector length as zero, both in the plane fit and in the
        /// rotation onto Z.
        /// </summary>
        private const double Epsilon = 1e-6;

        /// <summary>
        /// The point a sensor's axis passes through: in tag units the axis crosses the tag
        /// plane at p = (0, 0, (length - depth)/size), so in world coordinates P = R·p + T with
        /// R the (row-major) rotation and T the translation.
        /// </summary>
        private static double[] PointOnSensorAxis(TagPose pose, double tagSizeCm, double sensorLengthCm, double penetrationDepthCm)
        {
            if (pose == null) { throw new ArgumentNullException(nameof(pose)); }
            if (tagSizeCm <= 0) { throw new ArgumentOutOfRangeException(nameof(tagSizeCm)); }

            // Axis point's distance from the tag plane, in tag-size units. Example: length 12 cm,
            // depth 2 cm, tag size 5 cm gives 2 tag units.
            double tagUnits = (sensorLengthCm - penetrationDepthCm) / tagSizeCm;
            double[] rotation = pose.Rotation;
            double[] translation = pose.Translation;
            // p has zero X and Y, so R·p is tagUnits times R's third column (elements 2, 5 and 8
            // in row-major order).
            return new[]
            {
                rotation[2] * tagUnits + translation[0],
                rotation[5] * tagUnits + translation[1],
                rotation[8] * tagUnits + translation[2]
            };
        }

        /// <summary>
        /// Orthogonal distance fit of a plane's normal through the given points. Power iteration
        /// on the shifted scatter matrix (trace·I - S), whose dominant eigenvector is the
        /// scatter matrix's least eigenvector, i.e. the plane normal.
        /// </summary>
        private static double[] BestFitPlaneNormal(double[][] points)
        {
            double sxx = 0, sxy = 0, sxz = 0, syy = 0, syz = 0, szz = 0;
            foreach (var p in points)
            {
                sxx += p[0] * p[0]; sxy += p[0] * p[1]; sxz += p[0] * p[2];
                syy += p[1] * p[1]; syz += p[1] * p[2]; szz += p[2] * p[2];
            }
            double shift = sxx + syy + szz;
            var m = new[] { shift - sxx, -sxy, -sxz, -sxy, shift - syy, -syz, -sxz, -syz, shift - szz };

            // Starts on the coordinate axis with the least spread, which is usually close to the
            // normal, so few iterations are needed.
            double[] v = sxx <= syy && sxx <= szz
                ? new[] { 1.0, 0.0, 0.0 }
                : (syy <= szz ? new[] { 0.0, 1.0, 0.0 } : new[] { 0.0, 0.0, 1.0 });

            // Capped at 200 iterations; if it has not converged by then, the last estimate is
            // returned.
            for (int iteration = 0; iteration < 200; ++iteration)
            {
                var next = Apply(m, v);
                double length = Length(next);
                // Only a zero scatter matrix (all centred points at the origin) gives a zero
                // product; v is then returned unchanged.
                if (length < Epsilon) { break; }
                next[0] /= length; next[1] /= length; next[2] /= length;

                double delta = Math.Abs(next[0] - v[0]) + Math.Abs(next[1] - v[1]) + Math.Abs(next[2] - v[2]);
                v = next;
                if (delta < 1e-14) { break; }
            }
            return v;
        }

        /// <summary>
        /// A matrix mapping 'normal' onto the Z axis, using the rotation about the horizontal
        /// axis (normal x z).
        /// </summary>
        private static double[] RotationBringingVectorToZ(double[] normal)
        {
            // This is normal × (0,0,1), which lies in the XY plane and is perpendicular to both
            // vectors.
            var axis = new[] { normal[1], -normal[0], 0.0 };
            double axisLength = Length(axis);
            if (axisLength < Epsilon)
            {
                // The normal already lies on ±Z. For -Z, a half turn about X (negating Y and Z)
                // brings it to +Z.
                return normal[2] >= 0
                    ? new[] { 1.0, 0, 0, 0, 1.0, 0, 0, 0, 1.0 }
                    : new[] { 1.0, 0, 0, 0, -1.0, 0, 0, 0, -1.0 };
            }
            // Rounding can push a unit component slightly past ±1, and Math.Acos returns NaN
            // outside that range.
            double cosAngle = normal[2];
            if (cosAngle > 1.0) { cosAngle = 1.0; }
            if (cosAngle < -1.0) { cosAngle = -1.0; }
            double angle = Math.Acos(cosAngle);
            return Rodrigues.ToMatrix(new[]
            {
                axis[0] / axisLength * angle,
                axis[1] / axisLength * angle,
                axis[2] / axisLength * angle
            });
        }

        /// <summary>
        /// Twice the signed area of the polygon (positive = counter-clockwise).
        /// </summary>
        private static double SignedArea(double[][] points)
        {
            double area = 0;
            for (int index = 0; index < points.Length; ++index)
            {
                var a = points[index];
                var b = points[(index + 1) % points.Length];
                area += a[0] * b[1] - b[0] * a[1];
            }
            return area;
        }

        private static double[] Apply(double[] matrix, double[] vector)
        {
            return new[]
            {
                matrix[0] * vector[0] + matrix[1] * vector[1] + matrix[2] * vector[2],
                matrix[3] * vector[0] + matrix[4] * vector[1] + matrix[5] * vector[2],
                matrix[6] * vector[0] + matrix[7] * vector[1] + matrix[8] * vector[2]
            };
        }

        private static double Length(double[] vector)
        {
            return Math.Sqrt(vector[0] * vector[0] + vector[1] * vector[1] + vector[2] * vector[2]);
        }

        /// <summary>
        /// Planar coordinates (centimeters, in sensor order) for the given reconstruction.
        /// </summary>
        public static List<Vector2D> CalculatePlaneCoordinates(
            ReconstructionData reconstruction,
            int sensorCount,
            double tagSizeCm,
            double sensorLengthCm,
            double penetrationDepthCm)
        {
            if (reconstruction == null) { throw new ArgumentNullException(nameof(reconstruction)); }
            // Poses must exist for every index 0..sensorCount-1; any gap throws. The message
            // numbers sensors from 1.
            if (sensorCount <= 0) { throw new ArgumentOutOfRangeException(nameof(sensorCount)); }

            var points = new double[sensorCount][];
            for (int sensorIndex = 0; sensorIndex < sensorCount; ++sensorIndex)
            {
                if (!reconstruction.TagPoses.TryGetValue(sensorIndex, out TagPose pose))
                {
                    throw new ArgumentException(
                        $"Sensor {sensorIndex + 1} is missing from the reconstruction!", nameof(reconstruction));
                }
                points[sensorIndex] = PointOnSensorAxis(pose, tagSizeCm, sensorLengthCm, penetrationDepthCm);
            }

            // Centroid.
            double cx = 0, cy = 0, cz = 0;
            // The scatter sums are taken about the origin, so the points must be centred first.
            // Otherwise the fitted plane would be forced through the origin.
            for (int i = 0; i < sensorCount; i++) { cx += points[i][0]; cy += points[i][1]; cz += points[i][2]; }
            cx /= sensorCount; cy /= sensorCount; cz /= sensorCount;
            for (int i = 0; i < sensorCount; i++)
            {
                points[i][0] -= cx;
                points[i][1] -= cy;
                points[i][2] -= cz;
            }

            // Fit a plane through them.
            var normal = BestFitPlaneNormal(points);

            // Tilt the normal onto Z about the horizontal axis.
            var rotation = RotationBringingVectorToZ(normal);
            // After this, every Z is about zero and is ignored from here on.
            for (int i = 0; i < sensorCount; i++) { points[i] = Apply(rotation, points[i]); }

            // Rotation about Z is ambiguous; take the one that leaves the first
            // sensor's direction on the positive X axis.
            double angle = Math.Atan2(points[0][1], points[0][0]);
            double cosine = Math.Cos(-angle), sine = Math.Sin(-angle);
            for (int i = 0; i < sensorCount; i++)
            {
                double x = points[i][0], y = points[i][1];
                points[i][0] = cosine * x - sine * y;
                points[i][1] = sine * x + cosine * y;
            }

            // Drop the mirror ambiguity (see class remarks).
            if (SignedArea(points) < 0)
            {
                for (int i = 0; i < sensorCount; i++) { points[i][1] = -points[i][1]; }
            }

            var plane = new List<Vector2D>(sensorCount);
            for (int i = 0; i < sensorCount; i++)
            {
                // Converts tag units to centimetres. Example: 2.4 units with 5 cm tags gives 12
                // cm.
                plane.Add(new Vector2D(points[i][0] * tagSizeCm, points[i][1] * tagSizeCm));
            }
            return plane;
        }
    }
}
