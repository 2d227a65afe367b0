// A window group of the XUi: the window manager's window whose Controller is the root of the tree
// built from its XML definition.
public class XUiWindowGroup : GUIWindow
{
	public XUiController Controller;

	public XUiWindowGroup(string _id, XUi _xui) : base(_id)
	{
	}

	public override void OnOpen()
	{
		this.Controller.OnOpen();
	}

	public override void OnClose()
	{
		this.Controller.OnClose();
	}
}
