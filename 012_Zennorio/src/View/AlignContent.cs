/*
 * Computes where content of a given size starts inside an area for one of the nine
 * ContentAlignment values, and returns that start as a Vector2D. X and Y are chosen independently:
 * left and bottom give 0, centre gives half the spare room, and right and top give all of it, so Y
 * is measured up from the bottom edge.
 */
using Zennorio.Model.Math;

namespace Zennorio.View
{
    /// <summary>
    /// Helper class to determine the align border based on the content
    /// </summary>
    sealed class AlignContent
    {
        public static Vector2D Offset(System.Drawing.ContentAlignment alignment, Vector2D area, Vector2D content_size)
        {
            // Left alignments match neither branch below and keep this 0.
            double x_offset = 0;

            
            if(alignment == System.Drawing.ContentAlignment.BottomCenter ||
                alignment == System.Drawing.ContentAlignment.MiddleCenter ||
                alignment == System.Drawing.ContentAlignment.TopCenter)
            {
                // With area 100 and content 40 this gives 30; content wider than the area makes it
                // negative, e.g. 40 and 100 give -30.
                x_offset = (area.X-content_size.X) / 2.0;
            }
            else if(alignment == System.Drawing.ContentAlignment.BottomRight||
                    alignment == System.Drawing.ContentAlignment.MiddleRight ||
                    alignment == System.Drawing.ContentAlignment.TopRight)
            {
                // With area 100 and content 40, this gives 100 - 40 = 60.
                x_offset = area.X - content_size.X;
            }

            double y_offset = 0;
            // Bottom alignments match neither branch and keep the 0 above.
            if(alignment == System.Drawing.ContentAlignment.MiddleLeft ||
                    alignment == System.Drawing.ContentAlignment.MiddleCenter ||
                    alignment == System.Drawing.ContentAlignment.MiddleRight)
            {
                y_offset = (area.Y - content_size.Y) / 2.0;
            }
            else if(alignment == System.Drawing.ContentAlignment.TopLeft ||
                    alignment == System.Drawing.ContentAlignment.TopCenter ||
                    alignment == System.Drawing.ContentAlignment.TopRight)
            {
                // The vertical result mirrors the right-aligned horizontal case: 100 and 40 give
                // 60.
                y_offset = area.Y - content_size.Y;
            }


            return new Vector2D (x_offset, y_offset);
        }
        
    }
}
