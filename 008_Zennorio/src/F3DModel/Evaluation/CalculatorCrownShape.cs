/*
 * Names the shapes a crown calculator can assume, including a custom one.
 */
namespace Zennorio.F3DModel.Evaluation
{
    public enum CalculatorCrownShape
    {
        Ellipse,
        Triangle,
        Rectangle,
        Custom
    }
}
