// An entity's inventory.
public class Inventory
{
	// Nothing is held here, so there is no item model to move to the new body.
	public void ForceHoldingItemUpdate()
	{
	}
}
