/*
 * Four directions with implicit values, Left 0 through Bottom 3.
 */
namespace CoreUtil.MapGen
{
	public enum Direction 
	{
		Left,
		Right,
		Top,
		Bottom
	}
}
