namespace Zennorio.View
{
    /// <summary>
    /// Describes different algorithm types for transparency calculation.
    /// </summary>
    public enum Transparency
    {
        /// <summary>
        /// Not transparent.
        /// </summary>
        Opacque = 0,
        /// <summary>
        /// A fix percentage.
        /// </summary>
        Fixed = 1,
        /// <summary>
        /// Coefficiency adding color schema.
        /// </summary>
        ColorSchemaDefined = 2
    }
}
