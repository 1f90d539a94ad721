/*
 * Draws a height-map matrix as an OpenGL surface of points, lines or filled polygons, one grid
 * cell at a time. Render calls DrawMap, which draws nothing until both Map and ValueStandardizer
 * are set, chooses the polygon mode, and emits a quad or a triangle for each cell. Vertex colours
 * each corner by passing its value through ValueStandardizer and then ColorScheme. It places the
 * corner at its column and row, with the value itself as height unless FlatMode is on.
 */
namespace Zennorio.View
{
    using System.Diagnostics.CodeAnalysis;

    using Zennorio.Model.Math;
    using Zennorio.View.PlatformBinding;
    using Tao.OpenGl;

    internal class MapRenderer : IRenderer
    {
        /// <summary>
        /// Defaults are a filled surface, heights used for z, full opacity, and a fixed alpha of 1
        /// ready for when Transparency is switched to Fixed.
        /// </summary>
        public MapRenderer()
        {
            Surface = SurfaceType.Filled;
            FlatMode = false;
            Transparency = Transparency.Opacque;
            FixedTransparency = 1;
        }

        public IMatrix Map { get; set; }

        public IValueStandardizer ValueStandardizer { get; set; }

        public SurfaceType Surface { get; set; }

        public ColorScheme ColorScheme { get; set; }

        public bool FlatMode { get; set; }

        public Transparency Transparency { get; set; }

        /// <summary>
        /// Alpha is passed to each vertex colour only while Transparency is Fixed.
        /// </summary>
        public float FixedTransparency { get; set; }

        public void Render()
        {
            DrawMap();
        }

        #region Drawing utilities

        private void DrawMap()
        {
            if (Map == null || ValueStandardizer == null)
            {
                return;
            }

            // Blending is switched on before any vertex is sent, since vertex colours may carry
            // alpha below 1 under the Fixed or ColorSchemaDefined modes.
            RenderQuality.ActualBlending = true;

            // The polygon mode, point size and line width set here are OpenGL state, so they stay
            // in effect after this method returns.
            switch (Surface)
            {
                case SurfaceType.Points:
                    Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_POINT);
                    Gl.glPointSize(2);
                    break;

                case SurfaceType.WireFrame:
                    Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_LINE);
                    Gl.glLineWidth(1);
                    break;

                case SurfaceType.Filled:
                    Gl.glPolygonMode(Gl.GL_FRONT_AND_BACK, Gl.GL_FILL);
                    break;
            }

            // Iterates cells; a map with fewer than 2 rows or columns has none. Note Map is
            // indexed [column, row] here.
            for (int i = 0; i < Map.RowCount - 1; ++i)
            {
                for (int j = 0; j < Map.ColumnCount - 1; ++j)
                {
                    // Corners are ordered (j,i), (j,i+1), (j+1,i), (j+1,i+1). A value of exactly
                    // zero counts as an empty corner, so any cell with a zero corner is drawn as a
                    // triangle or not at all.
                    var isFilled = new[]
                                       {
                                           Map[j, i] != 0.0,
                                           Map[j, i + 1] != 0.0,
                                           Map[j + 1, i] != 0.0,
                                           Map[j + 1, i + 1] != 0.0
                                       };

                    var filledCount = 0;

                    foreach (var flag in isFilled)
                    {
                        if (flag)
                        {
                            ++filledCount;
                        }
                    }

                    // Four non-empty corners give a quad traced around the cell's edge, and three
                    // give a triangle over just those corners. Two or fewer draw nothing, which
                    // leaves a hole in the surface.
                    if (filledCount == 4)
                    {
                        Gl.glBegin(Gl.GL_QUADS);
                        Vertex(j, i);
                        Vertex(j, i + 1);
                        Vertex(j + 1, i + 1);
                        Vertex(j + 1, i);
                        Gl.glEnd();
                    }
                    else if (filledCount == 3)
                    {
                        // Each branch leaves out the single empty corner. For example, if (j,i) is
                        // zero the triangle spans (j,i+1), (j+1,i) and (j+1,i+1).
                        if (!isFilled[0])
                        {
                            Gl.glBegin(Gl.GL_TRIANGLES);
                            Vertex(j, i + 1);
                            Vertex(j + 1, i);
                            Vertex(j + 1, i + 1);
                            Gl.glEnd();
                        }
                        else if (!isFilled[1])
                        {
                            Gl.glBegin(Gl.GL_TRIANGLES);
                            Vertex(j, i);
                            Vertex(j + 1, i);
                            Vertex(j + 1, i + 1);
                            Gl.glEnd();
                        }
                        else if (!isFilled[2])
                        {
                            Gl.glBegin(Gl.GL_TRIANGLES);
                            Vertex(j, i);
                            Vertex(j, i + 1);
                            Vertex(j + 1, i + 1);
                            Gl.glEnd();
                        }
                        else
                        {
                            Gl.glBegin(Gl.GL_TRIANGLES);
                            Vertex(j, i);
                            Vertex(j, i + 1);
                            Vertex(j + 1, i);
                            Gl.glEnd();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// x is the column and y the row, matching Map[column, row]. The raw value drives both
        /// colour and height: a value of 3.5 gives z = 3.5, unless FlatMode puts every vertex at z
        /// = 0.
        /// </summary>
        private void Vertex(int x, int y)
        {
            var color = ColorScheme.Evaluate(ValueStandardizer.Standardize(Map[x, y]));

            // Opacque forces alpha 1, Fixed uses FixedTransparency, and ColorSchemaDefined leaves
            // alpha to the colour itself.
            switch (Transparency)
            {
                case Transparency.Opacque:
                    color.Use(1.0f);
                    break;

                case Transparency.Fixed:
                    color.Use(FixedTransparency);
                    break;

                case Transparency.ColorSchemaDefined:
                    color.Use();
                    break;
            }

            Gl.glVertex3d(x, y, (FlatMode ? 0.0 : Map[x, y]));
        }
        #endregion
    }

}
