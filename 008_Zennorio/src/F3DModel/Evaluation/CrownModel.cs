/*
 * Bit flags for crown models, plus masks combining all three and Calculator with Drawn.
 */
using System;

namespace Zennorio.F3DModel.Evaluation
{
    [Flags]
    public enum CrownModel
    {
        Manual = 1,
        Calculator = 2,
        Drawn = 4,
        UniformCrownModels = Manual | Calculator | Drawn,
        EN1991CrownModels = Calculator | Drawn
    }
}
