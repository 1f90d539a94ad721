using Zennorio.OldCommon.Translation;

namespace Zennorio.Gui
{
	/// <summary>
	/// Panel of the project images. The controller adds the image container editor as its only
	/// child, filling the panel; the panel itself has no texts of its own.
	/// </summary>
	internal class ImageContainerPanel : PanelBase, ITranslatable
	{
		private ITranslator translator;

		public ImageContainerPanel()
		{
			this.Name = "ImageContainerPanel";
		}

		public void SetupTranslation(ITranslator translator)
		{
			this.translator = translator;
		}

		public void TeardownTranslation()
		{
			this.translator = null;
		}
	}
}
