// A container's loot window; the creative group only holds it.
public class XUiC_LootWindow : XUiController
{
}
