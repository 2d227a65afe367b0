// Stand-in for the engine's UnityEngine.SkinnedMeshRenderer: holds its mesh and culling flag.
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;

		public bool updateWhenOffscreen;
	}
}
