/*
 * Manages a list of photos whose files live in one images directory: it adds files or bitmaps to
 * that directory, removes them, and serializes only their titles, file names and report flags.
 * Added files pass through FixOrientationAndSize or SaveJpeg into a temp JPEG, which
 * MoveToImagesDir then moves into the directory under a name no other file there uses. Any change
 * to the list or to an image title raises ImagesChanged, which also propagates a tree change and a
 * hard-data change. GetImage and GetPreview decode files on demand and keep the results in two
 * weak-reference caches keyed by ImageInfo. UseDirectory must run before any add, remove or file
 * access, because every path is built from ImagesDirPath.
 */
using Zennorio.ArborSonic3D.Utils.Collections;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Notification;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Log;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using Math = System.Math;

namespace Zennorio.Content
{
	public class ImageContainerContent : Content
	{
		private struct SettingNames
		{
			public const string Image="Img";
			public const string Title="Title";
			public const string FileName="File";
			internal const string AddToReport="AddToReport";
		}

		/// <summary>
		/// Used by AddAndDisposeImage when it encodes a bitmap.
		/// </summary>
		public const int DefaultJpegQuality=85;		// [0..100]

		private readonly ImageCache imageCache;
		private readonly PreviewCache previewCache;
		/// <summary>
		/// Set once through UseDirectory; the ImagesDirPath getter throws while this is null or
		/// empty.
		/// </summary>
		private string imagesDirPath;

		/// <summary>
		/// The EXIF Orientation tag, read by GetImageOrientation.
		/// </summary>
		const int ExifOrientationID=0x0112;    //274
		
		internal ImageContainerContent(ImageContainerContentType type):
			base(type)
		{
			// Every change to the list, including Clear, raises OnImagesChanged.
			images=new ObservableList<ImageInfo>();
			images.CollectionChanged+=(s, e) => OnImagesChanged();
			imageCache=new ImageCache();
			previewCache=new PreviewCache();
		}

		protected override void OnDataLinksConnected()
		{
		}

		public string ImagesDirPath
		{
			get
			{
				if(string.IsNullOrEmpty(imagesDirPath))
					throw new InvalidOperationException("Images directory not yet specified!");

				return imagesDirPath;
			}
		}

		/// <summary>
		/// Setting the same path again, compared case-insensitively, is allowed; setting a
		/// different one after the first throws.
		/// </summary>
		public void UseDirectory(string directoryPath)
		{
			if(!string.IsNullOrEmpty(imagesDirPath) && !string.Equals(imagesDirPath, directoryPath, StringComparison.OrdinalIgnoreCase))
				throw new InvalidOperationException("Images directory already specified!");

			imagesDirPath=directoryPath;
		}

		/// <summary>
		/// Picks a free name in the images directory and moves the file there, or copies it if the
		/// move fails. For example, if "a.jpg" is taken it tries "a 1.jpg", then "a 2.jpg". If the
		/// source file does not exist, newFilePath comes back null.
		/// </summary>
		private void MoveToImagesDir(string imageFilePath, out string newFilePath)
		{
			if(string.IsNullOrEmpty(imageFilePath))
				throw new ArgumentException("Invalid file path!");

			var i=0;
			newFilePath=Path.Combine(ImagesDirPath, Path.GetFileName(imageFilePath));
			while(File.Exists(newFilePath))
			{
				newFilePath=Path.Combine(ImagesDirPath,
					string.Format("{0} {1}{2}", Path.GetFileNameWithoutExtension(imageFilePath), ++i,
						Path.GetExtension(imageFilePath)));
			}

			if(File.Exists(imageFilePath))
			{
				// The directory may not exist yet, or DeleteImage may have removed it when the
				// list became empty.
				Directory.CreateDirectory(ImagesDirPath);
				try
				{
					File.Move(imageFilePath, newFilePath);
				}
				catch(IOException)
				{
					// The copy leaves the source file in place.
					File.Copy(imageFilePath, newFilePath);
				}
			}
			else
			{
				newFilePath=null;
			}
		}

