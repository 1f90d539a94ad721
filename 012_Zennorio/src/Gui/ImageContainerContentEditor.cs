/*
 * Shows a list of image thumbnails with a toolbar for import, export, retitle and remove, plus a
 * trackbar that sets the thumbnail size. The control does no file or model work itself: button
 * clicks, label edits, the Delete key and checkbox toggles become events (ImportImages,
 * ExportImage, RemoveImages, ChangeImageTitle, ItemCheckedChanged) for the host to handle. The
 * host fills Items and the preview ImageList, and reads the dialogs and translated message texts
 * from here. Which buttons are enabled follows the selection count and the ReadOnly flag.
 */
using Zennorio.OldCommon.Translation;
using Zennorio.Log;
using Zennorio.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zennorio.Gui
{
    public class ImageContainerContentEditor : UserControl, ITranslatable
    {
        /// <summary>
        /// InitializeComponent must run first, because the next two calls use the controls it
        /// creates.
        /// </summary>
        public ImageContainerContentEditor()
        {
            InitializeComponent();
            SetupFileFormats();
            // The list is still empty here, so Export, Change Title and Remove start disabled and
            // only Import is enabled.
            UpdateToolStrip();
        }

        #region Translation support
        public void SetupTranslation(ITranslator translator)
        {
            // Each entry ties a toolbar item or a dialog title to the "ImageContainer" catalog.
            // The message getters below read this catalog through the same group.
            this.entries = new EntryGroup(translator.GetCatalog("ImageContainer"));
            this.entries.Add(new ToolStripItemEntry(ImageImport_Button));
            this.entries.Add(new ToolStripItemEntry(ImageExport_Button));
            this.entries.Add(new ToolStripItemEntry(ImageChangeTitle_Button));
            this.entries.Add(new ToolStripItemEntry(ImageRemove_Button));
            this.entries.Add(new DialogTitleEntry(ImageImport_Dialog, "ImageImport_Dialog_Title"));
            this.entries.Add(new DialogTitleEntry(ImageExport_Dialog, "ImageExport_Dialog_Title"));
        }

        /// <summary>
        /// Calling this again does nothing, since entries is then null.
        /// </summary>
        public void TeardownTranslation()
        {
            if (entries != null)
            {
                entries.Clear();
                entries = null;
            }
        }

        /// <summary>
        /// Like the getters after it, this reads entries, so it needs SetupTranslation to have run
        /// and TeardownTranslation not to have run since.
        /// </summary>
        public string GetImportFailedMessageTitle()
        {
            return entries.Catalog.GetText("ImageImport_Failed_MsgTitle");
        }

        public string GetImportFailedMessageText()
        {
            return entries.Catalog.GetText("ImageImport_Failed_MsgText");
        }

        public string GetExportFailedMessageTitle()
        {
            return entries.Catalog.GetText("ImageExport_Failed_MsgTitle");
        }

        public string GetExportFailedMessageText()
        {
            return entries.Catalog.GetText("ImageExport_Failed_MsgText");
        }

        public string GetRemoveImageConfirmationTitle()
        {
            return entries.Catalog.GetText("ImageRemove_Confirm_Title");
        }

        public string GetRemoveImageConfirmationText()
        {
            return entries.Catalog.GetText("ImageRemove_Confirm_Text");
        }

        public string GetOverwriteExistingImageConfirmationText()
        {
            return entries.Catalog.GetText("ImageOverwrite_Confirm_Text");
        }

        public string GetOverwriteExistingImageConfirmationTitle()
        {
            return entries.Catalog.GetText("ImageOverwrite_Confirm_Title");
        }

        public string GetFolderBrowserDescription()
        {
            return entries.Catalog.GetText("FolderBrowser_Description");
        }
        #endregion

        #region File format handling
        /// <summary>
        /// Returns the field itself, so the host and this control share one list.
        /// </summary>
        public IList<FileExtension> ImageFileFormats
        {
            get { return img_file_formats; }
        }

        /// <summary>
        /// The resulting order is all-formats, jpeg, png, bmp, any: five entries. Combine is called
        /// before the Insert, so it receives only the three single formats.
        /// </summary>
        private void SetupFileFormats()
        {
            img_file_formats = new List<FileExtension>();
            img_file_formats.Add(new FileExtension("img-jpeg", "jpg") { DisplayName = "Jpeg image" });
            img_file_formats.Add(new FileExtension("img-png", "png") { DisplayName = "PortableNetworkGraphics" });
            img_file_formats.Add(new FileExtension("img-bmp", "bmp") { DisplayName = "Bitmap image" });
            img_file_formats.Insert(0, FileExtension.Combine("img-all", img_file_formats));
            img_file_formats[0].DisplayName= "All image formats";
            img_file_formats.Add(FileExtension.Any());
        }
        #endregion

        #region GUI
        /// <summary>
        /// The toolbar copies the control's colour directly. The trackbar gets white instead of
        /// Transparent.
        /// </summary>
        private void ImageContainerContentEditor_BackColorChanged(object sender, EventArgs e)
        {
            Image_Tools.BackColor = this.BackColor;
            if (this.BackColor == Color.Transparent)
            {
                PreviewSize_TrackBar.BackColor = Color.White;
            }
            else
            {
                PreviewSize_TrackBar.BackColor = this.BackColor;
            }
        }
        #endregion

        #region Properties
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool ReadOnly
        {
            get { return read_only; }
            set
            {
                // The setter acts only on a real change. Setting true disables all four buttons.
                // Setting false re-enables Import and lets UpdateToolStrip restore the other three
                // from the current selection. In-place title editing follows the same flag.
                if (read_only != value)
                {
                    read_only = value;
                    if (value)
                    {
                        ImageImport_Button.Enabled = false;
                        ImageExport_Button.Enabled = false;
                        ImageChangeTitle_Button.Enabled = false;
                        ImageRemove_Button.Enabled = false;
                    }
                    else
                    {
                        ImageImport_Button.Enabled = true;
                        UpdateToolStrip();
                    }
                    Image_ListView.LabelEdit = !value;
                }
            }
        }

        // For dialogs that base on this control's thumbnail image editing facilities
        // we provide this option to keep image selection always visible (or better, to
        // be always showed with a more inactive kind of colors)
        public bool ShowSelectionWhileUnfocused
        {
            // Write-only, and inverted onto HideSelection, so true keeps the selection drawn when
            // the list has no focus.
            set { Image_ListView.HideSelection = !value; }
        }

        /// <summary>
        /// Forwards to the ListView to hold back repainting while many items are added. Each call
        /// needs a matching EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
            Image_ListView.BeginUpdate();
        }

        public void EndUpdate()
        {
            Image_ListView.EndUpdate();
        }

        /// <summary>
        /// The live item collection that the host fills. Each item picks its thumbnail by
        /// ImageIndex from the preview ImageList.
        /// </summary>
        public ListView.ListViewItemCollection Items
        {
            get { return Image_ListView.Items; }
        }

        public ListView.SelectedIndexCollection SelectedIndices
        {
            get { return Image_ListView.SelectedIndices; }
        }

        /// <summary>
        /// Handlers are attached to the ListView itself, so the sender they receive is the
        /// ListView, not this control.
        /// </summary>
        public event EventHandler SelectedIndicesChanged
        {
            add { Image_ListView.SelectedIndexChanged += value; }
            remove { Image_ListView.SelectedIndexChanged -= value; }
        }

        /// <summary>
        /// The image is loaded from the control's resources into a PictureBox that is created
        /// hidden.
        /// </summary>
        public Image MissingImage
        {
            get { return MissingImage_PictureBox.Image; }
        }

        #region ListView settings
        public bool CompactList
        {
            get
            {
                // Only List view reads as true. Setting false always picks LargeIcon, and any
                // other view (Details, SmallIcon, Tile) also reads back as false.
                return (Image_ListView.View == System.Windows.Forms.View.List) ? true : false;
            }
            set
            {
                Image_ListView.View = value ? System.Windows.Forms.View.List : System.Windows.Forms.View.LargeIcon;
            }
        }
        public ListViewAlignment ListAlignment
        {
            get
            {
                return Image_ListView.Alignment;
            }
            set
            {
                Image_ListView.Alignment = value;
            }
        }

        public Font TitleFont
        {
            get
            {
                return Image_ListView.Font;
            }
            set
            {
                Image_ListView.Font = value;
            }
        }
        public bool TitleWrap
        {
            get
            {
                return Image_ListView.LabelWrap;
            }
            set
            {
                Image_ListView.LabelWrap = value;
            }
        }

        public bool MultiSelect {
            get
            {
                return Image_ListView.MultiSelect;
            }
            set
            {
                Image_ListView.MultiSelect = value;
            }
        }
        #endregion
        #endregion

        #region Functions
        /// <summary>
        /// Export and Remove need at least one selected item, Change Title exactly one. In
        /// read-only mode nothing changes here, so the buttons stay disabled.
        /// </summary>
        private void UpdateToolStrip()
        {
            if (!read_only)
            {
                ImageExport_Button.Enabled = Image_ListView.SelectedIndices.Count > 0;
                ImageChangeTitle_Button.Enabled = Image_ListView.SelectedIndices.Count == 1;
                ImageRemove_Button.Enabled = Image_ListView.SelectedIndices.Count > 0;
            }
        }
        private void Image_ListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateToolStrip();
        }

        public void ClearPreviewImages()
        {
            Preview_ImageList.Images.Clear();
        }

        /// <summary>
        /// This one ImageList serves both the large-icon and the list views, so an index added here
        /// is valid in both.
        /// </summary>
        public void AddPreviewImage(Image img)
        {
            Preview_ImageList.Images.Add(img);
        }

        public int PreviewImageCount
        {
            get { return Preview_ImageList.Images.Count; }
        }
        #endregion

        #region Image checkboxes
        public bool CheckBoxes
        {
            get
            {
                return Image_ListView.CheckBoxes;
            }
            set
            {
                Image_ListView.CheckBoxes = value;
            }
        }

        public ListView.CheckedIndexCollection CheckedIndices
        {
            get
            {
                return Image_ListView.CheckedIndices;
            }
        }

        /// <summary>
        /// A one-shot switch: once the list is visible it unsubscribes itself and only then
        /// attaches ItemChecked. Checks set while the list is filled out of sight raise nothing.
        /// </summary>
        private void Image_ListView_VisibleChanged(object sender, EventArgs e)
        {
            // Handle the ItemChecked event when ListView is shown to
            // avoid erroneous events being raised during load operations
            if(Image_ListView.Visible)
            {
                Image_ListView.VisibleChanged -= new EventHandler(Image_ListView_VisibleChanged);
                Image_ListView.ItemChecked += new ItemCheckedEventHandler(Image_ListView_ItemChecked);
            }
        }

        /// <summary>
        /// Exceptions thrown by ItemCheckedChanged subscribers are logged and swallowed, so they
        /// never leave the ListView event.
        /// </summary>
        private void Image_ListView_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            try
            {
                ListViewItem lvi = e.Item;
                if (lvi != null)
                {
                    // Reports the item's ImageIndex, which is -1 for an item without an image, not
                    // its position in Items.
                    if(ItemCheckedChanged != null) ItemCheckedChanged(lvi.ImageIndex, lvi.Checked);
                }
            }
            catch (Exception ex)
            {
                FLog.Error("Image container ItemChecked handler failed!", ex);
            }
        }

        public event Action<int, bool> ItemCheckedChanged;
        #endregion

        #region Import/Export functions
        public OpenFileDialog ImportImageDialog
        {
            get { return ImageImport_Dialog; }
        }

        public SaveFileDialog ExportImageDialog
        {
            get { return ImageExport_Dialog; }
        }

        /// <summary>
        /// Handlers attach straight to the Import button's Click. The designer gives that button no
        /// handler of its own, so this event is its only action, and the sender is the button.
        /// </summary>
        public event EventHandler ImportImages
        {
            add { ImageImport_Button.Click += value; }
            remove { ImageImport_Button.Click -= value; }
        }

        public event EventHandler ExportImage;
        public event EventHandler RemoveImages;

        /// <summary>
        /// ImageIndex carries the edited item's position in Items (from LabelEditEventArgs.Item),
        /// unlike ItemCheckedChanged, which passes the item's ImageIndex.
        /// </summary>
        public class ChangeImageTitleEventArgs : EventArgs
        {
            public ChangeImageTitleEventArgs(int image_index, string new_title)
            {
                this.ImageIndex = image_index;
                this.NewTitle = new_title;
            }

            public int ImageIndex { get; private set; }
            public string NewTitle { get; private set; }
        }
        public delegate void ChangeImageTitleEventHandler(object sender, ChangeImageTitleEventArgs e);
        public event ChangeImageTitleEventHandler ChangeImageTitle;
        #endregion

        #region Event handlers
        /// <summary>
        /// Export and Remove are raised with this control as sender and empty args. The host reads
        /// SelectedIndices to learn which images are meant.
        /// </summary>
        private void ImageExport_Button_Click(object sender, EventArgs e)
        {
            if (ExportImage != null)
                this.ExportImage(this, EventArgs.Empty);
        }

        private void ImageRemove_Button_Click(object sender, EventArgs e)
        {
            if (RemoveImages != null)
                this.RemoveImages(this, EventArgs.Empty);
        }

        /// <summary>
        /// Starts in-place editing of the single selected item. The result comes back through
        /// Image_ListView_AfterLabelEdit.
        /// </summary>
        private void ImageChangeTitle_Button_Click(object sender, EventArgs e)
        {
            if (Image_ListView.SelectedIndices.Count != 1)
                return;
            Image_ListView.SelectedItems[0].BeginEdit();
        }

        /// <summary>
        /// In read-only mode every key is ignored. F2 or Return start editing only when exactly one
        /// item is selected.
        /// </summary>
        private void Image_ListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (read_only)
                return;

            if (e.KeyCode == Keys.F2 || e.KeyCode == Keys.Return)
            {
                if (Image_ListView.SelectedIndices.Count == 1)
                {
                    Image_ListView.SelectedItems[0].BeginEdit();
                }
            }
            else if (e.KeyCode == Keys.Delete)
            {
                // The Delete key goes straight to the Remove handler, so RemoveImages is raised
                // here without checking the selection count.
                ImageRemove_Button_Click(sender, e);
            }
        }

        private void Image_ListView_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            // A null Label comes from an edit the user cancelled or left unchanged. Cancelling
            // keeps the old text, and an empty title is never reported to ChangeImageTitle.
            // Mono's label editor ends the text with the newline of the Return that committed it.
            string title = e.Label?.TrimEnd('\n');
            // Example: Label "\n" trims to "", so the edit is cancelled. An index outside Items is
            // cancelled the same way.
            if (string.IsNullOrEmpty(title) || e.Item < 0 || e.Item >= Image_ListView.Items.Count)
            {
                e.CancelEdit = true;
            }
            else
            {
                if (ChangeImageTitle != null)
                    this.ChangeImageTitle(this, new ChangeImageTitleEventArgs(e.Item, title));
                // A trimmed title is not committed from the editor's text: the item shows the new title.
                e.CancelEdit = title != e.Label;
            }
        }
        #endregion

        #region PreviewSizeControl
        /// <summary>
        /// Steps are 32 px from 64. The trackbar range 0..6 gives 64..256, and the designer's
        /// starting value 3 gives 160, matching the ImageList's initial 160x160.
        /// </summary>
        private int TrackBarToPixels()
        {
            int value = PreviewSize_TrackBar.Value;
            int pixels = 64 + (value * 32);
            return pixels;
        }

        /// <summary>
        /// Rounds up to the next step. Example: 100 gives 2 (128 px), 64 or less gives 0, and
        /// anything over 224 gives 6 (256 px).
        /// </summary>
        private int PixelsToTrackBar(int pixelSize)
        {
            if (pixelSize <= 64)
                return 0;
            if (pixelSize <= 96)
                return 1;
            if (pixelSize <= 128)
                return 2;
            if (pixelSize <= 160)
                return 3;
            if (pixelSize <= 192)
                return 4;
            if (pixelSize <= 224)
                return 5;
            return 6;
        }

        public Size PreviewImageSize
        {
            get
            {
                return Preview_ImageList.ImageSize;
            }
            set
            {
                // Only the larger side counts, and the size is snapped through the trackbar, so
                // 150x100 becomes step 3 and then 160x160. If the step equals the current Value,
                // ValueChanged does not fire and the ImageList keeps its size.
                PreviewSize_TrackBar.Value = PixelsToTrackBar(Math.Max(value.Width, value.Height));
            }
        }

        private void PreviewSize_TrackBar_ValueChanged(object sender, EventArgs e)
        {
            int value = TrackBarToPixels();
            // Thumbnails are always square. Subscribers are told only after the ImageList has its
            // new size.
            Preview_ImageList.ImageSize = new Size(value, value);
            if (PreviewImageSizeChanged != null)
                PreviewImageSizeChanged(this, EventArgs.Empty);
        }

        private void SmallerPreview_Button_Click(object sender, EventArgs e)
        {
            PreviewImageSize_Decrease();
        }

        private void LargerPreview_Button_Click(object sender, EventArgs e)
        {
            PreviewImageSize_Increase();
        }

        public void PreviewImageSize_Increase()
        {
            // Clamped to Maximum, so a click at the top end leaves Value unchanged and raises
            // nothing. Decrease clamps to Minimum the same way.
            PreviewSize_TrackBar.Value = Math.Min(PreviewSize_TrackBar.Maximum, PreviewSize_TrackBar.Value + 1);
        }

        public void PreviewImageSize_Decrease()
        {
            PreviewSize_TrackBar.Value = Math.Max(PreviewSize_TrackBar.Minimum, PreviewSize_TrackBar.Value - 1);
        }

        public event EventHandler PreviewImageSizeChanged;
        #endregion

        /// <summary>
        /// Drops all ItemCheckedChanged subscribers. Disposing components also disposes
        /// Preview_ImageList, which was created inside that container.
        /// </summary>
        protected override void Dispose(System.Boolean disposing)
        {
            if (disposing)
            {
                ItemCheckedChanged = null;
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Forms Designer generated code

        /// <summary>
        /// Null before SetupTranslation and again after TeardownTranslation.
        /// </summary>
        private EntryGroup entries;
        private IList<FileExtension> img_file_formats;
        /// <summary>
        /// False by default, matching the designer's LabelEdit = true and the buttons enabled by
        /// UpdateToolStrip.
        /// </summary>
        private bool read_only;
        private IContainer components;
        private ImageList Preview_ImageList;
        private PictureBox MissingImage_PictureBox;
        private ListView Image_ListView;
        private OpenFileDialog ImageImport_Dialog;
        private SaveFileDialog ImageExport_Dialog;
        internal FolderBrowserDialog ExportToFolder_Dialog;

        /// <summary>
        /// Builds the layout: the list sits below the toolbar panel, and the preview-size row is
        /// anchored to the top right. The import dialog allows several files, and the export dialog
        /// defaults to "jpg". Translated texts from SetupTranslation later replace the English
        /// button and dialog titles set here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageContainerContentEditor));
            this.Image_ListView = new System.Windows.Forms.ListView();
            this.Preview_ImageList = new System.Windows.Forms.ImageList(this.components);
            this.ImageImport_Dialog = new System.Windows.Forms.OpenFileDialog();
            this.ImageExport_Dialog = new System.Windows.Forms.SaveFileDialog();
            this.MissingImage_PictureBox = new System.Windows.Forms.PictureBox();
            this.ExportToFolder_Dialog = new System.Windows.Forms.FolderBrowserDialog();
            this.Panel_Tools = new System.Windows.Forms.Panel();
            this.Image_Tools = new System.Windows.Forms.ToolStrip();
            this.ImageImport_Button = new System.Windows.Forms.ToolStripButton();
            this.ImageExport_Button = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.ImageChangeTitle_Button = new System.Windows.Forms.ToolStripButton();
            this.ImageRemove_Button = new System.Windows.Forms.ToolStripButton();
            this.PreviewSize_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.SmallerPreview_Button = new System.Windows.Forms.Button();
            this.LargerPreview_Button = new System.Windows.Forms.Button();
            this.PreviewSize_TrackBar = new System.Windows.Forms.TrackBar();
            ((System.ComponentModel.ISupportInitialize)(this.MissingImage_PictureBox)).BeginInit();
            this.Panel_Tools.SuspendLayout();
            this.Image_Tools.SuspendLayout();
            this.PreviewSize_TableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PreviewSize_TrackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // Image_ListView
            // 
            this.Image_ListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Image_ListView.LabelEdit = true;
            this.Image_ListView.LargeImageList = this.Preview_ImageList;
            this.Image_ListView.Location = new System.Drawing.Point(0, 34);
            this.Image_ListView.Name = "Image_ListView";
            this.Image_ListView.ShowItemToolTips = true;
            this.Image_ListView.Size = new System.Drawing.Size(320, 216);
            this.Image_ListView.SmallImageList = this.Preview_ImageList;
            this.Image_ListView.TabIndex = 2;
            this.Image_ListView.UseCompatibleStateImageBehavior = false;
            this.Image_ListView.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.Image_ListView_AfterLabelEdit);
            this.Image_ListView.SelectedIndexChanged += new System.EventHandler(this.Image_ListView_SelectedIndexChanged);
            this.Image_ListView.VisibleChanged += new System.EventHandler(this.Image_ListView_VisibleChanged);
            this.Image_ListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Image_ListView_KeyDown);
            // 
            // Preview_ImageList
            // 
            this.Preview_ImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.Preview_ImageList.ImageSize = new System.Drawing.Size(160, 160);
            this.Preview_ImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // ImageImport_Dialog
            // 
            this.ImageImport_Dialog.Multiselect = true;
            this.ImageImport_Dialog.Title = "Import image from file";
            // 
            // ImageExport_Dialog
            // 
            this.ImageExport_Dialog.DefaultExt = "jpg";
            this.ImageExport_Dialog.Title = "Export image to file";
            // 
            // MissingImage_PictureBox
            // 
            this.MissingImage_PictureBox.Image = ((System.Drawing.Image)(resources.GetObject("MissingImage_PictureBox.Image")));
            this.MissingImage_PictureBox.Location = new System.Drawing.Point(152, 117);
            this.MissingImage_PictureBox.Name = "MissingImage_PictureBox";
            this.MissingImage_PictureBox.Size = new System.Drawing.Size(16, 16);
            this.MissingImage_PictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.MissingImage_PictureBox.TabIndex = 3;
            this.MissingImage_PictureBox.TabStop = false;
            this.MissingImage_PictureBox.Visible = false;
            // 
            // Panel_Tools
            // 
            this.Panel_Tools.Controls.Add(this.Image_Tools);
            this.Panel_Tools.Location = new System.Drawing.Point(0, 4);
            this.Panel_Tools.Name = "Panel_Tools";
            this.Panel_Tools.Size = new System.Drawing.Size(100, 22);
            this.Panel_Tools.TabIndex = 4;
            // 
            // Image_Tools
            // 
            this.Image_Tools.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.Image_Tools.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ImageImport_Button,
            this.ImageExport_Button,
            this.toolStripSeparator1,
            this.ImageChangeTitle_Button,
            this.ImageRemove_Button});
            this.Image_Tools.Location = new System.Drawing.Point(0, 0);
            this.Image_Tools.Name = "Image_Tools";
            this.Image_Tools.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.Image_Tools.Size = new System.Drawing.Size(100, 25);
            this.Image_Tools.TabIndex = 2;
            // 
            // ImageImport_Button
            // 
            this.ImageImport_Button.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ImageImport_Button.Image = ((System.Drawing.Image)(resources.GetObject("ImageImport_Button.Image")));
            this.ImageImport_Button.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ImageImport_Button.Name = "ImageImport_Button";
            this.ImageImport_Button.Size = new System.Drawing.Size(23, 22);
            this.ImageImport_Button.Text = "Import image from file...";
            // 
            // ImageExport_Button
            // 
            this.ImageExport_Button.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ImageExport_Button.Image = ((System.Drawing.Image)(resources.GetObject("ImageExport_Button.Image")));
            this.ImageExport_Button.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ImageExport_Button.Name = "ImageExport_Button";
            this.ImageExport_Button.Size = new System.Drawing.Size(23, 22);
            this.ImageExport_Button.Text = "Export image to file...";
            this.ImageExport_Button.Click += new System.EventHandler(this.ImageExport_Button_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // ImageChangeTitle_Button
            // 
            this.ImageChangeTitle_Button.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ImageChangeTitle_Button.Image = ((System.Drawing.Image)(resources.GetObject("ImageChangeTitle_Button.Image")));
            this.ImageChangeTitle_Button.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ImageChangeTitle_Button.Name = "ImageChangeTitle_Button";
            this.ImageChangeTitle_Button.Size = new System.Drawing.Size(23, 22);
            this.ImageChangeTitle_Button.Text = "Change Title";
            this.ImageChangeTitle_Button.Click += new System.EventHandler(this.ImageChangeTitle_Button_Click);
            // 
            // ImageRemove_Button
            // 
            this.ImageRemove_Button.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ImageRemove_Button.Image = ((System.Drawing.Image)(resources.GetObject("ImageRemove_Button.Image")));
            this.ImageRemove_Button.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ImageRemove_Button.Name = "ImageRemove_Button";
            this.ImageRemove_Button.Size = new System.Drawing.Size(23, 20);
            this.ImageRemove_Button.Text = "Remove image";
            this.ImageRemove_Button.Click += new System.EventHandler(this.ImageRemove_Button_Click);
            // 
            // PreviewSize_TableLayoutPanel
            // 
            this.PreviewSize_TableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.PreviewSize_TableLayoutPanel.ColumnCount = 3;
            this.PreviewSize_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.PreviewSize_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.PreviewSize_TableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.PreviewSize_TableLayoutPanel.Controls.Add(this.SmallerPreview_Button, 0, 0);
            this.PreviewSize_TableLayoutPanel.Controls.Add(this.LargerPreview_Button, 2, 0);
            this.PreviewSize_TableLayoutPanel.Controls.Add(this.PreviewSize_TrackBar, 1, 0);
            this.PreviewSize_TableLayoutPanel.Location = new System.Drawing.Point(160, 1);
            this.PreviewSize_TableLayoutPanel.Name = "PreviewSize_TableLayoutPanel";
            this.PreviewSize_TableLayoutPanel.RowCount = 1;
            this.PreviewSize_TableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.PreviewSize_TableLayoutPanel.Size = new System.Drawing.Size(160, 30);
            this.PreviewSize_TableLayoutPanel.TabIndex = 5;
            // 
            // SmallerPreview_Button
            // 
            this.SmallerPreview_Button.FlatAppearance.BorderSize = 0;
            this.SmallerPreview_Button.Image = ((System.Drawing.Image)(resources.GetObject("SmallerPreview_Button.Image")));
            this.SmallerPreview_Button.Location = new System.Drawing.Point(3, 3);
            this.SmallerPreview_Button.Name = "SmallerPreview_Button";
            this.SmallerPreview_Button.Size = new System.Drawing.Size(24, 24);
            this.SmallerPreview_Button.TabIndex = 6;
            this.SmallerPreview_Button.UseVisualStyleBackColor = true;
            this.SmallerPreview_Button.Click += new System.EventHandler(this.SmallerPreview_Button_Click);
            // 
            // LargerPreview_Button
            // 
            this.LargerPreview_Button.FlatAppearance.BorderSize = 0;
            this.LargerPreview_Button.Image = ((System.Drawing.Image)(resources.GetObject("LargerPreview_Button.Image")));
            this.LargerPreview_Button.Location = new System.Drawing.Point(133, 3);
            this.LargerPreview_Button.Name = "LargerPreview_Button";
            this.LargerPreview_Button.Size = new System.Drawing.Size(24, 24);
            this.LargerPreview_Button.TabIndex = 7;
            this.LargerPreview_Button.UseVisualStyleBackColor = true;
            this.LargerPreview_Button.Click += new System.EventHandler(this.LargerPreview_Button_Click);
            // 
            // PreviewSize_TrackBar
            // 
            this.PreviewSize_TrackBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PreviewSize_TrackBar.Location = new System.Drawing.Point(33, 3);
            this.PreviewSize_TrackBar.Margin = new System.Windows.Forms.Padding(3, 3, 3, 4);
            this.PreviewSize_TrackBar.Maximum = 6;
            this.PreviewSize_TrackBar.Name = "PreviewSize_TrackBar";
            this.PreviewSize_TrackBar.Size = new System.Drawing.Size(94, 23);
            this.PreviewSize_TrackBar.TabIndex = 6;
            this.PreviewSize_TrackBar.Value = 3;
            this.PreviewSize_TrackBar.ValueChanged += new System.EventHandler(this.PreviewSize_TrackBar_ValueChanged);
            // 
            // ImageContainerContentEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.PreviewSize_TableLayoutPanel);
            this.Controls.Add(this.Panel_Tools);
            this.Controls.Add(this.MissingImage_PictureBox);
            this.Controls.Add(this.Image_ListView);
            this.Name = "ImageContainerContentEditor";
            this.Size = new System.Drawing.Size(320, 250);
            this.BackColorChanged += new System.EventHandler(this.ImageContainerContentEditor_BackColorChanged);
            ((System.ComponentModel.ISupportInitialize)(this.MissingImage_PictureBox)).EndInit();
            this.Panel_Tools.ResumeLayout(false);
            this.Panel_Tools.PerformLayout();
            this.Image_Tools.ResumeLayout(false);
            this.Image_Tools.PerformLayout();
            this.PreviewSize_TableLayoutPanel.ResumeLayout(false);
            this.PreviewSize_TableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PreviewSize_TrackBar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        /// <summary>
        /// The Enabled state of the four toolbar buttons is managed at run time by ReadOnly and
        /// UpdateToolStrip.
        /// </summary>
        private Panel Panel_Tools;
        private ToolStrip Image_Tools;
        private ToolStripButton ImageImport_Button;
        private ToolStripButton ImageExport_Button;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton ImageChangeTitle_Button;
        private ToolStripButton ImageRemove_Button;
        private TableLayoutPanel PreviewSize_TableLayoutPanel;
        private TrackBar PreviewSize_TrackBar;
        private Button SmallerPreview_Button;
        private Button LargerPreview_Button;
        #endregion
    }
}
