/// <summary>
/// A block type as stored in the world: its id.
/// </summary>
public struct BlockValue
{
	public int type;

	public BlockValue(int _type)
	{
		type = _type;
	}
}