		/// <summary>
		/// Expects the image to be already out of the list. That way, removing the last image
		/// leaves Count at zero and lets the directory go. Directory.Delete is not recursive, so it
		/// fails on a non-empty directory, and that failure is ignored.
		/// </summary>
		private void DeleteImage(ImageInfo info)
		{
			try
			{
				info.PropertyChanged-=ImageTitleChanged;
				File.Delete(info.FilePath);
			}
			catch(IOException)
			{
			}

			if(images.Count==0 && Directory.Exists(ImagesDirPath))
			{
				try
				{
					Directory.Delete(ImagesDirPath);
				}
				catch(IOException)
				{
				}
				catch(UnauthorizedAccessException)
				{
				}
			}
		}

		/// <summary>
		/// Detaches the title handlers and empties the caches but deletes no files.
		/// </summary>
		private void ClearImages()
		{
			foreach(var image in images)
			{
				image.PropertyChanged-=ImageTitleChanged;
			}

			images.Clear();
			imageCache.Clear();
			previewCache.Clear();
		}

		/// <summary>
		/// Shrinks the image so its longer side is at most 1200 pixels and applies the EXIF
		/// rotation. With no output path, the input file is overwritten only when something
		/// changed. With an output path, an unchanged file is copied there as-is.
		/// </summary>
		public static void FixOrientationAndSize(string inputFilePath, string outputFilePath=null)
		{
			Image resizedImage=null;
			try
			{
				using(var img=Image.FromFile(inputFilePath))
				{
					var wasImageResized=ResizeIfNecessary(img, out resizedImage);

					var rot=GetImageOrientation(img);
					var reorientationRequired=!HasNormalOrientation(rot);
					if(reorientationRequired && wasImageResized)
					{
						ReorientImage(resizedImage, rot);
					}
					else if(reorientationRequired)
					{
						// Orientation alone needs a writable copy, because the source is disposed
						// when the using block ends.
						resizedImage=new Bitmap(img);
						ReorientImage(resizedImage, rot);
					}
				}

				// The save runs after img is disposed, because Image.FromFile keeps the file
				// locked and saving over inputFilePath would fail otherwise.
				var wasImageChanged=resizedImage!=null;
				var useTempOutputPath=string.IsNullOrEmpty(outputFilePath);

				if(wasImageChanged)
					resizedImage.Save(useTempOutputPath ? inputFilePath : outputFilePath, ImageFormat.Jpeg);

				if(!wasImageChanged && !useTempOutputPath)
					File.Copy(inputFilePath, outputFilePath, true);
			}
			finally
			{
				resizedImage?.Dispose();
			}
		}

		private static Image GetResizedOrSourceImage(Image sourceImage)
		{
			if(ResizeIfNecessary(sourceImage, out var outputImage))
				return outputImage;

			return sourceImage;
		}

		/// <summary>
		/// Scales by 1200 divided by the longer side and floors both sides. A 4000x3000 image gives
		/// a factor of 0.3 and becomes 1200x900, and 3000x4000 becomes 900x1200. A side of exactly
		/// 1200 or less is left alone and outputImage is null.
		/// </summary>
		private static bool ResizeIfNecessary(Image inputImage, out Image outputImage)
		{
			var maxImageDimension=inputImage.Width>inputImage.Height ? inputImage.Width : inputImage.Height;

			if(maxImageDimension<=1200)
			{
				outputImage=null;
				return false;
			}

			var newSize=1200/(double)maxImageDimension;
			var width=(int)Math.Floor(inputImage.Width*newSize);
			var height=(int)Math.Floor(inputImage.Height*newSize);

			outputImage=CreateResizedBitmap(inputImage, width, height);
			return true;
		}

