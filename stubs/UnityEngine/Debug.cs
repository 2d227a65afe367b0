// Stand-in for the engine's UnityEngine.Debug: writes to the console.
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object _message)
		{
			System.Console.WriteLine(_message);
		}

		public static void LogWarning(object _message)
		{
			System.Console.WriteLine("Warning: " + _message);
		}

		public static void LogError(object _message)
		{
			System.Console.WriteLine("Error: " + _message);
		}
	}
}
