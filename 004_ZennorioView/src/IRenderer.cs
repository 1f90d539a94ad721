namespace Zennorio.View
{
    /// <summary>
    /// Rendering-related functions.
    /// </summary>
    public interface IRenderer
    {
        /// <summary>
        /// Renders the current content.
        /// </summary>
        void Render();
    }
}