		private static Bitmap CreateResizedBitmap(Image image, int width, int height)
		{
			var drawingRect=new Rectangle(0, 0, width, height);
			var resizedImage=new Bitmap(width, height);

			resizedImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

			using(var graphics=Graphics.FromImage(resizedImage))
			{
				// SourceCopy overwrites pixels instead of blending them. The TileFlipXY wrap mode
				// below keeps edge pixels from being blended with the outside of the source.
				graphics.CompositingMode=System.Drawing.Drawing2D.CompositingMode.SourceCopy;
				graphics.CompositingQuality=System.Drawing.Drawing2D.CompositingQuality.HighQuality;
				graphics.InterpolationMode=System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				graphics.SmoothingMode=System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				graphics.PixelOffsetMode=System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

				using(var wrapMode=new ImageAttributes())
				{
					wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);

					graphics.DrawImage(image, drawingRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
				}
			}

			return resizedImage;
		}

		//https://www.vbforums.com/showthread.php?747053-C-NET-Fix-to-automatically-correct-orientation-of-jpg-images-from-digital-camera
		private static RotateFlipType GetImageOrientation(Image img)
		{
			if(img==null)
				throw new ArgumentNullException("img");
			if(Array.IndexOf(img.PropertyIdList, ExifOrientationID)<0)
				return RotateFlipType.RotateNoneFlipNone;

			// Maps EXIF values 1 to 8 onto RotateFlipType. 3 and 4 rotate 180 degrees, 5 and 6
			// rotate 90, and 7 and 8 rotate 270. 2, 4, 5 and 7 also flip on X, so 4 becomes
			// Rotate180FlipX. Unknown values fall back to no change.
			var orientation=BitConverter.ToUInt16(img.GetPropertyItem(ExifOrientationID).Value, 0);

			var rot=RotateFlipType.RotateNoneFlipNone;

			if(orientation==3 || orientation==4)
				rot=RotateFlipType.Rotate180FlipNone;
			else if(orientation==5 || orientation==6)
				rot=RotateFlipType.Rotate90FlipNone;
			else if(orientation==7 || orientation==8)
				rot=RotateFlipType.Rotate270FlipNone;

			if(orientation==2 || orientation==4 || orientation==5 || orientation==7)
				rot|=RotateFlipType.RotateNoneFlipX;

			return rot;
		}

		private static bool HasNormalOrientation(RotateFlipType rot)
		{
			return rot==RotateFlipType.RotateNoneFlipNone;
		}

		private static void ReorientImage(Image img, RotateFlipType rot)
		{
			if(img==null)
				throw new ArgumentNullException("img");
			if(!HasNormalOrientation(rot))
				img.RotateFlip(rot);
		}

		/// <summary>
		/// Equality and hashing use only FileName, case-insensitively. Because both caches key on
		/// ImageInfo, FileName must not change while an instance is a cache key.
		/// </summary>
		public class ImageInfo: INotifyPropertyChanged, IEquatable<ImageInfo>
		{
			private readonly ImageContainerContent owner;
			private string title;

			internal ImageInfo(ImageContainerContent owner, string title, string fileName)
			{
				if(string.IsNullOrWhiteSpace(fileName))
					throw new ArgumentException("Invalid file name: \""+fileName+"\"!");

				this.owner=owner ?? throw new ArgumentNullException("owner");
				this.title=title;
				FileName=fileName;
			}

			public string Title
			{
				get => title;
				set
				{
					// The event fires only on an ordinal change, so a change in letter case alone
					// still fires. Uniqueness against the other titles is not checked here.
					if(!string.Equals(title, value, StringComparison.Ordinal))
					{
						title=value;
						PropertyChanged?.Invoke(this, TitleChangedEventArgs);
					}
				}
			}

			public string FileName { get; set; }

			/// <summary>
			/// Throws through ImagesDirPath until the owner has a directory.
			/// </summary>
			public string FilePath => Path.Combine(owner.ImagesDirPath, FileName);

			public string FileNameWithoutExtension => Path.GetFileNameWithoutExtension(FileName);

			public string FileExtension => Path.GetExtension(FileName);

			/// <summary>
			/// Changing this raises no PropertyChanged, so it causes no ImagesChanged.
			/// </summary>
			public bool AddToReport { get; set; }

			public event PropertyChangedEventHandler PropertyChanged;

			public bool Equals(ImageInfo info)
			{
				return string.Equals(FileName, info?.FileName, StringComparison.OrdinalIgnoreCase);
			}

