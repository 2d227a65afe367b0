// A window the window manager opens and closes by its id.
public class GUIWindow
{
	public string Id;

	public bool isShowing;

	public GUIWindow(string _id)
	{
		this.Id = _id;
	}

	public virtual void OnOpen()
	{
	}

	public virtual void OnClose()
	{
	}
}
