// Stand-in for the engine's UnityEngine.RenderTexture: a camera's target of a given size; nothing is rendered into it.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		public RenderTexture(int _width, int _height, int _depth)
		{
			width = _width;
			height = _height;
		}
	}
}
