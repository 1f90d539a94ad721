/*
 * Stores a report's images as JPEG files in one directory and keeps an observable list of
 * ImageInfo entries that point at those files. Imported files are decoded, shrunk to a
 * configurable maximum side, turned upright by their EXIF orientation, and saved as JPEG with
 * their other EXIF tags copied across. The result is then moved into the images directory. Full
 * images and fixed-size previews are loaded on demand and held in two weak-reference caches. Every
 * list or title change raises ImagesChanged and informs the parent tree. The list is saved and
 * restored through SerializedState, and UseDirectory must be called before any file path is used.
 */
using System;
using System.CodeDom;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime;
using System.Runtime.InteropServices;
using Zennorio.ArborSonic3D.Utils.Collections;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Log;

namespace Zennorio.Content
{
	/// <summary>
	/// Content container that holds images.
	/// </summary>
	public class ImageContainerContent: Content
	{
		/// <summary>
		/// Quality passed to the JPEG encoder for every image this class writes, on a 0 to 100
		/// scale.
		/// </summary>
		public const int DefaultJpegQuality= 90;
		/// <summary>
		/// Holds at most the one full-size bitmap last loaded by GetImage, because a cache miss
		/// clears it first.
		/// </summary>
		private readonly ImageCache imageCache;
		/// <summary>
		/// Holds preview bitmaps keyed by image and by pixel size.
		/// </summary>
		private readonly PreviewCache previewCache;
		private readonly IApplicationSettings appSettings;
		

		internal ImageContainerContent(
			ImageContainerContentType type,
			IApplicationSettings applicationSettings
		): base(type) {
			// Any add, remove or clear on the list runs OnImagesChanged, so loading or clearing
			// many images raises one notification per item.
			images= new ObservableList<ImageInfo>();
			images.CollectionChanged+= (s, e)=> OnImagesChanged();

			imageCache= new ImageCache();
			previewCache= new PreviewCache();

			// The settings object is read again on each import to fetch the current size limit.
			appSettings= applicationSettings ?? throw new ArgumentNullException("applicationSettings");
		}



		protected override void OnDataLinksConnected() {
		}


		private string imagesDirPath;

		/// <summary>
		/// Throws until UseDirectory has set a non-empty path, so ImageInfo.FilePath and every file
		/// operation depend on that call.
		/// </summary>
		public string ImagesDirPath {
			get {
				if (string.IsNullOrEmpty(imagesDirPath))
					throw new InvalidOperationException("Images directory not yet specified!");
				return imagesDirPath;
			}
		}

		/// <summary>
		/// The directory may be set only once. Repeating the same path, compared without regard to
		/// case, is accepted, while a different path throws. A null or empty argument leaves the
		/// directory unset.
		/// </summary>
		public void UseDirectory(string directoryPath) {
			// Just can't change it once it's set.
			if (!string.IsNullOrEmpty(imagesDirPath) 
				&& !string.Equals(imagesDirPath, directoryPath, StringComparison.OrdinalIgnoreCase)
			)
				throw new InvalidOperationException("Images directory already specified!");

			imagesDirPath= directoryPath;
		}


		/// <summary>
		/// Picks a free name in the images directory by adding a counter. If "a.jpg" and "a 1.jpg"
		/// both exist, the file becomes "a 2.jpg". If the source file is missing, the output is
		/// null; Path.GetFileName then passes null on to the ImageInfo constructor, which throws.
		/// </summary>
		private void MoveToImagesDir(string imageFilePath, out string newFilePath) {
			if (string.IsNullOrEmpty(imageFilePath))
				throw new ArgumentException("Invalid file path!");

			int i= 0;
			newFilePath= Path.Combine(ImagesDirPath, Path.GetFileName(imageFilePath));
			while (File.Exists(newFilePath))
				newFilePath= Path.Combine(ImagesDirPath, string.Format(
					"{0} {1}{2}",
					Path.GetFileNameWithoutExtension(imageFilePath), ++i, Path.GetExtension(imageFilePath)
				));

			if (File.Exists(imageFilePath)) {
				// The directory is created on the first import, or again after DeleteImage removed
				// it.
				Directory.CreateDirectory(ImagesDirPath);

				try {
					// If the move fails with an IOException, the file is copied instead, and the
					// source file stays where it was.
					File.Move(imageFilePath, newFilePath);
				}
				catch (IOException) {
					File.Copy(imageFilePath, newFilePath);
				}
			}
			else {
				newFilePath= null;
			}
		}
		
