/// <summary>
/// The four grid directions (Point2D.ToDirection); Up is +y.
/// </summary>
public enum Direction
{
	Up,
	Down,
	Left,
	Right
}
