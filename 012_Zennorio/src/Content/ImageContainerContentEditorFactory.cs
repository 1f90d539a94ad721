using Zennorio.OldCommon.Module;
using Mechanical.Core;

namespace Zennorio.Content {
	/// <summary>
	/// Both provider interfaces hand out a new editor that shares this service's registry, so
	/// callers own and dispose each instance they get.
	/// </summary>
	public class ImageContainerContentEditorFactory : ServiceBase, IImageContainerContentEditorProvider {
		IImageContainerContentEditor IObjectProvider<IImageContainerContentEditor>.Get() {
			return new ImageContainerContentEditor(this.Registry);
		}

		IDataEditor<ImageContainerContent> IObjectProvider<IDataEditor<ImageContainerContent>>.Get() {
			return new ImageContainerContentEditor(this.Registry);
		}
	}
}
