/*
 * Base for a renderable view that owns its render quality, camera and scene and draws them each
 * frame through Render. Render sets GL state, clears, rotates the model about the rotation origin
 * and then hands over to RenderActualContent. The class tracks the RenderTarget and RenderWindow
 * it draws into and derives a text scale factor from the window size. It calls the subclass's
 * OnCustomTextScaleFactorChanged whenever the window or its rectangle changes. Mouse events arrive
 * through the internal On* methods and are re-raised to subscribers.
 */
using System;
using System.Windows.Forms;

using Zennorio.ArborSonic3D.Utils;

using Drawing = System.Drawing;

namespace Zennorio.View
{
    public abstract class Stage : IRenderer
    {
        RenderTarget render_target;
        RenderWindow render_window;

        BoundedVariable rotVertical;
        BoundedVariable rotHorizontal;

        public Stage()
        {
            // Horizontal rotation uses the range [-180, 180] with ContinueCircular, and vertical
            // rotation uses [-90, 0] with TakeBoundery. The rotation setters below assign through
            // these objects.
            rotHorizontal = new BoundedVariable(-180.0, 180.0, OutOfRangePolicy.ContinueCircular);
            rotVertical = new BoundedVariable(-90.0, 0.0, OutOfRangePolicy.TakeBoundery);

            // These run in the base constructor, so Quality, Camera and Scene exist before any
            // subclass constructor body runs.
            SetupRenderQuality();
            SetupCamera();
            SetupScene();
        }

