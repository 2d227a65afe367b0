// A slot of the creative grid, with its favourite mark.
public class XUiC_CreativeStack : XUiC_ItemStack
{
	public bool IsFavorite;

	public bool SimpleClick;
}
