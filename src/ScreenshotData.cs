/*
 * Each GUI pass, shows the game's background color as text in the screen's top-left corner.
 */
using UnityEngine;

public class ScreenshotData : MonoBehaviour
{
	public void Start()
	{
	}

	public void Update()
	{
	}

	public void OnGUI()
	{
		// The checks short-circuit left to right, so later calls only run once the earlier objects
		// exist.
		if (GameManager.Instance != null && GameManager.Instance.World != null && GameManager.Instance.World.GetPrimaryPlayer() != null && LocalPlayerUI.GetUIForPrimaryPlayer() != null && LocalPlayerUI.GetUIForPrimaryPlayer().windowManager.IsHUDEnabled() && !GameManager.Instance.ShowBackground())
		{
			GUI.Label(new Rect(10f, 10f, 200f, 20f), GameManager.Instance.backgroundColor.ToCultureInvariantString());
		}
	}
}
