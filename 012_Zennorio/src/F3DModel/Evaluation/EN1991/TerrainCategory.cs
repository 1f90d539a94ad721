/*
 * Defines the five terrain categories as fixed shared instances, each holding a roughness length
 * Z0 and a minimum height Zmin in metres. EN1991WindModel uses Z0 and Zmin in its wind formulas
 * and its slicing. Because the constructor is private, no further categories can exist. Category
 * numbers 0 to 4 match each instance's position in GetAll.
 */
using System;
using Mechanical.Core;
using Mechanical.Conditions;
using Mechanical.Collections;

namespace Zennorio.F3DModel.Evaluation.EN1991
{
    public class TerrainCategory
    {
        public static readonly TerrainCategory Seashore = new TerrainCategory(0, 0.003, 1.0);
        public static readonly TerrainCategory Lakeside = new TerrainCategory(1, 0.01, 1.0);
        /// <summary>
        /// Agriculture's Z0 also serves as the reference roughness in the wind model's roughness
        /// factor.
        /// </summary>
        public static readonly TerrainCategory Agriculture = new TerrainCategory(2, 0.05, 2.0);
        // Not that different from the ordinary tree height (oak max height is 35-45 m) z_max = 200 m
        public static readonly TerrainCategory Village = new TerrainCategory(3, 0.3, 5.0);
        /// <summary>
        /// City has the largest Zmin, so its ground slice spans the lowest 10 m.
        /// </summary>
        public static readonly TerrainCategory City = new TerrainCategory(4, 1.0, 10.0);

        private TerrainCategory(int category, double z0, double z_min)
        {
            this.Category = category;
            this.Z0 = z0; // EN1991-1-4 table 4.1, page 42
            this.Zmin = z_min; // EN1991-1-4 part 5, 4.3.2.(1), page 58
        }

        public int Category
        {
            get;
            private set;
        }

        public double Z0
        {
            get;
            private set;
        }

        public double Zmin
        {
            get;
            private set;
        }

        public static TerrainCategory[] GetAll()
        {
            // Builds a new array on every call, so a caller that edits the array cannot alter the
            // shared instances.
            return new TerrainCategory[] { Seashore, Lakeside, Agriculture, Village, City };
        }

        /// <summary>
        /// Works as a lookup by category number only because GetAll lists the instances in category
        /// order. For example, 3 returns Village, while -1 or 5 throw.
        /// </summary>
        public static TerrainCategory FromCategory(int id)
        {
            var all = GetAll();
            if (id < 0 || id >= all.Length)
            {
                throw new ArgumentOutOfRangeException()
                    .Store(nameof(id), id);
            }
            return all[id];
        }
    }
}
