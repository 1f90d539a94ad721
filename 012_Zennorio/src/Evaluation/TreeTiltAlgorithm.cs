using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Model.Math;

namespace Zennorio.Evaluation {

	/// <summary>
	/// The algorithm to calculate the angle between the trunk and the line of trunks.
	/// </summary>
	public class TreeTiltAlgorithm : LineAlgorithmBase {

		#region Variables
		// This field stores the state of the algorithm to determine whether the cursor
		// need to be changed on its hovering over the points, and whether it is being
		// dragged by the user.
		private CursorState state;
		// This field holds the points of the drawn lines.
		private Point[] ptArray;
		/// <summary>
		/// Kept at -1 after a drag or a load to mark it as stale; the Angle getter then recomputes
		/// it.
		/// </summary>
		private float fAngle;

		#region Cursors
		// This field holds the cursor to be displayed intially when the user is intially
		// preparing to draw the points.
		// Please note that even if the user has already drawn on the two points, this cursor
		// will be used until the lines are fully drawn.
		// This is to avoid changing the cursor based on how many points have been drawn.
		private readonly Cursor normalOpenCursor = Cursors.Cross;
		// This field holds the cursor to be displayed when the three points have been drawn,
		// and the user's not yet interacting with any point.
		private readonly Cursor normalClosedCursor = Cursors.Arrow;
		// This field holds the cursor to be displayed when the user is hovering over any point.
		private readonly Cursor hoveringCursor = Cursors.Hand;
		// This field holds the cursor to be displayed when the user is moving any of the points.
		private readonly Cursor draggingCursor = Cursors.SizeAll;
		#endregion // Cursors

		// The index of the point the user is hovering over at the moment.
		private int iIndexHoveredOver = -1;
		#endregion // Variables

		#region Constructor
		/// <summary>
		/// This is the default constructor of the class.
		/// </summary>
		public TreeTiltAlgorithm() {
			// Starts empty, not null: the length checks and the loops everywhere rely on a
			// non-null array.
			ptArray = new Point[0];
			// linePen is created here because the base class only disposes it and never creates
			// it.
			linePen = new Pen(Color.FromArgb(255, 209, 0));
		}
		#endregion // Constructor

		#region Property
		// Helper property to determine if the two lines have been drawn.
		private bool IsMeasureable {
			get {
				// Points are only ever added until there are three, so exactly three means the
				// measurement is complete.
				return ptArray.Length == 3;
			}
		}
		#endregion // Property
		
		#region Angle Calculations
		/// <summary>
		/// Returns the cosine of the angle at origo between the directions to a and b; if either
		/// point coincides with origo, the division gives NaN.
		/// </summary>
		private static double CalculateCosAngle(Point origo, PointF a, PointF b) {
			PointF uA = new PointF(a.X - origo.X, a.Y - origo.Y);
			PointF uB = new PointF(b.X - origo.X, b.Y - origo.Y);
			double uAdotB = uA.X * uB.X + uA.Y * uB.Y;
			double uALength = Math.Sqrt(uA.X * uA.X + uA.Y * uA.Y);
			double uBLength = Math.Sqrt(uB.X * uB.X + uB.Y * uB.Y);
			// For example, origo (0,0), a (1,0) and b (0,1) give a dot product of 0 and a cosine
			// of 0, which is 90°.
			return uAdotB / (uALength * uBLength);
		}

		// Helper method to calculate the angle.
		private float CalculateAngle() {
			if (this.IsMeasureable) {
				// calculate the cos(angle) first then the angle
				double cosAngle = 
					TreeTiltAlgorithm.CalculateCosAngle(ptArray[0], ptArray[1], ptArray[2]);
				// A NaN cosine (a point on top of point 0) propagates to NaN here, and both
				// comparisons below then fail.
				double ratAngle = Math.Abs(Math.Acos(cosAngle));
				double degAngle = (180 * ratAngle) / Math.PI;
				
				// Lines count as undirected, so the result is folded into 0–90°; an angle of 120°
				// between the rays gives 60°.
				if (degAngle <= 90) {
					return (float)degAngle;
				} else {
					return (float)(180 - degAngle);
				}
			} else {
				// return 0 if no angle could be determined
				return 0;
			}
		}

