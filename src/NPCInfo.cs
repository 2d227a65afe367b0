public class NPCInfo
{
	/// <summary>
	/// Stances toward others; Like is the only one defined.
	/// </summary>
	public enum StanceTypes
	{
		Like
	}
}