			public override bool Equals(object obj)
			{
				var info=obj as ImageInfo;
				if(info is null)
					return false;

				return Equals(info);
			}

			public override int GetHashCode()
			{
				return StringComparer.OrdinalIgnoreCase.GetHashCode(FileName);
			}

			public static bool operator==(ImageInfo info1, ImageInfo info2)
			{
				// Covers both operands being null.
				if(ReferenceEquals(info1, info2))
					return true;

				if(info1 is null)
					return false;

				return info1.Equals(info2);
			}

			public static bool operator!=(ImageInfo info1, ImageInfo info2)
			{
				return !(info1==info2);
			}

			private static readonly PropertyChangedEventArgs TitleChangedEventArgs=
				new PropertyChangedEventArgs(nameof(Title));

			public bool FileExists()
			{
				return File.Exists(FilePath);
			}
		}

		private readonly ObservableList<ImageInfo> images;

		public IObservableReadOnlyList<ImageInfo> Images => images;

		/// <summary>
		/// Holds the decoded full-size bitmaps weakly, so the garbage collector may drop them.
		/// Remove and Clear dispose any bitmap still alive.
		/// </summary>
		private class ImageCache
		{
			private readonly Dictionary<ImageInfo, WeakReference<Bitmap>> cache;

			internal ImageCache()
			{
				cache=new Dictionary<ImageInfo, WeakReference<Bitmap>>();
			}

			public bool TryGet(ImageInfo info, out Bitmap bitmap)
			{
				if(info==null)
					throw new ArgumentNullException("info");

				if(cache.TryGetValue(info, out var weakRef))
				{
					return weakRef.TryGetTarget(out bitmap);
				}

				bitmap=null;
				return false;
			}

			public void Set(ImageInfo info, Bitmap bitmap)
			{
				if(info==null)
					throw new ArgumentNullException("info");
				if(bitmap==null)
					throw new ArgumentNullException("bitmap");

				// Replacing a target does not dispose the bitmap it held.
				if(cache.TryGetValue(info, out var weakRef))
					weakRef.SetTarget(bitmap);
				else
				{
					weakRef=new WeakReference<Bitmap>(bitmap);
					cache.Add(info, weakRef);
				}
			}

			public void Clear()
			{
				try
				{
					while(cache.Count>0)
					{
						// Removes by the first key each time instead of iterating, because Remove
						// changes the dictionary.
						Remove(cache.Keys.First());
					}
				}
				catch(Exception exc)
				{
					FLog.Error("Failed to Clear() cached images!", exc);
				}
			}

			public void Remove(ImageInfo info)
			{
				try
				{
					if(cache.TryGetValue(info, out var weakRef))
					{
						cache.Remove(info);

						if(weakRef.TryGetTarget(out var bitmap))
							bitmap.Dispose();
					}
				}
				catch(Exception exc)
				{
					// Exceptions, including a null info, are logged and not rethrown.
					FLog.Error("Failed to Remove() cached image!", exc);
				}
			}
		}

		public event ImageChangedEventHandler ImageChanged;

		public class ImageChangedEventArgs: EventArgs
		{
			public ImageChangedEventArgs(int image_index)
			{
				ImageIndex=image_index;
			}

			public int ImageIndex { get; private set; }
		}

		public delegate void ImageChangedEventHandler(object sender, ImageChangedEventArgs e);

		private void OnImageChanged(int index)
		{
			ImageChanged?.Invoke(this, new ImageChangedEventArgs(index));
		}

		public event EventHandler ImagesChanged;

		/// <summary>
		/// Also raised through CollectionChanged and ImageTitleChanged.
		/// </summary>
		protected virtual void OnImagesChanged()
		{
			ImagesChanged?.Invoke(this, EventArgs.Empty);
			PropagateTreeChanged(this, EventArgs.Empty);
			OnHardDataChanged();
		}

