using UnityEngine;

// The local player's UI: its window manager, its XUi and the player and input it serves.
public class LocalPlayerUI : MonoBehaviour
{
	public static LocalPlayerUI primaryUI;

	public GUIWindowManager windowManager;
}
