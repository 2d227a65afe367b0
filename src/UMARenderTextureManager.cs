using System.Collections.Generic;
using UMA;

// Keeps the list of built avatars: added when built or updated, dropped when destroyed.
public class UMARenderTextureManager
{
	public static readonly UMARenderTextureManager Instance = new UMARenderTextureManager();

	public readonly List<UMAData> Avatars = new List<UMAData>();

	public void OnCreated(UMAData _umaData)
	{
		OnUpdate(_umaData);
	}

	public void OnUpdate(UMAData _umaData)
	{
		if (!Avatars.Contains(_umaData))
		{
			Avatars.Add(_umaData);
		}
	}

	public void OnDestroyed(UMAData _umaData)
	{
		Avatars.Remove(_umaData);
	}
}
