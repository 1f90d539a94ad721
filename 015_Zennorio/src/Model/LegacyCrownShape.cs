/*
 * Crown outline kinds: unknown, ellipse, triangle, rectangle or drawn around.
 */
namespace Zennorio.Model
{
	public enum LegacyCrownShape
	{
		Unknown,
		Ellipse,
		Triangle,
		Rectangle,
		DrawnAround
	}
}
