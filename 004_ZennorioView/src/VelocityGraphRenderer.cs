/*
 * Draws every unordered pair of sensor positions in PlaneCoordinates as a thick strip, colored by
 * the standardized Graph[i, j] value. Each strip is tagged for OpenGL picking with a 1-based edge
 * id. Ids run in pair order (0,1), (0,2), …, (1,2), …, and GetEdgeId and GetEdgeSensors convert
 * between pairs and ids in that same order. Edges listed in SelectedEdges can get a glow underlay,
 * and the other edges can be faded. OnCustomTextScaleFactorChanged must run before Render, or the
 * scaled widths stay at 0.
 */
using Zennorio.F3DModel;
using Zennorio.F3DModel.Velocity;
using Zennorio.Model.Math;
using Zennorio.Model.OuterExtSensorLayout;
using System;
using System.Collections.Generic;
using Tao.OpenGl;

namespace Zennorio.View {
	public class VelocityGraphRenderer : IRenderer {
		public VelocityGraphRenderer() {
			SelectedEdges = new List<int>();
		}

		public IList<Value<Vector2D>> PlaneCoordinates { get; set; }
		public IMatrix Graph { get; set; }
		public ColorScheme ColorScheme { get; set; }
		public IValueStandardizer VelocityStandardizer { get; set; }
		public float UnscaledEdgeWidth { get; set; }

		private float ScaledEdgeWidth { get; set; }

		/// <summary>
		/// Counts every pair that comes before the given one in Render's order, plus the pair
		/// itself, so the argument order does not matter. Example with 3 sensors and (2, 1): the
		/// arguments swap to (1, 2); i=0 adds j=1..2 (2 edges) and i=1 adds j=2 (1 edge), giving id
		/// 3.
		/// </summary>
		public int GetEdgeId(int from_sensor, int to_sensor) {
			if (from_sensor > to_sensor) {
				int tmp = from_sensor;
				from_sensor = to_sensor;
				to_sensor = tmp;
			}

			int edge_id = 0;
			int last_sensor = PlaneCoordinates != null ? PlaneCoordinates.Count - 1 : to_sensor;

			for (int i = 0; i <= from_sensor; i++)
				for (int j = i + 1; j <= (i == from_sensor ? to_sensor : last_sensor); j++) {
					edge_id++;
				}

			return edge_id;
		}

