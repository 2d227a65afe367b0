using System.IO;
using UnityEngine;

public static class GameUtils
{
	/// <summary>
	/// 0xAARRGGBB to a colour; without _includeAlpha the colour is opaque.
	/// </summary>
	public static Color UIntToColor(uint _color, bool _includeAlpha)
	{
		float a = _includeAlpha ? ((_color >> 24) & 0xFF) / 255f : 1f;
		return new Color(((_color >> 16) & 0xFF) / 255f, ((_color >> 8) & 0xFF) / 255f, (_color & 0xFF) / 255f, a);
	}

	/// <summary>
	/// Writes the world's main.ttw: a header naming the chunk provider, with no chunks yet.
	/// </summary>
	public static void CreateRWGCountMainTTWFile(string _worldPath, EnumChunkProviderId _chunkProviderId)
	{
		using (BinaryWriter bw = new BinaryWriter(File.Create(_worldPath + "/main.ttw")))
		{
			bw.Write((byte)'t');
			bw.Write((byte)'t');
			bw.Write((byte)'w');
			bw.Write((byte)0);
			bw.Write(1);
			bw.Write((int)_chunkProviderId);
		}
	}
}
