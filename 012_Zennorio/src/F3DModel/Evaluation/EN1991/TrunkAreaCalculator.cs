/*
 * Builds a piecewise-linear width profile of a trunk from layer heights and diameters, then
 * integrates it over a height slice to give the slice's projected area and its area-weighted
 * center height. The constructor validates the inputs and keeps the widest diameter at each
 * repeated height. It then sorts by height and adds constant-width ends at height 0 and at the
 * crown bottom when the data stop short of them. GetAreaBetween treats each pair of neighbouring
 * profile points as a trapezoid, clips it to the slice, and sums the areas and moments. The
 * profile does not change after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mechanical.Collections;
using Mechanical.Conditions;

namespace Zennorio.F3DModel.Evaluation.EN1991
{
	internal class TrunkAreaCalculator : IAreaCalculator
	{
		public TrunkAreaCalculator(double[] layerHeightsInMeters, double[] layerDiametersInMeters, double crownBottomHeightInMeters)
		{
			Ensure.That(layerHeightsInMeters).NotNullOrEmpty();
			Ensure.That(layerDiametersInMeters).NotNullOrEmpty();

			if (layerHeightsInMeters.Length != layerDiametersInMeters.Length)
			{
				throw new ArgumentException("The layer heights and diameters must have the same number of elements!")
							.Store("numLayerHeights",     layerHeightsInMeters.Length)
							.Store("numLayerDiameters", layerDiametersInMeters.Length);
			}
			
			// The crown bottom must be finite and positive, while layer heights and diameters may
			// be zero.
			StaticalAnalysis.ThrowIfInfinityNaNOrNonPositive("crownBottomHeight", crownBottomHeightInMeters);
			
			for (int i = 0; i < layerHeightsInMeters.Length; ++i)
			{
				StaticalAnalysis.ThrowIfInfinityNaNOrNegative("layerHeights_"   + i, layerHeightsInMeters[i]);
				StaticalAnalysis.ThrowIfInfinityNaNOrNegative("layerDiameters_" + i, layerDiametersInMeters[i]);
			}

			List<WidthAtHeight> widthsAtHeights = new List<WidthAtHeight>();

			for (int i = 0; i < layerHeightsInMeters.Length; ++i)
			{
				widthsAtHeights.Add(new WidthAtHeight(width: layerDiametersInMeters[i],
				                                      height: layerHeightsInMeters[i]));
			}

			// Repeated heights collapse to their widest entry, so (2, 0.3) and (2, 0.4) leave only
			// 0.4. After the sort, heights strictly increase, which keeps the segment heights used
			// as divisors in GetTrapezoidWidthAtHeight non-zero.
			widthsAtHeights = widthsAtHeights.GroupBy(x => x.Height)
											 .Select(g => g.OrderBy(x => x.Width).Last())
											 .ToList();

			widthsAtHeights.Sort((x, y) => x.Height.CompareTo(y.Height));

			// For example, heights 1 and 3 with a crown bottom of 5 become 0, 1, 3, 5, with the
			// end widths copied from points 1 and 3.
			bool needZeroAtBottom = (widthsAtHeights[0].Height > 0.0);
			bool needZeroAtTop = (widthsAtHeights[widthsAtHeights.Count - 1].Height < crownBottomHeightInMeters);

			// Insert the lowest width at 0-height if needed:
			if (needZeroAtBottom)
			{
				widthsAtHeights.Insert(0, new WidthAtHeight(width:  widthsAtHeights[0].Width, 
				                                            height: 0.0));
			}

			// Insert the highest width at the crown bottom if needed:
			if (needZeroAtTop)
			{
				widthsAtHeights.Add(new WidthAtHeight(width:  widthsAtHeights[widthsAtHeights.Count - 1].Width, 
				                                      height: crownBottomHeightInMeters));
			}

			this.values = widthsAtHeights.ToArray();
		}

		/// <summary>
		/// This is always 0, because heights are non-negative and a 0 point is inserted whenever
		/// the lowest height is above it.
		/// </summary>
		public double MinHeightInMeters => values[0].Height;
		/// <summary>
		/// This is the larger of the crown bottom and the highest layer height.
		/// </summary>
		public double MaxHeightInMeters => values[values.Length - 1].Height;

		public double GetAreaBetween(double sliceMinHeight, double sliceMaxHeight, out double centerHeight)
		{
			StaticalAnalysis.ThrowIfInfinityNaNOrNegative (nameof(sliceMinHeight), sliceMinHeight);
			StaticalAnalysis.ThrowIfInfinityNaNOrNonPositive(nameof(sliceMaxHeight), sliceMaxHeight);
		
			// A slice above the profile is rejected. A low end below the profile cannot occur,
			// because negative values are already rejected and the profile starts at 0.
			if (sliceMaxHeight > this.MaxHeightInMeters)
			{
				throw new ArgumentException().Store(nameof(sliceMaxHeight), sliceMaxHeight)
											 .Store(nameof(this.MaxHeightInMeters),     this.MaxHeightInMeters);
			}
			
			if(sliceMinHeight > sliceMaxHeight)
			{
				throw new ArgumentException().Store(nameof(sliceMinHeight), sliceMinHeight)
											 .Store(nameof(sliceMaxHeight), sliceMaxHeight);
			}

			// An empty slice has zero area and no defined center.
			if (sliceMinHeight == sliceMaxHeight)
			{
				centerHeight = double.NaN;
				return 0.0;
			}
			
			double area = 0.0;
			double moment = 0.0;

			// Stays NaN until an overlapping segment is found, then becomes the area-weighted
			// centroid of all overlapping pieces.
			centerHeight = double.NaN; // Approximates center of mass

			for (int nextIndex = 1; nextIndex < values.Length; ++nextIndex)
			{
				WidthAtHeight nextValues = values[nextIndex];
				WidthAtHeight prevValues = values[nextIndex-1];

				double nextHeight = nextValues.Height;
				double prevHeight = prevValues.Height;
				
				// The comparisons are strict, so a segment that only touches the slice at its edge
				// adds nothing.
				if(sliceMinHeight < nextHeight && prevHeight < sliceMaxHeight)
				{
					double heightMin = Math.Max(prevHeight, sliceMinHeight);
					double heightMax = Math.Min(nextHeight, sliceMaxHeight);
					double sliceHeight = heightMax - heightMin;
					double trunkTotalHeight = nextHeight - prevHeight;
					double trunkWidthAtMaxHeight = nextValues.Width;
					double trunkWidthAtMinHeight = prevValues.Width;

					// These are the widths at the clipped top and bottom of the piece. For
					// example, a segment from 0 to 2 with widths 1 and 0.5, clipped at height 1,
					// gives a width of 0.75.
					double heightWidth = GetTrapezoidWidthAtHeight(bottomWidth: trunkWidthAtMinHeight,
					                                               topWidth: trunkWidthAtMaxHeight,
																   fullHeight: trunkTotalHeight, 
					                                               partialHeight: heightMax - prevHeight);

					double heightMinWidth = GetTrapezoidWidthAtHeight(bottomWidth: trunkWidthAtMinHeight,
					                                                  topWidth: trunkWidthAtMaxHeight,
																	  fullHeight: trunkTotalHeight, 
					                                                  partialHeight: heightMin - prevHeight);

					// The clipped piece is itself a trapezoid between the two interpolated widths.
					double sliceArea = GetTrapezoidArea(bottomWidth: heightMinWidth, topWidth: heightWidth, height: sliceHeight);
					
					area += sliceArea;

					double sliceCenterFromHeightMin = GetTrapezoidCentroidHeightFromBottom(bottomWidth: heightMinWidth, 
					                                                                       topWidth: heightWidth, 
					                                                                       fullHeight: sliceHeight);
					if (double.IsNaN(centerHeight))
					{
						// This only marks that an overlap was found; the value is replaced after
						// the loop by moment divided by area.
						centerHeight = heightMin;
					}

					// Each piece's absolute centroid is weighted by its area. Example: slice 0 to 2
					// over segments 0 to 1 and 1 to 2 of equal area gives (0.5 + 1.5) / 2 = 1.
					moment += sliceArea * (heightMin + sliceCenterFromHeightMin);
				}
			}

			if (!double.IsNaN(centerHeight))
			{
				centerHeight = moment / area;
			}

			return area;
		}
		
		private static double GetTrapezoidArea(double bottomWidth, double topWidth, double height)
		{
			// For example, widths 1 and 0.5 over a height of 2 give (1 + 0.5) / 2 * 2 = 1.5.
			return (bottomWidth + topWidth)/2 * height;
		}

		/// <summary>
		/// Interpolates linearly between the two widths. A partialHeight of 0 returns bottomWidth,
		/// and a partialHeight equal to fullHeight returns topWidth.
		/// </summary>
		private static double GetTrapezoidWidthAtHeight(double bottomWidth, double topWidth, double fullHeight, double partialHeight)
		{
			double delta_x = bottomWidth - topWidth;
			double at_x_bottom = topWidth;
			double partial_delta_x = (fullHeight - partialHeight) * delta_x;
			return partial_delta_x / fullHeight + at_x_bottom;
		}

		private static double GetTrapezoidCentroidHeightFromBottom(double bottomWidth, double topWidth, double fullHeight)
		{
			// This is the trapezoid centroid measured from the bottom edge. Equal widths give half
			// the height, and a top width of 0 gives a third of the height.
			double minZfactor = (bottomWidth + 2.0*topWidth)/(3.0*(topWidth + bottomWidth));
			
			return minZfactor * fullHeight;
		}
		
		/// <summary>
		/// These are the sorted profile points with strictly increasing heights, starting at height
		/// 0.
		/// </summary>
		private readonly WidthAtHeight[] values;

		private struct WidthAtHeight
		{
			internal WidthAtHeight(double width, double height)
			{
				Width = width;
				Height = height;
			}
	
			internal readonly double Width;
			internal readonly double Height;
		}
	}
}
