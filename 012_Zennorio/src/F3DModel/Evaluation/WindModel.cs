/*
 * Declares a wind model that yields a force together with its height and a momentum for each layer
 * height, plus the two model choices.
 */
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.IO.Settings;

namespace Zennorio.F3DModel.Evaluation
{
    internal interface IWindModel
    {
        void CalculateWindForce(out double forceInNewtons, out double heightInMeters);
        double CalculateMomentum(double layerHeightInMeters);
    }

    public enum WindModel
    {
        Uniform,
        EN1991,
    }
}
