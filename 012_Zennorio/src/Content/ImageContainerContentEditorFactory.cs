/*
 * Each Get call, through either provider interface, creates a new ImageContainerContentEditor on
 * this service's registry.
 */
using Zennorio.OldCommon.Module;

namespace Zennorio.Content {
	public class ImageContainerContentEditorFactory : ServiceBase, IImageContainerContentEditorProvider, IObjectProvider<IDataEditor<ImageContainerContent>> {
		IImageContainerContentEditor IObjectProvider<IImageContainerContentEditor>.Get() {
			return new ImageContainerContentEditor(this.Registry);
		}

		IDataEditor<ImageContainerContent> IObjectProvider<IDataEditor<ImageContainerContent>>.Get() {
			return new ImageContainerContentEditor(this.Registry);
		}
	}
}
