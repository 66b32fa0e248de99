using System;
using UnityEngine;

/// <summary>
/// A grid position or a one-tile step. x grows to the right and y grows upwards, as the tiles are laid
/// out (TileConfigContainer.SetupTile), so Up is (0, 1).
/// </summary>
[Serializable]
public struct Point2D
{
	public int x;
	public int y;

	public Point2D(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	public static Point2D zero { get { return new Point2D(0, 0); } }

	public Point2D Opposite()
	{
		return new Point2D(-x, -y);
	}

	/// <summary>
	/// The direction of a step along one axis; the larger component wins for a diagonal one.
	/// </summary>
	public Direction ToDirection()
	{
		if (Mathf.Abs(x) >= Mathf.Abs(y))
			return x >= 0 ? Direction.Right : Direction.Left;
		return y > 0 ? Direction.Up : Direction.Down;
	}

	/// <summary>
	/// The one-tile step from 'from' towards 'to' along the axis of the larger difference (ties go to x).
	/// enumType names the set of directions to quantise to; the game uses only Direction's four.
	/// </summary>
	public static Point2D QuantifyVector(Vector2 from, Vector2 to, Type enumType)
	{
		Vector2 delta = to - from;
		if (Mathf.Abs(delta.x) >= Mathf.Abs(delta.y))
			return new Point2D(Math.Sign(delta.x), 0);
		return new Point2D(0, Math.Sign(delta.y));
	}

	/// <summary>
	/// The clockwise angle in degrees from +y to v (right is 90, down 180, left -90). Callers rotate the
	/// upward-pointing connection sprites by its negative around z.
	/// </summary>
	public static float GetVectorAngle(Vector2 v)
	{
		return Mathf.Atan2(v.x, v.y) * Mathf.Rad2Deg;
	}

	public static Point2D operator -(Point2D a, Point2D b)
	{
		return new Point2D(a.x - b.x, a.y - b.y);
	}

	public static bool operator ==(Point2D a, Point2D b)
	{
		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=(Point2D a, Point2D b)
	{
		return !(a == b);
	}

	public override bool Equals(object obj)
	{
		return obj is Point2D && this == (Point2D)obj;
	}

	public override int GetHashCode()
	{
		return x * 397 ^ y;
	}

	public override string ToString()
	{
		return "(" + x + ", " + y + ")";
	}
}
