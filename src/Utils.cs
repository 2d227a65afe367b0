using System.IO;
using UnityEngine;

public static class Utils
{
	public static string GetGameDir(string _relative)
	{
		return Path.GetFullPath(Application.dataPath + "/..") + "/" + _relative;
	}

	public static string GetApplicationScratchPath()
	{
		Directory.CreateDirectory(Application.temporaryCachePath);
		return Application.temporaryCachePath;
	}
}
