/*
 * Models a trunk's side profile as a piecewise-linear width over height and integrates it. The
 * constructor validates paired layer heights and diameters, keeps the widest diameter at each
 * height, sorts the points by height, and pads them with constant-width points at height 0 and at
 * the crown bottom. GetAreaBetween sums the trapezoids that each segment contributes to a height
 * slice and returns their area-weighted centroid height through the out parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mechanical.Collections;
using Mechanical.Conditions;
using Mechanical.Core;

namespace Zennorio.F3DModel.Evaluation.EN1991
{
    public class TrunkAreaCalculator : IAreaCalculator
    {
        private readonly WidthAtHeight[] values;
         
        public TrunkAreaCalculator(double[] layerHeightsInMeters, double[] layerDiametersInMeters, double crownBottomHeightInMeters)
        {
            Ensure.That(layerHeightsInMeters).NotNullOrEmpty();
            Ensure.That(layerDiametersInMeters).NotNullOrEmpty();

            if (layerHeightsInMeters.Length != layerDiametersInMeters.Length)
            {
                throw new ArgumentException("The layer heights and diameters must have the same number of elements!").Store("numLayerHeights", layerHeightsInMeters.Length).Store("numLayerDiameters", layerDiametersInMeters.Length);
            }

            // The crown bottom must be positive, while layer heights and diameters only need to be
            // non-negative.
            StaticalAnalysis.ThrowIfInfinityNaNOrNonPositive("crownBottomHeight", crownBottomHeightInMeters);

            for (int layerIndex = 0; layerIndex < layerHeightsInMeters.Length; layerIndex++)
            {
                StaticalAnalysis.ThrowIfInfinityNaNOrNegative(SafeString.InvariantFormat("layerHeights_{0}", layerIndex), layerHeightsInMeters[layerIndex]);
                StaticalAnalysis.ThrowIfInfinityNaNOrNegative(SafeString.InvariantFormat("layerDiameters_{0}", layerIndex), layerDiametersInMeters[layerIndex]);
            }

            var points = new List<WidthAtHeight>();

            for (int i = 0; i < layerHeightsInMeters.Length; i++)
            {
                points.Add(new WidthAtHeight(layerDiametersInMeters[i], layerHeightsInMeters[i]));
            }

            // Keep the largest width at each height
            points = points.GroupBy(x => x.Height).Select(g => g.OrderBy(x => x.Width).Last()).ToList();
            // Interpolation in GetAreaBetween needs neighbours ordered by height, and the grouping
            // leaves no two points at one height, so every segment has a positive height.
            points.Sort((x, y) => x.Height.CompareTo(y.Height));

            // True when the lowest layer is above ground; its width is then carried down to 0.
            // Example: a lowest layer of 0.4 m at 1.3 m adds (0.4, 0).
            bool haveValueAtZero = points[0].Height > 0;
            // True when the top layer is below the crown bottom; its width is then carried up to
            // it. Layers above the crown bottom are kept.
            bool haveValueAtCrownBottom = points[points.Count - 1].Height < crownBottomHeightInMeters;

            if (haveValueAtZero)
            {
                points.Insert(0, new WidthAtHeight(points[0].Width, 0));
            }
            if (haveValueAtCrownBottom)
            {
                points.Add(new WidthAtHeight(points[points.Count - 1].Width, crownBottomHeightInMeters));
            }

            values = points.ToArray();
        }

        public double MinHeightInMeters
        {
            // Always 0, because the constructor either finds a layer at 0 or inserts one.
            get { return values[0].Height; }
        }

        public double MaxHeightInMeters
        {
            get { return values[values.Length - 1].Height; }
        }

        /// <summary>
        /// Requires 0 &lt;= sliceMinHeight &lt;= sliceMaxHeight &lt;= MaxHeightInMeters.
        /// </summary>
        public double GetAreaBetween(double sliceMinHeight, double sliceMaxHeight, out double centerHeight)
        {
            StaticalAnalysis.ThrowIfInfinityNaNOrNegative("sliceMinHeight", sliceMinHeight);
            StaticalAnalysis.ThrowIfInfinityNaNOrNonPositive("sliceMaxHeight", sliceMaxHeight);

            if (sliceMaxHeight > MaxHeightInMeters)
            {
                throw new ArgumentException().Store("sliceMaxHeight", sliceMaxHeight).Store("MaxHeightInMeters", MaxHeightInMeters);
            }
            if (sliceMinHeight > sliceMaxHeight)
            {
                throw new ArgumentException().Store("sliceMinHeight", sliceMinHeight).Store("sliceMaxHeight", sliceMaxHeight);
            }

            // An empty slice returns area 0 and a NaN centre instead of reaching the division
            // below.
            if (sliceMinHeight == sliceMaxHeight)
            {
                centerHeight = double.NaN;
                return 0;
            }

            double totalArea = 0;
            centerHeight = double.NaN;
            // Each segment is clipped to the slice. The clipped piece is again a trapezoid whose
            // end widths come from linear interpolation.
            for (int i = 1; i < values.Length; i++)
            {
                // Figure out if we are in this part.
                var curr = values[i];
                var prev = values[i - 1];
                var hCurr = curr.Height;
                var hPrev = prev.Height;

                // There are only 8 ways to have intersecting intervals, but only one of those cases
                // apply here.
                if (sliceMinHeight < hCurr && hPrev < sliceMaxHeight)
                {
                    double hMin = Math.Max(hPrev, sliceMinHeight);
                    double hMax = Math.Min(hCurr, sliceMaxHeight);
                    double sliceHeight = hMax - hMin;
                    double fullHeight = hCurr - hPrev;

                    double diamCurr = curr.Width;
                    double diamPrev = prev.Width;
                    // Example: a segment from 0 to 2 m with widths 0.6 and 0.4, and a slice from 1
                    // to 3 m, give hMin 1 and hMax 2, a bottom width of 0.5, a top width of 0.4
                    // and an area of 0.45.
                    double sliceTop = GetTrapezoidWidthAtHeight(diamPrev, diamCurr, fullHeight, hMax - hPrev);
                    double sliceBottom = GetTrapezoidWidthAtHeight(diamPrev, diamCurr, fullHeight, hMin - hPrev);

                    double area = GetTrapezoidArea(sliceBottom, sliceTop, sliceHeight);
                    totalArea += area;

                    double centroidHeight = GetTrapezoidCentroidHeightFromBottom(sliceBottom, sliceTop, sliceHeight);
                    // Each segment's centroid height is weighted by its area and summed; the sum
                    // is divided by the total area after the loop.
                    if (double.IsNaN(centerHeight))
                    {
                        centerHeight = 0;
                    }
                    // hMin is added because the centroid is measured from the clipped bottom. In
                    // the example the centroid lies 0.48 m up, so 0.45 × 1.48 is added.
                    centerHeight += area * (hMin + centroidHeight);
                }
            }

            // Turns the weighted sum into the mean centroid height; if every overlapped width is
            // zero, the result is NaN.
            centerHeight /= totalArea;
            return totalArea;
        }

        private static double GetTrapezoidArea(double bottomWidth, double topWidth, double height)
        {
            return ((bottomWidth + topWidth) / 2) * height;
        }

        /// <summary>
        /// Linear interpolation: p = 0 gives bottomWidth and p = F gives topWidth.
        /// </summary>
        private static double GetTrapezoidWidthAtHeight(double bottomWidth, double topWidth, double fullHeight, double partialHeight)
        {
            double b = bottomWidth;
            double f = topWidth;
            double F = fullHeight;
            double p = partialHeight; // The height from the bottom
            return ((F - p) * (b - f) / F) + f;
        }

        private static double GetTrapezoidCentroidHeightFromBottom(double bottomWidth, double topWidth, double fullHeight)
        {
            // Equal widths put the centroid at half the height.
            return ((bottomWidth + 2 * topWidth) / (3 * (topWidth + bottomWidth))) * fullHeight;
        }

        struct WidthAtHeight
        {
            internal readonly double Width;
            internal readonly double Height;

            internal WidthAtHeight(double width, double height)
            {
                Width = width;
                Height = height;
            }
        }
    }
}
