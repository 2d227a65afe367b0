// Stand-in for the engine's UnityEngine.Camera: its projection size and target texture; renders nothing.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;

		public float orthographicSize = 5f;

		public RenderTexture targetTexture;
	}
}
