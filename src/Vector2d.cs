using UnityEngine;

// Double-precision 2D vector.
public struct Vector2d
{
	public double x;
	public double y;

	public Vector2d(double _x, double _y)
	{
		x = _x;
		y = _y;
	}

	public Vector2d(Vector2 _v)
	{
		x = _v.x;
		y = _v.y;
	}
}
