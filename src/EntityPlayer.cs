using System.Collections.Generic;

public class EntityPlayer : EntityAlive
{
	// The profile the player's looks come from.
	public PlayerProfile playerProfile;
}
