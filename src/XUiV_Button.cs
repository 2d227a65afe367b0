public class XUiV_Button : XUiView
{
	public string DefaultSpriteName = "";

	public bool Selected;

	public XUiV_Button(string _id) : base(_id)
	{
	}
}
