// Stand-in for the UI toolkit's (NGUI) UICheckbox: a toggle widget.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
}
