// A block type; Block.list is indexed by block id, below ItemsStartHere.
public class Block
{
	public static int ItemsStartHere = 128;

	public static Block[] list = new Block[Block.ItemsStartHere];

	public string Name;

	public EnumCreativeMode CreativeMode = EnumCreativeMode.Player;

	public string[] FilterTags;

	public int SortOrder;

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
