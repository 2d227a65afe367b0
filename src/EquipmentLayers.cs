public enum EquipmentLayers
{
	/// <summary>
	/// Members are numbered 0, 1, 2 from the inside out.
	/// </summary>
	Inner,
	Middle,
	Outer
}
