// Stand-in for the engine's UnityEngine.RuntimeAnimatorController: an animation state machine asset.
namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
	}
}
