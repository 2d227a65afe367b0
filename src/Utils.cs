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

	public static void StreamCopy(Stream _source, Stream _destination, byte[] _buffer)
	{
		int read;
		while ((read = _source.Read(_buffer, 0, _buffer.Length)) > 0)
		{
			_destination.Write(_buffer, 0, read);
		}
	}

	public static int FastMin(int _a, int _b)
	{
		return _a < _b ? _a : _b;
	}
}
