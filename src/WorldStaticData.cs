using System.Collections;
using WorldGenerationEngine.Input;

/// <summary>
/// The game's static data loaded from Data/Config; here the world generator's rules.
/// </summary>
public static class WorldStaticData
{
	/// <summary>
	/// Loads one config file again by name.
	/// </summary>
	public static void Reset(string _name)
	{
		if (_name == "rwgmixer")
		{
			ThreadManager.RunCoroutineSync(RulesFromXml.Load(new XmlFile("rwgmixer")));
		}
	}

	public static void Cleanup()
	{
		RulesFromXml.Cleanup();
	}

	public static void Cleanup(string _name)
	{
		if (_name == null || _name == "rwgmixer")
		{
			RulesFromXml.Cleanup();
		}
	}

	public static IEnumerator LoadAllXmlsCo(bool _isStartup, WorldStaticData.ProgressDelegate _progressDelegate)
	{
		yield return RulesFromXml.Load(new XmlFile("rwgmixer"));
		if (_progressDelegate != null)
		{
			_progressDelegate("rwgmixer", 1f);
		}
	}

	public delegate void ProgressDelegate(string _name, float _progress);
}
