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

	/// <summary>
	/// Writes heights as little-endian 16-bit values, height 255 giving _maxRawValue.
	/// </summary>
	public static void SaveHeightMapRAW(string _path, float[] _heights, int _maxRawValue)
	{
		using (BinaryWriter bw = new BinaryWriter(File.Create(_path)))
		{
			for (int i = 0; i < _heights.Length; i++)
			{
				bw.Write((ushort)Mathf.Clamp(Mathf.RoundToInt(_heights[i] / 255f * _maxRawValue), 0, 65535));
			}
		}
	}

	/// <summary>
	/// Writes an uncompressed 32-bit TGA, rows from the bottom up as the texture holds them.
	/// </summary>
	public static void SaveTextureAsTGA(Texture2D _texture, string _path)
	{
		using (BinaryWriter bw = new BinaryWriter(File.Create(_path)))
		{
			bw.Write(new byte[] { 0, 0, 2, 0, 0, 0, 0, 0, 0, 0, 0, 0 });
			bw.Write((short)_texture.width);
			bw.Write((short)_texture.height);
			bw.Write((byte)32);
			bw.Write((byte)8);
			Color32[] pixels = _texture.GetPixels32();
			for (int i = 0; i < pixels.Length; i++)
			{
				bw.Write(pixels[i].b);
				bw.Write(pixels[i].g);
				bw.Write(pixels[i].r);
				bw.Write(pixels[i].a);
			}
		}
	}

	public static Texture2D LoadTexture(string _path)
	{
		Texture2D texture = new Texture2D(2, 2);
		texture.LoadImage(File.ReadAllBytes(_path));
		return texture;
	}

	/// <summary>
	/// Heights 0..255 from a height map's red channel; _flipY reads its rows top down.
	/// </summary>
	public static float[,] ConvertDTMToHeightData(Texture2D _texture, bool _flipY)
	{
		float[,] heights = new float[_texture.width, _texture.height];
		for (int x = 0; x < _texture.width; x++)
		{
			for (int y = 0; y < _texture.height; y++)
			{
				heights[x, y] = _texture.GetPixel(x, _flipY ? _texture.height - 1 - y : y).r * 255f;
			}
		}
		return heights;
	}
}
