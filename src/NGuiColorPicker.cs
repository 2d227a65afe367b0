using UnityEngine;

// A row of colour swatches; picking one sets Value and hands the click to the delegate.
public class NGuiColorPicker : MonoBehaviour
{
	public Color[] Colors;

	public Color Value;

	public INGuiButtonOnClick OnClickDelegate;

	// A click on the swatch of Colors[_index].
	public void OnSwatchClick(int _index)
	{
		this.Value = this.Colors[_index];
		if (this.OnClickDelegate != null)
		{
			this.OnClickDelegate.NGuiButtonOnClick(base.transform);
		}
	}
}
