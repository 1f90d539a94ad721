using System;
using Tao.OpenGl;

namespace Zennorio.View
{
    /// <summary>
    /// ScaledSize starts at the unscaled size and is multiplied only when the text scale changes,
    /// so it has to be refreshed again after each change.
    /// </summary>
    public class NodeStyle
    {
        private float _unscaledSize;

        public NodeStyle()
        {
            Visible = true;
        }

        public bool Visible
        {
            get; set;
        }

        public Color Color
        {
            get; set;
        }

        public float UnscaledSize
        {
            get => this._unscaledSize;
            set
            {
                // Zero and negative sizes are rejected. Note that the string is passed as the
                // parameter name, not as the message.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("Size must be positive.");
                }

                this._unscaledSize = value;
                // Setting a size resets the scaling, so any earlier scale factor is lost until the
                // next change notification.
                ScaledSize = value;
            }
        }

        public float ScaledSize { get; private set; }

        public void OnCustomTextScaleFactorChanged(Stage currentStage)
        {
            ScaledSize = UnscaledSize * currentStage.CurrentCustomTextScaleFactor;
        }
    }

    /// <summary>
    /// Simply contains a <see cref="Color"/> and a width to
    /// pose a <see cref="Gl.glLineWidth(float)"/> and set the color
    /// when calling <see cref="Apply()"/> and <see cref="UseColor()"/>, respectively.
    /// </summary>
    public class LineStyle
    {
        public LineStyle()
        {
            Width = 1;
        }

        public Color Color { get; set; }
        public float Width { get; set; }


        /// <summary>
        /// Posits the line width and color.
        /// </summary>
        /// <remarks>
        /// The line width is posit globally via <see cref="Gl.glLineWidth(float)"/>.
        /// </remarks>
        public void Apply()
        {
            Gl.glLineWidth(this.Width);
            this.Color.Use();
        }

        /// <summary>
        /// Just sets the color without posit any line width.
        /// </summary>
        public void UseColor()
        {
            this.Color.Use();
        }
    }
}
