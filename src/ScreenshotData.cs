using UnityEngine;

// Token: 0x02000BC9 RID: 3017
public class ScreenshotData : MonoBehaviour
{
	// Token: 0x06005DE6 RID: 24038 RVA: 0x0026FA5C File Offset: 0x0026DC5C
	public void Start()
	{
	}

	// Token: 0x06005DE7 RID: 24039 RVA: 0x0026FA60 File Offset: 0x0026DC60
	public void Update()
	{
	}

	// Token: 0x06005DE8 RID: 24040 RVA: 0x0026FAE8 File Offset: 0x0026DCE8
	public void OnGUI()
	{
		// Every link is checked for null before use; the overlay shows only with the HUD on and
		// the background hidden.
		if (GameManager.Instance != null && GameManager.Instance.World != null && GameManager.Instance.World.GetPrimaryPlayer() != null && LocalPlayerUI.GetUIForPrimaryPlayer() != null && LocalPlayerUI.GetUIForPrimaryPlayer().windowManager.IsHUDEnabled() && !GameManager.Instance.ShowBackground())
		{
			// Fixed 200x20 box near the top-left corner, in GUI pixels.
			GUI.Label(new Rect(10f, 10f, 200f, 20f), GameManager.Instance.backgroundColor.ToCultureInvariantString());
		}
	}
}
