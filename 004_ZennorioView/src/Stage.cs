/*
 * Abstract base for a rendered 3D view: it owns the render quality, camera, scene and two bounded
 * rotation angles, forwards mouse events, and derives a text scale factor from the render window's
 * size. Render applies quality, camera and scene, clears, rotates about the rotation origin and
 * then hands off to RenderActualContent. Assigning a render window, or any later change to its
 * rectangle, calls OnCustomTextScaleFactorChanged so subclasses can rescale text-sized items.
 */
using System;
using System.Windows.Forms;

using Zennorio.ArborSonic3D.Utils;
using Zennorio.Model.Math;

namespace Zennorio.View {

	public abstract class Stage : IRenderer {

		public abstract class Set {
			protected Stage owner;

			public Set(Stage owner) {
				this.owner = owner;
			}
		}



		public Stage() {
			// The horizontal angle uses a wrap policy over -180 to 180, and the vertical angle a
			// clip policy over -90 to 0.
			rotHorizontal = new BoundedVariable(
				-180, 180, OutOfRangePolicy.Wrap);
			rotVertical = new BoundedVariable(
				-90, 0, OutOfRangePolicy.Clip);

			SetupRenderQuality();
			SetupCamera();
			SetupScene();
		}



		RenderTarget render_target;

		public RenderTarget RenderTarget {
			get { return render_target; }

			set {
				if (render_target == value) {
					return;
				}
				render_target = value;

				var ev = RenderTargetChanged;
				if (ev != null) {
					ev(this, EventArgs.Empty);
				}
			}
		}



		public event EventHandler RenderTargetChanged;



		RenderWindow render_window;

		public RenderWindow RenderWindow {
			get { return render_window; }

			set {
				if (render_window == value) {
					return;
				}
				// Unhooks the old window so its rectangle changes no longer reach this stage.
				if (render_window != null) {
					render_window.RectangleChanged -= OnRenderWindow_RectangleChanged;
				}
				render_window = value;
				if (render_window != null) {
					render_window.RectangleChanged += OnRenderWindow_RectangleChanged;
				}
				OnRenderWindowChanged();
			}
		}

		void OnRenderWindowChanged()
		{
			RenderWindowChanged?.Invoke(this, EventArgs.Empty);
			// Treats the new window as a rectangle change, so scaling runs even when no resize
			// follows; with a null window the factor falls back to 1.
			OnRenderWindow_RectangleChanged(render_window, EventArgs.Empty);
		}

		void OnRenderWindow_RectangleChanged(object sender, EventArgs e)
		{
			OnCustomTextScaleFactorChanged();
		}

		protected abstract void OnCustomTextScaleFactorChanged();

		public event EventHandler RenderWindowChanged;



		public RenderQuality Quality { get; protected set; }

		void SetupRenderQuality() {
			Quality = new RenderQuality();
			Quality.Blending = true;
			Quality.DepthTest = true;
			Quality.LineSmooth = false;
			Quality.PointSmooth = false;
			Quality.PolygonSmooth = false;
		}



		public Camera Camera { get; set; }

		void SetupCamera() {
			this.Camera = new Camera();
			this.Camera.ViewDistance = 100;
		}


		public Scene Scene { get; private set; }

		void SetupScene() {
			this.Scene = new Scene();
			this.Scene.BackgroundColor = Color.White;
		}






		public event MouseEventHandler MouseDown;

		public event MouseEventHandler MouseUp;

		public event MouseEventHandler MouseMove;



		internal void OnMouseDown(MouseEventArgs e) {
			MouseEventHandler handler = MouseDown;
			if (handler != null) {
				handler(this, e);
			}
		}



		internal void OnMouseUp(MouseEventArgs e) {
			MouseEventHandler handler = MouseUp;
			if (handler != null) {
				handler(this, e);
			}
		}



		internal void OnMouseMove(MouseEventArgs e) {
			MouseEventHandler handler = MouseMove;
			if (handler != null) {
				handler(this, e);
			}
		}



		public bool MouseRotationEnabled { get; protected set; }



		public abstract bool IsReady();

		public double RotationOrigoX { get; set; }

