// One button of a category list; an entry without a category name is blank.
public class XUiC_CategoryEntry : XUiController
{
	public string CategoryName = "";

	public string CategoryDisplayName = "";

	public string SpriteName = "";
}
