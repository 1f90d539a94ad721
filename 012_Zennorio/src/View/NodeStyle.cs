using Zennorio.ArborSonic3D.Utils.Info;
using System;
using System.Drawing;
namespace Zennorio.View
{
	/// <summary>
	/// Wraps a set of display properties of points.
	/// </summary>
	class NodeStyle
	{
		/// <summary>
		/// Constructs a <see cref="NodeStyle"/> instance that is set to visible.
		/// </summary>
		public NodeStyle()
		{
			Visible = true;
		}
		/// <summary>
		/// Gets or sets a value indicating whether the points of this kind are visible.
		/// </summary>
		public bool Visible { get; set; }
		/// <summary>
		/// Gets or sets the color the points are drawn with.
		/// </summary>
		public Color Color { get; set; }
		float _unscaled;
		/// <summary>
		/// Gets or sets the original (unscaled) size of the points.
		/// </summary>
		public float UnscaledSize
		{
			get { return _unscaled; }
			set
			{
				// Zero and negative sizes are rejected, because they cannot be used as a point
				// size.
				if(value <= 0.0f)
				{
					throw new ArgumentOutOfRangeException("Size must be positive.");
				}
				_unscaled = value;
				// Setting the size resets any earlier scaling until the next call to
				// OnCustomTextScaleFactorChanged.
				ScaledSize = value;
			}
		}

		/// <summary>
		/// Gets the scaled size of the points using the scale factor of the GUI by the time.
		/// </summary>
		public float ScaledSize { get; private set; }

		/// <summary>
		/// Callback function to be registered with the views and forms where scalability is supported.
		/// </summary>
		/// <param name="currentStage">The current <see cref="Stage"/> (model) instance to be
		/// updated with the new data.</param>
		public void OnCustomTextScaleFactorChanged(Stage currentStage)
		{
			// Always recomputed from the unscaled size, so repeated calls do not compound the
			// scaling.
			ScaledSize = UnscaledSize * currentStage.CurrentCustomTextScaleFactor;
		}
	}
}
