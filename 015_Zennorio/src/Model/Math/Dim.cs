/*
 * Names the three coordinate axes X, Y and Z.
 */
namespace Zennorio.Model.Math
{
	public enum Dim
	{
		X,
		Y,
		Z
	}

}
