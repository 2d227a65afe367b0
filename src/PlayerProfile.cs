using UMA;
using UnityEngine;

// The player's chosen archetype and looks. A black skin colour means "use the archetype's colours".
public class PlayerProfile
{
	public string Archetype = "BaseMale";

	public bool IsMale = true;

	public UMADnaHumanoid Dna = new UMADnaHumanoid();

	public Color SkinColor = Color.black;

	public Color HairColor = Color.black;

	public Color EyeColor = Color.black;

	// The chosen hair and beard slots; empty for none.
	public string HairName = "";

	public string BeardName = "";

	// No profile is stored yet, so the local player starts with the first-start profile.
	public static PlayerProfile LoadLocalProfile()
	{
		return new PlayerProfile();
	}
}
