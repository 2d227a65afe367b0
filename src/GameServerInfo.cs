using System.Collections.Generic;

// What a client knows of the server it joins.
public class GameServerInfo
{
	private readonly Dictionary<GameInfoBool, bool> bools = new Dictionary<GameInfoBool, bool>();

	public bool GetValue(GameInfoBool _key)
	{
		bool value;
		return bools.TryGetValue(_key, out value) && value;
	}

	public void SetValue(GameInfoBool _key, bool _value)
	{
		bools[_key] = _value;
	}
}
