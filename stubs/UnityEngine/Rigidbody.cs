// Stand-in for the engine's UnityEngine.Rigidbody: a physics body on a bone; simulates nothing.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public bool isKinematic;
	}
}
