// The player's inventory as the UI sees it; the creative menu only checks that it is there.
public class XUiM_PlayerInventory
{
}
