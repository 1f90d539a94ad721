/*
 * Lets the user place, drag and measure a single two-point line on a picture box. A small cursor
 * state machine links the mouse handlers: a move over a point's handle sets Hovering, a press
 * while Hovering sets Dragging, and the release drops the point and returns to Hovering. Presses
 * in Normal state add points until there are two. The Try* variants return whether the event was
 * consumed, so derived classes can run their own hit tests on unhandled events. The cached length
 * uses -1 to mean "recompute", and the serialized state round-trips the point list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Model.Math;

namespace Zennorio.Evaluation
{
    public abstract class LineLengthAlgorithm : LineAlgorithmBase
    {
        private const string c_sPoints = "Points";

        /// <summary>
        /// Minimum pixel spacing that new or dragged points must keep from existing points.
        /// </summary>
        protected abstract double MinPointDistance { get; }

        protected CursorState state;
        private readonly System.Windows.Forms.Cursor normalOpenCursor = System.Windows.Forms.Cursors.Cross;
        private readonly System.Windows.Forms.Cursor normalClosedCursor = System.Windows.Forms.Cursors.Arrow;
        protected readonly System.Windows.Forms.Cursor hoveringCursor = System.Windows.Forms.Cursors.Hand;
        private readonly System.Windows.Forms.Cursor draggingCursor = System.Windows.Forms.Cursors.SizeAll;
        /// <summary>
        /// Holds zero, one or two points, and never more, because new points are only added while
        /// fewer than two exist.
        /// </summary>
        private Point[] ptArray;
        /// <summary>
        /// Index of the point under the cursor, or -1; HandleMouseUp uses it to pick the point to
        /// move.
        /// </summary>
        private int iIndexHoveredOver = -1;
        /// <summary>
        /// Cached length; a value of zero or less makes LineLength recompute it.
        /// </summary>
        private float fLineLength;

        public LineLengthAlgorithm(Color lineColor)
        {
            ptArray = new Point[0];
            linePen = new Pen(lineColor);
        }

        protected bool IsMeasureable
            => ptArray.Length == 2;

        protected float MeasureLength()
        {
            if (IsMeasureable)
            {
                return MeasureLength(ptArray[0], ptArray[1]);
            }
            return 0;
        }

        protected PointF CalculateLineCenter(double offset)
        {
            if (IsMeasureable)
            {
                return CalculateLineCenter(ptArray[0], ptArray[1], offset);
            }
            return PointF.Empty;
        }

        /// <summary>
        /// Swaps the points so index 0 holds the larger Y, which LineBottom relies on, then caches
        /// the length before the base class finishes.
        /// </summary>
        public override void Stop(bool stoppedByOkButton, out bool success)
        {
            if (IsMeasureable)
            {
                if (ptArray[0].Y < ptArray[1].Y)
                {
                    Point t = ptArray[0];
                    ptArray[0] = ptArray[1];
                    ptArray[1] = t;
                }
                fLineLength = MeasureLength(ptArray[0], ptArray[1]);
            }

            base.Stop(stoppedByOkButton, out success);
        }

        public override void PaintShapes(Graphics g)
        {
            // Handles are drawn only while editing, with the background pen first and the
            // foreground pen on top, at the same square.
            if (IsVisible || bIsEdited)
            {
                if (ptArray.Length != 0)
                {
                    float side = PointRectangleSideLength_WithoutBorder;
                    float sideHalf = side / 2.0f;

                    if (IsMeasureable)
                    {
                        g.DrawLine(linePen, ptArray[0], ptArray[1]);
                    }


                    if (bIsEdited)
                    {
                        for (int i = 0; i < ptArray.Length; i++)
                        {
                            Point pt = ptArray[i];
                            g.DrawRectangle(pointBackgroundPen, pt.X - sideHalf, pt.Y - sideHalf, side, side);
                            g.DrawRectangle(pointForegroundPen, pt.X - sideHalf, pt.Y - sideHalf, side, side);
                        }
                    }
                }
            }
        }

        public override Cursor HandleMouseDown(Point absolutePt, out bool bNeedsToPaint)
        {
            TryHandleMouseDown(absolutePt, out bNeedsToPaint, out Cursor cursor);
            return cursor;
        }

        /// <summary>
        /// Returns true when the press was consumed. In Normal state a press adds a point only if
        /// the line is incomplete and the press is not within MinPointDistance of an existing
        /// point. A rejected press returns false with a null cursor.
        /// </summary>
        protected bool TryHandleMouseDown(Point absolutePt, out bool bNeedsToPaint, out Cursor cursor)
        {
            bNeedsToPaint = false;

            if (state == CursorState.Normal)
            {
                if (!IsMeasureable && !PictureBoxAlgorithmBase.IsCloseToPoints(ptArray, absolutePt, MinPointDistance, -1))
                {
                    // Growing 0 to 1 puts the click at index 0; growing 1 to 2 keeps the old point
                    // at 0 and appends the click at 1.
                    Point[] newPoints = new Point[ptArray.Length + 1];
                    if (ptArray.Length == 1)
                    {
                        newPoints[0] = ptArray[0];
                    }

                    if (newPoints.Length == 2)
                    {
                        newPoints[1] = absolutePt;
                    }
                    else
                    {
                        newPoints[0] = absolutePt;
                    }

                    ptArray = newPoints;
                    bNeedsToPaint = true;
                    cursor = null;
                    return true;
                }
            }
            else if (state == CursorState.Hovering)
            {
                // Starting a drag invalidates the cached length because the point will move on
                // release.
                state = CursorState.Dragging;
                fLineLength = -1;
                cursor = draggingCursor;
                return true;
            }

            cursor = null;
            return false;
        }

        public override Cursor HandleMouseMove(Point absolutePt, out bool bNeedsToPaint)
        {
            TryHandleMouseMove(absolutePt, out bNeedsToPaint, out Cursor cursor);
            return cursor;
        }

        /// <summary>
        /// Hit-tests a square of side PointRectangleSideLength_WithBorder centred on each point,
        /// and the first match wins. When nothing is hit, it still sets the normal cursor but
        /// returns true only while the line is incomplete, so a derived class gets the event once
        /// both points exist. While dragging nothing moves; the point jumps only on mouse up.
        /// </summary>
        protected bool TryHandleMouseMove(Point absolutePt, out bool bNeedsToPaint, out Cursor cursor)
        {
            bNeedsToPaint = false;

            if (state != CursorState.Dragging)
            {
                float halfSquareSide = PointRectangleSideLength_WithBorder / 2.0f;

                for (int i = 0; i < ptArray.Length; i++)
                {
                    Point pt = ptArray[i];
                    if (Math.Abs(pt.X - absolutePt.X) <= halfSquareSide && Math.Abs(pt.Y - absolutePt.Y) <= halfSquareSide)
                    {
                        iIndexHoveredOver = i;
                        state = CursorState.Hovering;
                        cursor = hoveringCursor;
                        return true;
                    }
                }

                iIndexHoveredOver = -1;
                state = CursorState.Normal;
                // Crosshair while points can still be added, arrow once the line is complete.
                cursor = IsMeasureable ? normalClosedCursor : normalOpenCursor;
                return !IsMeasureable;
            }


            cursor = null;
            return false;
        }

        public override Cursor HandleMouseUp(Point absolutePt, out bool bNeedsToPaint)
        {
            if (state == CursorState.Dragging)
            {
                // The drop position is ignored if it comes too close to the other point, but the
                // drag still ends either way; here the dragged index is passed to IsCloseToPoints
                // where a new press passes -1.
                if (!PictureBoxAlgorithmBase.IsCloseToPoints(ptArray, absolutePt, MinPointDistance, iIndexHoveredOver))
                {
                    ptArray[iIndexHoveredOver] = absolutePt;
                }

                state = CursorState.Hovering;
                bNeedsToPaint = true;
                return hoveringCursor;
            }

            bNeedsToPaint = false;
            return null;
        }

        /// <summary>
        /// Maps each stored point through the delegate in place.
        /// </summary>
        public override void ApplyTransform(CoordinateTransformDelegate transform)
        {
            for (int i = 0; i < ptArray.Length; i++)
            {
                ptArray[i] = transform(ptArray[i]);
            }
        }

        /// <summary>
        /// The getter always writes the "Points" array, empty when there are no points. The setter
        /// resets the cursor state and cached length first, then rebuilds the points, and falls
        /// back to an empty array for null input.
        /// </summary>
        public override SettingObject SerializedState
        {
            get
            {
                var obj = base.SerializedState;
                var pts = obj.AddArrayOfObjects(c_sPoints);
                if ((ptArray?.Length ?? 0) > 0)
                {
                    foreach (Point pt in ptArray)
                    {
                        pts.Add(Serialize(pt));
                    }
                }
                return obj;
            }
            protected set
            {
                base.SerializedState = value;
                state = CursorState.Normal;
                iIndexHoveredOver = -1;
                fLineLength = -1;

                if (value != null)
                {
                    Ensure.That(value, nameof(value), SettingConditions.ContainsArray,
                        c_sPoints, nameof(c_sPoints), SettingNodeType.Object, "SettingNodeType.Object");

                    SettingArrayOfObjects pts = value.GetArrayOfObjects(c_sPoints);
                    ptArray = new Point[pts.Count];

                    for (int i = 0; i < pts.Count; i++)
                    {
                        ptArray[i] = DeserializePoint(pts[i]);
                    }
                    return;
                }

                ptArray = new Point[0];
            }
        }

        public float LineLength
        {
            get
            {
                if (!IsMeasureable)
                {
                    return 0;
                }

                if (fLineLength <= 0)
                {
                    fLineLength = MeasureLength(ptArray[0], ptArray[1]);
                }

                return fLineLength;
            }
        }

        /// <summary>
        /// Both accessors index the array directly, so they need two points (see IsMeasureable);
        /// only after Stop is index 0 the point with the larger Y.
        /// </summary>
        public Point LineBottom
            => ptArray[0];

        public Point LineTop
            => ptArray[1];
    }
}
