/*
 * Maps velocities onto a 0 to 1 scale between a low and a high bound. From takes the high bound
 * from the layer's custom limit when one is set and otherwise derives both bounds from the
 * calculated reference velocity. Except for concrete sensors, the high bound is then clamped to a
 * band from the species taxonomy or from the calculated velocity, and the low bound is recomputed
 * from it at a fixed ratio.
 */
using Mechanical.Conditions;
using System;
using Zennorio.Taxonomy2;

namespace Zennorio.F3DModel.Velocity
{
    internal class VelocityStandardizer
    {
        private const double MinRefVelocityMultiplier = 0.7194174757281555;
        private const double MaxRefVelocityMultiplier = 0.9407766990291263;
        
        public VelocityStandardizer(double low, double high)
        {
            // Requires low not to exceed high; equal bounds are allowed and make Standardize
            // return 0.
            Ensure.That(low).LessOrEqual(high);
            LowBound = low;
            HighBound = high;
        }

        public static VelocityStandardizer From(Project project, Layer layer, TaxonomyNode treeSpecies, 
            double calculatedRefVelocity)
        {
            return layer.MaxCustomVelocityLimitF3D is double cust_vel
                ? ToCustomVelocityLimits(cust_vel, 
                    project.ProjectOptions, treeSpecies, calculatedRefVelocity)
                : ToAutoVelocityLimits(calculatedRefVelocity, 
                    project.ProjectOptions, treeSpecies, calculatedRefVelocity);
        }

        // automatic settings around the reference velocity, then
        // re-clamping with the found values
        private static VelocityStandardizer ToAutoVelocityLimits(double ref_v, ProjectOptions projectOptions, 
            TaxonomyNode treeSpecies, double calculatedRefVelocity)
        {
            // Both bounds scale the reference velocity, so their ratio matches
            // GetMinRefVelocityLimit: a reference of 2000 gives about 1438.8 and 1881.6.
            var low = ref_v * MinRefVelocityMultiplier;
            var high = ref_v * MaxRefVelocityMultiplier;

            return ToVelocityStandardizer(low, high, projectOptions, treeSpecies, calculatedRefVelocity);
        }

        // constructs a velocity standardizer from a max. velocity
        private static VelocityStandardizer ToCustomVelocityLimits(double max_ref_v, ProjectOptions projectOptions,
            TaxonomyNode treeSpecies, double calculatedRefVelocity)
        {
            return ToVelocityStandardizer(GetMinRefVelocityLimit(max_ref_v), max_ref_v, 
                projectOptions, treeSpecies, calculatedRefVelocity);
        }

        // ReSharper disable once InconsistentNaming
        private static VelocityStandardizer ToVelocityStandardizer(double min_ref_v, double max_ref_v, 
            ProjectOptions projectOptions, TaxonomyNode treeSpecies,
            double calculatedRefVelocity)
        {
            // The passed low bound is only checked here; every path below rebuilds it from the
            // high bound.
            if (min_ref_v <= 0.0 || max_ref_v <= 0.0 || min_ref_v >= max_ref_v)
            {
                throw new ArgumentOutOfRangeException();
            }
            
            // concrete!
            if (projectOptions.Sensors == SensorParameters.Concrete)
            {
                return new VelocityStandardizer(
                    GetMinRefVelocityLimit(max_ref_v), 
                    max_ref_v);
            }
  
            var clamped = Clamp(max_ref_v, projectOptions, treeSpecies, calculatedRefVelocity);
            
            return new VelocityStandardizer(GetMinRefVelocityLimit(clamped), clamped);
        }

        // cannot be outside of the higher/lower reference velocity limit.
        // ReSharper disable once InconsistentNaming
        private static double Clamp(double max_ref_v, ProjectOptions projectOptions, TaxonomyNode treeSpecies, 
            double calculatedRefVelocity)
        {
            var (minRefVMps, maxRefVMps) = GetMinMaxRefVelocityMps(projectOptions, treeSpecies, calculatedRefVelocity);
            if (!minRefVMps.HasValue || !maxRefVMps.HasValue)
                return max_ref_v;
            
            // With a taxonomy value of 1800 the band is 1440 to 1980, so a high bound of 1881.6
            // stays and 2100 becomes 1980.
            return Math.Max(
                minRefVMps.Value, 
                Math.Min(maxRefVMps.Value, max_ref_v));
        }

        private static double GetMinRefVelocityLimit(double max_ref_v)
        {
            if (double.IsNaN(max_ref_v) || double.IsInfinity(max_ref_v) ||
                max_ref_v <= 0)
            {
                throw new ArgumentException(FormattableString.Invariant($"Invalid max. ref velocity: {max_ref_v}!"));
            }
            
            // Keeps the fixed ratio of the two multipliers, about 0.765: a high bound of 1500
            // gives about 1147.1.
            return max_ref_v / MaxRefVelocityMultiplier * MinRefVelocityMultiplier;
        }
        
        // ReSharper disable once InconsistentNaming
        private static (double?, double?) GetMinMaxRefVelocityMps(ProjectOptions projectOptions, TaxonomyNode treeSpecies,
            double calculatedRefVelocity)
        {
            if (projectOptions.Sensors == SensorParameters.Concrete)
            {
                return (0.1, SensorParameters.Concrete.MaxVelocityMps);
            }
            
            // set base refV on tax. value
            var taxRadialV = GetCurrentRadialReferenceVelocityMpsFromTaxonomy(treeSpecies);
            if (taxRadialV is double tax_v)
            {
                // A taxonomy value gives a band from 80% to 110% of the species' radial reference
                // velocity.
                return (0.8 * tax_v, 1.1 * tax_v);
            }
            
            // no value from taxonomy => calc value used for limit calc
            double base_v = calculatedRefVelocity * MaxRefVelocityMultiplier;
            
            return (0.8 * base_v, 1.1 * base_v);
        }

        private static double? GetCurrentRadialReferenceVelocityMpsFromTaxonomy(TaxonomyNode node)
        {
            // A null node, or one without a radial reference velocity, yields null.
            return node?.HasRadialReferenceVelocity == true ? node.RadialReferenceVelocity : (double?)null;
        }

        public double LowBound
        {
            get;
            private set;
        }
        
        public double HighBound
        {
            get;
            private set;
        }

        public double Standardize(double velocity)
        {
            // Linear and unclipped: with bounds 1000 and 1500 a velocity of 1250 gives 0.5 and
            // 1750 gives 1.5.
            return LowBound != HighBound
                ? (velocity - LowBound) / (HighBound - LowBound)
                : 0;
        }
    }
}
