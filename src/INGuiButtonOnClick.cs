using UnityEngine;

// Receives the clicks of the UI toolkit's buttons and pickers, with the clicked control's transform.
public interface INGuiButtonOnClick
{
	void NGuiButtonOnClick(Transform _t);
}
