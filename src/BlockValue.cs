/// <summary>
/// A block type as stored in the world; nothing here reads its id, so none is kept.
/// </summary>
public struct BlockValue
{
	public BlockValue(int _type)
	{
	}
}
