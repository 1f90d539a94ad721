/*
 * Draws text as a white-filled glyph path with a coloured outline, positioned relative to a given
 * point. The text is bold Arial, with an optional underline. Callers set FontSize and
 * TextOutlinePenWidth, and may pass a one-off outline colour to a single draw. Disposing releases
 * the pen and both fonts.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Zennorio.Evaluation
{
	internal class StringRenderer : ArborSonic3D.Utils.DisposableObject
	{
		public StringRenderer()
		{
			this.textOutlinePen = new Pen( Color.Black );
		}

		protected override void Dispose( bool bIsDisposing )
		{
			if ( !this.IsDisposed )
			{
				// Listeners are notified before the pen and fonts are released.
				base.RaiseDisposing( bIsDisposing );

				if ( bIsDisposing )
				{
					if ( this.textOutlinePen != null )
					{
						this.textOutlinePen.Dispose();
						this.textOutlinePen = null;
					}

					if ( this.fontNumbers != null )
					{
						this.fontNumbers.Dispose();
						this.fontNumbers = null;
					}

					if ( this.fontUnderlined != null )
					{
						this.fontUnderlined.Dispose();
						this.fontUnderlined = null;
					}
				}
			}

			base.Dispose( bIsDisposing );
		}

		private void DrawText( Graphics g,
		                       Brush innerBrush, Pen outerPen,
		                       Font font, float fFontSize,
		                       PointF ptTextCenter, string sText,
		                       out RectangleF rcBounds )
		{
			using ( GraphicsPath ph = new GraphicsPath() )
			{
				// fFontSize is passed as the em size, so the Font object supplies only its family
				// and style.
				ph.AddString( sText, font.FontFamily, (int)font.Style, fFontSize, ptTextCenter, StringFormat.GenericDefault );
				rcBounds = ph.GetBounds();
				Matrix matrix = new Matrix();
				// Shifts the path left and up by half of its width or height plus the gap between
				// the point and the bounds' left or top edge. The returned bounds are moved by the
				// same offset.
				PointF pt = new PointF(
					(( rcBounds.Width + System.Math.Abs( ptTextCenter.X - rcBounds.Left ) ) / -2f),
					(( rcBounds.Height + System.Math.Abs( ptTextCenter.Y - rcBounds.Top ) ) / -2f) );
				matrix.Translate( pt.X, pt.Y );
				ph.Transform( matrix );
				rcBounds.X += pt.X;
				rcBounds.Y += pt.Y;
				// The stroke is drawn first, so the fill paints over its inner half and only the
				// outer part of the outline stays visible.
				g.DrawPath( outerPen, ph );
				g.FillPath( innerBrush, ph );
			}
		}

		public void DrawText( Graphics g, string str, bool bUnderlined, PointF ptTextCenter, out RectangleF rcTextBoundingBox, System.Nullable<Color> textOutlineColor = null )
		{
			// The pen is shared, so an override colour is applied only for this call and restored
			// in finally, even when drawing throws.
			Color textOutlinePenColorOrig = this.textOutlinePen.Color;
			if ( textOutlineColor.HasValue )
			{
				this.textOutlinePen.Color = textOutlineColor.Value;
			}

			try
			{
				if ( bUnderlined )
				{
					this.DrawText( g, Brushes.White, this.textOutlinePen, this.fontUnderlined, this.FontSize, ptTextCenter, str, out rcTextBoundingBox );
				}
				else
				{
					this.DrawText( g, Brushes.White, this.textOutlinePen, this.fontNumbers, this.FontSize, ptTextCenter, str, out rcTextBoundingBox );
				}
			}
			finally
			{
				if ( textOutlineColor.HasValue )
				{
					this.textOutlinePen.Color = textOutlinePenColorOrig;
				}
			}
		}

		public float TextOutlinePenWidth
		{
			get
			{
				return this.textOutlinePen.Width;
			}
			set
			{
				this.textOutlinePen.Width = value;
			}
		}

		public float FontSize
		{
			get
			{
				return this.fontSize;
			}
			set
			{
				this.fontSize = value;
			}
		}

		private Pen textOutlinePen;
		/// <summary>
		/// Stays 0 until set, and it is the size actually used for drawing.
		/// </summary>
		private float fontSize;

		/// <summary>
		/// The size 10 here is never used for drawing, because DrawText passes FontSize instead.
		/// </summary>
		private Font fontNumbers = new Font( new FontFamily( "Arial" ), 10, FontStyle.Bold );
		private Font fontUnderlined = new Font( new FontFamily( "Arial" ), 10, FontStyle.Bold | FontStyle.Underline );
	}
}
