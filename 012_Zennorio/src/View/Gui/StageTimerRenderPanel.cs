/*
 * Hosts a Stage in a WinForms panel and redraws it on a timer. The constructor builds a render
 * target for the control, and if that fails it falls back to a null target. It also records the
 * failure in a flag shared by every instance, so later panels go straight to the fallback.
 * Assigning Stage hands the panel's render target and window to the stage and sets its camera
 * aspect ratio, and a resize keeps that ratio current. Each tick applies the activation policy,
 * renders the stage and flushes the target, while mouse input is forwarded to the stage and
 * left-button drags turn it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Zennorio.View.PlatformBinding;
using Zennorio.OldCommon.Translation;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.Content;
using Zennorio.Log;

namespace Zennorio.View.Gui
{
    public class StageTimerRenderPanel : Panel
	{
		/// <summary>
		/// While either of these is null, a renderer failure is logged but no setting is written
		/// and no dialog is shown. SetupRenderer runs in the constructor, so SetupTranslation has
		/// to be called before a panel is created for that dialog to appear.
		/// </summary>
		static ITranslator translator = null;
		static IApplicationSettings applicationSettings = null;

		bool rotating;
		Point lastMousePos;
		Stage stage;
		System.Windows.Forms.Timer renderTimer;

		public StageTimerRenderPanel()
		{
			this.SetStyle(ControlStyles.Selectable, true);

			renderTimer = new System.Windows.Forms.Timer();
			renderTimer.Interval = 100;
			renderTimer.Enabled = false;
			renderTimer.Tick += RenderTick;

			NeedsActivation = NeedsActivationPolicy.Activate;
			rotating = false;

			SetupRenderer();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				ReleaseRenderer();
			
			base.Dispose(disposing);
		}

		public static void SetupTranslation(ITranslator _translator, IApplicationSettings settings)
		{
			translator = _translator ?? throw new ArgumentNullException(nameof(_translator));
			applicationSettings = settings ?? throw new ArgumentNullException(nameof(settings));
		}

		static readonly object srLock = new object();
		static bool failedToCreateRenderTarget = false;
		public static bool FailedToCreateRenderTarget
		{
			get
			{
				lock (srLock)
					return failedToCreateRenderTarget;
			}
			private set
			{
				lock (srLock)
					failedToCreateRenderTarget = value;
			}
		}

		private void SetupRenderer()
		{
			try
			{
				if (!FailedToCreateRenderTarget)
					try
					{ RenderTarget = new ControlRenderTarget(this); }
					catch
					{
						// The target is replaced before rethrowing so the finally block still has
						// a non-null target to take a window from; the rethrow reaches the outer
						// catch for logging and the user message.
						FailedToCreateRenderTarget = true;
						RenderTarget = new NullRenderTarget();
						throw;
					}
				else
					RenderTarget = new NullRenderTarget();
			}
			catch (Exception ex)
			{
				FLog.Error("Failed to setup OpenGL renderer!", ex);

				if (translator != null && applicationSettings != null)
				{
					// Flips the software-rendering setting relative to how the application started
					// and saves it at once, then tells the user.
					if (!OuterExtSpatialContentType.StartedWithSoftwareRendering)
					{
						applicationSettings.Write("/Gui/SoftwareRenderOnly", true);
						applicationSettings.FlushToFile();
						MessageBox.Show(FindForm(),
							translator.GetCatalog("VelocityPanel").GetTextWithFallback("FailedToInitializeOpenGL_HardwareRendering", translator.Language),
							translator.GetCatalog("Common").GetTextWithFallback("Error", translator.Language),
							MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
					else
					{
						applicationSettings.Write("/Gui/SoftwareRenderOnly", false);
						applicationSettings.FlushToFile();
						MessageBox.Show(FindForm(),
							translator.GetCatalog("VelocityPanel").GetTextWithFallback("FailedToInitializeOpenGL_SoftwareRendering", translator.Language),
							translator.GetCatalog("Common").GetTextWithFallback("Error", translator.Language),
							MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
				}
			}
			finally
			{
				// Runs on success and failure alike, so RenderWindow always comes from whichever
				// target ended up assigned.
				RenderWindow = RenderTarget.GetFullWindow();
			}
		}

		private void ReleaseRenderer()
		{
			renderTimer.Tick -= RenderTick;
			renderTimer.Stop();
			// Only a ControlRenderTarget is disposed; a NullRenderTarget is simply dropped.
			ControlRenderTarget renderTarget = RenderTarget as ControlRenderTarget;

			if (renderTarget != null && !renderTarget.IsDisposed)
				renderTarget.Dispose();

			RenderTarget = null;
			RenderWindow = null;

			renderTimer.Tick += RenderTick;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (stage != null)
			{
				stage.OnMouseDown(e);
				if (stage.MouseRotationEnabled && e.Button == MouseButtons.Left)
				{
					rotating = true;
					lastMousePos = e.Location;
				}
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (stage != null)
			{
				stage.OnMouseUp(e);
				if (e.Button == MouseButtons.Left)
					rotating = false;
			}
			base.OnMouseUp(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (stage != null)
			{
				stage.OnMouseMove(e);
				if (rotating)
				{
					// Rotation changes by the raw pixel delta, so dragging 5 pixels right and 3
					// down adds 5 to HorizontalRotation and 3 to VerticalRotation; moving
					// lastMousePos afterwards makes the next move add only the new distance.
					if (e.Location.X - lastMousePos.X != 0)
						stage.HorizontalRotation += e.Location.X - lastMousePos.X;
					if (e.Location.Y - lastMousePos.Y != 0)
						stage.VerticalRotation += e.Location.Y - lastMousePos.Y;

					lastMousePos = e.Location;
				}
			}
			base.OnMouseMove(e);
		}

		[Browsable(false)]
		public Stage Stage
		{
			get => stage;
			set
			{
				if (stage == value)
					return;

				// Clearing the drag flag stops a drag in progress from turning the newly assigned
				// stage, and the old stage loses the target and window so only the current stage
				// holds them.
				rotating = false;

				if (stage != null)
				{
					stage.RenderWindow = null;
					stage.RenderTarget = null;
				}
				stage = value;

				if (stage != null)
				{
					stage.RenderTarget = RenderTarget;
					stage.RenderWindow = RenderWindow;
					stage.Camera.AspectRatio = GetAspectRatio();
				}
			}
		}

		protected override void OnResize(EventArgs eventargs)
		{
			if (stage != null)
				stage.Camera.AspectRatio = GetAspectRatio();

			base.OnResize(eventargs);
		}

		#region Properties and Fields

		[Browsable(true)]
		[DefaultValue(100)]
		[Category("Behavior")]
		public int RenderInterval
		{
			get => renderTimer.Interval;
			set => renderTimer.Interval = value;
		}

		[Browsable(true)]
		[DefaultValue(false)]
		[Category("Behavior")]
		public bool RenderEnabled
		{
			get => renderTimer.Enabled;
			set => renderTimer.Enabled = value;
		}

		[Browsable(true)]
		[DefaultValue(NeedsActivationPolicy.Activate)]
		[Category("Behavior")]
		public NeedsActivationPolicy NeedsActivation { get; set; }

		[Browsable(false)]
		public RenderTarget RenderTarget { get; private set; }

		[Browsable(false)]
		public RenderWindow RenderWindow { get; private set; }

		public double GetAspectRatio()
		{
			// An 800 by 600 client area gives 1.333; with a zero height the double division yields
			// infinity or NaN instead of throwing.
			return this.ClientRectangle.Width / (double)this.ClientRectangle.Height;
		}

		#endregion
		#region Method's clutter

		private void Render()
		{
			// NeedsActivation decides what happens when the window is inactive: Activate continues
			// after activating it, Ignore skips this frame, and Halt turns the timer off until
			// RenderEnabled is set again. ThrowException raises out of the tick handler.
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
						throw new ApplicationException("Render Window needs activation.");
				}

			stage.Render();
			RenderTarget.Flush();
		}

		#endregion
		#region Event Handlers

		private void RenderTick(object sender, EventArgs e)
		{
			Render();
		}

		#endregion
	}
}
