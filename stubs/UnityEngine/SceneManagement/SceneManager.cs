// Stand-in for the engine's UnityEngine.SceneManagement namespace; no scenes are loaded here.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
	}
}
