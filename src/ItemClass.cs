// The class of an item type; ItemClass.list is indexed by item type, blocks first, then the items
// from Block.ItemsStartHere on.
public class ItemClass
{
	public static ItemClass[] list = new ItemClass[0];

	public string Name;

	public EnumCreativeMode CreativeMode = EnumCreativeMode.Player;

	public string[] Groups = new string[0];

	public int SortOrder;

	public DataItem<int> Stacknumber = new DataItem<int>(1);

	public static ItemClass GetForId(int _id)
	{
		if (_id < 0 || _id >= ItemClass.list.Length)
		{
			return null;
		}
		return ItemClass.list[_id];
	}

	public string GetLocalizedItemName()
	{
		return Localization.Get(this.Name);
	}

	// A new stack of this class starts with no meta value.
	public virtual int GetInitialMetadata(ItemValue _itemValue)
	{
		return 0;
	}
}
