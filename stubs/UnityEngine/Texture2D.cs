// Stand-in for the engine's UnityEngine.Texture2D: keeps its pixels.
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		private readonly Color[] pixels;

		public Texture2D(int _width, int _height)
		{
			width = _width;
			height = _height;
			pixels = new Color[_width * _height];
		}

		public Color GetPixel(int _x, int _y)
		{
			return pixels[_y * width + _x];
		}

		public void SetPixel(int _x, int _y, Color _color)
		{
			pixels[_y * width + _x] = _color;
		}
	}
}