		/// <summary>
		/// The input file is left untouched because an output path is given. The title comes from
		/// the original file name without its extension, made unique.
		/// </summary>
		public ImageInfo AddImageFromFilePath(string imageFilePath)
		{
			// GetTempFileName creates an empty file, which is deleted so that only its name, with
			// ".jpg" appended, is used.
			var tempFilePath1=Path.GetTempFileName();
			File.Delete(tempFilePath1);
			var tempFilePath2=tempFilePath1+".jpg";

			FixOrientationAndSize(imageFilePath, tempFilePath2);

			MoveToImagesDir(tempFilePath2, out var newFilePath);

			var newTitle=GenerateUniqueTitle(Path.GetFileNameWithoutExtension(imageFilePath));

			// If MoveToImagesDir returned null, the file name is null and the ImageInfo
			// constructor throws.
			var info=new ImageInfo(this, newTitle, Path.GetFileName(newFilePath));
			info.PropertyChanged+=ImageTitleChanged;
			images.Add(info);

			return info;
		}

		/// <summary>
		/// The using block disposes the caller's bitmap even when saving fails. It is saved at
		/// quality 85 with the given DPI written into the bitmap, and with no resize or
		/// reorientation.
		/// </summary>
		public ImageInfo AddAndDisposeImage(ref Bitmap sourceImage, string title, int dpi)
		{
			Ensure.IsNotNull(sourceImage, "sourceImage");
			using(sourceImage)
			{
				if(title==null)
					title=string.Empty;

				title=GenerateUniqueTitle(title);

				var tempFilePath1=Path.GetTempFileName();
				File.Delete(tempFilePath1);
				var tempFilePath2=tempFilePath1+".jpg";

				sourceImage.SetResolution(dpi, dpi);
				SaveJpeg(sourceImage, tempFilePath2, DefaultJpegQuality);

				MoveToImagesDir(tempFilePath2, out var newFilePath);

				var info=new ImageInfo(this, title, Path.GetFileName(newFilePath));
				info.PropertyChanged+=ImageTitleChanged;
				images.Add(info);

				return info;
			}
		}

		private static void SaveJpeg(Image image, string path, long quality)
		{
			using(var encoderParameters=new EncoderParameters())
			{
				encoderParameters.Param=new[] { new EncoderParameter(Encoder.Quality, quality) };
				// First throws if GDI+ lists no JPEG codec.
				var info=ImageCodecInfo
					.GetImageDecoders()
					.First(codec => codec.FormatID==ImageFormat.Jpeg.Guid);

				image.Save(path, info, encoderParameters);
			}
		}

		public static void SaveJpeg(Image image, Stream fileStream, long quality)
		{
			using(var encoderParameters=new EncoderParameters())
			{
				encoderParameters.Param=new[] { new EncoderParameter(Encoder.Quality, quality) };
				var info=ImageCodecInfo
					.GetImageDecoders()
					.First(codec => codec.FormatID==ImageFormat.Jpeg.Guid);

				image.Save(fileStream, info, encoderParameters);
			}
		}

		/// <summary>
		/// The list entry goes first, which raises ImagesChanged. Next the cached full image is
		/// disposed and the preview entry dropped. Last, the file and, if the list is now empty,
		/// the directory are deleted.
		/// </summary>
		public void RemoveAt(int index)
		{
			Ensure.IsInRange(index, "index", 0, "0", images.Count-1, "imgaes.Count-1");

			var info=images[index];
			images.RemoveAt(index);

			imageCache.Remove(info);
			previewCache.Remove(info);

			DeleteImage(info);
		}

		private void ImageTitleChanged(object sender, EventArgs e)
		{
			// IndexOf gives -1 if the sender is not in the list.
			OnImageChanged(images.IndexOf(sender as ImageInfo));
			OnImagesChanged();
		}

