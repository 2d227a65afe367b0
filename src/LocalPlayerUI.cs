using UnityEngine;

// The local player's UI: its window manager, its XUi and the player and input it serves.
public class LocalPlayerUI : MonoBehaviour
{
	public static LocalPlayerUI primaryUI;

	public GUIWindowManager windowManager;

	public XUi xui;

	public EntityPlayerLocal entityPlayer;

	public PlayerActionsLocal playerInput;

	public UICamera uiCamera;

	public static LocalPlayerUI GetUIForPrimaryPlayer()
	{
		return LocalPlayerUI.primaryUI;
	}

	private void Awake()
	{
		// The first UI to wake becomes the primary one; later ones never replace it.
		if (LocalPlayerUI.primaryUI == null)
		{
			LocalPlayerUI.primaryUI = this;
		}
		this.windowManager = base.gameObject.AddComponent<GUIWindowManager>();
		this.xui = base.gameObject.AddComponent<XUi>();
		this.xui.playerUI = this;
		this.uiCamera = base.gameObject.AddComponent<UICamera>();
		this.playerInput = new PlayerActionsLocal();
	}

	private void OnDestroy()
	{
		// Destroying another UI leaves the primary reference alone.
		if (LocalPlayerUI.primaryUI == this)
		{
			LocalPlayerUI.primaryUI = null;
		}
	}
}
