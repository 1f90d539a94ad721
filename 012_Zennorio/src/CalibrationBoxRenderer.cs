/*
 * Draws a CalibrationBox with OpenGL immediate-mode calls through Tao, in the current modelview
 * frame where the box spans 0..BoxSize on each axis. Render first gets the paddings, then draws
 * each visible plane shifted outward by its padding, recording in show_label which box edges touch
 * a visible plane. The grid on each plane comes from DrawLines, which asks LinePositioner for the
 * positions of each line style. DrawLabels reuses LinePositioner and is called once per axis
 * inside a rotated frame, so one routine serves X, Y and Z. The CalibrationBox property must be
 * set before Render.
 */
using Tao.OpenGl;

namespace Zennorio
{
    namespace View
    {
        internal class CalibrationBoxRenderer : IRenderer
        {
            /// <summary>
            /// May be null: OnCustomTextScaleFactorChanged then does nothing, but Render throws
            /// InvalidOperationException.
            /// </summary>
            public CalibrationBox CalibrationBox { get; set; }

            public void OnCustomTextScaleFactorChanged(Stage currentStage)
            {
                if (this.CalibrationBox is object)
                    this.CalibrationBox.OnCustomTextScaleFactorChanged(currentStage);
            }

            public void Render()
            {
                if (this.CalibrationBox is null)
                {
                    throw new System.InvalidOperationException("No CalibrationBox given to renderer.");
                }

                // To determine, if the label should be displayed on a particular
                // plane we create memory how many times we called DrawLabels on the
                // same axis. 0th index is the count of planes parallel to XY.
                // 1st index is the count of planes parallel to YZ.
                // 2nd index is the count of planes parallel to XZ.
                // The arrays are indexed by: 0: Bottom; 1: Top; 2: Front; 3: Back.
                bool[][] show_label = new bool[3][];
                // Every edge starts without a label; each visible plane drawn below switches on
                // the edges it touches.
                for (int i = 0; i != 3; ++i)
                {
                    show_label[i] = new bool[4];
                    for (int j = 0; j != 4; ++j)
                        show_label[i][j] = false;
                }
                    
                // actual padding
                double[] padding = CalibrationBox.GetCurrentPadding();

                // Draw Plane Bottom
                if (this.CalibrationBox.IsPlaneVisible(BoxPlanes.Bottom))
                {
                    CalibrationBox.Plane p = this.CalibrationBox.GetPlane(0);
                    // Each plane is shifted outward by its padding and moved back by the inverse
                    // translation rather than with push and pop, so the modelview matrix is the
                    // same after every block.
                    Gl.glTranslated(0, 0, -padding[0]);
                    DrawPlaneXY(p.FillPlane, p.Color);
                    Gl.glTranslated(0, 0, +padding[0]);
                    // In DrawLabels each inner array belongs to one axis. Its four slots are the
                    // box edges low on both other axes, high on the first and low on the second,
                    // low on the first and high on the second, and high on both. The bottom plane
                    // lies low on Z, so it sets slots 0 and 1 of the X and Y arrays.
                    show_label[0][0] = show_label[0][1] = show_label[1][0] = show_label[1][1] = true;
                }

                // Draw Plane Top
                if (this.CalibrationBox.IsPlaneVisible(BoxPlanes.Top))
                {
                    CalibrationBox.Plane p = this.CalibrationBox.GetPlane(1);
                    // The top plane sits at BoxSize.Z plus its padding, so with Z = 10 and a
                    // padding of 2 it is drawn at z = 12.
                    Gl.glTranslated(0, 0, this.CalibrationBox.BoxSize.Z + padding[1]);
                    DrawPlaneXY(p.FillPlane, p.Color);
                    Gl.glTranslated(0, 0, -this.CalibrationBox.BoxSize.Z - padding[1]);
                    show_label[0][2] = show_label[0][3] = show_label[1][2] = show_label[1][3] = true;
                }

                // Draw Front Plane
                if (this.CalibrationBox.IsPlaneVisible(BoxPlanes.Front))
                {
                    CalibrationBox.Plane p = this.CalibrationBox.GetPlane(2);
                    Gl.glTranslated(0, -padding[2], 0);
                    DrawPlaneXZ(p.FillPlane, p.Color);
                    Gl.glTranslated(0, padding[2], 0);
                    // The front plane lies low on Y, so it sets the front edges: slots 0 and 2 of
                    // the X labels and slots 0 and 1 of the Z labels.
                    show_label[2][0] = show_label[2][1] = show_label[0][0] = show_label[0][2] = true;
                }

                // Draw Back Plane
                if (this.CalibrationBox.IsPlaneVisible(BoxPlanes.Back))
                {
                    CalibrationBox.Plane p = this.CalibrationBox.GetPlane(3);
                    Gl.glTranslated(0, this.CalibrationBox.BoxSize.Y + padding[3], 0);
                    DrawPlaneXZ(p.FillPlane, p.Color);
                    Gl.glTranslated(0, -this.CalibrationBox.BoxSize.Y - padding[3], 0);
                    // The back plane lies high on Y, so it sets the complementary slots of the X
                    // and Z labels.
                    show_label[2][2] = show_label[2][3] = show_label[0][1] = show_label[0][3] = true;
                }

                // Draw Left Plane
                if (this.CalibrationBox.IsPlaneVisible(BoxPlanes.Left))
                {
                    CalibrationBox.Plane p = this.CalibrationBox.GetPlane(4);
                    Gl.glTranslated(-padding[4], 0, 0);
                    DrawPlaneYZ(p.FillPlane, p.Color);
                    Gl.glTranslated(padding[4], 0, 0);
                    show_label[2][0] = show_label[2][2] = show_label[1][0] = show_label[1][2] = true;
                }

                // Draw Right Plane
                if (this.CalibrationBox.IsPlaneVisible(BoxPlanes.Right))
                {
                    CalibrationBox.Plane p = this.CalibrationBox.GetPlane(5);
                    Gl.glTranslated(this.CalibrationBox.BoxSize.X + padding[5], 0, 0);
                    DrawPlaneYZ(p.FillPlane, p.Color);
                    Gl.glTranslated(-this.CalibrationBox.BoxSize.X - padding[5], 0, 0);
                    show_label[2][1] = show_label[2][3] = show_label[1][1] = show_label[1][3] = true;
                }

                // Draw Labels around the sides.
                if (CalibrationBox.LabelsVisible)
                {
                    // Front, Back
                    DrawLabels(this.CalibrationBox.BoxSize.X, this.CalibrationBox.BoxSize.Y, this.CalibrationBox.BoxSize.Z, padding[2], padding[3], padding[0], padding[1], this.CalibrationBox.X, show_label[0]);

                    // Left, Right
                    Gl.glPushMatrix();
                    // A 180 degree turn about X, a -90 degree turn about Z and a mirror of Z
                    // combine to swap X and Y while keeping Z. DrawLabels' first coordinate then
                    // runs along world Y, and the left and right paddings act along world X.
                    Gl.glRotated(180.0, 1.0, 0.0, 0.0);
                    Gl.glRotated(-90.0, 0.0, 0.0, 1.0);
                    Gl.glScaled(1.0, 1.0, -1.0);

                    DrawLabels(this.CalibrationBox.BoxSize.Y, this.CalibrationBox.BoxSize.X, this.CalibrationBox.BoxSize.Z, padding[4], padding[5], padding[0], padding[1], this.CalibrationBox.Y, show_label[1]);
                    Gl.glPopMatrix();

                    // Bottom, Top
                    Gl.glPushMatrix();
                    // These two rotations map DrawLabels' local (a, b, c) to world (b, c, a). The
                    // first coordinate then runs along Z, the second along X and the third along
                    // Y, matching the left/right and front/back paddings passed.
                    Gl.glRotated(-90.0, 0.0, 1.0, 0.0);
                    Gl.glRotated(-90.0, 1.0, 0.0, 0.0);

                    DrawLabels(this.CalibrationBox.BoxSize.Z, this.CalibrationBox.BoxSize.X, this.CalibrationBox.BoxSize.Y, padding[4], padding[5], padding[2], padding[3], this.CalibrationBox.Z, show_label[2]);
                    Gl.glPopMatrix();
                }
            }