		public double RotationOrigoY { get; set; }

		public double RotationOrigoZ { get; set; }

		private BoundedVariable rotVertical;

		private BoundedVariable rotHorizontal;

		public double VerticalRotation {
			get { return rotVertical.AsDouble; }

			set {
				rotVertical.AsDouble = value;
				OnVerticalRotationChanged();
			}
		}

		public double HorizontalRotation {
			get { return rotHorizontal.AsDouble; }

			set {
				rotHorizontal.AsDouble = value;
				OnHorizontalRotationChanged();
			}
		}

	  public event EventHandler HorizontalRotationChanged;

	  protected virtual void OnHorizontalRotationChanged() {
			var ev = HorizontalRotationChanged;
			if (ev != null)
			{
				ev(this, EventArgs.Empty);
			}
		}


		public event EventHandler VerticalRotationChanged;

		protected virtual void OnVerticalRotationChanged() {
			var ev = VerticalRotationChanged;
			if (ev != null)
			{
				ev(this, EventArgs.Empty);
			}
		}



		public float CurrentCustomTextScaleFactor
		{
			get
			{
				var windowSize = RenderWindow?.Rectangle.Size;
				if (windowSize == null)
				{
					return 1;
				}
				float imaginaryScreenWidth;
				var presentedScreenSize = windowSize.Value;
				// Portrait windows are measured against 1152, others against 864. Example: 1920 by
				// 1080 gives min 1080 over 864 = 1.25; 1080 by 1920 gives 1080, not above 1152, so
				// 1.
				if (presentedScreenSize.Width < presentedScreenSize.Height)
				{
					imaginaryScreenWidth = 1152;
				}
				else
				{
					imaginaryScreenWidth = 864;
				}
				var screenRealSize = Math.Min(presentedScreenSize.Width, presentedScreenSize.Height);
				if (screenRealSize <= imaginaryScreenWidth)
				{
					return 1;
				}
				return screenRealSize / imaginaryScreenWidth;
			}
		}

		public void RaiseCustomTextScaleFactorChanged() {
			OnCustomTextScaleFactorChanged();
		}

		public float GetScaledTextHeight(float defaultHeight, float scaleMultiplier = 1) {
			return defaultHeight * CurrentCustomTextScaleFactor * scaleMultiplier;
		}

		public int GetScaledTextHeight(int defaultHeight, float scaleMultiplier = 1) {
			// Rounds to the nearest integer: 14 at factor 1.25 gives 17.5, which Math.Round takes
			// to the even value 18.
			return (int)Math.Round(GetScaledTextHeight((float)defaultHeight, scaleMultiplier));
		}

		public System.Drawing.Font TryGetScaledRasterFont(System.Drawing.Font oldFont)
		{
			if (oldFont == null)
			{
				return null;
			}
			float newSize = GetScaledTextHeight(oldFont.Size);
			// A new Font on each call, keeping family, style, unit and charset; the caller owns it
			// and must dispose it.
			var newFont = new System.Drawing.Font(oldFont.FontFamily, newSize, oldFont.Style,
				oldFont.Unit, oldFont.GdiCharSet, oldFont.GdiVerticalFont);
			return newFont;
		}

		public virtual void Render() {
			// Order matters: quality and camera are set before the scene clears, and the rotation
			// below is built on top of whatever matrix SetupPosition leaves.
			Quality.Setup();
			this.Camera.SetupProjection();
			this.Camera.SetupPosition();
			this.Scene.Setup();
			this.Scene.Clear();
			// OpenGL multiplies each call on the right, so vertices are first shifted by minus the
			// origin, turned about Z by the horizontal angle, then about X by the vertical angle,
			// and moved back; the rotation pivots on the rotation origin.
			Transformation.Translate(RotationOrigoX, RotationOrigoY, RotationOrigoZ);
			Transformation.Rotate(1, 0, 0, rotVertical.AsDouble);
			Transformation.Rotate(0, 0, 1, rotHorizontal.AsDouble);
			Transformation.Translate(-RotationOrigoX, -RotationOrigoY, -RotationOrigoZ);
			RenderActualContent();
		}

		protected abstract void RenderActualContent();
	}

}
