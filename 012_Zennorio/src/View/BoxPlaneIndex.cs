using System;

namespace Zennorio.View
{
	/// <summary>
	/// Maps each box plane to a fixed array index from 0 to 5.
	/// </summary>
	internal struct BoxPlaneIndex
	{
		public struct LineStyle
		{
			public LineStyle(float width, Color color ) : this()
			{
				this.Width = width;
				this.Color = color;
			}

			#region Properties
			public float Width {get;set;}
			public Color Color {get;set;}
			#endregion

			/// <summary>
			/// Applies all the attributes of PLaneLineStyle to the OpenGl state.
			/// </summary>
			public void Apply()
			{
				Tao.OpenGl.Gl.glLineWidth(this.Width);
				// Width is set before colour. Both stay in the OpenGL state after the call, so
				// they affect everything drawn afterwards.
				this.Color.Use();
			}
		}

		public struct PointStyle
		{
			public PointStyle(float size, Color color) : this()
			{
				this.Size = size;
				this.Color = color;
			}

			#region Properties
			public float Size {get;set;}
			public Color Color {get;set;}
			#endregion

			/// <summary>
			/// Applies all the attributes of BoxPlanePointStyle to the OpenGl state.
			/// </summary>
			public void Apply()
			{
				// The point size also stays in effect for later drawing until it is changed.
				Tao.OpenGl.Gl.glPointSize(this.Size);
				this.Color.Use() ;
			}
		}

		
		#region Constants
		public const int Bottom = 0;
		public const int Top = 1;
		public const int Front = 2;
		public const int Back = 3;
		public const int Left = 4;
		public const int Right = 5;
		#endregion

		#region Methods
		/// <summary>
		/// Returns index corresponding with BoxPlanes enum value.
		/// </summary>
		/// <param name="plane"></param>
		/// <returns></returns>
		public static int ToIndex(BoxPlanes plane)
		{
			switch(plane)
			{
				case BoxPlanes.Bottom: return Bottom;
				case BoxPlanes.Top: return Top;
				case BoxPlanes.Front: return Front;
				case BoxPlanes.Back: return Back;
				case BoxPlanes.Left: return Left;
				case BoxPlanes.Right: return Right;
				// A combined flag value, or no plane at all, matches no case and throws.
				default: throw new ArgumentException("Plane argument must specify exactly one plane.");
			}
		}

		/// <summary>
		/// Returns BoxPlane value corresponding with index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public static BoxPlanes ToPlane(int index)
		{
			// Assumes each flag's bit number equals its index, for example index 2 gives 1 << 2 =
			// 4. This is the inverse of ToIndex only if the enum follows that pattern.
			return (BoxPlanes)(1 << index);
		}
		#endregion
	}
}