            /// <summary>
            /// Filled quad from (x1, y1) to (x2, y2) in the z = 0 plane of the current frame.
            /// </summary>
            private void DrawPlaneRect(Zennorio.View.Color color, double x1, double y1, double x2, double y2)
            {
                color.Use();
                Gl.glBegin(Gl.GL_POLYGON);
                Gl.glVertex2d(x1, y1);
                Gl.glVertex2d(x2, y1);
                Gl.glVertex2d(x2, y2);
                Gl.glVertex2d(x1, y2);
                Gl.glEnd();
            }

            /// <summary>
            /// Draws the XY grid at z = 0 of the current frame. First come X lines across the Y
            /// extent; then, after a rotation that maps local (a, b) to (b, a), come Y lines across
            /// the X extent. Push and pop keep the rotations from leaking to the caller.
            /// </summary>
            private void DrawPlaneXY(bool fill, Zennorio.View.Color color)
            {
                Gl.glPushMatrix();
                if (fill)
                {
                    DrawPlaneRect(color, 0.0, 0.0, this.CalibrationBox.BoxSize.X, this.CalibrationBox.BoxSize.Y);
                }

                DrawLines(this.CalibrationBox.X, this.CalibrationBox.BoxSize.X, this.CalibrationBox.BoxSize.Y);

                Gl.glRotated(180.0, 0.0, 1.0, 0.0);
                Gl.glRotated(90.0, 0.0, 0.0, 1.0);

                DrawLines(this.CalibrationBox.Y, this.CalibrationBox.BoxSize.Y, this.CalibrationBox.BoxSize.X);
                Gl.glPopMatrix();
            }

