// The tooltip shown next to the pointer.
public class XUiC_ToolTip : XUiController
{
	public string ToolTip = "";
}
