/*
 * Chooses between a uniform wind model and an EN1991 wind model.
 */
namespace Zennorio.F3DModel.Evaluation
{
    public enum WindModel
    {
        Uniform,
        EN1991
    }
}
