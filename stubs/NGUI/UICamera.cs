// Stand-in for the UI toolkit's (NGUI) UICamera: the UI's event camera, which reads the mouse buttons from the engine's input.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum MouseButton
	{
		LeftButton,
		RightButton
	}

	public bool GetMouseButton(MouseButton _button)
	{
		return Input.GetMouseButton((int)_button);
	}
}
