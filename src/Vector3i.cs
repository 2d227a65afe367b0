// Integer 3D vector: block positions and sizes.
public struct Vector3i
{
	public int x;
	public int y;
	public int z;

	public Vector3i(int _x, int _y, int _z)
	{
		x = _x;
		y = _y;
		z = _z;
	}

	// Truncates toward zero, as a block position of a world position.
	public Vector3i(float _x, float _y, float _z)
	{
		x = (int)_x;
		y = (int)_y;
		z = (int)_z;
	}
}
