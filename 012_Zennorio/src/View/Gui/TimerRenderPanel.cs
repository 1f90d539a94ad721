/*
 * Draws a caller-supplied scene in a WinForms panel on a timer, with its own camera, scene and
 * mouse rotation. Each tick applies the activation policy, sets up the camera projection and
 * position, and clears the scene. It then applies the current rotation about a configurable pivot
 * and raises RenderScene so subscribers can draw before the target is flushed. The two rotation
 * angles are kept in bounded variables, and both left-button drags and the rotation properties
 * change them and raise the matching change event. Rendering starts as soon as the panel is
 * constructed because the timer is enabled there.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.View.PlatformBinding;

namespace Zennorio.View.Gui
{
	class TimerRenderPanel : Panel
	{
		Timer renderTimer;
		BoundedVariable rotHorizontal, rotVertical;

		bool rotating;
		System.Drawing.Point lastMousePos;

		public TimerRenderPanel()
		{
			renderTimer = new Timer();
			renderTimer.Interval = 100;
			renderTimer.Enabled = true;
			renderTimer.Tick += RenderTick;

			// Horizontal rotation spans -180 to 180 with ContinueCircular and vertical rotation
			// spans -90 to 0 with TakeBoundery; every change, whether from a property or a drag,
			// passes through these bounds.
			rotHorizontal = new BoundedVariable(-180.0, 180.0, OutOfRangePolicy.ContinueCircular);
			rotVertical = new BoundedVariable(-90.0, 0.0, OutOfRangePolicy.TakeBoundery);

			Scene = new Scene();
			Camera = new Camera();
			
			NeedsActivation = NeedsActivationPolicy.Activate;
			
			MouseRotationsEnabled = true;
			rotating = false;

			SetupRenderer();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				ReleaseRenderer();

			base.Dispose(disposing);
		}

		private void SetupRenderer()
		{
			RenderTarget = new ControlRenderTarget(this);
			// A failure to create the target is not caught here and propagates out of the
			// constructor.
			RenderWindow = RenderTarget.GetFullWindow();
		}

		private void ReleaseRenderer()
		{
			renderTimer.Stop();
			renderTimer.Tick -= RenderTick;

			ControlRenderTarget renderTarget = (ControlRenderTarget)RenderTarget;
			if (renderTarget != null && !renderTarget.IsDisposed)
				renderTarget.Dispose();
			RenderTarget = null;
			RenderWindow = null;

			renderTimer.Tick += RenderTick;
		}

		#region Properties and Fields

		[Browsable(true)]
		[DefaultValue(100)]
		[Category("Behavior")]
		public int RenderInterval
		{

			get { return renderTimer.Interval; }
			set { renderTimer.Interval = value; }
		}

		[Browsable(true)]
		[DefaultValue(true)]
		[Category("Behavior")]
		public bool RenderEnabled
		{
			get { return renderTimer.Enabled; }
			set { renderTimer.Enabled = value; }
		}

		[Browsable(true)]
		[DefaultValue(NeedsActivationPolicy.Activate)]
		[Category("Behavior")]
		public NeedsActivationPolicy NeedsActivation { get; set; }

		[Browsable(true)]
		[DefaultValue(true)]
		[Category("Rotation")]
		public bool MouseRotationsEnabled { get; set; }

		[Browsable(true)]
		[DefaultValue(0)]
		[Category("Rotation")]
		public double RotationOrigoX { get; set; }

		[Browsable(true)]
		[DefaultValue(0)]
		[Category("Rotation")]
		public double RotationOrigoY { get; set; }

		[Browsable(true)]
		[DefaultValue(0)]
		[Category("Rotation")]
		public double RotationOrigoZ { get; set; }

		[Browsable(true)]
		[DefaultValue(0)]
		[Category("Rotation")]
		public double VerticalRotation
		{
			get { return rotVertical.AsDouble; }
			set
			{
				// The value goes through the bounded variable's range policy, and the change event
				// is raised on every assignment, even when the value is unchanged.
				rotVertical.AsDouble = value;
				OnVerticalRotationChanged();
			}
		}

		[Browsable(true)]
		[DefaultValue(0)]
		[Category("Rotation")]
		public double HorizontalRotation
		{
			get { return rotHorizontal.AsDouble; }
			set
			{
				rotHorizontal.AsDouble = value;
				OnHorizontalRotationChanged();
			}
		}

		[Browsable(true)]
		[Category("Rotation")]
		public event System.EventHandler HorizontalRotationChanged;

		protected virtual void OnHorizontalRotationChanged()
		{
			if (HorizontalRotationChanged != null)
				HorizontalRotationChanged(this, System.EventArgs.Empty);
		}

		[Browsable(true)]
		[Category("Rotation")]
		public event System.EventHandler VerticalRotationChanged;

		protected virtual void OnVerticalRotationChanged()
		{
			if (VerticalRotationChanged != null)
				VerticalRotationChanged(this, System.EventArgs.Empty);
		}

		[Browsable(false)]
		public RenderTarget RenderTarget { get; private set; }

		[Browsable(false)]
		public RenderWindow RenderWindow { get; private set; }

		[Browsable(false)]
		public Camera Camera { get; private set; }

		[Browsable(false)]
		public Scene Scene { get; private set; }

		#endregion
		#region Method's clutter

		public void ResetRenderer()
		{
			RenderWindow.Activate(true);
			UpdateCameraAspectRatio();
			Scene.Setup();
		}

		public void UpdateCameraAspectRatio()
		{
			// A 1024 by 768 client area gives 1.333; a zero height gives infinity or NaN.
			Camera.AspectRatio = ClientRectangle.Width / (double)ClientRectangle.Height;
		}

		private void Render()
		{
			// Halt leaves the timer off until RenderEnabled is set again, and ThrowException
			// raises out of the tick handler.
			if (!RenderWindow.IsActive)
				switch (NeedsActivation)
				{
					case NeedsActivationPolicy.Activate:
						RenderWindow.Activate(true);
						break;
					case NeedsActivationPolicy.Ignore:
						return;
					case NeedsActivationPolicy.Halt:
						renderTimer.Enabled = false;
						return;
					case NeedsActivationPolicy.ThrowException:
						throw new System.ApplicationException("Render Window needs activation.");
				}

			Camera.SetupProjection();
			Camera.SetupPosition();

			Scene.Clear();

			if (MouseRotationsEnabled)
			{
				// Translating to the pivot, rotating about X by the vertical angle and about Z by
				// the horizontal angle, then translating back makes the rotation turn around
				// (RotationOrigoX, RotationOrigoY, RotationOrigoZ) instead of the coordinate
				// origin; with all three at 0 the translations cancel.
				Transformation.Translate(RotationOrigoX, RotationOrigoY, RotationOrigoZ);
				Transformation.Rotate(1, 0, 0, rotVertical.AsDouble);
				Transformation.Rotate(0, 0, 1, rotHorizontal.AsDouble);
				Transformation.Translate(-RotationOrigoX, -RotationOrigoY, -RotationOrigoZ);
			}

			// Subscribers draw here, after the camera, the clear and the rotation are in place;
			// with no subscriber only the cleared scene is flushed.
			if (RenderScene != null)
				RenderScene(this, System.EventArgs.Empty);
			RenderTarget.Flush();
		}

		#endregion
		#region Event Handlers

		[Browsable(true)]
		[Category("Render")]
		public event System.EventHandler RenderScene;

		private void RenderTick(object sender, System.EventArgs e)
		{
			Render();
		}

		protected override void OnResize(System.EventArgs eventargs)
		{
			UpdateCameraAspectRatio();

			base.OnResize(eventargs);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (MouseRotationsEnabled && e.Button == MouseButtons.Left)
			{
				rotating = true;
				lastMousePos = e.Location;
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Releasing the left button ends a drag even if rotation was disabled during it; other
			// buttons leave the drag running.
			if (e.Button == MouseButtons.Left)
				rotating = false;

			base.OnMouseUp(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (rotating)
			{
				// Writes the bounded variables directly and raises a change event only for an axis
				// that moved; a drag of 4 pixels left subtracts 4 from the horizontal angle,
				// subject to that variable's bounds.
				if (e.Location.X - lastMousePos.X != 0)
				{
					rotHorizontal.AsDouble += e.Location.X - lastMousePos.X;
					OnHorizontalRotationChanged();
				}
				if (e.Location.Y - lastMousePos.Y != 0)
				{
					rotVertical.AsDouble += e.Location.Y - lastMousePos.Y;
					OnVerticalRotationChanged();
				}
				lastMousePos = e.Location;
			}

			base.OnMouseMove(e);
		}

		#endregion
	}
}
