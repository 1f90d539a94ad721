/*
 * Draws a CalibrationBox with OpenGL fixed-function calls. Render draws each visible plane pushed
 * outward by its padding and records which box edges get labels. It then draws the X, Y and Z
 * labels through one DrawLabels routine, rotating the coordinate system so each axis runs along
 * local x. LinePositioner yields the grid positions that both line and label drawing use. Label
 * text renderers are cached by text: each frame notes the texts it used and disposes the rest
 * afterward, and a text scale change disposes the whole cache.
 */
using Vector3D = Zennorio.Model.Math.Vector3D;
using Font = System.Drawing.Font;
using Color = Zennorio.View.Color;

using Tao.OpenGl;

using Line = Zennorio.View.CalibrationBox.Line;
using Axis = Zennorio.View.CalibrationBox.Axis;
using Plane = Zennorio.View.CalibrationBox.Plane;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zennorio.View
{
	/// <summary>
	/// Renders the CalibrationBox using OpenGL.
	/// </summary>
	public class CalibrationBoxRenderer : IRenderer
	{
		#region CalibrationBox

		public CalibrationBox CalibrationBox { get; set; }

		#endregion

		#region IRenderer Interface

		public void OnCustomTextScaleFactorChanged(Stage currentStage)
		{
			CalibrationBox?.OnCustomTextScaleFactorChanged(currentStage);
			// Every cached label renderer is disposed, so labels are created anew on the next
			// labeled Render.
			ClearTextRenderingCache();
		}

		public void Render()
		{
			if (this.CalibrationBox == null)
			{
				throw new InvalidOperationException("No CalibrationBox given to renderer.");
			}

			// label_places[axis][k] marks, for axis 0 X, 1 Y, 2 Z, which of the four edges
			// parallel to it carry labels. Bit 0 of k selects the high side of the first cross
			// axis and bit 1 the high side of the second, matching the four Render calls in
			// DrawLabels.
			bool[][] label_places = new bool[3][];
			for (int i = 0; i != 3; ++i)
			{
				label_places[i] = new bool[4];
				for (int j = 0; j != 4; ++j)
				{
					label_places[i][j] = false;
				}
			}

			// Paddings are indexed like the planes: 0 bottom, 1 top, 2 front, 3 back, 4 left, 5
			// right, as the GetPlane calls below show.
			double[] paddings = CalibrationBox.GetCurrentPadding();

			// draw planes if visible
			if (this.CalibrationBox.IsPlaneVisible(BoxPlanes.Bottom))
			{
				Plane plane = this.CalibrationBox.GetPlane(0);
				// Each plane is shifted outward by its padding and the shift is undone afterward,
				// so the next plane starts from the same matrix. For example, with BoxSize.Z 10
				// and a top padding of 2, the top plane is drawn at z = 12.
				Gl.glTranslated(0.0, 0.0, -paddings[0]);
				DrawPlaneXY(
					plane.FillPlane,
					plane.Color);
				Gl.glTranslated(0.0, 0.0, +paddings[0]);
				// A bottom plane labels the low-Z edges that run along X and along Y.
				label_places[0][0] = label_places[0][1] = label_places[1][0] = label_places[1][1] = true;
			}
			if (CalibrationBox.IsPlaneVisible(BoxPlanes.Top))
			{
				Plane plane = this.CalibrationBox.GetPlane(1);
				Gl.glTranslated(0.0, 0.0, CalibrationBox.BoxSize.Z + paddings[1]);
				DrawPlaneXY(
					plane.FillPlane,
					plane.Color);
				Gl.glTranslated(0.0, 0.0, -CalibrationBox.BoxSize.Z - paddings[1]);
				label_places[0][2] = label_places[0][3] = label_places[1][2] = label_places[1][3] = true;
			}

			if (CalibrationBox.IsPlaneVisible(BoxPlanes.Front))
			{
				Plane plane = this.CalibrationBox.GetPlane(2);
				Gl.glTranslated(0.0, -paddings[2], 0.0);
				DrawPlaneXZ(
					plane.FillPlane,
					plane.Color);
				Gl.glTranslated(0.0, +paddings[2], 0.0);
				label_places[2][0] = label_places[2][1] = label_places[0][0] = label_places[0][2] = true;
			}
			if (CalibrationBox.IsPlaneVisible(BoxPlanes.Back))
			{
				Plane plane = this.CalibrationBox.GetPlane(3);
				Gl.glTranslated(0.0, CalibrationBox.BoxSize.Y + paddings[3], 0.0);
				DrawPlaneXZ(
					plane.FillPlane,
					plane.Color);
				Gl.glTranslated(0.0, -CalibrationBox.BoxSize.Y - paddings[3], 0.0);
				label_places[2][2] = label_places[2][3] = label_places[0][1] = label_places[0][3] = true;
			}

			if (CalibrationBox.IsPlaneVisible(BoxPlanes.Left))
			{
				Plane plane = this.CalibrationBox.GetPlane(4);
				Gl.glTranslated(-paddings[4], 0.0, 0.0);
				DrawPlaneYZ(
					plane.FillPlane,
					plane.Color);
				Gl.glTranslated(+paddings[4], 0.0, 0.0);
				label_places[2][0] = label_places[2][2] = label_places[1][0] = label_places[1][2] = true;
			}
			if (CalibrationBox.IsPlaneVisible(BoxPlanes.Right))
			{
				Plane plane = this.CalibrationBox.GetPlane(5);
				Gl.glTranslated(CalibrationBox.BoxSize.X + paddings[5], 0.0, 0.0);
				DrawPlaneYZ(
					plane.FillPlane,
					plane.Color);
				Gl.glTranslated(-CalibrationBox.BoxSize.X - paddings[5], 0.0, 0.0);
				label_places[2][1] = label_places[2][3] = label_places[1][1] = label_places[1][3] = true;
			}

			if (CalibrationBox.LabelsVisible)
			{
				labelTextsUsedThisFrame.Clear();
				// draw X Planes lines and labels
				DrawLabels(
					CalibrationBox.BoxSize.X,
					CalibrationBox.BoxSize.Y,
					CalibrationBox.BoxSize.Z,
					paddings[2],
					paddings[3],
					paddings[0],
					paddings[1],
					CalibrationBox.X,
					label_places[0]);

				// draw Y planes lines and labels
				Gl.glPushMatrix();
				// Together with the scale below, this maps local (x, y, z) onto world (y, x, z).
				// DrawLabels, which steps along local x, then lays out Y labels, with left/right
				// paddings across X and bottom/top paddings across Z.
				Gl.glRotated(180.0, 1.0, 0.0, 0.0);
				Gl.glRotated(-90.0, 0.0, 0.0, 1.0);
				Gl.glScaled(1.0, 1.0, -1.0);

				DrawLabels(
					CalibrationBox.BoxSize.Y,
					CalibrationBox.BoxSize.X,
					CalibrationBox.BoxSize.Z,
					paddings[4],
					paddings[5],
					paddings[0],
					paddings[1],
					CalibrationBox.Y,
					label_places[1]);

				Gl.glPopMatrix();

				// draw Z planes
				Gl.glPushMatrix();
				// These rotations map local (x, y, z) onto world (y, z, x), so local x runs along
				// Z, matching the (Z, X, Y) sizes passed below.
				Gl.glRotated(-90.0, 0.0, 1.0, 0.0);
				Gl.glRotated(-90.0, 1.0, 0.0, 0.0);

				DrawLabels(
					CalibrationBox.BoxSize.Z,
					CalibrationBox.BoxSize.X,
					CalibrationBox.BoxSize.Y,
					paddings[4],
					paddings[5],
					paddings[2],
					paddings[3],
					CalibrationBox.Z,
					label_places[2]);

				Gl.glPopMatrix();

				// This runs after all three axes, so any cached text not requested this frame is
				// disposed.
				RemoveUnusedLabelsFromTextRenderingCache();
			}
		}

		#endregion

		#region Drawing

		private void DrawPlaneRect(
			Color color,
			double x1, double y1,
			double x2, double y2)
		{
			color.Use();
			Gl.glBegin(Gl.GL_QUADS);
			Gl.glVertex2d(x1, y1);
			Gl.glVertex2d(x2, y1);
			Gl.glVertex2d(x2, y2);
			Gl.glVertex2d(x1, y2);
			Gl.glEnd();
		}

		private void DrawPlaneXY(bool fill, Color color)
		{
			Gl.glPushMatrix();

			if (fill)
			{
				DrawPlaneRect(
					color,
					0.0, 0.0,
					CalibrationBox.BoxSize.X, CalibrationBox.BoxSize.Y);
			}

			DrawLines(
				CalibrationBox.X,
				CalibrationBox.BoxSize.X,
				CalibrationBox.BoxSize.Y);

			// These rotations swap local x and y and negate z, which is harmless because the lines
			// lie at z = 0. DrawLines then draws the Y lines across the plane's X extent.
			Gl.glRotated(180.0, 0.0, 1.0, 0.0);
			Gl.glRotated(90.0, 0.0, 0.0, 1.0);

			DrawLines(
				CalibrationBox.Y,
				CalibrationBox.BoxSize.Y,
				CalibrationBox.BoxSize.X);

			Gl.glPopMatrix();
		}

		private void DrawPlaneXZ(bool fill, Color color)
		{
			Gl.glPushMatrix();

			// Rotating 90° about X turns local y into world z, so the rectangle and lines are
			// drawn in the XZ plane.
			Gl.glRotated(90.0, 1.0, 0.0, 0.0);

			if (fill)
			{
				DrawPlaneRect(
					color,
					0.0, 0.0,
					CalibrationBox.BoxSize.X, CalibrationBox.BoxSize.Z);
			}

			DrawLines(
				CalibrationBox.X,
				CalibrationBox.BoxSize.X,
				CalibrationBox.BoxSize.Z);

			Gl.glRotated(180.0, 0.0, 1.0, 0.0);
			Gl.glRotated(90.0, 0.0, 0.0, 1.0);

			DrawLines(
				CalibrationBox.Z,
				CalibrationBox.BoxSize.Z,
				CalibrationBox.BoxSize.X);

			Gl.glPopMatrix();
		}

		private void DrawPlaneYZ(bool fill, Color color)
		{
			Gl.glPushMatrix();

			// The two rotations map local x to world y and local y to world z.
			Gl.glRotated(90.0, 0.0, 0.0, 1.0);
			Gl.glRotated(90.0, 1.0, 0.0, 0.0);

			if (fill)
			{
				DrawPlaneRect(
					color,
					0.0, 0.0,
					CalibrationBox.BoxSize.Y, CalibrationBox.BoxSize.Z);
			}

			DrawLines(
				CalibrationBox.Y,
				CalibrationBox.BoxSize.Y,
				CalibrationBox.BoxSize.Z);

			Gl.glRotated(180.0, 0.0, 1.0, 0.0);
			Gl.glRotated(90.0, 0.0, 0.0, 1.0);

			DrawLines(
				CalibrationBox.Z,
				CalibrationBox.BoxSize.Z,
				CalibrationBox.BoxSize.Y);

			Gl.glPopMatrix();
		}

		private class LinePositioner : IEnumerable<double>
		{
			private Line m_Line;
			private Axis m_Axis;
			private double m_Length;
			public LinePositioner(Line line, Axis axis, double length)
			{
				m_Line = line;
				m_Axis = axis;
				m_Length = length;
			}
			#region IEnumerable<double> Members

			public IEnumerator<double> GetEnumerator()
			{
				double step = m_Axis.UnitScale * m_Line.Step;
				// Positions are in length units. The step is Line.Step units times UnitScale, and
				// the first line sits at the smallest multiple of Step not below UnitOffset. For
				// example, UnitOffset 2.5, Step 1 and UnitScale 10 give offset (3 − 2.5)·10 = 5
				// and positions 5, 15, 25, up to the length inclusive.
				double offset = (Math.Ceiling(m_Axis.UnitOffset / m_Line.Step) * m_Line.Step - m_Axis.UnitOffset) * m_Axis.UnitScale;
				for (double current = offset; current <= m_Length; current += step)
				{
					yield return current;
				}
			}

			#endregion

			#region IEnumerable Members

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			#endregion
		}

		private void DrawLines(Axis axis, double width, double height)
		{
			for (int i = 0; i != axis.Lines.Count; ++i)
			{
				// get line
				Line line = axis.Lines[i];

				Gl.glLineWidth(line.ScaledWidth);
				line.Color.Use();

				// draw
				Gl.glBegin(Gl.GL_LINES);

				foreach (double position in new LinePositioner(line, axis, width))
				{
					Gl.glVertex3d(position, 0.0, 0.0);
					Gl.glVertex3d(position, height, 0.0);
				}

				Gl.glEnd();
			}

			// Edge segments at 0 and at width use the last line's width and color, closing the
			// grid at both ends even where no step lands there.
			if (axis.Lines.Count > 0)
			{
				Line line = axis.Lines[axis.Lines.Count - 1];
				Gl.glLineWidth(line.ScaledWidth);
				line.Color.Use();
				Gl.glBegin(Gl.GL_LINES);

				Gl.glVertex3d(0.0, 0.0, 0.0);
				Gl.glVertex3d(0.0, height, 0.0);

				Gl.glVertex3d(width, 0.0, 0.0);
				Gl.glVertex3d(width, height, 0.0);

				Gl.glEnd();
			}
		}

		#endregion

		#region Drawing Labels

		private sealed class CalibrationLabel
		{
			internal CalibrationLabel(WinFormsTextRenderer textRenderer)
			{
				TextRenderer = textRenderer;
			}

			internal WinFormsTextRenderer TextRenderer { get; }

			internal void Render(double x, double y, double z)
			{
				Gl.glRasterPos3d(x, y, z);
				TextRenderer.RenderAtBaseline();
			}
		}

		private void DrawLabels(
			double x, double y, double z,
			double padding_y1, double padding_y2,
			double padding_z1, double padding_z2,
			Axis axis,
			bool[] label_places)
		{
			// Nothing is drawn when no edge of this axis is marked.
			if (!label_places[0] && !label_places[1] && !label_places[2] && !label_places[3]) return;
			for (int i = 0; i != axis.Lines.Count; ++i)
			{
				// get line
				Line line = axis.Lines[i];

				// setup label
				if (line.Labeled)
				{
					// draw labels
					foreach (double position in new LinePositioner(line, axis, x))
					{
						// The position is converted back to units. For example, position 15 with
						// UnitScale 10 and UnitOffset 2.5 gives 4.0, formatted as "4" when
						// Decimals is 0.
						string text = string.Format("{0:F" + line.Decimals.ToString() + "}", axis.UnitOffset + position / axis.UnitScale);
						if (line.ShowUnit && !string.IsNullOrEmpty(axis.Unit))
						{
							text += " " + axis.Unit;
						}

						// Labels are cached by text alone, so lines producing equal text share one
						// renderer, using the font and color it was created with.
						var label = AddOrGetCachedLabel(text, line.Font, line.LabelColor);

						// Labels sit on the marked edges, offset outward by the cross-axis
						// paddings, like the padded planes.
						if (label_places[0]) label.Render(position, -padding_y1, -padding_z1);
						if (label_places[1]) label.Render(position, y + padding_y2, -padding_z1);

						if (label_places[2]) label.Render(position, -padding_y1, z + padding_z2);
						if (label_places[3]) label.Render(position, y + padding_y2, z + padding_z2);
					}
				}
			}
		}

		#endregion

		#region TextRenderingCache

		/// <summary>
		/// Maps label text to its renderer across frames. Entries are disposed when they are
		/// removed from here.
		/// </summary>
		private readonly Dictionary<string, CalibrationLabel> labelsInUse
			= new Dictionary<string, CalibrationLabel>(TextComparer);

		/// <summary>
		/// Texts requested during the current Render. The set is cleared at the start of each
		/// labeled frame.
		/// </summary>
		private readonly HashSet<string> labelTextsUsedThisFrame
			= new HashSet<string>(TextComparer);

		private static readonly StringComparer TextComparer
			= StringComparer.Ordinal;

		private void ClearTextRenderingCache()
		{
			// The values are copied first so the renderers can still be disposed after the
			// dictionary is cleared.
			var previous = labelsInUse.Values.ToList();
			labelsInUse.Clear();

			// There should not be need for GC.Collect() as long as
			// the Dispose() of WinFormsTextRenderer takes care of
			// releasing the unmanaged resources.
			previous.ForEach(l => l.TextRenderer.Dispose());
		}

		private CalibrationLabel AddOrGetCachedLabel(string text, Font font, Color textColor)
		{
			if (!labelsInUse.TryGetValue(text, out CalibrationLabel calibrationLabel))
			{
				var textRenderer = new WinFormsTextRenderer
				{
					Text = text,
					Font = font,
					TextColor = textColor
				};

				calibrationLabel = new CalibrationLabel(textRenderer);
				labelsInUse.Add(text, calibrationLabel);
			}

			labelTextsUsedThisFrame.Add(text);
			return calibrationLabel;
		}

		private void RemoveUnusedLabelsFromTextRenderingCache()
		{
			// ToList materializes the keys because the dictionary is modified inside the loop.
			var textsToRemove = labelsInUse.Keys
				.Except(labelTextsUsedThisFrame)
				.ToList();

			textsToRemove.ForEach(text =>
				{
					var label = labelsInUse[text];
					labelsInUse.Remove(text);
					label.TextRenderer.Dispose();
				});
		}

		#endregion
	}
}
