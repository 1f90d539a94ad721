using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using Zennorio.Model.Math;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.Model
{
    //Az algoritmus módosított változata
    public class InverseRadon
    {
        public Vector2D[] coords;
        
        //Az a hely amit a rekonstruálni kívánt minta képének is éreztünk, a kiértékelés egy
        //nagyobb területen lett elvégezve (map_r_ext), így az utólagos rekonstrukciónál pedig
        //felskálázzuk (map_r).
        private double map_r_orig; //sensors with respect to the center
        private double map_r_ext; //enlarged sensor radius
        private IMatrix  reg_times; //regularized traveltimes between sensors in ms
        
        private GeneralMatrix map; //world shown on the map
        private GeneralMatrix map2plane; //homogen coordinates in a 3-D plane

        //Segéd változók
        public double[] phi;
        private double[] cosphi;
        private double[] sinphi;
        public GeneralMatrix p; //rays
        public GeneralMatrix f; //image of the linear transformation, traveltime
                                //according to the ray with radial coordinates phi and p
        public GeneralMatrix Q; //filtered traveltime

        double epsilon;

        /// <summary>
        /// Inicializálja az algoritmust, a szögek és a párhuzamos sugarak számát
        /// a kép felbontásából számolja.
        /// </summary>
        /// <param name="plane_coords">Az érzékelők képernyőkoordinátái mm-ben</param>
        public InverseRadon(IList<Vector2D> plane_coords, int map_resolution) :
            this(plane_coords, map_resolution, (int)System.Math.Round(2 * System.Math.PI * map_resolution), map_resolution * 2)
        { }

        double alpha = 1;

        /// <param name="plane_coords">1, Array containing the screen coordinates of the sensors in mm. Size: p</param>
        /// <param name="map_resolution">2, Size of the bitmap to build (bitmap is always square). Typical value: 256</param>
        /// <param name="direction_count">3, Number of degreea need to build the bitmap. Typical value: 36</param>
        /// <param name="ray_count">4, Number of parallel rays to help bulid the bitmap. Typical: 10</param>
        public InverseRadon(IList<Vector2D> plane_coords, int map_resolution, int direction_count, int ray_count)
        {
            Ensure.IsNotNull(plane_coords, "plane_coords");
            // The failure labels are only texts; the range checked is 3..1024.
            Ensure.IsInRange(plane_coords.Count, "plane_coords.Count", 3, "3", 1024, "1204");
            Ensure.IsInRange(map_resolution, "map_resolution", 2, "2", 8192, "8*1024");
            Ensure.IsGreaterThanOrEqualTo(direction_count, "direction_count", 36, "36");
            Ensure.IsGreaterThanOrEqualTo(ray_count, "ray_count", 10, "10");
            // An even sensor count adds one ray, so the ray offsets then hold an odd count with
            // the middle ray through the centroid.
            if (plane_coords.Count % 2 == 0) ray_count++;


            //inicializálja a mátrixokat, a képnek megfelelő nagyobb zéró mátrixokat csinál
            map2plane = new GeneralMatrix(3, 3);
            map = new GeneralMatrix(map_resolution, map_resolution);

            double avg_x = 0.0, avg_y = 0.0;
            
            //sumázza az érzékelők koordinátáit ahoz hogy megtalálja a súlypontot
            for (int i = 0; i < plane_coords.Count; ++i)
            {
                avg_x += plane_coords[i].X;
                avg_y += plane_coords[i].Y;
            }

            // Sensors are recentred on their centroid so the rays, the map grid and the polygon
            // test share one origin.
            Vector2D avg = new Vector2D(avg_x / plane_coords.Count, avg_y / plane_coords.Count);

            //Maga eltolása a súlypont olyan koordinátarendszerbe helyezi, hogy az origohoz képest definiáljuk a súlyvonalat
            map_r_orig = 0.0;
            coords = new Vector2D[plane_coords.Count];
            for (int i = 0; i < plane_coords.Count; ++i)
            {
                coords[i] = plane_coords[i] - avg;
                if (coords[i].Length > map_r_orig)
                    map_r_orig = coords[i].Length;
            }
            // Rays cover 1.5 times the sensor radius so every chord of the polygon lies inside the
            // sampled band.
            map_r_ext = 1.5 * map_r_orig;
            // epsilon is set to a thousandth of the radius but is not read in this class.
            epsilon = map_r_orig * 0.001;

            //Az újonnan inicializált vektorokban tároljuk a sugár
            //felbontásához/léptetéséhez szükséges szögeket
            phi = new double[direction_count];
            cosphi = new double[direction_count];
            sinphi = new double[direction_count];
            for (int i = 0; i < direction_count; ++i)
            {
                // The 0.3 offset keeps every angle off exact multiples of pi/direction_count, so 0
                // and pi/2 never occur; with 36 directions the first angle is 0.3*pi/36.
                var val = (((double)i)+0.3) * System.Math.PI / direction_count;
                phi[i] = val ;
                cosphi[i] = System.Math.Cos(val);
                sinphi[i] = System.Math.Sin(val); 
            }

            f = new GeneralMatrix(direction_count, ray_count);
            Q = new GeneralMatrix(direction_count, ray_count);
            p = new GeneralMatrix(direction_count, ray_count);
            //traveltime between the ray with the left base point of the ray 

            for (int i = 0; i < direction_count; ++i)
            {
                for (int j = 0; j < ray_count; ++j)
                {
                    // Offsets run evenly from -map_r_ext to +map_r_ext; with 11 rays and map_r_ext
                    // 150 the step is 30.
                    p[i, j] = ((double)(j * 2) * map_r_ext / (ray_count-1)) - map_r_ext;
                }
            }
        }

        public int DirectionCount
        {
            get { return phi.Length; }
        }

        public int RayCount
        {
            get { return p.ColumnCount; }
        }
        
        public int SensorCount
        {
            // Throws until RegularizedTimes has been set.
            get { return reg_times.RowCount; }
        }

        public int MapResolution
        {
            get { return map.RowCount; }
        }


        public double Alpha
        {
            get { return alpha; }
            set { this.alpha = value; }
        }
        /// <summary>
        /// Getter for the velocity map. It can be null if the reconstruction has not been performed yet.
        /// </summary>
        public IMatrix VelocityMap { get; private set; }

        /// <summary>
        /// Getter for the homography that can be used to transform aftter the reconstuction. Can be null.
        /// </summary>
        public IMatrix Map2PlaneHomography { get; private set; }

        /// <summary>
        /// Getter or Setter for the travel times. If this is null, then the algorithm cannot do run.
        /// Just instantiate the class, but do not call run.
        /// </summary>
        public IMatrix RegularizedTimes
        {
            get {return reg_times;}
            set
            {
                // The times matrix must be square with one row per sensor; setting it clears
                // earlier results so stale maps are never shown.
                Ensure.IsNotNull(value, "value");
                Ensure.AreEqual(value.RowCount, "value.RowCount", this.coords.Length, "this.coords.Length");
                Ensure.AreEqual(value.ColumnCount, "value.ColumnCount", this.coords.Length, "this.coords.Length");
                
                reg_times = value;
                //és reinicializálja a koordinátamátrixokat
                VelocityMap = null;
                Map2PlaneHomography = null;
            }
        }
        #region Private Methods


        //Itt futtatjuk le az algoritmust

        public void Run(IMatrix regularized_times)
        {
            this.RegularizedTimes = regularized_times;

            RadonTransform();
            Filtering();


            BackProject(1.05);
            Blur(1);
            Rescale();
            InvertMap();

            //maga a rekonstrukcióban szereplő utolsó lépést űrjük be ide, a t2v -> v2t átalakítást
        }
        
        
        /// Part1. Radon transformations of measured times on the the screen 
        public void RadonTransform()
        {
            int m = DirectionCount;
            int col = RayCount;
            // A new sampler is built on every call so it reads the current reg_times and alpha.
            IRadonTransformator transformator = new LinSRadonTransformator(coords, reg_times, alpha);

            for (int i = 0; i < m; ++i)
                for (int j = 0; j < col; ++j)
                    f[i, j] = transformator.GetTravelTime(p[i, j], phi[i]);
        }

        // Part2. Filtering of the traveltimes f
        public void Filtering()
        {
            //Itt hozzuk létre a rekonstrukciós szűrőt, aminek minden új iterációban végigmegyünk magán.
            //Ez a rekonstrukciós szűrő segít nekünk abban, hogy amikor egy új képpontot számítunk, akkor
            //megfelelő sugárral szorozzuk be mind az összes képpont értékét.
            int radonfilter_s = RayCount - 1; //radonfilter_s stucture constitucted by 
                                             //traveltimes between ray_count-1 measuring
                                             //sensor on the sketch-board
            double gamma = radonfilter_s / map_r_ext / 2;

            // The filter taps cover offsets -s..s, indexed k+s, so a convolution over s+1 rays
            // never leaves the array.
            double[] h = new double[2 * radonfilter_s + 1];
            for (int k = -radonfilter_s; k <= radonfilter_s; ++k)
            {
                h[k + radonfilter_s] = 0;
                for (int i = -radonfilter_s / 2; i <= radonfilter_s / 2; i++)
                    h[k + radonfilter_s] += (System.Math.Abs(i * 2 * gamma / radonfilter_s) * System.Math.Cos(2 * System.Math.PI * i * k / radonfilter_s));
                h[k + radonfilter_s] *= 2.0 * gamma / radonfilter_s;
            }


            for (int i = 0, t = DirectionCount; i < t; ++i)
            {
                for (int j = -radonfilter_s / 2; j <= radonfilter_s / 2; ++j)
                {
                    Q[i, j+ radonfilter_s / 2] = 0;
                    int k;
                    // Because k ranges over j±s/2, the f index j-k+s/2 stays within 0..s.
                    for (k = j - radonfilter_s / 2; k <= j + radonfilter_s / 2; ++k)
                    {
                        Q[i, j+ radonfilter_s / 2] += f[i, j - k + radonfilter_s / 2] * h[k + radonfilter_s];
                    }
                    Q[i, j+ radonfilter_s / 2] /= gamma;
                }
            }
        }


        // Part3. Backprojection
        public void BackProject(double scale)
        {
            int u = RayCount;
            int m = DirectionCount;
            
            for (int i = 0; i < map.RowCount; i++)
                for (int j = 0; j < map.ColumnCount; j++)
                {
                    //x, y --> cm-es koordináták 0------2*r_orig  ----  x/y
                    double x = (((double)i) *2* map_r_orig / (map.RowCount-1) - map_r_orig );
                    double y = (((double)j) *2* map_r_orig / (map.RowCount-1)- map_r_orig);
                    
                    //ez ellenőrzi hogy a kapott koordináta rajta van a mérő négyszögön vagy sem.
                    if (Intersection.IsPointInPolygon(coords, new Vector2D(scale * x, scale * y)))
                    {
                        double sum = 0.0; 
                        
                        var QQarray = Q.Array;
                        for (int k = 0; k < m; k++)
                        {
                            // The first and last ray offsets give the range that Nearest1DSmooth
                            // resamples, so that function assumes an even spacing.
                            var p = this.p[k, 0];
                            var pu = this.p[k, u-1];
                            var qq = QQarray[k];
                            
                            
                            var backp_p = Nearest1DSmooth(p, pu, qq, u,
                                (x * cosphi[k] + y * sinphi[k]));
                            
                            sum +=  backp_p;
                          
                        }
                        // pi/m is the angular step of the backprojection integral; the factor 10
                        // is offset by the 1000*10 in InvertMap.
                        sum *= System.Math.PI / m;
                        map[i, j] = sum*10;
                    }
                }

            // Homography from pixel index to plane coordinates: the offset is pixel 0 at -scale*r,
            // and the gain is the spacing per pixel, that is the value at index 2 minus the value
            // at index 0.
            var map2planescale = scale *( (double)0 * map_r_orig / (map.RowCount-1) - map_r_orig);
            var map2planescale2 = scale *((double)2 * map_r_orig / (map.RowCount - 1) - map_r_orig);
            map2plane[0, 0] = map2planescale2 - map2planescale;
            map2plane[0, 1] = 0;
            map2plane[0, 2] = map2planescale;

            map2plane[1, 0] = 0;
            map2plane[1, 1] = map2planescale2 - map2planescale;
            map2plane[1, 2] = map2planescale;

            map2plane[2, 0] = 0;
            map2plane[2, 1] = 0;
            map2plane[2, 2] = 1;
        }
        
        public static double Nearest1DSmooth(double xmin, double xmax, double[] y,int n, double x0)
        {
            // Values outside the range clamp to the end samples, and the index is truncated, not
            // rounded.
            if (x0 <= xmin) return y[0];
            if (x0 >= xmax) return y[n - 1];
            int preindex = (int)((x0 - xmin) * (n - 1) / (xmax - xmin));
            return y[preindex];
        }


        /// <summary>
        /// Az érzékelők közötti húrok mentén összegzett térképértékeket illeszti a mért
        /// időkhöz, és ezzel a szorzóval skálázza a térképet.
        /// </summary>
        public void Rescale()
        {
            int npoints = coords.Length;
            double x1, y1, u, sum, scale, t;
            // The map is sampled along every chord between sensors; adjacent pairs (j=k+1) and the
            // wrap pair (0, n-1) are skipped because those chords lie on the polygon edge.
            double halfstep = 5.0 / (map.RowCount)+1;
            int n = map.RowCount;
            GeneralMatrix d = new GeneralMatrix(npoints, npoints);

            for (int k = 0; k < npoints; ++k)
                for (int j = k+2; j < npoints; ++j)
               {

                    if (k == 0 && j == npoints - 1)
                    { }
                    else
                    {
                        d[k, j] = 0;

                        for (int i = 0; i < n; ++i)
                        {
                            u = ((double)i + 0.5) / n;
                            x1 = coords[k].X / halfstep + u * (coords[j].X - coords[k].X) / halfstep;
                            x1 = (this.map.RowCount * (x1 + map_r_orig) / map_r_orig / 2.0);
                            y1 = coords[k].Y / halfstep + u * (coords[j].Y - coords[k].Y) / halfstep;
                            y1 = (this.map.RowCount * (y1 + map_r_orig) / map_r_orig / 2.0);

                            int px0, py0;
                            px0 = (int)x1;
                            py0 = (int)y1;
                            // The pixel index is truncated, so a chord point that maps beyond the
                            // grid would index out of range.
                            d[k,j] += this.map[px0, py0];
                        }
                        d[k, j] *=((coords[k]- coords[j]).Length)/ (double)n;
                    }
                }
            
            //Hozzáilleszti a mért időket a számítottakhoz
            sum = 0;
            t = 0;
            for (int k = 0; k < npoints; ++k)
            {
                for (int j = k + 2; j < npoints; ++j)
                {
                    if (k == 0 && j == npoints - 1) { }
                    else
                    {
                        sum += d[k, j] * this.reg_times[k, j];
                        t += d[k,j] * d[k,j] ;
                    }
                }
            }
            // This is the least-squares gain: the one scale that minimises the sum of (scale*d -
            // t)^2 over the chords used.
            if (t == 0) return;
            scale = sum / (t);
            for (int i = 0; i < this.map.RowCount; i++)
                for (int j = 0; j < this.map.ColumnCount; j++) this.map[i, j] *= scale;
        }


        /// <summary>
        /// Minden nemnulla képpontot a környezetében lévő nemnulla
        /// képpontok átlagával helyettesít.
        /// </summary>
        /// <param name="kern">Hányas szomszédokat átlagoljuk.</param>
        public void Blur(int kern)
        {
            {
                // The average is taken in place, so pixels already replaced feed their neighbours
                // in the same pass; zero pixels count as outside and are never averaged.
                for (int i = 0; i < map.RowCount; ++i)
                    for (int j = 0; j < map.ColumnCount; ++j)
                        if (map[i, j] != 0)
                        {
                            //ahány nemnulla értéket hozzáad az összes szomszédból daraboz
                            // a vége egy átlaggal tér vissza
                            double avg = 0.0;
                            int n = 0;
                            for (int k = -kern; k <= kern; ++k)
                                if (i + k >= 0 && i + k < map.RowCount)
                                    for (int l = -kern; l <= kern; ++l)
                                        if (j + l >= 0 && j + l < map.RowCount)
                                            if (map[i + k, j + l] != 0.0)
                                            {
                                                ++n;
                                                avg += map[i + k, j + l];
                                            }
                            map[i, j] = n == 0 ? 0.0 : avg / n;
                        }
            }
        }


        /// <summary>
        /// Converts the map into velocities and optionally limits them to max_velocity.
        /// </summary>
        public void InvertMap(double max_velocity = 0)
        {
            Ensure.IsNotNull(map, "this.map");
            for (int i = 0; i < this.MapResolution; ++i)
                for (int j = 0; j < this.MapResolution; ++j)
                    map[i, j] = map[i, j] > 0 ? (1 / map[i, j]) * (1000* 10) : 0;
            if (max_velocity > 0)
            {
                for (int i = 0; i < this.MapResolution; ++i)
                    for (int j = 0; j < this.MapResolution; ++j)
                        if (map[i, j] > max_velocity)
                            map[i, j] = max_velocity;
            }
            this.Map2PlaneHomography = this.map2plane;
            this.VelocityMap = map;
            
        }

        #endregion Private Methods
    }
}
