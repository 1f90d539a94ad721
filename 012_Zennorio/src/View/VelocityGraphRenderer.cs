/*
 * Draws a complete graph between plane positions as one coloured band per pair, each coloured by
 * the matrix value for that pair. Edges are numbered from 1 in row order over pairs i < j.
 * GetEdgeId and GetEdgeSensors convert between a pair and that number. Render loads the same
 * number as each band's OpenGL selection name, so picked names map back to sensor pairs.
 * OnCustomTextScaleFactorChanged sets the band widths, which stay zero until it is called.
 * SelectedEdges, GlowSelectedEdges and FadeNonselectedEdges decide how each band is highlighted.
 */
namespace Zennorio.View
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using Zennorio.Model.Math;
    using static Zennorio.Model.OuterExtSensorPositions;

    using Tao.OpenGl;

    internal class VelocityGraphRenderer : IRenderer
    {
        public VelocityGraphRenderer()
        {
            SelectedEdges = new List<int>();
        }

        public IList<LayoutValue<Vector2D>> PlaneCoordinates { get; set; }

        public IMatrix Graph { get; set; }

        public ColorScheme ColorScheme { get; set; }

        public IValueStandardizer VelocityStandardizer { get; set; }

        public float UnscaledEdgeWidth { get; set; }

        private float ScaledEdgeWidth { get; set; }

        /// <summary>
        /// Counts every pair that precedes (from, to) in the i &lt; j row order, plus the pair
        /// itself; the sensors may be given in either order. With three positions, (0,1) gives 1,
        /// (0,2) gives 2, and (2,1) is swapped to (1,2) and gives 3.
        /// </summary>
        public int GetEdgeId(int from_sensor, int to_sensor)
        {
            if (from_sensor > to_sensor)
            {
                int tmp = from_sensor;
                from_sensor = to_sensor;
                to_sensor = tmp;
            }

            int EID = 0;

            for (int i = 0; i <= from_sensor; ++i)
            {
                int last = (i == from_sensor) ? to_sensor : PlaneCoordinates.Count - 1;

                for (int j = i + 1; j <= last; ++j)
                {
                    ++EID;
                }
            }

            return EID;
        }

        /// <summary>
        /// Walks the same pair order as Render until the counter reaches edge_id. An id below 1 or
        /// above the pair count returns false, with both sensors set to -1.
        /// </summary>
        public bool GetEdgeSensors(int edge_id, out int sensor_from, out int sensor_to)
        {
            int EID = 1;

            for (int i = 0; i != PlaneCoordinates.Count; ++i)
            {
                for (int j = (i + 1); j != PlaneCoordinates.Count; ++j)
                {
                    if (edge_id == EID)
                    {
                        sensor_from = i;
                        sensor_to = j;

                        return true;
                    }
                    ++EID;
                }
            }

            sensor_from = -1;
            sensor_to = -1;

            return false;
        }

        public IList<int> SelectedEdges { get; private set; }

        public bool GlowSelectedEdges { get; set; }

        public LineStyle SelectedEdgeGlowStyle { get; set; }

        private float ScaledSelectedEdgeGlowStyleWidth { get; set; }

        public bool FadeNonselectedEdges { get; set; }

        public void OnCustomTextScaleFactorChanged(Stage currStage, double maxRadius)
        {
            // Widths grow with the text scale factor only to the power 0.06, and linearly with
            // maxRadius. For example, UnscaledEdgeWidth 2, factor 1 and maxRadius 10 give 2 × 1 ×
            // 0.05 × 10 = 1. A null glow style gives a glow width of 0.
            ScaledEdgeWidth = (float)(UnscaledEdgeWidth * Math.Pow(currStage.CurrentCustomTextScaleFactor, 0.06) * 0.05 * maxRadius);
            ScaledSelectedEdgeGlowStyleWidth = (float)((SelectedEdgeGlowStyle?.Width ?? 0) * Math.Pow(currStage.CurrentCustomTextScaleFactor, 0.06) * 0.05 * maxRadius);
        }

        public void Render()
        {
            // Back up original depth test
            bool origDepthTst = RenderQuality.ActualDepthTest;

            // Depth testing is turned off so bands are layered purely in drawing order; the
            // previous setting is restored at the end.
            RenderQuality.ActualDepthTest = false;

            // Pushes a slot onto the name stack, which glLoadName then overwrites for each edge;
            // the slot is popped after the loop.
            Gl.glPushName(0);
            int EID = 1;
            Vector2D v1, v2;

            for (int i = 0; i != PlaneCoordinates.Count; ++i)
            {
                v1 = PlaneCoordinates[i].Value;

                for (int j = (i + 1); j != PlaneCoordinates.Count; ++j)
                {
                    Gl.glLoadName(EID);

                    v2 = PlaneCoordinates[j].Value;

                    // Only Graph[i, j] with i < j is ever read.
                    var color = ColorScheme.Evaluate(VelocityStandardizer.Standardize(Graph[i, j]));

                    if (SelectedEdges.Contains(EID))
                    {
                        // The wider glow band is drawn first, and the edge band is drawn on top of
                        // it.
                        if (GlowSelectedEdges)
                        {
                            SelectedEdgeGlowStyle.UseColor();
                            DrawQuad(v1, v2, ScaledSelectedEdgeGlowStyleWidth);
                        }

                        color.Use();
                        DrawQuad(v1, v2, ScaledEdgeWidth);
                    }
                    else
                    {
                        // Fading applies only while at least one edge is selected, and draws the
                        // other edges at alpha 0.35.
                        if (FadeNonselectedEdges && SelectedEdges.Count != 0)
                        {
                            color.Use(0.35f);
                        }
                        else
                        {
                            color.Use();
                        }

                        DrawQuad(v1, v2, ScaledEdgeWidth);
                    }

                    ++EID;
                }
            }

            Gl.glPopName();

            RenderQuality.ActualDepthTest = origDepthTst;
        }

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        internal static void DrawQuad(Vector2D v1, Vector2D v2, float lineWidth)
        {
            Vector2D RotCCW(Vector2D v)
            {
                return new Vector2D(-(v.Y), (v.X));
            }

            Vector2D RotCW(Vector2D v)
            {
                return new Vector2D((v.Y), -(v.X));
            }

            // d is the unit direction from v1 to v2, and rotating it by ±90° gives the two sides
            // of the band. For example, v1 (0,0), v2 (2,0) and width 1 give d = (1,0) and corners
            // s1 (0,0.5), s2 (0,-0.5), s3 (2,0.5), s4 (2,-0.5).
            var d = (v2 - v1) / (v2 - v1).Length;

            var normCCW = RotCCW(d);
            var normCW = RotCW(d);

            var halfWidth = lineWidth / 2d;
            var s1 = v1 + normCCW * halfWidth;
            var s2 = v1 + normCW * halfWidth;
            var s3 = v2 + normCCW * halfWidth;
            var s4 = v2 + normCW * halfWidth;

            // Corners are sent as s1, s2, s4, s3 so the quad is traced around its edge instead of
            // crossing itself.
            Gl.glBegin(Gl.GL_QUADS);
            Gl.glVertex2d(s1.X, s1.Y);
            Gl.glVertex2d(s2.X, s2.Y);
            Gl.glVertex2d(s4.X, s4.Y);
            Gl.glVertex2d(s3.X, s3.Y);
            Gl.glEnd();

            // The same four sides are then outlined with 1-pixel lines, and glLineWidth is left at
            // 1 afterwards.
            Gl.glLineWidth(1f);
            Gl.glBegin(Gl.GL_LINES);
            Gl.glVertex2d(s1.X, s1.Y);
            Gl.glVertex2d(s2.X, s2.Y);
            Gl.glVertex2d(s2.X, s2.Y);
            Gl.glVertex2d(s4.X, s4.Y);
            Gl.glVertex2d(s4.X, s4.Y);
            Gl.glVertex2d(s3.X, s3.Y);
            Gl.glVertex2d(s3.X, s3.Y);
            Gl.glVertex2d(s1.X, s1.Y);
            Gl.glEnd();
        }
    }
}