		/// <summary>
		/// Walks the pairs in the same order as Render to invert an edge id. Example with 4
		/// sensors: id 4 gives (1, 2) after (0,1)=1, (0,2)=2 and (0,3)=3. An id below 1 or above
		/// n(n-1)/2 yields false and -1 for both sensors.
		/// </summary>
		public bool GetEdgeSensors(int edge_id, out int sensor_from, out int sensor_to) {
			int i = 1;
			for (int j = 0; j != PlaneCoordinates.Count; j++) {
				for (int k = j + 1; k != PlaneCoordinates.Count; k++) {
					if (edge_id == i) {
						sensor_from = j;
						sensor_to = k;
						return true;
					}
					i++;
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

		public void OnCustomTextScaleFactorChanged(Stage currStage, double maxRadius) {
			// The width grows only slightly with the text scale factor (power 0.06) and is 5% of
			// maxRadius per unit. Example: UnscaledEdgeWidth 2, factor 1, maxRadius 10 gives
			// 2·1·0.05·10 = 1.0. A null glow style gives a glow width of 0.
			ScaledEdgeWidth = (float)(UnscaledEdgeWidth * Math.Pow(currStage.CurrentCustomTextScaleFactor, 0.06) * 0.05 * maxRadius);
			ScaledSelectedEdgeGlowStyleWidth = (float)((SelectedEdgeGlowStyle?.Width ?? 0) * Math.Pow(currStage.CurrentCustomTextScaleFactor, 0.06) * 0.05 * maxRadius);
		}

		public void Render() {
			// Depth testing is off while the strips are drawn, so draw order decides what shows on
			// top. The glow quad is drawn before its edge so the edge lies over it. The previous
			// setting is restored at the end.
			bool tempInitialValueOfNeedsDepthTest = RenderQuality.ActualDepthTest;

			RenderQuality.ActualDepthTest = false;

			// for the segment pickers to work it is required to have a non-empty name stack
			Gl.glPushName(0);

			Vector2D v1, v2;
			int edge_id = 1;
			for (int i = 0; i != PlaneCoordinates.Count; i++) {
				v1 = PlaneCoordinates[i].Val;
				for (int j = i + 1; j != PlaneCoordinates.Count; j++) {
					// This replaces the top of the name stack with the current id, so a pick hit
					// reports the same number that GetEdgeSensors decodes.
					Gl.glLoadName(edge_id);

					v2 = PlaneCoordinates[j].Val;
					var c = ColorScheme.Evaluate(VelocityStandardizer.Standardize(Graph[i, j]));
					if(SelectedEdges.Contains(edge_id)) {
						if (GlowSelectedEdges) {
							SelectedEdgeGlowStyle.UseColor();
							DrawQuad(v1, v2, ScaledSelectedEdgeGlowStyleWidth);
						}
						c.Use();
						DrawQuad(v1, v2, ScaledEdgeWidth);
					} else {
						// Fading applies only while at least one edge is selected; the other edges
						// are drawn at alpha 0.35.
						if (FadeNonselectedEdges && SelectedEdges.Count != 0)
							c.Use(0.35f);
						else
							c.Use();
						DrawQuad(v1, v2, ScaledEdgeWidth);
					}

					edge_id++;
				}
			}

			Gl.glPopName();

			RenderQuality.ActualDepthTest = tempInitialValueOfNeedsDepthTest;
		}

		/// <summary>
		/// Builds a rectangle lineWidth wide, centered on the segment, from its two perpendiculars.
		/// Example: v1=(0,0), v2=(2,0), width 1 gives dir (1,0) and corners a1 (0,0.5), b1
		/// (0,-0.5), b2 (2,-0.5), a2 (2,0.5).
		/// </summary>
		internal static void DrawQuad(Vector2D v1, Vector2D v2, float lineWidth) {
			Vector2D RotCCW(Vector2D v) { return new Vector2D(-v.Y, v.X); }
			Vector2D RotCW(Vector2D v) { return new Vector2D(v.Y, -v.X); }

			Vector2D dir = (v2 - v1) / (v2 - v1).Length;
			Vector2D dir_l = RotCCW(dir);
			Vector2D dir_r = RotCW(dir);
			double WW = lineWidth / 2;
			Vector2D a1 = v1 + dir_l * WW;
			Vector2D b1 = v1 + dir_r * WW;
			Vector2D a2 = v2 + dir_l * WW;
			Vector2D b2 = v2 + dir_r * WW;

			Gl.glBegin(Gl.GL_QUADS);
			Gl.glVertex2d(a1.X, a1.Y);
			Gl.glVertex2d(b1.X, b1.Y);
			Gl.glVertex2d(b2.X, b2.Y);
			Gl.glVertex2d(a2.X, a2.Y);
			Gl.glEnd();

			// Traces the quad's border as four separate GL_LINES segments one pixel wide; this
			// leaves the line width set to 1 afterwards.
			Gl.glLineWidth(1.0f);
			Gl.glBegin(Gl.GL_LINES);
			Gl.glVertex2d(a1.X, a1.Y);
			Gl.glVertex2d(b1.X, b1.Y);
			Gl.glVertex2d(b1.X, b1.Y);
			Gl.glVertex2d(b2.X, b2.Y);
			Gl.glVertex2d(b2.X, b2.Y);
			Gl.glVertex2d(a2.X, a2.Y);
			Gl.glVertex2d(a2.X, a2.Y);
			Gl.glVertex2d(a1.X, a1.Y);
			Gl.glEnd();
		}
	}
}
