using System;
using UnityEngine;

// Steps through a list of slot names (hair, beards) with its previous and next buttons; a step hands the
// click to the control's NGuiButtonOnClickHandler.
public class NGuiExtrasSelector : MonoBehaviour
{
	public string[] SelectionSlots;

	public int SelectedIndex;

	public string Value;

	// _step is -1 for the previous button and 1 for the next one; the list wraps around.
	public void OnStep(int _step)
	{
		this.SelectedIndex = NGUIMath.RepeatIndex(this.SelectedIndex + _step, this.SelectionSlots.Length);
		this.Value = this.SelectionSlots[this.SelectedIndex];
		base.GetComponent<NGuiButtonOnClickHandler>().OnClick();
	}

	// Shows _value without handing on a click; a name not in the list keeps the index.
	public void SetValueNoUpdate(string _value)
	{
		this.Value = _value;
		int index = Array.IndexOf(this.SelectionSlots, _value);
		if (index >= 0)
		{
			this.SelectedIndex = index;
		}
	}
}
