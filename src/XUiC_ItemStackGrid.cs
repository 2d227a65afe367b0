// A grid of item stack slots.
public class XUiC_ItemStackGrid : XUiController
{
	protected XUiController[] itemControllers;

	protected ItemStack[] items;

	public override void Init()
	{
		base.Init();
		this.itemControllers = base.GetChildrenByType<XUiC_ItemStack>(null);
	}

	public virtual ItemStack[] GetSlots()
	{
		ItemStack[] slots = new ItemStack[this.itemControllers.Length];
		for (int i = 0; i < slots.Length; i++)
		{
			slots[i] = ((XUiC_ItemStack)this.itemControllers[i]).ItemStack;
		}
		return slots;
	}

	// Writes the slots back to the inventory the grid shows; a plain grid has none.
	protected virtual void UpdateBackend(ItemStack[] stackList)
	{
	}

	protected virtual void SetStacks(ItemStack[] stackList)
	{
		for (int i = 0; i < this.itemControllers.Length && i < stackList.Length; i++)
		{
			((XUiC_ItemStack)this.itemControllers[i]).ItemStack = stackList[i];
		}
	}
}
