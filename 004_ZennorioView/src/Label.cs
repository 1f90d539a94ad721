using System;
using System.Drawing;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.F3DModel;
using Zennorio.Model.Math;
using Tao.OpenGl;
using ArborSonicVector = Zennorio.Model.Math.Vector3D;

namespace Zennorio.View
{
    /// <summary>
    /// Draws text as a bitmap at the current raster position. The renderer it owns has to be
    /// released through Dispose.
    /// </summary>
    public class Label : IRenderer, IDisposable
    {
        // Default padding of the bounding box in pixels.
        public const int DefaultBoundingBoxPadding = 10;

        private readonly WinFormsTextRenderer textRenderer = new WinFormsTextRenderer();
        private bool _frameVisible = false;
        private bool _backgroundVisible = false;
        private Color _frameColor = Color.Black;
        private Color _backgroundColor = Color.White;


        public int BoundingBoxPadding { get; set; } = DefaultBoundingBoxPadding;

        public Label()
        {
            this.TextColor = Color.Black;
            this.TextAlignment = System.Drawing.ContentAlignment.BottomLeft;
        }

        public void Dispose()
        {
            this.textRenderer.Dispose();
        }

        public ArborSonicVector Offset { get; set; }
        
        /// <summary>
        /// Gets or sets text to render.
        /// </summary>
        /// <remarks>
        /// The text can be multiline by specifying newline by "&#92;n".
        /// </remarks>
        public string Text
        {
            get
            {
                return this.textRenderer.Text;
            }
            set
            {
                this.textRenderer.Text = value;
            }
        }

        public Font Font
        {
            get
            {
                return this.textRenderer.Font;
            }
            set
            {
                this.textRenderer.Font = value;
            }
        }

        public Color TextColor
        {
            get
            {
                return this.textRenderer.TextColor;
            }
            set
            {
                this.textRenderer.TextColor = value;
            }
        }
        public System.Drawing.ContentAlignment TextAlignment
        {
            get;
            set;
        }


        private Color ActualFrameColor
        {
            get
            {
                // A hidden frame is passed on as the renderer's transparent colour, not as a flag.
                if (!_frameVisible)
                    return WinFormsTextRenderer.TransparentColor;

                return _frameColor;
            }
        }

        public bool FrameVisible
        {
            get
            {
                return _frameVisible;
            }
            set
            {
                if (_frameVisible == value) return;
                _frameVisible = value;
                this.textRenderer.FrameColor = ActualFrameColor;
            }
        }

        public Color FrameColor
        {
            get
            {
                return _frameColor;
            }
            set
            {
                // Colours are compared by channel, so setting an equal colour does not push an
                // update to the renderer.
                if (_frameColor.A == value.A &&
                    _frameColor.R == value.R &&
                    _frameColor.G == value.G &&
                    _frameColor.B == value.B) return;

                _frameColor = value;
                this.textRenderer.FrameColor = ActualFrameColor;
            }
        }

        private Color ActualBackgroundColor
        {
            get
            {
                if (!_backgroundVisible)
                    return WinFormsTextRenderer.TransparentColor;

                return _backgroundColor;
            }
        }

        public bool BackgroundVisible
        {
            get
            {
                return _backgroundVisible;
            }
            set
            {
                if (_backgroundVisible == value) return;
                _backgroundVisible = value;
                this.textRenderer.BackColor = ActualBackgroundColor;
            }
        }

        public Color BackgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            set
            {
                if (_backgroundColor.A == value.A &&
                    _backgroundColor.R == value.R &&
                    _backgroundColor.G == value.G &&
                    _backgroundColor.B == value.B) return;

                _backgroundColor = value;
                this.textRenderer.BackColor = ActualBackgroundColor;
            }
        }

        /// <summary>
        /// If set to <see langword="true"/>, the depth test
        /// will disabled for this label and the label
        /// will be drawn on top of all other content.
        /// </summary>
        /// <remarks>
        /// It may be sensable to use this setting if you plan to
        /// rotate the zones elevators which might intersect with the lable.
        /// </remarks>
        public bool AlwaysVisible { get; set; }

        internal readonly struct Layout
        {
            internal Layout(Size bitmapSize, PointF textLocation, PointF origin)
            {
                BitmapSize = bitmapSize;
                TextLocation = textLocation;
                Origin = origin;
            }

            internal Size BitmapSize { get; }
            internal PointF TextLocation { get; }
            internal PointF Origin { get; }
        }

