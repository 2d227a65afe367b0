// The view part of a controller: the element its XML definition names, with its id.
public class XUiView
{
	public string id;

	public bool IsVisible = true;

	public XUiView(string _id)
	{
		this.id = _id;
	}
}
