using System.Collections.Generic;
using System.Threading;
using Tao.OpenGl;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Model;
using Zennorio.Model.Math;
using static Zennorio.Model.OuterExtSensorPositions;

namespace Zennorio.View
{
	/// <summary>
	/// Renders a layer exterior using <see cref="Tao.OpenGl.Gl"/> commands.
	/// </summary>
	class LayerExteriorRenderer : IDecorable, IRenderer
	{
		/// <summary>
		/// Initializes a new instance of <see cref="LayerExteriorRenderer"/>.
		/// </summary>
		public LayerExteriorRenderer()
		{
			SensorNames = new SensorNamesHelper();
		}

		#region View state
		/// <summary>
		/// Gets the helper wrapping the decorations (i.e. labels, highlights etc.) of the exterior.
		/// </summary>
		public SensorNamesHelper SensorNames { get; }
		/// <summary>
		/// Gets the decoration slots used in hit testing in GUIs.
		/// </summary>
		public IList<DecorationSlot> Slots { get { return ((IDecorable)SensorNames).Slots; } }

		/// <summary>
		/// Gets or sets the collection of the sensor coordinates in the XY plane.
		/// </summary>
		public IList<LayoutValue<Vector2D>> PlaneCoordinates
		{
			get { return SensorNames.SensorCoordinates; }
			set { SensorNames.SensorCoordinates = value; }
		}
		/// <summary>
		/// Gets or sets a value indicating whether the central point of the exterior is visible.
		/// </summary>
		public bool CentroidVisible { get; set; }
		/// <summary>
		/// Gets or sets the style of the central point of the exterior.
		/// </summary>
		public PointStyle CentroidStyle { get; set; }
		/// <summary>
		/// Gets or sets the (GUI-dependent) scaled size of the central point of the exterior.
		/// </summary>
		float ScaledCentroidStyleSize { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether the spokes are visible.
		/// </summary>
		public bool SpokesVisible { get; set; }
		/// <summary>
		/// Gets or sets the style of the spokes.
		/// </summary>
		public LineStyle SpokeStyle { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether the edges are visible.
		/// </summary>
		public bool EdgesVisible { get; set; }
		/// <summary>
		/// Gets or sets the style of the edges.
		/// </summary>
		public LineStyle EdgeStyle { get; set; }
		/// <summary>
		/// Gets or sets the (GUI-dependent) scaled width of the edges.
		/// </summary>
		float ScaledEdgeStyleWidth { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether the nodes are visible.
		/// </summary>
		public bool NodesVisible { get; set; }
		/// <summary>
		/// Gets or sets the default style of the nodes.
		/// </summary>
		public NodeStyle DefaultNodeStyle { get; set; }

		int _highlightedPlaneCoordIndex = -1;
		/// <summary>
		/// Gets or sets a value indicating the item (i.e. edge or node) index that will be
		/// highlighted when rendering the exterior.
		/// </summary>
		public int HighlightedPlaneCoordIndex
		{
			// CompareExchange with equal values is an atomic read, because this index may be set
			// from another thread while rendering.
			get { return Interlocked.CompareExchange(ref _highlightedPlaneCoordIndex, 0, 0); }
			set { Interlocked.Exchange(ref _highlightedPlaneCoordIndex, value); }
		}
		#endregion
		#region IDecorable
		/// <summary>
		/// Reacts to changes in the GUI-dependent scale factor of texts (which also include
		/// the labels of the decorations).
		/// </summary>
		/// <param name="currentStage">
		/// The input/output <see cref="Stage"/> instance of the main GUI form.
		/// </param>
		public void OnCustomTextScaleFactorChanged(Stage currentStage)
		{
			DefaultNodeStyle?.OnCustomTextScaleFactorChanged(currentStage);
			// Without a style, the scaled size becomes 0 instead of throwing.
			ScaledCentroidStyleSize = (CentroidStyle?.Size ?? 0) * currentStage.CurrentCustomTextScaleFactor;
			ScaledEdgeStyleWidth = (EdgeStyle?.Width ?? 0) * currentStage.CurrentCustomTextScaleFactor;
		}
		#endregion
		#region IRenderer
		/// <summary>
		/// Renders the exterior using <see cref="Tao.OpenGl.Gl"/> commands.
		/// </summary>
		public void Render()
		{
			// unwrap property call
			IList<LayoutValue<Vector2D>> planeCoords = PlaneCoordinates;
			// Reads the property once so that every pass below uses the same list and count.
			int planeCoordCount = planeCoords.Count;

			// spokes
			if (SpokesVisible)
			{
				SpokeStyle.Color.Use();
				// Spokes use the unscaled width, whereas edges use the scaled width set by
				// OnCustomTextScaleFactorChanged.
				Gl.glLineWidth(SpokeStyle.Width);
				Gl.glBegin(Gl.GL_LINES);
				for (int i = 0; i != planeCoordCount; ++i)
				{
					Vector2D planeCoord = planeCoords[i].Value;
					Gl.glVertex2d(0, 0);
					Gl.glVertex2d(planeCoord.X, planeCoord.Y);
				}
				Gl.glEnd();
			}
			// edges
			if (EdgesVisible)
			{
				EdgeStyle.Color.Use();
				Gl.glLineWidth(ScaledEdgeStyleWidth);
				// LINE_LOOP joins the last sensor back to the first, closing the outline.
				Gl.glBegin(Gl.GL_LINE_LOOP);
				for (int i = 0; i != planeCoordCount; ++i)
				{
					Vector2D planeCoord = planeCoords[i].Value;
					Gl.glVertex2d(planeCoord.X, planeCoord.Y);
				}
				Gl.glEnd();
			}
			// nodes
			if (NodesVisible)
			{
				for (int i = 0; i != planeCoordCount; ++i)
				{
					var style = DefaultNodeStyle;
					// DefaultNodeStyle must be set whenever NodesVisible is true.
					if(style.Visible)
					{
						Vector2D planeCoord = planeCoords[i].Value;
						bool highlight = HighlightedPlaneCoordIndex == i;
						style.Color.Use();
						// A highlighted node is drawn at 2.5 times its size, for example 4 becomes
						// 10 pixels.
						Gl.glPointSize(style.ScaledSize * (highlight ? 2.5f : 1));
						Gl.glBegin(Gl.GL_POINTS);
						Gl.glVertex2d(planeCoord.X, planeCoord.Y);
						Gl.glEnd();
					}
				}
			}
			// centroid
			if (CentroidVisible)
			{
				CentroidStyle.Color.Use();
				Gl.glPointSize(ScaledCentroidStyleSize);
				Gl.glBegin(Gl.GL_POINTS);
				// Spokes and the centroid use the local origin, so the sensor coordinates are
				// relative to it.
				Gl.glVertex2d(0, 0);
				Gl.glEnd();
			}
			// Decorations are drawn last, on top of the exterior.
			DecorationRenderer.Render(this);
		}
		#endregion
	}
}
