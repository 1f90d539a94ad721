/*
 * Turns sensor positions and their square regularized time matrix into a velocity map by running
 * the steps of one InverseRadon instance in a fixed sequence, mapping each step's progress into
 * its own share of the overall 0 to 1 range.
 */
using System;
using System.Collections.Generic;

using MathNet.Numerics.LinearAlgebra;
using Mechanical.Conditions;

namespace Zennorio.F3DModel.Velocity
{
    internal static class VelocityMap
    {
        internal const int MobileMapResolution = 51;
        internal const double BPScale = 1.025;
        
        internal static void CalculateMap(IReadOnlyList<Vector2D> planeCoordinates, Matrix<double> regularizedTimes, int mapResolution,
                                         int maxVelocityMps, out Matrix<double> map, System.Threading.CancellationToken cancellationToken, IProgress<float> progress)
        {
            // input: sensor coordinates and regularized times, resolution of the image
            // output: velocity map

            Ensure.That(planeCoordinates).NotNull();
            Ensure.That(regularizedTimes).NotNull();
            Ensure.That(regularizedTimes.RowCount).Equal(planeCoordinates.Count);
            Ensure.That(regularizedTimes.ColumnCount).Equal(planeCoordinates.Count);

            InverseRadon irt = new InverseRadon(planeCoordinates, mapResolution)
            {
                RegularizedTimes = regularizedTimes
            };

            // The three reporting steps split the range as 0 to 0.4, 0.4 to 0.68 and 0.68 to 1;
            // blur, rescale and inversion report nothing.
            irt.RadonTransform(cancellationToken, progress, minProgress: 0f, maxProgress: 0.4f);
            irt.Filtering(cancellationToken, progress, minProgress: 0.4f, maxProgress: 0.68f);
            irt.BackProject(BPScale, cancellationToken, progress, 0.68f, 1f);   // a little bit upscaled
            irt.Blur(1);
            irt.Rescale();
            irt.InvertMap(maxVelocityMps);

            map = irt.VelocityMap;
        }

        internal static void ReportProgress(float taskProgress, IProgress<float> progress, float minProgress, float maxProgress)
        {
            // Maps a step's own 0 to 1 progress into its share: 0.5 within 0.4 to 0.68 reports 0.4
            // + 0.5 × 0.28 = 0.54.
            progress.Report(minProgress + taskProgress * (maxProgress - minProgress));
        }
    }
}
