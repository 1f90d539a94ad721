/*
 * Layout schemes for outer ext positions: irregular, ellipse, circle or rectangle.
 */
namespace Zennorio.Model
{
	public enum OuterExtPositionScheme
	{
		Irregular,
		Ellipse,
		Circle,
		Rectangle
	}
}
