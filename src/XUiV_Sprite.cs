public class XUiV_Sprite : XUiView
{
	public string SpriteName = "";

	public XUiV_Sprite(string _id) : base(_id)
	{
	}
}
