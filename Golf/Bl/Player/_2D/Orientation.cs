/*
 * Enum with the two orientations, horizontal and vertical.
 */
namespace Golf.Bl.Player._2D
{
	public enum Orientation
	{
		Horizontal, 
		Vertical
	}
}
