namespace Zennorio.F3DModel.Evaluation
{
    /// <summary>
    /// Wind models the evaluation panel checks for besides the WindModel list. The understory
    /// model (wind protection factor V2) is not among the WindModel values the panel offers, so it
    /// is never the selected one.
    /// </summary>
    internal static class F3DWindModel
    {
        public const WindModel WindProtectionFactorV2_Lauri = (WindModel)2;
    }
}
