/*
 * Geometry and load helpers for a cross-section given either as a polygon of plane coordinates or
 * as a velocity map. AreaMap turns a velocity map into a 0/1 area map and area totals.
 * FrontierOfArea picks the good cells that border bad ones, and Inertia gives the centre and
 * second moments of the nonzero cells. MaxDirectedStress takes such inertia values, frontier
 * points, a bending moment and a weight like that from CalculateGForceForLayer, and returns the
 * highest stress over those points. CalculatePDCorrectionFactor compares the polygon area with and
 * without a radial penetration depth.
 */
using System;
using System.Collections.Generic;

using Zennorio.Model.Math;

namespace Zennorio.Model
{
    static class StaticalAnalysis
    {
        public static double CalculatePDCorrectionFactor(IList<Vector2D> plane_coordinates, double penetration_depth)
        {
            double new_area = 0;

            List<Vector2D> new_plane_coordinates = new List<Vector2D>(plane_coordinates.Count);

            foreach (Vector2D point in plane_coordinates)
            {
                // Moves each vertex outward by penetration_depth along its own direction from the
                // origin; a point at length 10 with depth 1 is scaled by 1.1.
                Vector2D delta = point * ((point.Length + penetration_depth) / point.Length);
                new_plane_coordinates.Add(delta);
            }

            for (int j = 0; j < new_plane_coordinates.Count; j++)
            {
                Vector2D c_j = new_plane_coordinates[j];
                Vector2D c_j1 = new_plane_coordinates[(j + 1) % new_plane_coordinates.Count];
                // Half the absolute cross product is the area of the triangle from the origin to
                // this edge. The sum is the polygon area when the origin lies inside and the
                // points go around it in order.
                new_area += 0.5 * System.Math.Abs(c_j.X * c_j1.Y - c_j.Y * c_j1.X);
            }

            // Taking the square root of the area ratio gives a length factor: for a regular
            // polygon of radius 10 and depth 1, the area grows by 1.21 and the result is 1.1.
            return System.Math.Sqrt(new_area / CalculateAreaFromPlaneCoordinates(plane_coordinates));
        }

        private static double CalculateAreaFromPlaneCoordinates(IList<Vector2D> plane_coordinates)
        {
            // Calculate area of the plane polygon
            double area = 0;
            for (int i = 0; i < plane_coordinates.Count; i++)
            {
                Vector2D c_j = plane_coordinates[i];
                Vector2D c_j1 = plane_coordinates[(i + 1) % plane_coordinates.Count];
                area += 0.5 * System.Math.Abs(c_j.X * c_j1.Y - c_j.Y * c_j1.X);
            }
            return area;
        }

        public static void AreaMap (IMatrix velocity_map, double velocity_limit, Vector2D map2world_scale, out IMatrix area_map, 
                                    out double total_area, out double bad_area)
        {
            // Count of total_points.
            int total_points = 0;
            // Count of bad_points.
            int bad_points = 0;

            // Initialize area_map.
            area_map = new GeneralMatrix(velocity_map.RowCount, velocity_map.ColumnCount);

            for (int j = 0; j != velocity_map.RowCount; j++)
            {
                for (int i = 0; i != velocity_map.ColumnCount; i++)
                {
                    // Zero-velocity cells are outside the section: they are neither counted nor
                    // written.
                    if (velocity_map[j, i] != 0)
                    {
                        // Cells below velocity_limit are bad (0) and are counted in both totals;
                        // the other cells are good (1).
                        if (velocity_map[j, i] < velocity_limit)
                        {
                            area_map[j, i] = 0;
                            bad_points = bad_points + 1;
                        }
                        else
                        {
                            area_map[j, i] = 1;
                        }

                        total_points = total_points + 1;
                    }
                }
            }

            // Each counted cell stands for one cell's world area; e.g. 100 cells at 0.5 × 0.5 give
            // a total_area of 25.
            double conversion_factor = map2world_scale.X * map2world_scale.Y;

            total_area = total_points * conversion_factor;
            bad_area = bad_points * conversion_factor;
        }