		/// <summary>
		/// Unsubscribes from title changes and deletes the file, ignoring I/O errors. Callers must
		/// remove the entry from the list first, because the directory is deleted only when the
		/// list is already empty. Directory.Delete is not recursive, so a directory that still
		/// holds other files raises an IOException, which is swallowed.
		/// </summary>
		private void DeleteImage(ImageInfo info) {
			try {
				info.PropertyChanged-= ImageTitleChanged;
				File.Delete(info.FilePath);
			}
			catch (IOException) {
			}

			// if there are no more images, delete image directory
			if (images.Count == 0 && Directory.Exists(ImagesDirPath)) {
				try {
					Directory.Delete(ImagesDirPath);
				}
				catch (IOException) {
				}
				catch (UnauthorizedAccessException) {
				}
			}
		}

		/// <summary>
		/// Empties the list and both caches without deleting any files on disk. Handlers are
		/// detached first so the removed entries no longer reach this instance.
		/// </summary>
		private void ClearImages() {
			foreach (ImageInfo image in images) {
				image.PropertyChanged-= ImageTitleChanged;
			}
			images.Clear();
			imageCache.Clear();
			previewCache.Clear();
		}

		/// <summary>
		/// Resizing happens before rotation, so the rotate works on the smaller copy. When no
		/// resize was needed, the rotate works on a new Bitmap copied from src. A copy is returned
		/// even when nothing changed, because src is disposed when the using block ends. Rotation
		/// keeps the longer side the same length, so checking the size before rotating gives the
		/// same result as checking after.
		/// </summary>
		private static Image FixOrientationAndSize(Stream inputStream, int maxImageSideSize) {
			Image data= null;
			try {
				using (Image src= Image.FromStream(inputStream)) {
					bool wasResized= ResizeIfNecessary(src, out data, maxImageSideSize);

					RotateFlipType rot= GetImageOrientation(src);
					bool changeOrientation= !HasNormalOrientation(rot);

					if (changeOrientation && wasResized) {
						// image was resized, no need to create another copy
						ReorientImage(data, rot);
					}
					else if (changeOrientation && !wasResized) {
						// image needs to have new orientation, we need to do that on copy of original image
						data= new Bitmap(src);
						ReorientImage(data, rot);
					}

					return data ?? new Bitmap(src);
				}
			}
			catch {
				// cleanup on exception ...for others like OutOfMemoryException
				data?.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Returns either a new bitmap, which the caller must dispose, or the same instance it was
		/// given. The caller can tell which by comparing references.
		/// </summary>
		private static Image GetResizedOrSourceImage(Image sourceImage, int maxImageSideSize) {
			Image resizedImage;
			if (ResizeIfNecessary(sourceImage, out resizedImage, maxImageSideSize))
				return resizedImage;
			return sourceImage;
		}

		/// <summary>
		/// Shrinks src image so it fits into maxImageSideSize x maxImageSideSize if
		/// its size is larger that maxImageSideSize x maxImageSideSize. The newly
		/// created image is retuned with SUCCESS, otherwise the outputImage is set to
		/// null and the return value is FAILURE.
		/// </summary>
		/// <param name="inputImage">Source image</param>
		/// <param name="outputImage">Shrunk image or null</param>
		/// <returns>Whether the image was shrunk</returns>
		private static bool ResizeIfNecessary(Image inputImage, out Image outputImage, int maxImageSideSize) {
			// Only the longer side is checked against the limit. For example, 4000x3000 with a
			// limit of 1200 gives a multiplier of 0.3 and an output of 1200x900, while 1200x800 is
			// left unchanged.
			int maxSize= inputImage.Width>inputImage.Height ? inputImage.Width : inputImage.Height;
			if (maxSize<=maxImageSideSize) {
				outputImage= null;
				return false;
			}

			double imageScaleMultiplier= (double) maxImageSideSize/(double) maxSize;
			outputImage= CreateResizedBitmap(inputImage, (int) Math.Floor(inputImage.Width*imageScaleMultiplier), (int) Math.Floor(inputImage.Height*imageScaleMultiplier));
			return true;
		}

		private static Bitmap CreateResizedBitmap(Image image, int width, int height) {
			// This rectangle is the destination on the new bitmap; the source area is given
			// separately as the full image size.
			Rectangle sourceRect= new Rectangle(0, 0, width, height);
			Bitmap outputImage= new Bitmap(width, height);

			// libgdiplus reads a JPEG without a resolution as 0 DPI (Windows as 96), which SetResolution refuses
			if (image.HorizontalResolution > 0 && image.VerticalResolution > 0)
				outputImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);
			using (var gs= Graphics.FromImage(outputImage)) {
				gs.CompositingMode= CompositingMode.SourceCopy;
				gs.CompositingQuality= CompositingQuality.HighQuality;
				gs.InterpolationMode= InterpolationMode.HighQualityBicubic;
				gs.SmoothingMode= SmoothingMode.HighQuality;
				gs.PixelOffsetMode= PixelOffsetMode.HighQuality;

				using (var attribute= new ImageAttributes()) {
					// Mirroring the pixels beyond the edges stops bicubic sampling from blending
					// empty pixels into the border rows and columns.
					attribute.SetWrapMode(WrapMode.TileFlipXY);
					gs.DrawImage(
						image,
						sourceRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel,
						attribute
					);
				}
			}
			return outputImage;
		}


		#region EXIF orientation

		/// <summary>
		/// Spec: http://partners.adobe.com/public/developer/tiff/index.html
		/// Exif Spec: http://partners.adobe.com/public/developer/en/tiff/TIFF6.pdf
		/// </summary>
		private static RotateFlipType GetImageOrientation(Image img) {
			if (img == null)
				throw new ArgumentNullException("img");

			// The standard EXIF tag number for image orientation.
			const int exifOrientationID= 0x0112; //274

			// Images with no orientation tag are treated as already upright.
			if (Array.IndexOf(img.PropertyIdList, exifOrientationID)<0) {
				return RotateFlipType.RotateNoneFlipNone;
			}

			// The tag value is read as a little-endian 16-bit integer from the start of the
			// property bytes.
			int orientation= BitConverter.ToUInt16(img.GetPropertyItem(exifOrientationID).Value, 0);
			RotateFlipType rot= RotateFlipType.RotateNoneFlipNone;

			//3 rotate 180 deg
			//4 rotate 180 deg & flip vert (mirrored from  3)

			//5 rotate 270 deg & flip vert
			//6 rotate 90 deg
			//7 rotate  90 deg& flip vert (mirrored from 6)

			//8 rotate 270 deg



			if (orientation==3 || orientation==4)
				rot= RotateFlipType.Rotate180FlipNone;
			else if (orientation==5 || orientation==6)
				rot= RotateFlipType.Rotate90FlipNone;
			else if (orientation==7 || orientation==8)
				rot= RotateFlipType.Rotate270FlipNone;



			// Values 2, 4, 5 and 7 are the mirrored variants. OR-ing in RotateNoneFlipX turns the
			// rotation into its FlipX form; for example, orientation 5 becomes Rotate90FlipNone |
			// RotateNoneFlipX, which equals Rotate90FlipX.
			if (orientation==2 || orientation==4 || orientation==5 || orientation==7)
				rot|= RotateFlipType.RotateNoneFlipX;

			return rot;
		}

		private static bool HasNormalOrientation(RotateFlipType rot) {
			return rot==RotateFlipType.RotateNoneFlipNone;
		}

		/// <summary>
		/// Rotates the pixels in place on the given image, and does nothing when the orientation is
		/// already normal.
		/// </summary>
		private static void ReorientImage(Image img, RotateFlipType rot) {
			if (img == null)
				throw new ArgumentNullException("img");

			if (!HasNormalOrientation(rot)) {
				img.RotateFlip(rot);
			}
		}
		#endregion


		#region Image size preferences
		/// <summary>
		/// Longest allowed side, in pixels, for imported images when no valid setting is stored.
		/// </summary>
		public const int DefaultImageImportSizeLimitPx= 1200;
		private const string ImageImportSizeLimitPath= "/LastUsedData/ImageContainerContent/ImageImportSizeLimitPx";

		public static int GetImageImportSizeLimitPx(IApplicationSettings appSettings) {
			// create: false lets a read find the value without adding the setting. A missing or
			// non-integer value falls back to 1200.
			SettingValue value= appSettings.FindValue(ImageImportSizeLimitPath, create: false);
			if (value==null || value.ValueType!=SettingValueType.Int) {
				return DefaultImageImportSizeLimitPx;
			}

			return value.ReadInt32();
		}

		public static void SetImageImportSizeLimitPx(IApplicationSettings appSettings, int sizePx) {
			appSettings[ImageImportSizeLimitPath].Write(sizePx);
		}
		#endregion


		/// <summary>
		/// Describes one stored image. Equality and hashing use only FileName, ignoring case, so
		/// two entries with different titles but the same file name count as equal; the list's
		/// IndexOf relies on this.
		/// </summary>
		public class ImageInfo: INotifyPropertyChanged, IEquatable<ImageInfo> {
			private readonly ImageContainerContent owner;

			internal ImageInfo(ImageContainerContent owner, string title, string fileName) {
				if (string.IsNullOrWhiteSpace(fileName))
					throw new ArgumentException(string.Format(
						"Invalid file name: \"{0}\"!",
						fileName
					));

				// The owner supplies the directory used by FilePath.
				this.owner= owner ?? throw new ArgumentNullException("owner");
				this.title= title;

				FileName= fileName;
			}

			private string title;

			public string Title {
				get => title;
				set {
					// The event fires only on an ordinal change, so re-setting the same text does
					// not notify the owner.
					if (!string.Equals(title, value, StringComparison.Ordinal)) {
						title= value;
						PropertyChanged?.Invoke(this, TitleChangedEventArgs);
					}
				}
			}

			public string FileName { get; set; }

			public string FilePath {
				// Reading this throws if the owner's directory has not been set.
				get => Path.Combine(owner.ImagesDirPath, FileName);
			}

			public string FileNameWithoutExtension {
				get => Path.GetFileNameWithoutExtension(FileName);
			}

			public string FileExtension {
				get => Path.GetExtension(FileName);
			}

			public bool AddToReport { get; set; }

			private static readonly PropertyChangedEventArgs TitleChangedEventArgs=
				new PropertyChangedEventArgs("Title");


			public event PropertyChangedEventHandler PropertyChanged;

			public bool Equals(ImageInfo info) {
				return string.Equals(FileName, info?.FileName, StringComparison.OrdinalIgnoreCase);
			}

			public override bool Equals(object obj) {
				// The 'is null' pattern avoids calling the overloaded == operator defined below.
				if ((obj as ImageInfo) is null)
					return false;
				return Equals((ImageInfo) obj);
			}

			public override int GetHashCode() {
				return StringComparer.OrdinalIgnoreCase.GetHashCode(FileName);
			}

			/// <summary>
			/// Two nulls are equal and a single null is unequal; otherwise the FileName comparison
			/// is used.
			/// </summary>
			public static bool operator ==(ImageInfo info1, ImageInfo info2) {
				if (info1 is null && info2 is null)
					return true;
				if (info1 is null || info2 is null)
					return false;
				return info1.Equals(info2);
			}

			public static bool operator !=(ImageInfo info1, ImageInfo info2) {
				return !(info1==info2);
			}

			public bool FileExists() {
				return File.Exists(FilePath);
			}
		}

		private readonly ObservableList<ImageInfo> images;
		public IObservableReadOnlyList<ImageInfo> Images {
			get => images;
		}


		/// <summary>
		/// Carries the list index of an entry whose title changed. The index is -1 if that entry is
		/// no longer in the list.
		/// </summary>
		public event ImageChangedEventHandler ImageChanged;

		private void OnImageChanged(int index) {
			ImageChanged?.Invoke(this, new ImageChangedEventArgs(index));
		}


		public event EventHandler ImagesChanged;

		/// <summary>
		/// Raised for every list change and every title change. It also propagates a tree change
		/// and marks the parent report's data as changed.
		/// </summary>
		protected virtual void OnImagesChanged() {
			ImagesChanged?.Invoke(this, EventArgs.Empty);
			PropagateTreeChanged(this, EventArgs.Empty);
			OnHardDataChanged(); // Inform parent report
		}


		/// <summary>
		/// GetTempFileName creates an empty file, so it is deleted and ".jpg" is appended to get an
		/// unused working path with a JPEG extension. The EXIF tags are read before decoding, and
		/// the stream is rewound because both readers start at position zero. The orientation tag
		/// is not written back because the pixels are already rotated. The title comes from the
		/// original file name and is made unique.
		/// </summary>
		public ImageInfo AddImageFromFilePath(string imageFilePath) {
			string tempFilePath= Path.GetTempFileName();
			File.Delete(tempFilePath);
			string workingFilePath= tempFilePath + ".jpg";

			ExifLibrary.ExifProperty[] exifTags;
			Image image;
			using (var stream= File.OpenRead(imageFilePath)) {
				exifTags= LoadExifTagsFrom(stream, false);
				stream.Position= 0;
				int maxImageSideSize= GetImageImportSizeLimitPx(appSettings);
				image= FixOrientationAndSize(stream, maxImageSideSize);
			}

			using (var outputFileStream= File.Create(workingFilePath))
			using (image) {
				SaveJpeg(image, outputFileStream, DefaultJpegQuality, exifTags, skipOrientationTag: true);
			}

			string newFilePath;
			MoveToImagesDir(workingFilePath, out newFilePath);

			string baseTitle= Path.GetFileNameWithoutExtension(imageFilePath);
			string title= GenerateUniqueTitle(baseTitle);
			ImageInfo result= new ImageInfo(this, title, Path.GetFileName(newFilePath));
			result.PropertyChanged+= ImageTitleChanged;
			images.Add(result);
			return result;
		}


		/// <summary>
		/// Disposes the caller's bitmap whether saving succeeds or fails. It applies no resize,
		/// orientation or EXIF handling and only stamps the given DPI. A null title becomes an
		/// empty string before being made unique.
		/// </summary>
		public ImageInfo AddAndDisposeImage_NoExifCheck(ref Bitmap sourceImage, string title, int dpi) {
			Ensure.IsNotNull(sourceImage, "sourceImage");

			using (sourceImage) {
				if (title==null)
					title= string.Empty;

				title= GenerateUniqueTitle(title);

				string tempFilePath= Path.GetTempFileName();
				File.Delete(tempFilePath);
				string workingFilePath= tempFilePath + ".jpg";

				sourceImage.SetResolution(dpi, dpi);
				SaveJpegOnly(sourceImage, workingFilePath, DefaultJpegQuality);

				string newFilePath;
				MoveToImagesDir(workingFilePath, out newFilePath);


				ImageInfo result= new ImageInfo(this, title, Path.GetFileName(newFilePath));
				result.PropertyChanged+= ImageTitleChanged;
				images.Add(result);
				return result;
			}
		}

		/// <summary>
		/// The JPEG codec is found by format GUID among the installed GDI+ codecs, and the quality
		/// is the only encoder parameter.
		/// </summary>
		private static void SaveJpegOnly(Image image, string path, long quality) {
			using (var encoderParameters= new EncoderParameters()) {
				encoderParameters.Param= new[]
				{new EncoderParameter(Encoder.Quality, quality)};
				ImageCodecInfo jpegCodecInfo= ImageCodecInfo
					.GetImageDecoders().First(
						codec => codec.FormatID==ImageFormat.Jpeg.Guid
					)
					;
				image.Save(path, jpegCodecInfo, encoderParameters);
			}
		}

		public static void SaveJpegOnly(Image image, Stream fileStream, long quality = DefaultJpegQuality) {
			using (var encoderParameters= new EncoderParameters()) {
				encoderParameters.Param= new[]
				{new EncoderParameter(Encoder.Quality, quality)};
				ImageCodecInfo jpegCodecInfo= ImageCodecInfo
					.GetImageDecoders().First(
						codec => codec.FormatID==ImageFormat.Jpeg.Guid
					)
					;
				image.Save(fileStream, jpegCodecInfo, encoderParameters);
			}
		}

		// If throwExceptions==false, ignore any exceptions thrown while loading image EXIF tags, log the exception
		public static ExifLibrary.ExifProperty[] LoadExifTagsFrom(Stream imageStream, bool throwExceptions) {
			try {
				imageStream.Position= 0;
				var image= ExifLibrary.ImageFile.FromStream(imageStream);
				return image.Properties.ToArray();
			}
			catch (ExifLibrary.NotValidImageFileException) {
			}
			catch (Exception ex) {
				if (throwExceptions)
					throw;
				else
					FLog.Error(
						"Failed to load image EXIF tags!",
						ex
					);
			}
			return Array.Empty<ExifLibrary.ExifProperty>();
		}

		/// <summary>
		/// Parses the JPEG just written, copies the given tags onto it and rewrites the whole
		/// stream in place. The stream must therefore be both readable and writable. Resolution
		/// tags are skipped so the DPI the encoder wrote is kept.
		/// </summary>
		private static void SaveExifTagsTo(Stream imageStream, ExifLibrary.ExifProperty[] tags, bool skipOrientation) {
			imageStream.Position= 0;
			var image= ExifLibrary.ImageFile.FromStream(imageStream);
			foreach (var tag in tags) {
				if (skipOrientation && tag.Tag==ExifLibrary.ExifTag.Orientation)
					continue;
				switch (tag.Tag) {
				case ExifLibrary.ExifTag.XResolution:
				case ExifLibrary.ExifTag.YResolution:
				case ExifLibrary.ExifTag.ResolutionUnit:
					continue;
				default:
					break;
				}
				image.Properties.Set(tag);
			}
			// Truncating before saving keeps old bytes from being left after a shorter output.
			imageStream.SetLength(0);
			image.Save(imageStream);
		}

		/// <summary>
		/// Writes the pixels first and then adds the tags. If adding the tags throws, the stream is
		/// truncated and the plain JPEG is written again, so a partly rewritten file is not left
		/// behind.
		/// </summary>
		public static void SaveJpeg(
			Image image, Stream fileStream, long quality,
			ExifLibrary.ExifProperty[] exifTagsToSet, bool skipOrientationTag
		) {
			SaveJpegOnly(image, fileStream, quality);
			bool exifTagsSavedSuccessfully= false;
			try {
				SaveExifTagsTo(fileStream, exifTagsToSet, skipOrientationTag);
				exifTagsSavedSuccessfully= true;
			}
			catch (Exception ex) {
				FLog.Error("Failed to set EXIF tags on image!", ex);
			}
			if (!exifTagsSavedSuccessfully) {
				fileStream.SetLength(0);
				SaveJpegOnly(image, fileStream, quality);
			}
		}


		public void RemoveAt(int index) {
			// The index must lie within 0 to Count-1.
			Ensure.IsInRange(index, "index", 0, "0", (images.Count - 1), "imgaes.Count-1");
			ImageInfo info= images[index];
			// The entry leaves the list before DeleteImage runs, so that method sees the reduced
			// count when deciding whether to remove the now empty directory.
			images.RemoveAt(index);
			imageCache.Remove(info);
			previewCache.Remove(info);
			DeleteImage(info);
		}

		/// <summary>
		/// The sender is found by FileName equality, and the change is then reported both for that
		/// one image and for the whole list.
		/// </summary>
		private void ImageTitleChanged(object sender, EventArgs e) {
			OnImageChanged(images.IndexOf(sender as ImageInfo));
			OnImagesChanged();
		}

		/// <summary>
		/// The returned bitmap belongs to the cache. The next cache miss for any image, including
		/// one triggered through GetPreview, clears the cache and disposes it. Because the cache
		/// holds only weak references, an entry may also vanish after garbage collection. Returns
		/// null if the file is missing or cannot be decoded; an index out of range throws from the
		/// list indexer.
		/// </summary>
		public Image GetImage(int image_index) {
			var info= images[image_index];

			Bitmap bitmap;
			if (imageCache.TryGet(info, out bitmap)) {
				return bitmap;
			}

			//no cache
			imageCache.Clear();

			#region load raw image
			try {
				// Need to Clone the image, since Image.FromFile locks image on disk!!!
				// Reliability of the Clone method is unknown
				using (Image workingImage= Image.FromFile(info.FilePath))
					bitmap= new Bitmap(workingImage);
			}
			catch (ArgumentException) {
			}
			catch (FileNotFoundException) {
			}
			catch (OutOfMemoryException) {
			}
			#endregion

			if (bitmap != null)
				imageCache.Set(info, bitmap);
			return bitmap;
		}

		/// <summary>
		/// Check whether the picture title exists already
		/// </summary>
		public bool ContainsTitle(string title) {
			// Titles are compared ignoring case under the invariant culture, which is looser than
			// the ordinal check in the Title setter.
			for (int i= 0; i<images.Count; i++) {
				if (string.Equals(
						images[i].Title, title,
						StringComparison.InvariantCultureIgnoreCase
					))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Adds " (n)" starting from 1 until the title is free. If "Photo" and "Photo (1)" are both
		/// taken, the result is "Photo (2)". Each suffix is built from the original base, so
		/// suffixes do not pile up.
		/// </summary>
		private string GenerateUniqueTitle(string title_base) {
			string result= title_base;
			int index= 1;

			while (ContainsTitle(result)) {
				result= String.Format(CultureInfo.InvariantCulture, "{0} ({1})", title_base, index);
				index+= 1;
			}

			return result;
		}

		/// <summary>
		/// Returns a bitmap of exactly the requested size, with the image centred on a transparent
		/// background. The cache key converts to MySize, so a zero or negative width or height
		/// throws ArgumentOutOfRangeException in TryGet.
		/// </summary>
		public Image GetPreview(int image_index, Size size) {
			var info= images[image_index];

			Bitmap bitmap;
			if (previewCache.TryGet(info, size, out bitmap)) {
				return bitmap;
			}

			//no cache
			var origImage= GetImage(image_index);
			if (origImage!=null) {
				bitmap= new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
				int width, height;
				if (origImage.Width>size.Width || origImage.Height>size.Height) {
					double fx= (double) size.Width/origImage.Width;
					double fy= (double) size.Height/origImage.Height;
					// Uses the smaller scale factor so both sides fit. Example: 1200x900 into
					// 200x200 gives fx≈0.167 and fy≈0.222, so the drawn size is 200x150 at offset
					// (0, 25). Images that already fit are drawn at their own size and not
					// enlarged.
					if (fx<fy) {
						width= size.Width;
						height= (int) Math.Round(origImage.Height*fx);
					}
					else {
						width= (int) Math.Round(origImage.Width*fy);
						height= size.Height;
					}
				}
				else {
					width= origImage.Width;
					height= origImage.Height;
				}

				using (var g= Graphics.FromImage(bitmap)) {
					g.DrawImage(
						origImage,
						(size.Width-width)/2, (size.Height-height)/2,
						width, height
					);
				}
			}

			if (bitmap != null)
				previewCache.Set(info, bitmap);
			return bitmap;
		}


		/// <summary>
		/// Drops both cached bitmaps for one image, then requests large-object-heap compaction on
		/// the next full collection and forces that collection right away.
		/// </summary>
		public void DiscardCache(ImageInfo imageInfo) {
			imageCache.Remove(imageInfo);
			previewCache.Remove(imageInfo);
			//terrible and weird
			GCSettings.LargeObjectHeapCompactionMode= GCLargeObjectHeapCompactionMode.CompactOnce;
			GC.Collect();
		}


		/// <summary>
		/// Key names used in the serialized entries. The "AddToReport" string literal in the setter
		/// must stay identical to the constant here.
		/// </summary>
		private struct SettingNames {
			public const string Image= "Img";
			public const string Title= "Title";
			public const string FileName= "File";
			internal const string AddToReport= "AddToReport";
		}


		#region Content Members

		/// <summary>
		/// The getter writes one object per image with its title, file name and report flag, in
		/// list order.
		/// </summary>
		public override ISettingNode SerializedState {
			get {
				var value= new SettingArrayOfObjects();

				foreach (ImageInfo info in images) {
					var entry= value.Add();

					entry.AddValue(SettingNames.Title).Write(info.Title);

					entry.AddValue(SettingNames.FileName).Write(info.FileName);

					entry.AddValue(SettingNames.AddToReport).Write(info.AddToReport);
				}
				return value;
			}
			// Existing entries are cleared first, and a null value leaves the list empty. The
			// directory is not touched, and files are not checked for existence. Entries stored
			// without the report flag keep its default of false.
			set {
				ClearImages();


				#region LOAD images
				// DO NOT CLEAR HERE!!!
				if (value != null) {
					// Throws if the node is not an array of objects.
					Ensure.IsTrue(value.IsArray, "value.IsArray");
					ISettingArray list_o= (ISettingArray) value;
					Ensure.IsTrue(list_o.IsArrayOfObjects, "list_o.IsArrayOfObjects");

					foreach (SettingObject o in (SettingArrayOfObjects) list_o) {
						var image= new ImageInfo(
							this,
							o.GetValue(SettingNames.Title).ReadString(),
							o.GetValue(SettingNames.FileName).ReadString()
						);

						if (o.ContainsKey("AddToReport")) {
							image.AddToReport= o.GetValue("AddToReport").ReadBoolean();
						}

						image.PropertyChanged+= ImageTitleChanged;

						images.Add(image);
					}
				}
				#endregion
			}
		}

		#endregion

		#region caching and lazy storage

		/// <summary>
		/// Holds 0 or 1 previews and bitmaps for each ImageInfo instance.
		/// </summary>
		private class ImageCache {
			/// <summary>
			/// Bitmaps are held only weakly, so an entry can outlive its bitmap; TryGet then
			/// returns false while the key stays in the dictionary.
			/// </summary>
			private readonly Dictionary<ImageInfo, WeakReference<Bitmap>> cache;

			internal ImageCache() {
				cache= new Dictionary<ImageInfo, WeakReference<Bitmap>>();
			}

			public bool TryGet(ImageInfo info, out Bitmap bitmap) {
				if (info == null)
					throw new ArgumentNullException("info");

				if (cache.TryGetValue(info, out var bitmapWRef)) {
					return bitmapWRef.TryGetTarget(out bitmap);
				}

				bitmap= null;
				return false;
			}

			/// <summary>
			/// Replaces the target of an existing entry instead of adding a second key for the same
			/// image.
			/// </summary>
			public void Set(ImageInfo info, Bitmap bitmap) {
				if (info == null)
					throw new ArgumentNullException("info");
					if (bitmap == null)
					throw new ArgumentNullException("bitmap");

				if (cache.TryGetValue(info, out var bitmapWRef)) {
					bitmapWRef.SetTarget(bitmap);
					return;
				}

				bitmapWRef= new WeakReference<Bitmap>(bitmap);
				cache.Add(info, bitmapWRef);
			}

			/// <summary>
			/// Removes keys one by one so that each bitmap still alive is disposed. Any exception
			/// is logged and stops the loop, leaving the remaining entries in place.
			/// </summary>
			public void Clear() {
				try {
					// Signal disposing
					while (cache.Count>0)
						Remove(cache.Keys.First());
				}
				catch (Exception ex) {
					FLog.Error(
						"Failed to Clear() cached images!",
						ex
					);
				}
			}

			/// <summary>
			/// Disposes the bitmap only if it is still alive, so a caller holding the same instance
			/// from GetImage gets a disposed object.
			/// </summary>
			public void Remove(ImageInfo info) {
				try {
					if (cache.TryGetValue(info, out var bitmapWRef)) {
						cache.Remove(info);
						// Signal disposing
						if (bitmapWRef.TryGetTarget(out var bitmap)) {
							bitmap.Dispose();
						}
					}
				}
				catch (Exception ex) {
					FLog.Error(
						"Failed to Remove() cached image!",
						ex
					);
				}
			}
		}

		/// <summary>
		/// Holds 0 or more previews and bitmaps for each known ImageInfo instance, with different sizes.
		/// </summary>
		private class PreviewCache {
			/// <summary>
			/// Two levels of lookup: from image to a per-size map, and from that map to a weak
			/// bitmap reference.
			/// </summary>
			private readonly Dictionary<ImageInfo, Dictionary<MySize, WeakReference<Bitmap>>> cache;

			internal PreviewCache() {
				cache= new Dictionary<ImageInfo, Dictionary<MySize, WeakReference<Bitmap>>>();
			}

			public bool TryGet(ImageInfo info, Size size, out Bitmap bitmap) {
				if (info == null)
					throw new ArgumentNullException("info");

				if (cache.TryGetValue(info, out var sizes_Bitmap)) {
					if (sizes_Bitmap.TryGetValue(size, out var bitmapWRef)) {
						return bitmapWRef.TryGetTarget(out bitmap);
					}
				}

				bitmap= null;
				return false;
			}

			public void Set(ImageInfo info, Bitmap bitmap) {
				if (info == null)
					throw new ArgumentNullException("info");
					if (bitmap == null)
					throw new ArgumentNullException("bitmap");

				if (!cache.TryGetValue(info, out var sizes_Bitmap)) {
					sizes_Bitmap= new Dictionary<MySize, WeakReference<Bitmap>>();
					cache.Add(info, sizes_Bitmap);
				}

				if (sizes_Bitmap.TryGetValue(bitmap.Size, out var bitmapWRef)) {
					bitmapWRef.SetTarget(bitmap);
					return;
				}

				bitmapWRef= new WeakReference<Bitmap>(bitmap);
				sizes_Bitmap.Add(bitmap.Size, bitmapWRef);
			}

			/// <summary>
			/// Drops all references without disposing the bitmaps, unlike ImageCache.
			/// </summary>
			public void Clear() {
				foreach (var cached in cache.Values) {
					cached.Clear();
				}
				cache.Clear();
			}

			public void Remove(ImageInfo info) {
				if (cache.TryGetValue(info, out var sizes_Bitmap)) {
					sizes_Bitmap.Clear();
					cache.Remove(info);
				}
			}


			/// <summary>
			/// Width and height must both be positive. Because the Size conversion is implicit,
			/// every lookup with a Size goes through this check.
			/// </summary>
			private readonly struct MySize: IEquatable<MySize> {
				private MySize(int width, int height) {
					if (width <= 0)
						throw new ArgumentOutOfRangeException("width");
					if (height <= 0)
						throw new ArgumentOutOfRangeException("height");

					Width= width;
					Height= height;
				}

				internal MySize(Size size):
					this(size.Width, size.Height) { }

				public static implicit operator MySize(Size size) {
					return new MySize(size.Width, size.Height);
				}

				public int Width { get; }

				public int Height { get; }

				public bool Equals(MySize other) {
					return Width==other.Width && Height==other.Height;
				}

				public override bool Equals(object obj) {
					MySize other;
					if (obj is MySize)
						other= (MySize) obj;
					else
						return false;
					return Equals(other);
				}

				/// <summary>
				/// Squares stay distinct along the diagonal, and the XOR is complemented when width
				/// is greater than height, so swapped sizes differ. For example, 3x5 hashes to 6,
				/// while 5x3 hashes to ~6, which is -7.
				/// </summary>
				public override int GetHashCode() {
					// A hash that distinguishes locations along the diagonal
					if (Width==Height)
						return Width*Width;
					int h= Width.GetHashCode()^Height.GetHashCode();
					if (Width <= Height)
						return h;
					else
						return ~h;
				}
			}
		}

		#endregion


		public class ImageChangedEventArgs: EventArgs {
			public ImageChangedEventArgs(int image_index) {
				ImageIndex= image_index;
			}

			public int ImageIndex { get; private set; }
		}


		public delegate void ImageChangedEventHandler(object sender, ImageChangedEventArgs e);
	}
}
