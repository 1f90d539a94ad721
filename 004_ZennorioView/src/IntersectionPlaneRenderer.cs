/*
 * Draws a colored band as one triangle strip between a lower edge and an upper edge, each edge
 * split evenly into as many vertices as its color list has entries. Vertices alternate lower then
 * upper, and each takes its color through UseColor, which picks the alpha from the Transparency
 * setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zennorio.ArborSonic3D.Utils.Validation;
using Tao.OpenGl;
using Zennorio.Model.Math;

namespace Zennorio.View
{
    public class IntersectionPlaneRenderer : IRenderer
    {
        public Vector3D UpperLeft { get; set; }
        public Vector3D UpperRight { get; set; }
        public Vector3D LowerLeft { get; set; }
        public Vector3D LowerRight { get; set; }
        public IList<Color> UpperPoints { get; set; }
        public IList<Color> LowerPoints { get; set; }
        public Transparency Transparency { get; set; }
        public float FixedTrancparency { get; set; }

        

        #region IRenderer implementation
        public void Render()
        {
            // Both lists are checked before glBegin, so a failed check never leaves a primitive
            // open.
            Ensure.IsNotNullOrEmpty(UpperPoints, nameof(UpperPoints));
            Ensure.IsNotNullOrEmpty(LowerPoints, nameof(LowerPoints));

            Vector3D upperLHS = this.UpperLeft;
            Vector3D lowerLHS = this.LowerLeft;
            Vector3D upperAdd = (this.UpperRight - this.UpperLeft) / (this.UpperPoints.Count - 1);
            Vector3D lowerAdd = (this.LowerRight - this.LowerLeft) / (this.LowerPoints.Count - 1);
 
            Gl.glBegin(Gl.GL_TRIANGLE_STRIP);
            {
                int schedulerMin = Math.Max(UpperPoints.Count, LowerPoints.Count);
                int lowerColorLastCoordinateIndex = 0;
                int upperColorLastCoordinateIndex = 0;

                // Runs for the longer list; the shorter edge stops at its last vertex and repeats
                // it. Example: 5 lower and 3 upper colors give upper indices 0, 1, 2, 2, 2 against
                // lower 0 to 4, so the last triangles fan out from the upper right corner.
                for (int curr_point_index = 0; curr_point_index != schedulerMin; curr_point_index++)
                {
                    UseColor(LowerPoints[lowerColorLastCoordinateIndex]);
                    Draw.Vertex(lowerLHS);

                    UseColor(UpperPoints[upperColorLastCoordinateIndex]);
                    Draw.Vertex(upperLHS);

                    if (curr_point_index < LowerPoints.Count - 1)
                    {
                        lowerLHS += lowerAdd;
                        lowerColorLastCoordinateIndex++;
                    }

                    if (curr_point_index < UpperPoints.Count - 1)
                    {
                        upperLHS += upperAdd;
                        upperColorLastCoordinateIndex++;
                    }
                } // endfor

            } Gl.glEnd();
        }
        #endregion



        /// <summary>
        /// Opacque forces alpha 1, Fixed uses FixedTrancparency and ColorSchemaDefined calls Use
        /// with no alpha argument; any other value sets no color, so the previous GL color stays in
        /// effect.
        /// </summary>
        private void UseColor(Color clr)
        {
            switch (Transparency)
            {
                case Transparency.Opacque:
                    clr.Use(1.0f);
                    break;

                case Transparency.Fixed:
                    clr.Use(FixedTrancparency);
                    break;

                case Transparency.ColorSchemaDefined:
                    clr.Use();
                    break;
            }
        }
    }
}
