using System;
using System.Drawing;
using System.Windows.Forms;

using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;

namespace Zennorio.Evaluation {

	/// <summary>
	/// Base class for the <see cref="IPictureBoxAlgorithm"/> interface, implemeting
	/// a base functionality of the algorithm to serve as an easier base for
	/// the development of further algorithms.
	/// </summary>
	public abstract class PictureBoxAlgorithmBase : DisposableObject, IPictureBoxAlgorithm {

		// This field stores whether the algorithm is starting editing or currently 
		// doing so.
		protected bool bIsEdited;

		// A basic pen to draw lines for the user.
		protected Pen linePen;

		// A pen with the given foreground color to draw a marking on the points
		protected Pen pointForegroundPen = new Pen(Color.White);

		// A pen with the given background color to draw a marking around and on the points
		protected Pen pointBackgroundPen = new Pen(Color.Black);

		// Abstract method to be overridden by all classes to execute their paint functionality 
		// inside their dedicated picturebox.
		public abstract void PaintShapes(Graphics g);

		// Abstract method to be overridden by all classes to execute their functionality on
		// a mouse press event.
		public abstract Cursor HandleMouseDown(Point absolutePt, out bool bNeedsToPaint);

		// Abstract method to be overridden by all classes to execute their functionality on
		// a mouse move event.
		public abstract Cursor HandleMouseMove(Point absolutePt, out bool bNeedsToPaint);

		// Abstract method to be overridden by all classes to execute their functionality on
		// a mouse up event.
		public abstract Cursor HandleMouseUp(Point absolutePt, out bool bNeedsToPaint);

		// Abstract method to be overridden by all classes to execute their functionality 
		// to apply a transformation to the drawn lines on the image.
		public abstract void ApplyTransform(CoordinateTransformDelegate transform);

		// Abstract property to be overriden by all classes to use an enum to designate the
		// type of algorithm the UI will use to process the picturebox.
		public abstract PictureBoxAlgorithmType Type { get; }

		#region Dispose

		/// <summary>
		/// Disposes of the resources owned by the instance.
		/// This method is called by the base class <see cref="DisposableObject"/>.
		/// </summary>
		/// <param name="bIsDisposing"><c>true</c>, if called as <see cref="IDisposable.Dispose"/>.
		/// <c>false</c> if called from a finalizer.</param>
		protected override void Dispose(bool bIsDisposing) {
			// Guarded so a second Dispose call neither raises the disposing event again nor
			// disposes the pens twice.
			if (!IsDisposed) {
				RaiseDisposing(bIsDisposing);
				// Pens are managed objects, so they are released only on an explicit Dispose and
				// never from the finalizer path.
				if (bIsDisposing) {
					// Dispose of the pens owned by the algorithm.
					if (linePen != null) {
						linePen.Dispose();
						// Nulling each pen after disposing lets the null checks make a repeated
						// dispose harmless.
						linePen = null;
					}
					if (pointForegroundPen != null) {
						pointForegroundPen.Dispose();
						pointForegroundPen = null;
					}
					if (pointBackgroundPen != null) {
						pointBackgroundPen.Dispose();
						pointBackgroundPen = null;
					}
				}
			}
			// The base call runs even when already disposed, so the base class must tolerate
			// repeated calls itself.
			base.Dispose(bIsDisposing);
		}

		#endregion

		// Method to be overridden by all child classes to define actions to be performed on start.
		public virtual void Start() {
			// While this flag is set, the serialized state cannot be read, and subclasses draw the
			// point markers.
			bIsEdited = true;
		}

		// Method to be overridden by all child classes to define actions to be performed on stop.
		public virtual void Stop(bool stoppedByOkButton, out bool success) {
			bIsEdited = false;
			success = true;
		}
		
		// Method to be overridden by all child classes to define actions and execute the paint functionality
		// to draw readable text the algorithm has calculated for the UI.
		public virtual void PaintText(Graphics g) {
			// Empty: this may be overridden by the particular class if it has something to tell.
		}

		// Property to be used by all child classes to get/set the image size of the dedicated picturebox.
		public Size ImageSize { get; set; }

		// Public interface to set the width of the pen used by the algorithm to draw the lines with.
		public float LinePenWidth {
			// Throws if read after Dispose or before a subclass has assigned linePen; the base
			// class never creates this pen itself.
			get {
				return this.linePen.Width; // return the width of the linepen
			}
			set {
				this.linePen.Width = value; // set the width of the linepen to the provided value
			}
		}

		// Public interface to set the color of the pen used by the algorithm to draw the lines with.		
		public Color LinePenColor {
			get {
				return this.linePen.Color; // return the color of the linepen
			}
			set {
				this.linePen.Color = value; // set the color of the linepen to the provided value
			}
		}

