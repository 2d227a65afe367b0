// Stand-in for the UI toolkit's (NGUI) UISprite: a widget holding its tint.
using UnityEngine;

public class UISprite : MonoBehaviour
{
	public Color color = Color.white;
}
