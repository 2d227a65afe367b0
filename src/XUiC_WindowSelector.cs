// The tab bar: marks the tab button named after the selected window.
public class XUiC_WindowSelector : XUiController
{
	public string Selected = "";

	public void SetSelected(string _name)
	{
		this.Selected = _name;
		for (int i = 0; i < this.children.Count; i++)
		{
			XUiV_Button button = this.children[i].ViewComponent as XUiV_Button;
			if (button != null)
			{
				button.Selected = button.id == _name;
			}
		}
	}
}
