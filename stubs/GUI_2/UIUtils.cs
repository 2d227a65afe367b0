// Stand-in for the UI toolkit's GUI_2.UIUtils: the gamepad button icons a callout names.
namespace GUI_2
{
	public static class UIUtils
	{
		public enum ButtonIcon
		{
			LeftTrigger,
			RightTrigger,
			RightStickLeftRight
		}
	}
}
