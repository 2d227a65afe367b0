using System.Collections.Generic;

public class EntityPlayer : EntityAlive
{
	// The item types the player marked as favourites in the creative menu.
	public HashSet<ushort> favoriteCreativeStacks = new HashSet<ushort>();

	// The profile the player's looks come from.
	public PlayerProfile playerProfile;
}
