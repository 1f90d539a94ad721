using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.OldCommon.Translation;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Zennorio.Gui
{
	public partial class EvaluationPanel : UserControl, IActivateable, ITranslatable
	{

		/***************************** VARIABLES *****************************/

		/// <summary>
		/// Margin of the unit numeric control.
		/// </summary>
		private static readonly Padding UnitNumericMargin = new Padding(0, 2, 3, 2);
		/// <summary>
		/// Margin of the unit label.
		/// </summary>
		private static readonly Padding UnitLabelMargin = new Padding(3, 0, 7, 0);


		/// <summary>
		/// The event arguments for drawn crown area events.
		/// </summary>
		public class DrawnCrownAreaChangedEventArgs : EventArgs
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="DrawnCrownAreaChangedEventArgs"/> class.
			/// </summary>
			/// <param name="points">The points that define the closed curve.</param>
			/// <param name="pixel_length">The length of a pixel in SI unit.</param>
			/// <param name="area">The calculated area.</param>
			public DrawnCrownAreaChangedEventArgs(Point[] points, Double pixel_length, Double area)
			{
				// Stores the caller's array itself, not a copy, so later changes to that array
				// show through Points.
				this.Points = points;
				// Area is taken as given and is not checked against the points or this length, so
				// both must use the same scale for it to hold.
				this.LengthOfAPixelInSI = pixel_length;
				this.Area = area;
			}
			/// <summary>
			/// Gets the points that define the closed curve.
			/// </summary>
			public Point[] Points { get; private set; }
			/// <summary> 
			/// Gets the length of a pixel in SI unit.
			/// </summary>
			public Double LengthOfAPixelInSI { get; private set; }
			/// <summary>
			/// Gets the area.
			/// </summary>
			public Double Area { get; private set; }
		}
		/// <summary>
		/// Represents the method that will handle the drawn crown area changed event of a <see cref="EvaluationPanel"/>.
		/// </summary>
		public delegate void DrawnCrownAreaChangedEventHandler(Object sender, DrawnCrownAreaChangedEventArgs e);

		/// <summary>
		/// Structure required for the character by character render of the warning text.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		private struct fm
		{
			/// <summary>
			/// Only ever read as a whole string by the character renderer; the struct exists so the
			/// text travels as one value.
			/// </summary>
			public String warningText;
		};
	}
}
