/*
 * Picks a low and a high reference velocity, then maps velocities linearly so LowBound becomes 0
 * and HighBound becomes 1. The high bound comes from the layer's custom limit when one is set, or
 * else from the calculated reference velocity. Except for concrete sensors, it is then clamped
 * into a range taken from the tree species or, when the species has no value, from the calculated
 * reference. The low bound is always rederived from the high one by the fixed ratio of the two
 * multipliers.
 */
using System;

using Mechanical.Conditions;

using Zennorio.Taxonomy2;

namespace Zennorio.F3DModel.Velocity
{
   internal class VelocityStandardizer
   {
      /// <summary>
      /// The ratio of these two, about 0.765, links the low bound to the high one in
      /// GetMinRefVelocityLimit.
      /// </summary>
      private const double MinRefVelocityMultiplier = 0.7194174757281555;
      private const double MaxRefVelocityMultiplier = 0.9407766990291263;

      public VelocityStandardizer(double low, double high)
      {
         Ensure.That(low).LessOrEqual(high);
         LowBound = low;
         HighBound = high;
      }

      public static VelocityStandardizer From(Project project, Layer layer, TaxonomyNode treeSpecies, double calculatedRefVelocity)
      {
         if (layer.MaxCustomVelocityLimitF3D.HasValue)
            return ToCustomVelocityLimits(layer.MaxCustomVelocityLimitF3D.Value, project.ProjectOptions, treeSpecies, calculatedRefVelocity);

         return ToAutoVelocityLimits(calculatedRefVelocity, project.ProjectOptions, treeSpecies, calculatedRefVelocity);
      }

      private static VelocityStandardizer ToAutoVelocityLimits(double ref_v, ProjectOptions projectOptions, TaxonomyNode treeSpecies, double calculatedRefVelocity)
      {
         // Example: ref_v 1000 gives 719.4 and 940.8. Only max_ref_v decides the result, because
         // ToVelocityStandardizer rederives the low bound; min_ref_v only feeds its validity
         // check.
         var min_ref_v = ref_v * MinRefVelocityMultiplier;
         var max_ref_v = ref_v * MaxRefVelocityMultiplier;
         return ToVelocityStandardizer(min_ref_v, max_ref_v, projectOptions, treeSpecies, calculatedRefVelocity);
      }

      private static VelocityStandardizer ToCustomVelocityLimits(double max_ref_v, ProjectOptions projectOptions, TaxonomyNode treeSpecies, double calculatedRefVelocity)
      {
         return ToVelocityStandardizer(GetMinRefVelocityLimit(max_ref_v), max_ref_v, projectOptions, treeSpecies, calculatedRefVelocity);
      }

      private static VelocityStandardizer ToVelocityStandardizer(double min_ref_v, double max_ref_v, ProjectOptions projectOptions, TaxonomyNode treeSpecies, double calculatedRefVelocity)
      {
         // Non-positive bounds, and a low bound that is not below the high one, are rejected
         // before any clamping.
         if (min_ref_v <= 0 || max_ref_v <= 0 || min_ref_v >= max_ref_v)
            throw new ArgumentOutOfRangeException();

         if (projectOptions.Sensors == SensorParameters.Concrete)
            return new VelocityStandardizer(GetMinRefVelocityLimit(max_ref_v), max_ref_v);

         var v = Clamp(max_ref_v, projectOptions, treeSpecies, calculatedRefVelocity);
         return new VelocityStandardizer(GetMinRefVelocityLimit(v), v);
      }

      private static double Clamp(double max_ref_v, ProjectOptions projectOptions, TaxonomyNode treeSpecies, double calculatedRefVelocity)
      {
         var (min, max) = GetMinMaxRefVelocityMps(projectOptions, treeSpecies, calculatedRefVelocity);

         if (!min.HasValue || !max.HasValue)
            return max_ref_v;

         // Example: a species reference of 800 gives the range 640–880. A high bound of 940.8 then
         // becomes 880, and the low bound becomes 880 × 0.765 ≈ 672.9.
         return Math.Max(min.Value, Math.Min(max.Value, max_ref_v));
      }

      private static double GetMinRefVelocityLimit(double max_ref_v)
      {
         if (double.IsNaN(max_ref_v) || double.IsInfinity(max_ref_v) || max_ref_v <= 0)
            throw new ArgumentException(FormattableString.Invariant($"Invalid max. ref velocity: {max_ref_v}!"));

         return (max_ref_v / MaxRefVelocityMultiplier) * MinRefVelocityMultiplier;
      }

      private static (double? min, double? max) GetMinMaxRefVelocityMps(ProjectOptions projectOptions, TaxonomyNode treeSpecies, double calculatedRefVelocity)
      {
         if (projectOptions.Sensors == SensorParameters.Concrete)
            return (0.1, SensorParameters.Concrete.MaxVelocityMps);

         var ref_v = GetCurrentRadialReferenceVelocityMpsFromTaxonomy(treeSpecies);

         if (ref_v.HasValue)
            return (0.8 * ref_v, 1.1 * ref_v);
         else
         {
            // Without a species value, the range is 0.8–1.1 times the high bound that the auto
            // path would derive from the calculated reference.
            ref_v = calculatedRefVelocity * MaxRefVelocityMultiplier;
            return (0.8 * ref_v, 1.1 * ref_v);
         }
      }

      private static double? GetCurrentRadialReferenceVelocityMpsFromTaxonomy(TaxonomyNode node)
      {
         // A null node, or one without a radial reference velocity, gives null, and Clamp then
         // leaves the value unchanged.
         return node?.HasRadialReferenceVelocity == true ? (double?)node.RadialReferenceVelocity : null;
      }

      public double LowBound { get; private set; }
      public double HighBound { get; private set; }

      public double Standardize(double velocity)
      {
         // Equal bounds would divide by zero, so they map every velocity to 0; the constructor
         // guarantees low ≤ high. Values outside the band are not clipped: with bounds 673 and
         // 880, 776.5 maps to 0.5 and 1000 maps to about 1.58.
         return LowBound == HighBound ? 0 : (velocity - LowBound) / (HighBound - LowBound);
      }
   }
}
