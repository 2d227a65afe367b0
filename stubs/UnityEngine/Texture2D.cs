// Stand-in for the engine's UnityEngine.Texture2D: keeps its pixels (row 0 at the bottom, as the
// engine does), reads PNG/JPG through the StbImageSharp package and writes PNG through
// StbImageWriteSharp.
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		private Color32[] pixels;

		public Texture2D(int _width, int _height) : this(_width, _height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int _width, int _height, TextureFormat _format, bool mipChain)
		{
			width = _width;
			height = _height;
			format = _format;
			pixels = new Color32[_width * _height];
		}

		public TextureFormat format { get; private set; }

		public Color GetPixel(int _x, int _y)
		{
			return pixels[Index(_x, _y)];
		}

		public void SetPixel(int _x, int _y, Color _color)
		{
			pixels[Index(_x, _y)] = _color;
		}

		public Color32[] GetPixels32()
		{
			return (Color32[])pixels.Clone();
		}

		public void SetPixels32(Color32[] _colors)
		{
			pixels = (Color32[])_colors.Clone();
		}

		public void Apply()
		{
		}

		// Replaces size and pixels with the decoded image (the file's top row becomes the top).
		public bool LoadImage(byte[] _data)
		{
			ImageResult image = ImageResult.FromMemory(_data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			width = image.Width;
			height = image.Height;
			pixels = new Color32[width * height];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int i = (x + (height - 1 - y) * width) * 4;
					pixels[x + y * width] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
				}
			}
			return true;
		}

		// RGB24 is written without alpha; rows go top first, as PNG wants.
		public byte[] EncodeToPNG()
		{
			bool alpha = format != TextureFormat.RGB24;
			int comp = alpha ? 4 : 3;
			byte[] data = new byte[width * height * comp];
			int i = 0;
			for (int y = height - 1; y >= 0; y--)
			{
				for (int x = 0; x < width; x++)
				{
					Color32 c = pixels[x + y * width];
					data[i++] = c.r;
					data[i++] = c.g;
					data[i++] = c.b;
					if (alpha)
					{
						data[i++] = c.a;
					}
				}
			}
			using (MemoryStream stream = new MemoryStream())
			{
				new ImageWriter().WritePng(data, width, height, alpha ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, stream);
				return stream.ToArray();
			}
		}

		private int Index(int _x, int _y)
		{
			return Mathf.Clamp(_x, 0, width - 1) + Mathf.Clamp(_y, 0, height - 1) * width;
		}
	}
}
