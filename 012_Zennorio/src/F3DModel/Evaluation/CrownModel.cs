/*
 * Lists crown shapes and crown-model choices, plus a contract that yields the total crown area
 * when one can be computed.
 */
using System;

namespace Zennorio.F3DModel.Evaluation
{
    public enum CalculatorCrownShape
    {
        Ellipse,
        Triangle,
        Rectangle,
        Custom
    }

    [Flags]
    public enum CrownModel
    {
        Manual = 1,
        Calculator = 2,
        Drawn = 4,
        /// <summary>
        /// UniformCrownModels is 1|2|4 = 7; EN1991CrownModels is 2|4 = 6, which leaves out Manual.
        /// No member has value 0.
        /// </summary>
        UniformCrownModels = Manual | Calculator | Drawn,
        EN1991CrownModels = Calculator | Drawn
    }

    public interface ICrownModel
    {
        bool TryGetTotalArea(out double areaInSquareMeters);
    }
}
