/*
 * Builds the velocity map by running InverseRadon's stages in a fixed order on the regularized
 * times. Overall progress is reported in three windows: 0–0.4, 0.4–0.68 and 0.68–1. Sizes are
 * checked first, because the times must be square with one row per sensor.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using Mechanical.Conditions;
using MathNet.Numerics.LinearAlgebra;

namespace Zennorio.F3DModel.Velocity
{
   internal static class VelocityMap
   {
      internal const int MobileMapResolution = 51;
      internal const double BPScale = 1.025;

      internal static void CalculateMap(
         ReadOnlyCollection<Vector2D> planeCoordinates,
         Matrix<double> regularizedTimes,
         int mapResolution,
         int maxVelocityMps,
         out Matrix<double> map,
         CancellationToken cancellationToken,
         IProgress<float> progress)
      {
         Ensure.That(planeCoordinates).NotNull();
         Ensure.That(regularizedTimes).NotNull();
         Ensure.That(regularizedTimes.RowCount).Equal(planeCoordinates.Count);
         Ensure.That(regularizedTimes.ColumnCount).Equal(planeCoordinates.Count);

         var ll = new InverseRadon(planeCoordinates, mapResolution);

         // The times must be set before the first stage, which reads them.
         ll.RegularizedTimes = regularizedTimes;
         ll.RadonTransform(cancellationToken, progress, 0, 0.4f);
         ll.Filtering(cancellationToken, progress, 0.4f, 0.68f);
         ll.BackProject(BPScale, cancellationToken, progress, 0.68f, 1);

         ll.Blur(1);
         ll.Rescale();

         ll.InvertMap(maxVelocityMps);

         map = ll.VelocityMap;
      }
      /// <summary>
      /// Maps a stage's own progress from 0–1 into its window. For example, 0.5 in the 0.4–0.68
      /// window reports 0.54.
      /// </summary>
      internal static void ReportProgress(float taskProgress, IProgress<float> progress, float minProgress, float maxProgress)
      {
         progress.Report(minProgress + taskProgress * (maxProgress - minProgress));
      }
   }
}
