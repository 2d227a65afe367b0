using System.Collections.Generic;

// The player's saved character profiles by name, and which one is selected.
public static class ProfileSDF
{
	private static string currentProfile = "";

	private static readonly Dictionary<string, PlayerProfile> profiles = new Dictionary<string, PlayerProfile>();

	public static string CurrentProfileName()
	{
		return currentProfile;
	}

	public static void SetSelectedProfile(string _name)
	{
		currentProfile = _name;
	}

	public static void SaveProfile(string _name, PlayerProfile _profile)
	{
		profiles[_name] = _profile;
	}

	// The saved profile, or null when none has that name.
	public static PlayerProfile GetProfile(string _name)
	{
		PlayerProfile profile;
		profiles.TryGetValue(_name, out profile);
		return profile;
	}
}
