// A text field: a change of its text is handed to OnChangeHandler.
public class XUiC_TextInput : XUiController
{
	public event XUiEvent_InputOnChangedEventHandler OnChangeHandler;

	public bool IsSelected;

	// Text set by code is reported with _changeFromCode set.
	public string Text
	{
		get
		{
			return this.text;
		}
		set
		{
			if (value == this.text)
			{
				return;
			}
			this.text = value;
			if (this.OnChangeHandler != null)
			{
				this.OnChangeHandler(this, this.text, true);
			}
		}
	}

	public void SetSelected(bool _selected)
	{
		this.IsSelected = _selected;
	}

	// Nothing is laid out here: the field keeps its text whether or not the screen is split.
	public void HandleSplitScreenChanged(bool _isSplitScreen)
	{
	}

	private string text = "";
}
