using System.Drawing;
namespace Zennorio.View
{
	/// <summary>
	/// Wraps display properties of a <see cref="Zennorio.View.Text"/>.
	/// </summary>
	public class FontSpecification
	{
		/// <summary>
		/// Initializes a wrapper for font display settings, using a <see cref="FontStyle"/>.
		/// </summary>
		/// <param name="char_set">
		/// The wrapper for the characters the font will be able to display.
		/// </param>
		/// <param name="font_family">The name of the font family.</param>
		/// <param name="height">The Em height.</param>
		/// <param name="style">The style of the font.</param>
		public FontSpecification(CharacterSet char_set, string font_family, int height, FontStyle style)
		{
			// The set is frozen here, so a caller's CharacterSet is no longer changeable after it
			// is passed in.
			CharacterSet = char_set;
			CharacterSet.Freez();
			FontFamily = font_family;
			Height = height;
			Style = style;
		}
		/// <summary>
		/// Initializes a wrapper for font display settings, using the regular <see cref="FontStyle"/>.
		/// </summary>
		/// <param name="char_set">
		/// The wrapper for the characters the font will be able to display.
		/// </param>
		/// <param name="font_name">The name of the font family.</param>
		/// <param name="height">The Em height.</param>
		public FontSpecification(CharacterSet char_set, string font_name, int height)
			: this(char_set, font_name, height, FontStyle.Regular)
		{
		}
		/// <summary>
		/// Gets the family name of the <see cref="System.Drawing.FontFamily"/> of the font.
		/// </summary>
		public string FontFamily { get; private set; }
		/// <summary>
		/// Gets the Em height of the font.
		/// </summary>
		public int Height { get; private set; }
		/// <summary>
		/// Gets the <see cref="FontStyle"/> of the font.
		/// </summary>
		public FontStyle Style { get; private set; }
		/// <summary>
		/// Gets the name/description of the style of the font.
		/// </summary>
		public string StyleName
		{
			get
			{
				// Each matched style adds a leading space, which Remove(0, 1) strips at the end.
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				if ((Style & FontStyle.Bold) != 0)
				{
					sb.Append(" Bold");
				}
				if ((Style & FontStyle.Italic) != 0)
				{
					sb.Append(" Italic");
				}
				// Regular is the zero value, so it is tested by equality rather than as a flag.
				if (Style == FontStyle.Regular)
				{
					sb.Append(" Regular");
				}
				// If Style only holds flags other than Bold or Italic (for example Underline
				// alone), nothing is appended, and the builder is left empty.
				if (sb.Length > 0)
				{
					sb.Remove(0, 1);
				}
				return sb.ToString();
			}
		}
		/// <summary>
		/// Gets the wrapper for the character set of the font.
		/// </summary>
		public CharacterSet CharacterSet { get; private set; }
	}
}
