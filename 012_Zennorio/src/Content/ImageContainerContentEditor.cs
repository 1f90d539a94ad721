/*
 * Binds an ImageContainerContent model to a list-view GUI control and keeps the list items and
 * preview thumbnails in step with the model's image collection and title changes. Setting Data
 * unhooks the previous content, which clears the GUI and makes it read-only. It then hooks the new
 * content and rebuilds previews and items. GUI requests for import, export, removal and retitling
 * are turned into calls on the content, whose change events then update the list, so edits go
 * straight into the model. Export copies each source file into a locked destination and then tries
 * to write EXIF tags from the current project.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Zennorio.Controller;
using Zennorio.Gui;
using Zennorio.Log;
using Zennorio.Model;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.ArborSonic3D.Utils.IO;
using Zennorio.ArborSonic3D.Utils.Info;
using Mechanical.Core;
using Zennorio.ArborSonic3D.Utils.Notification;

namespace Zennorio.Content {
	internal class ImageContainerContentEditor : IImageContainerContentEditor {
		private IRegistry registry;
		private Gui.ImageContainerContentEditor gui;
		private ImageContainerContent content;
		private bool read_only;
		/// <summary>
		/// Placeholder bitmap, built lazily at the preview size in effect when first needed and
		/// shared by every image that has no preview. It is disposed when the preview size changes
		/// so that it gets rebuilt at the new size.
		/// </summary>
		private Bitmap missing_preview_img;
		public ImageContainerContentEditor(IRegistry registry) {
			Ensure.IsNotNull(registry, "registry");
			this.registry = registry;
			this.SetupGui();
		}

		public bool IsDisposed { get; private set; }
		public event DisposingEventHandler Disposing;
		/// <summary>
		/// The finalizer passes false, so ReleaseContent and gui.Dispose are skipped on this path.
		/// </summary>
		~ImageContainerContentEditor() {
			this.Dispose(false);
		}

		public void Dispose() {
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool is_disposing) {
			// The handler is copied before the null test. The event is raised on both the Dispose
			// and finalizer paths, then cleared so a second Dispose does not raise it again to the
			// same subscribers.
			var disposing = this.Disposing;
			if(disposing != null)
				disposing(this, new DisposingEventArgs(is_disposing));
			this.Disposing = null;

			// The IsDisposed test stops a repeated Dispose from running ReleaseContent, which
			// reads this.gui after it has already been disposed and set to null.
			if(is_disposing && !this.IsDisposed)
				this.ReleaseContent();
			if(is_disposing && this.gui != null) {
				if(!this.gui.IsDisposed)
					this.gui.Dispose();
				this.gui = null;
			}
			this.IsDisposed = true;
		}

		private void SetupGui() {
			this.gui = new Gui.ImageContainerContentEditor();
			this.gui.SetupTranslation(this.registry.GetOne<ITranslator>());
			this.gui.ImportImages += new EventHandler(this.ImportImages);
			this.gui.ExportImage += new EventHandler(this.ExportImage);
			this.gui.RemoveImages += new EventHandler(this.RemoveImages);
			this.gui.ChangeImageTitle += new Gui.ImageContainerContentEditor.ChangeImageTitleEventHandler(this.ChangeImageTitle);
			this.gui.PreviewImageSizeChanged += new EventHandler(this.PreviewImageSizeChanged);

			// The GUI stays read-only until content is attached. GrabContent then applies
			// read_only, which starts as false.
			this.gui.ReadOnly = true;

			// Default thumbnail size of 160 by 60 pixels. PreviewSize stores it on
			// gui.PreviewImageSize, and no separate field keeps it.
			this.PreviewSize = new Size(160, 60);

			// Previews are rebuilt whenever the control's visibility changes. UpdatePreviews
			// returns at once if no content is attached.
			this.gui.VisibleChanged += (s, e) => {
				this.UpdatePreviews();
			};
		}

		public ImageContainerContent Data {
			get {
				return this.content;
			}
			set {
				// Assigning the same instance does nothing, so handlers are never subscribed
				// twice. Assigning null only releases the current content.
				if(this.content == value)
					return;
				// ReleaseContent must run before the field is replaced, because it unsubscribes
				// from whatever this.content refers to.
				this.ReleaseContent();
				this.content = value;
				this.GrabContent();
			}
		}

		private void GrabContent() {
			if(this.content == null)
				return;

			this.content.ImageChanged += new ImageContainerContent.ImageChangedEventHandler(this.ImageTitleChanged);
			this.content.Images.CollectionChanged += new NotifyCollectionChangedEventHandler(this.ImageCollectionChanged);

			// Previews are built before items. Right after a release the item list is empty, so
			// UpdatePreviews skips its item loop, and UpdateItems then creates item i pointing at
			// preview i.
			this.UpdatePreviews();
			this.UpdateItems();

			this.gui.ReadOnly = this.read_only;
		}

		private void ReleaseContent() {
			if(content == null)
				return;

			// Removing a newly constructed delegate works because removal matches on target and
			// method, not on the delegate instance.
			this.content.Images.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.ImageCollectionChanged);
			this.content.ImageChanged -= new ImageContainerContent.ImageChangedEventHandler(this.ImageTitleChanged);

			this.gui.Items.Clear();
			this.gui.ClearPreviewImages();

			this.gui.ReadOnly = true;
		}

		/// <summary>
		/// Callers make sure content is non-null. BeginUpdate and EndUpdate suspend repainting
		/// while every item is recreated.
		/// </summary>
		private void UpdateItems() {
			gui.BeginUpdate();
			gui.Items.Clear();
			for(int i = 0; i < content.Images.Count; i++) {
				ImageContainerContent.ImageInfo image_info = content.Images[i];
				var item = gui.Items.Add(image_info.Title);
				item.ImageIndex = i;
				item.Checked = image_info.AddToReport;
			}
			gui.EndUpdate();
		}

		private void ImageTitleChanged(object sender, ImageContainerContent.ImageChangedEventArgs e) {
			// If the event arrives after the content was released, the handler detaches itself
			// from the sender instead of touching the list.
			if(this.content == null) {
				FLog.Warn("this.content == null, but hadler to it's change is fired.");
				((ImageContainerContent)sender).ImageChanged -= new ImageContainerContent.ImageChangedEventHandler(ImageTitleChanged);
				return;
			}
			// e.ImageIndex indexes both the list and the model, which relies on list order
			// matching collection order.
			this.gui.Items[e.ImageIndex].Text = this.content.Images[e.ImageIndex].Title;
		}

		private void ImageCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			if(this.content == null) {
				FLog.Warn("this.content == null, but hadler to it's change is fired.");
				((ImageContainerContent)sender).Images.CollectionChanged -= new NotifyCollectionChangedEventHandler(ImageCollectionChanged);
				return;
			}

			// Each case accepts only single-item changes, and Ensure.AreEqual rejects batches.
			switch(e.Action) {
				case NotifyCollectionChangedAction.Add: {
						Ensure.AreEqual(e.NewItems.Count, "e.NewItems.Count", 1, "1");
						var index = e.NewStartingIndex;
						var image = this.content.Images[index];
						// The preview is appended, and the item is appended too, with ImageIndex
						// set to the last preview slot. With 3 previews already present, the new
						// item gets ImageIndex 3 whatever NewStartingIndex is.
						this.gui.AddPreviewImage(this.content.GetPreview(index, this.PreviewSize) ?? this.GetMissingPreviewImage());
						this.gui.BeginUpdate();
						var item = this.gui.Items.Add(image.Title);
						item.ImageIndex = this.gui.PreviewImageCount - 1;
						item.Checked = image.AddToReport;
						this.gui.EndUpdate();
					}
					break;
				case NotifyCollectionChangedAction.Remove: {
						Ensure.AreEqual(e.OldItems.Count, "e.OldItems.Count", 1, "1");
						// Removes the list item at the image's former position in the collection.
						this.gui.Items.RemoveAt(e.OldStartingIndex);
					}
					break;
				case NotifyCollectionChangedAction.Replace: {
						// A replaced image only updates the title of the existing item. Its
						// preview and check state keep their earlier values.
						Ensure.AreEqual(e.NewItems.Count, "e.NewItems.Count", 1, "1");
						var index = e.NewStartingIndex;
						var image = this.content.Images[index];

						var gui_item = this.gui.Items[index];
						gui_item.Text = image.Title;
					}
					break;
				case NotifyCollectionChangedAction.Reset:
					// A reset rebuilds every preview and item from the collection.
					this.ReloadImages();
					break;
				default:
					// Move and any other action throw a decorated NotImplementedException.
					throw CallInfo.DecorateException(new NotImplementedException(string.Format("Change '{0}' not supported.", e.Action)));
			}
		}

		public bool ReadOnly {
			get {
				return read_only;
			}
			set {
				// The value is always stored, but it reaches the GUI only while content is
				// attached. Without content the GUI stays read-only, and GrabContent applies the
				// stored value later.
				if(this.read_only != value) {
					this.read_only = value;
					if(this.content != null)
						this.gui.ReadOnly = value;
				}
			}
		}

		/// <summary>
		/// Edits are written directly into the content, so there is never anything pending.
		/// ApplyChanges and DiscardChanges do nothing, and AutoApplyChanges ignores assignments.
		/// </summary>
		public bool ModifiesOriginalData {
			get { return true; }
		}

		public bool AutoApplyChanges {
			get { return true; }
			set { }
		}

		public bool HasPendingChanges {
			get { return false; }
		}

		public void ApplyChanges() { }
		public void DiscardChanges() { }

		/// <summary>
		/// Untyped access. The cast throws InvalidCastException for a non-null value of another
		/// type, while null passes through and clears the editor.
		/// </summary>
		object IEditor.Data {
			get {
				return this.Data;
			}
			set {
				this.Data = (ImageContainerContent)value;
			}
		}

		public Control Control {
			get {
				return this.gui;
			}
		}

		public event EventHandler DataChanged;
		private void OnDataChanged() {
			var dataChanged = this.DataChanged;
			if(dataChanged != null)
				dataChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// The placeholder is disposed because it was drawn at the old size. The next
		/// GetMissingPreviewImage call recreates it at the new size.
		/// </summary>
		private void PreviewImageSizeChanged(object sender, EventArgs e) {
			this.gui.BeginUpdate();
			this.gui.ClearPreviewImages();
			if(this.missing_preview_img != null) {
				this.missing_preview_img.Dispose();
				this.missing_preview_img = null;
			}
			this.UpdatePreviews();
			this.gui.EndUpdate();
		}

		public Size PreviewSize {
			get {
				return gui.PreviewImageSize;
			}
			set {
				// Writes to the GUI only when the size actually differs.
				if(!this.gui.PreviewImageSize.Equals(value))
					this.gui.PreviewImageSize = value;
			}
		}

		/// <summary>
		/// Rebuilds every preview in collection order, preview i for image i, then re-links the
		/// matching items. The guard skips item updates for images beyond the current item count,
		/// for example when the list was just cleared.
		/// </summary>
		private void UpdatePreviews() {
			if(content == null)
				return;
			this.gui.ClearPreviewImages();
			for(int i = 0; i < content.Images.Count; i++) {
				// GetPreview may return null, in which case the shared placeholder is used
				// instead.
				var img = content.GetPreview(i, this.PreviewSize) ?? GetMissingPreviewImage();
				this.gui.AddPreviewImage(img);
				if(i < gui.Items.Count) {
					var item = gui.Items[i];
					var image_info = content.Images[i];
					item.ImageIndex = i;
					item.Checked = image_info.AddToReport;
				}
			}
		}

		private Image GetMissingPreviewImage() {
			if(missing_preview_img == null) {
				var size = gui.PreviewImageSize;
				// White 32-bit ARGB bitmap with gui.MissingImage centred on it. For a 160 by 60
				// preview and a 32 by 32 icon, the icon is drawn at (64, 14).
				missing_preview_img = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
				using(Graphics g = Graphics.FromImage(missing_preview_img)) {
					g.Clear(Color.White);
					g.DrawImage(gui.MissingImage, (size.Width - gui.MissingImage.Width) / 2, (size.Height - gui.MissingImage.Height) / 2);
				}
			}
			return missing_preview_img;
		}

		private void ImportImages(object sender, EventArgs e) {
			if(this.content == null) {
				FLog.Warn("this.content == null, but ImageImport requested.");
				return;
			}

			// The filter lists every GUI image format, and several files can be chosen at once.
			this.gui.ImportImageDialog.Filter = FileExtension.ToFilterString(gui.ImageFileFormats);
			if(this.gui.ImportImageDialog.ShowDialog(this.gui.FindForm()) != DialogResult.OK)
				return;

			foreach(string path in this.gui.ImportImageDialog.FileNames) {
				// Each file is added on its own, so a failure shows a message and the loop carries
				// on with the remaining paths. New images reach the list through
				// ImageCollectionChanged.
				try {
					this.content.AddImageFromFilePath(path);
				}
				catch(Exception ex) {
					FLog.Debug(SafeString.DebugFormat("Image import failed: {0}", path), ex);
					MessageBox.Show(
						this.gui.FindForm(),
						string.Format(gui.GetImportFailedMessageText(), path),
						gui.GetImportFailedMessageTitle(),
						MessageBoxButtons.OK,
						MessageBoxIcon.Exclamation);
				}
			}
		}

		/// <summary>
		/// Prefers the folder last picked in the folder dialog. Failing that, it uses the directory
		/// of the project file when the content's root is a ProjectContent with a physical path,
		/// and otherwise returns null.
		/// </summary>
		private string ExportImageDirectory {
			get {
				if(!string.IsNullOrEmpty(gui.ExportToFolder_Dialog.SelectedPath))
					return gui.ExportToFolder_Dialog.SelectedPath;

				var projectContent = content.Root as ProjectContent;
				var projPath = projectContent?.TryGetPhysicalFilePath();

				return !string.IsNullOrEmpty(projPath) ? System.IO.Path.GetDirectoryName(projPath) : null;
			}
			set {
				// Null or empty values are ignored, so the last directory is kept. The save dialog
				// and the folder dialog share it.
				if(!string.IsNullOrEmpty(value)) {
					gui.ExportToFolder_Dialog.SelectedPath = value;
					gui.ExportImageDialog.InitialDirectory = value;
				}
			}
		}

		private void ExportImage(object sender, EventArgs e) {
			if(this.content == null) {
				FLog.Warn("this.content == null, but ImageExport requested.");
				return;
			}

			// One selected image opens a save dialog, several open a folder dialog, and none does
			// nothing.
			if(this.gui.SelectedIndices.Count == 1) {
				var index = this.gui.SelectedIndices[0];
				var image = this.content.Images[index];
				string fileName;

				if(content.Root is ProjectContent) {
					var projectContent = (ProjectContent)content.Root;

					// Under a project, the name becomes "ProjectName - Title.ext" before
					// sanitising.
					fileName = ZennorioPath.SanitizeFileName(projectContent.ProjectName + " - " + image.Title + image.FileExtension);
				}
				else {
					fileName = ZennorioPath.SanitizeFileName(image.Title + image.FileExtension);
				}

				string initDir = ExportImageDirectory;
				if(!string.IsNullOrEmpty(initDir))
					fileName = System.IO.Path.Combine(initDir, fileName);

				gui.ExportImageDialog.FileName = fileName;
				// The loop starts at index 1, so the format at index 0 never narrows the filter.
				// The first format matching the source file name sets both the filter and the
				// default extension.
				for(int i = 1; i < gui.ImageFileFormats.Count; i++) {
					var format = gui.ImageFileFormats[i];
					if(format.MatchFileName(image.FileName)) {
						gui.ExportImageDialog.Filter = format.ToFilterString();
						gui.ExportImageDialog.DefaultExt = format.DefaultExtension;
						break;
					}
				}

				if(this.gui.ExportImageDialog.ShowDialog(this.gui.FindForm()) != DialogResult.OK)
					return;

				try {
					ExportSingleImage(this.content.Images[index].FilePath, gui.ExportImageDialog.FileName);
				}
				catch(Exception ex) {
					FLog.Warn(SafeString.DebugFormat("Failed to export image to file '{0}'.", gui.ExportImageDialog.FileName), ex);
					MessageBox.Show(
						this.gui.FindForm(),
						string.Format(gui.GetExportFailedMessageText(), gui.ExportImageDialog.FileName),
						gui.GetExportFailedMessageTitle(),
						MessageBoxButtons.OK,
						MessageBoxIcon.Exclamation);
				}

				// The directory is remembered even when the export failed, so the next dialog
				// opens there.
				ExportImageDirectory = System.IO.Path.GetDirectoryName(gui.ExportImageDialog.FileName);
			}
			else if(this.gui.SelectedIndices.Count > 1) {
				string initDir = this.ExportImageDirectory;
				if(string.IsNullOrEmpty(initDir))
					initDir = Environment.CurrentDirectory;

				gui.ExportToFolder_Dialog.SelectedPath = initDir;
				gui.ExportToFolder_Dialog.Description = gui.GetFolderBrowserDescription();
				// Only Cancel aborts. Any other result goes on to export.
				if(gui.ExportToFolder_Dialog.ShowDialog(this.gui.FindForm()) == DialogResult.Cancel)
					return;
				for(int i = 0; i < this.gui.SelectedIndices.Count; i++) {
					var image = content.Images[this.gui.SelectedIndices[i]];
					string fileName;
					if(content.Root is ProjectContent) {
						var projectContent = (ProjectContent)content.Root;

						fileName = ZennorioPath.SanitizeFileName(projectContent.ProjectName + " - " + image.Title + image.FileExtension);
					}
					else {
						fileName = ZennorioPath.SanitizeFileName(image.Title + image.FileExtension);
					}

					fileName = System.IO.Path.Combine(gui.ExportToFolder_Dialog.SelectedPath, fileName);
					// For an existing file, Yes overwrites it, No skips this image, and Cancel
					// stops the remaining exports without remembering the folder.
					if(System.IO.File.Exists(fileName)) {
						var answ = MessageBox.Show(gui.FindForm(), string.Format(gui.GetOverwriteExistingImageConfirmationText(), fileName), gui.GetOverwriteExistingImageConfirmationTitle(), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
						if(answ == DialogResult.Cancel)
							return;
						else if(answ == DialogResult.No)
							continue;
					}

					try {
						ExportSingleImage(image.FilePath, fileName);
					}
					catch(Exception ex) {
						FLog.Error(SafeString.DebugFormat("Failed to save iamge to file: {0}", fileName), ex);
						MessageBox.Show(
							this.gui.FindForm(),
							string.Format(gui.GetExportFailedMessageText(), fileName),
							gui.GetExportFailedMessageTitle(),
							MessageBoxButtons.OK,
							MessageBoxIcon.Exclamation);
					}
				}

				this.ExportImageDirectory = gui.ExportToFolder_Dialog.SelectedPath;
			}
		}

		/// <summary>
		/// The destination is opened with FileMode.Create and stays locked throughout. The source
		/// is copied in and EXIF tags from the current project are then written. If tagging throws,
		/// the source is copied again, so the destination ends up as a plain copy of the source.
		/// </summary>
		private static void ExportSingleImage(string sourceFilePath, string destinationFilePath) {
			using(var locked_file = FileLocker.Lock(destinationFilePath, System.IO.FileMode.Create, false, true, true, false, System.IO.FileShare.Read)) {
				OverwriteFile(sourceFilePath, locked_file);
				try {
					using(var s = locked_file.SimulateOpen(false)) {
						SnapshotPictureForm.SetExifTagsOnJpegFile(s, ProjectController.CurrentProjectContent);
					}
				}
				catch(Exception ex) {
					FLog.Error("Failed to set EXIF tags on exported image!", ex);
					OverwriteFile(sourceFilePath, locked_file);
				}
			}
		}

		/// <summary>
		/// Streams the source bytes into the locked destination through SimulateCreate. It is used
		/// both for the first copy and for the restore after a tagging failure.
		/// </summary>
		private static void OverwriteFile(string srcFilePath, FileLocker dstFile) {
			using(var stream = System.IO.File.OpenRead(srcFilePath)) {
				using(var dst = dstFile.SimulateCreate()) {
					stream.CopyTo(dst);
				}
			}
		}

		private void RemoveImages(object sender, EventArgs e) {
			if(this.content == null) {
				FLog.Warn("this.content == null, but ImageRemove requested.");
				return;
			}

			if(this.gui.SelectedIndices.Count == 0)
				return;
			// The confirmation text receives the number of selected images.
			if(MessageBox.Show(this.gui.FindForm(), string.Format(gui.GetRemoveImageConfirmationText(), this.gui.SelectedIndices.Count), gui.GetRemoveImageConfirmationTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				return;

			var items = new int[this.gui.SelectedIndices.Count];
			this.gui.SelectedIndices.CopyTo(items, 0);
			// Indices are sorted and removed from highest to lowest so earlier removals cannot
			// shift those still pending. A selection of {1, 3} removes 3 first, then 1.
			Array.Sort(items);

			for(int i = items.Length - 1; i >= 0; i--)
				this.content.RemoveAt(items[i]);
		}

		private void ChangeImageTitle(object sender, Gui.ImageContainerContentEditor.ChangeImageTitleEventArgs e) {
			if(this.content == null) {
				FLog.Warn("this.content == null, but ChangeImageTitle requested.");
				return;
			}
			// Only the model is changed here. The list text is refreshed by ImageTitleChanged when
			// the content raises ImageChanged.
			this.content.Images[e.ImageIndex].Title = e.NewTitle;
		}

		#region IImageContainerContentEditor Members


		/// <summary>
		/// These members pass straight through to the GUI control and add no state of their own.
		/// </summary>
		public bool CompactList {
			get {
				return gui.CompactList;
			}
			set {
				gui.CompactList = value;
			}
		}

		public ListViewAlignment ListAlignment {
			get {
				return gui.ListAlignment;
			}
			set {
				gui.ListAlignment = value;
			}
		}

		public Font TitleFont {
			get {
				return gui.TitleFont;
			}
			set {
				gui.TitleFont = value;
			}
		}

		public bool TitleWrap {
			get {
				return gui.TitleWrap;
			}
			set {
				gui.TitleWrap = value;
			}
		}

		public bool MultiSelect {
			get {
				return gui.MultiSelect;
			}
			set {
				gui.MultiSelect = value;
			}
		}

		public ListView.SelectedIndexCollection SelectedIndices {
			get {
				return gui.SelectedIndices;
			}
		}

		public event EventHandler SelectedIndicesChanged {
			// Subscribers are attached to the GUI control's event and are not stored in this
			// editor.
			add { gui.SelectedIndicesChanged += value; }
			remove { gui.SelectedIndicesChanged -= value; }
		}

		public bool CheckBoxes {
			get {
				return gui.CheckBoxes;
			}
			set {
				gui.CheckBoxes = value;
			}
		}

		public ListView.CheckedIndexCollection CheckedIndices {
			get {
				return gui.CheckedIndices;
			}
		}

		public event Action<int, bool> ItemCheckedChanged {
			add { gui.ItemCheckedChanged += value; }
			remove { gui.ItemCheckedChanged -= value; }
		}

		/// <summary>
		/// Rebuilds previews first, then items. The Reset case of ImageCollectionChanged also uses
		/// it.
		/// </summary>
		public void ReloadImages() {
			UpdatePreviews();
			UpdateItems();
		}
		#endregion
	}
}