		// Public interface to handle the stop mode of the algorithm and calculate the angle from the points.
		public override void Stop(bool stoppedByOkButton, out bool success) {
			// With fewer than three points the previous angle is kept, not reset.
			if (this.IsMeasureable) {
				// only attempt to calculate the angle if there are at least two lines to be measured
				fAngle = this.CalculateAngle(); // set the angle from the result of the CalculateAngle method
			}
			base.Stop(stoppedByOkButton, out success);
		}
		#endregion // Angle calculations
		
		#region Mouse Actions
		// Public interface that implements the paint functionality of the algotihm
		// to be run when the proper picturebox is invalidated.
		public override void PaintShapes(Graphics g) {
			// Hidden measurements are still drawn while being edited, so the user can see what
			// they are placing.
			if (this.IsVisible || this.bIsEdited) { // only proceed if the lines are set to be visible, or the algorithm is still active
				if (ptArray.Length == 0) { // no points have been received for drawing
					return; // so return
				}
				// The marker size follows the line width, so markers scale with the lines.
				float distLength = this.PointRectangleSideLength_WithoutBorder; // set the length of the area to be surrounded by the calculation points
				float distHalfLength = distLength / 2; // half length will be used to get the point center circumferenced inside the area
				// First draw the lines, if any.
				if (ptArray.Length >= 2) {
					// Draws the line connecting the two points defining the first line
					g.DrawLine(linePen, ptArray[0], ptArray[1]);
				}
				if (ptArray.Length >= 3) {
					// Draws the line connecting the coordinates of the second line
					g.DrawLine(linePen, ptArray[0], ptArray[2]);
				}
				// Markers are drawn only while editing; a finished measurement shows just its
				// lines.
				if (this.bIsEdited) { // Only draws the markings around the points if the user is still editing
					// The first point will be a rectangle
					Point pt = ptArray[0];
					// The wide background pen is drawn first, and the foreground pen then
					// overdraws its centre, leaving a dark outline.
					g.DrawRectangle(this.pointBackgroundPen, pt.X - distHalfLength, pt.Y - distHalfLength, distLength, distLength);
					g.DrawRectangle(this.pointForegroundPen, pt.X - distHalfLength, pt.Y - distHalfLength, distLength, distLength);
					// Draws points as small circles, and start at the second index as we've alraedy drawn
					// the first point
					for (int i = 1; i < ptArray.Length; i++) {
						pt = ptArray[i];
						g.DrawEllipse(this.pointBackgroundPen, pt.X - distHalfLength, pt.Y - distHalfLength, distLength, distLength);
						g.DrawEllipse(this.pointForegroundPen, pt.X - distHalfLength, pt.Y - distHalfLength, distLength, distLength);
					}
				}
			}
		}

		// Property to return the minimum distance between any point.
		private float PointsMinimumDistance => this.PointRectangleSideLength_WithoutBorder;
		
		// Public interface to implement the handling of the mouse down event on the picturebox
		// and execute the functionality to draw the points or enable the user to drag them.
		public override Cursor HandleMouseDown(Point absolutePt, out bool bNeedsToPaint) {
			// Every path sets the out flag before returning; the compiler requires this.
			bNeedsToPaint = false; // reset the flag indicating if the picturebox needs to be invalidated
			// We are not trying to edit the lines, so just creating a new point
			if (state == CursorState.Normal) {
				// Draw new point if we don't have enough points, and
				// we're not too close to another point.
				if (!this.IsMeasureable && !IsCloseToPoints(ptArray, absolutePt, this.PointsMinimumDistance)) {
					// Create a locally scoped temporary array with a size larger by one to store the new point
					Point[] tmpPtArray = new Point[ptArray.Length + 1];
					// Loop through all the indexes to copy the items
					for (int i = 0; i < ptArray.Length; i++) {
						tmpPtArray[i] = ptArray[i]; // Copy the items from one array to another
					}
					// Add the new point to the end of the new array
					tmpPtArray[tmpPtArray.Length - 1] = absolutePt;
					// set the global field to the new array
					ptArray = tmpPtArray;
					// request and invalidation of the picturebox
					bNeedsToPaint = true;
				}
			} else if (state == CursorState.Hovering) {
				// We are hovering over a point and the user is pressing down, so we start dragging a point
				state = CursorState.Dragging; // set mode to dragging
				// Invalidates the cached angle so that it is recomputed once the drag ends.
				fAngle = -1; // reset the angle read from the image to an invalid value
				return draggingCursor; // set the cursor to the dragging cursor
			}
			// Null means the caller should keep the current cursor.
			return null; // return no change to the cusrsor by default
		}
		
