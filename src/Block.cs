// A block type; Block.list is indexed by block id, below ItemsStartHere.
public class Block
{
	public static int ItemsStartHere = 128;

	public static Block[] list = new Block[Block.ItemsStartHere];

	public string Name;

	public EnumCreativeMode CreativeMode = EnumCreativeMode.Player;

	public string[] FilterTags;

	public int SortOrder;
}
