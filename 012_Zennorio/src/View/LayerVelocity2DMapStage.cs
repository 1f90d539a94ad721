/*
 * Draws a velocity map as a flat colour grid centred on the plane origin, with a calibration box,
 * external content, compass, an optional hover readout and user-drawn distance rulers on top. The
 * map, its value standardizer and its colour scheme are held by one map renderer; the stage maps
 * plane positions to grid cells and centimetres through Map2PlaneScale and half the grid size.
 * Rulers are kept twice: as renderers for drawing and as serializable Ruler objects in a
 * caller-supplied list, which stays in step and raises RulersChanged. Mouse input goes through
 * RulerState: clicks and moves start, drag, finish or delete rulers, and leaving a mode cancels
 * any pending edit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Zennorio.ArborSonic3D.Utils;
using static Zennorio.Content.StdVelocityMapContent;
using Zennorio.Model;
using Zennorio.Model.Math;
using static Zennorio.Model.OuterExtSensorPositions;


namespace Zennorio.View
{
    internal class LayerVelocity2DMapStage : LayerFlatStageBase
    {
        #region Member variables
        /// <summary>
        /// Holds the font exactly as assigned; the hover label gets a copy scaled by the current
        /// text scale factor, so rescaling always starts from this value.
        /// </summary>
        private IRasterFont unscaledVelocityInfoFont;
        private CompassStageSet compass_set;
        #endregion

        /// <summary>
        /// SetupMap and SetupVelocityInfoLabel must run first, because the map properties and the
        /// VelocityInfoFont setter forward to the objects they create.
        /// </summary>
        public LayerVelocity2DMapStage()
            : base()
        {
            SetupMap();
            SetupVelocityInfoLabel();
            // The default scale of 1 on both axes makes one map cell one plane unit wide.
            Map2PlaneScale = new Vector2D(1, 1);

            compass_set = new CompassStageSet(this);
            compass_set.IsGrabberEnabled = false;
            compass_set.GrabberNormalColor = Color.FromRGBA( 0.25f, 0.25f, 0.25f, 1f );
        }

        #region Map2D related methods
        /// <summary>
        /// Backs VelocityMap, VelocityBoundaries and ColorScheme; all three properties read and
        /// write this renderer.
        /// </summary>
        private MapRenderer map_rnd;

        public IMatrix VelocityMap
        {
            get { return map_rnd.Map; }
            set { map_rnd.Map = value; }
        }

        /// <summary>
        /// Plane units per map cell on each axis. Plane-to-cell lookup, the centimetre conversions,
        /// the ruler pick distance and the map drawing scale all divide or multiply by it, so a
        /// zero component gives infinite or NaN positions.
        /// </summary>
        public Vector2D Map2PlaneScale
        {
            get;
            set;
        }

        public IValueStandardizer VelocityBoundaries
        {
            get { return map_rnd.ValueStandardizer; }
            set { map_rnd.ValueStandardizer = value; }
        }

        public ColorScheme ColorScheme
        {
            get { return map_rnd.ColorScheme; }
            set { map_rnd.ColorScheme = value; }
        }

        public IList<LayoutValue<Vector2D>> PlaneCoordinates
        {
            get { return ext_rnd.PlaneCoordinates; }
            set { ext_rnd.PlaneCoordinates = value; }
        }
        #endregion Map2D related methods

        #region Velocity info related methods
        private bool velo_info_visible = false;
        private Label velo_info_label;

        public IRasterFont VelocityInfoFont
        {
            get { return this.unscaledVelocityInfoFont; }
            set
            {
                this.unscaledVelocityInfoFont = value;
                this.velo_info_label.Font = TryGetScaledRasterFont( this.unscaledVelocityInfoFont );
            }
        }

        public bool VelocityInfoVisible
        {
            get { return this.velo_info_visible; }
        }

        public void HideVelocityInfo()
        {
            this.velo_info_visible = false;
        }

        /// <summary>
        /// Finds the cell under a plane position and places a readout label there. It returns
        /// false, leaving the label hidden, if there is no map, the position falls outside the
        /// grid, or the cell holds zero. Example: a 100x80 map, scale (2,2) and position (10,-4)
        /// give xIndex = round(5)+50 = 55 and yIndex = round(-2)+40 = 38.
        /// </summary>
        public bool ShowVelocityInfo( Vector2D planePos )
        {
            this.velo_info_visible = false;
            if( this.VelocityMap == null )
                return false;

            // Math.Round sends midpoints to the even integer, so a position exactly between two
            // cells picks the even index. The offset uses integer division, so a 101-column grid
            // adds 50.
            int xIndex = (int)Math.Round( planePos.X / this.Map2PlaneScale.X ) + this.VelocityMap.ColumnCount / 2;
            if( xIndex < 0 || xIndex >= this.VelocityMap.ColumnCount )
                return false;

            int yIndex = (int)Math.Round( planePos.Y / this.Map2PlaneScale.Y ) + this.VelocityMap.RowCount / 2;
            if( yIndex < 0 || yIndex >= this.VelocityMap.RowCount )
                return false;

            // The map is indexed with the column index first.
            double velocity = this.VelocityMap[xIndex, yIndex];
            // A zero cell counts as having nothing to show, and no label appears.
            if( velocity == 0 )
                return false;

            this.velo_info_label.Offset = (Vector3D)planePos;
            // The coordinates shown are cell index times scale, measured from the grid corner and
            // not from the plane origin. In the example above the text starts "110cm, 76cm".
            string text = string.Format(
                CultureInfo.InvariantCulture,
                "{0:0.}cm, {1:0.}cm: {2:0.#}m/s",
                xIndex * this.Map2PlaneScale.X,
                yIndex * this.Map2PlaneScale.Y,
                velocity );
            this.velo_info_label.Text = text;
            this.velo_info_visible = true;
            return true;
        }
        #endregion Velocity info related methods



        public CompassStageSet CompassStageSet
        {
            get { return this.compass_set; }
        }


        #region Interpolation methods

        /// <summary>
        /// Converts a plane position to centimetres from the grid corner, or returns null if the
        /// rounded cell lies outside the grid. The result is plane + count/2.0 * scale, and unlike
        /// the cell lookup it keeps the exact half. Example: 100 columns, scale 2 and X = 10 give
        /// (5 + 50) * 2 = 110.
        /// </summary>
        private Vector2D? FromPlaneToCm( Vector2D plane )
        {
            int xIndex = (int)Math.Round( plane.X / this.Map2PlaneScale.X ) + this.VelocityMap.ColumnCount / 2;
            if( xIndex < 0 || xIndex >= this.VelocityMap.ColumnCount )
                return null;

            int yIndex = (int)Math.Round( plane.Y / this.Map2PlaneScale.Y ) + this.VelocityMap.RowCount / 2;
            if( yIndex < 0 || yIndex >= this.VelocityMap.RowCount )
                return null;

            Vector2D pos_cm = new Vector2D(
                (plane.X/this.Map2PlaneScale.X + this.VelocityMap.ColumnCount/2.0) * this.Map2PlaneScale.X,
                (plane.Y/this.Map2PlaneScale.Y + this.VelocityMap.RowCount/2.0) * this.Map2PlaneScale.Y );

            return pos_cm;
        }

        /// <summary>
        /// Inverse of FromPlaneToCm with no range check: (110/2 - 50) * 2 = 10 gives the example
        /// back. VelocityMap must be set.
        /// </summary>
        private Vector2D FromCmToPlane( Vector2D pt_cm )
        {
            double planeX = (pt_cm.X/Map2PlaneScale.X - VelocityMap.ColumnCount/2.0)*Map2PlaneScale.X;
            double planeY = (pt_cm.Y/Map2PlaneScale.Y - VelocityMap.RowCount/2.0)*Map2PlaneScale.Y;

            return new Vector2D(planeX, planeY);
        }
        #endregion Interpolation methods



        #region Ruler Rendering
        private static readonly Color RulerColor = Color.FromString( "0064DDFF" );
        private static readonly Color RulerStrokeColor = Color.Black;
        private static readonly Color RulerStrokeHighlightColor = Color.White;
        #endregion


        #region Ruler logic and user interaction

        #region States
        internal enum RulerMode
        {
            Off,
            AddOrModify,
            Delete,
        };

        /// <summary>
        /// Changing the mode goes through the property, so that a pending add or drag is cancelled
        /// and every highlight is cleared.
        /// </summary>
        private RulerMode _rulerState;

        public RulerMode RulerState
        {
            get { return _rulerState; }
            set
            {
                // Setting the same mode again does nothing, so an edit in progress survives it.
                if( _rulerState == value )
                    return;
                if( _rulerState == RulerMode.AddOrModify )
                    this.CancelAddingLine();
                this.HighlightRuler( null );
                _rulerState = value;
            }
        }
        #endregion

        /// <summary>
        /// Stays null until SetRulers is called. Picking and rendering enumerate it directly, so
        /// SetRulers must run before rulers are used or the stage is rendered.
        /// </summary>
        private RulerRendererCollection rulers;
        /// <summary>
        /// The ruler being added or dragged. While it is set, it is kept out of rulers and drawn
        /// separately.
        /// </summary>
        private RulerRenderer currentlyEditedRuler = null;
        /// <summary>
        /// For a dragged existing ruler, the endpoint it had before the drag, so that a cancel can
        /// put it back. It is null for a brand-new ruler, and a cancel then discards that ruler.
        /// </summary>
        private Vector2D? currentRulerOriginalEndpoint = null;

        /// <summary>
        /// The list is kept, not copied: later adds, removes and clears change the caller's list in
        /// place. VelocityInfoFont and VelocityMap must already be set, because each loaded ruler
        /// builds a label from that font and converts its centimetre points to plane positions.
        /// </summary>
        public void SetRulers( IList<Ruler> serializedRulers )
        {
            this.rulers = RulerRendererCollection.LoadFrom( this, serializedRulers );
        }


        /// <summary>
        /// Keeps renderers in Items and their Ruler objects in the shared list in step, so that the
        /// list always matches the drawn rulers. Changes go through the internal Add, Remove and
        /// Clear, which raise RulersChanged on the parent.
        /// </summary>
        class RulerRendererCollection : ReadOnlyCollection<RulerRenderer>
        {
            private readonly LayerVelocity2DMapStage parent;
            private readonly IList<Ruler> serializedRulers;

            private RulerRendererCollection( LayerVelocity2DMapStage parentStage, IList<Ruler> contentRulers )
                : base( new List<RulerRenderer>() )
            {
                #region Parameter checks
                if( parentStage == null )
                    throw new ArgumentNullException( "parentStage" );
                if( contentRulers == null )
                    throw new ArgumentNullException( "contentRulers" );
                #endregion Parameter checks

                this.parent = parentStage;
                this.serializedRulers = contentRulers; // takes ownership
            }

            internal static RulerRendererCollection LoadFrom(LayerVelocity2DMapStage parent, IList<Ruler> serializedRulers )
            {
                var rulers = new RulerRendererCollection( parent, serializedRulers );
                foreach( Ruler ruler in serializedRulers )
                {
                    // The plane point passed here is ignored, because a non-null serializer
                    // supplies both endpoints.
                    var rendererRuler = new RulerRenderer( parent, Vector2D.Null, ruler );
                    rulers.Items.Add( rendererRuler );
                }
                return rulers;
            }

            /// <summary>
            /// RulersChanged fires only if the serialized list held the ruler's Ruler, so removing
            /// an unknown renderer or null raises nothing.
            /// </summary>
            internal void Remove( RulerRenderer rr )
            {
                this.Items.Remove( rr );
                var wasRemoved = this.serializedRulers.Remove( rr?.Serializer );
                if( wasRemoved )
                    this.parent.RaiseRulersChanged();
            }

            /// <summary>
            /// Adding the same renderer twice throws, so one Ruler never appears twice in the
            /// serialized list.
            /// </summary>
            internal void Add( RulerRenderer rr )
            {
                if( this.Contains( rr ) )
                    throw new ArgumentException( "Ruler already added!" );
                this.Items.Add( rr );
                this.serializedRulers.Add( rr.Serializer );
                this.parent.RaiseRulersChanged();
            }

            internal void Clear()
            {
                // Counted before clearing, so that clearing an empty set raises no event.
                var wasChanged = (serializedRulers.Count > 0);
                this.Items.Clear();
                this.serializedRulers.Clear();
                if( wasChanged )
                    this.parent.RaiseRulersChanged();
            }
        }

        /// <summary>
        /// Draws one ruler as a wide stroke line with the coloured line over it and a length label
        /// at its midpoint. Its two endpoints are kept in plane units on the lines and in
        /// centimetres on the Ruler object.
        /// </summary>
        private class RulerRenderer
        {
            private readonly LayerVelocity2DMapStage parent;
            private readonly ViewLine line;
            private readonly ViewLine strokeLine;
            private readonly Label label;

            internal RulerRenderer( LayerVelocity2DMapStage parentStage, Vector2D pt1_plane, Ruler serializer = null )
            {
                #region Parameter checks
                if( parentStage == null )
                    throw new ArgumentNullException( "parentStage" );
                #endregion Parameter checks

                this.parent = parentStage;

                line = new ViewLine();
                line.Color = RulerColor;
                line.Width = RulerThickness;
                strokeLine = new ViewLine();
                strokeLine.Color = RulerStrokeColor;
                // The stroke is wider than the coloured line, 0.46 against 0.25, and is drawn
                // first, so it shows as an outline around the line.
                strokeLine.Width = 0.46f;

                label = new Label();
                label.FrameVisible = false;
                label.BackgroundVisible = true;
                label.BackgroundColor = Color.FromRGBA( 1f, 1f, 1f, 0.85f );
                label.TextColor = RulerColor;
                // Throws if the stage has no VelocityInfoFont yet, so a font must be assigned
                // before any ruler is created or loaded.
                label.Font = parent.VelocityInfoFont ?? throw new ArgumentNullException( "VelocityInfoFont" );
                label.TextAlignment = ContentAlignment.MiddleCenter;

                // A new ruler starts with both endpoints at the click point. HasPoint2 is then
                // false and the ruler stays hidden until it is finished.
                if( serializer == null )
                {
                    Serializer = new Ruler();
                    SetPoint1Plane( pt1_plane );
                    SetPoint2Plane( pt1_plane );

                    this.IsVisible = false;
                    this.IsLabelVisible = false;
                }
                else
                {
                    Serializer = serializer;
                    // Each loaded centimetre point goes to the plane and back through
                    // FromPlaneToCm. A point outside the grid makes the setter return false, and
                    // that endpoint is then not set.
                    SetPoint1Plane( parent.FromCmToPlane( serializer.Point1Cm ) );
                    SetPoint2Plane( parent.FromCmToPlane( serializer.Point2Cm ) );

                    UpdateText();
                    // A loaded ruler is shown only if UpdateText made its label visible, so
                    // zero-length rulers and rulers with an endpoint off the grid stay hidden.
                    IsVisible = IsLabelVisible;
                }
            }

            internal Ruler Serializer { get; }

            internal Vector2D Point1Plane
            {
                get { return this.line.Point1; }
            }

            internal Vector2D Point2Plane
            {
                get { return this.line.Point2; }
            }

            internal Vector2D Point1Cm
            {
                get { return Serializer.Point1Cm; }
                set { Serializer.Point1Cm = value; }
            }

            internal Vector2D Point2Cm
            {
                get { return Serializer.Point2Cm; }
                set { Serializer.Point2Cm = value; }
            }

            internal double LengthCm
            {
                get { return (this.Point2Cm - this.Point1Cm).Length; }
            }

            /// <summary>
            /// Equal endpoints mean the second point has not been placed yet.
            /// </summary>
            private bool HasPoint2
            {
                get { return this.Point1Plane != this.Point2Plane; }
            }

            /// <summary>
            /// Moves the first endpoint and stores its centimetre value together, or changes
            /// nothing and returns false if the position is off the grid. The second-point setter
            /// works the same way.
            /// </summary>
            private bool SetPoint1Plane( Vector2D planePos )
            {
                Vector2D? cmPos = parent.FromPlaneToCm( planePos );
                if( cmPos == null )
                    return false;

                this.line.Point1 = planePos;
                this.strokeLine.Point1 = planePos;
                this.Point1Cm = cmPos.Value;
                return true;
            }

            private bool SetPoint2Plane( Vector2D planePos )
            {
                Vector2D? cmPos = parent.FromPlaneToCm( planePos );
                if( cmPos == null )
                    return false;

                this.line.Point2 = planePos;
                this.strokeLine.Point2 = planePos;
                this.Point2Cm = cmPos.Value;
                return true;
            }

            internal bool IsVisible { get; set; }

            internal bool IsLabelVisible { get; set; }

            /// <summary>
            /// Compares the string forms of the stroke colour with the highlight colour, so
            /// highlighting depends only on the stroke colour, which the setter switches between
            /// two constants.
            /// </summary>
            internal bool IsHighlighted
            {
                get { return string.Equals( strokeLine.Color.ToString(), RulerStrokeHighlightColor.ToString(), StringComparison.Ordinal ); }
                set { strokeLine.Color = (value ? RulerStrokeHighlightColor : RulerStrokeColor); }
            }

            /// <summary>
            /// Scales both line widths by the text scale factor raised to 0.06, times 0.05 of
            /// maxRadius. Example: factor 2 and maxRadius 100 give a line of about 0.25 * 1.043 * 5
            /// = 1.30 and a stroke of about 2.40. It also rescales the label font from the stage's
            /// unscaled font.
            /// </summary>
            internal void OnCustomTextScaleFactorChanged(double maxRadius)
            {
                line.Width = (float)(RulerThickness * Math.Pow( parent.CurrentCustomTextScaleFactor, 0.06) * 0.05 * maxRadius);
                strokeLine.Width = (float)(0.46f * Math.Pow( parent.CurrentCustomTextScaleFactor, 0.06) * 0.05 * maxRadius);
                label.Font = parent.TryGetScaledRasterFont( parent.VelocityInfoFont );
                label.BoundingBoxPadding = -1;
            }

            internal void RenderLine()
            {
                if( !IsVisible )
                    return;

                this.strokeLine.Render();
                this.line.Render();
            }

            internal void RenderLabel()
            {
                if( IsVisible && IsLabelVisible )
                    this.label.Render();
            }

            /// <summary>
            /// Only a position on the grid moves the second endpoint and refreshes the widths.
            /// Otherwise the old endpoint stays and false is returned.
            /// </summary>
            internal bool SetEndpoint( Vector2D planePos, double maxRadius )
            {
                bool result = this.SetPoint2Plane( planePos );
                if( result )
                    this.OnCustomTextScaleFactorChanged( maxRadius );
                return result;
            }

            /// <summary>
            /// The endpoint nearer the click is the one picked up. The other endpoint becomes
            /// Point1 and stays fixed, and Point2 follows the cursor. On a tie the second endpoint
            /// is picked. The picked endpoint's old position is returned so that a cancel can
            /// restore it.
            /// </summary>
            internal void BeginDrag( Vector2D planePos, double maxRadius, out Vector2D originalEndpoint )
            {
                Vector2D selectedEndpoint, editedEndpoint;
                if( !this.HasPoint2 )
                {
                    selectedEndpoint = editedEndpoint = this.Point1Plane;
                }
                else
                {
                    var d1 = ( planePos - this.Point1Plane ).Length;
                    var d2 = ( planePos - this.Point2Plane ).Length;
                    if( d1 < d2 )
                    {
                        selectedEndpoint = this.Point1Plane;
                        editedEndpoint = this.Point2Plane;
                    }
                    else
                    {
                        selectedEndpoint = this.Point2Plane;
                        editedEndpoint = this.Point1Plane;
                    }
                }
                this.SetPoint1Plane( editedEndpoint );
                this.SetEndpoint( planePos, maxRadius );
                originalEndpoint = selectedEndpoint;

                // The label is hidden during the drag; UpdateText shows it again when the drag
                // ends.
                this.IsLabelVisible = false;
                this.IsHighlighted = false;
            }

            /// <summary>
            /// Places the label at the midpoint and shows the length in the current unit system.
            /// Example: endpoints at 0,0 cm and 30,40 cm give 50 cm, which is 0.5 m before
            /// conversion. The label is hidden if the endpoints are equal or either one falls off
            /// the grid.
            /// </summary>
            internal void UpdateText()
            {
                if( !this.HasPoint2 )
                {
                    this.IsLabelVisible = false;
                    return;
                }

                this.label.Offset = (Vector3D)((this.Point1Plane + this.Point2Plane) / 2);

                Vector2D? text1Cm = parent.FromPlaneToCm( Point1Plane );
                Vector2D? text2Cm = parent.FromPlaneToCm( Point2Plane );

                if( text1Cm == null || text2Cm == null)
                {
                    this.IsLabelVisible = false;
                    return;
                }

                this.IsLabelVisible = true;

                double distanceCm = (text2Cm.Value - text1Cm.Value).Length;
                var distanceMeters = distanceCm/100;
                double convertedDistance = parent.LengthUnitGroup.ConvertToUnit( parent.UnitsService.MeasurementSystem, distanceMeters );
                string unitSymbol = parent.UnitsService.GetSymbol( parent.LengthUnitGroup );

                // Formatting uses the current language's culture, so the decimal separator follows
                // it.
                FormattableString text = $"{RoundToOneDecimal( convertedDistance ):F1} {unitSymbol}";
                label.Text = text.ToString( CsvTranslations.CurrentLanguage );
            }

            /// <summary>
            /// Example: 12.34 gives round(123.4)/10 = 12.3. Math.Round sends exact midpoints to the
            /// even integer.
            /// </summary>
            private static double RoundToOneDecimal(double value)
            {
                return Math.Round( value*10 )/10;
            }

            internal double DistanceFromPlanePos( Vector2D planePos )
            {
                // adapted from https://stackoverflow.com/a/1501725
                Vector2D start = this.Point1Plane;
                // Projects the point onto the segment and clamps the result to the ends. Example:
                // segment (0,0) to (10,0) and point (5,3) give param 0.5, closest point (5,0) and
                // distance 3. The point (-4,3) gives param -0.4, clamps to the start and yields 5.
                Vector2D end = this.Point2Plane;

                double A = planePos.X - start.X;
                double B = planePos.Y - start.Y;
                double C = end.X - start.X;
                double D = end.Y - start.Y;
                double dot = A*C + B*D;
                double square_length = C*C + D*D;
                // Keeping -1 for a zero-length segment sends it to the start branch, so the
                // distance is just the distance to that point.
                double param = -1;
                if( square_length != 0 ) //in case of 0 length line
                    param = dot/square_length;
                double closestX, closestY;
                if( param < 0 )
                {
                    closestX = start.X;
                    closestY = start.Y;
                }
                else if( param > 1 )
                {
                    closestX = end.X;
                    closestY = end.Y;
                }
                else
                {
                    closestX = start.X + param*C;
                    closestY = start.Y + param*D;
                }

                var Δx = planePos.X - closestX;
                var Δy = planePos.Y - closestY;
                return Math.Sqrt( Δx*Δx + Δy*Δy );
            }

            /// <summary>
            /// Used when picking an endpoint to drag. If only one point exists, just that point
            /// counts.
            /// </summary>
            internal double EndpointDistanceFromPlanePos( Vector2D planePos )
            {
                var d1 = ( planePos - this.Point1Plane ).Length;
                var d2 = this.HasPoint2 ? ( planePos - this.Point2Plane ).Length : (double?) null;
                if( d2 == null )
                    return d1;
                return Math.Min( d1, d2.Value );
            }
        }

        /// <summary>
        /// Clicks off the grid are ignored in every mode.
        /// </summary>
        public void HandleRulerClick( Vector2D planePos )
        {
            // outside the border
            var pos_cm = this.FromPlaneToCm( planePos );
            if( pos_cm == null )
                return;

            if( this.RulerState == RulerMode.AddOrModify )
                this.HandleAddOrDragRulerClick( planePos );
            if( this.RulerState == RulerMode.Delete )
                this.HandleDeleteRulerClick( planePos );
        }

        /// <summary>
        /// While a ruler is being edited, its free end follows the cursor, and the ruler is hidden
        /// when the cursor leaves the grid. Otherwise the ruler nearest the cursor is highlighted:
        /// by endpoint in add mode, or by any point on the line in delete mode.
        /// </summary>
        public void HandleRulerMouseMove(Vector2D planePos)
        {
            if( this.RulerState == RulerMode.Off )
                return;

            if( this.RulerState == RulerMode.AddOrModify && this.currentlyEditedRuler != null )
                this.currentlyEditedRuler.IsVisible = this.currentlyEditedRuler.SetEndpoint( planePos, MaxRadius );

            if( this.RulerState == RulerMode.AddOrModify && this.currentlyEditedRuler == null )
            {
                var ruler = this.FindClosestRuler( planePos, true );
                this.HighlightRuler( ruler );
            }

            if( this.RulerState == RulerMode.Delete )
            {
                var ruler = this.FindClosestRuler( planePos, false );
                this.HighlightRuler( ruler );
            }
        }

        /// <summary>
        /// The first click either starts a new ruler at the click point or grabs the nearest
        /// endpoint of an existing ruler. The next click places the free end and finishes the edit.
        /// </summary>
        private void HandleAddOrDragRulerClick( Vector2D planePos )
        {
            if( this.currentlyEditedRuler == null )
            {
                // start edit
                var ruler = this.FindClosestRuler( planePos, true );

                if( ruler == null )
                {
                    // add new line
                    this.currentlyEditedRuler = new RulerRenderer( this, planePos );
                    this.currentRulerOriginalEndpoint = null;
                    return;
                }
                
                // grab the ruler and drag it away
                this.rulers.Remove( ruler );
                Vector2D originalEndpoint;
                ruler.BeginDrag( planePos, this.MaxRadius, out originalEndpoint );
                this.currentlyEditedRuler = ruler;
                this.currentRulerOriginalEndpoint = originalEndpoint;
                return;
            }

            // finish the edit
            this.currentlyEditedRuler.SetEndpoint( planePos, this.MaxRadius );
            this.currentlyEditedRuler.UpdateText();
            // A finished ruler is kept only if both endpoints are on the grid and it is at least
            // 0.5 cm long. Otherwise it is dropped, and a dragged existing ruler that fails this
            // test is deleted.
            if( this.currentlyEditedRuler.IsLabelVisible && this.currentlyEditedRuler.LengthCm >= 0.5 )
            {
                this.currentlyEditedRuler.IsVisible = true;
                this.rulers.Add( this.currentlyEditedRuler );
            }
            this.currentlyEditedRuler = null;
            this.currentRulerOriginalEndpoint = null;
        }

        /// <summary>
        /// A dragged existing ruler returns to its collection with the picked endpoint restored,
        /// possibly with its two endpoints in swapped order. A new ruler that was not yet finished
        /// is discarded.
        /// </summary>
        public void CancelAddingLine()
        {
            if( this.currentlyEditedRuler != null && this.currentRulerOriginalEndpoint != null )
            {
                this.currentlyEditedRuler.SetEndpoint( this.currentRulerOriginalEndpoint.Value, this.MaxRadius );
                this.currentlyEditedRuler.UpdateText();
                this.currentlyEditedRuler.IsVisible = true;
                this.rulers.Add( this.currentlyEditedRuler );
            }
            this.currentlyEditedRuler = null;
            this.currentRulerOriginalEndpoint = null;
            this.HighlightRuler( null );
        }

        public void ClearRulers()
        {
            this.rulers?.Clear();
        }

        public event Action RulersChanged;

        void RaiseRulersChanged()
        {
            this.RulersChanged?.Invoke();
        }

        private void HandleDeleteRulerClick( Vector2D planePos )
        {
            var ruler = this.FindClosestRuler( planePos, false );
            if( ruler != null )
            {
                this.rulers.Remove( ruler );
            }
        }

        /// <summary>
        /// Returns the nearest ruler, keeping the first one on a tie, or null if none lies within 7
        /// times RulerThickness times the smaller scale component. Example: scale (2,3) gives 0.25
        /// * 2 * 7 = 3.5 plane units.
        /// </summary>
        private RulerRenderer FindClosestRuler( Vector2D planePos, bool endpointsOnly )
        {
            double minDistance = Double.MaxValue;
            RulerRenderer res = null;
            foreach( var ruler in rulers )
            {
                double currDistance = endpointsOnly ? ruler.EndpointDistanceFromPlanePos( planePos ) : ruler.DistanceFromPlanePos( planePos );

                if( currDistance < minDistance )
                {
                    minDistance = currDistance;
                    res = ruler;
                }
            }

            double maxDistance = RulerThickness * Math.Min( this.Map2PlaneScale.X, this.Map2PlaneScale.Y ) * 7;
            if( res == null || minDistance > maxDistance )
                return null;
            return res;
        }

        /// <summary>
        /// Passing null clears every highlight, because no ruler equals null.
        /// </summary>
        private void HighlightRuler( RulerRenderer ruler )
        {
            if( this.rulers?.Count > 0 )
            {
                foreach( var i in this.rulers )
                    i.IsHighlighted = (i == ruler);
            }
        }

        public void UpdateRulerLabels()
        {
            if( this.rulers == null )
                return;
            foreach( var i in this.rulers )
                 i.UpdateText();
        }

        /// <summary>
        /// The labels are rebuilt because the unit, its symbol and the converted length all depend
        /// on the measurement system.
        /// </summary>
        protected override void MeasurementSystemChanged( object sender, EventArgs e )
        {
            base.MeasurementSystemChanged( sender, e );
            this.UpdateRulerLabels();
        }
        #endregion Ruler logic

        protected override void OnCustomTextScaleFactorChanged()
        {
            base.OnCustomTextScaleFactorChanged();

            // Assigning the property to itself runs its setter again, which rescales the hover
            // label font from the stored unscaled font.
            this.VelocityInfoFont = this.VelocityInfoFont;
              
            if( this.rulers != null )
            {
                foreach( var i in this.rulers )
                {
                    i.OnCustomTextScaleFactorChanged( this.MaxRadius );
                }
            }
        }

        private void SetupMap()
        {
            this.map_rnd = new MapRenderer();
            this.map_rnd.FlatMode = true;
            this.map_rnd.Transparency = Transparency.Opacque;
            this.map_rnd.Surface = SurfaceType.Filled;
        }

        private void SetupVelocityInfoLabel()
        {
            this.velo_info_label = new Label();
            this.velo_info_label.TextAlignment = ContentAlignment.BottomLeft;
            this.velo_info_label.FrameVisible = true;
            this.velo_info_label.BackgroundColor = Color.FromRGBA( 1f, 1f, 1f, 0.75f );
            this.velo_info_label.BackgroundVisible = true;
        }

        /// <summary>
        /// Rulers are not checked here, but RenderActualContent enumerates them.
        /// </summary>
        public override bool IsReady()
        {
            return
                this.PlaneCoordinates != null &&
                this.VelocityMap != null &&
                this.VelocityBoundaries != null &&
                this.ColorScheme != null;
        }

        private const float RulerThickness = 0.25f;
        private const float RulerStrokeThickness = 0.21f;
        /// <summary>
        /// Centres the calibration box on the origin, then restores the offset. It draws the map in
        /// cell units inside Store/Restore, centred by half its integer size, so that everything
        /// after it draws in plane units. Lines come before labels so labels stay on top, and the
        /// hover readout shows only when no ruler mode is active.
        /// </summary>
        protected override void RenderActualContent()
        {
            Transformation.Scale( this.scale );
            Transformation.Translate(
                this.cb_rnd.CalibrationBox.BoxSize.X / -2,
                this.cb_rnd.CalibrationBox.BoxSize.Y / -2,
                0 );

            this.cb_rnd.Render();

            Transformation.Translate(
                this.cb_rnd.CalibrationBox.BoxSize.X / 2,
                this.cb_rnd.CalibrationBox.BoxSize.Y / 2,
                0 );

            Transformation.Store();

            Transformation.Scale( this.Map2PlaneScale.X, this.Map2PlaneScale.Y, 1 );
            Transformation.Translate(
                this.map_rnd.Map.ColumnCount / -2,
                this.map_rnd.Map.RowCount / -2,
                0 );

            this.map_rnd.Render();

            Transformation.Restore();

            this.ext_rnd.Render();

            foreach( var i in this.rulers )
                i.RenderLine();
            this.currentlyEditedRuler?.RenderLine();

            foreach( var i in this.rulers )
                i.RenderLabel();
            this.currentlyEditedRuler?.RenderLabel();

            if( this.RulerState == RulerMode.Off && this.velo_info_visible )
                this.velo_info_label.Render();

            this.compass_set.Render();
        }
    }
}
