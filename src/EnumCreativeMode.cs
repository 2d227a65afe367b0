// Who an item or block is listed for in the creative menu.
public enum EnumCreativeMode
{
	None,
	All,
	Player,
	Debug,
	Test
}
