/*
 * Draws a vertical color scheme bar inside a render window through an orthographic camera and
 * passes most appearance settings straight to a ColorSchemeRenderer. UpdateArea turns pixel
 * margins, bar width and paddings into view units whose origin is the window center and whose unit
 * is the window height. It runs when the window is replaced, when its rectangle changes, or when a
 * margin or the unscaled bar width changes. Unscaled fonts, width and padding are kept beside
 * scaled copies, so OnCustomTextScaleFactorChanged can always scale from the originals; its new
 * values reach the renderer area on the next UpdateArea call.
 */
using System;
using System.Drawing;

using Zennorio.Model;
using Zennorio.Model.Math;
using Dim = Zennorio.Model.Math.Dim;


namespace Zennorio.View
{
    class ColorSchemeBar : IRenderer
    {
        public ColorSchemeBar()
        {
            this.cam = new Camera()
            {
                Projection = CameraProjection.Orthogonal,
                Position = new Model.Math.Vector3D(0, 0, 10),
            };
            this.rnd = new ColorSchemeRenderer()
            {
                Vertical = true,

                ReferenceLinesVisible = false,

                RefValuesVisible = false,
                LabelAlignment = ContentAlignment.MiddleLeft,
            };
        }

        public RenderWindow Window
        {
            get { return this.wnd; }
            set
            {
                // Detaching from the old window first keeps its resize events from driving this
                // bar after the switch.
                if (this.wnd != null)
                    this.wnd.RectangleChanged -= this.Window_RectangleChanged;

                this.wnd = value;

                if (this.wnd != null)
                    this.wnd.RectangleChanged += this.Window_RectangleChanged;

                // With a null window UpdateArea returns at once, so the renderer keeps its
                // previous area.
                this.UpdateArea();
            }
        }
        private void Window_RectangleChanged(object sender, EventArgs e)
        {
            this.UpdateArea();
        }

        public ColorScheme ColorScheme
        {
            get { return this.rnd.ColorScheme; }
            set { this.rnd.ColorScheme = value; }
        }

        public VelocityStandardizer VelocityStandardizer
        {
            get { return this.rnd.VelocityStandardizer; }
            set { this.rnd.VelocityStandardizer = value; }
        }

        public int LeftMargin
        {
            get { return this.left_margin; }
            set
            {
                // Equal values return early and skip the area recomputation.
                if (this.left_margin == value)
                    return;

                this.left_margin = value;
                this.UpdateArea();
            }
        }
        public int TopMargin
        {
            get { return this.top_margin; }
            set
            {
                if (this.top_margin == value)
                    return;

                this.top_margin = value;
                this.UpdateArea();
            }
        }
        public int BottomMargin
        {
            get { return this.bottom_margin; }
            set
            {
                if (this.bottom_margin == value)
                    return;

                this.bottom_margin = value;
                this.UpdateArea();
            }
        }

		int left_margin, top_margin, bottom_margin;

        public int UnscaledBarWidth
        {
            get { return this._unscaledBarWidth; }
            set
            {
                // Setting the unscaled width also resets the scaled width to the same value, so
                // any earlier scaling is lost until OnCustomTextScaleFactorChanged runs again.
                this._unscaledBarWidth = value;
                this.ScaledBarWidth = value;
                this.UpdateArea();
            }
        }
        public int ScaledBarWidth { get; private set; }
        int _unscaledBarWidth;

        public bool LabelsVisible
        {
            get { return this.rnd.LabelsVisible; }
            set { this.rnd.LabelsVisible = value; }
        }

        public IRasterFont LabelFont
        {
            get
            {
                return this.unscaledLabelFont;
            }
            set
            {
                this.unscaledLabelFont = value;
                this.rnd.LabelFont = value;
            }
        }

        public void OnCustomTextScaleFactorChanged(Stage currentStage)
        {
            // Fonts and sizes are always derived from the stored unscaled values, so repeated
            // scale changes do not compound.
            this.rnd.LabelFont = currentStage.TryGetScaledRasterFont(this.LabelFont);
            this.rnd.RefValueLabelFont = currentStage.TryGetScaledRasterFont(this.RefValueFont);
            this.ScaledBarWidth = currentStage.GetScaledTextHeight(this.UnscaledBarWidth);
            this.ScaledLabelPadding = currentStage.GetScaledTextHeight(this.UnscaledLabelPadding);
        }

        IRasterFont unscaledLabelFont;

        public int UnscaledLabelPadding
        {
            get { return this._unscaledLabelPadding; }
            set
            {
                this._unscaledLabelPadding = value;
                this.ScaledLabelPadding = value;
            }
        }
        public int ScaledLabelPadding { get; private set; }

        int _unscaledLabelPadding;
        public bool RefValuesVisible
        {
            get { return this.rnd.RefValuesVisible; }
            set { this.rnd.RefValuesVisible = value; }
        }
        public IRasterFont RefValueFont
        {
            get
            {
                return this.unscaledRefValueFont;
            }
            set
            {
                this.unscaledRefValueFont = value;
                this.rnd.RefValueLabelFont = value;
            }
        }
        /// <summary>
        /// This plain property is read only in UpdateArea, so a new padding takes effect at the
        /// next area update.
        /// </summary>
        public int RefValuePadding { get; set; }

        public string MinRefValueText
        {
            get { return this.rnd.MinRefValueText; }
            set { this.rnd.MinRefValueText = value; }
        }
        public string MaxRefValueText
        {
            get { return this.rnd.MaxRefValueText; }
            set { this.rnd.MaxRefValueText = value; }
        }
        public ColorSchemeRenderer.LabelTranslatorCallback LabelTranslator
        {
            get { return this.rnd.LabelTranslator; }
            set { this.rnd.LabelTranslator = value; }
        }
        IRasterFont unscaledRefValueFont;
        #region IRenderer Members

        public void Render()
        {
            // The bar's own projection and camera position are set before drawing, so the
            // renderer's area is interpreted in this bar's coordinates.
            this.cam.SetupProjection();
            this.cam.SetupPosition();

            this.rnd.Render();
        }

        #endregion
        /// <summary>
        /// Example: an 800x600 window with left margin 20, bar width 30 and bottom and top margins
        /// 10 gives left (20-400)/600 ≈ -0.633, right (50-400)/600 ≈ -0.583, bottom (10-300)/600 ≈
        /// -0.483 and top (300-10)/600 ≈ 0.483.
        /// </summary>
        void UpdateArea()
        {
            if (this.wnd == null)
                return;

            this.width = this.wnd.Rectangle.Width;
            this.height = this.wnd.Rectangle.Height;

            // width and height are doubles, so this and the divisions below are floating-point; a
            // zero height yields infinity or NaN rather than an exception.
            this.cam.AspectRatio = this.width / this.height;
            this.rnd.Area = new Model.Math.Rectangle(
                (this.left_margin - this.width / 2) / this.height,
                (this.bottom_margin - this.height / 2) / this.height,
                (this.left_margin + this.ScaledBarWidth - this.width / 2) / this.height,
                (this.height / 2 - this.top_margin) / this.height
            );

            // Paddings use the same height-normalized units and shift the labels along x only.
            this.rnd.LabelOffset = new Model.Math.Vector2D(this.ScaledLabelPadding / this.height, 0);
            this.rnd.RefValueLabelOffset = new Model.Math.Vector2D(this.RefValuePadding / this.height, 0);
        }

        Camera cam;
        ColorSchemeRenderer rnd;
        RenderWindow wnd;

		double width, height;
    }
}
