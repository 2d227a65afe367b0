using System.Collections;
using UnityEngine;
using WorldGenerationEngine;

// The running game: its world and mode.
public class GameManager : MonoBehaviour
{
	public static GameManager Instance;

	public World World;

	private void Awake()
	{
		GameManager.Instance = this;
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

	private void OnDestroy()
	{
		if (GameManager.Instance == this)
		{
			GameManager.Instance = null;
		}
	}

	// The world editor is the edit mode.
	public bool IsEditMode()
	{
		return GamePrefs.GetString(EnumGamePrefs.GameMode) == "GameModeEditWorld";
	}

	public static bool IsDedicatedServer;

	// The colour the cameras clear to where the sky and background are hidden (for screenshots).
	public Color backgroundColor = Color.black;

	public bool bShowBackground = true;

	public bool ShowBackground()
	{
		return this.bShowBackground;
	}
}
