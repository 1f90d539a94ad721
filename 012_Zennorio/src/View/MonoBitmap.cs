using System;
using Zennorio.ArborSonic3D.Utils;
using Tao.OpenGl;

namespace Zennorio.View
{
	/// <summary>
	/// Represents a two-color picture.
	/// </summary>
	class MonoBitmap : IPicture
	{
		private int width;
		private int height;
		private byte[] buff;
		/// <summary>
		/// Constructs an object which wraps a 2-color picture defined by the parameters.
		/// </summary>
		/// <param name="bit_width">The width of the picture, in pixels.</param>
		/// <param name="bit_height">The height of the picture, in pixels.</param>
		/// <param name="clear">Indicates whether the the picture has to be filled with
		/// false pixels or not.</param>
		public MonoBitmap(int bit_width, int bit_height, bool clear)
		{
			if (bit_width <= 0 || bit_height <= 0)
				throw new ArgumentOutOfRangeException("Dimensions must be positive.");
			// Each row is stored in whole bytes with 8 pixels per byte, so a width of 10 gives 2
			// bytes and Width reports 16.
			this.width = (bit_width % 8 == 0) ? bit_width / 8 : bit_width / 8 + 1;
			this.height = bit_height;
			buff = new byte[this.width * this.height];
			if (clear)
			{
				// A newly created array is already zero, so clear has no extra effect; if clear is
				// false the buffer is still zero.
				for (int i = 0; i != this.width * this.height; ++i)
					buff[i] = 0x00;
			}
		}
		/// <summary>
		/// Gets the width of the picture, in bytes.
		/// </summary>
		public int ByteWidth
		{
			get { return width; }
		}
		/// <summary>
		/// Gets the height of the picture, in bytes.
		/// </summary>
		public int ByteHeight
		{
			// Every row is one byte tall, so this matches Height.
			get { return height; }
		}
		/// <summary>
		/// Gets the width of the picture, in pixels.
		/// </summary>
		public int Width
		{
			get { return width * 8; }
		}
		/// <summary>
		/// Gets the height of the picture, in pixels.
		/// </summary>
		public int Height
		{
			get { return height; }
		}
		/// <summary>
		/// Gets the raw contents of the picture.
		/// </summary>
		public byte[] Buffer
		{
			get { return buff; }
		}
		/// <summary>
		/// Gets a byte a the specified location.
		/// </summary>
		/// <param name="x">The x offset.</param>
		/// <param name="y">The y offset.</param>
		/// <returns>The byte specified by the parameter.</returns>
		public byte GetByte(int x, int y)
		{
			// x here is a byte column, not a pixel.
			return buff[y * width + x];
		}
		/// <summary>
		/// Sets a picture byte at the specified location.
		/// </summary>
		/// <param name="x">The x offset.</param>
		/// <param name="y">The y offset.</param>
		/// <param name="value">The value of the byte to be set.</param>
		public void SetByte(int x, int y, byte value)
		{
			buff[y * width + x] = value;
		}
		/// <summary>
		/// Gets or sets a boolean value at the specified location.
		/// </summary>
		/// <param name="x">The x offset.</param>
		/// <param name="y">The y offset.</param>
		/// <returns></returns>
		public bool this[int x, int y]
		{
			get
			{
				// The most significant bit is the leftmost pixel; for example, x = 10 is byte 1,
				// mask 0x20.
				return ((buff[y * width + x / 8] & (0x80 >> (x % 8))) != 0 ? true : false);
			}
			set
			{
				if (value)
					buff[y * width + x / 8] |= (byte)(0x80 >> (x % 8));
				else
					buff[y * width + x / 8] &= (byte)~(0x80 >> (x % 8));
			}
		}
		/// <summary>
		/// Renders the 2-color picture using <see cref="Tao.OpenGl.Gl"/>.glBitmap method
		/// with the given parameters.
		/// </summary>
		/// <param name="orig_x">The x offset of the origin.</param>
		/// <param name="orig_y">The y offset of the origin.</param>
		/// <param name="move_x">The relative movement after the rendering.</param>
		/// <param name="move_y">The relative movement after the rendering.</param>
		public void Draw(float orig_x, float orig_y, float move_x, float move_y)
		{
			// Rows are packed with no padding; the default alignment of 4 would misread rows whose
			// byte width is not a multiple of 4.
			Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);
			// Set bits are drawn in the current raster color; clear bits leave the framebuffer
			// untouched.
			Gl.glBitmap(Width, Height, orig_x, orig_y, move_x, move_y, buff);
		}
	}
}
