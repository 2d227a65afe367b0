// Stand-in for the engine's UnityEngine.Application: the host (the example or a test) sets the
// folders the engine would know from where the game is installed.
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static string dataPath = Directory.GetCurrentDirectory();

		public static string temporaryCachePath = Path.Combine(Path.GetTempPath(), "game-scratch");
	}
}
