/*
 * Wraps a GDI+ Bitmap whose pixel rows live in a pinned managed byte array, so pixels can be read
 * or written through Bytes while Image draws them. Rows are padded to four-byte strides. A source
 * Bitmap is copied in by raw rows if indexed, otherwise by drawing. Disposing releases the Bitmap
 * before the buffer it points into.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Zennorio.ArborSonic3D.Utils;
namespace Zennorio.Gui
{
	public class PinnedBitmap :
		DisposableObject
	{
		PinnedByteArray pinnedBytes;
		Bitmap  bmp;
		int iStride;

		public PinnedBitmap(int iWidth, int iHeight, PixelFormat Format)
		{
			// Bits per row are rounded up to whole bytes, then padded to a multiple of four; for
			// example width 5 at 24 bpp gives 120 bits, 15 bytes, then 16.
			iStride = (iWidth * System.Drawing.Image.GetPixelFormatSize(Format) + 7) / 8;
			int iOffset = iStride % 4;
			if (iOffset != 0)
				iStride += 4 - iOffset;

			pinnedBytes = new PinnedByteArray(iStride * iHeight);
			bmp = new Bitmap(iWidth, iHeight, iStride, Format, pinnedBytes.PinnedDataPtr);
		}
		
		public PinnedBitmap(Bitmap srcBmp) : this(srcBmp.Width, srcBmp.Height, srcBmp.PixelFormat)
		{
			// No Graphics can be made on an indexed bitmap, so its palette and rows are copied as
			// they are.
			if ((srcBmp.PixelFormat & PixelFormat.Indexed) != 0)
			{
				bmp.Palette = srcBmp.Palette;
				BitmapData data = srcBmp.LockBits(new Rectangle(0, 0, srcBmp.Width, srcBmp.Height), ImageLockMode.ReadOnly, srcBmp.PixelFormat);
				for (int y = 0; y < srcBmp.Height; y++)
					Marshal.Copy(data.Scan0 + y * data.Stride, pinnedBytes.Bytes, y * iStride, iStride);
				srcBmp.UnlockBits(data);
				return;
			}

			Graphics gr = Graphics.FromImage(bmp);
			gr.DrawImageUnscaledAndClipped(srcBmp, new Rectangle(0, 0, srcBmp.Width, srcBmp.Height));
			gr.Dispose();
		}

		protected override void Dispose(bool bIsDisposing)
		{
			if (!IsDisposed)
			{
				RaiseDisposing(bIsDisposing);
				
				if (bIsDisposing)
				{
					if (bmp != null)
					{
						// The Bitmap goes first because it still points into the pinned buffer.
						bmp.Dispose();
						bmp = null;
					}
						
					if (pinnedBytes != null)
					{
						pinnedBytes.Dispose();
						pinnedBytes = null;
					}
				}
			}

			base.Dispose(bIsDisposing);
		}

		public  Bitmap   Image
		{
			get {	return bmp;        }
		}

		public  byte []  Bytes
		{
			get {	return pinnedBytes.Bytes;	}
		}

		public  int      Stride
		{
			get {	return iStride;    }
		}

		public static void Copy(PinnedBitmap srcBmp, PinnedBitmap dstBmp)
		{
			// Only byte counts are compared, so the whole buffers, padding included, are copied.
			if (srcBmp.pinnedBytes.Bytes.Length != dstBmp.pinnedBytes.Bytes.Length)
				throw new ArgumentException("For copying, both parameters need to be of the same size and pixel format.");

			srcBmp.pinnedBytes.Bytes.CopyTo(dstBmp.pinnedBytes.Bytes, 0);
		}
	}
}
