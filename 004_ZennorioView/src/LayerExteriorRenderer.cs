using System.Collections.Generic;
using System.Threading;
using Tao.OpenGl;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.F3DModel;
using Zennorio.Model;
using Zennorio.Model.Math;
using Zennorio.Model.OuterExtSensorLayout;
using Zennorio.View.Utils;
using Vector2D = Zennorio.F3DModel.Velocity.Vector2D;


namespace Zennorio.View
{
  /// <summary>
  /// Draws a layer's spokes, outline, sensor nodes and centroid in its local plane, then its
  /// decorations; the centroid is taken to be the origin.
  /// </summary>
  public class LayerExteriorRenderer : IDecorable, IRenderer
  {
    public LayerExteriorRenderer() 
    {
      this.SensorNames = new SensorNamesHelper();
    }

    #region dependent values

    public SensorNamesHelper SensorNames { get; }

#region IDecorable
    #region attributes

    /// <summary>
    /// Decoration slots are owned by SensorNames, so they follow its sensor coordinates.
    /// </summary>
    public IList<DecorationSlot> Slots => ((IDecorable)this.SensorNames).Slots;

    #endregion

#endregion

    public IList<Value<Zennorio.F3DModel.Velocity.Vector2D>> PlaneCoordinates 
    { 
      get
      {
        return this.SensorNames.SensorCoordinates;
      }
      set
      {
        this.SensorNames.SensorCoordinates = value;
      }
    }
    #endregion

    #region centroid

    public bool CentroidVisible { get; set; }
    public PointStyle CentroidStyle { get; set; }

    /// <summary>
    /// Centroid size as set in <see cref="CentroidStyle"/> scaled by the current custom text scale factor.
    /// </summary>
    private float ScaledCentroidStyleSize { get; set; }

    #endregion

    #region spokes

    public bool SpokesVisible { get; set; }
    public LineStyle SpokeStyle { get; set; }

    #endregion

    #region edges

    public bool EdgesVisible { get; set; }
    public LineStyle EdgeStyle { get; set; }

    /// <summary>
    /// Gets or sets the width of the lines used to draw the edges.
    /// </summary>
    /// <seealso cref="EdgeStyle"/>
    private float ScaledEdgeStyleWidth { get; set; }

    #endregion

    #region nodes

    /// <summary>
    /// Gets or sets whether the nodes of this layer are drawn or not.
    /// </summary>
    public bool NodesVisible { get; set; }

    /// <summary>
    /// Look of the nodes. Used for all nodes, the one selected via
    /// <see cref="HighlightedPlaneCoordIndex"/> is drawn enlarged.
    /// </summary>
    public NodeStyle DefaultNodeStyle { get; set; }

    /// <summary>
    /// If in the range of the layer node array, this node will
    /// be rendered at an enlarged size.
    /// All nodes are rendered using <see cref="DefaultNodeStyle"/>.
    /// </summary>
    public int HighlightedPlaneCoordIndex
    {
      // A CompareExchange with equal values acts as an atomic read, so the index can be set from
      // another thread while rendering is going on.
      get => Interlocked.CompareExchange(ref this._highlightedPlaneCoordIndex, 0, 0);
      set => Interlocked.Exchange(ref this._highlightedPlaneCoordIndex, value);
    }

    #endregion

    #region IRenderer implementation

    /// <summary>
    /// Has to be called if the custom text scale factor of the rendering <see cref="Stage"/> changes
    /// to cause the currently used style to reload the scaled size.
    /// </summary>
    public void OnCustomTextScaleFactorChanged(Stage currentStage)
    {
      // The scaled sizes are cached here, and stay at 0 until this has been called at least once,
      // so edges and the centroid would be drawn at size 0.
      this.DefaultNodeStyle?.OnCustomTextScaleFactorChanged(currentStage);

      this.ScaledCentroidStyleSize = (this.CentroidStyle?.Size ?? 0) * currentStage.CurrentCustomTextScaleFactor;

      this.ScaledEdgeStyleWidth = (this.EdgeStyle?.Width ?? 0) * currentStage.CurrentCustomTextScaleFactor;
    }

    public void Render()
    {
      IList<Value<Vector2D>> plane_coords = this.PlaneCoordinates;
      int ncoords = plane_coords.Count;

      #region draw spokes  
      if (this.SpokesVisible)
      {
        // Spokes use the unscaled width from SpokeStyle, unlike edges and the centroid.
        this.SpokeStyle.Color.Use();
        Gl.glLineWidth(this.SpokeStyle.Width);

        Gl.glBegin(Gl.GL_LINES);
        for (int curr_spoke = 0; curr_spoke != ncoords; curr_spoke++)
        {
          Vector2D c = plane_coords[curr_spoke].Val;
          Gl.glVertex2d(0, 0);
          Gl.glVertex2d(c.X, c.Y);
        }
        Gl.glEnd();
      }
      #endregion


      #region draw exterior edges
      if (this.EdgesVisible)
      {
        this.EdgeStyle.Color.Use();
        Gl.glLineWidth(this.ScaledEdgeStyleWidth);

        // GL_LINE_LOOP closes the outline from the last coordinate back to the first.
        Gl.glBegin(Gl.GL_LINE_LOOP);
        for (int curr_coord = 0; curr_coord != ncoords; curr_coord++)
        {
          Vector2D c = plane_coords[curr_coord].Val;
          Gl.glVertex2d(c.X, c.Y);
        }
        Gl.glEnd();
      }
      #endregion


      #region draw sensor nodes
      if (this.NodesVisible)
      {
        for (int curr_node = 0; curr_node != ncoords; curr_node++)
        {
          NodeStyle node_style = this.DefaultNodeStyle;
          // All nodes share one style, so a hidden style skips every node.
          if (!node_style.Visible)
            continue;

          Vector2D c = plane_coords[curr_node].Val;
          bool highlighted = this.HighlightedPlaneCoordIndex == curr_node;

          node_style.Color.Use();
          // The highlighted node is drawn 2.5 times larger; the default of -1, or any index
          // outside the range, highlights none.
          Gl.glPointSize(node_style.ScaledSize * (highlighted ? 2.5f : 1.0f));
          Gl.glBegin(Gl.GL_POINTS);      
            Gl.glVertex2d(c.X, c.Y);
          Gl.glEnd();
        }
      }
      #endregion


      #region draw centroid
      if (this.CentroidVisible)
      {
        this.CentroidStyle.Color.Use();
        Gl.glPointSize(this.ScaledCentroidStyleSize);
        Gl.glBegin(Gl.GL_POINTS);
          Gl.glVertex2d(0, 0);
        Gl.glEnd();
      }
      #endregion

      // Decorations are drawn last, so they appear over the layer geometry that has the same
      // depth.
      DecorationRenderer.Render(this);
    }



    private int _highlightedPlaneCoordIndex = -1;

    #endregion
  }
}