		// Public interface to set the width of the pens used by the algorithm to mark the points with.	
		public float PointPenWidth {
			get {
				return this.pointForegroundPen.Width; // return the width of the pointForegroundPen
			}
			set {
				this.pointForegroundPen.Width = value; // set the width of the pointForegroundPen to the provided value
				// The background pen is twice as wide, so its stroke shows as a dark outline on
				// both sides of the foreground stroke; width 2 gives a background of 4.
				this.pointBackgroundPen.Width = value * 2; // set the width of the pointBackgroundPen to twice the provided value
			}
		}

		// Backing field for the appeareance property counterpart below.
		private bool bIsVisible = true;
		// Public interface to set the appeareance status of the algorithm to determine whether
		// all its drawn lines need to be displayed.
		public bool IsVisible {
			get {
				return this.bIsVisible; // return the backing field
			}
			set {
				this.bIsVisible = value; // set the backing field to the provided value
			}
		}

		/// <summary>
		/// The point marker scales with the line width: a 4 px line gives 6 px markers, which also
		/// serve as the minimum spacing between points.
		/// </summary>
		protected float PointRectangleSideLength_WithoutBorder => this.linePen.Width * 1.5f; // return 1.5 times the linepen width
		// Side length of the point rectangle including the border drawn by the background pen.
		protected float PointRectangleSideLength_WithBorder => this.PointRectangleSideLength_WithoutBorder + this.pointBackgroundPen.Width; // return 1.5 times the linepen with the background pen as well

		#region Serialization

		#region Property Member Name Storage Constants
		// This is the setting name to store the bIsVisible flag under in a settings object.
		const string c_sIsVisible = "IsVisible";
		// This is the setting name to store the point X below in a setting object.
		private const string c_sX = "X";
		// This is the setting name to store the point Y below in a setting object.
		private const string c_sY = "Y";
		#endregion // Standard member property accessor names for serialization and deserialization

		// Public interface for all child classes to retrieve ISettingSerializable.SerializedState in a typed fashion.
		public virtual SettingObject SerializedState {
			// Serializes this object in its current state.
			get {
				// State may only be saved after Stop, so that half-edited points are never
				// persisted.
				Ensure.IsFalse(this.bIsEdited); // ensure that the algorithm is not in an editing state

				SettingObject returnValue = new SettingObject(); // create a new child settings object
				returnValue.AddValue(c_sIsVisible).Write(this.bIsVisible); // store the status of bIsVisible inside the settings object
				return returnValue; // return this object
			}
			protected set { // for deserialization of the object's saved state
				// A null state falls back to visible, matching the field's default.
				if (value != null) { // if the value's not null
					// make sure the setting contains the value type that is expected with the node name provided
					Ensure.That(value, "value", SettingConditions.ContainsValue, c_sIsVisible, "c_sIsVisible", SettingValueType.Boolean, "SettingValueType.Boolean");
					// get the return the value 
					this.bIsVisible = value.GetValue(c_sIsVisible).ReadBoolean();
				}
				else
					this.bIsVisible = true;
			}
		}
		// Implementation of ISettingSerializable.SerializedState
		ISettingNode ISettingSerializable.SerializedState {
			get { return this.SerializedState; }
			set {
				// The cast throws if a node other than a SettingObject is assigned through the
				// interface.
				SettingObject newObject = (SettingObject)value;
				this.SerializedState = newObject;
			}
		}

		/// <summary>
		/// Point and PointF are stored under the same X and Y names but as Int32 and Single; each
		/// must be read back with the matching Deserialize method, or the type checks fail.
		/// </summary>
		protected SettingObject Serialize(Point pt) {
			SettingObject returnValue = new SettingObject(); // create a new child settings object
			returnValue.AddValue(c_sX).Write(pt.X); // store the point X
			returnValue.AddValue(c_sY).Write(pt.Y); // store the point Y
			return returnValue; // return the setting object
		}

		protected SettingObject Serialize(PointF pt) {
			SettingObject returnValue = new SettingObject(); // create a new child settings object
			returnValue.AddValue(c_sX).Write(pt.X); // store the point X
			returnValue.AddValue(c_sY).Write(pt.Y); // store the point Y
			return returnValue; // return the setting object
		}

		protected Point DeserializePoint(SettingObject setting) {
			Ensure.IsNotNull(setting); // ensure that the setting passed exists

			// make sure the setting to be processed contains the proper values
			Ensure.That(setting, "setting", SettingConditions.ContainsValue, c_sX, "c_sX", SettingValueType.Int32, "SettingValueType.Int32");
			// Both coordinates are type-checked before reading, so a malformed setting fails here
			// and not with a partly read point.
			Ensure.That(setting, "setting", SettingConditions.ContainsValue, c_sY, "c_sY", SettingValueType.Int32, "SettingValueType.Int32");

			// create a new point from the read values and return this reference
			return new Point(setting.GetValue(c_sX).ReadInt32(), setting.GetValue(c_sY).ReadInt32());
		}

