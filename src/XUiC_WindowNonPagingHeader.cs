// The header of a window without tabs; the creative group only holds it.
public class XUiC_WindowNonPagingHeader : XUiController
{
}
