using UnityEngine;

// Hands the UI toolkit's click on this control to its delegate.
public class NGuiButtonOnClickHandler : MonoBehaviour
{
	public INGuiButtonOnClick OnClickDelegate;

	// The UI toolkit sends OnClick to the clicked control's object.
	public void OnClick()
	{
		if (this.OnClickDelegate != null)
		{
			this.OnClickDelegate.NGuiButtonOnClick(base.transform);
		}
	}
}