		// Public interface to implement the handling of the mouse moving event on the picturebox
		// and execute specific functionality outlined.
		public override Cursor HandleMouseMove(Point absolutePt, out bool bNeedsToPaint) {
			// Moving the mouse never alters points, so no repaint is requested here.
			bNeedsToPaint = false; // reset the flag indicating if the picturebox needs to be invalidated
			// We don't want to change the cursor if we are currently dragging
			if (state != CursorState.Dragging) {
				// Hit areas include the marker border, so the whole drawn outline responds to
				// hovering.
				float fSideLength = this.PointRectangleSideLength_WithBorder; // get the side length of the hover area including the border
				// See if we are starting to hover
				for (int i = 0; i < ptArray.Length; i++) {
					Point ptPoint = ptArray[i];
					// Point 0 is hit-tested as a square and the others as circles, matching the
					// shapes drawn in PaintShapes.
					if (i == 0 && IsWithinRectangle(ptPoint, absolutePt, fSideLength)
						|| i != 0 && IsWithinCircle(ptPoint, absolutePt, fSideLength)) {
						// The first matching index wins, so the lower index takes precedence where
						// hit areas overlap.
						iIndexHoveredOver = i;	// store the point in focus as the indexHoveredOver variable
						state = CursorState.Hovering; // set state as hovering over a point
						return hoveringCursor; // return the cursor to be used during the hovering
					}
				}
				// We are not hovering over anything, we are free and normal now
				iIndexHoveredOver = -1; // reset the point index to invalid value
				state = CursorState.Normal; // set state to normal
				// Once all three points exist, the cursor shows that clicking no longer adds
				// points.
				if (this.IsMeasureable) { // if we can start measuring, return the closed hand cursor
					return normalClosedCursor;
				} else { // if not, ask for the cursor to change the mouse to a pencil or cross instead
					return normalOpenCursor;
				}
			}
			// While dragging, the cursor is left unchanged and the hover index stays fixed.
			return null;
		}

		// Public interface to implement the handling of the mouse up event on the picturebox
		// and execute specific functionality outlinded.
		public override Cursor HandleMouseUp(Point absolutePt, out bool bNeedsToPaint) {
			// Ignore this if we were just hovering and the button hadn't been pressed down before
			// also ignore in normal state
			if (state == CursorState.Dragging) {
				// We need to check if the point's being moved wouldn't be too close to another point
				// if it gets dropped. If it's too close, the point will not be movved.
				if (!IsCloseToPoints(ptArray, absolutePt, this.PointsMinimumDistance, iIndexHoveredOver)) {
					// A drop too close to another point is rejected, and the point keeps its old
					// position.
					ptArray[iIndexHoveredOver] = absolutePt;
				}

				// Returns to hovering, not normal, because the cursor is still over the point it
				// just dropped.
				state = CursorState.Hovering; // no longer dragging, so set state to hovering
				bNeedsToPaint = true; // request the invalidation of the picturebox
				return hoveringCursor; // return hoveringCursor as the new cursor to be used in the picturebox
			}
			bNeedsToPaint = false;
			return null;
		}
		#endregion // Mouse Actions

		// Public interface that implements the ApplyTransform interface to
		// apply the transformation passed on each point.
		public override void ApplyTransform(CoordinateTransformDelegate transform) {
			for (int i = 0; i < ptArray.Length; i++) {
				// The points stay integer, so non-integer transform results are rounded by the
				// delegate's return type; repeated transforms can accumulate error.
				ptArray[i] = transform(ptArray[i]);
			}
		}
		
		// Interface to return this class's particular member type.
		public override PictureBoxAlgorithmType Type => PictureBoxAlgorithmType.TreeTilt;

		#region Serialization Constants
		// This is the setting name to store the points array inside a settings object
		private const string c_sPoints = "Points";
		#endregion // Standard member property accessor names for serialization and deserialization