            private void DrawPlaneXZ(bool fill, Zennorio.View.Color color)
            {
                Gl.glPushMatrix();
                // A 90 degree turn about X maps local (a, b, 0) to (a, 0, b), so the rectangle and
                // lines lie in the XZ plane at y = 0.
                Gl.glRotated(90.0, 1.0, 0.0, 0.0);
                if (fill)
                {
                    DrawPlaneRect(color, 0.0, 0.0, this.CalibrationBox.BoxSize.X, this.CalibrationBox.BoxSize.Z);
                }

                DrawLines(this.CalibrationBox.X, this.CalibrationBox.BoxSize.X, this.CalibrationBox.BoxSize.Z);

                // The same swap as in DrawPlaneXY, so this second set of lines is spaced along Z.
                Gl.glRotated(180.0, 0.0, 1.0, 0.0);
                Gl.glRotated(90.0, 0.0, 0.0, 1.0);

                DrawLines(this.CalibrationBox.Z, this.CalibrationBox.BoxSize.Z, this.CalibrationBox.BoxSize.X);
                Gl.glPopMatrix();
            }

            private void DrawPlaneYZ(bool fill, Zennorio.View.Color color)
            {
                Gl.glPushMatrix();
                // These two turns map local (a, b, 0) to (0, a, b), placing the drawing in the YZ
                // plane at x = 0.
                Gl.glRotated(90.0, 0.0, 0.0, 1.0);
                Gl.glRotated(90.0, 1.0, 0.0, 0.0);
                if (fill)
                {
                    DrawPlaneRect(color, 0.0, 0.0, this.CalibrationBox.BoxSize.Y, this.CalibrationBox.BoxSize.Z);
                }

                DrawLines(this.CalibrationBox.Y, this.CalibrationBox.BoxSize.Y, this.CalibrationBox.BoxSize.Z);

                Gl.glRotated(180.0, 0.0, 1.0, 0.0);
                Gl.glRotated(90.0, 0.0, 0.0, 1.0);

                DrawLines(this.CalibrationBox.Z, this.CalibrationBox.BoxSize.Z, this.CalibrationBox.BoxSize.Y);
                Gl.glPopMatrix();
            }

            /// <summary>
            /// Lazily yields the drawing positions of one line style along an axis, up to length.
            /// Each enumeration recomputes them from the current Step, UnitScale and UnitOffset.
            /// </summary>
            private class LinePositioner : System.Collections.Generic.IEnumerable<double>
            {
                // We dont need fast iteration in this class.

                private CalibrationBox.Line m_Line;
                private CalibrationBox.Axis m_Axis;
                private double m_Length;

                public LinePositioner(CalibrationBox.Line line, CalibrationBox.Axis axis, double length)
                {
                    m_Line = line;
                    m_Axis = axis;
                    m_Length = length;
                }

                public System.Collections.Generic.IEnumerator<double> GetEnumerator()
                {
                    // Distance between consecutive lines in drawing units.
                    var step_in_units = m_Axis.UnitScale * m_Line.Step;

                    // MAGIC: we calculate here the position of the first line.
                    var current = (System.Math.Ceiling(m_Axis.UnitOffset / m_Line.Step) * m_Line.Step - m_Axis.UnitOffset) * m_Axis.UnitScale;

                    // Example: UnitOffset 2.5, Step 1 and UnitScale 10 give ceil(2.5) = 3, so the
                    // first line is at (3 - 2.5) * 10 = 5. With length 30 the positions are 5, 15
                    // and 25, which DrawLabels labels 3, 4 and 5. A position equal to length is
                    // still yielded.
                    while (current <= m_Length)
                    {
                        yield return current;
                        current += step_in_units;
                    }
                }

                System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
                {
                    return GetEnumerator();
                }
            }

