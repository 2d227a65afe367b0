// One slot of an item grid, showing a stack.
public class XUiC_ItemStack : XUiController
{
	public ItemStack ItemStack
	{
		get
		{
			return this.itemStack;
		}
		set
		{
			this.itemStack = value;
			this.IsDirty = true;
		}
	}

	public XUiC_ItemInfoWindow InfoWindow;

	public XUiC_ItemStack.StackLocationTypes StackLocation;

	public bool Selected;

	private ItemStack itemStack = ItemStack.Empty.Clone();

	public enum StackLocationTypes
	{
		Creative
	}
}