		// Overried interface property to handle serialization.
		public override SettingObject SerializedState {
			get {
				// The base getter checks that editing has stopped and writes the visibility flag
				// before the points are added.
				SettingObject returnValue = base.SerializedState;
				// The points array is always written, even when empty, because the setter requires
				// it to be present.
				SettingArrayOfObjects pointsArray = returnValue.AddArrayOfObjects(c_sPoints); // add a new array with the name of c_sPoints

				if (ptArray?.Length > 0) { // store if the array's not the empty
					foreach (Point pt in ptArray) {
						pointsArray.Add(this.Serialize(pt));	// Serialize the points one by one
					}
				}
				return returnValue; // return the settings object
			}
			protected set { // for deserialization of the object's saved state
				base.SerializedState = value;
				// set the points and manage the state of editing
				state = CursorState.Normal;
				// A loaded measurement starts with no hover or drag, and with the angle marked as
				// stale.
				iIndexHoveredOver = -1;
				fAngle = -1;
				if (value != null) {
					// make sure the setting contains the value type that is expected with the node name provided
					Ensure.That(value, "value", SettingConditions.ContainsArray, c_sPoints, "c_sPoints", SettingNodeType.Object, "SettingNodeType.Object");
					// get the return the array
					SettingArrayOfObjects ptsSettingArray = value.GetArrayOfObjects(c_sPoints);
					// Any number of points is accepted here; only a count of exactly three makes
					// the measurement usable.
					ptArray = new Point[ptsSettingArray.Count]; // set the capacity to the array item count
					for (int i = 0; i < ptsSettingArray.Count; i++) {  // loop through all the settings
						ptArray[i] = this.DeserializePoint(ptsSettingArray[i]); // deserialize the point at index and save it in the array
					}
				} else {
					// A null state clears the points, so the object stays usable with an empty
					// array.
					ptArray = new Point[0]; // set an empty array on null
				}
			}
		}

		#region Measurements and results
		/// <summary>
		/// This property returns a clone of the points which represent the measurement.
		/// </summary>
		public Point[] RawPoints {
			get {
				// Null, not an empty array, tells callers that the measurement is incomplete.
				if (!this.IsMeasureable) {
					return null;
				}
				// Clone and return the points array - use Array.Copy on
				// a new array because pointArray will be changed on dispose
				// so we need a copy for the other classes

				Point[] returnValue = new Point[ptArray.Length];
				// A copy is returned, so callers cannot move the points by changing the array they
				// receive.
				Array.Copy(ptArray, returnValue, ptArray.Length);
				return returnValue;
			}
		}

		/// <summary>
		/// Gets the angle between the trunk and the line of trunks.
		/// </summary>
		public float Angle {
			get {
				if (this.IsMeasureable) {
					// A stored value of zero or -1 triggers a recalculation, so a true 0° angle is
					// recomputed on every read.
					if (fAngle <= 0) { // in case there was no calculations made earlier
						fAngle = this.CalculateAngle(); // calculate the angle between the trunk and the line of trunks
					}
					return fAngle; // return the calculated result
				}
				return 0; // return zero if there are no measureable results
			}
		}

		// Returns the points that form the central tree height. The function returns true
		// if these points can be calculated, false otherwise. 
		public bool GetCrownCentralHeightLine(PointF crownCoG,
			out Point trunkBottom, out Point yellowTop) {
			// An empty (0,0) crown centre is treated as not available.
			if (!IsMeasureable || crownCoG == PointF.Empty) {
				trunkBottom = Point.Empty;
				yellowTop = Point.Empty;
				return false;
			}

			// 1 - Find out which of the yellow lines more parallel with the tree height line.

			double uABCosAngle = CalculateCosAngle(ptArray[0], crownCoG, ptArray[1]);
			// The larger cosine means the smaller angle, so this picks the line from point 0 that
			// points more towards the crown centre.
			double uACCosAngle = CalculateCosAngle(ptArray[0], crownCoG, ptArray[2]);
			Point movedPoint;
			if (uABCosAngle > uACCosAngle) {
				movedPoint = ptArray[1];
			} else {
				movedPoint = ptArray[2];
			}

			// 2 - Return the central line points in the correct order
			if (ptArray[0].Y < movedPoint.Y) {
				trunkBottom = movedPoint;
				yellowTop = ptArray[0];
			} else {
				trunkBottom = ptArray[0];
				yellowTop = movedPoint;
			}

			return true;
		}
		#endregion // Measurements and results

		#region Matrix and point functions
		// Vectors shorter than this cannot be normalized.
		private const double MaxError = 1e-10;