            /// <summary>
            /// For each line style of the axis, draws a segment from (p, 0) to (p, height) at every
            /// position p that LinePositioner gives over 0..width, using that style's scaled width
            /// and colour. It then draws the two boundary segments at 0 and width. An axis with no
            /// line styles draws nothing.
            /// </summary>
            private void DrawLines(CalibrationBox.Axis axis, double width, double height)
            {
                for (int index = 0; index != axis.Lines.Count; ++index)
                {
                    CalibrationBox.Line line = axis.Lines[index];
                    Gl.glLineWidth(line.ScaledWidth);
                    line.Color.Use();
                    Gl.glBegin(Gl.GL_LINES);

                    // We must find all lines to draw.

                    // The standard line style is that all lines start (step)
                    // unit after the origin (0 on the axis) and follows between
                    // eachother with (step) ratio on the axis.

                    // The smallest line must also be on the row which includes
                    // the origin point. The lines cant start before the
                    // origin (0 on the axis).

                    // The coordinate of the first line (k) is the
                    // x0 = k * step + offset, then
                    // so k = (x0 - offset) / step.
                    // We need that ceil(k) * step + offset must be at least 0,
                    // so step * ceil(offset / step) - step must not be positive
                    // Then in the real world X: (ceil(k) * step + offset) * unit_scale.

                    var positions = new LinePositioner(line, axis, width);

                    foreach (double current in positions)
                    {
                        // Planes parallel to XZ
                        Gl.glVertex3d(current, 0.0, 0.0);
                        Gl.glVertex3d(current, height, 0.0);
                    }

                    Gl.glEnd();
                }

                // The most important line chain
                if (axis.Lines.Count > 0)
                {
                    // The boundary lines take the width and colour of the last style in the list,
                    // whatever its Step.
                    CalibrationBox.Line last = axis.Lines[axis.Lines.Count - 1];

                    Gl.glLineWidth(last.ScaledWidth);
                    last.Color.Use();
                    Gl.glBegin(Gl.GL_LINES);

                    Gl.glVertex3d(0.0, 0.0, 0.0); Gl.glVertex3d(0.0, height, 0.0); //Planes parallel to Z
                    Gl.glVertex3d(width, 0.0, 0.0); Gl.glVertex3d(width, height, 0.0);

                    Gl.glEnd();
                }
            }

            /// <summary>
            /// Draws the value labels of each labelled line style of one axis at up to four edges.
            /// The frame must have the axis along local X; y and z are the box extents on the other
            /// two local axes. Each padding pushes a label edge outward to where Render drew the
            /// matching plane.
            /// </summary>
            private void DrawLabels(double x, double y, double z, double padding_y1, double padding_y2, double padding_z1, double padding_z2, CalibrationBox.Axis axis, bool[] label_places)
            {
                // With no edge selected, nothing is formatted or drawn.
                if (!(label_places[0] || label_places[1] || label_places[2] || label_places[3]))
                    return;

                for (int index = 0; index != axis.Lines.Count; ++index)
                {
                    CalibrationBox.Line line = axis.Lines[index];
                    if (!line.Labeled)
                        continue;

                    line.LabelColor.Use();

                    var positions = new LinePositioner(line, axis, x);

                    foreach (double current in positions)
                    {
                        string label;

                        // Converts the drawing position back to an axis value and formats it with
                        // Decimals fixed digits in the current culture. For example, position 5
                        // with UnitOffset 2.5, UnitScale 10 and Decimals 1 gives 3.0, with the
                        // separator set by the culture.
                        label = string.Format("{0:F" + line.Decimals.ToString() + "}", axis.UnitOffset + current / axis.UnitScale);
                        // The unit is appended only when the style asks for it and the axis has a
                        // non-empty unit.
                        if (line.ShowUnit && !string.IsNullOrEmpty(axis.Unit))
                        {
                            label = label + " " + axis.Unit;
                        }

                        // Each slot puts the label on one of the four edges parallel to the axis,
                        // low or high on local Y combined with low or high on local Z, each offset
                        // outward by the matching padding.
                        if (label_places[0])
                            line.Font.DrawText(current, -padding_y1, -padding_z1, label, false);

                        if (label_places[1])
                            line.Font.DrawText(current, y + padding_y2, -padding_z1, label, false);

                        if (label_places[2])
                            line.Font.DrawText(current, -padding_y1, z + padding_z2, label, false);

                        if (label_places[3])
                            line.Font.DrawText(current, y + padding_y2, z + padding_z2, label, false);
                    }
                }
            }
        }
    }
}
