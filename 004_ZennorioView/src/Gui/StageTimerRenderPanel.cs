/*
 * A WinForms panel that draws an assigned Stage on a UI timer and turns left-button drags into
 * stage rotation. Construction creates a GL render target for the panel itself. If that fails, a
 * process-wide flag makes this panel and every later one fall back to a NullRenderTarget. The
 * failure is logged and, once SetupTranslation has supplied translations and settings, reported in
 * a message box that also flips the stored software-rendering setting. Assigning Stage hands the
 * stage the panel's target and window. Each timer tick then handles activation per
 * NeedsActivation, renders the stage and flushes the target.
 */
using Zennorio.Log;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zennorio.OldCommon.Translation;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.View.PlatformBinding;

namespace Zennorio.View.Gui {
    public class StageTimerRenderPanel : Panel {
        /// <summary>
        /// True from a left-button press, made while the stage allows mouse rotation, until the
        /// next left-button release; OnMouseMove rotates only while it is set.
        /// </summary>
        private bool rotating;
        private Point lastMousePos;
        private Stage stage;
        private Timer renderTimer;

        public StageTimerRenderPanel() : base() {
            this.SetStyle(ControlStyles.Selectable, true);
            this.renderTimer = new Timer();
            // Starts at 100 ms and disabled, matching the DefaultValue attributes below, so
            // nothing renders until RenderEnabled is set.
            this.renderTimer.Interval = 100;
            this.renderTimer.Enabled = false;
            this.renderTimer.Tick += RenderTick;
            this.NeedsActivation = NeedsActivationPolicy.Activate;
            this.rotating = false;

            // Runs last so the timer and policy already exist when the target's constructor forces
            // handle creation, which can call OnFailedToSetupRendering on this panel.
            SetupRenderer();
        }

        protected override void Dispose(bool disposing) {
            if (disposing ) {
                // The target is released before base disposal because ControlRenderTarget unhooks
                // its control events only from a control that is not yet disposed.
                ReleaseRenderer();
            }

            base.Dispose(disposing);
        }
        