		/// <summary>
		/// The point becomes a homogeneous column vector (x, y, 1), so a 3×3 matrix can apply
		/// rotation and translation in one multiplication.
		/// </summary>
		private static GeneralMatrix ToMatrix(Point pt) {
			GeneralMatrix matrix = new GeneralMatrix(3, 1);
			matrix[0, 0] = pt.X;
			matrix[1, 0] = pt.Y;
			matrix[2, 0] = 1;
			return matrix;
		}
		private static GeneralMatrix ToMatrix(PointF pt) {
			GeneralMatrix matrix = new GeneralMatrix(3, 1);
			matrix[0, 0] = pt.X;
			matrix[1, 0] = pt.Y;
			matrix[2, 0] = 1;
			return matrix;
		}
		private static GeneralMatrix ToMatrix(PolygonLib.Vector pt) {
			GeneralMatrix matrix = new GeneralMatrix(3, 1);
			matrix[0, 0] = pt.X;
			matrix[1, 0] = pt.Y;
			matrix[2, 0] = 1;
			return matrix;
		}
		private static PolygonLib.Vector ToVector(IMatrix matrix) {
			if (matrix == null) {
				throw new ArgumentNullException("matrix");
			} else if (matrix.RowCount != 3 || matrix.ColumnCount != 1) {
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
					"Incorrect matrix dimenstions! (rows: {0}; cols: {1})", matrix.RowCount, matrix.ColumnCount));
			} else {
				return new PolygonLib.Vector(matrix[0, 0], matrix[1, 0]);
			}
		}
		private static PointF ToPointF(IMatrix matrix) {
			if (matrix == null) {
				throw new ArgumentNullException("matrix");
			} else if (matrix.RowCount != 3 || matrix.ColumnCount != 1) {
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
					"Incorrect matrix dimenstions! (rows: {0}; cols: {1})", matrix.RowCount, matrix.ColumnCount));
			} else {
				return new PointF((float)matrix[0, 0], (float)matrix[1, 0]);
			}
		}

		private static GeneralMatrix Transform(GeneralMatrix matrix, GeneralMatrix point) {
			if (matrix.ColumnCount != 3 || matrix.RowCount != 3) {
				throw new ArgumentException("Invalid matrix size!");
			} else if (point.ColumnCount != 1 || point.RowCount != 3) {
				throw new ArgumentException("Invalid point size!");
			} else {
				return matrix * point;
			}
		}

		private static GeneralMatrix Minus(GeneralMatrix pointA, GeneralMatrix pointB) {
			if (pointA.ColumnCount != 1 || pointA.RowCount != 3) {
				throw new ArgumentException("Invalid point size! (A)");
			} else if (pointB.ColumnCount != 1 || pointB.RowCount != 3) {
				throw new ArgumentException("Invalid point size! (B)");
			} else {
				GeneralMatrix returnValue = new GeneralMatrix(3, 1);
				for (int i = 0; i < 3; i++) {
					returnValue[i, 0] = pointA[i, 0] - pointB[i, 0];
				}
				return returnValue;
			}
		}

		private static GeneralMatrix Normalize(GeneralMatrix point) {
			if (point.ColumnCount != 1 || point.RowCount != 3) {
				throw new ArgumentException("Invalid point size!");
			}

			// Only X and Y count towards the length; the homogeneous component is set back to 1
			// below, not divided.
			double length = Math.Sqrt(point[0, 0] * point[0, 0] + point[1, 0] * point[1, 0]);
			if (length < MaxError) {
				throw new ArgumentException("Vector too small, unable to normalize!");
			}

			GeneralMatrix returnValue = new GeneralMatrix(3, 1);
			returnValue[0, 0] = point[0, 0] / length;
			returnValue[1, 0] = point[1, 0] / length;
			returnValue[2, 0] = 1;
			return returnValue;
		}
		#endregion // Matrix and point functions

		#region Transformation Functions
		public static PointF Transform(GeneralMatrix matrix, PointF point) {
			if (matrix == null) {
				throw new ArgumentNullException("matrix");
			} else {
				return ToPointF(Transform(matrix, ToMatrix(point)));
			}
		}
		public static PointF Transform(GeneralMatrix matrix, Point point) {
			if (matrix == null) {
				throw new ArgumentNullException("matrix");
			} else {
				return ToPointF(Transform(matrix, ToMatrix(point)));
			}
		}
		internal static PolygonLib.Vector Transform(
			GeneralMatrix matrix,
			PolygonLib.Vector point) {
			if (matrix == null) {
				throw new ArgumentNullException("matrix");
			} else {
				return ToVector(Transform(matrix, ToMatrix(point)));
			}
		}
		#endregion // Transform functions

		#region Get Transformation Matrices
		private static GeneralMatrix GetHorizontalTransform(
			GeneralMatrix ptOrigin,
			GeneralMatrix ptHorizontal,
			bool addHalfTurn) {
			// The input must be a normalized direction, so its components are the cosine and sine
			// of its angle.
			double cosinus = ptHorizontal[0, 0];
			double sinus = ptHorizontal[1, 0];

			GeneralMatrix returnValue = new GeneralMatrix(3, 3);
			returnValue[0, 2] = 0;
			returnValue[1, 2] = 0;
			returnValue[2, 2] = 1;
			// addHalfTurn adds a half turn: both variants rotate the direction onto the X axis, but
			// facing opposite ways.
			if (addHalfTurn) {
				returnValue[0, 0] = -cosinus;
				returnValue[0, 1] = -sinus;
				returnValue[1, 0] = sinus;
				returnValue[1, 1] = -cosinus;
			} else {
				returnValue[0, 0] = cosinus;
				returnValue[0, 1] = sinus;
				returnValue[1, 0] = -sinus;
				returnValue[1, 1] = cosinus;
			}

			// The translation is chosen so that the origin maps to (0,0): the rotated origin is
			// subtracted.
			GeneralMatrix newOrigin = Transform(returnValue, ptOrigin);
			returnValue[0, 2] = -newOrigin[0, 0];
			returnValue[1, 2] = -newOrigin[1, 0];

			return returnValue;
		}
		private static GeneralMatrix GetHorizontalUpwardTransform(
			GeneralMatrix ptOrigin,
			GeneralMatrix ptCrownDirection,
			GeneralMatrix ptHorizontalDirection) {
			// Throws if the horizontal point lies on the origin, because the direction cannot be
			// normalized.
			GeneralMatrix ptHorDir = Normalize(Minus(ptHorizontalDirection, ptOrigin));
			// This is a difference vector, so in the test below it is still shifted by the origin
			// translation; both candidate transforms include the same translation, though.
			GeneralMatrix ptCrownDir = Minus(ptCrownDirection, ptOrigin);

			GeneralMatrix transformA = GetHorizontalTransform(ptOrigin, ptHorDir, true);
			GeneralMatrix transformB = GetHorizontalTransform(ptOrigin, ptHorDir, false);

			GeneralMatrix transformedA = Transform(transformA, ptCrownDir);
			GeneralMatrix transformedB = Transform(transformB, ptCrownDir);
			// Picks the variant that puts the crown direction at the larger Y, the upward side in
			// the Cartesian frame used here.
			if (transformedA[1, 0] > transformedB[1, 0]) {
				return transformA;
			} else {
				return transformB;
			}
		}
		public GeneralMatrix GetStraighteningTransformation(PointF crownCoG) {
			if (!IsMeasureable || crownCoG == PointF.Empty) {
				return null;
			}

			Point yellowTop;
			Point trunkBottom;
			this.GetCrownCentralHeightLine(crownCoG, out trunkBottom, out yellowTop);

			Point movedPoint;
			// The point not used for the central line is the one that defines the horizontal.
			if (yellowTop == ptArray[1] || trunkBottom == ptArray[1]) {
				movedPoint = ptArray[2];
			} else {
				movedPoint = ptArray[1];
			}
			// Degenerate (coincident) points wipe the measurement so the user must redraw it, and
			// no transform is returned.
			if (movedPoint == trunkBottom || movedPoint == yellowTop || trunkBottom == yellowTop) {
				ptArray = new Point[0];
				iIndexHoveredOver = -1;
				return null;
			}

			// All three points are converted relative to the trunk bottom, so it becomes the
			// origin of the frame.
			PolygonLib.Vector vecTrunkBottom = TreeCrownAlgorithm.ToDescartes((PolygonLib.Vector)trunkBottom, (PolygonLib.Vector)trunkBottom);
			PolygonLib.Vector vecYellowTop = TreeCrownAlgorithm.ToDescartes((PolygonLib.Vector)yellowTop, (PolygonLib.Vector)trunkBottom);
			PolygonLib.Vector vecMovedTop = TreeCrownAlgorithm.ToDescartes((PolygonLib.Vector)movedPoint, (PolygonLib.Vector)trunkBottom);

			return GetHorizontalUpwardTransform(ToMatrix(vecTrunkBottom), ToMatrix(vecYellowTop), ToMatrix(vecMovedTop));
		}
		#endregion // Get transformation matrices
	}
}
