/*
 * Point drawing settings: a color and a size that starts at 1.
 */
namespace Zennorio.View {

	public class PointStyle {

		public PointStyle() {
			Size = 1f;
		}

		public Color Color { get; set; }
		public float Size { get; set; }

	}

}
