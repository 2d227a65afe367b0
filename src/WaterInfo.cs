/// <summary>
/// A water source of a generated world: its position and the area it fills.
/// </summary>
public class WaterInfo
{
	public Vector3i pos;

	public int minX;

	public int maxX;

	public int minZ;

	public int maxZ;
}
