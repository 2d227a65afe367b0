using UnityEngine;

// Integer 2D vector with value equality; its hash is computed from x and y only, so it is the same
// on every run.
public struct Vector2i
{
	public int x;
	public int y;

	public Vector2i(int _x, int _y)
	{
		x = _x;
		y = _y;
	}

	public static Vector2i operator +(Vector2i _a, Vector2i _b)
	{
		return new Vector2i(_a.x + _b.x, _a.y + _b.y);
	}

	public static Vector2i operator -(Vector2i _a, Vector2i _b)
	{
		return new Vector2i(_a.x - _b.x, _a.y - _b.y);
	}

	public static Vector2i operator *(Vector2i _a, int _i)
	{
		return new Vector2i(_a.x * _i, _a.y * _i);
	}

	public static bool operator ==(Vector2i _a, Vector2i _b)
	{
		return _a.x == _b.x && _a.y == _b.y;
	}

	public static bool operator !=(Vector2i _a, Vector2i _b)
	{
		return !(_a == _b);
	}

	public override bool Equals(object _obj)
	{
		return _obj is Vector2i && this == (Vector2i)_obj;
	}

	public override int GetHashCode()
	{
		return x * 8976890 + y * 981131;
	}

	public override string ToString()
	{
		return "(" + x + ", " + y + ")";
	}

	public static readonly Vector2i zero = new Vector2i(0, 0);

	public Vector2i(UnityEngine.Vector2 _v)
	{
		x = (int)_v.x;
		y = (int)_v.y;
	}

	public static Vector2i operator /(Vector2i _a, int _i)
	{
		return new Vector2i(_a.x / _i, _a.y / _i);
	}
}
