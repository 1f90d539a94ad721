namespace Zennorio.Content
{
    /// <summary>
    /// Hands out a new image container editor with the list and preview settings of its full
    /// interface.
    /// </summary>
    public interface IImageContainerContentEditorProvider : IObjectProvider<IImageContainerContentEditor>
    {
    }
}
