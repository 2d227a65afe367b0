// Shows the selected stack's details; the creative slots only hold it.
public class XUiC_ItemInfoWindow : XUiController
{
}
