// Stand-in for the engine's UnityEngine.Renderer: a component that can be shown or hidden, draws nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;

		public Material[] materials = new Material[0];
	}
}