        public RenderTarget RenderTarget
        {
            get { return render_target; }

            set
            {
                // Assigning the same target again raises no event.
                if (render_target == value)
                {
                    return;
                }

                render_target = value;

                EventHandler hdl = RenderTargetChanged;

                if (hdl != null)
                {
                    hdl(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler RenderTargetChanged;

        public RenderWindow RenderWindow
        {
            get { return render_window; }

            set
            {
                if (render_window == value)
                {
                    return;
                }

                // The handler moves from the old window to the new one, so only size changes of
                // the current window reach this stage.
                if (render_window != null)
                {
                    render_window.RectangleChanged -= OnRenderWindow_RectangleChanged;
                }

                render_window = value;

                if (render_window != null)
                {
                    render_window.RectangleChanged += OnRenderWindow_RectangleChanged;
                }

                OnRenderWindowChanged();
            }
        }

        private void OnRenderWindowChanged()
        {
            RenderWindowChanged?.Invoke(this, EventArgs.Empty);

            // This runs even when the new window is null; the scale factor then falls back to 1.
            OnRenderWindow_RectangleChanged(render_window, EventArgs.Empty);
        }

        private void OnRenderWindow_RectangleChanged(object sender, EventArgs e)
        {
            this.OnCustomTextScaleFactorChanged();
        }

        public event EventHandler RenderWindowChanged;

        public RenderQuality Quality { get; protected set; }

        void SetupRenderQuality()
        {
            Quality = new RenderQuality();
            Quality.Blending = true;
            Quality.DepthTest = true;
            Quality.LineSmooth = false;
            Quality.PointSmooth = false;
            Quality.PolygonSmooth = false;
        }

        public Camera Camera { get; set; }

        void SetupCamera()
        {
            Camera = new Camera();
            Camera.ViewDistance = 100;
        }

        public Scene Scene { get; private set; }

        void SetupScene()
        {
            Scene = new Scene();
            Scene.BackgroundColor = Color.White;
        }

        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseUp;
        public event MouseEventHandler MouseMove;

        /// <summary>
        /// These methods are internal, so only this assembly raises the events; the sender passed
        /// on is the stage.
        /// </summary>
        internal void OnMouseDown(MouseEventArgs e)
        {
            MouseEventHandler hdl = MouseDown;

            if (hdl != null)
            {
                hdl(this, e);
            }
        }

        internal void OnMouseUp(MouseEventArgs e)
        {
            MouseEventHandler hdl = MouseUp;

            if (hdl != null)
            {
                hdl(this, e);
            }
        }

        internal void OnMouseMove(MouseEventArgs e)
        {
            MouseEventHandler hdl = MouseMove;

            if (hdl != null)
            {
                hdl(this, e);
            }
        }

        public bool MouseRotationEnabled { get; protected set; }

        public double RotationOrigoX { get; set; }
        public double RotationOrigoY { get; set; }
        public double RotationOrigoZ { get; set; }

        public double VerticalRotation
        {
            get { return rotVertical.AsDouble; }

            set
            {
                rotVertical.AsDouble = value;
                OnVerticalRotationChanged();
            }
        }

        public double HorizontalRotation
        {
            get { return rotHorizontal.AsDouble; }

            set
            {
                rotHorizontal.AsDouble = value;
                OnHorizontalRotationChanged();
            }
        }

        public event EventHandler HorizontalRotationChanged;
        protected virtual void OnHorizontalRotationChanged()
        {
            HorizontalRotationChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler VerticalRotationChanged;
        protected virtual void OnVerticalRotationChanged()
        {
            VerticalRotationChanged?.Invoke(this, EventArgs.Empty);
        }

        public float CurrentCustomTextScaleFactor
        {
            get
            {
                var windowSize = this.RenderWindow?.Rectangle.Size;

                if (!windowSize.HasValue) return 1.0f;

                // NOTE: If a single window is narrower than this, we use width instead of height for scaling
                float minWindowWidth = windowSize.Value.Width < windowSize.Value.Height ? 1152 : 864;

                // The smaller side is used, measured against 1152 in portrait and 864 otherwise. A
                // 1920 x 1080 window gives 1080 / 864 = 1.25, while 800 x 1600 gives 800, which is
                // not above 1152, so the factor is 1.
                float windowWidth = windowSize.Value.Width < windowSize.Value.Height ? windowSize.Value.Width : windowSize.Value.Height;

                // The factor is never below 1, so text is only ever enlarged.
                if (windowWidth <= minWindowWidth)
                {
                    return 1.0f;
                }
                else
                {
                    return windowWidth / minWindowWidth;
                }
            }
        }

        protected abstract void OnCustomTextScaleFactorChanged();

        public void RaiseCustomTextScaleFactorChanged()
        {
            this.OnCustomTextScaleFactorChanged();
        }

        public int GetScaledTextHeight(int defaultHeight, float scaleMultiplier = 1.0f)
        {
            // A height of 12 at factor 1.25 gives 15. Halves round to even under Math.Round's
            // default.
            return (int)Math.Round(defaultHeight * this.CurrentCustomTextScaleFactor * scaleMultiplier);
        }

        public IRasterFont TryGetScaledRasterFont(FontSpecification fontSpec)
        {
            // A null specification, including one from a null font in the overload below, yields
            // null rather than the null font.
            if (fontSpec == null)
                return null;

            // Only the height is scaled; the character set, family and style are copied unchanged.
            FontSpecification scaledSpec = new FontSpecification(
                fontSpec.CharacterSet,
                fontSpec.FontFamily,
                GetScaledTextHeight(fontSpec.Height),
                fontSpec.Style
                );

            // NullRasterFont.Instance is passed to the registry as the fallback value.
            IRasterFont result = PlatformBinding.FontRegistry.Instance.TryGetRasterFont(
                scaledSpec,
                NullRasterFont.Instance
                );

            return result;
        }

        public IRasterFont TryGetScaledRasterFont(IRasterFont font)
        {
            return this.TryGetScaledRasterFont(font?.Specification);
        }

        public virtual void Render()
        {
            // Quality flags are re-applied each frame, then the projection and camera position,
            // then the clear color and buffer clear, all before any model transform.
            Quality.Setup();
            Camera.SetupProjection();
            Camera.SetupPosition();

            Scene.Setup();
            Scene.Clear();

            // Rotation happens about the rotation origin: move it to the origin, rotate vertically
            // about x and horizontally about z in degrees, then move back. GL applies these to
            // vertices in reverse order, so the z rotation acts first.
            Transformation.Translate(RotationOrigoX, RotationOrigoY, RotationOrigoZ);
            Transformation.Rotate(1.0, 0.0, 0.0, this.rotVertical.AsDouble);
            Transformation.Rotate(0.0, 0.0, 1.0, this.rotHorizontal.AsDouble);
            Transformation.Translate(-RotationOrigoX, -RotationOrigoY, -RotationOrigoZ);

            RenderActualContent();
        }

        public abstract bool IsReady();

        protected abstract void RenderActualContent();
        
        /// <summary>
        /// Utility class for grouping sub-stages.
        /// 
        /// <para>
        /// Use as base for nested classes on the
        /// Stage that want to hold subclusters of settings.
        /// </para>
        /// </summary>
        public abstract class Set
        {
            /// <summary>
            /// The stage given at construction; it is not checked for null.
            /// </summary>
            protected Stage owner;

            public Set(Stage owner)
            {
                this.owner = owner;
            }
        }
    }
}
