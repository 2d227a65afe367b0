// Stand-in for the engine's UnityEngine.Collider: a physics shape on a bone; collides with nothing.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
	}
}
