/*
 * Computes a wind force with its height, and a momentum for a layer height.
 */
namespace Zennorio.F3DModel.Evaluation
{
    public interface IWindModel
    {
        void CalculateWindForce(out double forceInNewtons, out double heightInMeters);
        double CalculateMomentum(double layerHeightInMeters);
    }
}
