// Stand-in for the engine's UnityEngine.CharacterJoint: a ragdoll joint between two bones.
namespace UnityEngine
{
	public class CharacterJoint : Component
	{
	}
}