        /// <summary>
        /// An empty ink area gives an empty layout, which Render treats as nothing to draw.
        /// </summary>
        internal static Layout CalculateLayout(RectangleF inkBounds, SizeF measuredSize, int boundingBoxPadding, System.Drawing.ContentAlignment textAlignment)
        {
            if (inkBounds.Width <= 0 || inkBounds.Height <= 0)
            {
                return new Layout(bitmapSize: System.Drawing.Size.Empty,
                                  textLocation: System.Drawing.PointF.Empty,
                                  origin: System.Drawing.PointF.Empty);
            }

            // Ink sizes are rounded up to whole pixels, with at least 1, so no fractional glyph
            // edge is cut off.
            int inkWidth = Math.Max(1, (int)Math.Ceiling(inkBounds.Width));
            int inkHeight = Math.Max(1, (int)Math.Ceiling(inkBounds.Height));
            Size bitmapSize;
            if (boundingBoxPadding >= 0)
            {
                // Padding is added once to each dimension, so it is split across both sides by the
                // centering below; padding 10 gives 5 pixels on each side.
                bitmapSize = new Size(inkWidth + boundingBoxPadding, inkHeight + boundingBoxPadding);
            }
            else
            {
                // A negative padding switches to sizing from the measured layout plus 20 percent;
                // a 50 by 20 measurement gives a 60 by 24 bitmap.
                bitmapSize = new Size(
                    Math.Max(1, (int)Math.Round(measuredSize.Width * 1.20)),
                    Math.Max(1, (int)Math.Round(measuredSize.Height * 1.20)));
            }

            // Keep the visible ink centered in the bitmap using the maintained offset
            // between layout bounds and ink bounds.
            var textLocation = new PointF(
                (bitmapSize.Width - inkBounds.Width) / 2f - inkBounds.Left,
                (bitmapSize.Height - inkBounds.Height) / 2f - inkBounds.Top);

            // The horizontal part of the anchor decides which part of the rendered bitmap
            // aligns with the label position after OpenGL draws it.
            float originX = 0f;
            if (textAlignment == System.Drawing.ContentAlignment.BottomCenter ||
                textAlignment == System.Drawing.ContentAlignment.MiddleCenter ||
                textAlignment == System.Drawing.ContentAlignment.TopCenter)
            {
                originX = bitmapSize.Width / 2f;
            }
            else if (textAlignment == System.Drawing.ContentAlignment.BottomRight ||
                     textAlignment == System.Drawing.ContentAlignment.MiddleRight ||
                     textAlignment == System.Drawing.ContentAlignment.TopRight)
            {
                originX = bitmapSize.Width;
            }

            // Bottom alignments keep 0, since OpenGL bitmap positions are measured from the
            // lower-left corner.
            float originY = 0f;
            // The vertical part of the anchor uses the same bottom-left oriented anchor model,
            // only the vertical placement of the rendered bitmap changes.
            if (textAlignment == System.Drawing.ContentAlignment.MiddleLeft ||
                textAlignment == System.Drawing.ContentAlignment.MiddleCenter ||
                textAlignment == System.Drawing.ContentAlignment.MiddleRight)
            {
                originY = bitmapSize.Height / 2f;
            }
            else if (textAlignment == System.Drawing.ContentAlignment.TopLeft ||
                     textAlignment == System.Drawing.ContentAlignment.TopCenter ||
                     textAlignment == System.Drawing.ContentAlignment.TopRight)
            {
                originY = bitmapSize.Height;
            }

            return new Layout(bitmapSize, textLocation, new PointF(originX, originY));
        }

        #region implementation of IRenderer
        /// <summary>
        /// Renders the label.
        /// </summary>
        public void Render()
        {
            var metrics = this.textRenderer.TextMetrics;
            var layout = CalculateLayout(
                metrics.InkBounds,
                metrics.LayoutSizeF,
                this.BoundingBoxPadding,
                this.TextAlignment);
            if (layout.BitmapSize.IsEmpty)
            {
                return;
            }

            // Offset is undone by the matching translate at the end, which keeps the modelview
            // matrix balanced without pushing it; an exception in between would leave it shifted.
            Gl.glTranslated(Offset.X, Offset.Y, Offset.Z);

            int depth_test_was_enabled = 0;
            Gl.glGetBooleanv(Gl.GL_DEPTH_TEST, out depth_test_was_enabled);

            // Depth testing is only touched when it was on to begin with, so the state is the same
            // after the call as before.
            if (this.AlwaysVisible && depth_test_was_enabled == 1)
            {
                // disable depth test if desired
                Gl.glDisable(Gl.GL_DEPTH_TEST);
            }

            // apply the calculated layout to the text renderer
            this.textRenderer.SetLayout(layout.BitmapSize, layout.TextLocation);

            // OpenGL can clip text if the raster position is slightly offscreen, so
            // keep the raster position at the origin and let the precomputed offsets
            // place the bitmap inside the visible bounding box.
            Gl.glRasterPos3d(0, 0, 0);
            this.textRenderer.Render(layout.Origin.X, layout.Origin.Y);

            if (this.AlwaysVisible && depth_test_was_enabled == 1)
            {
                // restore depth test
                Gl.glEnable(Gl.GL_DEPTH_TEST);
            }

            Gl.glTranslated(-Offset.X, -Offset.Y, -Offset.Z);
        }
        #endregion
    }
}
