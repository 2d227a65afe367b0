namespace XMLData.Item
{
	public enum EnumEquipmentSlot
	{
		Head,
		Eyes,
		Face,
		Chest,
		Hands,
		Legs,
		Feet,
		Count
	}
}
