using System.Collections;
using UnityEngine;
using WorldGenerationEngine;

/// <summary>
/// The game's main script. On a dedicated server it loads the generation rules, generates the
/// world named by the seed and size prefs and runs the generator's frame step.
/// </summary>
public class GameManager : MonoBehaviour
{
	public static GameManager Instance;

	public static bool IsDedicatedServer;

	private void Awake()
	{
		Instance = this;
	}

	private IEnumerator Start()
	{
		if (IsDedicatedServer)
		{
			yield return GenerationManager.LoadXMLData();
			yield return GenerationManager.Generate(GamePrefs.GetString(EnumGamePrefs.WorldGenSeed), GamePrefs.GetInt(EnumGamePrefs.WorldGenSize));
		}
	}

	private void Update()
	{
		GenerationManager.Update();
	}
}
