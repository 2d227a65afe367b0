// The value of one item: its type (a block id below Block.ItemsStartHere, else an item) and meta.
public class ItemValue
{
	public static ItemValue None = new ItemValue(0, false);

	public int type;

	public int Meta;

	public ItemValue(int _type, bool _bCreateDefaultParts = false)
	{
		this.type = _type;
	}

	public ItemClass ItemClass
	{
		get
		{
			return ItemClass.GetForId(this.type);
		}
	}

	// The number the player knows it by: the block id, or the item's number counted from the first item.
	public int GetItemOrBlockId()
	{
		return this.type < Block.ItemsStartHere ? this.type : this.type - Block.ItemsStartHere;
	}

	public ItemValue Clone()
	{
		ItemValue clone = new ItemValue(this.type, false);
		clone.Meta = this.Meta;
		return clone;
	}
}
