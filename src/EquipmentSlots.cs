public enum EquipmentSlots
{
	/// <summary>
	/// None is 0, the value of an unset slot.
	/// </summary>
	None,
	Headgear,
	Eyewear,
	Face,
	Shirt,
	Jacket,
	ChestArmor,
	Hands,
	Legs,
	Feet,
	LegArmor
}