		/// <summary>
		/// A cache miss clears the whole image cache and disposes any bitmap still in it, so at
		/// most one full image stays cached. A bitmap returned earlier can be disposed by a later
		/// call for another index. A missing or undecodable file returns null and caches nothing.
		/// </summary>
		public Image GetImage(int image_index)
		{
			var info=images[image_index];

			if(imageCache.TryGet(info, out var image))
				return image;

			imageCache.Clear();

			try
			{
				using(var img=Image.FromFile(info.FilePath))
				{
					// Drawing into a new 32bpp ARGB bitmap releases the file lock once img is
					// disposed. Copying the resolution keeps DrawImageUnscaled at the source pixel
					// size.
					var result=new Bitmap(img.Width, img.Height, PixelFormat.Format32bppArgb);

					result.SetResolution(img.HorizontalResolution, img.VerticalResolution);

					using(var graphics=Graphics.FromImage(result))
					{
						graphics.DrawImageUnscaled(img, Point.Empty);
					}

					image=result;
				}
			}
			catch(ArgumentException)
			{
				// Image format unsupported by GDI+.
			}
			catch(FileNotFoundException)
			{
				// The image file was not found.
			}
			catch(OutOfMemoryException)
			{
				// Image format unsupported by GDI+.
			}

			if(image!=null)
				imageCache.Set(info, image);

			return image;
		}

		/// <summary>
		/// Vrací true, pokud již fotografie s daným názvem existuje.
		/// </summary>
		public bool ContainsTitle(string title)
		{
			for(var i=0; i<images.Count; i++)
				if(string.Equals(images[i].Title, title, StringComparison.InvariantCultureIgnoreCase))
					return true;

			return false;
		}

		/// <summary>
		/// Z daného názvu generuje název, který ještě neexistuje (přidává (1), (2) atp.).
		/// </summary>
		/// <param name="title_base">Název, k němuž se přidávají závorky (1), (2) atp.</param>
		private string GenerateUniqueTitle(string title_base)
		{
			// For example, if "Photo" and "Photo (1)" exist, the result is "Photo (2)". The suffix
			// always goes on the original base, never on an already-suffixed title.
			var title=title_base;
			var number=1;

			while(ContainsTitle(title))
			{
				title=string.Format(CultureInfo.InvariantCulture, "{0} ({1})", title_base, number);
				number++;
			}
			return title;
		}

		/// <summary>
		/// Fits the image inside size, keeping its aspect ratio, and centers it on a transparent
		/// bitmap of exactly that size. An 800x600 image in 200x200 has ratios 0.25 and 0.333, so
		/// it becomes 200x150, drawn at (0,25). Smaller images are centered without scaling. A size
		/// with a zero or negative side is rejected.
		/// </summary>
		public Image GetPreview(int image_index, Size size)
		{
			var info=images[image_index];

			if(previewCache.TryGet(info, size, out var preview))
				return preview;

			// GetImage may clear the full-image cache, but the preview is a separate bitmap.
			var image=GetImage(image_index);
			if(image!=null)
			{
				preview=new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);

				int width, height;
				if(image.Width>size.Width || image.Height>size.Height)
				{
					var w_ratio=(double)size.Width/image.Width;
					var h_ratio=(double)size.Height/image.Height;

					if(w_ratio<h_ratio)
					{
						width=size.Width;
						height=(int)Math.Round(image.Height*w_ratio);
					}
					else
					{
						width=(int)Math.Round(image.Width*h_ratio);
						height=size.Height;
					}
				}
				else
				{
					width=image.Width;
					height=image.Height;
				}

				using(var graphics=Graphics.FromImage(preview))
				{
					graphics.DrawImage(image, (size.Width-width)/2, (size.Height-height)/2, width, height);
				}
			}

			// Set keys by bitmap.Size, which equals the requested size because the preview was
			// created at that size.
			if(preview!=null)
				previewCache.Set(info, preview);

			return preview;
		}

