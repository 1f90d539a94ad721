/*
 * Computes a length either as a fixed value or as a multiple of another length. The value shrinks
 * slightly as the stage's text scale grows: a factor of 1.25 turns 10 into about 9.67.
 */
using System;

using Zennorio.Model.Math;

namespace Zennorio.View {

	public class Sizer {

		public Sizer() {
			this.Mode = SizerMode.FixSize;
			this.UnscaledValue = 0;
		}

		public Sizer(SizerMode mode, double value) {
			this.Mode = mode;
			this.UnscaledValue = value;
		}

		public SizerMode Mode { get; }

		double _unscaledValue;
		public double UnscaledValue
		{
			get { return _unscaledValue; }
			set
			{
				this._unscaledValue = value;
				// Resets the scaled value, so the stage scale must be reapplied after each change.
				this.ScaledValue = value;
			}
		}

		public double ScaledValue { get; private set; }

		public void OnCustomTextScaleFactorChanged(Stage currentStage) {
            //Experimental solution for more dynamic text scaling
			ScaledValue = UnscaledValue / Math.Pow(currentStage.CurrentCustomTextScaleFactor, 0.15);
		}

		public double Calculate(double other_lenght) {
			if (Mode == SizerMode.FixSize) {
				return ScaledValue;
			}
			return ScaledValue * other_lenght;
		}
	}

}