        // This is all a bit ugly.
        private static ITranslator translator = null;
        /// <summary>
        /// Shared by all panels; until SetupTranslation supplies both, a setup failure is only
        /// logged, with no message box and no settings write.
        /// </summary>
        private static IApplicationSettings applicationSettings = null;
        public static void SetupTranslation(ITranslator _translator, IApplicationSettings settings)
        {
            translator = _translator ?? throw new ArgumentNullException(nameof(_translator));
            applicationSettings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        private static readonly object srLock = new object();

        private static bool failedToCreateRenderTarget = false;
        /// <summary>
        /// Once set it stays true for the process, so panels constructed afterwards skip GL and
        /// take a NullRenderTarget.
        /// </summary>
        public static bool FailedToCreateRenderTarget
        {
            get
            {
                lock (srLock)
                {
                    return failedToCreateRenderTarget;
                }
            }

            private set
            {
                lock (srLock)
                {
                    failedToCreateRenderTarget = value;
                }
            }
        }

        private void SetupRenderer()
        {
            try
            {
                if (FailedToCreateRenderTarget)
                {
                    this.RenderTarget = new NullRenderTarget();
                }
                else
                {
                    this.RenderTarget = new ControlRenderTarget(this);
                }
            }
            catch (Exception ex)
            {
                // On the first failure this installs a NullRenderTarget, so the finally block has
                // a target to take the window from.
                OnFailedToSetupRendering(ex);
            }
            finally
            {
                this.RenderWindow = this.RenderTarget.GetFullWindow();
            }
        }

        /// <summary>
        /// Called when setting up rendering fails.
        /// Logs and shows an error message box if translator and settings are provided.
        /// </summary>
        /// <param name="ex">The error that occurred.</param>
        internal void OnFailedToSetupRendering(Exception ex)
        {
            // Only the first failure in the process is handled; later calls return at once.
            if (FailedToCreateRenderTarget)
            {
                return;
            }

            FailedToCreateRenderTarget = true;

            this.RenderTarget = new NullRenderTarget();
            this.RenderWindow = this.RenderTarget.GetFullWindow();

            FLog.Error("Failed to setup OpenGL renderer!", ex);

            if (translator == null || applicationSettings == null)
            {
                return;
            }

            // The stored setting is flipped relative to how this run started: a hardware-rendering
            // start writes true, a software-rendering start writes false, each with its own
            // message, and the setting is flushed before the modal box appears.
            if (!Content.OuterExtSpatialContentType.StartedWithSoftwareRendering)
            {
                applicationSettings.Write("/Gui/SoftwareRenderOnly", true);
                applicationSettings.FlushToFile();

                System.Windows.Forms.MessageBox.Show(
                    this.FindForm(),
                    translator.GetCatalog("VelocityPanel").GetTextWithFallback("FailedToInitializeOpenGL_HardwareRendering", translator.Language),
                    translator.GetCatalog("Common").GetTextWithFallback("Error", translator.Language),
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
            }
            else
            {
                applicationSettings.Write("/Gui/SoftwareRenderOnly", false);
                applicationSettings.FlushToFile();

                System.Windows.Forms.MessageBox.Show(
                    this.FindForm(),
                    translator.GetCatalog("VelocityPanel").GetTextWithFallback("FailedToInitializeOpenGL_SoftwareRendering", translator.Language),
                    translator.GetCatalog("Common").GetTextWithFallback("Error", translator.Language),
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);           
            }
        }

        private void ReleaseRenderer() {            
            this.renderTimer.Tick -= RenderTick;
            this.renderTimer.Stop();
            
            // Only a ControlRenderTarget that is not yet disposed gets disposed; any other target
            // is just dropped. The tick handler is added back afterwards, so the timer keeps one
            // subscription but stays stopped.
            if (this.RenderTarget is ControlRenderTarget controlRenderTarget && controlRenderTarget.IsDisposed == false) {
                controlRenderTarget.Dispose();
            }

            this.RenderTarget = null;
            this.RenderWindow = null;

            this.renderTimer.Tick += RenderTick;
        }

        protected override void OnMouseDown(MouseEventArgs e) {
            if (this.stage != null) {
                this.stage.OnMouseDown(e);
                // The press position becomes the reference point for the first drag delta.
                if (stage.MouseRotationEnabled == true && e.Button == MouseButtons.Left) {
                    this.rotating = true;
                    this.lastMousePos = e.Location;
                }
            }

            base.OnMouseDown(e);
        }
        protected override void OnMouseUp(MouseEventArgs e) {
            if (this.stage != null) {
                this.stage.OnMouseUp(e);
                if (e.Button == MouseButtons.Left) {
                    this.rotating = false;
                }
            }

            base.OnMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            if (this.stage != null) {
                this.stage.OnMouseMove(e);
                if (this.rotating == true) {
                    // Pixel deltas are added straight to the rotations: moving from (100, 50) to
                    // (103, 48) adds 3 horizontally and -2 vertically, and the reference then
                    // moves so each delta is incremental.
                    if (e.Location.X - this.lastMousePos.X != 0) {
                        this.stage.HorizontalRotation += e.Location.X - this.lastMousePos.X;
                    }
                    if (e.Location.Y - this.lastMousePos.Y != 0) {
                        this.stage.VerticalRotation += e.Location.Y - this.lastMousePos.Y;
                    }

                    this.lastMousePos = e.Location;
                }
            }

            base.OnMouseMove(e);
        }

        [System.ComponentModel.Browsable(false)]
        public Stage Stage {
            get {
                return this.stage;
            }
            set {
                // Reassigning the same stage does nothing; otherwise any drag is cancelled and the
                // old stage is detached before the new one gets the panel's target, window and
                // current aspect ratio.
                if (this.stage == value) {
                    return;
                }

                this.rotating = false;
                if (this.stage != null) {
                    this.stage.RenderWindow = null;
                    this.stage.RenderTarget = null;
                }

                this.stage = value;
                if (this.stage != null) {
                    this.stage.RenderTarget = this.RenderTarget;
                    this.stage.RenderWindow = this.RenderWindow;
                    this.stage.Camera.AspectRatio = this.GetAspectRatio();
                }
            }
        }

        protected override void OnResize(EventArgs eventargs) {
            if (this.stage != null) {
                this.stage.Camera.AspectRatio = this.GetAspectRatio();
            }

            base.OnResize(eventargs);
        }

        [Browsable(true), DefaultValue(100)]
        [Category("Behavior")]
        public int RenderInterval {
            get {
                return this.renderTimer.Interval;
            }
            set {
                this.renderTimer.Interval = value;
            }
        }

        [Browsable(true), DefaultValue(false)]
        [Category("Behavior")]
        public bool RenderEnabled {
            get {
                return this.renderTimer.Enabled;
            }
            set {
                this.renderTimer.Enabled = value;
            }
        }

        [Browsable(true), DefaultValue(NeedsActivationPolicy.Activate)]
        [Category("Behavior")]
        public NeedsActivationPolicy NeedsActivation {
            get;
            set;
        }

        [Browsable(false)]
        public RenderTarget RenderTarget {
            get;
            private set;
        }

        [Browsable(false)]
        public RenderWindow RenderWindow {
            get;
            private set;
        }

        public double GetAspectRatio() {
            // With double division, 800 by 600 gives about 1.333, while a zero height gives
            // infinity (NaN if width is zero too) instead of throwing.
            return (double)this.ClientRectangle.Width / (double)this.ClientRectangle.Height;
        }
        
        private void Render() {
            // With an inactive window, Activate makes it current and continues, Ignore skips this
            // frame, Halt skips it and stops the timer (RenderEnabled then reads false), and
            // ThrowException throws out of the tick.
            if (!this.RenderWindow.IsActive) {
                switch (this.NeedsActivation) {
                    case NeedsActivationPolicy.Activate:
                        this.RenderWindow.Activate(true);
                        break;
                    case NeedsActivationPolicy.Ignore:
                        return;
                    case NeedsActivationPolicy.Halt:
                        this.renderTimer.Enabled = false;
                        return;
                    case NeedsActivationPolicy.ThrowException:
                        throw new ApplicationException("Render Window needs activation.");
                }
            }
            // The stage draws first, then Flush presents the frame; for a ControlRenderTarget that
            // swaps buffers and throws if the swap fails.
            this.stage.Render();
            this.RenderTarget.Flush();
        }

        /// <summary>
        /// This is a WinForms timer, so ticks and rendering run on the UI thread.
        /// </summary>
        private void RenderTick(object sender, EventArgs e) {
            this.Render();
        }
    }
}