        // BORDERS ( frontier ) OF GOOD AREAS
        public static IList<Vector2D> FrontierOfArea (IMatrix area)
        {
            List<Vector2D> map_points = new List<Vector2D>();

            // Calculate and set border points of good (1) and bad (0) areas ( along the map rows )
            for (int j = 0; j < area.RowCount; j++)
            {
                for (int i = 1; i < area.ColumnCount; i++)
                {
                    // A 0→1 or 1→0 step along a row records the good cell of the pair, stored as
                    // (column, row). Values other than 0 and 1 never form a step, and cells on the
                    // map edge have no outside neighbour to compare with.
                    if (area[j, i - 1] == 0 && area[j, i] == 1)
                    {
                        Vector2D point = new Vector2D(i, j);
                        if (!map_points.Contains(point))
                        {
                            map_points.Add(point);
                        }
                    }
                    else if (area[j, i - 1] == 1 && area[j, i] == 0)
                    {
                        Vector2D point = new Vector2D(i - 1, j);
                        if (!map_points.Contains(point))
                        {
                            map_points.Add(point);
                        }
                    }
                }
            }

            // Calculate and set border points of good (1) and bad (0) areas ( along the map columns )
            for (int i = 0; i < area.ColumnCount; i++)
            {
                // The same step test down each column adds the points not already found along
                // rows.
                for (int j = 1; j < area.RowCount; j++)
                {
                    if (area[j - 1, i] == 0 && area[j, i] == 1)
                    {
                        Vector2D point = new Vector2D(i, j);
                        if (!map_points.Contains(point))
                        {
                            map_points.Add(point);
                        }
                    }
                    else if (area[j - 1, i] == 1 && area[j, i] == 0)
                    {
                        Vector2D point = new Vector2D(i, j - 1);
                        if (!map_points.Contains(point))
                        {
                            map_points.Add(point);
                        }
                    }
                }
            }

            return map_points;
        }

        public static double CalculateGForceForLayer (double total_area, double vertical_distance, double wood_density)
        {
            // Computes the weight of the layer as area × height × density × 9.81, the standard
            // gravitational acceleration.
            return (total_area * vertical_distance * wood_density * 9.81);
        }

        public static void Inertia (IMatrix area_map, IMatrix map2world, out Vector2D center, out double i_xx, out double i_yy, out double i_xy)
        {
            i_xx = i_yy = i_xy = 0;

            // Positions are divided by 100 below, so the pixel area is divided by 100² to match.
            double multiplier = (map2world.ScaleFromTransformation().X * map2world.ScaleFromTransformation().Y) / 10000.0;
            center = Vector2D.Null;
            int valid_pixels = 0;
            for (int j = 0; j != area_map.RowCount; j++)
            {
                for (int i = 0; i != area_map.ColumnCount; i++)
                {
                    if (area_map[j, i] != 0)
                    {
                        Vector2D temp_pos = (map2world.Transform(new Vector2D(i, j))) / 100.0;
                        center = center + temp_pos;
                        valid_pixels = valid_pixels + 1;
                    }
                }
            }
            center = center / valid_pixels;

            for (int j = 0; j != area_map.RowCount; j++)
            {
                for (int i = 0; i != area_map.ColumnCount; i++)
                {
                    if (area_map[j, i] != 0)
                    {
                        Vector2D temp_d = (map2world.Transform(new Vector2D(i, j))) / 100.0 - center;

                        // i_xx sums squared y offsets and i_yy sums squared x offsets, so each is
                        // the second moment about the axis it names; i_xy is the product moment.
                        i_xx = i_xx + (temp_d.Y * temp_d.Y);
                        i_yy = i_yy + (temp_d.X * temp_d.X);
                        i_xy = i_xy + (temp_d.X * temp_d.Y);
                    }
                }
            }

            i_xx = i_xx * multiplier;
            i_yy = i_yy * multiplier;
            i_xy = i_xy * multiplier;
        }

        public static double MaxDirectedStress (double moment, double wind_dir, double good_area, IList<Vector2D> map_points, 
                                                IMatrix map2world, double i_xx, double i_yy, double i_xy, Vector2D i_center, 
                                                double tilt_direction, double tilt_angle, double cth_above_layer, double g_force)
        {
            // This tilt term is the sideways share of g_force times half of cth_above_layer, and
            // it is added to the moment in tilt_direction.
            double force_angle = (g_force * System.Math.Sin(tilt_angle) * cth_above_layer) / 2.0;
            double direct_force = (g_force * System.Math.Cos(tilt_angle)) / good_area;

            double force_x = moment * System.Math.Cos(wind_dir) + force_angle * System.Math.Cos(tilt_direction);
            double force_y = moment * System.Math.Sin(wind_dir) + force_angle * System.Math.Sin(tilt_direction);

            // This is the determinant of the inertia matrix. The two lines below apply its
            // inverse, so stress varies linearly with position as in bending of an unsymmetric
            // section.
            double temp = i_xx * i_yy - i_xy * i_xy;
            double moment_x = -1.0 * (force_y * i_xx + force_x * i_xy) / temp;
            double moment_y = (force_x * i_yy + force_y * i_xy) / temp;

            double max_stress = 0;
            foreach (Vector2D temp_p in map_points)
            {
                // Frontier points are in map cells, so they go through the same transform, /100
                // scaling and centring as in Inertia. Only these points are checked, and an empty
                // list returns 0.
                Vector2D point_mm = (map2world.Transform(temp_p)) / 100.0 - i_center;
                double moment_stress = System.Math.Abs(moment_x * (point_mm.X) + moment_y * point_mm.Y);

                if (max_stress < (direct_force + moment_stress))
                {
                    max_stress = (direct_force + moment_stress);
                }
            }

            return max_stress;
        }
    }
}
