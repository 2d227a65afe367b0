/// <summary>
/// Block types by id and name.
/// </summary>
public class Block
{
	public static BlockValue GetBlockValue(int _type)
	{
		return new BlockValue(_type);
	}

	/// <summary>
	/// A name that is a number is that id; without a table of block names any other name is air.
	/// </summary>
	public static BlockValue GetBlockValue(string _blockName, bool _caseInsensitive)
	{
		int type;
		return int.TryParse(_blockName, out type) ? new BlockValue(type) : new BlockValue(0);
	}
}
