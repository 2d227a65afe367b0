/// <summary>
/// Window group for the creative menu that returns true from OpenBackpackOnOpen. On opening, it
/// opens the "windowpaging" group if that group is not already open and selects "creative" in its
/// window selector. On closing, it closes that paging window again if it is still open.
/// </summary>
public class XUiC_CreativeWindowGroup : XUiController
{
    public override void Init()
    {
        base.Init();
    }

    public override bool OpenBackpackOnOpen()
    {
        return true;
    }

    public override void OnOpen()
    {
        base.OnOpen();
        if (!this.xui.playerUI.windowManager.IsWindowOpen("windowpaging"))
        {
            this.xui.playerUI.windowManager.Open("windowpaging", false, false, true);
        }
        this.xui.FindWindowGroupByName("windowpaging").GetChildByType<XUiC_WindowSelector>().SetSelected("creative");
    }

    public override void OnClose()
    {
        base.OnClose();
        if (this.xui.playerUI.windowManager.IsWindowOpen("windowpaging"))
        {
            this.xui.playerUI.windowManager.Close("windowpaging");
        }
    }

    private XUiC_LootWindow lootWindow;

    private XUiV_Label headerName;

    private XUiC_WindowNonPagingHeader nonPagingHeaderWindow;
}