		protected PointF DeserializePointF(SettingObject setting) {
			Ensure.IsNotNull(setting); // ensure that the setting passed exists

			// make sure the setting to be processed contains the proper values
			Ensure.That(setting, "setting", SettingConditions.ContainsValue, c_sX, "c_sX", SettingValueType.Single, "SettingValueType.Single");
			Ensure.That(setting, "setting", SettingConditions.ContainsValue, c_sY, "c_sY", SettingValueType.Single, "SettingValueType.Single");

			// create a new point from the read values and return this reference
			return new PointF(setting.GetValue(c_sX).ReadSingle(), setting.GetValue(c_sY).ReadSingle());
		}

		#endregion // Serialization helper functions
		
		#region Helper methods for algorithms
		/// <summary>
		/// Helper method to determine if a cursor is hovering over a rectangular field of display on the screen.
		/// </summary>
		/// <param name="center">The point of the centerpoint.</param>
		/// <param name="testPoint">The mouse cursor to be tested.</param>
		/// <param name="width">The width of the requested field.</param>
		/// <returns></returns>
		protected static bool IsWithinRectangle(PointF center, Point testPoint, float width) {
			// The test is inclusive on the edges; width 10 accepts points up to 5 px away on each
			// axis.
			float halfWidth = width / 2; // determine the distance from the center point
			return Math.Abs(center.X - testPoint.X) <= halfWidth
				&& Math.Abs(center.Y - testPoint.Y) <= halfWidth;
		}
		/// <summary>
		/// Helper method to determine if a cursor is hovering within a circular area.
		/// </summary>
		/// <param name="center">The point of the centerpoint.</param>
		/// <param name="testPoint">The mouse cursor to be tested.</param>
		/// <param name="width">The width of the area circumventing it.</param>
		/// <returns></returns>
		protected static bool IsWithinCircle(PointF center, Point testPoint, float width) {
			// Inclusive radius test; width 10 accepts a point at distance 5, which is smaller than
			// the square's corner reach of about 7.07.
			return Math.Sqrt(Math.Pow(center.X - testPoint.X, 2) + Math.Pow(center.Y - testPoint.Y, 2)) <= width / 2;
		}
		
		/// <summary>
		/// Helper method to determine if a new candidate point is close to an already existing point.
		/// </summary>
		/// <param name="ptArray">The array of points with which the new point should be compared.</param>
		/// <param name="newPoint">The new point being tested.</param>
		/// <param name="threshold">The distance below which the points are considered "close".</param>
		/// <param name="excludeIndex">The index to be excluded, if the point is being moved.</param>
		/// <returns>True if the point is too close to an existing point, false otherwise.</returns>
		protected static bool IsCloseToPoints(Point[] ptArray, Point newPoint, double threshold, int excludeIndex = -1) {
			// With no points there is nothing to be close to, so any new point is accepted.
			if (ptArray == null || ptArray.Length == 0) {
				return false;
			}
			double minimumDestination = double.MaxValue;
			for (int i = 0; i < ptArray.Length; i++) {
				// The excluded index lets a dragged point be dropped near its own old position
				// without counting as a clash.
				if (i != excludeIndex) {
					Point pt = ptArray[i];
					double distX = pt.X - newPoint.X;
					double distY = pt.Y - newPoint.Y;
					double destination = Math.Sqrt(distX * distX + distY * distY);
					if (destination < minimumDestination) {
						minimumDestination = destination;
					}
				}
			}
			// The comparison is strict: a point exactly at the threshold distance counts as far
			// enough.
			return minimumDestination < threshold; // will default to false if none of the points were compared
		}
		
		/// <summary>
		/// Helper method to change the hue of the particular drawn color by multiplaying each color channel by the provided
		/// number.
		/// </summary>
		/// <param name="color">The source color to be multiplied.</param>
		/// <param name="multiplier">The multiplier value to multiply/divide with to calculate the new color by.</param>
		/// <returns></returns>
		protected static Color Multiply(Color color, float multiplier) {
			return Color.FromArgb(color.A, Mul(color.R, multiplier), Mul(color.G, multiplier), Mul(color.B, multiplier));
		}
		/// <summary>
		/// Helper method to multiply a color channel value and round the result.
		/// </summary>
		/// <param name="a">The source value.</param>
		/// <param name="b">The multiplier.</param>
		/// <returns></returns>
		private static int Mul(int a, float b) {
			// Results above 255 are not clamped here, and Color.FromArgb throws for them; for
			// example, 200 × 1.5 = 300.
			return (int)Math.Round(a * b);
		}
		#endregion // Helper methods edit points and area
	}
}
