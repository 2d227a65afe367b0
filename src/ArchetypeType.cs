public enum ArchetypeType
{
	/// <summary>
	/// The first member is 0, the value of an unset field.
	/// </summary>
	None,
	Player,
	Zombie
}
