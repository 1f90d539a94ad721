/*
 * Shows one image container in a panel by placing a data editor, obtained from the registry,
 * inside it. The constructor checks both arguments before calling SetupGui, because SetupGui reads
 * the registry and gives the stored content to the editor.
 */
using Zennorio.OldCommon.Translation;
using Zennorio.ArborSonic3D;
using Zennorio.Content;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Gui;
using Zennorio.OldCommon.Module;
using System.Windows.Forms;


namespace Zennorio.Controller
{
    class ImageContainerController
    {
        private IRegistry registry;
        private ImageContainerContent img_container;
        private ImageContainerPanel gui;
        private IDataEditor<ImageContainerContent> editor;

        public ImageContainerController(IRegistry registry, ImageContainerContent image_container_content)
        {
            Ensure.IsNotNull(registry, "registry");
            this.registry = registry;

            Ensure.IsNotDisposed(image_container_content, "image_container_content");
            img_container = image_container_content;

            SetupGui();
        }

        public PanelBase Panel
        {
            get { return gui; }
        }

        private void SetupGui()
        {
            gui = new ImageContainerPanel();
            gui.SetupTranslation(registry.GetPrefered<ITranslator>());

            editor = registry.GetOne<IObjectProvider<IDataEditor<ImageContainerContent>>>().Get();
            editor.Data = img_container;

            // Fill docking makes the editor's control take up the panel's whole client area.
            editor.Control.Dock = DockStyle.Fill;
            gui.Controls.Add(editor.Control);
        }
    }
}
