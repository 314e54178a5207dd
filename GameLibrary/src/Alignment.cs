/*
 * Names nine anchor points: four corners, four edge midpoints and the centre.
 */
namespace GameLibrary
{
	public enum Alignment
	{
		TopLeft,
        Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		BottomLeft,
		Left,
		Center
	}
}
