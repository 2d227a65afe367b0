// Stand-in for the UI toolkit's (NGUI) UILabel: a widget holding its text.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";
}
