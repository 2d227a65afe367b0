using System;

// The game's message box: a title, a text and one or two buttons; a button closes the box and
// calls its callback.
public class XUiC_MessageBoxWindowGroup : XUiController
{
	public static string ID = "messagebox";

	public enum MessageBoxTypes
	{
		OK,
		OkCancel
	}

	public override void Init()
	{
		base.Init();
		this.title = (XUiV_Label)this.GetChildById("title").ViewComponent;
		this.text = (XUiV_Label)this.GetChildById("text").ViewComponent;
		this.btnLeft = this.GetChildById("btnLeft");
		this.btnRight = this.GetChildById("btnRight");
		this.btnLeft.OnPress += this.BtnLeft_OnPress;
		this.btnRight.OnPress += this.BtnRight_OnPress;
	}

	public void ShowMessage(string _title, string _text, MessageBoxTypes _messageBoxType, Action _onLeftButton, Action _onRightButton, bool _bModal)
	{
		this.title.Text = _title;
		this.text.Text = _text;
		this.btnRight.ViewComponent.IsVisible = _messageBoxType == MessageBoxTypes.OkCancel;
		this.onLeftButton = _onLeftButton;
		this.onRightButton = _onRightButton;
		this.xui.playerUI.windowManager.Open(XUiC_MessageBoxWindowGroup.ID, _bModal);
	}

	private void BtnLeft_OnPress(XUiController _sender, OnPressEventArgs _e)
	{
		this.xui.playerUI.windowManager.Close(XUiC_MessageBoxWindowGroup.ID);
		if (this.onLeftButton != null)
		{
			this.onLeftButton();
		}
	}

	private void BtnRight_OnPress(XUiController _sender, OnPressEventArgs _e)
	{
		this.xui.playerUI.windowManager.Close(XUiC_MessageBoxWindowGroup.ID);
		if (this.onRightButton != null)
		{
			this.onRightButton();
		}
	}

	private XUiV_Label title;

	private XUiV_Label text;

	private XUiController btnLeft;

	private XUiController btnRight;

	private Action onLeftButton;

	private Action onRightButton;
}
