/*
 * Defines the five terrain categories as fixed shared instances. Each has an index, a roughness
 * length Z0 and a minimum height Zmin, which the wind model uses to floor heights and shape its
 * wind profile.
 */
using Mechanical.Conditions;
using Mechanical.Core;
using System;

namespace Zennorio.F3DModel.Evaluation.EN1991
{
    public class TerrainCategory
    {
        public static readonly TerrainCategory Seashore = new TerrainCategory(0, 0.003, 1);
        public static readonly TerrainCategory Lakeside = new TerrainCategory(1, 0.01, 1);
        public static readonly TerrainCategory Agriculture = new TerrainCategory(2, 0.05, 2);
        public static readonly TerrainCategory Village = new TerrainCategory(3, 0.30, 5);
        public static readonly TerrainCategory City = new TerrainCategory(4, 1.00, 10);

        /// <summary>
        /// Returns a new array on each call, in index order, so an element's position equals its
        /// Category.
        /// </summary>
        public static TerrainCategory[] GetAll()
        {
            return new TerrainCategory[] { Seashore, Lakeside, Agriculture, Village, City };
        }

        public static TerrainCategory FromCategory(int id)
        {
            var arr = GetAll();
            if(id <0 || id >= arr.Length) { throw new ArgumentOutOfRangeException().Store(nameof(id), id); }
            return arr[id];
        }

        public int Category { get; private set; }
        public double Z0 { get; private set; }
        public double Zmin { get; private set; }

        /// <summary>
        /// Private, so these five are the only instances.
        /// </summary>
        private TerrainCategory(int category, double z0, double z_min)
        {
            Category = category;
            Z0 = z0;
            Zmin = z_min;
        }
    }
}