		/// <summary>
		/// Keeps one weakly held preview per ImageInfo and size. Clear and Remove drop the
		/// references without disposing the bitmaps.
		/// </summary>
		private class PreviewCache
		{
			private readonly struct MySize: IEquatable<MySize>
			{
				private MySize(int width, int height)
				{
					if(width<=0)
						throw new ArgumentOutOfRangeException(nameof(width));
					if(height<=0)
						throw new ArgumentOutOfRangeException(nameof(height));

					Width=width;
					Height=height;
				}

				internal MySize(Size size): this(size.Width, size.Height)
				{
				}

				/// <summary>
				/// The implicit conversion lets TryGet pass a Size straight to the dictionary, and
				/// it throws for a side of zero or less.
				/// </summary>
				public static implicit operator MySize(Size size)
				{
					return new MySize(size.Width, size.Height);
				}

				public int Width { get; }
				public int Height { get; }

				public bool Equals(MySize other)
				{
					return Width==other.Width && Height==other.Height;
				}

				public override bool Equals(object obj)
				{
					if(!(obj is MySize))
						return false;
					var size=(MySize)obj;

					return Equals(size);
				}

				public override int GetHashCode()
				{
					// Square sizes hash to the side squared, so 64x64 gives 4096. Otherwise the
					// XOR is complemented when width exceeds height, so 200x100 and 100x200
					// differ: 200^100 is 172, so 200x100 gives -173 and 100x200 gives 172.
					if(Width==Height)
						return Width*Width;

					var xor=Width.GetHashCode()^Height.GetHashCode();

					if(Width>Height)
						return ~xor;
					return xor;
				}
			}

			private readonly Dictionary<ImageInfo, Dictionary<MySize, WeakReference<Bitmap>>> cache;

			internal PreviewCache()
			{
				cache=new Dictionary<ImageInfo, Dictionary<MySize, WeakReference<Bitmap>>>();
			}

			public bool TryGet(ImageInfo info, Size size, out Bitmap bitmap)
			{
				if(info==null)
					throw new ArgumentNullException("info");

				if(cache.TryGetValue(info, out var map)
					&& map.TryGetValue(size, out var weakRef))
				{
					return weakRef.TryGetTarget(out bitmap);
				}

				bitmap=null;
				return false;
			}

			public void Set(ImageInfo info, Bitmap bitmap)
			{
				if(info==null)
					throw new ArgumentNullException("info");
				if(bitmap==null)
					throw new ArgumentNullException("bitmap");

				if(!cache.TryGetValue(info, out var map))
				{
					map=new Dictionary<MySize, WeakReference<Bitmap>>();
					cache.Add(info, map);
				}

				if(map.TryGetValue(bitmap.Size, out var weakRef))
					weakRef.SetTarget(bitmap);
				else
				{
					weakRef=new WeakReference<Bitmap>(bitmap);
					map.Add(bitmap.Size, weakRef);
				}
			}

			public void Clear()
			{
				foreach(var map in cache.Values)
					map.Clear();
				cache.Clear();
			}

			public void Remove(ImageInfo info)
			{
				if(cache.TryGetValue(info, out var map))
				{
					map.Clear();
					cache.Remove(info);
				}
			}
		}
		#region Serialization

		/// <summary>
		/// Stores no image data, only names relative to ImagesDirPath. The files must already be in
		/// that directory when the state is restored.
		/// </summary>
		public override ISettingNode SerializedState
		{
			get {
				var list=new SettingArrayOfObjects();
				foreach(var info in images)
				{
					var item=list.Add();
					item.AddValue(SettingNames.Title).Write(info.Title);
					item.AddValue(SettingNames.FileName).Write(info.FileName);
					item.AddValue(SettingNames.AddToReport).Write(info.AddToReport);
				}
				return list;
			}
			set {
				// Clearing first means a null value leaves an empty list. Each restored entry
				// raises ImagesChanged, and titles are not re-checked for uniqueness.
				ClearImages();

				if(value is null)
					return;

				Ensure.IsTrue(value.IsArray, "value.IsArray");
				var list_n=(ISettingArray)value;
				Ensure.IsTrue(list_n.IsArrayOfObjects, "list_o.IsArrayOfObjects");
				var list_o=(SettingArrayOfObjects)list_n;

				foreach(var item in list_o)
				{
					var info=new ImageInfo(this, item.GetValue(SettingNames.Title).ReadString(),
						item.GetValue(SettingNames.FileName).ReadString());

					// Older entries without this key keep the default of false.
					if(item.ContainsKey(SettingNames.AddToReport))
						info.AddToReport=item.GetValue(SettingNames.AddToReport).ReadBoolean();

					info.PropertyChanged+=ImageTitleChanged;
					images.Add(info);
				}
			}
		}

		#endregion Serialization
	}
}
