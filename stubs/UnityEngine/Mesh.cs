// Stand-in for the engine's UnityEngine.Mesh: a named, empty mesh.
namespace UnityEngine
{
	public class Mesh : Object
	{
	}
}
