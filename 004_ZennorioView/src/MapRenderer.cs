using Zennorio.Model.Math;
using Tao.OpenGl;

namespace Zennorio.View {
	/// <summary>
	/// Draws a height map as a grid of quads. Cells with a zero corner shrink to a triangle or are
	/// skipped.
	/// </summary>
	public class MapRenderer : IRenderer {
		public MapRenderer() {
			Surface = SurfaceType.Filled;
			FlatMode = false;
			Transparency = Transparency.Opacque;
			FixedTransparency = 1.0f;
		}

		public IMatrix Map { get; set; }
		public IValueStandardizer ValueStandardizer { get; set; }
		public SurfaceType Surface { get; set; }
		public ColorScheme ColorScheme { get; set; }

		public bool FlatMode { get; set; }

		public Transparency Transparency { get; set; }
		public float FixedTransparency { get; set; }

		public void Render() {
			DrawMap();
		}

		private void DrawMap() {
			if (Map == null || ValueStandardizer == null)
				return;

			// Blending is enabled for every draw because vertex alpha can be below 1 in the Fixed
			// and ColorSchemaDefined modes.
			RenderQuality.ActualBlending = true;

			switch (Surface) {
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

			// The map is indexed as [column, row]. A map with fewer than 2 rows or columns has
			// no cells, so nothing is drawn.
			for (int i = 0; i < Map.RowCount - 1; i++) {
				for (int j = 0; j < Map.ColumnCount - 1; j++) {
					// make a flag array, mutating false:
					// if the value is zero, then that vertex isn't
					// going to be drawn
					var flags = new bool[] {
						Map[j, i] != 0,
						Map[j, i + 1] != 0,
						Map[j + 1, i] != 0,
						Map[j + 1, i + 1] != 0
					};

					// count the numbers of drawn vertices
					// counting the false flags wouldn't work
					// false may mean a vertex with zero or a vertex
					// we just weren't interested in drawing
					int vertices_drawn = 0;
					// Two or fewer nonzero corners draw nothing for the cell.
					foreach (var flag in flags)
						if (flag)
							vertices_drawn++;

					// if 4 vertices are there draw a full quad
					if (vertices_drawn == 4) {
						Gl.glBegin(Gl.GL_QUADS);
						Vertex(j, i);
						Vertex(j, i + 1);
						Vertex(j + 1, i + 1);
						Vertex(j + 1, i);
						Gl.glEnd();
					// if 3 vertices are there draw a triangle
					} else if (vertices_drawn == 3) {
						// Each branch drops the single zero corner and draws a triangle from the
						// other three.
						if (!flags[0]) {
							Gl.glBegin(Gl.GL_TRIANGLES);
							Vertex(j,     i + 1);
							Vertex(j + 1, i    );
							Vertex(j + 1, i + 1);
							Gl.glEnd();
						} else if (!flags[1]) {
							Gl.glBegin(Gl.GL_TRIANGLES);
							Vertex(j,     i    );
							Vertex(j + 1, i    );
							Vertex(j + 1, i + 1);
							Gl.glEnd();
						} else if (!flags[2]) {
							Gl.glBegin(Gl.GL_TRIANGLES);
							Vertex(j,     i    );
							Vertex(j,     i + 1);
							Vertex(j + 1, i + 1);
							Gl.glEnd();
						} else {
							Gl.glBegin(Gl.GL_TRIANGLES);
							Vertex(j,     i    );
							Vertex(j,     i + 1);
							Vertex(j + 1, i    );
							Gl.glEnd();
						}
					}
				}
			}
		}

		private void Vertex(int x, int y) {
			Color c = ColorScheme.Evaluate(ValueStandardizer.Standardize(Map[x, y]));
			switch(Transparency) {
			case Transparency.Opacque:
				c.Use(1);
				break;
			case Transparency.Fixed:
				c.Use(FixedTransparency);
				break;
			case Transparency.ColorSchemaDefined:
				c.Use();
				break;
			}

			// Flat mode keeps the colour but puts every vertex at z = 0.
			Gl.glVertex3d(x, y, FlatMode ? 0 : Map[x, y]);
		}
	}
}
