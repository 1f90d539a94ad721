/*
 * Computes a length that is either the stored value itself (FixSize) or, in any other mode, that
 * value times another length. Setting UnscaledValue resets ScaledValue to it.
 * OnCustomTextScaleFactorChanged divides the value by the stage's factor to the power 0.15, so 10
 * / 2^0.15 ≈ 9.01 for a factor of 2.
 */
using System;

namespace Zennorio.View
{
    class Sizer
    {
        public Sizer()
        {
            Mode = SizerMode.FixSize;
            UnscaledValue = 0.0;
        }

        public Sizer(SizerMode mode, double value)
        {
            Mode = mode;
            UnscaledValue = value;
        }

        public SizerMode Mode { get; private set; }

        private double _unscaledValue;

        public double UnscaledValue
        {
            get { return _unscaledValue; }
            set
            {
                _unscaledValue = value;
                ScaledValue = value;
            }
        }

        public double ScaledValue { get; private set; }

        public void OnCustomTextScaleFactorChanged(Stage currentStage)
        {
            ScaledValue = UnscaledValue / Math.Pow(currentStage.CurrentCustomTextScaleFactor, 0.15);
        }

        public double Calculate(double other_lenght)
        {
            if (Mode == SizerMode.FixSize)
            {
                return ScaledValue;
            }
            else
            {
                return ScaledValue * other_lenght;
            }
        }
    }
}
