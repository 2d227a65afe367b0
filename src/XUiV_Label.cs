public class XUiV_Label : XUiView
{
	public string Text = "";

	public XUiV_Label(string _id) : base(_id)
	{
	}
}
