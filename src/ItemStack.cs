// A count of one item value.
public class ItemStack
{
	/// <summary>
	/// One shared instance; changing its fields changes it for every user.
	/// </summary>
	public static ItemStack Empty = new ItemStack(ItemValue.None, 0);

	public ItemValue itemValue;

	public int count;

	public ItemStack(ItemValue _itemValue, int _count)
	{
		this.itemValue = _itemValue;
		this.count = _count;
	}

	public ItemStack Clone()
	{
		return new ItemStack(this.itemValue.Clone(), this.count);
	}
}
