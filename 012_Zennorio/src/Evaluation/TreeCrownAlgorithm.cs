/*
 * Lets a user outline a tree crown on an image by clicking control points, then measures the area
 * enclosed by a Bezier curve smoothed through them. It also hands out calculators for the area of
 * horizontal slices of the crown. The mouse handlers move between the Normal, Hovering and
 * Dragging cursor states and edit ptList, copying it into polygonData through SetPoints after each
 * change. Stop closes the curve once at least four points exist; until then area, centre and
 * calculators are unavailable. curveArea caches the area in square pixels, with -1 marking it
 * stale. GetCrownAreaCalculator rotates a copy of the points about the trunk bottom and wraps it
 * in CrownAreaProvider, which converts heights between image pixels, y-up pixels and metres.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.F3DModel.Evaluation;
using Zennorio.F3DModel.Evaluation.EN1991;
using Zennorio.Model.Math;
using Zennorio.Model.Units;
using Zennorio.WinForms.Utils;
using Mechanical.Conditions;
using PolygonLib;
using Cursor = System.Windows.Forms.Cursor;
using Cursors = System.Windows.Forms.Cursors;
using Area = Zennorio.Model.Units.Area;

namespace Zennorio.Evaluation
{
    /// <summary>
    /// Picture-box tool whose ptList is the editable list of points; polygonData holds the same
    /// points as Vectors plus the image size and is what painting and every geometric calculation
    /// read.
    /// </summary>
    public class TreeCrownAlgorithm : PictureBoxAlgorithmBase {
        /// <summary>
        /// Normal means no point is under the cursor. Hovering means iIndexHoveredOver names the
        /// point under it. Dragging means a mouse-down on that point is waiting for the mouse-up
        /// that moves it.
        /// </summary>
        private CursorState state; // hover, normal, drag

        /// <summary>
        /// True while points are still being appended. Stop sets it to false, and deserialization
        /// does too when it reads four or more points. Appending in AddOrDrag mode only happens
        /// while this is true.
        /// </summary>
        private bool bIsCurveOpen = true;

        /// <summary>
        /// Control points in image pixels, in drawing order. Each edit is followed by
        /// polygonData.SetPoints so that painting and area stay in step with this list.
        /// </summary>
        private readonly List<Point> ptList;

        private readonly Cursor normalOpenCursor = Cursors.Cross;
        private readonly Cursor normalClosedCursor = Cursors.Arrow;
        private readonly Cursor hoveringCursor = Cursors.Hand;
        private readonly Cursor draggingCursor = Cursors.SizeAll;

        /// <summary>
        /// -1 when nothing is hovered. The Delete branch of HandleMouseDown and HandleMouseUp index
        /// ptList with it, which they only do in the Hovering or Dragging state, where
        /// HandleMouseMove has set it.
        /// </summary>
        private int iIndexHoveredOver = -1;

        private PolygonData polygonData;

        private static readonly Color BackgroundColor = Color.White;
        private static readonly Color CrownColor = Color.Crimson;

        /// <summary>
        /// Stop needs at least this many points to close the curve, and deserialization treats a
        /// stored list of this size or larger as closed.
        /// </summary>
        private const int c_iMinClosedCurvePointCount = 4;
        /// <summary>
        /// Cached area in square pixels of the smoothed outline; -1 means stale and makes CurveArea
        /// recompute it. Stop fills it directly when closing.
        /// </summary>
        private double curveArea;
        /// <summary>
        /// Scale last passed to TryGetCurveAreaInSI. PaintText reuses it to label the area, and
        /// Points checks it.
        /// </summary>
        private double dLengthOfAPixelInSI;
        private StringRenderer stringRenderer;
        private IUnitsService unitsService;
        private IUnitMagnitudeGroup unitGroup = Area.SquareMetre_SquareFootGroup.Default;
        /// <summary>
        /// Selects what a click in the Normal state does: append, insert, or nothing (Delete acts
        /// only on a hovered point).
        /// </summary>
        private ClickMode clickMode;

        public TreeCrownAlgorithm(IUnitsService unitsService)
        {
            // polygonData starts with an empty Vector array, so the Points.Length checks in
            // painting and hit testing work before the first click.
            this.ptList = new List<Point>();
            polygonData = new PolygonData
            {
                Points = new Vector[0],
            };
            linePen = new Pen(CrownColor);
            stringRenderer = new StringRenderer();
            this.unitsService = unitsService;
        }

        /// <summary>
        /// The IsDisposed guard stops the disposing event from being raised twice. The string
        /// renderer is released only on managed disposal, while the base class is always given its
        /// turn.
        /// </summary>
        protected override void Dispose(bool bIsDisposing)
        {
            if (!this.IsDisposed) {
                RaiseDisposing(bIsDisposing);
                if (bIsDisposing) {
                    unitsService = null;
                    if (stringRenderer != null) {
                        stringRenderer.Dispose();
                        stringRenderer = null;
                    }
                }
            }
            base.Dispose(bIsDisposing);
        }

        /// <summary>
        /// Returns the area in square pixels of the closed Bezier polygon, or 0 while the curve is
        /// open. TryGetCurveAreaInSI therefore treats an open curve as having no measurable area.
        /// </summary>
        private double CountPixels()
        {
            if (!bIsCurveOpen)
            {
                Update(polygonData);
                var area = polygonData.GetBezierPolygon().Area();
                return area;
            }
            return 0;
        }

        /// <summary>
        /// Returns the centre of mass of the closed Bezier polygon in image pixel coordinates, or
        /// PointF.Empty while the curve is open.
        /// </summary>
        private PointF CalculatePreciseCenterOfGravity()
        {
            if (!bIsCurveOpen)
            {
                Update(polygonData);
                polygonData.CalculateCenterOfGravityPolygon(out Vector center);
                return (PointF)center;
            }
            return PointF.Empty;
        }

        /// <summary>
        /// Projects pt onto the trunk direction: the dot product of the two offsets from the trunk
        /// bottom, divided by the trunk length, is the signed distance along the trunk. For
        /// example, bottom (0,0), top (0,-10) and pt (3,-4) give 40 / 10 = 4. Points behind the
        /// bottom give negative values, and a zero-length trunk gives 0 / 0 = NaN.
        /// </summary>
        public static float CalculateDistanceAlongTrunk(Point trunkBottom, Point trunkTop, PointF pt)
        {
            var trunk = new PointF(trunkTop.X - trunkBottom.X, trunkTop.Y - trunkBottom.Y);
            var tree = new PointF(pt.X - trunkBottom.X, pt.Y - trunkBottom.Y);
            var scalarTripleProduct = trunk.X * tree.X + trunk.Y * tree.Y;
            var trunkLength = (float)Math.Sqrt(trunk.X * trunk.X + trunk.Y * trunk.Y);
            return scalarTripleProduct / trunkLength;
        }

        /// <summary>
        /// Copies the current image size into the given polygon data.
        /// </summary>
        /// <param name="pixelData">The polygon data to update</param>
        private void Update(PolygonData pixelData)
        {
            pixelData.ImageSize = ImageSize;
        }

        /// <summary>
        /// Finds the insertion point in the point list for a new point
        /// such that it does not disrupt the contour significantly
        /// </summary>
        /// <param name="pointToInsert">The point to be inserted</param>
        /// <returns>The index in the point list, where the new point should be inserted</returns>
        private int FindInsertionPoint(Point pointToInsert)
        {
            // -1 survives only when ptList is empty, and HandleMouseDown then ignores the click.
            var minIndex = -1;
            var minDistanceToTwoNeighbors = double.MaxValue;
            // Each i stands for the edge from point i-1 to point i. The last pass, i == Count, is
            // the closing edge from the last point back to the first. Returning i inserts the new
            // point between the two ends of that edge, and i == Count appends it after the last
            // point.
            for (var i = 1; i <= ptList.Count; i++)
            {
                var pt1 = ptList[i - 1];
                // The modulo wraps the final edge back to index 0.
                var pt2 = ptList[i % ptList.Count];
                // Scores an edge by the sum of the distances to its two ends. For (0,0), (10,0),
                // (10,10) and a click at (5,1), the first edge scores about 10.2 and the other two
                // about 15.4, so index 1 wins. Because the comparison is strict, a tie keeps the
                // earlier edge.
                var distance = GetEucledianDistance(pointToInsert, pt1) +
                               GetEucledianDistance(pointToInsert, pt2);
                if (distance < minDistanceToTwoNeighbors)
                {
                    minDistanceToTwoNeighbors = distance;
                    minIndex = i;
                }
            }
            return minIndex;
        }

        private static double GetEucledianDistance(Point pt1, Point pt2)
        {
            var dx = pt1.X - pt2.X;
            var dy = pt1.Y - pt2.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }



        /// <summary>
        /// Closes the curve only if it is still open and has at least four points. Closing copies
        /// the points and caches the area. With fewer points the curve stays open, but the base
        /// Stop still runs and sets success.
        /// </summary>
        public override void Stop(bool stoppedByOkButton, out bool success)
        {
            if (ptList.Count >= c_iMinClosedCurvePointCount && bIsCurveOpen)
            {
                bIsCurveOpen = false;
                polygonData.SetPoints(ptList.ToArray());
                curveArea = CountPixels();
            }
            base.Stop(stoppedByOkButton, out success);
        }

        public override void PaintShapes(Graphics g)
        {
            // Draws nothing when the tool is hidden and not being edited, or when there are no
            // points.
            if (!base.IsVisible && !bIsEdited)
            {
                return;
            }
            if (polygonData.Points.Length == 0)
            {
                return;
            }
            Update(polygonData);

            var pointSize = this.PointRectangleSideLength_WithoutBorder;
            var pointCenterOffset = pointSize / 2;

            // The curve is drawn only with two or more points. The open curve is a polyline and
            // the closed one a polygon, both through the Bezier smoothing rather than the raw
            // points.
            if (polygonData.Points.Length > 1)
            {
                var polygon = polygonData.GetBezierPolygon(!bIsCurveOpen);
                var drawablePoints = polygon.Points.Select(v => (PointF)v).ToArray();
                if (bIsCurveOpen)
                {
                    g.DrawLines(linePen, drawablePoints);
                }
                else
                {
                    g.DrawPolygon(linePen, drawablePoints);
                }
            }

            // In edit mode each control point gets a marker: the first is a square and the others
            // are circles, matching the shapes HandleMouseMove uses for hit testing. Each marker
            // is drawn twice, first with the background pen and then with the foreground pen.
            if (bIsEdited)
            {
                for (var i = 0; i < polygonData.Points.Length; ++i)
                {
                    var pt = ToPoint(polygonData.Points[i]);
                    if (i == 0)
                    {
                        g.DrawRectangle(pointBackgroundPen, pt.X - pointCenterOffset, pt.Y - pointCenterOffset, pointSize, pointSize);
                        g.DrawRectangle(pointForegroundPen, pt.X - pointCenterOffset, pt.Y - pointCenterOffset, pointSize, pointSize);
                    }
                    else
                    {
                        g.DrawEllipse(pointBackgroundPen, pt.X - pointCenterOffset, pt.Y - pointCenterOffset, pointSize, pointSize);
                        g.DrawEllipse(pointForegroundPen, pt.X - pointCenterOffset, pt.Y - pointCenterOffset, pointSize, pointSize);
                    }
                }
            }

        }
        private static Vector ToVector(Point pt) => new Vector(pt.X, pt.Y);
        /// <summary>
        /// Rounds to the nearest pixel, so drawn markers can sit up to half a pixel from the stored
        /// Vector.
        /// </summary>
        private static Point ToPoint(Vector vector) => new Point((int)Math.Round(vector.X), (int)Math.Round(vector.Y));
        /// <summary>
        /// Draws the crown area as a label at the centre of gravity. This happens only for a closed
        /// curve that is not being edited and whose area converts with the scale last stored by
        /// TryGetCurveAreaInSI.
        /// </summary>
        public override void PaintText(Graphics g)
        {
            if (!base.IsVisible && !bIsEdited)
            {
                return;
            }
            if (polygonData.Points.Length == 0 || bIsCurveOpen || bIsEdited || !TryGetCurveAreaInSI(dLengthOfAPixelInSI, out var dArea))
            {
                return;
            }

            var center = CenterOfGravity;
            // The SI area is converted to the current measurement system of unitGroup, formatted
            // with at most one decimal, and a "2" in the unit symbol becomes a superscript ².
            var unitsValue = unitGroup.ConvertToUnit(unitsService.MeasurementSystem, dArea);
            var unitsValue_str = unitsValue.ToString("0.#", WinFormsUtils.NumberCulture) + " " + unitsService.GetSymbol(unitGroup)?.Replace("2", "²");
            var bisStringPartlyDraggable = false;

            // The label colour is LinePenColor passed through Multiply with 0.6.
            stringRenderer.DrawText(g, unitsValue_str, bisStringPartlyDraggable, center, out _, Multiply(LinePenColor, 0.6f));
        }

        /// <summary>
        /// In the Normal state, AddOrDrag appends a point only while the curve is open, and
        /// InsertOrDrag inserts at the best-fitting edge whether the curve is open or closed. In
        /// the Hovering state, any mode other than Delete starts a drag, and the point moves only
        /// on mouse-up. Delete instead removes the hovered point. When the cursor should not
        /// change, default is returned.
        /// </summary>
        public override Cursor HandleMouseDown(Point absolutePt, out bool bNeedsToPaint)
        {
            bNeedsToPaint = false;
            if (state == CursorState.Normal)
            {
                if (clickMode == ClickMode.AddOrDrag && bIsCurveOpen)
                {
                    ptList.Add(absolutePt);
                    polygonData.SetPoints(ptList.ToArray());
                    bNeedsToPaint = true;
                }
                else if (clickMode == ClickMode.InsertOrDrag)
                {
                    var insertionPoint = FindInsertionPoint(absolutePt);
                    if (insertionPoint != -1)
                    {
                        ptList.Insert(insertionPoint, absolutePt);
                        polygonData.SetPoints(ptList.ToArray());
                        // The outline changed, so the cached area is marked stale.
                        curveArea = -1;
                        bNeedsToPaint = true;
                    }
                }
            }
            else if (state == CursorState.Hovering)
            {
                if (clickMode != ClickMode.Delete)
                {
                    state = CursorState.Dragging;
                    // The area is invalidated now because HandleMouseUp moves the point without
                    // touching the cache.
                    curveArea = -1;
                    return draggingCursor;
                }
                else
                {
                    // Removal shifts the later indices, so the hovered index is cleared and the
                    // state drops to Normal until the next mouse move hits a point again.
                    ptList.RemoveAt(iIndexHoveredOver);
                    polygonData.SetPoints(ptList.ToArray());
                    iIndexHoveredOver = -1;
                    state = CursorState.Normal;
                    curveArea = -1;
                    bNeedsToPaint = true;
                    return bIsCurveOpen ? normalOpenCursor : normalClosedCursor;
                }
            }

            return default;
        }

        /// <summary>
        /// Outside a drag, tests every point in order and stops at the first hit: point 0 by a
        /// square test and the others by a circle test, using the side length with border. A hit
        /// stores the index and enters Hovering. A miss resets to Normal with the open-curve or
        /// closed-curve cursor. During a drag nothing moves here and default is returned.
        /// </summary>
        public override Cursor HandleMouseMove(Point absolutePt, out bool bNeedsToPaint)
        {
            bNeedsToPaint = false;
            if (state != CursorState.Dragging)
            {
                var rect = PointRectangleSideLength_WithBorder;
                for (var i = 0; i < polygonData.Points.Length; ++i)
                {
                    var pt = (PointF)polygonData.Points[i];
                    if (i == 0)
                    {
                        if (IsWithinRectangle(pt, absolutePt, rect))
                        {
                            iIndexHoveredOver = i;
                            state = CursorState.Hovering;
                            return hoveringCursor;
                        }
                    }
                    else
                    {
                        if (IsWithinCircle(pt, absolutePt, rect))
                        {
                            iIndexHoveredOver = i;
                            state = CursorState.Hovering;
                            return hoveringCursor;
                        }
                    }
                }
                iIndexHoveredOver = -1;
                state = CursorState.Normal;
                return bIsCurveOpen ? normalOpenCursor : normalClosedCursor;
            }
            return default;
        }
        /// <summary>
        /// Ends a drag by writing the release position into the dragged point and returning to
        /// Hovering. Any other mouse-up changes nothing.
        /// </summary>
        public override Cursor HandleMouseUp(Point absolutePt, out bool bNeedsToPaint)
        {
            if (state == CursorState.Dragging)
            {
                ptList[iIndexHoveredOver] = absolutePt;
                polygonData.SetPoints(ptList.ToArray());
                state = CursorState.Hovering;
                bNeedsToPaint = true;
                return hoveringCursor;
            }
            bNeedsToPaint = false;
            return default;
        }

        /// <summary>
        /// Maps each control point through the delegate, then rebuilds polygonData and invalidates
        /// the cached area.
        /// </summary>
        public override void ApplyTransform(CoordinateTransformDelegate transform)
        {
            for (var i = 0; i < ptList.Count; ++i)
            {
                ptList[i] = transform(ptList[i]);
            }
            polygonData.SetPoints(ptList.ToArray());
            curveArea = -1;
        }

        public override PictureBoxAlgorithmType Type => PictureBoxAlgorithmType.TreeCrown;

        /// <summary>
        /// Settings key for the serialized array of control points.
        /// </summary>
        private const string c_sPoints = "Points";

        /// <summary>
        /// Writes the base settings plus one serialized object per control point, in order. Whether
        /// the curve is open is not stored, because the setter works it out from the point count.
        /// </summary>
        public override SettingObject SerializedState {
            get {
                var settings = base.SerializedState;
                var points = settings.AddArrayOfObjects(c_sPoints);
                foreach (var pt in ptList) {
                    points.Add(Serialize(pt));
                }
                return settings;
            }
            // Resets the interaction state, clears the points and invalidates the area before
            // reading. A stored list of four or more points comes back closed, and a null value
            // leaves an empty open curve. polygonData is rebuilt and given the image size in both
            // cases.
            protected set {
                base.SerializedState = value;
                state = CursorState.Normal;
                iIndexHoveredOver = -1;
                ptList.Clear();
                curveArea = -1;
                if (value != null) {
                    // The settings must contain a Points array of objects; otherwise Ensure.That
                    // rejects them.
                    Zennorio.ArborSonic3D.Utils.Validation.Ensure.That(value, nameof(value), SettingConditions.ContainsArray, c_sPoints, nameof(c_sPoints), SettingNodeType.Object, "SettingNodeType.Object");
                    var points = value.GetArrayOfObjects(c_sPoints);
                    bIsCurveOpen = points.Count < c_iMinClosedCurvePointCount;
                    foreach (var pt in points) {
                        ptList.Add(DeserializePoint(pt));
                    }
                }
                else {
                    bIsCurveOpen = true;
                }
                polygonData.SetPoints(ptList.ToArray());
                Update(polygonData);
            }
        }
        /// <summary>
        /// Computes the area lazily when the cache is -1. An open curve caches 0, and that value
        /// stays until something sets the cache back to -1.
        /// </summary>
        private double CurveArea
        {
            get
            {
                if (curveArea == -1)
                {
                    curveArea = CountPixels();
                }
                return curveArea;
            }
        }
        /// <summary>
        /// Stores the scale for PaintText and Points, then converts square pixels to square metres
        /// by multiplying by the scale twice. For example, 2500 px² at 0.02 m per pixel gives 2500
        /// × 0.0004 = 1 m². Returns false with 0 when the curve has no area, such as when it is
        /// open, or when the scale is 0 or NaN.
        /// </summary>
        public bool TryGetCurveAreaInSI(double dLengthOfAPixelInSI, out double dCurveAreaInSI)
        {
            this.dLengthOfAPixelInSI = dLengthOfAPixelInSI;
            var area = CurveArea;
            if (area == 0 || this.dLengthOfAPixelInSI == 0 || double.IsNaN(this.dLengthOfAPixelInSI))
            {
                dCurveAreaInSI = 0;
                return false;
            }
            dCurveAreaInSI = area * this.dLengthOfAPixelInSI * this.dLengthOfAPixelInSI;
            return true;
        }

        public PointF CenterOfGravity {
            get {
                if (bIsCurveOpen) {
                    return PointF.Empty;
                }
                return CalculatePreciseCenterOfGravity();
            }
        }
        public float TextOutlinePenWidth {
            get => stringRenderer.TextOutlinePenWidth;
            set => stringRenderer.TextOutlinePenWidth = value;
        }
        public float FontSize {
            get => stringRenderer.FontSize;
            set => stringRenderer.FontSize = value;
        }
        /// <summary>
        /// Null unless the curve has area and a valid scale was stored by an earlier
        /// TryGetCurveAreaInSI call. Otherwise returns the control points rounded to whole pixels.
        /// </summary>
        public Point[] Points => (CurveArea == 0 || dLengthOfAPixelInSI == 0 || double.IsNaN(dLengthOfAPixelInSI)) ? (null) : (polygonData.Points.Select(ToPoint).ToArray());
        /// <summary>
        /// Counts the control points whether or not the curve is closed.
        /// </summary>
        public int ActualPointCount => ptList.Count;

        /// <summary>
        /// Pairs the control points as Vectors with the image size. Every geometry helper works on
        /// the Bezier-smoothed polygon, not on the raw points.
        /// </summary>
        private sealed class PolygonData
        {
            internal PolygonData() { }

            internal Vector[] Points { get; set; }
            internal Size ImageSize { get; set; }

            internal void SetPoints(Point[] array)
            {
                // A null array leaves Points null rather than empty.
                Points = array?.Select(TreeCrownAlgorithm.ToVector).ToArray();
            }

            /// <summary>
            /// Intersects the crown with a horizontal band in image coordinates, where y grows
            /// downwards. When both bounds are zero or less, the band covers the full image height.
            /// Otherwise it runs from the smaller bound to the larger plus one, capped at the image
            /// height; for example, 40 and 10 in a 300-pixel-high image give 10 to 41.
            /// </summary>
            internal double CalculateAreaWithPolygon(double slicePixelHeightMin, double slicePixelHeightMax, out ImagePoint sliceCenterOfMass_Pixel)
            {
                double minY, maxY;
                if (slicePixelHeightMin <= 0 && slicePixelHeightMax <= 0)
                {
                    minY = 0;
                    maxY = this.ImageSize.Height;
                }
                else
                {
                    minY = Math.Min(slicePixelHeightMin, slicePixelHeightMax);
                    maxY = Math.Min(this.ImageSize.Height, Math.Max(slicePixelHeightMin, slicePixelHeightMax) + 1f);
                }
                var treePolygon = GetBezierPolygon();
                var minX = (int)Math.Floor(treePolygon.Points.Min(pt => pt.X));
                var maxX = (int)Math.Ceiling(treePolygon.Points.Max(pt => pt.X));

                // The band is widened to the crown's own x-range when that extends past the image,
                // so parts of the crown outside the frame are still counted.
                var slicePolygon = new Polygon(new []
                {
                    new Vector(Math.Min(0, minX), minY),
                    new Vector(Math.Max(this.ImageSize.Width, maxX), minY),
                    new Vector(Math.Max(this.ImageSize.Width, maxX), maxY),
                    new Vector(Math.Min(0, minX), maxY),
                });
                var intersections = treePolygon.PolygonIntersect(slicePolygon);
                if (intersections == null || intersections.Count == 0)
                {
                    sliceCenterOfMass_Pixel = ImagePoint.Zero;
                    return 0;
                }
                // A crown cut by the band can give several pieces; their areas are summed.
                var area = intersections.Sum(polygon => polygon.Area());

                // The slice centre is the plain average of the centres of the pieces, not weighted
                // by their areas. If any piece has no centre, NaN makes the whole slice report
                // zero area.
                var avgX = intersections.Average(p => p.CenterOfMass()?.X ?? double.NaN);
                var avgY = intersections.Average(p => p.CenterOfMass()?.Y ?? double.NaN);
                if (double.IsNaN(avgY) || double.IsNaN(avgX))
                {
                    sliceCenterOfMass_Pixel = ImagePoint.Zero;
                    return 0;
                }
                sliceCenterOfMass_Pixel = new ImagePoint(avgX, avgY);

                return area;
            }

            internal double CalculateTotalAreaWithPolygon()
            {
                var polygon = GetBezierPolygon();
                var area = polygon.Area();
                return area;
            }
            /// <summary>
            /// Moves each point by half a pixel to the pixel centre before smoothing with parameter
            /// 0.5. The closed flag lets the open curve be drawn without joining its ends.
            /// </summary>
            internal Polygon GetBezierPolygon(bool closed = true)
            {
                var intPolygon = new Polygon(Points.Select(v => new Vector(v.X + 0.5, v.Y + 0.5)).ToArray());
                var bezierPolygon = Polygon.GetBezierCurve(intPolygon, 0.5, closed);
                return bezierPolygon;
            }
            /// <summary>
            /// Casts a ray 100000 pixels long from the trunk bottom towards yellowTop and takes the
            /// crossing with the outline nearest the trunk bottom. The result is trunkBottom.Y
            /// minus the hit's Y, so a hit 180 pixels higher in the image (500 versus 320) gives
            /// 180. No hit, or a hit below the trunk bottom, gives NaN.
            /// </summary>
            internal double GetCrownTrunkIntersectionHeight(Point trunkBottom, Point yellowTop)
            {
                var vector = (Vector)yellowTop - (Vector)trunkBottom;
                var vectorNormalized = vector.Normalize();
                var pointOnTrunk = (Vector)trunkBottom + 100000 * vectorNormalized;
                var polygon = GetBezierPolygon();
                var intersections = polygon.LineInsersect((Vector)trunkBottom, pointOnTrunk);
                if (intersections != null && intersections.Count > 0)
                {
                    var closestToTrunkBottom = intersections.OrderBy(v => (v - (Vector)trunkBottom).Length).ToList();
                    var intersection = closestToTrunkBottom[0];
                    // the levels are inverted since we are using the Cartesian coordinate system (the origin is at the bottom)
                    if (trunkBottom.Y - intersection.Y < 0)
                    {
                        return double.NaN;
                    }
                    return trunkBottom.Y - intersection.Y;
                }
                return double.NaN;
            }
            /// <summary>
            /// Sorts the outline by image y in ascending order, so `lowest` gets the smallest y,
            /// which is the topmost point on screen, and `highest` the bottommost. An empty outline
            /// returns sentinel y values of int.MaxValue and int.MinValue.
            /// </summary>
            internal void FindHighestLowestPointsInBezier(out Vector lowest, out Vector highest)
            {
                var polygon = GetBezierPolygon();
                if ((polygon.Points?.Count ?? 0) == 0)
                {
                    lowest = new Vector(0, int.MaxValue);
                    highest = new Vector(0, int.MinValue);
                    return;
                }
                var ordered = polygon.Points.OrderBy(pt => pt.Y);
                lowest = ordered.First();
                highest = ordered.Last();
            }

            /// <summary>
            /// Falls back to (0,0) when the outline is empty or has no centre of mass.
            /// </summary>
            internal void CalculateCenterOfGravityPolygon(out Vector center)
            {
                var polygon = GetBezierPolygon();
                if ((polygon.Points?.Count ?? 0) == 0)
                {
                    center = new Vector(0, 0);
                    return;
                }
                center = polygon.CenterOfMass() ?? new Vector(0, 0);
            }
        }
        public enum ClickMode { AddOrDrag, InsertOrDrag, Delete }
        /// <summary>
        /// Rejects values outside the enum, such as a cast integer, with ArgumentException.
        /// </summary>
        public ClickMode Mode
        {
            get { return clickMode; }
            set
            {
                if (!Enum.IsDefined(typeof(ClickMode), value)) {
                    throw new ArgumentException();
                }
                clickMode = value;
            }
        }

        /// <summary>
        /// Requires a closed curve. Builds a separate PolygonData with the same image size holding
        /// every point rotated about the trunk bottom by the straightening matrix, so the drawn
        /// outline is left as it is. The trunk bottom is passed unrotated because it is the centre
        /// of rotation.
        /// </summary>
        public IAreaCalculator GetCrownAreaCalculator(double crownBottom, double pixelLengthInSI, 
            Point trunkBottomPixelPos, Point yellowTopPixelPos,  GeneralMatrix straighteningMatrix)
        {
            if (bIsCurveOpen) {
                throw new InvalidOperationException("Please finish drawing the crown first!");
            }
        
            var rotatedPolygonData = new PolygonData();
            Update(rotatedPolygonData);

            rotatedPolygonData.Points = polygonData.Points.Select(pt => Rotate(straighteningMatrix, ToVector((Point)pt), ToVector(trunkBottomPixelPos))).ToArray();
            // The yellow top is rotated with the Point overload, so it is rounded to whole pixels.
            var rotatedYellowTopPixelPos = Rotate(straighteningMatrix, yellowTopPixelPos, trunkBottomPixelPos);

            var rotatedSliceCalculator = new CrownAreaProvider(rotatedPolygonData, pixelLengthInSI,
                trunkBottomPixelPos, rotatedYellowTopPixelPos);

            return rotatedSliceCalculator;

        }

        /// <summary>
        /// Requires a closed curve. The provider gets its own copy of the points array, and
        /// SetPoints replaces polygonData.Points with a new array rather than changing it, so later
        /// edits do not reach the provider.
        /// </summary>
        internal ICrownModel GetCrownAreaOnlyCalculator(double pixelLengthInSI)
        {
            if (bIsCurveOpen) {
                throw new InvalidOperationException("Please finish drawing the crown first!");
            }

            var polygonDataCopy = new PolygonData();
            Update(polygonDataCopy);
            polygonDataCopy.Points = polygonData.Points.ToArray();

            return new CrownAreaOnlyProvider(polygonDataCopy, pixelLengthInSI);

        }
        /// <summary>
        /// Pixel position with y growing upwards. FromImage flips against the image height, so in a
        /// 600-pixel-high image an image y of 450 becomes 150. The explicit conversion from Point
        /// copies the coordinates without flipping.
        /// </summary>
        public struct DescartesPoint
        {
            public double X { get; }
            public double Y { get; }

            public DescartesPoint(double x, double y)
            {
                this.X = x;
                this.Y = y;
            }

            public static DescartesPoint FromImage(Point pt, Size imageSize)
            {
                return new DescartesPoint(pt.X, imageSize.Height - pt.Y);
            }
            public static DescartesPoint FromImage(ImagePoint pt, Size imageSize)
            {
                return new DescartesPoint(pt.X, imageSize.Height - pt.Y);
            }

            public static explicit operator DescartesPoint(Point pt)
            {
                return new DescartesPoint(pt.X, pt.Y);
            }
            public static implicit operator Point(DescartesPoint pt)
            {
                return new Point((int)Math.Round(pt.X), (int)Math.Round(pt.Y));
            }

            public static readonly ImagePoint Zero = new ImagePoint(0, 0);
        }
        /// <summary>
        /// Pixel position with y growing downwards. FromDescartes applies the same flip, which is
        /// its own inverse. The conversion to Point rounds each coordinate.
        /// </summary>
        public struct ImagePoint
        {
            public double X { get; }
            public double Y { get; }

            public ImagePoint(double x, double y)
            {
                this.X = x;
                this.Y = y;
            }

            public static ImagePoint FromDescartes(Point pt, Size imageSize)
            {
                return new ImagePoint(pt.X, imageSize.Height - pt.Y);
            }
            public static ImagePoint FromDescartes(DescartesPoint pt, Size imageSize)
            {
                return new ImagePoint(pt.X, imageSize.Height - pt.Y);
            }

            public static explicit operator ImagePoint(Point pt)
            {
                return new ImagePoint(pt.X, pt.Y);
            }
            public static implicit operator Point(ImagePoint pt)
            {
                return new Point((int)Math.Round(pt.X), (int)Math.Round(pt.Y));
            }

            public static readonly ImagePoint Zero = new ImagePoint(0, 0);
        }

        /// <summary>
        /// Moves the origin to imageOrigin and negates y. With origin (100,500), pixel (130,420)
        /// becomes (30,80). ToImage below undoes this exactly.
        /// </summary>
        internal static PointF ToDescartes(PointF imagePixel, PointF imageOrigin)
        {
            imagePixel = new PointF(imagePixel.X - imageOrigin.X, imagePixel.Y - imageOrigin.Y);
            return new PointF(imagePixel.X, -imagePixel.Y);
        }
        internal static Vector ToDescartes(Vector imagePixel, Vector imageOrigin)
        {
            imagePixel = new Vector(imagePixel.X - imageOrigin.X, imagePixel.Y - imageOrigin.Y);
            return new Vector(imagePixel.X, -imagePixel.Y);
        }
        private static PointF ToImage(PointF descartesCoords, PointF imageOrigin)
        {
            descartesCoords = new PointF(descartesCoords.X, -descartesCoords.Y);
            return new PointF(descartesCoords.X + imageOrigin.X, descartesCoords.Y + imageOrigin.Y);
        }
        private static Vector ToImage(Vector descartesCoords, Vector imageOrigin)
        {
            descartesCoords = new Vector(descartesCoords.X, -descartesCoords.Y);
            return new Vector(descartesCoords.X + imageOrigin.X, descartesCoords.Y + imageOrigin.Y);
        }
        /// <summary>
        /// Rotation is done in y-up coordinates around the trunk bottom by
        /// TreeTiltAlgorithm.Transform, then mapped back to image coordinates and rounded to whole
        /// pixels.
        /// </summary>
        internal static Point Rotate(GeneralMatrix straighteningMatrix, Point pt, Point trunkBottomPixelPos)
        {
            var origin = new PointF(trunkBottomPixelPos.X, trunkBottomPixelPos.Y);
            var ptDescartes = ToDescartes(pt, origin);
            ptDescartes = TreeTiltAlgorithm.Transform(straighteningMatrix, ptDescartes);
            var ptRotated = ToImage(ptDescartes, origin);
            return new Point((int)Math.Round(ptRotated.X), (int)Math.Round(ptRotated.Y));
        }
        internal static Vector Rotate(GeneralMatrix straighteningMatrix, Vector pt, Vector trunkBottomPixelPos)
        {
            var ptDescartes = ToDescartes(pt, trunkBottomPixelPos);
            ptDescartes = TreeTiltAlgorithm.Transform(straighteningMatrix, ptDescartes);
            var ptRotated = ToImage(ptDescartes, trunkBottomPixelPos);
            return ptRotated;
        }

        /// <summary>
        /// Answers area and height questions about the straightened crown, with heights in metres
        /// above the trunk bottom measured upwards. The constructor fixes the crown's bottom and
        /// top heights once, so later edits to the drawing do not affect an existing instance.
        /// </summary>
        private class CrownAreaProvider : IAreaCalculator, ICrownModel, ICrownBottomCalculator
        {
            private readonly PolygonData rotatedPolygon;
            private readonly double pixelInMeter;
            private readonly DescartesPoint crownTopPos_Pixel;
            private readonly DescartesPoint crownBottomPos_Pixel;
            private readonly DescartesPoint ground_Pixel;
            private readonly double crownBottomHeight_DescartesSI;
            private readonly double crownTopHeight_DescartesSI;
            private readonly ImagePoint trunkBottomInPixels;
            private readonly ImagePoint rotatedYellowTopInPixels;

            internal CrownAreaProvider(PolygonData rotatedPolygon, double lengthOfAPixelInSI, Point trunkBottomPixelPos, Point rotatedYellowTopPixelPos)
            {
                if (rotatedPolygon == null)
                {
                    throw new ArgumentNullException();
                }
                // A zero scale is accepted; NaN, infinite or negative scales are rejected.
                if (double.IsNaN(lengthOfAPixelInSI) || double.IsInfinity(lengthOfAPixelInSI) || lengthOfAPixelInSI < 0)
                {
                    throw new ArgumentOutOfRangeException("Invalid pixel SI length: " + lengthOfAPixelInSI.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
                this.rotatedPolygon = rotatedPolygon;
                this.pixelInMeter = lengthOfAPixelInSI;
                this.trunkBottomInPixels = (ImagePoint)trunkBottomPixelPos;
                this.rotatedYellowTopInPixels = (ImagePoint)rotatedYellowTopPixelPos;

                // The first out value is the smallest image y, which is the crown top, so the
                // names swap on purpose here.
                this.rotatedPolygon.FindHighestLowestPointsInBezier(out var crownTopPos_rotatedImage, out var crownBottomPos_rotatedImage);
                ground_Pixel = DescartesPoint.FromImage(trunkBottomPixelPos, this.rotatedPolygon.ImageSize);
                crownTopPos_Pixel = DescartesPoint.FromImage((Point)crownTopPos_rotatedImage, this.rotatedPolygon.ImageSize);
                crownBottomPos_Pixel = DescartesPoint.FromImage((Point)crownBottomPos_rotatedImage, this.rotatedPolygon.ImageSize);

                // Heights are differences of y-up pixel values times the scale. With image height
                // 600, ground at image y 550 (50), crown bottom at 400 (200), crown top at 100
                // (500) and 0.01 m per pixel, the crown is 3 m long, starts at 1.5 m and ends at
                // 4.5 m.
                var crownLength = Coordinate.ToLengthInSI(crownTopPos_Pixel.Y - crownBottomPos_Pixel.Y, this.pixelInMeter);
                this.crownBottomHeight_DescartesSI = Coordinate
                    .ToLengthInSI(crownBottomPos_Pixel.Y - ground_Pixel.Y, this.pixelInMeter);
                this.crownTopHeight_DescartesSI = this.crownBottomHeight_DescartesSI + crownLength;
            }
            public double MinHeightInMeters => crownBottomHeight_DescartesSI;
            public double MaxHeightInMeters => crownTopHeight_DescartesSI;

            /// <summary>
            /// Equal bounds give zero area with the centre at that height. A reversed range throws
            /// ArgumentException storing both values. Otherwise both bounds are clamped to the
            /// crown in y-up pixels, flipped to image rows, and the band area is converted to m².
            /// </summary>
            public double GetAreaBetween(double sliceMinHeight, double sliceMaxHeight, out double sliceCenterOfMassHeight) {
                if (sliceMinHeight == sliceMaxHeight) {
                    sliceCenterOfMassHeight = sliceMinHeight;
                    return 0;
                }
                if (sliceMinHeight > sliceMaxHeight) {
                    throw new ArgumentException().Store(nameof(sliceMinHeight), sliceMinHeight).Store(nameof(sliceMaxHeight), sliceMaxHeight);
                }
                var sliceLength = sliceMaxHeight - sliceMinHeight;

                // represent both ends of the slices using the descartes coordinate system
                var pixelSliceBegin = Math.Max(crownBottomPos_Pixel.Y, ground_Pixel.Y + Coordinate
                    .ToLengthInPixels(sliceMinHeight, pixelInMeter));
                // Continuing the constructor example, a slice from 2 m to 3 m starts at max(200,
                // 50 + 200) = 250 and ends at min(500, 250 + 100) = 350. Flipping these gives
                // image rows 250 to 350.
                var pixelSliceEnd = Math.Min(crownTopPos_Pixel.Y, pixelSliceBegin + Coordinate.ToLengthInPixels(sliceLength, pixelInMeter));
                // the flipping mirrors the Y coordinate, but the calculations are possible because the 
                // mirroring is calculated relative to the image height, instead of 0
                var maxY =  Coordinate.FlipCoordinateSystem(new Vector(0, pixelSliceBegin), rotatedPolygon.ImageSize).Y;
                var minY = Coordinate.FlipCoordinateSystem(new Vector(0, pixelSliceEnd), rotatedPolygon.ImageSize).Y;

                var areaPixel = rotatedPolygon.CalculateAreaWithPolygon(minY, maxY, out var areaCenter);
                var sliceCenterOfMass_PixelHeight = Coordinate.FlipCoordinateSystem(new Vector(0, areaCenter.Y), rotatedPolygon.ImageSize).Y;

                var area = areaPixel * pixelInMeter * pixelInMeter;

                // The centre of the slice is flipped back to y-up pixels and converted into metres
                // above the ground.
                var sliceCenterOfMass = Coordinate.ToLengthInSI(sliceCenterOfMass_PixelHeight - ground_Pixel.Y, pixelInMeter);
                // if we have very small slice (a slice below 3 pixels of height), we cannot calculate a reliable center of mass using a formula
                // thus we are going to consider that the height will be in the middle of the slice
                if (pixelSliceEnd - pixelSliceBegin < 3) {
                    sliceCenterOfMassHeight = sliceMinHeight + (sliceMaxHeight - sliceMinHeight) / 2;
                }
                else {
                    sliceCenterOfMassHeight = sliceCenterOfMass;
                }
                return area;
            }

            /// <summary>
            /// Measures the slice from the crown bottom to the crown top, always returns true and
            /// discards the centre height.
            /// </summary>
            public bool TryGetTotalArea(out double areaInSquareMeters) {
                areaInSquareMeters = GetAreaBetween(MinHeightInMeters, MaxHeightInMeters, out _);
                return true;
            }
            
            /// <summary>
            /// Measures from the trunk bottom along the rotated trunk line to the first crossing
            /// with the outline. Returns null when there is no crossing, or when it is at or below
            /// the trunk bottom. Otherwise returns that pixel height times the scale.
            /// </summary>
            public double? CrownBottomHeightInMeters{
                get
                {
                    var crownBottomHeight = this.rotatedPolygon.GetCrownTrunkIntersectionHeight(this.trunkBottomInPixels, this.rotatedYellowTopInPixels);
                    if (double.IsNaN(crownBottomHeight) || double.IsInfinity(crownBottomHeight) || crownBottomHeight <= 0)
                    {
                        return null;
                    }
                    return crownBottomHeight * this.pixelInMeter;
                }
            }

            /// <summary>
            /// The y flip is its own inverse, which is why ToDescartes and ToImage share one
            /// implementation. The length conversions multiply or divide by the length of one
            /// pixel.
            /// </summary>
            internal static class Coordinate
            {
                public static Point ToDescartes(Point pt, Size imageSize)
                {
                    return FlipCoordinateSystem(pt, imageSize);
                }
                public static Point ToImage(Point pt, Size imageSize)
                {
                    return FlipCoordinateSystem(pt, imageSize);
                }
                public static Point FlipCoordinateSystem(Point pt, Size imageSize)
                {
                    return new Point(pt.X, imageSize.Height - pt.Y);
                }
                public static Vector FlipCoordinateSystem(Vector pt, Size imageSize)
                {
                    return new Vector(pt.X, imageSize.Height - pt.Y);
                }
                public static double ToLengthInSI(double lengthInPixels, double onePixelLengthInSI)
                {
                    return lengthInPixels * onePixelLengthInSI;
                }
                public static double ToLengthInPixels(double lengthInSI, double onePixelLengthInSI)
                {
                    return lengthInSI / onePixelLengthInSI;
                }
            }
        }
        /// <summary>
        /// Reports only the total crown area: the area in square pixels of the unrotated Bezier
        /// outline times the scale squared. TryGetTotalArea always returns true.
        /// </summary>
        private class CrownAreaOnlyProvider : ICrownModel
        {
            private readonly PolygonData polygon;
            private readonly double pixelInMeter;

            internal CrownAreaOnlyProvider(PolygonData crownPolygon, double pixelInMeter)
            {
                this.polygon = crownPolygon ?? throw new ArgumentNullException(nameof(crownPolygon));
                this.pixelInMeter = pixelInMeter;
            }

            public bool TryGetTotalArea(out double areaInSquareMeters) {
                areaInSquareMeters = GetArea();
                return true;
            }

            /// <returns>Area in square meters.</returns>
            private double GetArea()
            {
                var areaPixel = this.polygon.CalculateTotalAreaWithPolygon();
                var area = areaPixel * this.pixelInMeter * this.pixelInMeter;
                return area;
            }
        }
    }
}
